using System;
using Microsoft.Xna.Framework;
using Haiku.Engine;
using PelreZo.Gameplay;

namespace PelreZo
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        /// <summary>
        /// Created once and reused for every restart, so each use must go through PrepareToShow
        /// before being added again.
        /// </summary>
        private ResetScreen resetScreen;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen()
            : base("Paused")
        {        
            // As a popup, the gameplay screen beneath stays drawn and is darkened by Draw rather
            // than replaced.
            IsPopup = true;
            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry restartGameMenuEntry = new MenuEntry("Restart Challenge");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            restartGameMenuEntry.Selected += RestartGameMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            // Restart is only offered in single player; in multiplayer the menu holds just Resume
            // and Quit.
            if (GamerManager.Instance.SinglePlayer)
                MenuEntries.Add(restartGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

            // Set defaults
            this.drawButtonPrompt = false;
            this.droppedEntries = 0;
            // Selection starts on the first entry that can be selected, not necessarily index
            // zero.
            this.FindFirstAvailableEntry();
            this.menuVerticalOffset = 55;
            this.titleVerticalOffset = 260;

            this.resetScreen = new ResetScreen();
        }

        /// <summary>
        /// Call this each time the pause menu is shown again: it resets the selection and pauses
        /// every sound cue, which OnCancel later resumes.
        /// </summary>
        public void PrepareToShow()
        {
            FindFirstAvailableEntry();
            SoundManager.Instance.PauseAllCues();
        }

        public void DoResetScreen(PlayerIndex? controllingPlayer)
        {
            // Closing the pause menu first also resumes sound cues before the reset screen takes
            // over. A null player falls back to PlayerIndex.One.
            this.OnCancel(controllingPlayer.GetValueOrDefault());
            this.resetScreen.PrepareToShow();
            this.ScreenManager.AddScreen(resetScreen, controllingPlayer);
        }

        #region Handle Input

        void RestartGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmRestartMessageBox = new MessageBoxScreen("Are you sure you want to restart?");
            confirmRestartMessageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(ConfirmRestartMessageBoxAccepted);
            ScreenManager.AddScreen(confirmRestartMessageBox, this.ControllingPlayer);
        }

        void ConfirmRestartMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Uses the player who confirmed, which may differ from the pause menu's controlling
            // player when that is null.
            DoResetScreen(e.PlayerIndex);
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox, this.ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Null asks for hints that are not tied to a specific challenge.
            String[] hintsAndTips = ChallengeManager.Instance.GetHintsAndTips(null);

            // Returning to the main menu loads a random background world and weather behind it.
            LoadingScreen.Load(this.ScreenManager, true, hintsAndTips, null,
                new BackgroundScreen(
                    WorldManager.Instance.BackgroundWorldList[PseudoRandom.Next(WorldManager.Instance.BackgroundWorldList.Length)],
                    WorldManager.Instance.WeatherList[PseudoRandom.Next(WorldManager.Instance.WeatherList.Length)],
                    "Music_Menu1"),
                new MainMenuScreen());
        }

        /// <summary>
        /// Override of OnCancel to resume the game sounds as well
        /// </summary>
        /// <param name="playerIndex"></param>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Cues must resume before the base cancel exits the screen, so resuming the game never
            // leaves sound paused.
            SoundManager.Instance.ResumeAllCues();
            base.OnCancel(playerIndex);
        }

        #endregion

        #region Draw


        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the pause menu.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }


        #endregion
    }
}
