/*
 * A modal message box is drawn over the scene from a translucent background billboard, an OK
 * button, an optional Cancel button and two centered lines of shadowed text. Setting Active pushes
 * or pops the box on the InputSimplifier screen stack, and the Back handler raises Closed only
 * while the box is the active screen. Update turns the app's pressed flag into single press and
 * release edges and forwards them to the buttons. An OK click runs a one-shot callback, and Draw
 * recomputes the button positions every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Aurora;
using System.Xml.Serialization;

namespace Aurora
{
    public class MessageBox2D
    {
        public event EventHandler Closed;

        /// <summary>
        /// When called from the Back handler, subscribers receive null instead of an EventArgs
        /// instance.
        /// </summary>
        protected virtual void RaiseClosed(EventArgs e)
        {
            if (Closed != null)
                Closed(this, e);
        }

        /// <summary>
        /// True while the pointer was up at the last Update, so each press and each release is
        /// forwarded only once per transition.
        /// </summary>
        private bool mLastReleased = true;

        private SpriteBatch mSpriteBatch;
        private SpriteBatch mSpriteBatchShadow;
        private SpriteFont mFont;

        private GraphicsDevice mGraphicsDevice = null;

        private Object2D mBackground;
        private MenuButton2D mOK;
        private MenuButton2D mCancel;
        private string mText;
        private string mText2;
        private bool mActive;
        // Default Values
        private float   mRatio          = 1f;
        private float   mButtonSize     = 0.1f;

        private bool    mShowCancel     = true;
        private okHandler mOKCallback   = null;

        public MenuButton2D OK
        {
            get { return mOK; }
        }

        public MenuButton2D Cancel
        {
            get { return mCancel; }
        }

        public string Text
        {
            get { return mText; }
            // Assigning Text clears Text2, so a second line must be set after Text.
            set { mText = value; mText2 = ""; }
        }

        public string Text2
        {
            get { return mText2; }
            set { mText2 = value; }
        }

        public bool Active
        {
            get { return mActive; }
            set
            {
                // Every assignment calls push or pop, even when the value has not changed.
                mActive = value;
                if (mActive)
                    InputSimplifier.PushScreenStack(this);
                else
                    InputSimplifier.PopScreenStack(this);
            }
        }

        public bool ShowCancel
        {
            get { return mShowCancel; }
            set { mShowCancel = value; }
        }

        public okHandler OKCallback
        {
            get { return mOKCallback; }
            set { mOKCallback = value; }
        }

        public MessageBox2D(GraphicsDevice graphicsDevice, Texture2D texture, Texture2D backtex, SpriteFont font)
        {
            mActive = false;

            mGraphicsDevice = graphicsDevice;
            // Button heights are multiplied by this ratio; at 800x480 it is 1.667, so a button 0.1
            // wide becomes 0.1667 high.
            mRatio = (float)AuroraApp.Instance.Width / AuroraApp.Instance.Height;

            mSpriteBatch = new SpriteBatch(mGraphicsDevice);
            mSpriteBatchShadow = new SpriteBatch(mGraphicsDevice);
            mFont = font;

            // Background is 0.8 by 0.7 units; its texture is split into one column and two rows,
            // and the top tile is shown.
            mBackground = new Object2D(0.8f, 0.7f, 0f, backtex);
            mBackground.TilesX = 1;
            mBackground.TilesY = 2;
            mBackground.ActiveTileX = 0;
            mBackground.ActiveTileY = 0;
            mBackground.Alpha = 0.9f;
            mBackground.InitBillBoard();
            // Draw moves the background to the origin each frame, so this starting position does
            // not persist.
            mBackground.Position = new Vector3(-mBackground.Width / 2, -mBackground.Height / 2, 0f);

            mOK = new MenuButton2D(mButtonSize, mButtonSize, 0f, texture);
            mOK.TilesX = 4;
            mOK.TilesY = 4;
            mOK.ActiveTileX = 0;
            mOK.ActiveTileY = 3;
            mOK.Alpha = 1f;
            mOK.Height = mOK.Width * mRatio;
            mOK.InitBillBoard();
            mOK.Position = new Vector3(mBackground.Position.X - mBackground.Width / 2, mBackground.Position.Y - mBackground.Height/2 + mOK.Height, 0f);
            // Only OK is wired to a handler; Cancel's clicks are left to outside subscribers
            // through the Cancel property.
            mOK.Clicked += new EventHandler(mOK_Clicked);

            mCancel = new MenuButton2D(mButtonSize, mButtonSize, 0f, texture);
            mCancel.TilesX = 4;
            mCancel.TilesY = 4;
            mCancel.ActiveTileX = 2;
            mCancel.ActiveTileY = 1;
            mCancel.Alpha = 1f;
            mCancel.Height = mOK.Width * mRatio;
            mCancel.InitBillBoard();
            mCancel.Position = new Vector3(mBackground.Position.X + mBackground.Width / 2, mBackground.Position.Y - mBackground.Height / 2 + mCancel.Height, 0f);

            InputSimplifier.BackClicked += new EventHandler(InputSimplifier_BackClicked);
        }

        void mOK_Clicked(object sender, EventArgs e)
        {
            // The callback runs at most once and is then cleared, so later OK clicks do nothing
            // until a new one is assigned.
            if (mOKCallback != null)
            {
                mOKCallback();
            }
            mOKCallback = null;
        }

        void InputSimplifier_BackClicked(object sender, EventArgs e)
        {
            // Back closes the box only when it is active, it sits on top of the screen stack, and
            // no screen has just been popped.
            if (mActive && InputSimplifier.LastPopped == null && InputSimplifier.ActiveScreen == this)
                RaiseClosed(null);
        }

        #region Mouse
        public void OnMousePressed(Vector3 mousepos)
        {
            mOK.OnMousePressed(mousepos);
            // A hidden Cancel takes no press, so its release raises no click.
            if (mShowCancel)
                mCancel.OnMousePressed(mousepos);
        }

        public void OnMouseReleased(Vector3 mousepos)
        {
            mOK.OnMouseReleased(mousepos);
            mCancel.OnMouseReleased(mousepos);
        }
        #endregion

        public void Update(float msec)
        {
            // State changes
            if (mLastReleased && AuroraApp.Instance.Pressed)
            {
                mLastReleased = false;
                OnMousePressed(AuroraApp.Instance.MouseNormalized);
            }
            if (!mLastReleased && !AuroraApp.Instance.Pressed)
            {
                mLastReleased = true;
                OnMouseReleased(AuroraApp.Instance.MouseNormalized);
            }
        }

        public void Draw(GraphicsDevice g, BasicEffect eff)
        {
            mBackground.Position = new Vector3(0, 0, 0f);
            // OK sits left and Cancel right of center, each inset from 90% of the background size
            // by twice the button's own size.
            mOK.Position = new Vector3(mBackground.Position.X - mBackground.Width * 0.9f + mOK.Width * 2f, mBackground.Position.Y - mBackground.Height * 0.9f + mOK.Height * 2f, 0f);
            mCancel.Position = new Vector3(mBackground.Position.X + mBackground.Width * 0.9f - mCancel.Width * 2f, mBackground.Position.Y - mBackground.Height * 0.9f  + mCancel.Height * 2f, 0f); 

            // With Cancel hidden, OK is centered horizontally at the same height.
            if (!mShowCancel)
            {
                mOK.Position = new Vector3(mBackground.Position.X, mBackground.Position.Y - mBackground.Height * 0.9f + mOK.Height * 2f, 0f); 
            }

            mBackground.Draw(g, eff);
            // draw
            mOK.Draw(mGraphicsDevice, eff);
            if (mShowCancel)
                mCancel.Draw(mGraphicsDevice, eff);

            mSpriteBatch.Begin();
            // Using half the measured size as origin centers the text on textPos: horizontally
            // mid-viewport and one third down from the top.
            Vector2 origin = mFont.MeasureString(mText) / 2;
            Vector2 textPos = new Vector2(mGraphicsDevice.Viewport.Width / 2, mGraphicsDevice.Viewport.Height / 3);
            // The second line is shifted down by the unscaled height of the first line, even
            // though the first is drawn at scale 1.2.
            Vector2 textPos2 = new Vector2(mGraphicsDevice.Viewport.Width / 2, mGraphicsDevice.Viewport.Height / 3 + mFont.MeasureString(mText).Y);
            Vector2 textsize2 = mFont.MeasureString(mText2);
            Vector2 origin2 = textsize2 / 2;

            float   textScale   = 1.2f;
            float   textScale2  = 0.8f;

            // Each line is drawn twice: a dark copy offset 2 pixels down-right as a shadow, then
            // the white text over it.
            mSpriteBatch.DrawString(mFont, mText, textPos + new Vector2(2f, 2f), Color.DarkSlateGray, 0, origin, textScale, SpriteEffects.None, 0.5f);
            mSpriteBatch.DrawString(mFont, mText, textPos, Color.White, 0, origin, textScale, SpriteEffects.None, 0.5f);

            mSpriteBatch.DrawString(mFont, mText2, textPos2 + new Vector2(2f, 2f), Color.DarkSlateGray, 0, origin2, textScale2, SpriteEffects.None, 0.5f);
            mSpriteBatch.DrawString(mFont, mText2, textPos2, Color.White, 0, origin2, textScale2, SpriteEffects.None, 0.5f);

            mSpriteBatch.End();
        }

        /// <summary>
        /// Signature of the parameterless callback run when OK is clicked.
        /// </summary>
        public delegate void okHandler();
    }
}
