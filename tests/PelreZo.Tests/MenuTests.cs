/*
 * Drives the game through GameDriver as a player would, pressing pad buttons and choosing menu
 * entries by their text. It then asserts on the entries' texts or on SpriteBatch.FrameText, the
 * text drawn in the latest frame. Texts reads a screen's entries through GameDriver.Entries. Each
 * fact builds its own driver, except that the options fact opens a second driver on the first
 * one's StorageFolder, so saved settings carry over between them. These facts leave
 * Guide.SimulateTrialMode alone, and they expect the trial: locked entries on the main menu and an
 * upsell on exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Haiku.Engine;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// Launch, the title, the main menu and the Help & Options screens, driven as a player would.
    /// </summary>
    public class MenuTests
    {
        static string[] Texts(GameScreen menu)
        {
            return GameDriver.Entries(menu).ConvertAll(delegate(MenuEntry e) { return e.Text; }).ToArray();
        }

        [Fact]
        public void StartLeadsFromTheTitleToTheMainMenuWithTheTrialsEntriesLocked()
        {
            using (GameDriver driver = new GameDriver())
            {
                MainMenuScreen menu = driver.ToMainMenu();

                List<MenuEntry> entries = GameDriver.Entries(menu);
                Assert.Equal(new string[] { "Challenges", "Free Flight", "Multiplayer", "Scoreboards", "Help & Options", "Unlock Full Version", "Exit Game" },
                    Texts(menu));
                // In the trial, Free Flight, Multiplayer and Scoreboards are shown but
                // unavailable; Challenges, Help & Options, Unlock Full Version and Exit Game are
                // available.
                Assert.Equal(new bool[] { true, false, false, false, true, true, true },
                    entries.ConvertAll(delegate(MenuEntry e) { return e.IsAvailable; }).ToArray());
            }
        }

        [Fact]
        public void OptionsSavedAreLoadedBackInANewGame()
        {
            string storage;
            using (GameDriver driver = new GameDriver())
            {
                storage = driver.StorageFolder;
                driver.ToMainMenu();
                driver.Choose("Help & Options");
                driver.WaitFor<HelpAndOptionsMenuScreen>();
                driver.Choose("Options");
                OptionsMenuScreen options = driver.WaitFor<OptionsMenuScreen>();
                // Right raises Stick Sensitivity to High. Down and Right turn Invert Y on. Two
                // Downs skip Auto-Center, and Right raises Music Volume to High; Auto-Center On
                // and Sound FX Normal are left as they were.
                driver.Press(Buttons.DPadRight);
                driver.Press(Buttons.DPadDown);
                driver.Press(Buttons.DPadRight);
                driver.Press(Buttons.DPadDown);
                driver.Press(Buttons.DPadDown);
                driver.Press(Buttons.DPadRight);
                Assert.Equal(new string[] { "Stick Sensitivity: High", "Invert Y Axis: On", "Auto-Center: On", "Music Volume: High", "Sound FX Volume: Normal", "Save Changes" }, Texts(options));
                driver.Choose("Save Changes");
                driver.WaitFor<HelpAndOptionsMenuScreen>();
            }

            // The second game uses the first one's storage folder, so only the saved options can
            // make the values below differ from the defaults.
            using (GameDriver driver = new GameDriver(storage))
            {
                driver.ToMainMenu();
                driver.Choose("Help & Options");
                driver.WaitFor<HelpAndOptionsMenuScreen>();
                driver.Choose("Options");
                OptionsMenuScreen options = driver.WaitFor<OptionsMenuScreen>();
                Assert.Equal("Stick Sensitivity: High", Texts(options)[0]);
                Assert.Equal("Invert Y Axis: On", Texts(options)[1]);
                Assert.Equal("Music Volume: High", Texts(options)[3]);

                // Cancel restores what was stored, whatever was changed meanwhile.
                driver.Press(Buttons.DPadRight);
                // B cancels the change made just above.
                driver.Press(Buttons.B);
                driver.WaitFor<HelpAndOptionsMenuScreen>();
                driver.Choose("Options");
                Assert.Equal("Stick Sensitivity: High", Texts(driver.WaitFor<OptionsMenuScreen>())[0]);
            }
        }

        [Fact]
        public void HowToPlayPagesStopAtTheFirstAndLastPage()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.Choose("Help & Options");
                driver.WaitFor<HelpAndOptionsMenuScreen>();
                driver.Choose("How To Play");
                HowToPlayMenuScreen howToPlay = driver.WaitFor<HowToPlayMenuScreen>();
                // Help starts on page 1 of 4, and Left there stays on page 1.
                Assert.EndsWith("(1/4)", Texts(howToPlay)[0]);

                driver.Press(Buttons.DPadLeft);
                Assert.EndsWith("(1/4)", Texts(howToPlay)[0]);
                // Five presses are one more than the three needed, to show that the last page
                // holds.
                for (int i = 0; i < 5; i++)
                {
                    driver.Press(Buttons.DPadRight);
                }
                Assert.EndsWith("(4/4)", Texts(howToPlay)[0]);
                driver.Press(Buttons.DPadLeft);
                Assert.EndsWith("(3/4)", Texts(howToPlay)[0]);
            }
        }

        [Fact]
        public void CreditsScrollThroughTheSectionsOfTheDataFile()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.Choose("Help & Options");
                driver.WaitFor<HelpAndOptionsMenuScreen>();
                driver.Choose("Credits");
                driver.WaitFor<CreditsScreen>();

                XmlDocument credits = new XmlDocument();
                // The expected titles come from the Credits.xml copied beside the test binaries,
                // so the test follows the data file.
                credits.Load(Path.Combine(AppContext.BaseDirectory, "Content", "Text", "Credits.xml"));
                List<string> unseen = new List<string>();
                foreach (XmlNode title in credits.SelectNodes("//SectionTitle"))
                {
                    unseen.Add(title.InnerText);
                }
                Assert.NotEmpty(unseen);
                // Every SectionTitle must appear in some drawn frame within 3000 ticks. Each tick,
                // RemoveAll drops the titles found in that frame's text.
                driver.TickUntil(delegate() { unseen.RemoveAll(SpriteBatch.FrameText.Contains); return unseen.Count == 0; }, 3000, "every section");
            }
        }

        [Fact]
        public void ExitingTheTrialOffersTheUpsellWhoseCancelExits()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.Choose("Exit Game");
                driver.WaitFor<MessageBoxScreen>();
                Assert.Contains("Are you sure you want to exit?", SpriteBatch.FrameText);
                // A confirms the exit, but the trial shows the upsell instead of exiting; B on the
                // upsell then exits.
                driver.Press(Buttons.A);
                driver.WaitFor<UpsellScreen>();
                Assert.False(driver.Exited);

                driver.Press(Buttons.B);
                Assert.True(driver.Exited);
            }
        }

        [Fact]
        public void TheUpsellAppearsByItselfAfterItsTime()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                Assert.Null(driver.Find<UpsellScreen>());
                // Counting the frames already spent reaching the menu, this brings the total to
                // TIME_TO_SHOW times 30 minus 30 frames. That is 30 frames short of TIME_TO_SHOW
                // at 30 frames a second, and the 60 frames below pass it by 30.
                driver.Tick((int)(UpsellScreen.TIME_TO_SHOW * 30) - 30 - driver.Frames);
                Assert.Null(driver.Find<UpsellScreen>());

                driver.Tick(60);
                Assert.NotNull(driver.Find<UpsellScreen>());
            }
        }
    }
}
