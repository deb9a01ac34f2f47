/*
 * Builds the Free Flight setup menu, where the player steps left and right through world, weather,
 * glider and music choices and then starts a flight. Each choice is an index into its list. Every
 * arrow handler changes one index and then calls SetMenuEntryText, which rebuilds all four labels
 * from the current indices. World and weather wrap around at either end, while glider and music
 * stop at the first and last item. OnStart turns the four indices into a GameplayScreen and hands
 * it to LoadingScreen.Load.
 */
using System;
using Microsoft.Xna.Framework;
using Haiku.Engine;
using PelreZo.Gameplay;

namespace PelreZo
{
    /// <summary>
    /// The Free Flight menu toggles map choice.
    /// </summary>
    class FreeFlightMenuScreen : MenuScreen
    {
        #region Fields

        MenuEntry worldMenuEntry;
        MenuEntry weatherMenuEntry;
        MenuEntry gliderMenuEntry;
        MenuEntry musicMenuEntry;
        
        /// <summary>
        /// Indices into the four lists below; each starts at the first item and is kept within its
        /// list's bounds by the handlers.
        /// </summary>
        int selectedWorld       = 0;
        int selectedWeather     = 0;
        int selectedGlider      = 0;
        int selectedMusic       = 0;

        /// <summary>
        /// Field initializers run before the base constructor, so these are read from WorldManager
        /// when the screen is created; SetMenuEntryText reads index 0 of every list, so each list
        /// needs at least one entry.
        /// </summary>
        string[] worldList = WorldManager.Instance.WorldList;
        string[] weatherList = WorldManager.Instance.WeatherList;
        string[] gliderList = { "GliderStandard", "Jet", "EasyRider" };
        string[] musicList = { "Music_Gameplay1" };
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public FreeFlightMenuScreen()
            : base("Free Flight")
        {
            this.droppedEntries = 1;

            // Create our menu entries.
            worldMenuEntry = new MenuEntry(string.Empty, true, false, true);
            weatherMenuEntry = new MenuEntry(string.Empty, true, false, true);
            gliderMenuEntry = new MenuEntry(string.Empty, true, false, true);
            musicMenuEntry = new MenuEntry(string.Empty, true, false, true);
            MenuEntry startMenuEntry = new MenuEntry("Start");

            // Must come after the four entries above are created, since it sets their Text; this
            // gives each its starting label.
            SetMenuEntryText();

            // Hook up menu event handlers.
            worldMenuEntry.ChangeLeft += WorldMenuEntryPrevious;
            worldMenuEntry.ChangeRight += WorldMenuEntryNext;
            weatherMenuEntry.ChangeLeft += WeatherMenuEntryPrevious;
            weatherMenuEntry.ChangeRight += WeatherMenuEntryNext;
            gliderMenuEntry.ChangeLeft += GliderMenuEntryPrevious;
            gliderMenuEntry.ChangeRight += GliderMenuEntryNext;
            musicMenuEntry.ChangeLeft += MusicMenuEntryPrevious;
            musicMenuEntry.ChangeRight += MusicMenuEntryNext;
            startMenuEntry.Selected += OnStart;
            
            // Add entries to the menu.
            MenuEntries.Add(worldMenuEntry);
            MenuEntries.Add(weatherMenuEntry);
            MenuEntries.Add(gliderMenuEntry);
            MenuEntries.Add(musicMenuEntry);
            MenuEntries.Add(startMenuEntry);
            this.FindFirstAvailableEntry();
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Writes all four labels at once from the current indices, e.g. selectedGlider 1 gives
        /// "Glider:  Jet".
        /// </summary>
        void SetMenuEntryText()
        {
            worldMenuEntry.Text = "World:  " + worldList[selectedWorld];
            weatherMenuEntry.Text = "Weather:  " + weatherList[selectedWeather];
            gliderMenuEntry.Text = "Glider:  " + gliderList[selectedGlider];
            musicMenuEntry.Text = "Music:  " + musicList[selectedMusic];
        }

        //World menu entry event handlers
        void WorldMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            selectedWorld--;

            // Wraps past the start: with three worlds, stepping left from index 0 gives -1, which
            // becomes 2.
            if (selectedWorld < 0)
            {
                selectedWorld = worldList.Length - 1;
            }

            SetMenuEntryText();
        }

        void WorldMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedWorld++;
            
            // Wraps past the end: with three worlds, stepping right from index 2 gives 3, which is
            // above 2 and becomes 0.
            if (selectedWorld > worldList.Length - 1)
            {
                selectedWorld = 0;
            }

            SetMenuEntryText();
        }

        //Weather menu entry event handlers
        void WeatherMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            selectedWeather--;

            if (selectedWeather < 0)
            {
                selectedWeather = weatherList.Length - 1;
            }

            SetMenuEntryText();
        }

        void WeatherMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedWeather++;

            if (selectedWeather > weatherList.Length - 1)
            {
                selectedWeather = 0;
            }

            SetMenuEntryText();
        }

        //Glider menu entry event handlers
        void GliderMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            // Unlike world and weather, the glider choice clamps instead of wrapping: at index 0
            // stepping left does nothing.
            if (selectedGlider > 0)
             {
                 selectedGlider--;
             }
            SetMenuEntryText();
        }

        void GliderMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
                       
             // At the last glider (index 2 of three), stepping right leaves the index at 2.
             if (selectedGlider < gliderList.Length - 1)
             {
                 selectedGlider++;
             }
            SetMenuEntryText();
        }

        //Music menu entry event handlers
        void MusicMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            // With one music track in the list, both music handlers leave the index at 0 and only
            // refresh the label.
            if (selectedMusic > 0)
            {
                selectedMusic--;
            }
            SetMenuEntryText();
        }

        void MusicMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            if (selectedMusic < musicList.Length - 1)
            {
                selectedMusic++;
            }
            SetMenuEntryText();
        }

        void OnStart(object sender, PlayerIndexEventArgs e)
        {
            GamerManager.Instance.CurrentPlayer = 0;

            // World, weather and music are passed by name, but the glider is passed as its index
            // into gliderList.
            GameplayScreen gameplayScreen = new GameplayScreen(worldList[selectedWorld],
                weatherList[selectedWeather], "Free Flight", selectedGlider, musicList[selectedMusic]);

            String[] hintsAndTips = ChallengeManager.Instance.GetHintsAndTips("Free Flight");
            // Hands the "Free Flight" hints, the index of the player who pressed Start and the new
            // gameplay screen to the loading screen.
            LoadingScreen.Load(this.ScreenManager, true, hintsAndTips, e.PlayerIndex, gameplayScreen);

        }

        #endregion

    }
}
