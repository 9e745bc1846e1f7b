using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Aurora;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

// One game at a time: MonoGame has one window and one GL context per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Aurora.Tests
{
    /// <summary>
    /// A fresh AuroraApp driven frame by frame, with a finger on its touch screen and keys on its
    /// keyboard, fed through MonoGame's own input entries; StartActivity's output is captured.
    /// </summary>
    sealed class TestGame : IDisposable
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;

        static readonly MethodInfo sAddEvent = typeof(TouchPanel).GetMethod("AddEvent", Hidden,
            new Type[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) });

        public readonly AuroraApp App;
        readonly StringWriter mOutput = new StringWriter();
        readonly TextWriter mConsole = Console.Out;

        /// <summary>
        /// MonoGame keeps to the thread that first used it, as the app's one main thread: every
        /// game of the tests runs on this thread, which touches MonoGame before anything else.
        /// </summary>
        static readonly BlockingCollection<Action> sWork = StartGameThread();

        static BlockingCollection<Action> StartGameThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            work.Add(() => RuntimeHelpers.RunClassConstructor(typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").TypeHandle));
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return work;
        }

        /// <summary>
        /// Runs a test with a fresh game on the game thread; run false leaves starting the game to
        /// the test.
        /// </summary>
        public static void Play(Action<TestGame> test, bool run = true)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                sWork.Add(() =>
                {
                    try
                    {
                        using (TestGame game = new TestGame(run))
                        {
                            test(game);
                        }
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
            {
                failure.Throw();
            }
        }

        TestGame(bool run)
        {
            Forget();
            Console.SetOut(mOutput);
            Game.Activity = new Activity();
            if (run)
            {
                App = new AuroraApp();
                Frames(2);
            }
        }

        /// <summary>
        /// The screens of an earlier game in this process stay subscribed to InputSimplifier's
        /// static events and stack; a new game starts without them, as a new process would.
        /// </summary>
        public static void Forget()
        {
            foreach (FieldInfo field in typeof(InputSimplifier).GetFields(Hidden))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(null, null);
                }
            }
            InputSimplifier.mScreenStack.Clear();
        }

        public string Output
        {
            get { return mOutput.ToString(); }
        }

        public Menu Menu
        {
            get { return Field<Menu>(App, "mMenu"); }
        }

        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, Hidden) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(name, Hidden).GetValue(owner);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                App.RunOneFrame();
            }
        }

        public void Touch(TouchLocationState state, float x, float y)
        {
            sAddEvent.Invoke(null, new object[] { 1, state, new Vector2(x, y), false });
        }

        public void Tap(float x, float y, int holdFrames = 1)
        {
            Touch(TouchLocationState.Pressed, x, y);
            Frames(holdFrames);
            Touch(TouchLocationState.Released, x, y);
            Frames(2);
        }

        public void Tap(Object2D button, int holdFrames = 1)
        {
            Viewport viewport = App.GraphicsDevice.Viewport;
            Tap((button.Position.X + 1) * viewport.Width / 2, (1 - button.Position.Y) * viewport.Height / 2, holdFrames);
        }

        public void Drag(float x1, float y1, float x2, float y2, int steps = 10)
        {
            Touch(TouchLocationState.Pressed, x1, y1);
            Frames(1);
            for (int i = 1; i <= steps; i++)
            {
                Touch(TouchLocationState.Moved, x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
                Frames(1);
            }
            Touch(TouchLocationState.Released, x2, y2);
            Frames(2);
        }

        public void Key(Keys key)
        {
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", Hidden).GetValue(null);
            keys.Add(key);
            Frames(1);
            keys.Remove(key);
            Frames(1);
        }

        public void Dispose()
        {
            Console.SetOut(mConsole);
            AuroraApp app = App ?? AuroraApp.Instance;
            // A game's GL context waits for the next game loop to delete it, after its display is
            // gone: it is deleted here, while the display is still open.
            Field<GraphicsDeviceManager>(app, "graphics").Dispose();
            typeof(GraphicsDevice).GetMethod("DisposeContexts", Hidden).Invoke(null, null);
            app.Dispose();
        }
    }
}
