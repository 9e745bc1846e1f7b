/*
 * Starts the game the way the launcher does, then paints through drags and steps the simulator by
 * hand to check what a stroke spawns and how particles age, move and leave. The stepping checks
 * follow ParticleSimulator.Draw: each call advances at most its budget of active particles by
 * speed frames of the 1/30 s target time, resumes where the last call stopped, and frees those
 * whose update marked them for destruction.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using ParticleSystem;
using Xunit;

namespace Aurora.Tests
{
    public class StartAndPaintTests
    {
        [Fact]
        public void TheLauncherOpensTheWindowWithTheMenuUnderTheHelpOverlay()
        {
            TestGame.Play(game =>
            {
                AuroraApp earlier = AuroraApp.Instance;
                // PerformCreate blocks until the game exits, so a second thread waits for the
                // launcher to create a new AuroraApp, gives it half a second of frames, and then
                // exits it.
                Thread closer = new Thread(() =>
                {
                    while (AuroraApp.Instance == earlier)
                    {
                        Thread.Sleep(10);
                    }
                    Thread.Sleep(500);
                    AuroraApp.Instance.Exit();
                });
                closer.Start();

                // returns when the game exits
                new AuroraAndroid.Activity1().PerformCreate(null);

                AuroraApp app = AuroraApp.Instance;
                // The window must open at 800 by 480 with a fixed time step and a measured frame
                // time, the menu active and the help overlay still up.
                Assert.Equal(800, app.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(480, app.GraphicsDevice.PresentationParameters.BackBufferHeight);
                Assert.True(TestGame.Field<float>(app, "mFrameTime") > 0);
                Assert.True(app.IsFixedTimeStep);
                Assert.True(TestGame.Field<Menu>(app, "mMenu").Active);
                Assert.True(TestGame.Field<bool>(app, "mHelpActive"));
            }, false);
        }

        [Fact]
        public void ATapClosesTheHelpAndOnlyThenADragPaintsAlongItsPath()
        {
            TestGame.Play(game =>
            {
                ParticleSimulator simulator = AuroraApp.DefaultParticleSimulator;
                // The first drag only closes the help overlay, so it must spawn nothing.
                game.Drag(200, 240, 600, 240);
                Assert.False(TestGame.Field<bool>(game.App, "mHelpActive"));
                Assert.Equal(0, simulator.ParticleManager.ActiveCount);

                game.Drag(200, 240, 600, 240);
                List<Particle> particles = simulator.ParticleManager.ActiveList;
                // 1600 particles a screen width, over half of it
                Assert.InRange(particles.Count, 700, 900);
                // The drag runs from x 200 to 600 of 800 at y 240 of 480, which is x 0.25 to 0.75
                // at y 0.5; the bounds leave a margin of 0.05 and 0.1 around that.
                foreach (Particle particle in particles)
                {
                    Assert.Equal(simulator.mSpawnColor, particle.mColor);
                    Assert.InRange(particle.mPosition.X, 0.2f, 0.8f);
                    Assert.InRange(particle.mPosition.Y, 0.4f, 0.6f);
                }

                List<InputEvent> strokes = AuroraApp.InputTracker.InputManager.ActiveList;
                Assert.Equal(10, strokes.Count);
                Assert.Equal(simulator.mSpawnColor, strokes[0].mColor);
                // Each stroke records the spawn colour and the 3 second default lifetime.
                Assert.Equal(3.0f, strokes[0].mLifeTime);
                Assert.Equal(0.3f, strokes[0].mStart.X, 3);
            });
        }

        [Fact]
        public void AParticleDriftsFadesAndIsFreedAfterItsLifetime()
        {
            TestGame.Play(game =>
            {
                ParticleSimulator simulator = AuroraApp.DefaultParticleSimulator;
                // A one second lifetime puts the end at about 30 Draw calls at speed 1, each 1/30
                // s.
                simulator.mParticleLifeTime = 1.0f;
                Vector3 start = new Vector3(0.5f, 0.5f, 0);
                simulator.AddPosDirParticle(start, Vector3.Zero);
                Particle particle = simulator.ParticleManager.ActiveList[0];

                simulator.Draw(600, 1);
                // The first update must move the particle even with a zero direction, and its
                // second vertex must fade below the spawn alpha.
                Assert.NotEqual(start, particle.mPosition);
                Assert.True(particle.mVertices[1].Color.A < simulator.mSpawnColor.A);

                // 29 more steps of 1/30 s: just under the second it lives
                for (int i = 0; i < 29; i++)
                {
                    simulator.Draw(600, 1);
                }
                Assert.True(particle.Active);

                // Speed 2 advances 2/30 s in one call, taking the age past the lifetime so that
                // this Draw frees the particle.
                simulator.Draw(600, 2);
                Assert.False(particle.Active);
                Assert.Equal(0, simulator.ParticleManager.ActiveCount);
            });
        }

        [Fact]
        public void EachDrawAdvancesAtMostItsBudgetTakingParticlesInTurn()
        {
            TestGame.Play(game =>
            {
                ParticleSimulator simulator = AuroraApp.DefaultParticleSimulator;
                for (int i = 0; i < 3; i++)
                {
                    simulator.AddPosDirParticle(new Vector3(0.5f, 0.5f, 0), Vector3.Zero);
                }
                List<Particle> particles = simulator.ParticleManager.ActiveList;

                // Budget 2 with 3 active: the first call ages two particles, the second resumes
                // after them and reaches the third.
                simulator.Draw(2, 1);
                Assert.Equal(2, particles.FindAll(p => p.mAge > 0).Count);
                simulator.Draw(2, 1);
                Assert.Equal(3, particles.FindAll(p => p.mAge > 0).Count);
            });
        }

        [Fact]
        public void TheFlowFieldEndsAtTheScreenAndRetiresParticlesBeyondIt()
        {
            TestGame.Play(game =>
            {
                ParticleSimulator simulator = AuroraApp.DefaultParticleSimulator;
                Vector3 flow;
                Assert.True(simulator.GetFlowVector(0.3f, 0.7f, out flow));
                // The flow vector is the cosine and sine of a noise angle, so its length is 1 to
                // three decimals.
                Assert.Equal(1.0f, flow.Length(), 3);
                // Points outside 0..1 on either axis are off the field and return false, though a
                // vector is still written.
                Assert.False(simulator.GetFlowVector(1.2f, 0.5f, out flow));
                Assert.False(simulator.GetFlowVector(0.5f, -0.1f, out flow));

                // A particle spawned at x 1.2 must be gone after its first update in Draw.
                simulator.AddPosDirParticle(new Vector3(1.2f, 0.5f, 0), Vector3.Zero);
                simulator.Draw(600, 1);
                Assert.Equal(0, simulator.ParticleManager.ActiveCount);
            });
        }
    }
}
