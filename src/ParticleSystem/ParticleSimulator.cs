using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Aurora;

namespace ParticleSystem
{
    /// <summary>
    /// Spawns the particles, moves them through a Perlin flow field over the unit square (0..1, y
    /// up) and draws them as lines; also saves the picture and the particle state.
    /// </summary>
    public class ParticleSimulator
    {
        public Color   mSpawnColor = Color.White;
        public float   mParticleLifeTime = 3.0f;

        // the state file that AuroraApp reads back at start-up
        private const String SAVEFILENAME = "aurora_state";
        // noise lattice cells across the screen
        private const float FLOWSCALE = 3.0f;

        private GraphicsDevice mGraphicsDevice = null;
        private Game mGame = null;
        private SpriteFont mFont = null;
        private BasicEffect mEffect = null;
        private float mQuality = 1.0f;
        private Perlin mPerlin = new Perlin();
        private Random mRandom = new Random();
        private CachedInstanceManager<Particle> mParticleManager = new CachedInstanceManager<Particle>(1000);
        private VertexPositionColor[] mLineVertices = new VertexPositionColor[0];
        private int mNextUpdate = 0;
        private bool mReset = false;
        private bool mResumed = false;
        private int mGlowState = 0;

        public CachedInstanceManager<Particle> ParticleManager
        {
            get
            {
                return mParticleManager;
            }
        }

        public float SimulationQuality
        {
            get
            {
                return mQuality;
            }
        }

        /// <summary>
        /// How strongly the flow field steers a particle, per second.
        /// </summary>
        public float FlowFieldAcceleration
        {
            get
            {
                return 0.5f;
            }
        }

        /// <summary>
        /// Set true, the next Draw frees every particle.
        /// </summary>
        public bool Reset
        {
            get
            {
                return mReset;
            }

            set
            {
                mReset = value;
            }
        }

        public bool Resumed
        {
            get
            {
                return mResumed;
            }

            set
            {
                mResumed = value;
            }
        }

        /// <summary>
        /// 1 draws the lines additively, so where they cross they glow; 0 blends them normally.
        /// </summary>
        public int GlowState
        {
            get
            {
                return mGlowState;
            }

            set
            {
                mGlowState = value;
            }
        }

        public ParticleSimulator(GraphicsDevice graphicsDevice, Game game, SpriteFont font, float quality)
        {
            mGraphicsDevice = graphicsDevice;
            mGame = game;
            mFont = font;
            mQuality = quality;

            mPerlin.Initialize(mRandom.Next());

            mEffect = new BasicEffect(graphicsDevice);
            mEffect.VertexColorEnabled = true;
            // particle coordinates run 0..1 across the target, y up
            mEffect.Projection = Matrix.CreateOrthographicOffCenter(0, 1, 0, 1, -1, 1);
        }

        // random value in [0, 1)
        public float GetRand()
        {
            return (float)mRandom.NextDouble();
        }

        // unit flow vector at x, y; false outside the screen square
        public bool GetFlowVector(float x, float y, out Vector3 flow)
        {
            float angle = mPerlin.Noise2(x * FLOWSCALE, y * FLOWSCALE) * MathHelper.TwoPi;
            flow = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f);

            return x >= 0 && x <= 1 && y >= 0 && y <= 1;
        }

        public void AddPosDirParticle(Vector3 pos, Vector3 dir)
        {
            Particle particle = mParticleManager.Get();
            particle.Simulator = this;
            particle.mPosition = pos;
            particle.mLastPosition = pos;
            particle.mDirection = dir;
            particle.mColor = mSpawnColor;
            particle.mLifeTime = mParticleLifeTime;
            // drawn as a point where it spawned until its first update
            particle.mVertices[0] = new VertexPositionColor(pos, mSpawnColor);
            particle.mVertices[1] = particle.mVertices[0];
        }

        /// <summary>
        /// Advances up to maxUpdates particles by speed frames of the game's target time (0 only
        /// draws), frees the ones that died and draws all active ones.
        /// </summary>
        public void Draw(int maxUpdates, float speed)
        {
            if (mReset)
            {
                mParticleManager.FreeAll();
                mReset = false;
            }

            if (speed > 0)
            {
                float msec = speed * (float)mGame.TargetElapsedTime.TotalSeconds;
                Particle[] particles = mParticleManager.InstanceArray;
                int updates = Math.Min(maxUpdates, mParticleManager.ActiveCount);

                // with more active particles than updates, the next call goes on where this one
                // stopped
                for (int i = 0; i < particles.Length && updates > 0; i++)
                {
                    mNextUpdate = (mNextUpdate + 1) % particles.Length;
                    Particle particle = particles[mNextUpdate];
                    if (particle.Active)
                    {
                        particle.Update(msec);
                        updates--;
                        if (particle.mDestroy)
                        {
                            mParticleManager.Free(particle);
                        }
                    }
                }
            }

            DrawParticles();
        }

        private void DrawParticles()
        {
            Particle[] particles = mParticleManager.InstanceArray;
            if (mLineVertices.Length < particles.Length * 2)
            {
                mLineVertices = new VertexPositionColor[particles.Length * 2];
            }

            int count = 0;
            foreach (Particle particle in particles)
            {
                if (particle.Active)
                {
                    mLineVertices[count++] = particle.mVertices[0];
                    mLineVertices[count++] = particle.mVertices[1];
                }
            }

            if (count == 0)
            {
                return;
            }

            mGraphicsDevice.BlendState = mGlowState > 0 ? BlendState.Additive : BlendState.NonPremultiplied;
            mGraphicsDevice.DepthStencilState = DepthStencilState.None;
            mEffect.CurrentTechnique.Passes[0].Apply();
            mGraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, mLineVertices, 0, count / 2);
        }

        /// <summary>
        /// Writes the picture as a PNG to "Saved Images" in the user's pictures folder: quality 0 at
        /// half the screen size, 1 at full size. Throws when it can't.
        /// </summary>
        public void SaveImage(bool isTrial, int quality)
        {
            PresentationParameters pp = mGraphicsDevice.PresentationParameters;
            int width = quality > 0 ? pp.BackBufferWidth : pp.BackBufferWidth / 2;
            int height = quality > 0 ? pp.BackBufferHeight : pp.BackBufferHeight / 2;

            using (RenderTarget2D target = new RenderTarget2D(mGraphicsDevice, width, height))
            {
                mGraphicsDevice.SetRenderTarget(target);
                mGraphicsDevice.Clear(Color.Black);
                DrawParticles();
                if (isTrial)
                {
                    using (SpriteBatch batch = new SpriteBatch(mGraphicsDevice))
                    {
                        batch.Begin();
                        batch.DrawString(mFont, "TRIAL", new Vector2(10, 10), Color.White);
                        batch.End();
                    }
                }
                mGraphicsDevice.SetRenderTarget(null);

                // blending leaves the lines' own alpha in the target; the picture is opaque
                Color[] pixels = new Color[width * height];
                target.GetData(pixels);
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i].A = 255;
                }
                target.SetData(pixels);

                String folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.DoNotVerify), "Saved Images");
                Directory.CreateDirectory(folder);
                using (FileStream file = File.Create(Path.Combine(folder, "Aurora_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".png")))
                {
                    target.SaveAsPng(file, width, height);
                }
            }
        }

        /// <summary>
        /// Writes a tag, the active particle count and each particle. A null stream means the state
        /// file in the user's isolated store.
        /// </summary>
        public void SaveSimulatorToStream(Stream stream)
        {
            if (stream == null)
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForDomain())
                using (IsolatedStorageFileStream file = isoStore.OpenFile(SAVEFILENAME, FileMode.Create))
                {
                    SaveSimulatorToStream(file);
                }
                return;
            }

            List<Particle> active = mParticleManager.ActiveList;
            AuroraApp.WriteString(stream, "ParticleSimulator");
            AuroraApp.WriteInt32(stream, active.Count);
            foreach (Particle particle in active)
            {
                AuroraApp.WriteVector(stream, particle.mPosition);
                AuroraApp.WriteVector(stream, particle.mDirection);
                AuroraApp.WriteColor(stream, particle.mColor);
                AuroraApp.WriteFloat(stream, particle.mAge);
                AuroraApp.WriteFloat(stream, particle.mLifeTime);
            }
        }
    }
}
