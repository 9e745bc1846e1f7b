/*
 * Builds and runs the on-screen menu: textured buttons placed at the corners and along the top and
 * bottom edges, plus three modal screens (a message box, an advanced menu and a color picker). The
 * constructor loads the textures, lays out and wires every button, then selects red and the medium
 * length. Update sends input to the first active modal screen; otherwise it detects press and
 * release edges, forwards them to every button and records whether the pointer is on the GUI. Draw
 * follows the same priority. SetColor and SetLength push the chosen spawn color and lifetime into
 * the shared simulator, and into the high-quality simulator when it exists, and keep the ids that
 * the stream methods save and restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using ParticleSystem;
using System.IO;

namespace Aurora
{
    /// <summary>
    /// Owns all menu buttons and sub-screens, and the handlers that tie them to the particle
    /// simulators, the input event store and the screen stack used by InputSimplifier.
    /// </summary>
    public class Menu
    {
        #region member

        /// <summary>
        /// Content manager used only in the constructor, to load the button atlases and the font.
        /// </summary>
        ContentManager mContent;
        /// <summary>
        /// Device passed to every button and screen Draw call, together with mBasicEffect.
        /// </summary>
        GraphicsDevice mGraphicsDevice;

        // effect to draw additional GUI gfx
        BasicEffect mBasicEffect;

        /// <summary>
        /// Last frame time passed to Update.
        /// </summary>
        float mFrameTime;

        /// <summary>
        /// Backbuffer width divided by height. Each button's height is its width times this value,
        /// so buttons come out square in pixels: at 800x480 the ratio is about 1.667, so a 0.07
        /// wide button is about 0.117 high.
        /// </summary>
        float mRatio = 1.0f;

        /// <summary>
        /// Width and height passed to every button except the fullscreen button, which is built at
        /// 0.1.
        /// </summary>
        float mButtonSize = 0.07f;

        /// <summary>
        /// Simulator that receives the spawn color, lifetime, glow state and reset flag set by the
        /// menu.
        /// </summary>
        ParticleSimulator mSimulator;

        /// <summary>
        /// 4x4 tile atlas for most buttons; each button picks its tile through ActiveTileX and
        /// ActiveTileY.
        /// </summary>
        Texture2D mMenuTexture;
        /// <summary>
        /// Second texture handed to the message box and the color select screen.
        /// </summary>
        Texture2D mAdditionalGFX;
        MenuButton2D mMenuButtonFullScreen;
        MenuButton2D mMenuButtonReset;
        ColorButton2D mMenuButtonRed;
        ColorButton2D mMenuButtonGreen;
        ColorButton2D mMenuButtonBlue;
        MenuButton2D mMenuButtonSmall;
        MenuButton2D mMenuButtonMedium;
        MenuButton2D mMenuButtonLarge;
        MenuButton2D mMenuButtonGlow;
        MenuButton2D mMenuButtonAdvancedMenu;
        /// <summary>
        /// Sub-screen opened by the advanced menu button. While it is active, Update and Draw pass
        /// control to it alone.
        /// </summary>
        AdvancedMenu mAdvancedMenu;

        /// <summary>
        /// Color picker opened by holding a color button. RequestButton tells it which button gets
        /// the chosen color.
        /// </summary>
        ColorSelectScreen mColorSelectScreen;

        /// <summary>
        /// One shared message box used by ShowMessageBox and ShowExit. Its OK and Cancel handlers
        /// are added on each show and removed in DeregisterButtonHandler.
        /// </summary>
        MessageBox2D mMessageBox;

        Object2D mActiveObject;

        /// <summary>
        /// Reports mButtonSize, which Draw sets back to 0.07 every frame.
        /// </summary>
        public float ButtonSize
        {
            get
            {
                return mButtonSize;
            }
        }

        bool mActive;

        /// <summary>
        /// Edge detector for the pointer. It is true while the last seen state was released, so
        /// Update reacts once per press and once per release rather than on every frame the button
        /// is held.
        /// </summary>
        bool mLastReleased = true;
        Vector2 mLastPos = Vector2.Zero;

        /// <summary>
        /// Set by OK_ExitClicked after the exit prompt and exposed through RequestExit for the
        /// caller to act on.
        /// </summary>
        bool mRequestExit;

        /// <summary>
        /// True while a modal screen is open or a press began on a button. It is cleared on
        /// release, when any sub-screen closes, and when the menu is deactivated.
        /// </summary>
        bool mMouseInGUI;

        /// <summary>
        /// Buttons in creation order. Update and Draw walk this list, so later buttons are drawn
        /// over earlier ones.
        /// </summary>
        List<MenuButton2D> mButtons;

        #endregion

        #region properties

        // gets the advancedmenu
        public AdvancedMenu AdvancedMenu
        {
            get
            {
                return mAdvancedMenu;
            }
        }

        // gets the colorselectscreen
        public ColorSelectScreen ColorSelectScreen
        {
            get
            {
                return mColorSelectScreen;
            }
        }

        // gets the messagebox
        public MessageBox2D MessageBox
        {
            get
            {
                return mMessageBox;
            }
        }

        // gets or sets the activeflag of the menu
        public bool Active
        {
            get
            {
                return mActive;
            }
            set
            {
                mActive = value;

                // if the menu is active push it up on the
                // input screenhandling stack
                if (mActive)
                {
                    // Activation registers the menu with InputSimplifier's screen stack, and
                    // deactivation removes it, so the two calls must stay paired.
                    InputSimplifier.PushScreenStack(this);
                }
                else // else remove it
                {
                    InputSimplifier.PopScreenStack(this);
                }

                // A hidden menu must not keep reporting the pointer as over the GUI, or pointer
                // input would stay blocked after closing.
                if (!mActive)
                {
                    mMouseInGUI = false;
                }
            }
        }

        // gets or sets the requestexit flag
        public bool RequestExit
        {
            get
            {
                return mRequestExit;
            }
            set
            {
                mRequestExit = value;
            }
        }

        // gets if the mouse is currently in gui
        public bool MouseInGUI
        {
            get
            {
                return mMouseInGUI;
            }
        }

        #endregion


        #region methods

        #region ctor

        /// <summary>
        /// The simulator passed in becomes mSimulator. AuroraApp.Instance must already exist,
        /// because the ratio is read from its Width and Height.
        /// </summary>
        public Menu(GraphicsDevice graphicsDevice, ContentManager con, ParticleSimulator sim)
        {
            // not in gui
            mMouseInGUI = false;
            
            mContent = con;
            mActive = false;
            mGraphicsDevice = graphicsDevice;

            // create gfx effect
            mBasicEffect = new BasicEffect(graphicsDevice);
            mBasicEffect.VertexColorEnabled = true;

            mSimulator = sim;

            // create subscreen
            mAdvancedMenu = new AdvancedMenu(graphicsDevice, con, sim, this);
            // OK and Closed both lead to the same hide step, so leaving the advanced menu by
            // either route clears MouseInGUI.
            mAdvancedMenu.OK.Clicked += new EventHandler(AdvancedMenu_OK_Clicked);
            mAdvancedMenu.Closed += new EventHandler(mAdvancedMenu_Closed);

            // Computed before any button is built, since every button's Height is derived from it.
            mRatio = (float)AuroraApp.Instance.Width / AuroraApp.Instance.Height;

            mButtons = new List<MenuButton2D>();

            mMenuTexture = mContent.Load<Texture2D>("menu");
            mAdditionalGFX = mContent.Load<Texture2D>("additional_gfx");
            // The fullscreen and glow buttons take their tiles from this atlas instead of
            // mMenuTexture.
            Texture2D playerGfx = mContent.Load<Texture2D>("player");

            // init fullscreen button
            mMenuButtonFullScreen = new MenuButton2D(0.1f, 0.1f, 0, playerGfx);
            // All atlases are treated as 4 by 4 tiles. The ActiveTile values choose the column and
            // row, here column 0 of row 3.
            mMenuButtonFullScreen.TilesX = 4;
            mMenuButtonFullScreen.TilesY = 4;
            mMenuButtonFullScreen.ActiveTileX = 0;
            mMenuButtonFullScreen.ActiveTileY = 3;
            // Unlike the other buttons, this one is built at full opacity and at size 0.1.
            mMenuButtonFullScreen.Alpha = 1.0f;
            // Height must be set before InitBillBoard, which builds the button's geometry from the
            // current size, color and tile.
            mMenuButtonFullScreen.Height = mMenuButtonFullScreen.Width * mRatio;
            mMenuButtonFullScreen.InitBillBoard();
            // Top-left corner of the -1..1 screen range, inset by the button's own width and
            // height.
            mMenuButtonFullScreen.Position = new Vector3(-1f + mMenuButtonFullScreen.Width, 1f - mMenuButtonFullScreen.Height, 0);
            mMenuButtonFullScreen.Clicked += new EventHandler(mMenuButtonFullScreen_Clicked);
            mButtons.Add(mMenuButtonFullScreen);

            // init reset particles button
            mMenuButtonReset = new MenuButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mMenuButtonReset.TilesX = 4;
            mMenuButtonReset.TilesY = 4;
            mMenuButtonReset.ActiveTileX = 1;
            mMenuButtonReset.ActiveTileY = 1;
            mMenuButtonReset.Alpha = 0.7f;
            mMenuButtonReset.Height = mMenuButtonReset.Width * mRatio;
            mMenuButtonReset.InitBillBoard();
            // Bottom-right corner, inset the same way.
            mMenuButtonReset.Position = new Vector3(1f - mMenuButtonReset.Width, -1f + mMenuButtonReset.Height, 0);
            mMenuButtonReset.Clicked += new EventHandler(mMenuButtonReset_Clicked);
            mButtons.Add(mMenuButtonReset);

            // init advanced menu button
            mMenuButtonAdvancedMenu = new MenuButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mMenuButtonAdvancedMenu.TilesX = 4;
            mMenuButtonAdvancedMenu.TilesY = 4;
            mMenuButtonAdvancedMenu.ActiveTileX = 1;
            mMenuButtonAdvancedMenu.ActiveTileY = 3;
            mMenuButtonAdvancedMenu.Alpha = 0.7f;
            mMenuButtonAdvancedMenu.Height = mMenuButtonAdvancedMenu.Width * mRatio;
            mMenuButtonAdvancedMenu.InitBillBoard();
            // Bottom-left corner.
            mMenuButtonAdvancedMenu.Position = new Vector3(-1f + mMenuButtonAdvancedMenu.Width, -1f + mMenuButtonAdvancedMenu.Height, 0);
            mMenuButtonAdvancedMenu.Clicked += new EventHandler(mMenuButtonAdvancedMenu_Clicked);
            mButtons.Add(mMenuButtonAdvancedMenu);

            // init Glow button
            mMenuButtonGlow = new MenuButton2D(mButtonSize, mButtonSize, 0, playerGfx);
            mMenuButtonGlow.TilesX = 4;
            mMenuButtonGlow.TilesY = 4;
            mMenuButtonGlow.ActiveTileX = 1;
            mMenuButtonGlow.ActiveTileY = 3;
            mMenuButtonGlow.Alpha = 0.7f;
            mMenuButtonGlow.Height = mMenuButtonGlow.Width * mRatio;
            mMenuButtonGlow.InitBillBoard();
            // Top-right corner.
            mMenuButtonGlow.Position = new Vector3(1f - mMenuButtonGlow.Width, 1f - mMenuButtonGlow.Height, 0);
            mMenuButtonGlow.Clicked += new EventHandler(mMenuButtonGlow_Clicked);
            mButtons.Add(mMenuButtonGlow);

            // The three color buttons share one atlas tile. Their Color is what SetColor hands to
            // the simulators as the spawn color, and the color picker can replace it.
            mMenuButtonRed = new ColorButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mMenuButtonRed.TilesX = 4;
            mMenuButtonRed.TilesY = 4;
            mMenuButtonRed.ActiveTileX = 0;
            mMenuButtonRed.ActiveTileY = 2;
            mMenuButtonRed.Alpha = 0.7f;
            mMenuButtonRed.Height = mMenuButtonRed.Width * mRatio;
            mMenuButtonRed.Color = new Color(1, 0.1f, 0.1f, 0.2f);
            mMenuButtonRed.InitBillBoard();
            // The color row sits along the bottom edge, with a spacing of twice the width: with
            // width 0.07, red is at x = -0.14, green at 0 and blue at 0.14.
            mMenuButtonRed.Position = new Vector3(0f - mMenuButtonRed.Width * 2, -1f + mMenuButtonRed.Height, 0);
            mMenuButtonRed.Clicked += new EventHandler(mMenuButtonRed_Clicked);
            // Holding on any color button goes to one shared handler, which casts sender back to
            // ColorButton2D.
            mMenuButtonRed.Holding += new EventHandler(mColorButton_Holding);
            mButtons.Add(mMenuButtonRed);

            mMenuButtonGreen = new ColorButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mMenuButtonGreen.TilesX = 4;
            mMenuButtonGreen.TilesY = 4;
            mMenuButtonGreen.ActiveTileX = 0;
            mMenuButtonGreen.ActiveTileY = 2;
            mMenuButtonGreen.Alpha = 0.7f;
            mMenuButtonGreen.Height = mMenuButtonGreen.Width * mRatio;
            mMenuButtonGreen.Color = new Color(0.1f, 1, 0.1f, 0.05f);
            mMenuButtonGreen.InitBillBoard();
            mMenuButtonGreen.Position = mMenuButtonRed.Position + new Vector3(mMenuButtonGreen.Width * 2, 0, 0);
            mMenuButtonGreen.Clicked += new EventHandler(mMenuButtonGreen_Clicked);
            mMenuButtonGreen.Holding += new EventHandler(mColorButton_Holding);
            mButtons.Add(mMenuButtonGreen);

            mMenuButtonBlue = new ColorButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mMenuButtonBlue.TilesX = 4;
            mMenuButtonBlue.TilesY = 4;
            mMenuButtonBlue.ActiveTileX = 0;
            mMenuButtonBlue.ActiveTileY = 2;
            mMenuButtonBlue.Alpha = 0.7f;
            mMenuButtonBlue.Height = mMenuButtonBlue.Width * mRatio;
            mMenuButtonBlue.Color = new Color(0.1f, 0.1f, 1, 0.3f);
            mMenuButtonBlue.InitBillBoard();
            mMenuButtonBlue.Position = mMenuButtonGreen.Position + new Vector3(mMenuButtonBlue.Width * 2, 0, 0);
            mMenuButtonBlue.Clicked += new EventHandler(mMenuButtonBlue_Clicked);
            mMenuButtonBlue.Holding += new EventHandler(mColorButton_Holding);
            mButtons.Add(mMenuButtonBlue);

            mMenuButtonSmall = new MenuButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mMenuButtonSmall.TilesX = 4;
            mMenuButtonSmall.TilesY = 4;
            mMenuButtonSmall.ActiveTileX = 1;
            mMenuButtonSmall.ActiveTileY = 0;
            mMenuButtonSmall.Alpha = 0.7f;
            mMenuButtonSmall.Height = mMenuButtonSmall.Width * mRatio;
            mMenuButtonSmall.InitBillBoard();
            // The length row mirrors the color row along the top edge: small at -0.14, medium at
            // 0, large at 0.14 for width 0.07.
            mMenuButtonSmall.Position = new Vector3(0f - mMenuButtonSmall.Width * 2, 1f - mMenuButtonSmall.Height, 0);
            mMenuButtonSmall.Clicked += new EventHandler(mMenuButtonSmall_Clicked);
            mButtons.Add(mMenuButtonSmall);

            mMenuButtonMedium = new MenuButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mMenuButtonMedium.TilesX = 4;
            mMenuButtonMedium.TilesY = 4;
            mMenuButtonMedium.ActiveTileX = 2;
            mMenuButtonMedium.ActiveTileY = 0;
            mMenuButtonMedium.Alpha = 0.7f;
            mMenuButtonMedium.Height = mMenuButtonMedium.Width * mRatio;
            mMenuButtonMedium.InitBillBoard();
            mMenuButtonMedium.Position = mMenuButtonSmall.Position + new Vector3(mMenuButtonMedium.Width * 2, 0, 0);
            mMenuButtonMedium.Clicked += new EventHandler(mMenuButtonMedium_Clicked);
            mButtons.Add(mMenuButtonMedium);

            mMenuButtonLarge = new MenuButton2D(mButtonSize, mButtonSize, 0, mMenuTexture);
            mMenuButtonLarge.TilesX = 4;
            mMenuButtonLarge.TilesY = 4;
            mMenuButtonLarge.ActiveTileX = 3;
            mMenuButtonLarge.ActiveTileY = 0;
            mMenuButtonLarge.Alpha = 0.7f;
            mMenuButtonLarge.Height = mMenuButtonLarge.Width * mRatio;
            mMenuButtonLarge.InitBillBoard();
            mMenuButtonLarge.Position = mMenuButtonMedium.Position + new Vector3(mMenuButtonLarge.Width * 2, 0, 0);
            mMenuButtonLarge.Clicked += new EventHandler(mMenuButtonLarge_Clicked);
            mButtons.Add(mMenuButtonLarge);

            SpriteFont courierNew = mContent.Load<SpriteFont>("CourierNew");

            // init messagebox
            mMessageBox = new MessageBox2D(mGraphicsDevice, mMenuTexture, mAdditionalGFX, courierNew);
            // ShowMessageBox and ShowExit overwrite Text before activating the box.
            mMessageBox.Text = "Teststring";
            // Closing the box without a button runs the same deregistration as OK, so no handler
            // is left attached.
            mMessageBox.Closed += new EventHandler(CloseMessageBox);

            // init colorselectscreen
            mColorSelectScreen = new ColorSelectScreen(mGraphicsDevice, mMenuTexture, mAdditionalGFX, courierNew);
            mColorSelectScreen.Closed += new EventHandler(mColorSelectScreen_Closed);
            mColorSelectScreen.OK.Clicked += new EventHandler(mColorSelectScreenOK_Clicked);
            // Cancel on the picker goes to the Closed handler, which hides it without applying the
            // new color.
            mColorSelectScreen.Cancel.Clicked += new System.EventHandler(mColorSelectScreen_Closed);

            // The SetColor calls run in turn and end on 0, leaving red highlighted and red as the
            // spawn color in both simulators.
            SetColor(0);

            SetColor(1);

            SetColor(2);

            SetColor(0);

            // Medium length is the start selection, which sets a particle lifetime of 3.
            SetLength(1);
        }

        #endregion

        /// <summary>
        /// Opens the store page through AuroraApp.OpenWebBrowser. It serves as the OK callback of
        /// the more-colors prompt in mColorButton_Holding.
        /// </summary>
        internal void OpenShop()
        {
            AuroraApp.OpenWebBrowser("market://details?id=com.example.lightpainter");
        }

        // handles holding on color buttons
        // opens the colorselectscreen
        void mColorButton_Holding(object sender, EventArgs e)
        {
            // In the lite build, holding a color button only shows a prompt with a cancel option
            // and OpenShop as the OK callback; the picker stays closed.
            if (AppLicense.IsLite)
            {
                ShowMessageBox("More Colors...", "Full version has more colors. Goto shop?", OpenShop);
                return;
            }

            // The picker starts from the held button's current color and remembers that button, so
            // its OK handler knows which one to recolor.
            mColorSelectScreen.Active = true;
            ColorButton2D but = (ColorButton2D)sender;
            mColorSelectScreen.NewColor = but.Color;
            mColorSelectScreen.RequestButton = but;
        }
        
        // toggles the glow state
        void mMenuButtonGlow_Clicked(object sender, EventArgs e)
        {
            // togle glowstate
            mSimulator.GlowState = mSimulator.GlowState > 0 ? 0 : 1;
        }

        // toggles fullscreen mode
        void mMenuButtonFullScreen_Clicked(object sender, EventArgs e)
        {
            // submit fullscreen toggle
            Active = false;
        }

        // gets activated when exit is clicked in the menu
        void mMenuButtonExit_Clicked(object sender, EventArgs e)
        {
            // show messagebox and ask if the user wants to exit the app
            ShowExit();
        }

        // gets activated when OK is clicked on the exit messagebox
        // exits the aurora app
        void OK_ExitClicked(object sender, EventArgs e)
        {
            // Only sets the flag; the app is expected to poll RequestExit.
            mRequestExit = true;
        }

        // gets called when the advancedmenu button is clicked
        // activates the subscreen
        void mMenuButtonAdvancedMenu_Clicked(object sender, EventArgs e)
        {
            // Once active, the advanced menu takes all input in Update and all drawing in Draw
            // until its OK or Closed handler hides it.
            mAdvancedMenu.Active = true;
        }

        void AdvancedMenu_OK_Clicked(object sender, EventArgs e)
        {
            mAdvancedMenu.Active = false;
            mMouseInGUI = false;
        }

        void mAdvancedMenu_Closed(object sender, EventArgs e)
        {
            mAdvancedMenu.Active = false;
            mMouseInGUI = false;
        }

        /// <summary>
        /// Applies the picked color: hides the picker, recolors the requesting button, highlights
        /// it and makes its color the current spawn color.
        /// </summary>
        void mColorSelectScreenOK_Clicked(object sender, EventArgs e)
        {
            mColorSelectScreen.Active = false;
            mMouseInGUI = false;
            // assign the new color
            mColorSelectScreen.RequestButton.Color = mColorSelectScreen.NewColor;
            // The billboard is rebuilt so the new color shows on screen.
            mColorSelectScreen.RequestButton.InitBillBoard();

            // Dims all three color buttons, then highlights the requesting one. SetColor repeats
            // the same alpha steps by id.
            mMenuButtonRed.Alpha = 0.7f;
            mMenuButtonGreen.Alpha = 0.7f;
            mMenuButtonBlue.Alpha = 0.7f;

            mColorSelectScreen.RequestButton.Alpha = 1.0f;

            // SetColor also records the id that is saved and gives the colour to the high-quality
            // simulator.
            SetColor(Array.IndexOf(new ColorButton2D[] { mMenuButtonRed, mMenuButtonGreen, mMenuButtonBlue }, mColorSelectScreen.RequestButton));
        }

        /// <summary>
        /// Shared by the picker's Closed event and its Cancel button. It only hides the picker, so
        /// the requesting button keeps its old color.
        /// </summary>
        void mColorSelectScreen_Closed(object sender, EventArgs e)
        {
            mColorSelectScreen.Active = false;
            mMouseInGUI = false;
        }

        /// <summary>
        /// OK-only message box. CloseMessageBox is added to OK on every call, and one call to
        /// DeregisterButtonHandler removes one copy.
        /// </summary>
        public void ShowMessageBox(string text1, string text2)
        {
            // show messagebox without cancel
            mMessageBox.Text = text1;
            mMessageBox.Text2 = text2;
            mMessageBox.ShowCancel = false;
            mMessageBox.OK.Clicked += new System.EventHandler(CloseMessageBox);

            // set messagebox active
            mMessageBox.Active = true;
        }

        /// <summary>
        /// Message box with cancel. The callback is stored on the box as OKCallback, while OK and
        /// Cancel both lead here to DeregisterButtonHandler to close it.
        /// </summary>
        public void ShowMessageBox(string text1, string text2, MessageBox2D.okHandler callback)
        {
            // show messagebox with cancel
            mMessageBox.Text = text1;
            mMessageBox.Text2 = text2;
            mMessageBox.ShowCancel = true;

            mMessageBox.OKCallback = callback;

            mMessageBox.OK.Clicked += new System.EventHandler(CloseMessageBox);
            mMessageBox.Cancel.Clicked += new System.EventHandler(Cancel_Clicked);

            // set messagebox active
            mMessageBox.Active = true;
        }

        /// <summary>
        /// Cancel only closes the box and detaches the handlers; no callback or exit flag is set.
        /// </summary>
        void Cancel_Clicked(object sender, EventArgs e)
        {
            DeregisterButtonHandler();
        }

        // closes the OK messagebox
        void CloseMessageBox(object sender, EventArgs e)
        {
            DeregisterButtonHandler();
        }

        /// <summary>
        /// Removes each handler that any Show method may have added, then hides the box. Removing a
        /// delegate that is not subscribed does nothing in C#, so this can run after any of the
        /// three Show methods.
        /// </summary>
        void DeregisterButtonHandler()
        {
            mMessageBox.OK.Clicked -= new System.EventHandler(this.OK_ExitClicked);
            mMessageBox.OK.Clicked -= new System.EventHandler(CloseMessageBox);
            mMessageBox.Cancel.Clicked -= new System.EventHandler(Cancel_Clicked);
            mMessageBox.Active = false;
        }

        /// <summary>
        /// The three length buttons select ids 0, 1 and 2 in SetLength.
        /// </summary>
        void mMenuButtonSmall_Clicked(object sender, EventArgs e)
        {
            SetLength(0);
        }

        void mMenuButtonMedium_Clicked(object sender, EventArgs e)
        {
            SetLength(1);
        }

        void mMenuButtonLarge_Clicked(object sender, EventArgs e)
        {
            SetLength(2);
        }

        // resets all current particles
        void mMenuButtonReset_Clicked(object sender, EventArgs e)
        {
            // set reset flag
            // for in game particles
            mSimulator.Reset = true;

            // manually reset crossplatform particles and inputevents
            if (AuroraApp.HighQualityParticleSimulator != null)
            {
                // Both simulators get the reset flag. Resumed is set to false and Draw(0,0) is
                // called right away, so the high-quality view shows the cleared state.
                AuroraApp.HighQualityParticleSimulator.Reset = true;
                AuroraApp.HighQualityParticleSimulator.Resumed = false; // no particlegeneration simulated
                AuroraApp.HighQualityParticleSimulator.Draw(0,0); // show particles in the builded state
            }

            // delete stored inputevents also
            AuroraApp.InputTracker.InputManager.FreeAll();
        }

        /// <summary>
        /// Red, green and blue select ids 0, 1 and 2 in SetColor.
        /// </summary>
        void mMenuButtonRed_Clicked(object sender, EventArgs e)
        {
            SetColor(0);
        }

        
        void mMenuButtonGreen_Clicked(object sender, EventArgs e)
        {
            SetColor(1);
        }

        void mMenuButtonBlue_Clicked(object sender, EventArgs e)
        {
            SetColor(2);
        }

        /// <summary>
        /// Exit prompt: OK sets RequestExit through OK_ExitClicked, and Cancel closes the box.
        /// DeregisterButtonHandler removes both handlers afterwards.
        /// </summary>
        public void ShowExit()
        {
            // show messagebox for exit
            mMessageBox.Text = "Do You Want";
            mMessageBox.Text2 = "To Exit?";
            mMessageBox.OK.Clicked += new System.EventHandler(OK_ExitClicked);
            mMessageBox.Cancel.Clicked += new System.EventHandler(Cancel_Clicked);

            // set messagebox active
            mMessageBox.Active = true;
            // Set after Active, so the cancel button is turned on at the same point in the frame
            // as the box.
            mMessageBox.ShowCancel = true;
        }

        /// <summary>
        /// Selected color and length ids. SaveMenuToStream writes them as given, including ids
        /// outside 0..2.
        /// </summary>
        int mColorID;
        int mLengthID;

        /// <summary>
        /// Stores the id, dims all color buttons, then highlights the chosen one and copies its
        /// Color into both simulators. The high-quality simulator is skipped when it does not
        /// exist.
        /// </summary>
        public void SetColor(int id)
        {
            mColorID = id;
            mMenuButtonRed.Alpha = 0.7f;
            mMenuButtonGreen.Alpha = 0.7f;
            mMenuButtonBlue.Alpha = 0.7f;
            switch (id)
            {
                case 0:
                    mMenuButtonRed.Alpha = 1.0f;
                    mMenuButtonRed.InitBillBoard();

                    mSimulator.mSpawnColor = mMenuButtonRed.Color;
                    // The high-quality simulator can be null, so it is updated only when present.
                    if (AuroraApp.HighQualityParticleSimulator != null)
                    {
                        AuroraApp.HighQualityParticleSimulator.mSpawnColor = mMenuButtonRed.Color;
                    }
                    break;
                case 1:
                    mMenuButtonGreen.Alpha = 1.0f;
                    mMenuButtonGreen.InitBillBoard();

                    mSimulator.mSpawnColor = mMenuButtonGreen.Color;
                    if (AuroraApp.HighQualityParticleSimulator != null)
                    {
                        AuroraApp.HighQualityParticleSimulator.mSpawnColor = mMenuButtonGreen.Color;
                    }
                    break;
                case 2:
                    mMenuButtonBlue.Alpha = 1.0f;
                    mMenuButtonBlue.InitBillBoard();

                    mSimulator.mSpawnColor = mMenuButtonBlue.Color;
                    if (AuroraApp.HighQualityParticleSimulator != null)
                    {
                        AuroraApp.HighQualityParticleSimulator.mSpawnColor = mMenuButtonBlue.Color;
                    }
                    break;
                // Any id other than 0..2 (such as -1 from Array.IndexOf, or a stray loaded value)
                // acts like red, but mColorID keeps the raw id.
                default:
                    mMenuButtonRed.Alpha = 1.0f;
                    mMenuButtonRed.InitBillBoard();

                    mSimulator.mSpawnColor = mMenuButtonRed.Color;
                    if (AuroraApp.HighQualityParticleSimulator != null)
                    {
                        AuroraApp.HighQualityParticleSimulator.mSpawnColor = mMenuButtonRed.Color;
                    }
                    break;
            }


        }

        /// <summary>
        /// Maps length ids to particle lifetimes in both simulators: 0 gives 1, 1 gives 3 and 2
        /// gives 8. It highlights only the matching button.
        /// </summary>
        public void SetLength(int id)
        {
            mLengthID = id;
            mMenuButtonSmall.Alpha = 0.7f;
            mMenuButtonMedium.Alpha = 0.7f;
            mMenuButtonLarge.Alpha = 0.7f;

            switch (id)
            {
                case 0:
                    mMenuButtonSmall.Alpha = 1.0f;
                    mSimulator.mParticleLifeTime = 1.0f;
                    if (AuroraApp.HighQualityParticleSimulator != null)
                    {
                        AuroraApp.HighQualityParticleSimulator.mParticleLifeTime = 1.0f;
                    }
                    break;
                case 1:
                    mMenuButtonMedium.Alpha = 1.0f;
                    mSimulator.mParticleLifeTime = 3.0f;
                    if (AuroraApp.HighQualityParticleSimulator != null)
                    {
                        AuroraApp.HighQualityParticleSimulator.mParticleLifeTime = 3.0f;
                    }
                    break;
                case 2:
                    mMenuButtonLarge.Alpha = 1.0f;
                    mSimulator.mParticleLifeTime = 8.0f;
                    if (AuroraApp.HighQualityParticleSimulator != null)
                    {
                        AuroraApp.HighQualityParticleSimulator.mParticleLifeTime = 8.0f;
                    }
                    break;
                // Any other id highlights the small button and sets a lifetime of 2, which none of
                // the buttons selects. mLengthID keeps the raw id.
                default:
                    mMenuButtonSmall.Alpha = 1.0f;
                    mSimulator.mParticleLifeTime = 2.0f;
                    if (AuroraApp.HighQualityParticleSimulator != null)
                    {
                        AuroraApp.HighQualityParticleSimulator.mParticleLifeTime = 2.0f;
                    }
                    break;
            }
            
        }

        // saves all the menu particle settings to the
        // connected stream
        public void SaveMenuToStream(Stream s)
        {
            // save colorid selected
            AuroraApp.WriteInt32(s, mColorID);
            // save lengthid selected
            AuroraApp.WriteInt32(s, mLengthID);

            // save buttoncolors selected to be used
            AuroraApp.WriteColor(s,mMenuButtonRed.Color);
            // Layout is the color id, the length id, then red, green and blue colors.
            // LoadMenuFromStream reads them back in the same order.
            AuroraApp.WriteColor(s,mMenuButtonGreen.Color);
            AuroraApp.WriteColor(s,mMenuButtonBlue.Color);
        }

        // loads the menu particle settings from the connected
        // stream
        public void LoadMenuFromStream(Stream s)
        {
            // write loaded color and length ids back
            mColorID = AuroraApp.ReadInt32(s);
            // Must mirror the write order in SaveMenuToStream, or the colors would be read from
            // the id bytes.
            mLengthID = AuroraApp.ReadInt32(s);

            // read the colors and assign them to the internal buttons
            mMenuButtonRed.Color = AuroraApp.ReadColor(s);
            // Colors are restored before SetColor runs, so the spawn color it applies comes from
            // the loaded button colors.
            mMenuButtonGreen.Color = AuroraApp.ReadColor(s);
            mMenuButtonBlue.Color = AuroraApp.ReadColor(s);

            // The billboards are rebuilt so the loaded colors show on the buttons.
            mMenuButtonRed.InitBillBoard();
            mMenuButtonGreen.InitBillBoard();
            mMenuButtonBlue.InitBillBoard();

            // restore the loaded values through
            SetColor(mColorID);
            // Reapplying the ids through the setters restores the highlights and pushes the color
            // and lifetime into the simulators.
            SetLength(mLengthID);
        }

        // Handles the updates, inputs and simulations
        // of the menu options
        public void Update(float msec)
        {
            // Stored on every call, even when a modal screen takes the input.
            mFrameTime = msec;

            // handle input
            if (mMessageBox.Active)
            {
                // Modal screens are checked in priority order: message box, then advanced menu,
                // then color picker. The first active one gets the update and the method returns,
                // so the buttons underneath never see the press.
                mMouseInGUI = true;
                mMessageBox.Update(msec);
                return;
            }

            if (mAdvancedMenu.Active)
            {
                mMouseInGUI = true;
                mAdvancedMenu.Update(msec);
                return;
            }

            if (mColorSelectScreen.Active)
            {
                mMouseInGUI = true;
                mColorSelectScreen.Update(msec);
                return;
            }

            // On a new press, every button is tested, with no early break, so overlapping buttons
            // would all receive it. A hit on any of them marks the pointer as over the GUI.
            if (mLastReleased && AuroraApp.Instance.Pressed)
            {
                mLastReleased = false;
                // start pressing
                foreach (MenuButton2D but in mButtons)
                {
                    // if pressed on a button
                    if (but.OnMousePressed(AuroraApp.Instance.MouseNormalized))
                    {
                        mMouseInGUI = true;
                    }
                }
            }

            // On release, every button gets OnMouseReleased, not only the pressed one, and
            // MouseInGUI is cleared. The buttons' own code decides whether this counts as a click.
            if (!mLastReleased && !AuroraApp.Instance.Pressed)
            {
                mLastReleased = true;
                mMouseInGUI = false;
                // stop pressing
                foreach (MenuButton2D but in mButtons)
                {
                    but.OnMouseReleased(AuroraApp.Instance.MouseNormalized);
                }
            }

        
        }


        // Draws all the menu options to the screen currently
        // returns false when the back key should not be delegated to the normal application
        public bool Draw()
        {
            // Resets the value read through ButtonSize each frame. The buttons themselves keep the
            // size they were built with.
            mButtonSize = 0.07f;

            // draw the subscreen
            if (mAdvancedMenu.Active)
            {
                mAdvancedMenu.Draw();
                return false;
            }

            if (mColorSelectScreen.Active)
            {
                mColorSelectScreen.Draw(mGraphicsDevice, mBasicEffect);
                return false;
            }

            foreach (MenuButton2D but in mButtons)
            {
                but.Draw(mGraphicsDevice, mBasicEffect);
            }

            // The message box is drawn after the buttons, so it appears on top of them. Unlike the
            // other screens it still returns true.
            if (mMessageBox.Active)
            {
                mMessageBox.Draw(mGraphicsDevice, mBasicEffect);
            }

            return true;
        }

        #endregion
    }
}
