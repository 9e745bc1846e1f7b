/*
 * Polls gamepad, keyboard and touch once per Update call and turns changes since the previous call
 * into static events: back presses, gamepad A presses, touch press and release, double taps and
 * holds. It also keeps a static stack of screen objects plus the object popped in the current
 * update, so handlers can tell which screen is on top and whether another already reacted. Active
 * touches are tracked as TouchInputLocation objects matched by touch id. Each edge is found by
 * comparing with the state saved at the end of the previous Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SollaRio;

namespace Aurora
{
    /// <summary>
    /// Carries the gamepad button that went down; Update only raises this for Buttons.A.
    /// </summary>
    public class GPClickEventArgs : EventArgs
    {
        private Buttons mButton;

        public Buttons Button
        {
            get { return mButton; }
            set { mButton = value; }
        }

        public GPClickEventArgs(Buttons but)
        {
            mButton = but;
        }
    }

    /// <summary>
    /// Reports a press (true) or a release (false); Update uses Buttons.A for touch presses and
    /// releases.
    /// </summary>
    public class MouseChangedEventArgs : EventArgs
    {
        Buttons mButton;
        bool mPressed;

        public bool Pressed
        {
            get
            {
                return mPressed;
            }
        }

        public Buttons Button
        {
            get
            {
                return mButton;
            }
        }

        public MouseChangedEventArgs(Buttons but, bool pressed)
        {
            mButton = but;
            mPressed = pressed;
        }
    }

    public class InputSimplifier
    {
        private GamePadState mOldState;
        private KeyboardState mOldKBState;
        private MouseState mOldMouseState;
        /// <summary>
        /// Whether any touch was pressed or moved in the previous Update; the click edges compare
        /// against this rather than against the mouse.
        /// </summary>
        private bool mOldTouchState;
        /// <summary>
        /// Running sum of the msec values passed to Update; the 0.3 and 1.0 thresholds below are in
        /// these units.
        /// </summary>
        private float mMSec = 0;
        /// <summary>
        /// Value of mMSec at the last detected press, used by the double-tap and hold tests.
        /// </summary>
        private float mLastLeftClicked = 0f;
        private int mScreenWidth;
        private int mScreenHeight;

        /// <summary>
        /// The backing flag is static while this property belongs to an instance, so every
        /// InputSimplifier reports the same value.
        /// </summary>
        public bool IsHolding
        {
            get
            {
                return mHolding;
            }
        }

        static bool mHolding;        

        /// <summary>
        /// The top of the stack is the last element.
        /// </summary>
        public static List<object> mScreenStack = new List<object>();

        /// <summary>
        /// Reset to null at the start of every Update, so it only names an object popped later in
        /// the same update, for example by a BackClicked handler.
        /// </summary>
        public static object LastPopped
        {
            set
            {
                mLastPopped = value;
            }
            get
            {
                return mLastPopped;
            }
        }

        /// <summary>
        /// Removes poprequest only when it is the top entry, records it in LastPopped and returns
        /// true. A request for a lower entry leaves the stack unchanged and returns false. On an
        /// empty stack the index -1 throws, and the catch turns that into true without touching
        /// LastPopped.
        /// </summary>
        public static bool PopScreenStack(object poprequest)
        {
            try
            {
                if (mScreenStack[mScreenStack.Count - 1] == poprequest)
                {
                    mScreenStack.Remove(poprequest);
                    mLastPopped = poprequest;
                    return true;
                }
                return false;
            }
            catch
            {
                return true;
            }

        }

        /// <summary>
        /// Returns null for an empty stack instead of throwing.
        /// </summary>
        public static object ActiveScreen
        {
            get
            {
                if (mScreenStack.Count == 0)
                    return null;

                return mScreenStack[mScreenStack.Count - 1];
            }
        }

        public static void PushScreenStack(object pushobject)
        {
            mScreenStack.Add(pushobject);
        }

        static object mLastPopped = null;

        #region Events
        /// <summary>
        /// These static events are raised through instance methods, so the sender is the
        /// InputSimplifier that detected the input.
        /// </summary>
        public static event EventHandler BackClicked;

        protected virtual void RaiseBackClicked(EventArgs e)
        {
            if (BackClicked != null)
                BackClicked(this, e);
        }


        public static event EventHandler<GPClickEventArgs> GPButtonClicked;

        protected virtual void RaiseGPButtonClicked(GPClickEventArgs e)
        {
            if (GPButtonClicked != null)
                GPButtonClicked(this, e);
        }

        public static event EventHandler<MouseChangedEventArgs> MouseButtonChanged;

        protected virtual void RaiseMouseButtonChanged(MouseChangedEventArgs e)
        {
            if (MouseButtonChanged != null)
                MouseButtonChanged(this, e);
        }

        public static event EventHandler<MouseChangedEventArgs> MouseDoubleClicked;

        protected virtual void RaiseMouseButtonDoubleClicked(MouseChangedEventArgs e)
        {
            if (MouseDoubleClicked != null)
                MouseDoubleClicked(this, e);
        }


        public static event EventHandler Holding;

        protected virtual void RaiseHolding(EventArgs e)
        {
            if (Holding != null)
                Holding(this, e);
        }


        #endregion

        /// <summary>
        /// Touches currently down: entries are added on Pressed and removed on Released.
        /// </summary>
        List<InputLocation> mInputLocations = new List<InputLocation>();

        public InputSimplifier(int screenwidth,int screenheight)
        {
            mScreenWidth = screenwidth;
            mScreenHeight = screenheight;

            mHolding = false;
            // Seeding the old states with the current ones keeps buttons already held at start-up
            // from counting as new presses.
            mOldState = GamePad.GetState(PlayerIndex.One);
            mOldKBState = Keyboard.GetState();
            mOldMouseState = Mouse.GetState();
            mOldTouchState = false;
        }

        public void Update(float msec)
        {
            GamePadState currentState = GamePad.GetState(PlayerIndex.One);
            KeyboardState currentKBState = Keyboard.GetState();
            MouseState currentMouseState = Mouse.GetState();


            bool mouseStateChanged = false;
            bool currentTouchState = currentMouseState.LeftButton == ButtonState.Pressed;
            bool oldTouchState = mOldMouseState.LeftButton == ButtonState.Pressed;

            mLastPopped = null;           

            mMSec += msec;
            {
                TouchCollection tc = TouchPanel.GetState();

                foreach (TouchLocation tl in tc)
                {
                    // Any touch reported as Pressed or Moved marks the screen as touched for this
                    // update.
                    if (tl.State == TouchLocationState.Pressed || tl.State == TouchLocationState.Moved)
                    {
                        mouseStateChanged = true;
                    }

                    // Normalizes to 0..1 with y flipped so up is positive; for example, on a 480
                    // by 800 screen, a touch at (240, 200) becomes (0.5, 0.75).
                    float xloc = tl.Position.X / mScreenWidth;
                    float yloc = 1f - tl.Position.Y / mScreenHeight;
                    Vector3 touchpos = new Vector3(xloc, yloc, 0);

                    if (tl.State == TouchLocationState.Pressed)
                    {
                        TouchInputLocation touchLocation = new TouchInputLocation(touchpos, mMSec, tl);
                        mInputLocations.Add(touchLocation);
                    }

                    if (tl.State == TouchLocationState.Released)
                    {
                        TouchInputLocation touchRemove = null;

                        foreach (InputLocation inputloc in mInputLocations)
                        {
                            if (inputloc is TouchInputLocation)
                            {
                                if (((TouchInputLocation)inputloc).mTouchID == tl.Id)
                                {
                                    touchRemove = (TouchInputLocation)inputloc;
                                    touchRemove.Location = touchpos;
                                    // Location and state are updated before removal, so a
                                    // subscriber to the location's event sees the final position
                                    // together with Released.
                                    touchRemove.InputState = InputState.Released;
                                    break;
                                }
                            }
                        }
                        // If no matching touch is found this removes nothing.
                        mInputLocations.Remove(touchRemove);
                    }

                    if (tl.State == TouchLocationState.Moved)
                    {
                        // There is no break here, so every tracked location with this id is
                        // updated.
                        foreach (InputLocation inputloc in mInputLocations)
                        {
                            if (inputloc is TouchInputLocation)
                            {
                                TouchInputLocation touchFind = (TouchInputLocation)inputloc;
                                if (touchFind.mTouchID == tl.Id)
                                {
                                    touchFind.Location = touchpos;
                                    touchFind.InputState = InputState.Moved;
                                }
                            }
                        }
                    }

                }
            }

            // The press state used below comes from touches only and replaces the mouse-based
            // value computed at the top.
            currentTouchState = mouseStateChanged;
            oldTouchState = mOldTouchState;

            // Gamepad Back and keyboard Back each raise BackClicked on their own rising edge, so
            // both going down in the same update raise it twice.
            if (currentState.Buttons.Back == ButtonState.Pressed)
            {

                if (mOldState.Buttons.Back == ButtonState.Released)
                {
                    RaiseBackClicked(null);
                }
            }

            if (currentKBState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Back))
            {
                if (mOldKBState.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.Back))
                {
                    RaiseBackClicked(null);
                }
            }

            if (currentState.Buttons.A == ButtonState.Pressed)
            {
                if (mOldState.Buttons.A == ButtonState.Released)
                {
                    RaiseGPButtonClicked(new GPClickEventArgs(Buttons.A));
                }
            }

            // On a rising edge of the touch state, a press within 0.3 of the previous one first
            // raises MouseDoubleClicked and then the normal press event. For example, presses at
            // 5.0 and 5.2 are 0.2 apart, which counts as a double tap.
            if (currentTouchState == true && oldTouchState == false)
            {
                if (mMSec - mLastLeftClicked < 0.3f)
                {
                    RaiseMouseButtonDoubleClicked(new MouseChangedEventArgs(Buttons.A, true));
                }
                RaiseMouseButtonChanged(new MouseChangedEventArgs(Buttons.A, true));
                
                mLastLeftClicked = mMSec;
            }

            // Holding fires at most once per press: after more than 1.0 since the last press with
            // the touch still down, mHolding latches true until the release below clears it.
            if ((mMSec - mLastLeftClicked > 1.0f) && mHolding == false)
            {
                if(currentTouchState == true)
                {
                    mHolding = true;
                    RaiseHolding(null);
                }

            }

            // A falling edge raises the release event and rearms the hold detection.
            if (currentTouchState == false)
            {
                if (oldTouchState == true)
                {
                    RaiseMouseButtonChanged(new MouseChangedEventArgs(Buttons.A, false));
                    mHolding = false;
                }
            }

            mOldState = currentState;
            mOldKBState = currentKBState;
            mOldMouseState = currentMouseState;
            // Stores the touch-derived state, not the mouse button, so the next update compares
            // touch with touch.
            mOldTouchState = mouseStateChanged;

        }
    }

}
