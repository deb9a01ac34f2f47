using System.Collections.Generic;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// Launch, the title and the main menu, driven as a player would.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void StartLeadsFromTheTitleToTheMainMenuWithTheTrialsEntriesLocked()
        {
            using (GameDriver driver = new GameDriver())
            {
                MainMenuScreen menu = driver.ToMainMenu();

                List<MenuEntry> entries = GameDriver.Entries(menu);
                Assert.Equal(new string[] { "Challenges", "Free Flight", "Multiplayer", "Scoreboards", "Help & Options", "Unlock Full Version", "Exit Game" },
                    entries.ConvertAll(delegate(MenuEntry e) { return e.Text; }).ToArray());
                Assert.Equal(new bool[] { true, false, false, false, true, true, true },
                    entries.ConvertAll(delegate(MenuEntry e) { return e.IsAvailable; }).ToArray());
            }
        }
    }
}
