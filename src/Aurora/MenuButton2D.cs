/*
 * Makes a 2D button that raises Clicked only when a press and the following release both land
 * inside it. OnMousePressed records whether the press hit, and OnMouseReleased checks again,
 * raises the event and clears the record. While that record is set, the static
 * InputSimplifier.Holding event is forwarded as Holding. The constructor subscribes to that static
 * event and Dispose unsubscribes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Aurora
{
    public class MenuButton2D : Object2D, IDisposable
    {
        bool mMousePressedInside = false;
        bool mFeedBack = true;

        public event EventHandler Clicked;

        protected virtual void RaiseClicked(EventArgs e)
        {
            // Copying to a local means a handler removed between the check and the call cannot
            // leave a null delegate to invoke.
            EventHandler handler = Clicked;

            if (handler != null)
            {
                handler(this, e);
            }
        }


        public event EventHandler Holding;

        protected virtual void RaiseHolding(EventArgs e)
        {
            EventHandler handler = Holding;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public MenuButton2D(float width, float height, float depth, Texture2D texture)	:
            base(width, height, depth, texture)	{
            InputSimplifier.Holding += new EventHandler(InputSimplifier_Holding);
            
        }

        public virtual void Dispose()				
        {
            // A new delegate for the same method and instance compares equal to the one added, so
            // this removes it; until then the static event keeps the button referenced.
            InputSimplifier.Holding -= new EventHandler(InputSimplifier_Holding);
        }

        public bool OnMousePressed(Vector3 mousepos)
        {
             bool foundCollision = ContainsPoint(mousepos);


            mMousePressedInside = foundCollision;
            
            return foundCollision;
        }


        public bool OnMouseReleased(Vector3 mousepos)
        {
            bool foundCollision = ContainsPoint(mousepos);

			
            if (mMousePressedInside)
            {
                if (foundCollision)
                {   
                    RaiseClicked(null);
                }
            }

            // Cleared on every release, hit or not, so the next click needs a fresh press inside.
            mMousePressedInside = false;

            return foundCollision;
        }


        void InputSimplifier_Holding(object sender, EventArgs e)
        {
            if (mMousePressedInside)
            {
                RaiseHolding(e);
            }
        }

    }
}
