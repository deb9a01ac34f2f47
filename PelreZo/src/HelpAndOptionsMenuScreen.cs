using Microsoft.Xna.Framework;

using Haiku.Engine;

namespace PelreZo
{
    /// <summary>
    /// The Help & Options Sub Menu screen.
    /// </summary>
    internal class HelpAndOptionsMenuScreen : MenuScreen
    {
        public HelpAndOptionsMenuScreen()
            : base("Help & Options")
        {
            // Starts the dropped-entry count at zero, so none of the four entries below begin
            // dropped.
            droppedEntries = 0;

            MenuEntry howToPlayMenuEntry = new MenuEntry("How To Play", true, true, false);
            MenuEntry controlsHelpMenuEntry = new MenuEntry("Controls", true, true, false);
            MenuEntry optionsMenuEntry = new MenuEntry("Options", true, true, false);
            MenuEntry creditsMenuEntry = new MenuEntry("Credits", true, true, false);

            howToPlayMenuEntry.Selected += HowToPlayMenuEntrySelected;
            controlsHelpMenuEntry.Selected += ControlsHelpMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;

            MenuEntries.Add(howToPlayMenuEntry);
            MenuEntries.Add(controlsHelpMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);

            // Runs only after all four entries are added, because it has to see the full list to
            // place the initial selection.
            FindFirstAvailableEntry();
        }

        /// <summary>
        /// Event handler for when the How To Play menu entry is selected.
        /// </summary>
        void HowToPlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Pushes the screen for the player who made the selection, so input on the new screen
            // comes from that same controller.
            ScreenManager.AddScreen(new HowToPlayMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Controls Help menu entry is selected.
        /// </summary>
        void ControlsHelpMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControlsScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen(), e.PlayerIndex);
        }

    }
}
