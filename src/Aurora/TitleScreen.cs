/*
 * Fading title screen: the constructor loads a full-screen title image, a buy button and a font,
 * Update advances a fade clock and polls the app's pressed state and the gamepad, and Draw places
 * the button and renders the image and a shadowed caption. A press followed by a release that the
 * buy button does not handle reverses the clock, so the screen fades out and then clears Active.
 * The buy button gets input only while the license is a trial, and gamepad Back sets RequestExit
 * for the caller to act on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Aurora
{
  public class TitleScreen
  {
    private Microsoft.Xna.Framework.Graphics.SpriteBatch mSpriteBatch;
    private Microsoft.Xna.Framework.Graphics.SpriteBatch mSpriteBatchShadow;
    private Microsoft.Xna.Framework.Graphics.SpriteFont mFont;
    private Microsoft.Xna.Framework.Content.ContentManager mContent;
    private Microsoft.Xna.Framework.Graphics.GraphicsDevice mGraphicsDevice;
    private Microsoft.Xna.Framework.Graphics.BasicEffect mBasicEffect;
    Object2D mBackground;

    MenuButton2D mBuyButton;

    string mText;
    float mMSec = 0.0f;
    float mAlpha = 0.0f;

    bool mActive = false;

    public TitleScreen(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice, ContentManager con)
    {
      mGraphicsDevice = graphicsDevice;

      mContent = con;
      mBasicEffect = new Microsoft.Xna.Framework.Graphics.BasicEffect(graphicsDevice);
      mBasicEffect.VertexColorEnabled = true;

      // The cast comes before the division so it isn't integer division; for example, 800x480
      // gives 1.667 rather than 1.
      mRatio = (float)AuroraApp.Instance.Width / AuroraApp.Instance.Height;

      mSpriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(mGraphicsDevice);
      mSpriteBatchShadow = new Microsoft.Xna.Framework.Graphics.SpriteBatch(mGraphicsDevice);

      Texture2D gui_texture = mContent.Load<Texture2D>("menu");
      Texture2D back_texture = mContent.Load<Texture2D>("title");

      mText = "LITE VERSION";

      mFont = mContent.Load<SpriteFont>("CourierNewSmall");

      mBackground = new Object2D(1f, 1f, 0, back_texture);
      mBackground.TilesX = 1;
      mBackground.TilesY = 1;
      mBackground.ActiveTileX = 0;
      mBackground.ActiveTileY = 0;
      mBackground.Alpha = 1.0f;
      mBackground.InitBillBoard();

      // This centres the background on the origin by offsetting it by half its size, and Draw
      // later moves it back to (0,0).
      mBackground.Position = new Vector3(-mBackground.Width / 2, -mBackground.Height / 2, 0);

      mBuyButton = new MenuButton2D(mButtonSize, mButtonSize, 0, gui_texture);
      mBuyButton.TilesX = 4;
      mBuyButton.TilesY = 4;
      // Selects column 2, row 3 of the 4x4 tile grid in the menu texture.
      mBuyButton.ActiveTileX = 2;
      mBuyButton.ActiveTileY = 3;
      mBuyButton.Alpha = 1.0f;
      // Height is width times the aspect ratio, for example 0.1 × 1.667 ≈ 0.167, and it is set
      // before InitBillBoard is called.
      mBuyButton.Height = mBuyButton.Width * mRatio;
      mBuyButton.InitBillBoard();
      mBuyButton.Position = new Vector3(mBackground.Position.X - mBackground.Width / 2, mBackground.Position.Y - mBackground.Height / 2 + mBuyButton.Height, 0);
    }




    /// <summary>
    /// Field initializers run before the constructor body, so mRatio and mButtonSize already hold
    /// these values when the constructor reads them, and mRatio is then replaced by the screen
    /// ratio.
    /// </summary>
    float mRatio = 1.0f;

    float mButtonSize = 0.1f;

    public MenuButton2D OK { get { return mBuyButton; } }

    public event EventHandler Closed;
    protected virtual void RaiseClosed(EventArgs e)
    {
      // The null check is needed because invoking an event with no subscribers throws
      // NullReferenceException.
      if (Closed != null)
      {
        Closed(this, e);
      }
    }

    public string Text
    {
      get { return mText; }
      set { mText = value; }
    }

    public bool Active
    {
      get { return mActive; }
      set { mActive = value; }
    }
    bool mRequestExit = false;
    public bool RequestExit
    {
      get { return mRequestExit; }
      set { mRequestExit = value; }
    }
    /// <summary>
    /// This is true while waiting for a new press and false between a press and its release, so
    /// each press is handled once.
    /// </summary>
    bool mLastReleased = true;

    public bool OnMousePressed(Vector3 mousepos)
    {
      // Outside a trial false is returned, so every release closes the title.
      if (!AppLicense.IsTrial)
      {
        return false;
      }
      return mBuyButton.OnMousePressed(mousepos);
    }

    public bool OnMouseReleased(Vector3 mousepos)
    {
      if (!AppLicense.IsTrial)
      {
        return false;
      }
      return mBuyButton.OnMouseReleased(mousepos);
    }

    bool mClosingTitle = false;
    float mClosingTime;
    public void Update(float msec)
    {
      // mMSec counts up while fading in and counts down while closing, and once it drops below
      // zero the screen deactivates.
      if (!mClosingTitle)
      {
        mMSec += msec;
      }
      else
      {
        mMSec -= msec;
      }
      if (mMSec < 0)
      {
        mActive = false;
        return;
      }


      float totalTime = 1.0f;
      // With totalTime 1, an mMSec of 0.25 gives an alpha of 0.25, and background alpha is capped
      // at 1 so it stays opaque after the fade-in.
      mAlpha = mMSec / totalTime;

      mBackground.Alpha = (mAlpha > 1.0f) ? 1f : mAlpha;


      GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
      // Back is checked before the closing return, so it still sets RequestExit during the
      // fade-out.
      if (gamePadState.Buttons.Back == ButtonState.Pressed)
      {
        mRequestExit = true;
      }

      if (mClosingTitle)
      {
        return;
      }

      if (mLastReleased)
      {
        if (AuroraApp.Instance.Pressed || gamePadState.Buttons.A == ButtonState.Pressed)
        {
          mLastReleased = false;
          this.OnMousePressed(AuroraApp.Instance.MouseNormalized);
        }
      }
      if (!mLastReleased)
      {
        // A release counts only when both the app pointer and gamepad A are up.
        if (!AuroraApp.Instance.Pressed && gamePadState.Buttons.A == ButtonState.Released)
        {
          mLastReleased = true;
          if (!OnMouseReleased(AuroraApp.Instance.MouseNormalized))
          {
            // A release the buy button didn't take starts closing, and clamping mMSec makes the
            // fade-out start at full opacity: a value of 3.0 becomes 1.0 instead of staying opaque
            // for two more units.
            mClosingTitle = true;
            if (mMSec > totalTime)
            {
              mMSec = totalTime;
            }
          }
        }
      }    
    }


    public void Draw()
    {
      // Positions are recomputed every frame, so with a background of size 1 and a button of 0.1
      // by 0.167 the button lands at about (-0.7, -0.57).
      mBackground.Position = new Vector3(0, 0, 0);
      mBuyButton.Position = new Vector3(mBackground.Position.X - mBackground.Width * 0.9f + mBuyButton.Width * 2, mBackground.Position.Y - mBackground.Height * 0.9f + mBuyButton.Height * 2, 0);
      mBackground.Draw(mGraphicsDevice, mBasicEffect);


      mSpriteBatch.Begin();

      // The origin is half the text size, which makes FontPos, at 70% of the width and 90% of the
      // height, the caption's centre.
      Vector2 FontOrigin = mFont.MeasureString(mText) / 2;

      Vector2 FontPos = new Vector2(mGraphicsDevice.Viewport.Width * 0.7f, mGraphicsDevice.Viewport.Height * 0.9f);
      float fontScale = 2.2f;


      // The shadow is drawn first, offset 2 pixels down and right, so the white text drawn next
      // covers it.
      mSpriteBatch.DrawString(mFont, mText, FontPos + new Vector2(2, 2), Color.DarkSlateGray, 0, FontOrigin, fontScale, SpriteEffects.None, 0.5f);
      mSpriteBatch.DrawString(mFont, mText, FontPos, Color.White, 0, FontOrigin, fontScale, SpriteEffects.None, 0.5f);

      mSpriteBatch.End();
      // Leaves the device in alpha blending for later draws.
      mGraphicsDevice.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend;
    }
  }
}
