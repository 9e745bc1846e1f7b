/*
 * Provides a color-picker screen: a background panel, OK and Cancel buttons, a grid of 3 by 8 hue
 * swatches and a preview button that shows the picked color. Clicking a swatch copies its color
 * into the preview button, and NewColor reads that back with its alpha rescaled. Update polls the
 * app's pressed state and passes each press or release edge to the OK, Cancel and swatch buttons.
 * Setting Active pushes the screen onto the InputSimplifier screen stack or pops it off, and a
 * back press while this screen is on top raises Closed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Aurora {
    public class ColorSelectScreen {
        public event EventHandler Closed;
        /// <summary>
        /// The back handler calls this with null EventArgs, so subscribers get a null second
        /// argument.
        /// </summary>
        protected virtual void RaiseClosed(EventArgs e) {
            if (null != Closed) Closed(this, e);
        }

        public MenuButton2D OK {
            get { return mOK; }
        }
        public MenuButton2D Cancel { get { return mCancel; } }

        public string Text {
            get { return mText; }
            // Assigning Text clears Text2, so Text2 has to be set after Text.
            set { mText = value; mText2 = ""; }
        }
        public string Text2 {
            get { return mText2; }
            set { mText2 = value; }
        }

        public bool Active {
            get { return mActive; }
            set {
                // Activation and deactivation keep the InputSimplifier screen stack in step; the
                // back handler checks that stack to decide whether this screen is on top.
                mActive = value;
                if (mActive) {
                    InputSimplifier.PushScreenStack(this);
                } else {
                    InputSimplifier.PopScreenStack(this);
                }
            }
        }

        public Color NewColor {
            get {
                // Reverses the setter's scaling using the preview button's current color. Alpha is
                // divided by 6 (integer division), then by mul = 1 + G/255. For a picked swatch
                // with A=255 and G=0, the result is 255/6 = 42, and 42/1 = 42.
                mNewColor = mNewColorButton.Color;

                var mul = 1f + (((float)mNewColor.G) / 255);

                mNewColor.A /= 6;

                mNewColor.A = (byte)((1 / mul) * mNewColor.A);

                return mNewColor;
            }
            set {
                // Multiplies alpha by mul = 1 + G/255 and then by 6 in byte arithmetic. For
                // example, A=20 and G=255 give 20×2 = 40 and then 240, and the getter turns that
                // back into 20. The round trip only holds while the scaled alpha fits in a byte.
                mNewColor = value;

                var mul = 1f + (((float)mNewColor.G) / 255);
                mNewColor.A = (byte)(mul * mNewColor.A);

                mNewColor.A *= 6;

                mNewColorButton.Color = mNewColor;
                mNewColorButton.InitBillBoard();
            }
        }

        public ColorButton2D RequestButton {
            get { return mRequestButton; }
            set { mRequestButton = value; }
        }

        private SpriteBatch mSpriteBatch;
        private SpriteBatch mSpriteBatchShadow;
        private SpriteFont mFont;
        private GraphicsDevice mGraphicsDevice;

        private Object2D mBackground;
        private MenuButton2D mOK;
        private MenuButton2D mCancel;

        private string mText;
        private string mText2;

        private bool mActive;

        private Texture2D mMenuTexture;

        private bool mLastReleased = true;

        private float mRatio = 1;

        private float mButtonSize = .1f;

        ColorButton2D mNewColorButton;

        Color mNewColor;

        ColorButton2D mRequestButton;

        /// <summary>
        /// Converts hue in degrees, saturation and lightness (0–1) to a Color with alpha a. fMax
        /// and fMin are the largest and smallest channel values, and fMid is placed between them
        /// according to where the hue falls inside its 60° sextant.
        /// </summary>
        public static Color ColorFromAhsb(int a, float h, float s, float b) {

            // With zero saturation the hue does not matter, so all three channels equal b×255.
            if (0 == s) {
                return new Color(Convert.ToInt32(b * 255), Convert.ToInt32(b * 255), Convert.ToInt32(b * 255), a);
            }

            float fMax, fMid, fMin;
            int iSextant;

            if (0.5 < b) {
                fMax = b - (b * s) + s;
                fMin = b + (b * s) - s;
            } else {
                fMax = b + (b * s);
                fMin = b - (b * s);
            }

            // Example with h=60, s=1 and b=0.5: fMax=1 and fMin=0, the sextant is 1 and h becomes
            // 1, then 1−2 = −1. Because the sextant is odd, fMid = 0 − (−1) = 1, so case 1 returns
            // (255,255,0). For h≥300, subtracting 360 makes h negative, which keeps fMid ramping
            // correctly within sextant 5.
            iSextant = (int)Math.Floor(h / 60f);
            if (300f <= h) {
                h -= 360f;
            }
            h /= 60f;
            h -= 2f * (float)Math.Floor(((iSextant + 1f) % 6f) / 2f);
            if (0 == iSextant % 2) {
                fMid = h * (fMax - fMin) + fMin;
            } else {
                fMid = fMin - h * (fMax - fMin);
            }

            int iMax = Convert.ToInt32(fMax * 255);
            int iMid = Convert.ToInt32(fMid * 255);
            int iMin = Convert.ToInt32(fMin * 255);

            // Each sextant puts the max, mid and min values into a different channel order. An h
            // of 360 gives sextant 6, which falls to the default and yields pure red, the same as
            // h=0.
            switch (iSextant) {
                case 1:
                    return new Color(iMid, iMax, iMin, a);
                case 2:
                    return new Color(iMin, iMax, iMid, a);
                case 3:
                    return new Color(iMin, iMid, iMax, a);
                case 4:
                    return new Color(iMid, iMin, iMax, a);
                case 5:
                    return new Color(iMax, iMin, iMid, a);
                default:
                    return new Color(iMax, iMid, iMin, a);
            }
        }

        public ColorSelectScreen(GraphicsDevice graphicsDevice, Texture2D texture, Texture2D backtex, SpriteFont font) {
            mActive = false;
            mGraphicsDevice = graphicsDevice;
            // The aspect ratio is used as Height = Width × mRatio on the buttons. Screen
            // coordinates run from −1 to 1 on both axes, so this makes the buttons look square on
            // a non-square viewport.
            mRatio = (float)AuroraApp.Instance.Width / AuroraApp.Instance.Height;

            mMenuTexture = texture;

            // The list must exist before CreateColorButtons, which first disposes and clears
            // whatever it holds.
            mButtons = new List<MenuButton2D>();

            mSpriteBatch = new SpriteBatch(mGraphicsDevice);
            mSpriteBatchShadow = new SpriteBatch(mGraphicsDevice);

            mFont = font;

            mText = "Info";
            mText2 = "";

            // The background uses tile (0,0) of a 1×2 tile texture, with alpha 0.9 here; Draw
            // later sets its alpha to 1.
            mBackground = new Object2D(.8f, .7f, 0, backtex);
            mBackground.TilesX = 1;
            mBackground.TilesY = 2;
            mBackground.ActiveTileX = 0;
            mBackground.ActiveTileY = 0;
            mBackground.Alpha = 0.9f;
            mBackground.InitBillBoard();
            mBackground.Position = new Vector3(0, 0, 0);

            mOK = new MenuButton2D(mButtonSize, mButtonSize, 0, texture);
            mOK.TilesX = 4;
            mOK.TilesY = 4;
            mOK.ActiveTileX = 0;
            mOK.ActiveTileY = 3;
            mOK.Alpha = 1f;
            mOK.Height = mOK.Width * mRatio;
            mOK.InitBillBoard();
            // These positions are only initial values, because Draw recomputes the OK, Cancel and
            // preview positions every frame.
            mOK.Position = new Vector3(mBackground.Position.X - mBackground.Width / 2,
                                       mBackground.Position.Y - mBackground.Height / 2 + mOK.Height,
                                       0);

            mCancel = new MenuButton2D(mButtonSize, mButtonSize, 0, texture);
            mCancel.TilesX = 4;
            mCancel.TilesY = 4;
            mCancel.ActiveTileX = 2;
            mCancel.ActiveTileY = 1;
            mCancel.Alpha = 1f;
            mCancel.Height = mCancel.Width * mRatio;
            mCancel.InitBillBoard();
            mCancel.Position = new Vector3(mBackground.Position.X + mBackground.Width / 2,
                                           mBackground.Position.Y - mBackground.Height / 2 + mCancel.Height,
                                           0);


            CreateColorButtons();

            // The preview button is drawn but is not passed mouse events, so clicks on it do
            // nothing; its color changes only through swatch clicks or the NewColor setter.
            mNewColorButton = new ColorButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mNewColorButton.TilesX = 4;
            mNewColorButton.TilesY = 4;
            mNewColorButton.ActiveTileX = 0;
            mNewColorButton.ActiveTileY = 2;
            mNewColorButton.Alpha = 1f;
            mNewColorButton.Height = mNewColorButton.Width * mRatio;
            mNewColorButton.InitBillBoard();
            mNewColorButton.Position = new Vector3(mBackground.Position.X,
                                                   mBackground.Position.Y - mBackground.Height / 2 + mNewColorButton.Height,
                                                   0);

            InputSimplifier.BackClicked += new EventHandler(InputSimplifier_BackClicked);
        }

        List<MenuButton2D> mButtons;

        private void CreateColorButtons() {
            foreach (var item in mButtons) {
                item.Dispose();
            }
            mButtons.Clear();

            int rows = 3;
            int columns = 8;

            var swatchSize = .09f;

            // The grid's top-left swatch is placed near the background's upper-left edge, inset by
            // multiples of the swatch size.
            Vector3 offsetpos = new Vector3(mBackground.Position.X - (mBackground.Width * 1) + (swatchSize * 1.9f),
                                                      mBackground.Position.Y + (mBackground.Height * 1) - (swatchSize * 2),
                                                      0);

            for (int n = 0; n < rows; n++) {
                for (int m = 0; m < columns; m++) {
                    var col = new ColorButton2D(swatchSize, swatchSize, 0, mMenuTexture);
                    col.TilesX = 4;
                    col.TilesY = 4;
                    col.ActiveTileX = 0;
                    col.ActiveTileY = 2;
                    col.Alpha = 1f;
                    col.Height = col.Width * mRatio;

                    int alpha = 255;

                    // The hue step is the integer 360/24 = 15, so the 24 swatches cover hues 0,
                    // 15, … 345 at full saturation and lightness 0.5.
                    col.Color = ColorFromAhsb(alpha, (360 / (columns * rows)) * (m + n * columns), 1, .5f);

                    var swatchColor = col.Color;
                    // Each channel is raised by 25 to lighten the swatch; the integer Color
                    // constructor clamps to 255, so pure red (255,0,0) becomes (255,25,25).
                    var r = swatchColor.R + 25;
                    var g = swatchColor.G + 25;
                    var b = swatchColor.B + 25;

                    col.Color = new Color(r, g, b, alpha);

                    col.InitBillBoard();
                    // Columns are 2×Width apart, the full quad width, so swatches in a row touch.
                    // Rows step down 3.3×Width.
                    col.Position = offsetpos + new Vector3(col.Width * 2 * (m), -col.Width * 3.3f * n, 0);

                    col.Clicked += new EventHandler(colBut_Clicked);

                    mButtons.Add(col);
                }
            }

        }

        void colBut_Clicked(object sender, EventArgs e) {
            // The cast relies on this handler being attached only to ColorButton2D swatches. The
            // preview gets the swatch's color, including its alpha of 255.
            ColorButton2D col = (ColorButton2D)sender;
            mNewColorButton.Color = col.Color;
            mNewColorButton.InitBillBoard();
        }

        void InputSimplifier_BackClicked(object sender, EventArgs e) {
            // Closed is raised only while the screen is active, is the active screen on the stack
            // and nothing was just popped. This stops a single back press from also closing a
            // screen underneath.
            if (mActive && InputSimplifier.LastPopped == null && InputSimplifier.ActiveScreen == this) {
                RaiseClosed(null);
            }
        }

        /// <summary>
        /// to be called on a mouse or touch down event
        /// </summary>
        /// <param name="mousepos">the position of the click</param>
        public void OnMousePressed(Vector3 mousepos) {
            // Every button gets the position and decides for itself whether it was hit.
            mOK.OnMousePressed(mousepos);
            mCancel.OnMousePressed(mousepos);
            foreach (var item in mButtons) {
                item.OnMousePressed(mousepos);
            }
        }

        /// <summary>
        /// to be called on a mouse or touch up event
        /// </summary>
        /// <param name="mousepos">the position of the release</param>
        public void OnMouseReleased(Vector3 mousepos) {
            mOK.OnMouseReleased(mousepos);
            mCancel.OnMouseReleased(mousepos);
            foreach (var item in mButtons) {
                item.OnMouseReleased(mousepos);
            }
        }

        /// <summary>
        /// update internal menu logic
        /// </summary>
        /// <param name="msec">the elapsed time</param>
        public void Update(float msec) {
            // mLastReleased tracks the previous state, so each physical press calls OnMousePressed
            // once and each release calls OnMouseReleased once, rather than once per frame.
            if (mLastReleased && AuroraApp.Instance.Pressed) {
                mLastReleased = false;
                OnMousePressed(AuroraApp.Instance.MouseNormalized);
            }
            if (!mLastReleased && !AuroraApp.Instance.Pressed) {
                mLastReleased = true;
                OnMouseReleased(AuroraApp.Instance.MouseNormalized);
            }
        }

        /// <summary>
        /// convert a position in 3D space into 2D space
        /// </summary>
        /// <param name="pos">3D position</param>
        /// <returns>2D position of a string</returns>
        private Vector2 ConvertToStringPos(Vector3 pos) {
            // Maps X from −1..1 to 0..viewport width and flips Y, so (0,0) goes to the viewport
            // center and (−1,1) to the top-left pixel.
            return new Vector2((pos.X + 1) * mGraphicsDevice.Viewport.Width / 2, (1 - pos.Y) * mGraphicsDevice.Viewport.Height / 2);
        }

        /// <summary>
        /// send the string to the sprite batch, align can be given center right or left
        /// </summary>
        private void DrawStringInternal(string text, Vector2 fontPos, int align, float scale, SpriteFont font) {
            mSpriteBatch.Begin();
            Vector2 origin = Vector2.Zero;
            Vector2 size = font.MeasureString(text);

            // Align 1 centers the text on fontPos, 2 puts the right edge on it and any other value
            // the left edge; every case centers the text vertically.
            switch (align) {
                case 1:
                    origin = new Vector2(size.X / 2, size.Y / 2);
                    break;
                case 2:
                    origin = new Vector2(size.X, size.Y / 2);
                    break;
                default:
                    origin = new Vector2(0, size.Y / 2);
                    break;
            }

            // The dark copy is drawn 2 pixels down and right first, so the white text drawn
            // afterward sits on top as a drop shadow.
            mSpriteBatch.DrawString(font, text, fontPos + new Vector2(2, 2), Color.DarkSlateGray, 0, origin, scale, SpriteEffects.None, 0.5f);
            mSpriteBatch.DrawString(font, text, fontPos, Color.White, 0, origin, scale, SpriteEffects.None, 0.5f);
            mSpriteBatch.End();
        }

        /// <summary>
        /// draws the menu
        /// </summary>
        /// <param name="g">the current graphics device</param>
        public void Draw(GraphicsDevice g, BasicEffect eff) {
            // Overrides the 0.9 alpha set in the constructor, so the background is drawn fully
            // opaque.
            mBackground.Alpha = 1;

            // OK goes to the bottom-left corner, Cancel to the bottom-right and the preview to the
            // bottom center, each inset by 1.5 times its own size.
            mOK.Position = new Vector3(mBackground.Position.X - mBackground.Width * 1f + mOK.Width * 1.5f,
                                       mBackground.Position.Y - mBackground.Height * 1f + mOK.Height * 1.5f,
                                       0);

            mCancel.Position = new Vector3(mBackground.Position.X + mBackground.Width * 1f - mCancel.Width * 1.5f,
                                           mBackground.Position.Y - mBackground.Height * 1f + mCancel.Height * 1.5f,
                                           0);

            mNewColorButton.Position = new Vector3(mBackground.Position.X,
                                                   mBackground.Position.Y - mBackground.Height * 1f + (mNewColorButton.Height * 1.5f),
                                                   0);

            // The background is drawn first so that the buttons and swatches appear over it.
            mBackground.Draw(g, eff);
            mOK.Draw(mGraphicsDevice, eff);
            mCancel.Draw(mGraphicsDevice, eff);
            mNewColorButton.Draw(mGraphicsDevice, eff);

            foreach (var item in mButtons) {
                item.Draw(mGraphicsDevice, eff);
            }
        }
    }
}
