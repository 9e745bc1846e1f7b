/*
 * Represents one tracked pointer contact: where and when it started, its current and previous
 * positions, and its state, raising InputLocationStateChanged when the state is set.
 * TouchInputLocation ties a contact to a touch id and starts in Pressed. InputSimplifier creates
 * these contacts and then moves and releases them through the Location and InputState setters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace SollaRio
{
    /// <summary>
    /// Carries both the state being entered and the state being left.
    /// </summary>
    public class InputLocationStateChangedEventArgs : EventArgs
    {
        InputState mNewState;
        InputState mOldState;

        public InputState NewState
        {
            get
            {
                return mNewState;
            }
        }

        public InputState OldState
        {
            get
            {
                return mOldState;
            }
        }

        public InputLocationStateChangedEventArgs(InputState newstate, InputState oldstate)
        {
            mNewState = newstate;
            mOldState = oldstate;
        }
    }

    public class InputLocation
    {
        protected float mStartTime;
        protected Vector3 mStartLocation;
        protected Vector3 mLastLocation;
        protected Vector3 mLocation;

        protected InputState mInputState;

        public float StartTime
        {
            get { return mStartTime; }
        }

        public Vector3 StartLocation
        {
            get { return mStartLocation; }
        }

        public Vector3 LastLocation
        {
            get { return mLastLocation; }
        }

        public Vector3 Location
        {
            get { return mLocation; }
            // Each assignment shifts the current location into LastLocation, so LastLocation holds
            // the value before the most recent set, not the start.
            set {mLastLocation = mLocation; mLocation = value; }
        }

        /// <summary>
        /// True when at least one handler is subscribed.
        /// </summary>
        public bool Attached
        {
            get
            {
                if (InputLocationStateChanged == null)
                    return false;
                else
                    return true;
            }
        }

        public InputState InputState
        {
            get { return mInputState; }
            set
            {
                // Fires on any change and on every assignment made while the state is Moved, so
                // repeated Moved updates each notify; repeating Pressed or Released does not. The
                // state is stored before raising, so handlers read the new value.
                if (mInputState != value || mInputState == InputState.Moved)
                {
                    InputLocationStateChangedEventArgs e = new InputLocationStateChangedEventArgs(value, mInputState);
                    mInputState = value;

                    RaiseInputLocationStateChanged(e);

                }
            }
        }

        public event EventHandler<InputLocationStateChangedEventArgs> InputLocationStateChanged;

        protected virtual void RaiseInputLocationStateChanged(InputLocationStateChangedEventArgs e)
        {
            if (InputLocationStateChanged != null)
                InputLocationStateChanged(this, e);
        }

        /// <summary>
        /// Start, current and last locations all begin at loc, so LastLocation equals Location
        /// until the first set.
        /// </summary>
        public InputLocation(Vector3 loc, float time)
        {
            mStartTime = time;
            mStartLocation = loc;

            mLocation = loc;
            mLastLocation = loc;
        }

    }

    public class MouseInputLocation : InputLocation
    {
        public MouseInputLocation(Vector3 loc, float time)
            : base(loc, time)
        {
        }
    }

    public class TouchInputLocation : InputLocation
    {
        public int mTouchID;

        public TouchInputLocation(Vector3 loc, float time, TouchLocation tl)
            : base(loc, time)
        {
            mTouchID = tl.Id;
            // Assigned to the field rather than through the property, so creation raises no
            // state-change event.
            mInputState = InputState.Pressed;
        }
    }
}
