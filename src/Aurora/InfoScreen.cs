/*
 * Draws an info panel with a translucent backdrop, an OK button, two ad buttons and shadowed text
 * lines. It turns the app's shared pressed flag into press and release calls on those buttons. The
 * panel puts itself on InputSimplifier's static screen stack when Active is set. A back press
 * raises Closed only while the panel is active, on top of that stack, and nothing else has popped
 * in the same input update. Update must run each frame for the buttons to see input, and Draw
 * repositions every sprite before drawing, so positions set in the constructor last only until the
 * first Draw.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using SollaRio;

namespace Aurora
{
    public class InfoScreen
    {
        /// <summary>
        /// Raised with null EventArgs when a back press reaches this screen while it is active and
        /// on top of the screen stack.
        /// </summary>
        public event EventHandler Closed;

        protected virtual void RaiseClosed(EventArgs e)
        {
            if (Closed != null)
                Closed(this, e);
        }

        SpriteBatch mSpriteBatch;
        SpriteBatch mSpriteBatchShadow;

        SpriteFont mFont;
        ContentManager mContent;
        GraphicsDevice mGraphicsDevice;

        Object2D mBackground;
        MenuButton2D mOK;
        MenuButton2D mDiscoveryAd;
        MenuButton2D mMadPixAd;

        string mText;
        string mText2;
        bool mActive = false;

        public MenuButton2D OK
        {
            get
            {
                return mOK;
            }
        }

        public MenuButton2D DiscoveryAd
        {
            get
            {
                return mDiscoveryAd;
            }
        }

        public MenuButton2D MadPixAd
        {
            get
            {
                return mMadPixAd;
            }
        }

        public string Text
        {
            get
            {
                return mText;
            }
            set
            {
                mText = value;
                // Setting the main text clears the secondary text, so Text2 has to be assigned
                // after Text.
                mText2 = "";
            }
        }

        public string Text2
        {
            get
            {
                return mText2;
            }
            set
            {
                mText2 = value;
            }
        }

        /// <summary>
        /// Assigning true pushes this screen onto InputSimplifier's stack and false asks to pop it.
        /// The pop only succeeds when this screen is the top entry, and each true assignment pushes
        /// another entry even if the screen is already active.
        /// </summary>
        public bool Active
        {
            get { return mActive; }
            set
            {
                mActive = value;
                if (mActive)
                {
                    InputSimplifier.PushScreenStack(this);
                }else
                {
                    InputSimplifier.PopScreenStack(this);
                }
            }
        }

        /// <summary>
        /// Width divided by height of the app, used to stretch button heights; for example, 800 by
        /// 480 gives about 1.667.
        /// </summary>
        float mRatio = 1f;

        /// <summary>
        /// Base button width, and also the vertical step between text rows in Draw.
        /// </summary>
        float mButtonSize = 0.1f;

        /// <summary>
        /// True while the pressed flag was last seen off; Update uses it to turn the level signal
        /// into one press call and one release call.
        /// </summary>
        bool mLastReleased = true;

        public InfoScreen(GraphicsDevice graphicsDevice, ContentManager con, Texture2D texture, Texture2D backtex,
          SpriteFont font)
        {
            mActive = false;

            mContent = con;
            mGraphicsDevice = graphicsDevice;
            mRatio = (float)AuroraApp.Instance.Width/AuroraApp.Instance.Height;

            mSpriteBatch = new SpriteBatch(mGraphicsDevice);
            mSpriteBatchShadow = new SpriteBatch(mGraphicsDevice);

            mFont = font;
            // Both ad buttons share this sheet and differ only in the active tile chosen below.
            Texture2D adtex = mContent.Load<Texture2D>("ad_buttons");

            mText = "Info";
            mText2 = "";

            mBackground = new Object2D(1f, 1f, 0f, backtex);
            mBackground.TilesX = 1;
            mBackground.TilesY = 2;
            mBackground.ActiveTileX = 0;
            mBackground.ActiveTileY = 0;
            mBackground.Alpha = 0.9f;
            mBackground.InitBillBoard();
            // Offsets by half the size so the backdrop is centred on the origin; Draw overrides
            // this every frame.
            mBackground.Position = new Vector3(-mBackground.Width / 2f, -mBackground.Height / 2f, 0);

            mOK = new MenuButton2D(mButtonSize, mButtonSize, 0f, texture);
            mOK.TilesX = 4;
            mOK.TilesY = 4;
            mOK.ActiveTileX = 0;
            mOK.ActiveTileY = 3;
            mOK.Alpha = 1f;
            // Height is width times the ratio: with a width of 0.1 and a ratio of 1.667, the OK
            // button is about 0.167 tall.
            mOK.Height = mOK.Width * mRatio;
            mOK.InitBillBoard();
            mOK.Position = new Vector3(mBackground.Position.X - mBackground.Width / 2f, mBackground.Position.Y - mBackground.Height / 2f + mOK.Height, 0);

            mDiscoveryAd = new MenuButton2D(mButtonSize * 2f, mButtonSize * 2f, 0f, adtex);
            mDiscoveryAd.TilesX = 4;
            mDiscoveryAd.TilesY = 4;
            mDiscoveryAd.ActiveTileX = 1;
            mDiscoveryAd.ActiveTileY = 0;
            mDiscoveryAd.Alpha = 1f;
            mDiscoveryAd.Height = mDiscoveryAd.Width * mRatio;
            mDiscoveryAd.InitBillBoard();
            mDiscoveryAd.Position = new Vector3(-mBackground.Width / 2f, mBackground.Position.Y - mBackground.Height / 2f + mDiscoveryAd.Height, 0);
            // Only the ad buttons get Clicked handlers in this class; OK has none here and is
            // reached through the OK property.
            mDiscoveryAd.Clicked += new EventHandler(mDiscoveryAd_Clicked);

            mMadPixAd = new MenuButton2D(mButtonSize * 2f, mButtonSize * 2f, 0f, adtex);
            mMadPixAd.TilesX = 4;
            mMadPixAd.TilesY = 4;
            mMadPixAd.ActiveTileX = 0;
            mMadPixAd.ActiveTileY = 0;
            mMadPixAd.Alpha = 1f;
            mMadPixAd.Height = mMadPixAd.Width * mRatio;
            mMadPixAd.InitBillBoard();
            mMadPixAd.Position = new Vector3(-mBackground.Width / 2f, mBackground.Position.Y - mBackground.Height / 2f + mMadPixAd.Height, 0);
            mMadPixAd.Clicked += new EventHandler(mMadPixAd_Clicked);

            // Every InfoScreen instance subscribes to the static event, so each one receives every
            // back press; the handler filters by Active and by stack position.
            InputSimplifier.BackClicked += new EventHandler(InputSimplifier_BackClicked);
        }

        /// <summary>
        /// Passes a fixed application id string to AppLicense.GotoApp; the MadPix handler below
        /// does the same with its own id.
        /// </summary>
        void mDiscoveryAd_Clicked(object sender, EventArgs e)
        {
            AppLicense.GotoApp("YOUR_DISCOVERY_APP_ID");
        }

        void mMadPixAd_Clicked(object sender, EventArgs e)
        {
            AppLicense.GotoApp("YOUR_MADPIX_APP_ID");
        }


        void InputSimplifier_BackClicked(object sender, EventArgs e)
        {
            if (mActive)
            {
                // LastPopped is cleared at the start of each InputSimplifier.Update, so a non-null
                // value means some screen already popped during this same back press. Skipping in
                // that case stops one press from acting on this screen as well.
                if (InputSimplifier.LastPopped == null)
                {
                    // Only the top screen reacts, so an InfoScreen covered by another screen
                    // ignores the press.
                    if (InputSimplifier.ActiveScreen == this)
                    {
                        RaiseClosed(null);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the same position to all three buttons, wherever it lies.
        /// </summary>
        public void OnMousePressed(Vector3 mousepos)
        {
            mOK.OnMousePressed(mousepos);
            mMadPixAd.OnMousePressed(mousepos);
            mDiscoveryAd.OnMousePressed(mousepos);
        }

        public void OnMouseReleased(Vector3 mousepos)
        {
            mOK.OnMouseReleased(mousepos);
            mMadPixAd.OnMouseReleased(mousepos);
            mDiscoveryAd.OnMouseReleased(mousepos);
        }

        /// <summary>
        /// Detects edges on AuroraApp.Instance.Pressed: a rising edge calls OnMousePressed and a
        /// falling edge calls OnMouseReleased, both with the normalized mouse position. Both blocks
        /// cannot fire in one call, because right after a press the second block still sees Pressed
        /// as true.
        /// </summary>
        public void Update(float msec)
        {
            if (mLastReleased)
            {
                if (AuroraApp.Instance.Pressed)
                {
                    mLastReleased = false;
                    OnMousePressed(AuroraApp.Instance.MouseNormalized);
                }
            }

            if (!mLastReleased)
            {
                if (!AuroraApp.Instance.Pressed)
                {
                    mLastReleased = true;
                    OnMouseReleased(AuroraApp.Instance.MouseNormalized);
                }
            }


        }

        /// <summary>
        /// Maps a position with x and y in -1..1, y pointing up, to viewport pixels with y pointing
        /// down. For example, on an 800 by 480 viewport, (0, 0.5) becomes (400, 120).
        /// </summary>
        Vector2 ConvertToStringPos(Vector3 pos)
        {
            return new Vector2((pos.X + 1.0f) * mGraphicsDevice.Viewport.Width / 2, (1.0f - pos.Y) * mGraphicsDevice.Viewport.Height / 2);
        }

        /// <summary>
        /// An align of 1 centres the text on fontPos, 2 right-aligns it, and any other value
        /// left-aligns it. The vertical origin is always half the measured height, so fontPos marks
        /// the text's vertical middle. Each call opens and closes its own batch.
        /// </summary>
        void DrawStringInternal(String text, Vector2 fontPos, int align, float scale, SpriteFont font)
        {
            mSpriteBatch.Begin();

            Vector2 origin = Vector2.Zero;
            Vector2 size = font.MeasureString(text);

            switch (align)
            {
                case 1:
                    origin = new Vector2(size.X / 2f, size.Y / 2f);
                    break;
                case 2:
                    origin = new Vector2(size.X, size.Y / 2f);
                    break;
                default:
                    origin = new Vector2(0f, size.Y / 2f);
                    break;

            }


            // The shadow is drawn first, two pixels right and down in dark slate gray, so the
            // white copy drawn next sits on top of it.
            mSpriteBatch.DrawString(font, text, fontPos + new Vector2(2, 2), Color.DarkSlateGray, 0, origin, scale, SpriteEffects.None, 0.5f);
            mSpriteBatch.DrawString(font, text, fontPos, Color.White, 0, origin, scale, SpriteEffects.None, 0.5f);
            mSpriteBatch.End();
        }

        public void Draw(GraphicsDevice g, BasicEffect eff)
        {
            // Overrides the 0.9 alpha set in the constructor and re-centres the backdrop on the
            // origin before the buttons are placed relative to it.
            mBackground.Alpha = 1f;
            mBackground.Position = new Vector3(0,0,0);
            mOK.Position = new Vector3(mBackground.Position.X - mBackground.Width * 0.9f + mOK.Width * 2, mBackground.Position.Y - mBackground.Height * 0.9f + mOK.Height * 1f, 0);

            // The ad buttons sit at x = -1.25 and +1.25 times their own width, at the same height
            // near the bottom of the backdrop.
            mDiscoveryAd.Position = new Vector3(-mDiscoveryAd.Width * 1.25f, mBackground.Position.Y - mBackground.Height * 0.9f + mDiscoveryAd.Height * 0.75f, 0);
            mMadPixAd.Position = new Vector3(mMadPixAd.Width * 1.25f, mBackground.Position.Y - mBackground.Height * 0.9f + mMadPixAd.Height * 0.75f, 0);

            mBackground.Draw(g, eff);
            mOK.Draw(mGraphicsDevice, eff);
            mDiscoveryAd.Draw(mGraphicsDevice, eff);
            mMadPixAd.Draw(mGraphicsDevice, eff);

            float scale = 1.2f;

            string sub = "";

            String header = "AURORA - ";
            header += "LITE";

            // After the sprites are drawn, the backdrop position is moved to y 0.3 and only serves
            // as the anchor for the text below. Button positions were already computed from the
            // origin, and the next Draw resets it, so between frames the backdrop rests at (0,
            // 0.3).
            mBackground.Position = new Vector3(0,0.3f,0);

            // Rows are spaced by mButtonSize: the header is at y 0.3 + 0.5 = 0.8 and the assembly
            // line at 0.7.
            DrawStringInternal(header, ConvertToStringPos(new Vector3(mBackground.Position.X, mBackground.Position.Y + mButtonSize * 5, 0f)), 1, scale, mFont);

            scale = 0.6f;

            sub = AppLicense.AssemblyInfo;
            DrawStringInternal(sub, ConvertToStringPos(new Vector3(mBackground.Position.X, mBackground.Position.Y + mButtonSize * 4, 0f)), 1, scale, mFont);

            scale = 1.0f;

            // Labels are left-aligned starting 0.75 of the backdrop width left of centre plus
            // 0.15, and names are right-aligned at the mirror point. Rows start at y 0.5 and step
            // down 0.1 each.
            Vector3 leftHeader = new Vector3(mBackground.Position.X - mBackground.Width * 0.75f, mBackground.Position.Y + mButtonSize * 2, 0f);
            Vector3 rightHeader = new Vector3(mBackground.Position.X + mBackground.Width * 0.75f, mBackground.Position.Y + mButtonSize * 2, 0f);

            DrawStringInternal("Code", ConvertToStringPos(new Vector3(leftHeader.X + mButtonSize * 1.5f, leftHeader.Y, 0f)), 0, scale, mFont);
            DrawStringInternal("Alex Example", ConvertToStringPos(new Vector3(rightHeader.X - mButtonSize * 1.5f, rightHeader.Y, 0f)), 2, scale, mFont);

            DrawStringInternal("GFX", ConvertToStringPos(new Vector3(leftHeader.X + mButtonSize * 1.5f, leftHeader.Y - mButtonSize, 0f)), 0, scale, mFont);
            DrawStringInternal("Kim Example", ConvertToStringPos(new Vector3(rightHeader.X - mButtonSize * 1.5f, rightHeader.Y - mButtonSize, 0f)), 2, scale, mFont);

            DrawStringInternal("Music", ConvertToStringPos(new Vector3(leftHeader.X + mButtonSize * 1.5f, leftHeader.Y - mButtonSize * 2, 0f)), 0, scale, mFont);
            DrawStringInternal("Sam Sample", ConvertToStringPos(new Vector3(rightHeader.X - mButtonSize * 1.5f, rightHeader.Y - mButtonSize * 2, 0f)), 2, scale, mFont);

            // The closing lines are centred at y 0.1, 0.0 and -0.1, four to six steps below the
            // first credit row.
            DrawStringInternal("Please visit", ConvertToStringPos(new Vector3(mBackground.Position.X, rightHeader.Y - mButtonSize * 4, 0f)), 1, scale, mFont);
            DrawStringInternal("http://www.gamestudio.example", ConvertToStringPos(new Vector3(mBackground.Position.X, rightHeader.Y - mButtonSize * 5, 0f)), 1, scale, mFont);
            DrawStringInternal("http://www.artstudio.example", ConvertToStringPos(new Vector3(mBackground.Position.X, rightHeader.Y - mButtonSize * 6, 0f)), 1, scale, mFont);
        }
    }
}
