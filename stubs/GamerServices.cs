// Stand-in for XNA's GamerServices and Storage, which MonoGame dropped. There is no store here:
// the game always counts as unpaid (IsTrialMode), and a message box has no overlay to show in, so
// it is printed on stdout and ends without a choice.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Alert, Error, Warning }

    public static class Guide
    {
        public static bool SimulateTrialMode { get; set; }

        public static bool IsTrialMode
        {
            get { return true; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text + " [" + string.Join("/", buttons) + "]");
            Task<int?> result = Task.FromResult<int?>(null);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }
    }
}

namespace Microsoft.Xna.Framework.Storage { }
