/*
 * Android launcher activity that starts the game in landscape as a single instance, and declares
 * keyboard and orientation changes as handled so the activity is not recreated for them.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;

namespace AuroraAndroid
{
  [Activity(Label = "Aurora"
      , MainLauncher = true
      , Icon = "@drawable/Icon"
      , Theme = "@style/Theme.Splash"
      , AlwaysRetainTaskState = true
      , LaunchMode = LaunchMode.SingleInstance
      , ScreenOrientation = ScreenOrientation.Landscape
      , ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]

  public class Activity1 : AndroidGameActivity
  {
    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      Game.Activity = this;


        // The activity is registered with Game before the app is created, and the app's window
        // becomes the content view before Run starts it.
        Aurora.AuroraApp app = new Aurora.AuroraApp();

      // Create our OpenGL view, and display it
      SetContentView(app.Window);
      app.Run();
    }
  }
}
