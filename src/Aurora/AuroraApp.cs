/*
 * Runs a touch-driven particle game. The constructor sizes the screen and reads edition info,
 * Initialize hooks back and gamepad input, and LoadContent builds the title screen, simulator,
 * menu and buttons, checks saved state and sends device info. Each Update either drives the title
 * screen alone, or maps touch to [-1, 1], passes presses and releases to the buttons and spawns
 * particles along the segment from the previous position, which mLastPos and mLastReleased carry
 * across frames. Draw renders particles, then the menu and help overlay. Static helpers read and
 * write values in a fixed binary layout.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using ParticleSystem;
using System.IO;
using System.IO.IsolatedStorage;

using Android.App;
using Microsoft.Xna.Framework.Content;

using Android.Content;

namespace Aurora
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    /// 
    public class AuroraApp : Game
    {

        /// <summary>
        /// Set by the constructor so other code can reach the running game.
        /// </summary>
        public static AuroraApp Instance = null;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont mFont;

        /// <summary>
        /// Static so the accessor properties can hand them out without an instance;
        /// mParticleSimulator and mInputTracker stay null until LoadContent creates them.
        /// </summary>
        static ParticleSimulator mParticleSimulator;
        static ParticleSimulator mHighQualityParticleSimulator;
        static InputTracker mInputTracker;
        

        /// <summary>
        /// True when no press was seen last frame; with mLastPos it tells Update whether the
        /// current press continues a stroke.
        /// </summary>
        private bool mLastReleased = true;
        private Vector2 mLastPos = Vector2.Zero;

        Menu mMenu;
        TitleScreen mTitle;

        InputSimplifier mInputSimplifier;
        /// <summary>
        /// Seconds elapsed in the last frame, refreshed by both Update and Draw.
        /// </summary>
        float mFrameTime = 0;
        public static float mSpawnRate = 5;
        /// <summary>
        /// Particles still owed to the current spawn; each spawned particle subtracts one, so it
        /// ends at zero or a small negative fraction.
        /// </summary>
        float mParticleSpawn = 0;

        Texture2D mMenuTexture;
        MenuButton2D mMenuButton;

        BasicEffect mBasicEffect;

        Animation2D mBackButtonInfo;

        MenuButton2D mHelpButton;

        bool mHelpActive = true;

        public int Width = 800;
        public int Height = 480;

        String SAVEFILENAME = "aurora_state";

        /// <summary>
        /// Provides access to the particle simulator.
        /// </summary>
        static public ParticleSimulator DefaultParticleSimulator
        {
            get
            {
                return mParticleSimulator;
            }
        }

        /// <summary>
        /// Provides access to the high quality particle simulator.
        /// </summary>
        static public ParticleSimulator HighQualityParticleSimulator
        {
            get
            {
                return mHighQualityParticleSimulator;
            }
        }

        /// <summary>
        /// Provides access to the input tracker.
        /// </summary>
        static public InputTracker InputTracker
        {
            get
            {
                return mInputTracker;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AuroraApp()
        {
            Instance = this;

            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = false;
            Content.RootDirectory = "Content";
            // 333333 ticks is about 1/30 s; it paces the frames once SetFrameLimiter turns the fixed
            // time step on.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            IsFixedTimeStep = false;

            graphics.SupportedOrientations = DisplayOrientation.LandscapeRight;


            int maxHeight = 0;
            foreach (var mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (mode.Width > maxHeight)
                {
                    Width = graphics.PreferredBackBufferWidth;
                    Height = graphics.PreferredBackBufferHeight;
                }
            }

            Width = graphics.PreferredBackBufferWidth;
            Height = graphics.PreferredBackBufferHeight;

            // Flip 
            if (Height > Width)
            {
                int temp = Height;
                Height = Width;
                Width = temp;
            }

            graphics.IsFullScreen = true;

            // Both run before LoadContent calls SendInfo, which reads the IsTrial and IsLite flags
            // set here.
            AppLicense.DetermineAssemblyInfo();
            AppLicense.DetermineIsTrial();

            // Losing focus asks the simulator to save its state; regaining focus does nothing.
            this.Deactivated += new EventHandler<EventArgs>(Application_Deactivated);
            this.Activated += new EventHandler<EventArgs>(Application_Activated);
        }
            
        void InputSimplifier_GPButtonClicked(object sender, GPClickEventArgs e)
        {
            if (e.Button == Buttons.A)
            {
                TestSpawn();
            }
        }

        void TestSpawn()
        {
            // Picks a random height for a horizontal line spanning the whole normalized width.
            float YPos = mParticleSimulator.GetRand();

            Vector2 vStart = new Vector2(0,YPos);
            Vector2 vEnd = new Vector2(1, YPos);

            // The spawn resolution (1600) scales a normalized distance into a particle count; for
            // this full-width line, 1 * 1600 gives 1600 particles.
            float length = (vStart - vEnd).Length() * mInputTracker.mSpawnResolution;
            // At least mSpawnRate particles per second are owed, e.g. 5 * 0.0333 s is about 0.17
            // for a 30 fps frame.
            float threshold = mSpawnRate * mFrameTime;
            if (length < threshold)
            {
                length = threshold;
            }


            // Adds to any leftover from earlier spawns rather than replacing it, unlike the drag
            // path in Update.
            mParticleSpawn+= length;

            int count = (int)Math.Ceiling(mParticleSpawn);

            int idx = 0;

            // Each pass spends one unit, so a spawn of 2.5 runs three times and leaves -0.5, which
            // reduces the next TestSpawn.
            while (mParticleSpawn > 0)
            {
                // Positions run from vEnd toward vStart at idx / count, so the first particle sits
                // at x = 1 and the last stops one step short of x = 0; e.g. count 4 gives x = 1,
                // 0.75, 0.5, 0.25.
                Vector2 vParticlePos = Vector2.Lerp(vEnd, vStart, 1.0f / count * idx);

                mParticleSimulator.AddPosDirParticle(new Vector3(vParticlePos, 0), Vector3.Zero);
                mParticleSpawn--;
                idx++;
            }

        }

        void InputSimplifier_BackClicked(object sender, EventArgs e)
        {
            // While InputSimplifier.LastPopped is set the back press is ignored; this handler sets
            // it to itself before asking to exit.
            if (InputSimplifier.LastPopped != null)
            {
                return;
            }

            // With no message box, advanced menu or color screen open, back on a visible menu asks
            // to exit and back on a hidden menu brings it up.
            if ((!mMenu.MessageBox.Active))
            {
                if ((!mMenu.AdvancedMenu.Active) && (!mMenu.ColorSelectScreen.Active) && (mMenu.Active))
                {
                    InputSimplifier.LastPopped = this;
                    mMenu.ShowExit();
                }


                if ((!mMenu.AdvancedMenu.Active) && (!mMenu.ColorSelectScreen.Active) && (!mMenu.Active))
                {
                    mMenu.Active = true;
                }
            }


        }

        void Application_Activated(object sender, EventArgs e)
        {
        }

        void Application_Deactivated(object sender, EventArgs e)
        {
            if (mParticleSimulator != null)
            {
                mParticleSimulator.SaveSimulatorToStream(null);
            }
        }

        /// <summary>
        /// Hands url to whatever Android activity handles ACTION_VIEW for it, started from the
        /// game's activity.
        /// </summary>
        public static void OpenWebBrowser(String url)
        {
            Intent geturl;

            geturl = new Intent(Intent.ActionView,
                            Android.Net.Uri.Parse(url));
            Game.Activity.StartActivity(geturl);
        }

        protected override void OnExiting(Object sender, ExitingEventArgs args)
        {
            base.OnExiting(sender, args);
        }


        public void SetFrameLimiter(int targetFps)
        {
            IsFixedTimeStep = true;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The simplifier gets the back buffer size in pixels; its BackClicked and
            // GPButtonClicked events are static, so these handlers are attached to the class
            // rather than to mInputSimplifier.
            mInputSimplifier = new InputSimplifier(GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);

            InputSimplifier.BackClicked += new EventHandler(InputSimplifier_BackClicked);
            InputSimplifier.GPButtonClicked += new EventHandler<GPClickEventArgs>(InputSimplifier_GPButtonClicked);
            SetFrameLimiter(30);


            base.Initialize();
        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);




            mFont = Content.Load<SpriteFont>("CourierNew");


            mBasicEffect = new BasicEffect(GraphicsDevice);
            mBasicEffect.VertexColorEnabled = true;





            mTitle = new TitleScreen(GraphicsDevice, Content);
            mInputTracker = new InputTracker();
            mParticleSimulator = new ParticleSimulator(GraphicsDevice, this, mFont, 1.0f);
            mHighQualityParticleSimulator = null;
            mMenu = new Menu(GraphicsDevice, Content, mParticleSimulator);

            // Width over height of the viewport, e.g. 800 / 480 = 1.667, used to keep buttons
            // square in normalized coordinates.
            float ratio = (float)GraphicsDevice.Viewport.Width / GraphicsDevice.Viewport.Height;

            mMenuTexture = Content.Load<Texture2D>("menu");
            mMenuButton = new MenuButton2D(0.1f, 0.1f, 0.0f, mMenuTexture);
            mMenuButton.TilesX = 4;
            mMenuButton.TilesY = 4;
            mMenuButton.Alpha = 1f;
            // Normalized x spans the width and y the height over the same 2 units, so scaling by
            // the ratio gives equal pixel sizes: at 800 by 480, width 0.1 is 40 px and height
            // 0.167 is also 40 px.
            mMenuButton.Height = mMenuButton.Width * ratio;
            mMenuButton.InitBillBoard();
            // Offsets the button from the top-left corner (-1, 1) by its own width and height.
            mMenuButton.Position = new Vector3(-1 + mMenuButton.Width, 1 - mMenuButton.Height, 0);
            mMenuButton.Clicked += new EventHandler(mMenuButton_Clicked);



            Texture2D additionalGfx = Content.Load<Texture2D>("additional_gfx");
            mBackButtonInfo = new Animation2D(0.3f,0.3f, 0.0f, additionalGfx);
            mBackButtonInfo.TilesX = 2;
            mBackButtonInfo.TilesY = 4;
            mBackButtonInfo.Alpha = 1f;

            // Half the square height, e.g. 0.3 * 1.667 / 2 = 0.25 at 800 by 480.
            mBackButtonInfo.Height = mBackButtonInfo.Width * ratio/2;
            mBackButtonInfo.InitBillBoard();
            mBackButtonInfo.EnableFade = true;
            mBackButtonInfo.FadeTime = 2;
            mBackButtonInfo.Start = 1;
            mBackButtonInfo.End = 10;

            mBackButtonInfo.Position = new Vector3(-1 + mBackButtonInfo.Width * 1.1f, 1 - mBackButtonInfo.Height, 0);
            mBackButtonInfo.AnimationList.Add(new AnimPair(0, 2));
            mBackButtonInfo.AnimationList.Add(new AnimPair(1, 2));
            mBackButtonInfo.AnimationList.Add(new AnimPair(0, 3));
            mBackButtonInfo.AnimationList.Add(new AnimPair(1, 3));

            Texture2D helpTexture = Content.Load<Texture2D>("help");
            mHelpButton = new MenuButton2D(1, 1, 0.0f, helpTexture);
            mHelpButton.Alpha = 1f;
            mHelpButton.InitBillBoard();
            mHelpButton.Position = new Vector3(0, 0, 0);
            mHelpButton.Clicked += new EventHandler(mHelpButton_Clicked);


            // A failure while opening or reading the saved state is shown in the menu's message
            // box, and loading continues.
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForDomain())
            {
                if (isoStore.FileExists(SAVEFILENAME))
                {
                    try
                    {
                        using (IsolatedStorageFileStream mDataStream = isoStore.OpenFile(SAVEFILENAME, FileMode.Open))
                        {
                            if (mDataStream != null)
                            {
                                // The layout expected is a length-prefixed string followed by a
                                // 4-byte int.
                                String str = ReadString(mDataStream);
                                int test = ReadInt32(mDataStream);

                            }
                        }
                    }
                    catch (Exception)
                    {
                        mMenu.ShowMessageBox("Couldn't Resume", "Previous State NOT Loaded!");
                    }

                }
            }

            mMenu.Active = true;

            // Sent last, after the constructor has set the edition flags it reports.
            AppLicense.SendInfo();
        }

        void mHelpButton_Clicked(object sender, EventArgs e)
        {
            // Dismissing help also lifts the condition in Update that blocks spawning particles by
            // touch.
            mHelpActive = false;
        }



        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {

        }

        void mMenuButton_Clicked(object sender, EventArgs e)
        {
            mMenu.Active = !mMenu.Active;

        }


        /// <summary>
        /// Whether a touch is held this frame, set in Update.
        /// </summary>
        bool pressed = false;

        public bool Pressed
        {
            get { return pressed; }
        }

        Vector3 mouseNormalized = Vector3.Zero;

        /// <summary>
        /// Last input position in [-1, 1] on both axes with y pointing up, as passed to the
        /// buttons.
        /// </summary>
        public Vector3 MouseNormalized
        {
            get { return mouseNormalized; }
        }


        /// <summary>
        /// Reads four bytes in BitConverter's machine byte order, the layout WriteInt32 produces.
        /// </summary>
        public static int ReadInt32(Stream mDataStream)
        {
            byte[] buffer = new byte[4];
            mDataStream.Read(buffer, 0, 4);

            return BitConverter.ToInt32(buffer, 0);
        }

        public static void WriteInt32(Stream mDataStream, int val)
        {
            byte[] buffer = BitConverter.GetBytes(val);
            mDataStream.Write(buffer, 0, buffer.Length);
        }




        public static float ReadFloat(Stream mDataStream)
        {
            byte[] buffer = new byte[4];
            mDataStream.Read(buffer, 0, 4);

            return BitConverter.ToSingle(buffer, 0);
        }

        public static void WriteFloat(Stream mDataStream, float val)
        {
            byte[] buffer = BitConverter.GetBytes(val);
            mDataStream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Expects the WriteString layout: a 4-byte byte count, then that many UTF-8 bytes. A
        /// negative count throws when the buffer is allocated, which LoadContent's catch turns into
        /// its message box.
        /// </summary>
        public static String ReadString(Stream mDataStream)
        {
            int size = ReadInt32(mDataStream);

            byte[] buffer = new byte[size];
            mDataStream.Read(buffer, 0, size);

            return System.Text.Encoding.UTF8.GetString(buffer, 0, size);
        }

        /// <summary>
        /// Writes the UTF-8 byte count, not the character count, before the bytes; e.g. "héllo"
        /// takes 4 + 6 = 10 bytes.
        /// </summary>
        public static void WriteString(Stream mDataStream, String val)
        {
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(val);
            WriteInt32(mDataStream, buffer.Length);
            mDataStream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reads the 12 bytes WriteVector writes, X then Y then Z.
        /// </summary>
        public static Vector3 ReadVector(Stream mDataStream)
        {
            Vector3 v = new Vector3();

            

            v.X = ReadFloat(mDataStream);

            v.Y = ReadFloat(mDataStream);

            v.Z = ReadFloat(mDataStream);

            return v;
        }

        public static void WriteVector(Stream mDataStream, Vector3 val)
        {
            WriteFloat(mDataStream, val.X);
            WriteFloat(mDataStream, val.Y);
            WriteFloat(mDataStream, val.Z);
        }


        /// <summary>
        /// Each channel takes a full 4-byte int in A, R, G, B order, 16 bytes per color; reading
        /// casts each back to a byte.
        /// </summary>
        public static Color ReadColor(Stream mDataStream)
        {
            Color col = new Color();

            col.A = (byte)ReadInt32(mDataStream);
            col.R = (byte)ReadInt32(mDataStream);
            col.G = (byte)ReadInt32(mDataStream);
            col.B = (byte)ReadInt32(mDataStream);

            return col;
        }

        public static void WriteColor(Stream mDataStream, Color col)
        {
            WriteInt32(mDataStream, col.A);
            WriteInt32(mDataStream, col.R);
            WriteInt32(mDataStream, col.G);
            WriteInt32(mDataStream, col.B);
        }


        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Elapsed ticks to seconds, e.g. 333333 / 10,000,000 is about 0.0333.
            mFrameTime = gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;

            // While the title screen is up nothing else updates, not even the menu's exit request.
            if (mTitle.Active)
            {
                if (mTitle.RequestExit)
                {
                    Exit();
                }
                mTitle.Update(mFrameTime);

                return;
            }

            if (mMenu.RequestExit)
            {
                Exit();
            }

            MouseState state = Mouse.GetState();
            GamePadState gp = GamePad.GetState(PlayerIndex.One);

            // Pixel position to [0, 1], with y flipped so 0 is the bottom edge.
            float x = (float)state.X / GraphicsDevice.Viewport.Width;
            float y = 1.0f - ((float)state.Y / GraphicsDevice.Viewport.Height);


            Vector2 pos = new Vector2(x, y);
            pressed = state.LeftButton == ButtonState.Pressed;


            // pressed is cleared after the mouse reading, so only a touch that is not Released
            // sets it this frame.
            pressed = false;

            TouchCollection touches = TouchPanel.GetState();
            if (touches.Count > 0)
            {
                
                // Only the first touch is used; an Invalid one keeps the mouse position.
                TouchLocation touch = touches[0];
                if (touches[0].State != TouchLocationState.Invalid)
                {
                    
                    x = touch.Position.X / GraphicsDevice.Viewport.Width;
                    y = 1.0f - (touch.Position.Y / GraphicsDevice.Viewport.Height);

                    pos = new Vector2(x, y);
                    if (touches[0].State != TouchLocationState.Released)
                    {
                        pressed = true;
                    }
                }
            }
            else
            {
                // Without touches the position holds at the last drag point.
                pos = mLastPos;
            }

            mouseNormalized = new Vector3(pos,0);
            mouseNormalized *= 2;
            // Maps [0, 1] to [-1, 1], e.g. (0.75, 0.5) becomes (0.5, 0).
            mouseNormalized -= new Vector3(1, 1, 0);

            
            // Ends a press on the frame it lifts or the app loses focus; the buttons raise Clicked
            // only if the press began inside them.
            if (mLastReleased == false)
            {
                if ((pressed == false) || (IsActive == false))
                {
                    mLastReleased = true;
                    mMenuButton.OnMouseReleased(mouseNormalized);
                    if (mHelpActive)
                    {
                        mHelpButton.OnMouseReleased(mouseNormalized);
                    }
                }
            }


            mInputSimplifier.Update(mFrameTime);

            if (mMenu.Active)
            {
                 mMenu.Update(mFrameTime);
            }

            if (mMenu.AdvancedMenu.Active == false)
            {
                mBackButtonInfo.Update(mFrameTime);
            }

            if ((pressed) && (IsActive))
            {
                // Spawning needs the previous frame to have been pressed too, so the first frame
                // of a press only records its position; touches over the menu GUI or while help is
                // shown spawn nothing.
                if ( (mLastReleased == false) && (mMenu.MouseInGUI == false) && (mHelpActive == false))
                {
                    float length = (pos - mLastPos).Length() * mInputTracker.mSpawnResolution;
                    float threshold = mSpawnRate * mFrameTime;
                    if (length < threshold)
                    {
                        length = threshold;
                    }
                    // Assigned rather than added, so any negative leftover from TestSpawn is
                    // dropped.
                    mParticleSpawn = length; 
                    // E.g. a length of 2.5 gives count 3: delta is a third of the segment and the
                    // loop runs three times (2.5, 1.5, 0.5), placing particles at one third, two
                    // thirds and the end. With no movement the length is the time threshold, so a
                    // touch held still spawns one particle at pos each frame.
                    int count = (int)Math.Ceiling(mParticleSpawn);
                    Vector3 delta = new Vector3(pos, 0) - new Vector3(mLastPos, 0);
                    // Particles are spread evenly from just past the last point up to and
                    // including pos.
                    delta *= (1.0f / count);
                    Vector3 iter = new Vector3(mLastPos, 0);
                    while (mParticleSpawn > 0)
                    {
                        iter = Vector3.Add(iter, delta);
                        mParticleSimulator.AddPosDirParticle(iter, Vector3.Zero);
                        mParticleSpawn--;
                    }
                    // Takes an event from the tracker's InputManager and records this segment with
                    // the simulator's current lifetime and spawn color.
                    InputEvent evt = mInputTracker.InputManager.Get();
                    evt.Init(new Vector3(pos, 0), new Vector3(mLastPos, 0), 0, mParticleSimulator.mParticleLifeTime, mParticleSimulator.mSpawnColor);


                }
                // Stored on every pressed frame so the next one continues the stroke from here.
                mLastPos = pos;
                mLastReleased = false;
                if (mHelpActive)
                {
                    mHelpButton.OnMousePressed(mouseNormalized);
                }

                // Right mouse or gamepad Y requests a simulator reset, and B draws a test line,
                // only while a touch is held.
                if ((state.RightButton == ButtonState.Pressed) || (gp.Buttons.Y ==  ButtonState.Pressed))
                {
                    mParticleSimulator.Reset = true;
                }

                if (gp.Buttons.B == ButtonState.Pressed)
                {
                    TestSpawn();
                }



            }

            base.Update(gameTime);
        }

        void UpdateDraw()
        {
        }



        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        /// 

        protected override void Draw(GameTime gameTime)
        {

            mFrameTime = gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;

            GraphicsDevice.Clear(Color.Black );


            if (mTitle.Active)
            {
                mTitle.Draw();
                return;
            }

            // The menu button is fully opaque while the menu shows and dimmed to 0.7 otherwise.
            if (mMenu.Active)
            {
                mMenuButton.Alpha = 1;
            }
            else 
            {
                mMenuButton.Alpha = 0.7f;
            }

            float pCount = mParticleSimulator.ParticleManager.ActiveCount;
            // The square root of count / 1000 is clamped to [1, 5] and scaled by the quality; e.g.
            // 4000 particles give 2, under 1000 give 1, and 25000 or more give 5.
            float multiplier = mParticleSimulator.SimulationQuality * Math.Min(5, Math.Max(1, (float)Math.Sqrt(pCount / 1000)));

            mParticleSimulator.Draw(600, multiplier);


            // An empty batch still sets the device's blend, depth and sampler states for the menu
            // drawn next.
            spriteBatch.Begin();
            spriteBatch.End();

            // Menu and help overlay are drawn after the particles so they appear on top.
            if (mMenu.Active)
            {
                mMenu.Draw();
            }
            if (mHelpActive)
            {
                mHelpButton.Draw(graphics.GraphicsDevice, mBasicEffect);
            }
        }


        /// <summary>
        /// Runs Game.Draw with an empty GameTime, reachable from other classes in the assembly.
        /// </summary>
        internal void BaseDraw()
        {
            base.Draw(new GameTime());
        }
    }
}
