// Stand-in for the Android host (Android.App): there is no Android here. The launcher activity is
// created by Program.Main, its content view is MonoGame's desktop window, and StartActivity, having
// no browser or store to hand the intent to, prints its action and data on stdout.
using System;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// What the OS does when it starts the activity.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        /// <summary>
        /// The game's window becomes the screen. A phone's touch screen feeds MonoGame's TouchPanel;
        /// MonoGame's desktop platform never does, so the mouse stands in for the finger here.
        /// </summary>
        public void SetContentView(GameWindow view)
        {
            TouchPanel.EnableMouseTouchPoint = true;
            Game game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            game.Components.Add(new MouseTouchScreen(game));
        }

        public void StartActivity(Intent intent)
        {
            Console.WriteLine("StartActivity " + intent.Action + " " + intent.Data);
        }
    }

    /// <summary>
    /// Turns the left mouse button into touches, once a frame, through MonoGame's own entry for
    /// touch events. The button and position come from SDL's state for the window: the desktop-wide
    /// state that MonoGame's Mouse reads does not follow a drag under Xvfb.
    /// </summary>
    class MouseTouchScreen : GameComponent
    {
        static readonly MethodInfo sAddEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            new Type[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) });
        static readonly Delegate sGetMouseState = (Delegate)typeof(Game).Assembly.GetType("Sdl+Mouse").GetField("GetState").GetValue(null);

        bool mWasPressed = false;

        public MouseTouchScreen(Game game) : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            object[] position = { 0, 0 };
            // bit 0 is the left button
            bool pressed = (Convert.ToInt32(sGetMouseState.DynamicInvoke(position)) & 1) != 0;
            if (pressed || mWasPressed)
            {
                TouchLocationState state = !pressed ? TouchLocationState.Released : (mWasPressed ? TouchLocationState.Moved : TouchLocationState.Pressed);
                sAddEvent.Invoke(null, new object[] { 0, state, new Vector2((int)position[0], (int)position[1]), true });
            }
            mWasPressed = pressed;
        }
    }
}
