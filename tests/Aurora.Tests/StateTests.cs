/*
 * Checks how the app saves and restores its state by driving a real game through taps, focus loss
 * and fresh starts, then reading the files and streams it writes. The picture test taps through
 * the menus to save a frame as PNG, finds the new file by its write time, and checks its size and
 * pixels. The state test writes the resume file by dropping focus, reads it back, then starts new
 * games to see both a good resume and a damaged one. Menu and stroke settings are saved into one
 * stream and loaded back in the same order. The start-up report is caught by pointing the default
 * web proxy at a local socket.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ParticleSystem;
using Xunit;

namespace Aurora.Tests
{
    public class StateTests
    {
        [Fact]
        public void SaveImageInNormalQualityWritesAScreenSizedPng()
        {
            TestGame.Play(game =>
            {
                AdvancedMenu advanced = game.Menu.AdvancedMenu;
                // Tap maps the button's position in the range -1 to 1, with Y pointing up, to
                // pixels, so a button at 0,0 on an 800 by 480 viewport is pressed at 400,240.
                game.Tap(TestGame.Field<MenuButton2D>(game.Menu, "mMenuButtonAdvancedMenu"));
                game.Tap(TestGame.Field<MenuButton2D>(advanced, "mMenuButtonSavePicture"));
                SaveScreen save = TestGame.Field<SaveScreen>(advanced, "mSave");
                Assert.True(save.Active);

                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures,
                    Environment.SpecialFolderOption.DoNotVerify), "Saved Images");
                // The one-second margin lets a write time slightly before this clock read still
                // count as new.
                DateTime before = DateTime.Now.AddSeconds(-1);
                AuroraApp.DefaultParticleSimulator.AddPosDirParticle(new Vector3(0.5f, 0.5f, 0), new Vector3(0.3f, 0, 0));
                game.Tap(TestGame.Field<MenuButton2D>(save, "mMenuButtonMediumQuality"));
                Assert.Equal("Image Saved To", save.MessageBox.Text);
                Assert.Equal("Gallery/Saved Images", save.MessageBox.Text2);

                // Single fails if no new PNG was written, or if more than one was.
                string png = Directory.GetFiles(folder, "*.png").Single(f => File.GetLastWriteTime(f) >= before);
                Texture2D picture = Texture2D.FromFile(game.App.GraphicsDevice, png);
                // The file is deleted before the size checks, so a failed check does not leave it
                // in the gallery folder.
                File.Delete(png);
                Assert.Equal(800, picture.Width);
                Assert.Equal(480, picture.Height);
                Color[] pixels = new Color[800 * 480];
                picture.GetData(pixels);
                Assert.All(pixels, pixel => Assert.Equal(255, pixel.A));
                Assert.Contains(pixels, pixel => pixel.R > 0);

                game.Tap(save.MessageBox.OK);
                Assert.False(save.MessageBox.Active);
                game.Tap(save.OK);
                Assert.False(save.Active);
            });
        }

        [Fact]
        public void LosingFocusWritesTheStateFileThatTheNextStartReads()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain();
            TestGame.Play(game =>
            {
                AuroraApp.DefaultParticleSimulator.AddPosDirParticle(new Vector3(0.5f, 0.5f, 0), Vector3.Zero);
                object platform = TestGame.Field<object>(game.App, "Platform");
                // Setting the platform's IsActive to false through reflection stands in for losing
                // focus, and the state file is read right after.
                platform.GetType().GetProperty("IsActive").SetValue(platform, false);

                using (Stream state = store.OpenFile("aurora_state", FileMode.Open))
                {
                    // The reads follow the file's layout: a string comes first, then an Int32.
                    Assert.NotEmpty(AuroraApp.ReadString(state));
                    Assert.Equal(1, AuroraApp.ReadInt32(state));
                }
            });

            // A fresh game reads the file just written, and no message box means it resumed
            // without error.
            TestGame.Play(game =>
            {
                Assert.False(game.Menu.MessageBox.Active);
            });

            // a negative string length
            using (Stream state = store.OpenFile("aurora_state", FileMode.Create))
            {
                state.Write(new byte[] { 255, 255, 255, 255 }, 0, 4);
            }
            TestGame.Play(game =>
            {
                Assert.True(game.Menu.MessageBox.Active);
                Assert.Equal("Couldn't Resume", game.Menu.MessageBox.Text);
            });
            // Removing the file lets later starts begin without saved state.
            store.DeleteFile("aurora_state");
        }

        [Fact]
        public void MenuSettingsAndRecordedStrokesSurviveSaveAndLoad()
        {
            TestGame.Play(game =>
            {
                Menu menu = game.Menu;
                ParticleSimulator simulator = AuroraApp.DefaultParticleSimulator;
                InputTracker tracker = AuroraApp.InputTracker;
                menu.SetColor(2);
                menu.SetLength(2);
                Color blue = simulator.mSpawnColor;
                tracker.InputManager.Get().Init(new Vector3(0.1f, 0.2f, 0), new Vector3(0.3f, 0.4f, 0), 0, 8, blue);

                MemoryStream stream = new MemoryStream();
                menu.SaveMenuToStream(stream);
                // Both writers share one stream with nothing marking where each part ends, so the
                // loads below must run in this same order.
                tracker.SaveToStream(stream);

                // The settings are changed and the strokes freed first, so the checks can pass
                // only if loading restores them.
                menu.SetColor(0);
                menu.SetLength(0);
                tracker.InputManager.FreeAll();
                stream.Position = 0;
                menu.LoadMenuFromStream(stream);
                tracker.LoadFromStream(stream);

                Assert.Equal(blue, simulator.mSpawnColor);
                Assert.Equal(8.0f, simulator.mParticleLifeTime);
                InputEvent stroke = Assert.Single(tracker.InputManager.ActiveList);
                Assert.Equal(new Vector3(0.3f, 0.4f, 0), stroke.mEnd);
                Assert.Equal(blue, stroke.mColor);
            });
        }

        [Fact]
        public void TheStartUpReportSendsTheHashedFingerprintAndTheVersionCode()
        {
            // Port 0 lets the system choose a free port, which is then read back for the proxy
            // address.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // Through a proxy, the request line holds the full URL, so the listener sees the whole
            // query string.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            try
            {
                AppLicense.DetermineAssemblyInfo();
                AppLicense.DetermineIsTrial();
                AppLicense.SendInfo();

                // Poll waits up to 10,000,000 microseconds, which is ten seconds, for the report's
                // connection.
                Assert.True(listener.Server.Poll(10000000, SelectMode.SelectRead));
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    // Only the request line is read, and no response is sent back.
                    string request = new StreamReader(client.GetStream()).ReadLine();
                    Assert.StartsWith("GET http://www.stats-host.example/appstats/devices_chk.php?di="
                        + AppLicense.CalculateMD5Hash(Build.Fingerprint) + "&dn=", request);
                    Assert.Contains("&extra1=2&", request);
                }
            }
            finally
            {
                // Restoring the proxy in finally keeps a failed check from redirecting later web
                // requests.
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
        }
    }
}
