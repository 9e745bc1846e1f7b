/*
 * Wraps the Guide's asynchronous message box in a polling call. The first call opens the box and
 * returns null, and later calls return null while it is open. The first call after it closes
 * returns the pressed button's index, or -1 if none, and resets the state.
 */
using Microsoft.Xna.Framework.GamerServices;
using System;
using System.Collections.Generic;

namespace Aurora {
	class SimpleMessageBox {
        private static int? dialogResult = null;

        public static bool Showing { get; set; }

        public static int? ShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon) {
            if (Guide.IsVisible)
                return null;
            if (dialogResult != null) {
                var toRet = dialogResult;
                dialogResult = null;
                Showing = false;
                return toRet;
            }
            if (Showing)
                return null;
            Showing = true;
            // This shows the message box ASYNCHRONOUSlY.
            Guide.BeginShowMessageBox(title, text, buttons, focusButton, icon, MessageBoxEnd, null);
            return null;
        }

        /// <summary>
        /// Runs when the box closes; -1 replaces null so a dismissed box can be told apart from one
        /// still pending.
        /// </summary>
        private static void MessageBoxEnd(IAsyncResult result) {
            dialogResult = Guide.EndShowMessageBox(result);
            if (dialogResult == null)
                dialogResult = -1;
        }
	}
}
