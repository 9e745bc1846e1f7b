/*
 * Builds and runs a secondary menu screen: the constructor loads fonts, textures and a song, lays
 * out tiled billboard buttons around a background panel, and wires their click handlers. Each
 * frame, Update sends input to the first active sub-dialog (message box, then info screen, then
 * save screen); if none is open, it turns the app's pressed flag into single press and release
 * events for the buttons. Draw renders the background, buttons and shadowed captions, then any
 * active dialogs on top. Music goes through MediaPlayer, and one shared MessageBox2D shows both
 * confirmations and errors; its handlers are attached before it is shown and detached together in
 * DeregisterButtonHandler.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Aurora
{
    /// <summary>
    /// Advanced menu, appears as a second screen for saving images, playing music, buying and showing info. 
    /// </summary>
    public class AdvancedMenu
    { 
        ContentManager mContent;
    GraphicsDevice mGraphicsDevice;
    BasicEffect mBasicEffect;
    ParticleSystem.ParticleSimulator mSimulator;
    Menu mMenu;
    SpriteBatch mSpriteBatch;
        SpriteBatch mSpriteBatchShadow;
        SpriteFont mFont;
    SpriteFont mFontSmall;
    
    Object2D	mBackground;
    MenuButton2D   mOK;
    MenuButton2D mMenuButtonSavePicture;
    MenuButton2D mMenuButtonPlay;
    MenuButton2D mMenuButtonBuy;
    MenuButton2D mMenuButtonReviewApp;
    MenuButton2D mMenuButtonEmailFeedback;
    MenuButton2D mMenuButtonCredits;
    string mText;
    string mText2;
    bool	mActive;
    InfoScreen mInfo;
    SaveScreen mSave;
    /// <summary>
    /// True while the pointer is up; Update compares it with AuroraApp.Instance.Pressed so that
    /// OnMousePressed fires once per press and OnMouseReleased once per release, instead of on
    /// every frame the state is held.
    /// </summary>
    bool mLastReleased = true;
    float mRatio = 1.0f;
    float mButtonSize = 0.1f;
    
	MessageBox2D mMessageBox;
    /// <summary>
    /// Only buttons added here receive press and release events in OnMousePressed and
    /// OnMouseReleased and are drawn in the loop in Draw.
    /// </summary>
    System.Collections.Generic.List<MenuButton2D> mButtons;
    
    /// <summary>
    /// Set only after MediaPlayer.Play returns without throwing and cleared only after
    /// MediaPlayer.Stop succeeds, so it marks music started by this menu, as distinct from whatever
    /// MediaPlayer.State reports.
    /// </summary>
    bool mPlaying;
    Song mSong;
    
	public event EventHandler Closed;
	
    /// <summary>
    /// Gets the OK.
    /// </summary>
    public MenuButton2D OK
	{
		get { return mOK; }
	}
	
    /// <summary>
    /// Gets the main text.
    /// </summary>
    public string Text
	{
		get{return mText;}
		// Assigning Text empties Text2, so Text2 must be set after Text.
		set {mText = value; mText2 = "";}
    }
	
    /// <summary>
    /// Gets the second line of text.
    /// </summary>
    public string Text2
	{
		get{return mText2;}
		set {mText2 = value;}
    }
	
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Aurora.AdvancedMenu"/> is active.
    /// </summary>
    public bool Active
	{
		get{return mActive;}
		set {
			// Activation goes through InputSimplifier's screen stack, which the back handler
			// checks via ActiveScreen; assigning mActive directly, as the constructor does, leaves
			// the stack untouched.
			mActive = value;
			if( mActive )
				InputSimplifier.PushScreenStack(this);
			else
				InputSimplifier.PopScreenStack(this);
		}
    }
    /// <summary>
    /// Gets the message box.
    /// </summary>
    public MessageBox2D MessageBox
	{
		get{return mMessageBox;}
    }
    
    /// <summary>
    /// Gets a value indicating whether this <see cref="Aurora.AdvancedMenu"/> is playing.
    /// </summary>
    public bool Playing
    {
        get { return mPlaying; }
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="Aurora.AdvancedMenu"/> class.
    /// </summary>
    /// <param name="graphicsDevice">Graphics device.</param>
    /// <param name="con">Content Manager.</param>
    /// <param name="sim">The particle simulator.</param>
    /// <param name="menu">The general menu instance.</param>
    public AdvancedMenu(GraphicsDevice graphicsDevice,ContentManager con, ParticleSystem.ParticleSimulator sim, Menu menu)
    {
        mActive = false;
        mGraphicsDevice = graphicsDevice;
        mBasicEffect = new BasicEffect(graphicsDevice);
        mBasicEffect.VertexColorEnabled = true;
        
        mContent = con;
	mSimulator = sim;
        mMenu = menu;
        // Screen aspect ratio; buttons multiply their width by it to get their height. With an
        // identity projection both axes span -1..1, so on 800x480 the ratio is about 1.667, a
        // width of 0.1 covers 40 pixels and a height of 0.1667 also covers 40 pixels, giving a
        // square button.
        mRatio = (float)AuroraApp.Instance.Width / AuroraApp.Instance.Height;
        mText = "Menu";
	mText2 = "";
	mButtons = new System.Collections.Generic.List<MenuButton2D>();
		mSpriteBatch = new SpriteBatch(mGraphicsDevice); 
		mSpriteBatchShadow = new SpriteBatch(mGraphicsDevice); 
		mFont = mContent.Load<SpriteFont>("CourierNew");
		mFontSmall = mContent.Load<SpriteFont>("CourierNewSmall");
		
	Texture2D mainTex = mContent.Load<Texture2D>("menu");
	Texture2D playerTex = mContent.Load<Texture2D>("player");
	Texture2D gfxTex = mContent.Load<Texture2D>("additional_gfx");
	
        // Shifts every button row up by one button size.
        float offsetY = mButtonSize;   
        
    	// Object2D treats width and height as half-extents, so the panel spans -0.9..0.9 by
    	// -0.8..0.8 around the origin and shows tile row 0 of a one-by-two sheet.
    	mBackground = new Object2D(0.9f,0.8f,0.0f,gfxTex);
	mBackground.TilesX = 1;
	mBackground.TilesY = 2;
	mBackground.ActiveTileX = 0;
	mBackground.ActiveTileY = 0;
	mBackground.Alpha = 1.0f;
	mBackground.InitBillBoard();
	mBackground.Position = new Vector3 (0.0f,0.0f,0.0f);
   	mOK = new MenuButton2D(menu.ButtonSize,menu.ButtonSize,0.0f,mainTex);
	mOK.TilesX = 4;
	mOK.TilesY = 4;
	mOK.ActiveTileX = 1;
	mOK.ActiveTileY = 3;
	mOK.Alpha = 1.0f;
        // Height is a plain field, and the tile setters above already built the vertices from the
        // old height, so InitBillBoard must run after this line to update the quad and the
        // bounding box.
        mOK.Height = mOK.Width * mRatio;
	mOK.InitBillBoard();
	// With half-extents w and h, centring at (-1+w, -1+h) puts the button's lower-left corner
	// exactly on the screen's lower-left corner.
	mOK.Position = new Vector3 (-1+mOK.Width,-1+mOK.Height,0.0f);
      	mButtons.Add(mOK);
        
      	mMenuButtonSavePicture = new MenuButton2D(mButtonSize,mButtonSize,0.0f,mainTex);
	mMenuButtonSavePicture.TilesX = 4;
	mMenuButtonSavePicture.TilesY = 4;
	mMenuButtonSavePicture.ActiveTileX = 3;
	mMenuButtonSavePicture.ActiveTileY = 2;
	mMenuButtonSavePicture.Alpha = 1.0f;
        mMenuButtonSavePicture.Height = mMenuButtonSavePicture.Width * mRatio;
	mMenuButtonSavePicture.InitBillBoard();
	// Left-column buttons sit at X = 0 - 0.9*0.75 = -0.675 and right-column buttons at +0.675;
	// rows sit at Y = 0.1 + 0.2 = 0.3, 0.1 - 0.2 = -0.1 and 0.1 - 0.6 = -0.5.
	mMenuButtonSavePicture.Position = new Vector3 (mBackground.Position.X-mBackground.Width*0.75f,offsetY+mBackground.Position.Y+mButtonSize*2,0.0f);
	mMenuButtonSavePicture.Clicked += mMenuButtonSavePicture_Clicked;
        mButtons.Add(mMenuButtonSavePicture);
        
	mMenuButtonPlay = new MenuButton2D(mButtonSize,mButtonSize,0.0f,playerTex);
	mMenuButtonPlay.TilesX = 4;
	mMenuButtonPlay.TilesY = 4;
        mMenuButtonPlay.ActiveTileX = 0;
        mMenuButtonPlay.ActiveTileY = 0;
	mMenuButtonPlay.Alpha = 1.0f;
        mMenuButtonPlay.Height = mMenuButtonPlay.Width * mRatio;
	mMenuButtonPlay.InitBillBoard();
	mMenuButtonPlay.Position = new Vector3 (mBackground.Position.X-mBackground.Width*0.75f,offsetY+mBackground.Position.Y-mButtonSize*2,0.0f);
	mMenuButtonPlay.Clicked += mMenuButtonPlay_Clicked;
	
	mMenuButtonEmailFeedback = new MenuButton2D(mButtonSize,mButtonSize,0.0f,mainTex);
	mMenuButtonEmailFeedback.TilesX = 4;
	mMenuButtonEmailFeedback.TilesY = 4;
	mMenuButtonEmailFeedback.ActiveTileX = 0;
	mMenuButtonEmailFeedback.ActiveTileY = 1;
	mMenuButtonEmailFeedback.Alpha = 1.0f;
        mMenuButtonEmailFeedback.Height = mMenuButtonEmailFeedback.Width * mRatio;
	mMenuButtonEmailFeedback.InitBillBoard();
	mMenuButtonEmailFeedback.Position = new Vector3 (mBackground.Position.X-mBackground.Width*0.75f,offsetY+mBackground.Position.Y-mButtonSize*6,0.0f);
	mMenuButtonEmailFeedback.Clicked += mMenuButtonEmailFeedback_Clicked;
	
	mMenuButtonBuy = new MenuButton2D(mButtonSize,mButtonSize,0.0f,mainTex);
	mMenuButtonBuy.TilesX = 4;
	mMenuButtonBuy.TilesY = 4;
	mMenuButtonBuy.ActiveTileX = 2;
	mMenuButtonBuy.ActiveTileY = 3;
	mMenuButtonBuy.Alpha = 1.0f;
        mMenuButtonBuy.Height = mMenuButtonBuy.Width * mRatio;
	mMenuButtonBuy.InitBillBoard();
	mMenuButtonBuy.Position = new Vector3 (mBackground.Position.X+mBackground.Width*0.75f,offsetY+mBackground.Position.Y+mButtonSize*2,0.0f);
	mMenuButtonBuy.Clicked += mMenuButtonBuy_Clicked;
	mButtons.Add(mMenuButtonBuy);
        
	mMenuButtonCredits = new MenuButton2D(mButtonSize,mButtonSize,0.0f,mainTex);
	mMenuButtonCredits.TilesX = 4;
	mMenuButtonCredits.TilesY = 4;
	mMenuButtonCredits.ActiveTileX = 3;
	mMenuButtonCredits.ActiveTileY = 1;
	mMenuButtonCredits.Alpha = 1.0f;
        mMenuButtonCredits.Height = mMenuButtonCredits.Width * mRatio;
	mMenuButtonCredits.InitBillBoard();
	mMenuButtonCredits.Position = new Vector3 (mBackground.Position.X+mBackground.Width*0.75f,offsetY+mBackground.Position.Y-mButtonSize*2,0.0f);
	mMenuButtonCredits.Clicked += mMenuButtonCredits_Clicked;
	mButtons.Add(mMenuButtonCredits);
        
	mMenuButtonReviewApp = new MenuButton2D(mButtonSize,mButtonSize,0.0f,mainTex);
	mMenuButtonReviewApp.TilesX = 4;
	mMenuButtonReviewApp.TilesY = 4;
	mMenuButtonReviewApp.ActiveTileX = 3;
	mMenuButtonReviewApp.ActiveTileY = 3;
	mMenuButtonReviewApp.Alpha = 1.0f;
        mMenuButtonReviewApp.Height = mMenuButtonReviewApp.Width * mRatio;
	mMenuButtonReviewApp.InitBillBoard();
        mMenuButtonReviewApp.Position = new Vector3(mBackground.Position.X + mBackground.Width * 0.75f, offsetY + mBackground.Position.Y - mButtonSize * 6, 0.0f);
	mMenuButtonReviewApp.Clicked += mMenuButtonReviewApp_Clicked;

        //Message box init
        SpriteFont messageFont = mContent.Load<SpriteFont>("CourierNew");
    	// One message box serves every confirmation and error; its placeholder text is overwritten
    	// before each time it is shown.
    	mMessageBox = new MessageBox2D(mGraphicsDevice,mainTex,gfxTex,messageFont);
    	mMessageBox.Text = "Teststring";
		// Closing the box by its own means also runs DeregisterButtonHandler, so no OK or Cancel
		// subscription outlives one showing.
		mMessageBox.Closed += CloseMessageBox;
        //Info screen init
        SpriteFont infoFont = mContent.Load<SpriteFont>("CourierNewSmall");
    	mInfo = new InfoScreen(mGraphicsDevice,mContent,mainTex,gfxTex,infoFont);
		mInfo.Closed += mInfo_Closed;
		//Save screen init
    	mSave = new SaveScreen(mGraphicsDevice,mainTex,gfxTex,messageFont);
		mSave.Closed += mSave_Closed;
		
    	mSong = mContent.Load<Song>("atmo");
		
		InputSimplifier.BackClicked += InputSimplifier_BackClicked;
	
	}

    void InputSimplifier_BackClicked(object sender, EventArgs e)
	{
		// Closed is raised only when this menu is active, is InputSimplifier's current screen, and
		// LastPopped is null; this handler does not clear Active itself.
		if(mActive && InputSimplifier.LastPopped == null
			&& InputSimplifier.ActiveScreen == this )
		{
			RaiseClosed(null);
		}
	}
	
    //Info button click handler.	
    void mMenuButtonCredits_Clicked(object sender, EventArgs e)
	{
    	mInfo.Active = true;
    	// Subscribed on each opening and removed again in OK_Clicked, so repeated openings keep a
    	// single subscription.
    	mInfo.OK.Clicked += OK_Clicked;
	}
	
    //Info ok handler.
    void OK_Clicked(object sender, EventArgs e)
	{
    	// Unsubscribes before hiding, so the next opening does not add a second handler.
    	mInfo.OK.Clicked -= OK_Clicked;
    	mInfo.Active = false;
   	}
    
    //Buy clicked, forwards to Googles android marketplace.
    void mMenuButtonBuy_Clicked(object sender, EventArgs e)
    {
        AuroraApp.OpenWebBrowser("market://details?id=com.rentaza.aurora");
        
    }
    
    //Review clicked, sends review intent.
    void mMenuButtonReviewApp_Clicked(object sender, EventArgs e)
    {
        AppLicense.OpenMarketplaceReview();   
    }
    
    //Email clicked, sends a feedback email.
    void mMenuButtonEmailFeedback_Clicked(object sender, EventArgs e)
    {
        AppLicense.SendEmail();
    }
    
    //Play clicked, toggles the music.
    void mMenuButtonPlay_Clicked(object sender, EventArgs e)
	{  
    	// Toggles on mPlaying rather than MediaPlayer.State, so music from elsewhere counts as not
    	// playing and goes through the confirmation in PlaySongCheck.
    	if (mPlaying)
        	StopSong();
    	else
			PlaySongCheck(0.75f);
	}
	
	void mInfo_Closed(object sender, EventArgs e)
	{
    	mInfo.Active = false;
	}
    
	void mSave_Closed(object sender, EventArgs e)
	{
    	mSave.Active = false;
	}
	
		//Image save clicked, show dialog.
    void mMenuButtonSavePicture_Clicked(object sender, EventArgs e)
	{   
    	mSave.Active = true;
    	// Same attach-on-open, detach-on-OK pattern as the info screen.
    	mSave.OK.Clicked += OK_SaveClicked;
	}
	
	void OK_SaveClicked(object sender,EventArgs e)
	{
    	mSave.OK.Clicked -= OK_SaveClicked;
    	mSave.Active = false;
	}
    
    void Cancel_Clicked(object sender, EventArgs e)
	{
    	DeregisterButtonHandler();
	}
	
	void CloseMessageBox(object sender, EventArgs e)
	{
    	DeregisterButtonHandler();
	}
    
    /// <summary>
    /// Removing a delegate that was never added has no effect in C#, so this can detach the
    /// handlers of every path, confirmation or error, no matter which one showed the box, before
    /// hiding it.
    /// </summary>
    void DeregisterButtonHandler()
    {
    	mMessageBox.OK.Clicked -= PlayMusicForced;
    	mMessageBox.OK.Clicked -= CloseMessageBox;
    	mMessageBox.Cancel.Clicked -= Cancel_Clicked;
    	mMessageBox.Active = false;
    }
    
    /// <summary>
    /// Stops the song.
    /// </summary>
    public void StopSong()
    {
        // Returns early unless this menu started playback, so other media is never stopped from
        // here.
        if (!mPlaying)
            return;
        // MediaPlayer calls can throw; the error then appears in the shared box with only an OK
        // button, which closes it through CloseMessageBox.
        try
        {
            MediaPlayer.Stop();
            mPlaying = false;
        }
        catch (Exception e)
        {
                mMessageBox.Text = "Couldn't Stop Music!";
                mMessageBox.Text2 = "Are You Syncing Phone?";
                mMessageBox.ShowCancel = false;
			mMessageBox.OK.Clicked += CloseMessageBox;
                mMessageBox.Active = true;
        }
    }
    
    /// <summary>
    /// Plays the song if no other song is playing. If a song is playing, displays message box.
    /// </summary>
    /// \param volume Volume of song.
    public void PlaySongCheck(float volume)
    {
    
        // Asks first only when MediaPlayer is playing something this menu did not start. OK leads
        // to PlayMusicForced, which always uses volume 0.75 rather than the given volume; Cancel
        // only closes the box.
        if (MediaPlayer.State == MediaState.Playing && !mPlaying)
        {
            mMessageBox.Text = "Stop Current Music And";
            mMessageBox.Text2 = "Play Aurora Music Instead?";
            mMessageBox.ShowCancel = true;
            mMessageBox.OK.Clicked += PlayMusicForced;
            mMessageBox.Cancel.Clicked += Cancel_Clicked;
            mMessageBox.Active = true;
        }
        else
        {
            PlaySongDirect(volume);
        }
        
    }
    
    //Plays song. Overrides other media.
    void PlaySongDirect(float volume)
    {
        try
        {
            // IsRepeating makes the song loop. mPlaying is set after Play, so a throwing call
            // leaves it false.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = volume;
            MediaPlayer.Play(mSong);
            mPlaying = true;


        }
        catch (Exception e)
        {

                mMessageBox.Text = "Couldn't Play Music!";
                mMessageBox.Text2 = "Are You Syncing Phone?";
                mMessageBox.ShowCancel = false;
			mMessageBox.OK.Clicked += CloseMessageBox;

                mMessageBox.Active = true;
        }
        
    }
    
    void PlayMusicForced(object sender, EventArgs e)
    {
        // Detaching and hiding must come before PlaySongDirect; otherwise, if playback fails and
        // reopens the box with a new CloseMessageBox handler, that handler would be removed and
        // the error box hidden at once.
        DeregisterButtonHandler();
	PlaySongDirect(0.75f);
    }
    
    /// <summary>
    /// Raises the mouse pressed event.
    /// </summary>
    public void OnMousePressed(Vector3 mousepos)
    {
        
        // Each listed button gets the same position, and any hit testing happens inside
        // MenuButton2D.
        foreach (MenuButton2D but in mButtons)
        {
            but.OnMousePressed(mousepos);
        }
    }
    
    /// <summary>
    /// Raises the mouse released event.
    /// </summary>
    public void OnMouseReleased(Vector3 mousepos)
    {

        foreach (MenuButton2D but in mButtons)
        {
            but.OnMouseReleased(mousepos);
        }

    }
    
    /// <summary>
    /// Update the specified msec.
    /// </summary>
    /// <param name='msec'>
    /// Time since last call.
    /// </param>
    public void Update(float msec)
    {
	// Only one dialog is updated per frame, in the order message box, info, save, and the menu's
	// own buttons get no input while any dialog is active.
	if(mMessageBox.Active)
	{
    	mMessageBox.Update(msec);
    	return;
	}
	
    if(mInfo.Active)
	{
    	mInfo.Update(msec);
    	return;
	}
	
	if(mSave.Active)
	{
    	mSave.Update(msec);
    	return;
	}

        // Edge detection: a press is reported only on the frame Pressed turns true, and the
        // release below only on the frame it turns false.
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
    
    /// <summary>
    /// Convert position from billboarding space to string drawing space.
    /// </summary>
    /// <returns>
    /// The to string position.
    /// </returns>
    /// <param name='pos'>
    /// Converting position.
    /// </param>
    Vector2 ConvertToStringPos(Vector3 pos)
    {
        // Maps -1..1 to pixels and flips Y because screen rows grow downward; on an 800x480
        // viewport, (0.5, 0.5) becomes (600, 120).
        return new Vector2((pos.X + 1) * mGraphicsDevice.Viewport.Width / 2,
            (1.0f - pos.Y) * mGraphicsDevice.Viewport.Height / 2);
        
    }

	//Draw string.
    void DrawStringInternal(string text, Vector2 fontPos, int align, float scale, SpriteFont font)
	{
		
        // Each string gets its own Begin/End batch, so calls need no outer batch.
        mSpriteBatch.Begin();
        Vector2 offsetvec;
        Vector2 stringsize = font.MeasureString(text);
        
	// align 1 centres the text, 2 right-aligns it, and anything else left-aligns it; vertical
	// centring applies in every case. The origin is in unscaled string units, so these offsets
	// stay correct at any scale.
	switch(align)
	{
		case(1):
		{
	    	offsetvec = new Vector2(stringsize.X / 2, stringsize.Y / 2);
			break;	
		}
		case(2):
		{
	    	offsetvec = new Vector2(stringsize.X, stringsize.Y / 2);
			break;	
		}
		default:
		{
	    	offsetvec = new Vector2(0, stringsize.Y / 2);
			break;	
		}
	}



        // The shadow is drawn first, 2 pixels right and down, so the white text drawn next in the
        // same deferred batch covers it.
        mSpriteBatch.DrawString(font, text, fontPos + new Vector2(2.0f, 2.0f), Color.DarkSlateGray, 0, offsetvec, scale, SpriteEffects.None, 0.5f);
        mSpriteBatch.DrawString(font, text, fontPos, Color.White, 0, offsetvec, scale, SpriteEffects.None, 0.5f);
        
        mSpriteBatch.End();
	
	}
	
	
    /// <summary>
    /// Draw this instance.
    /// </summary>
    public void Draw()
    {
        
        // Tile column 0 is shown while this menu's music plays and column 1 otherwise; the
        // ActiveTileX setter rebuilds the texture coordinates.
        if (mPlaying)
            mMenuButtonPlay.ActiveTileX = 0;
        else
            mMenuButtonPlay.ActiveTileX = 1;
        mMenuButtonPlay.InitBillBoard();
	
	// With a full licence the buy button is drawn at half alpha.
	if (!AppLicense.IsTrial && !AppLicense.IsLite)
        mMenuButtonBuy.Alpha = 0.5f;
        mBackground.Draw(mGraphicsDevice,mBasicEffect);
        foreach (MenuButton2D but in mButtons)
        	{
            	but.Draw(mGraphicsDevice,mBasicEffect);
	}
	float fontSize = 1.2f;
	
	// The title is centred horizontally, one fifth of the way down the viewport.
	Vector2 pos = new Vector2(mGraphicsDevice.Viewport.Width / 2, mGraphicsDevice.Viewport.Height / 5);
	
	DrawStringInternal(mText, pos, 1, fontSize, mFont);
	// Captions sit 1.5 button widths beside their button: left-column captions go to the right and
	// are left-aligned, right-column captions go to the left and are right-aligned. For example,
	// Save Image starts at -0.675 + 0.15 = -0.525.
	DrawStringInternal("Save Image", ConvertToStringPos(new Vector3(mMenuButtonSavePicture.Position.X + mMenuButtonSavePicture.Width*1.5f, mMenuButtonSavePicture.Position.Y, 0)), 0, fontSize, mFontSmall);
    if (AppLicense.IsTrial || AppLicense.IsLite)
        DrawStringInternal("Buy Full Version", ConvertToStringPos(new Vector3(mMenuButtonBuy.Position.X - mMenuButtonBuy.Width * 1.5f, mMenuButtonBuy.Position.Y, 0)), 2, fontSize, mFontSmall);
    else
        DrawStringInternal("THX!", ConvertToStringPos(new Vector3(mMenuButtonBuy.Position.X - mMenuButtonBuy.Width * 1.5f, mMenuButtonBuy.Position.Y, 0)), 2, fontSize, mFontSmall);
	DrawStringInternal("Info", ConvertToStringPos(new Vector3(mMenuButtonCredits.Position.X - mMenuButtonCredits.Width * 1.5f, mMenuButtonCredits.Position.Y, 0)), 2, fontSize, mFontSmall);
	
	// Dialogs are drawn last so that they overlay the menu.
	if (mMessageBox.Active)
		mMessageBox.Draw(mGraphicsDevice,mBasicEffect);
	if (mInfo.Active)
		mInfo.Draw(mGraphicsDevice,mBasicEffect);
	if (mSave.Active)
		mSave.Draw(mGraphicsDevice,mBasicEffect);
    }
    
    /// <summary>
    /// Raises the closed event.
    /// </summary>
    /// \param e Event arguments
    protected virtual void RaiseClosed(EventArgs e)
    {
        // The null check skips raising the event when no handler is attached; subscribers receive
        // null as the event arguments.
        if (Closed != null)
            Closed(this, e);
    }
}
}
