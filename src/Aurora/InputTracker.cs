using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Aurora
{
    /// <summary>
    /// One recorded stroke segment from mStart to mEnd, pooled and reused through the cached
    /// instance manager so strokes can be replayed and saved.
    /// </summary>
    public class InputEvent : ParticleSystem.ICachedInstance
    {
        #region member

        public Vector3 mStart;
        public Vector3 mEnd;
        public float mAge;
        public float mLifeTime;
        public Color mColor;
        protected bool mActive;
        public bool Active
        {
            get
            {
                return mActive;
            }
            set
            {
                mActive = value;
            }
        }

        #endregion

        #region methods

        #region ctor

        public InputEvent()
        {
            Reset();
        }

        #endregion

        /// <summary>
        /// Overwrites every stored field, so a pooled instance carries nothing over from its
        /// previous use.
        /// </summary>
        public void Init(Vector3 start, Vector3 end, float age, float lifeTime, Color col)
        {
            mStart = start;
            mEnd = end;
            mAge = age;
            mLifeTime = lifeTime;
            mColor = col;
        }

        // resets a particle instance for reuse
        public void Reset()
        {
            // These defaults match the red menu colour and a five second lifetime; Init or
            // LoadFromStream replaces them before real use.
            mAge = 0f;
            mLifeTime = 5f;
            mColor = new Color(1, 0.1f, 0.1f, 1);
            mStart = Vector3.Zero;
            mEnd = Vector3.Zero;
        }

        // writes the input values to a stream
        public void SaveToStream(Stream s)
        {
            // Field order here must match LoadFromStream exactly, since the stream holds no tags
            // or lengths.
            AuroraApp.WriteVector(s, mStart);
            AuroraApp.WriteVector(s, mEnd);
            AuroraApp.WriteFloat(s, mAge);
            AuroraApp.WriteFloat(s, mLifeTime);
            AuroraApp.WriteColor(s, mColor);
        }

        // read the input from a stream
        public void LoadFromStream(Stream s)
        {
            mStart = AuroraApp.ReadVector(s);
            mEnd = AuroraApp.ReadVector(s);
            mAge = AuroraApp.ReadFloat(s);
            mLifeTime = AuroraApp.ReadFloat(s);
            mColor = AuroraApp.ReadColor(s);
        }

        // calculates the amount of particles this inputevent is worth in total
        // with the current spawnresolution and spawnrate
        public float ContainingParticles(float spawnResolution)
        {
            const float resolutionSpawnRateFactor = 0.03f;

            // Particle count grows with stroke length, for example a segment of length 0.01 at
            // resolution 1600 gives 16 particles.
            float amount = (mEnd - mStart).Length() * spawnResolution;

            float spawnRate = AuroraApp.mSpawnRate * resolutionSpawnRateFactor;

            // A zero length tap still yields a floor of mSpawnRate times 0.03, so short strokes
            // never spawn nothing.
            if (amount < spawnRate)
            {
                amount = spawnRate;
            }

            return amount;
        }

        #endregion
    }

    public class InputTracker
    {
        #region member

        #region InputManager

        private ParticleSystem.CachedInstanceManager<InputEvent> mInputManager;
        public ParticleSystem.CachedInstanceManager<InputEvent> InputManager
        {
            get
            {
                return mInputManager;
            }
        }

        /// <summary>
        /// Particles per unit of stroke length, passed to ContainingParticles.
        /// </summary>
        public float mSpawnResolution = 1600;

        #endregion

        #endregion

        #region methods



        #region ctor

        // constructor to create a new InputTracker instance.
        // all members get initialized to their defaults
        public InputTracker()
        {
            // create the inputevent manager
            mInputManager = new ParticleSystem.CachedInstanceManager<InputEvent>(1000);
        }

        #endregion

        // generates a number of particles which are evenly distributed between start and end
        // position of one inputevent
        public void SpawnParticlesByInputEvent(InputEvent ie)
        {
            // set the color
            AuroraApp.HighQualityParticleSimulator.mSpawnColor = ie.mColor;

            // set the lifetime
            AuroraApp.HighQualityParticleSimulator.mParticleLifeTime = ie.mLifeTime;

            // number of particles containing between start and end pos
            float containing = ie.ContainingParticles(this.mSpawnResolution);

            // multiply the length by two
            // since only half of the particles live
            float currAmount = containing * 2.0f;

            // Rounding up keeps the step count at least one whenever currAmount is positive, so
            // the division below never divides by zero.
            int maxAmount = (int)Math.Ceiling(currAmount);
            
            // direction from start to endposition
            Vector3 vecDir = ie.mEnd - ie.mStart; // calculate the connection vector

            // scale the direction vector to the length of one step
            vecDir *= (1.0f/maxAmount);

            // current position where a new particle should be spawned
            Vector3 pos = ie.mStart;
            // The loop counts down a float, so a fractional amount such as 2.4 runs three times,
            // matching the ceiling used for the step size.
            for (; currAmount > 0; --currAmount)
            {
                // add a spawnspace times the amount to the current position
                Vector3.Add(ref pos, ref vecDir, out pos);
                
                // spawn a particle at the current position with no direction
                AuroraApp.HighQualityParticleSimulator.AddPosDirParticle(pos, Vector3.Zero);
            }
        }

        // saves the currently contained inputevents to a stream
        public void SaveToStream(Stream s)
        {
            // fetch all currently active events
            List<InputEvent> activeList = mInputManager.ActiveList;

            // save the current amount of inputevents
            AuroraApp.WriteInt32(s, activeList.Count);

            // iterate over all currently active inputevents
            // save each of them to the stream
            foreach (InputEvent i in activeList)
            {
                // Each event writes the fixed field order that InputEvent.LoadFromStream reads
                // back.
                i.SaveToStream(s);
            }
        }

        // loads a set of inputevents from a stream
        public void LoadFromStream(Stream s)
        {
            // The count written by SaveToStream comes first; events are taken from the pool on top
            // of any already active ones, not replacing them.
            int count = AuroraApp.ReadInt32(s);

            // create as many new inputevents as defined in the loaded count
            // load each of them from the currently active stream
            for (int i = 0; i < count; ++i)
            {
                // Get may hand back a reused instance, but LoadFromStream overwrites all of its
                // saved fields.
                InputEvent ie = mInputManager.Get();
                ie.LoadFromStream(s);
            }
        }

        #endregion
    }
}
