/*
 * Drives the menu screens through TestGame's taps, drags and key presses and checks what each
 * control leaves behind: the simulator's spawn colour, lifetime and blend state, the particle and
 * stroke counts, the screen stack, the message box, and the store links that show up in
 * game.Output. Each test runs its body inside TestGame.Play and reaches private buttons by field
 * name through TestGame.Field, so renaming one of those fields in the menus breaks these tests
 * rather than the build. Store links are matched on the text that Activity.StartActivity prints
 * for a view intent, its action followed by its URI.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ParticleSystem;
using Xunit;

namespace Aurora.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The prefix of the line Activity.StartActivity prints for an Intent with ActionView and a
        /// store URI; the app id follows it, so tests either append an expected id or capture it
        /// with a regex.
        /// </summary>
        const string StoreLink = "StartActivity android.intent.action.VIEW market://details?id=";

        /// <summary>
        /// Reads a private button field of a menu screen; the string must match the field name
        /// exactly or the lookup fails.
        /// </summary>
        static MenuButton2D Button(object screen, string name)
        {
            return TestGame.Field<MenuButton2D>(screen, name);
        }

        [Fact]
        public void ColourButtonsSetTheSpawnColourAndLengthButtonsTheLifetime()
        {
            TestGame.Play(game =>
            {
                ParticleSimulator simulator = AuroraApp.DefaultParticleSimulator;
                // Each colour button, once tapped, must leave its own Color as the simulator's
                // spawn colour, which AddPosDirParticle then gives every new particle.
                foreach (string name in new string[] { "mMenuButtonGreen", "mMenuButtonBlue", "mMenuButtonRed" })
                {
                    ColorButton2D button = TestGame.Field<ColorButton2D>(game.Menu, name);
                    game.Tap(button);
                    Assert.Equal(button.Color, simulator.mSpawnColor);
                }

                // The three length buttons set the lifetime in seconds that AddPosDirParticle
                // copies into each new particle: small 1, medium 3, large 8.
                game.Tap(Button(game.Menu, "mMenuButtonSmall"));
                Assert.Equal(1.0f, simulator.mParticleLifeTime);
                game.Tap(Button(game.Menu, "mMenuButtonMedium"));
                Assert.Equal(3.0f, simulator.mParticleLifeTime);
                game.Tap(Button(game.Menu, "mMenuButtonLarge"));
                Assert.Equal(8.0f, simulator.mParticleLifeTime);
            });
        }

        [Fact]
        public void TheGlowButtonTogglesAdditiveDrawing()
        {
            TestGame.Play(game =>
            {
                ParticleSimulator simulator = AuroraApp.DefaultParticleSimulator;
                GraphicsDevice device = game.App.GraphicsDevice;
                // One active particle is needed: DrawParticles returns before it touches the blend
                // state when no particle is active, so without it the device's BlendState would
                // not follow GlowState.
                simulator.AddPosDirParticle(new Vector3(0.5f, 0.5f, 0), Vector3.Zero);

                // The glow button toggles GlowState between 1 and 0; Draw then picks Additive when
                // it is above 0 and NonPremultiplied otherwise.
                game.Tap(Button(game.Menu, "mMenuButtonGlow"));
                Assert.Equal(1, simulator.GlowState);
                simulator.Draw(600, 1);
                Assert.Same(BlendState.Additive, device.BlendState);

                game.Tap(Button(game.Menu, "mMenuButtonGlow"));
                Assert.Equal(0, simulator.GlowState);
                simulator.Draw(600, 1);
                Assert.Same(BlendState.NonPremultiplied, device.BlendState);
            });
        }

        [Fact]
        public void ResetClearsTheParticlesAndTheRecordedStrokes()
        {
            TestGame.Play(game =>
            {
                // The first tap is spent on the help overlay, so only the drag that follows paints
                // particles and records strokes.
                game.Tap(400, 240);
                game.Drag(200, 240, 600, 240);
                Assert.NotEqual(0, AuroraApp.DefaultParticleSimulator.ParticleManager.ActiveCount);
                Assert.NotEqual(0, AuroraApp.InputTracker.InputManager.ActiveCount);

                // Both the particle cache and the recorded input events must be empty right after
                // the reset tap.
                game.Tap(Button(game.Menu, "mMenuButtonReset"));
                Assert.Equal(0, AuroraApp.DefaultParticleSimulator.ParticleManager.ActiveCount);
                Assert.Equal(0, AuroraApp.InputTracker.InputManager.ActiveCount);
            });
        }

        [Fact]
        public void TheTopLeftButtonHidesTheMenuAndBackShowsIt()
        {
            TestGame.Play(game =>
            {
                // Hiding the menu leaves no screen on the input stack; Back must bring the menu
                // back without also opening the exit prompt that Back raises on a visible menu.
                game.Tap(Button(game.Menu, "mMenuButtonFullScreen"));
                Assert.False(game.Menu.Active);
                Assert.Null(InputSimplifier.ActiveScreen);

                game.Key(Keys.Back);
                Assert.True(game.Menu.Active);
                Assert.False(game.Menu.MessageBox.Active);
            });
        }

        [Fact]
        public void HoldingAColourButtonOffersTheShopInTheLiteVersion()
        {
            TestGame.Play(game =>
            {
                MessageBox2D box = game.Menu.MessageBox;
                ColorButton2D green = TestGame.Field<ColorButton2D>(game.Menu, "mMenuButtonGreen");

                // over a second at 30 frames a second
                game.Tap(green, 40);
                // In the lite version a long hold on a colour button opens the message box instead
                // of the colour picker, and OK sends the player to the store page.
                Assert.True(box.Active);
                Assert.Equal("More Colors...", box.Text);
                game.Tap(box.OK);
                Assert.False(box.Active);
                Assert.Contains(StoreLink + "com.example.lightpainter", game.Output);

                // A second hold, dismissed with Cancel, must add no further StartActivity line, so
                // the output holds exactly one over both holds, and the picker must stay closed.
                game.Tap(green, 40);
                Assert.True(box.Active);
                game.Tap(box.Cancel);
                Assert.False(box.Active);
                Assert.Single(Regex.Matches(game.Output, "StartActivity"));
                Assert.False(game.Menu.ColorSelectScreen.Active);
            });
        }

        [Fact]
        public void TheColourPickerSetsTheHeldButtonsColourAndTheSpawnColour()
        {
            TestGame.Play(game =>
            {
                // green, while red is the selected colour
                ColorButton2D green = TestGame.Field<ColorButton2D>(game.Menu, "mMenuButtonGreen");
                ColorSelectScreen picker = game.Menu.ColorSelectScreen;
                // what holding a colour button does past the lite check
                picker.Active = true;
                picker.NewColor = green.Color;
                picker.RequestButton = green;
                // Runs one frame with the picker set up as a hold would leave it, before any tap
                // reaches it.
                game.Frames(1);

                // Index 10 of the picker's private button list must be a colour swatch, or the
                // cast throws.
                ColorButton2D swatch = (ColorButton2D)TestGame.Field<List<MenuButton2D>>(picker, "mButtons")[10];
                game.Tap(swatch);
                game.Tap(picker.OK);

                Assert.False(picker.Active);
                // PackedValue keeps alpha in its top byte, so masking with 0xFFFFFF compares only
                // red, green and blue: the held button must take the swatch's colour whatever the
                // alpha.
                Assert.Equal(swatch.Color.PackedValue & 0xFFFFFF, green.Color.PackedValue & 0xFFFFFF);
                Assert.Equal(green.Color, AuroraApp.DefaultParticleSimulator.mSpawnColor);

                // the saved settings select the edited button again
                MemoryStream stream = new MemoryStream();
                game.Menu.SaveMenuToStream(stream);
                // Rewinding to position 0 is needed before loading, since the write leaves the
                // stream at its end.
                stream.Position = 0;
                game.Menu.LoadMenuFromStream(stream);
                Assert.Equal(green.Color, AuroraApp.DefaultParticleSimulator.mSpawnColor);
            });
        }

        [Fact]
        public void TheAdvancedMenuOpensItsBuyButtonOpensTheStoreAndOkOrBackCloseIt()
        {
            TestGame.Play(game =>
            {
                AdvancedMenu advanced = game.Menu.AdvancedMenu;
                MenuButton2D open = Button(game.Menu, "mMenuButtonAdvancedMenu");
                // Opening the advanced menu must push it onto the input stack as the active
                // screen.
                game.Tap(open);
                Assert.True(advanced.Active);
                Assert.Same(advanced, InputSimplifier.ActiveScreen);

                // Only the prefix of the buy button's store line is checked; which app id follows
                // is not asserted here.
                game.Tap(Button(advanced, "mMenuButtonBuy"));
                Assert.Contains(StoreLink, game.Output);

                game.Tap(advanced.OK);
                Assert.False(advanced.Active);

                // Reopened, the advanced menu must close on Back too, and that Back must go no
                // further: the main menu stays active with its exit prompt closed.
                game.Tap(open);
                Assert.True(advanced.Active);
                game.Key(Keys.Back);
                Assert.False(advanced.Active);
                Assert.True(game.Menu.Active);
                Assert.False(game.Menu.MessageBox.Active);
            });
        }

        [Fact]
        public void InfoShowsTheVersionAndItsStoreButtonsOpenTheirLinks()
        {
            TestGame.Play(game =>
            {
                AdvancedMenu advanced = game.Menu.AdvancedMenu;
                game.Tap(Button(game.Menu, "mMenuButtonAdvancedMenu"));
                game.Tap(Button(advanced, "mMenuButtonCredits"));
                InfoScreen info = TestGame.Field<InfoScreen>(advanced, "mInfo");
                Assert.True(info.Active);
                // AssemblyInfo must carry the assembly's version in the form "Aurora ( version )".
                Assert.Equal("Aurora ( " + typeof(AuroraApp).Assembly.GetName().Version + " )", AppLicense.AssemblyInfo);

                // the two store buttons are drawn where they take presses, and not between them
                GraphicsDevice device = game.App.GraphicsDevice;
                // The info screen is drawn alone into an 800 by 480 target so its pixels can be
                // read back and compared.
                RenderTarget2D target = new RenderTarget2D(device, 800, 480);
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                info.Draw(device, new BasicEffect(device));
                device.SetRenderTarget(null);
                Color[] pixels = new Color[800 * 480];
                target.GetData(pixels);
                // Button positions run -1..1 with y up, so the pixel row is (1 - Y) * 240 and the
                // column (X + 1) * 400; a button at Y 0 lands on row 240, one at X 0.5 on column
                // 600, and multiplying the row by 800 gives where that row starts. Column 400, the
                // middle, lies between the buttons, so its pixel must differ from each button's.
                int row = (int)((1 - info.DiscoveryAd.Position.Y) * 240) * 800;
                Assert.NotEqual(pixels[row + 400], pixels[row + (int)((info.DiscoveryAd.Position.X + 1) * 400)]);
                Assert.NotEqual(pixels[row + 400], pixels[row + (int)((info.MadPixAd.Position.X + 1) * 400)]);

                game.Tap(info.DiscoveryAd);
                game.Tap(info.MadPixAd);
                // Each tapped button prints its own store line; the capture group takes the app id
                // after the prefix, and the two ids must differ.
                MatchCollection links = Regex.Matches(game.Output, Regex.Escape(StoreLink) + @"(\S+)");
                Assert.Equal(2, links.Count);
                Assert.NotEqual(links[0].Groups[1].Value, links[1].Groups[1].Value);

                // OK on the info screen returns to the advanced menu, which must still be active
                // beneath it.
                game.Tap(info.OK);
                Assert.False(info.Active);
                Assert.True(advanced.Active);
            });
        }

        [Fact]
        public void BackOnTheMenuAsksToExitOkExitsAndCancelStays()
        {
            TestGame.Play(game =>
            {
                MessageBox2D box = game.Menu.MessageBox;
                // Back on the main menu opens the exit prompt, its question split over two text
                // lines.
                game.Key(Keys.Back);
                Assert.True(box.Active);
                Assert.Equal("Do You Want", box.Text);
                Assert.Equal("To Exit?", box.Text2);

                game.Tap(box.Cancel);
                Assert.False(box.Active);
                // Cancel must leave RequestExit false; only OK on a second prompt sets it.
                Assert.False(game.Menu.RequestExit);

                game.Key(Keys.Back);
                game.Tap(box.OK);
                Assert.True(game.Menu.RequestExit);
            });
        }

        [Fact]
        public void GamepadASpawnsATestLineAcrossTheScreen()
        {
            TestGame.Play(game =>
            {
                // GPButtonClicked is a private static field holding the gamepad click handler;
                // invoking it directly with Buttons.A plays a pad press without a pad attached.
                var clicked = (System.EventHandler<GPClickEventArgs>)typeof(InputSimplifier).GetField("GPButtonClicked",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                clicked(null, new GPClickEventArgs(Buttons.A));

                List<Particle> line = AuroraApp.DefaultParticleSimulator.ParticleManager.ActiveList;
                // The A button lays 1600 particles along one horizontal row, running from just
                // above x 0 up to x 1.
                Assert.Equal(1600, line.Count);
                Assert.All(line, p => Assert.Equal(line[0].mPosition.Y, p.mPosition.Y));
                Assert.Contains(line, p => p.mPosition.X == 1);
                Assert.Contains(line, p => p.mPosition.X < 0.001f);
            });
        }
    }
}
