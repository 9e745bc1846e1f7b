/*
 * Shows a picker for saving the current particle image at a chosen quality, and drives the save
 * through a MessageBox2D that shows progress and results. Quality 0 and 1 are saved at once by the
 * default simulator. Quality 2 replays queued input events into the high-quality simulator on a
 * BackgroundWorker. That worker runs in lockstep with Draw through two AutoResetEvents, one pass
 * per frame, and saves once particles and events run out. Update and Draw must keep being called
 * while a render runs. Each save attaches handlers to the box's OK button, and
 * DeregisterButtonHandler removes them when the box closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace Aurora {
    public class SaveScreen {

        /// <summary>
        /// Raised from the Back handler when this screen is active and on top of the input screen
        /// stack; the args passed are null.
        /// </summary>
        public event EventHandler Closed;

        protected virtual void RaiseClosed(EventArgs e) {
            if (Closed != null) {
                Closed(this, e);
            }
        }

        SpriteBatch mSpriteBatch;
        SpriteBatch mSpriteBatchShadow;

        SpriteFont mFont;
        GraphicsDevice mGraphicsDevice;
        Object2D mBackground;


        private MenuButton2D mOK;
        private MenuButton2D mMenuButtonHighQuality;
        private MenuButton2D mMenuButtonMediumQuality;
        private MenuButton2D mMenuButtonLowQuality;


        /// <summary>
        /// Only buttons in this list are drawn by Draw and fed press and release events by Update.
        /// </summary>
        List<MenuButton2D> mButtons;

        public MenuButton2D OK { get { return mOK; } }


        private string mText;
        private string mText2;

        public string Text {
            get {
                return mText;
            }
            // Setting the headline clears the second line so an old subtitle is not shown under
            // new text; set Text2 after Text.
            set {
                mText = value;
                mText2 = "";
            }
        }

        public string Text2 {
            get {
                return mText2;
            }
            set {
                mText2 = value;
            }
        }

        bool mActive;
        public bool Active {
            get {
                return mActive;
            }
            // Joins or leaves InputSimplifier's screen stack, which the Back handler checks
            // through ActiveScreen; the constructor writes the field directly, so constructing the
            // screen pushes nothing.
            set {
                mActive = value;
                if (mActive) {
                    InputSimplifier.PushScreenStack(this);
                }
                else {
                    InputSimplifier.PopScreenStack(this);
                }
            }
        }
        
        /// <summary>
        /// Edge-detection flag for the touch state polled in Update: true while the finger is up,
        /// so each touch produces one press call and one release call.
        /// </summary>
        bool mLastReleased = true;

        float mRatio = 1.0f;
        float mButtonSize = 0.09f;


        /// <summary>
        /// Lockstep pair for the high-quality render: Draw sets mWaitForRender to let the worker
        /// run one pass, then blocks on mWaitForWorker until that pass signals back, so the worker
        /// draws while the game thread is parked inside Draw.
        /// </summary>
        AutoResetEvent mWaitForWorker = new AutoResetEvent(false);
        AutoResetEvent mWaitForRender = new AutoResetEvent(false);
        // Set by the worker before its last signal: IsBusy stays true until the completion
        // handler has run, so Draw would otherwise release a pass that nobody takes.
        volatile bool mRenderDone;

        /// <summary>
        /// Replaced by a fresh worker on every high-quality save; this first instance never runs
        /// and has cancellation off, so AbortClicked does nothing before such a save.
        /// </summary>
        BackgroundWorker renderThread = new BackgroundWorker();

        MessageBox2D mMessageBox;
        public MessageBox2D MessageBox {
            get {
                return mMessageBox;
            }
        }

        public SaveScreen(GraphicsDevice graphicsDevice, Texture2D texture, Texture2D backtex, SpriteFont font) {
            mActive = false;


            mGraphicsDevice = graphicsDevice;
            // Screen width over height, e.g. 800x480 gives 1.667, used below to make buttons
            // square in pixels.
            mRatio = (float)AuroraApp.Instance.Width / AuroraApp.Instance.Height;

            mSpriteBatch = new SpriteBatch(mGraphicsDevice);
            mSpriteBatchShadow = new SpriteBatch(mGraphicsDevice);

            mFont = font;

            mButtons = new List<MenuButton2D>();

            mText = "Save Image - Choose Quality";
            mText2 = "";

            // background

            mBackground = new Object2D(0.8f, 0.7f, 0.0f, backtex);
            mBackground.TilesX = 1;
            mBackground.TilesY = 2;
            mBackground.ActiveTileX = 0;
            mBackground.ActiveTileY = 0;
            mBackground.Alpha = 0.9f;
            mBackground.InitBillBoard();
            mBackground.Position = new Vector3(0.0f, 0.0f, 0.0f);



            // Shared vertical shift for the buttons; rows then sit at +2.0, -1.3 and -4.6 button
            // sizes from the background centre, with OK on the right at the height of low quality
            // on the left.
            float offsetY = mButtonSize * 0.5f;

            // confirmation yes
            mOK = new MenuButton2D(mButtonSize, mButtonSize, 0, texture);
            mOK.TilesX = 4;
            mOK.TilesY = 4;
            mOK.ActiveTileX = 0;
            // OK draws column 0, row 3 of the 4x4 atlas; the quality buttons take row 0, columns
            // 3, 2 and 1.
            mOK.ActiveTileY = 3;
            mOK.Alpha = 1.0f;
            // Height is scaled by the aspect ratio so the button is square on screen: at 800x480,
            // width 0.09 and height 0.15 in normalized units both come to 36 pixels (0.09*400 and
            // 0.15*240).
            mOK.Height = mOK.Width * mRatio;
            mOK.InitBillBoard();
            mOK.Position = new Vector3(mBackground.Position.X + mBackground.Width * 0.75f,
                offsetY + mBackground.Position.Y - mButtonSize * 4.6f, 0.0f);
            mButtons.Add(mOK);

            mMenuButtonHighQuality = new MenuButton2D(mButtonSize, mButtonSize, 0, texture);
            mMenuButtonHighQuality.TilesX = 4;
            mMenuButtonHighQuality.TilesY = 4;
            mMenuButtonHighQuality.ActiveTileX = 3;
            mMenuButtonHighQuality.ActiveTileY = 0;
            mMenuButtonHighQuality.Alpha = 1.0f;
            mMenuButtonHighQuality.Height = mMenuButtonHighQuality.Width * mRatio;
            mMenuButtonHighQuality.InitBillBoard();
            mMenuButtonHighQuality.Position = new Vector3(mBackground.Position.X - mBackground.Width * 0.75f,
                offsetY + mBackground.Position.Y + mButtonSize * 2.0f, 0.0f);
            mMenuButtonHighQuality.Clicked += new EventHandler(mMenuButtonHighQuality_Clicked);

            mMenuButtonMediumQuality = new MenuButton2D(mButtonSize, mButtonSize, 0, texture);
            mMenuButtonMediumQuality.TilesX = 4;
            mMenuButtonMediumQuality.TilesY = 4;
            mMenuButtonMediumQuality.ActiveTileX = 2;
            mMenuButtonMediumQuality.ActiveTileY = 0;
            mMenuButtonMediumQuality.Alpha = 1.0f;
            mMenuButtonMediumQuality.Height = mMenuButtonMediumQuality.Width * mRatio;
            mMenuButtonMediumQuality.InitBillBoard();
            mMenuButtonMediumQuality.Position = new Vector3(mBackground.Position.X - mBackground.Width * 0.75f,
                offsetY + mBackground.Position.Y - mButtonSize * 1.3f, 0.0f);
            mMenuButtonMediumQuality.Clicked += new EventHandler(mMenuButtonMediumQuality_Clicked);
            mButtons.Add(mMenuButtonMediumQuality);

            mMenuButtonLowQuality = new MenuButton2D(mButtonSize, mButtonSize, 0, texture);
            mMenuButtonLowQuality.TilesX = 4;
            mMenuButtonLowQuality.TilesY = 4;
            mMenuButtonLowQuality.ActiveTileX = 1;
            mMenuButtonLowQuality.ActiveTileY = 0;
            mMenuButtonLowQuality.Alpha = 1.0f;
            mMenuButtonLowQuality.Height = mMenuButtonLowQuality.Width * mRatio;
            mMenuButtonLowQuality.InitBillBoard();
            mMenuButtonLowQuality.Position = new Vector3(mBackground.Position.X - mBackground.Width * 0.75f,
                offsetY + mBackground.Position.Y - mButtonSize * 4.6f, 0.0f);
            mMenuButtonLowQuality.Clicked += new EventHandler(mMenuButtonLowQuality_Clicked);


            mMessageBox = new MessageBox2D(mGraphicsDevice, texture, backtex, font);
            mMessageBox.Text = "Rendering";
            // Closing the box by its own means runs the same cleanup as pressing OK: any render is
            // cancelled and handlers are detached.
            mMessageBox.Closed += CloseMessageBox;


            // Subscribed once for the screen's lifetime; the handler filters on mActive and on
            // stack position.
            InputSimplifier.BackClicked += new EventHandler(InputSimplifier_BackClicked);
        }

        private void Cancel_Clicked(object sender, EventArgs e) {
            DeregisterButtonHandler();
        }

        private void CloseMessageBox(object sender, EventArgs e) {
            DeregisterButtonHandler();
        }

        /// <summary>
        /// Shared teardown for every way the message box closes. Cancelling first stops a running
        /// render. Removing every handler that SaveImage may have attached keeps repeated saves
        /// from stacking handlers, and in C# removing a handler that is not attached has no effect.
        /// </summary>
        private void DeregisterButtonHandler() {
            // for rendering progress
            AbortClicked(null, null);

            mMessageBox.OK.Clicked -= OK_SavedClicked;
            mMessageBox.OK.Clicked -= CloseMessageBox;
            mMessageBox.OK.Clicked -= AbortClicked;
            mMessageBox.Cancel.Clicked -= Cancel_Clicked;

            mMessageBox.Active = false;
        }



        /// <summary>
        /// Quality 0 and 1 save synchronously and fall through to the result text; any other value
        /// starts the background render and returns early, with OK wired to abort until the
        /// completion handler rewires it to close.
        /// </summary>
        private void SaveImage(int qualityLevel) {
            try {

                mMessageBox.Active = true;

                if (qualityLevel < 2) {
                    AuroraApp.DefaultParticleSimulator.SaveImage(AppLicense.IsTrial, qualityLevel);
                }
                else {
                    // A new worker per render so handlers attach to a clean instance;
                    // WorkerSupportsCancellation must be true for AbortClicked to call
                    // CancelAsync.
                    renderThread = new BackgroundWorker();
                    renderThread.DoWork += new DoWorkEventHandler(renderThread_DoWork);
                    renderThread.ProgressChanged += new ProgressChangedEventHandler(renderThread_ProgressChanged);
                    renderThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(renderThread_RunWorkerCompleted);
                    renderThread.WorkerReportsProgress = true;
                    renderThread.WorkerSupportsCancellation = true;

                    mMessageBox.ShowCancel = false;
                    mMessageBox.OK.Clicked += AbortClicked;
                    // Reset before starting so the next Draw takes part in the lockstep; a true
                    // left from an earlier render would stop Draw from releasing the worker.
                    mRenderDone = false;
                    renderThread.RunWorkerAsync();


                    return;
                }


                mMessageBox.Text = "Image Saved To";
                mMessageBox.Text2 = "Gallery/Saved Images";

            }
            catch (Exception ee) {
                // Any exception from the save lands here; both outcomes then wire OK to close the
                // box.
                mMessageBox.Text = "Couldn't Save Image!";
                mMessageBox.Text2 = "Are You Syncing Phone?";
            }

            mMessageBox.ShowCancel = false;
            mMessageBox.OK.Clicked += CloseMessageBox;
        }

        /// <summary>
        /// Only requests cancellation; the worker checks it once per pass, after spawning
        /// particles, and then ends its loop.
        /// </summary>
        private void AbortClicked(object sender, EventArgs e) {
            if (renderThread.WorkerSupportsCancellation) {
                renderThread.CancelAsync();
            }
        }

        /// <summary>
        /// Cancelled and failed renders keep the "Rendering" header with the reason below it. A
        /// finished render is saved from the high-quality simulator at level 1, using the default
        /// simulator's glow state for the save and resetting it to 0 afterwards.
        /// </summary>
        private void renderThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Cancelled) {
                mMessageBox.Text2 = "Canceled!";
            }
            else if (e.Error != null) {
                mMessageBox.Text2 = "Error: " + e.Error.Message;
            }
            else {
                try {
                    AuroraApp.HighQualityParticleSimulator.GlowState = AuroraApp.DefaultParticleSimulator.GlowState;
                    AuroraApp.HighQualityParticleSimulator.SaveImage(AppLicense.IsTrial, 1);
                    AuroraApp.HighQualityParticleSimulator.GlowState = 0;

                    mMessageBox.Text = "Image Saved To";
                    mMessageBox.Text2 = "Gallery/Saved Images";
                }
                catch (Exception ee) {
                    mMessageBox.Text = "Couldn't Save Image!";
                    mMessageBox.Text2 = "Are You Syncing Phone?";
                }
            }

            // A box closed during the render keeps no handler on OK.
            if (mMessageBox.Active) {
                mMessageBox.ShowCancel = false;
                mMessageBox.OK.Clicked += CloseMessageBox;
            }
        }

        /// <summary>
        /// Values below 100 show as "Rendering" over, say, "75%"; 100 switches to a saving notice,
        /// which also happens on every pass when no events were queued.
        /// </summary>
        private void renderThread_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            mMessageBox.Text = "Rendering";
            mMessageBox.Text2 = e.ProgressPercentage.ToString() + "%";

            if (e.ProgressPercentage == 100) {
                mMessageBox.Text = "Please Wait...";
                mMessageBox.Text2 = "Saving Image";
            }
        }

        private void mMenuButtonLowQuality_Clicked(object sender, EventArgs e) {
            SaveImage(0);
        }


        /// <summary>
        /// Lite builds get level 0 and others level 1, so this path never starts the background
        /// render.
        /// </summary>
        private void OK_SavedClicked(object sender, EventArgs e) {
            int lt = 1;
            if (AppLicense.IsLite) {
                // free version can only save to LQ
                lt = 0;
            }
            else {
                lt = 1;
            }
            SaveImage(lt);
        }

        private void mMenuButtonMediumQuality_Clicked(object sender, EventArgs e) {


            SaveImage(1);
        }

        private void mMenuButtonHighQuality_Clicked(object sender, EventArgs e) {


            SaveImage(2);
        }

        /// <summary>
        /// Back closes this screen only when it is active, InputSimplifier reports nothing as last
        /// popped, and this screen is the active one.
        /// </summary>
        private void InputSimplifier_BackClicked(object sender, EventArgs e) {
            if (mActive) {
                if (InputSimplifier.LastPopped == null && InputSimplifier.ActiveScreen == this) {
                    RaiseClosed(null);
                }
            }
        }

        public void OnMousePressed(Vector3 mousepos) {
            foreach (MenuButton2D b in mButtons) {
                b.OnMousePressed(mousepos);
            }
        }

        public void OnMouseReleased(Vector3 mousepos) {
            foreach (MenuButton2D b in mButtons) {
                b.OnMouseReleased(mousepos);
            }
        }

        /// <summary>
        /// While the message box is up it alone is updated, so the picker buttons ignore touches;
        /// otherwise the polled touch state is turned into press and release edges.
        /// </summary>
        public void Update(float msec) {
            if (mMessageBox.Active) {
                mMessageBox.Update(msec);
            }
            else {
                if (mLastReleased && AuroraApp.Instance.Pressed) {
                    mLastReleased = false;
                    OnMousePressed(AuroraApp.Instance.MouseNormalized);
                }
                if (!mLastReleased && !AuroraApp.Instance.Pressed) {
                    mLastReleased = true;
                    OnMouseReleased(AuroraApp.Instance.MouseNormalized);
                }
            }
        }

        /// <summary>
        /// Maps normalized coordinates in [-1, 1] to pixels with Y flipped: on 800x480, (0, 0)
        /// becomes (400, 240) and (-1, 1) becomes (0, 0).
        /// </summary>
        Vector2 ConvertToStringPos(Vector3 pos) {
            return new Vector2((pos.X + 1.0f) * mGraphicsDevice.Viewport.Width * 0.5f,
                (1.0f - pos.Y) * mGraphicsDevice.Viewport.Height * 0.5f);
        }

        /// <summary>
        /// Align 1 centres the text on fontPos, 2 right-aligns it, and any other value left-aligns
        /// it; all three centre it vertically. The shadow copy, 2 pixels down and right, is drawn
        /// first so it sits under the white text. Each call opens and closes its own batch.
        /// </summary>
        void DrawStringInternal(string text, Vector2 fontPos, int align, float scale, SpriteFont font) {
            mSpriteBatch.Begin();

            Vector2 origin = Vector2.Zero;
            Vector2 textSize = font.MeasureString(text);
            switch (align) {
                case 1:
                    origin = new Vector2(textSize.X / 2.0f, textSize.Y / 2.0f);
                    break;
                case 2:
                    origin = new Vector2(textSize.X, textSize.Y / 2.0f);
                    break;
                default:
                    origin = new Vector2(0.0f, textSize.Y / 2.0f);
                    break;
            }
            mSpriteBatch.DrawString(font, text, fontPos + new Vector2(2, 2), Color.DarkSlateGray,
                0, origin, scale, SpriteEffects.None, 0.5f);
            mSpriteBatch.DrawString(font, text, fontPos, Color.White,
                0, origin, scale, SpriteEffects.None, 0.5f);
    
            mSpriteBatch.End();
        }

        /// <summary>
        /// Runs on the game thread and, during a high-quality render, blocks once per frame until
        /// the worker finishes its pass, so a slow pass stalls the frame.
        /// </summary>
        public void Draw(GraphicsDevice g, BasicEffect eff) {
            // Forced opaque every frame, overriding the 0.9 set in the constructor.
            mBackground.Alpha = 1.0f;
            mBackground.Draw(g, eff);


            foreach (MenuButton2D button in mButtons) {
                button.Draw(mGraphicsDevice, eff);
            }
            {

                float fontScale = 1.2f;

                // The title is centred horizontally, a quarter of the way down the screen.
                Vector2 textPos = new Vector2(mGraphicsDevice.Viewport.Width / 2,
                    mGraphicsDevice.Viewport.Height / 4);

                DrawStringInternal(mText, textPos, 1, fontScale, mFont);
                fontScale = 0.6f;


                // The label sits one and a half button widths right of the medium button, at its
                // height.
                Vector2 labelPos = ConvertToStringPos(new Vector3(mMenuButtonMediumQuality.Position.X + mMenuButtonMediumQuality.Width * 1.5f,
                     mMenuButtonMediumQuality.Position.Y, 0.0f));

                DrawStringInternal("Normal Quality", labelPos, 0, fontScale, mFont);


                // One render pass per frame is handed out here; the message box is drawn
                // afterwards, on top of everything.
                if(renderThread.IsBusy && !mRenderDone) {
                    mWaitForRender.Set();
                    mWaitForWorker.WaitOne();
                }


                if (mMessageBox.Active) {
                    mMessageBox.Draw(mGraphicsDevice, eff);
                }
            }
        }

        /// <summary>
        /// Each iteration waits for Draw's signal, turns queued input events into particles while
        /// fewer than 800 are active, renders one pass at speed 0.2, reports progress and signals
        /// Draw back. The loop ends on cancellation or when no particles and no events remain.
        /// </summary>
        void renderThread_DoWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker caller = sender as BackgroundWorker;

            float activeParticles = AuroraApp.HighQualityParticleSimulator.ParticleManager.ActiveCount;



            bool finished = false;

            int maxParticles = 800;

            // The event count at the start is the progress denominator: with 40 queued and 10
            // left, the report is (40-10)/40*100 = 75.
            int queuedEvents = AuroraApp.InputTracker.InputManager.ActiveCount;

            while (!finished) {
                mWaitForRender.WaitOne();

            
                // Each foreach spawns from the first active event, frees it and restarts the scan,
                // so events are used one at a time until none remain or the particle cap is
                // reached.
                while (AuroraApp.InputTracker.InputManager.ActiveCount > 0) {
                    if (activeParticles >= maxParticles) {
                        break;
                    }

                    foreach (InputEvent iv in AuroraApp.InputTracker.InputManager.InstanceArray) {
                        if (iv.Active) {
                            AuroraApp.InputTracker.SpawnParticlesByInputEvent(iv);
                            AuroraApp.InputTracker.InputManager.Free(iv);
                            activeParticles = AuroraApp.HighQualityParticleSimulator.ParticleManager.ActiveCount;
                            break;
                        }
                    }
                }

                // The cancel path must signal Draw too, or the game thread stays blocked in
                // WaitOne.
                if (caller.CancellationPending == true) {
                    e.Cancel = true;
                    mRenderDone = true;
                    mWaitForWorker.Set();
                    return;
                }

                float speedmulti = 0.2f;
                AuroraApp.HighQualityParticleSimulator.Draw(maxParticles, speedmulti);

                activeParticles = AuroraApp.HighQualityParticleSimulator.ParticleManager.ActiveCount;


                if (queuedEvents == 0) {
                    caller.ReportProgress(100);
                }
                else {
                    caller.ReportProgress((int)((float)(queuedEvents - AuroraApp.InputTracker.InputManager.ActiveCount) / queuedEvents * 100.0f));
                }

                // Finishes only when the simulator has no particles left and no events wait, so
                // the last spawned particles play out before the save.
                if(activeParticles == 0.0f && AuroraApp.InputTracker.InputManager.ActiveCount == 0) {
                    finished = true;
                    mRenderDone = true;
                }
                   
                mWaitForWorker.Set();
            }




        }
    }
}
