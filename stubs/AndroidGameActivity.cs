// Stand-in for MonoGame's Android layer: the activity base class and Game.Activity, the activity
// that hosts the game (a C# 14 static extension property over a field).
using Android.App;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
    }

    public static class GameActivityExtension
    {
        static Activity sActivity;

        extension(Game)
        {
            public static Activity Activity
            {
                get { return sActivity; }
                set { sActivity = value; }
            }
        }
    }
}
