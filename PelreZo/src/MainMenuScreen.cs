using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Haiku.Engine;

namespace PelreZo
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Non-null only while the trial-mode purchase entry is in the menu; Update uses that to
        /// detect an unlock.
        /// </summary>
        private MenuEntry purchaseMenuEntry;
        private MenuEntry freeFlightMenuEntry;
        private MenuEntry multiplayerMenuEntry;
        private MenuEntry scoreboardsMenuEntry;

        /// <summary>
        /// Small hack delay to ensure HighscoreComponent is enabled on time.
        /// Otherwise this needs to be ran on a loading thread which is overkill for now.
        /// </summary>
        private float enableHighscoresComponentTime;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("PelreZo")
        {
            // Create our menu entries.
            MenuEntry challengesMenuEntry = new MenuEntry("Challenges");
            this.freeFlightMenuEntry = new MenuEntry("Free Flight");
            this.multiplayerMenuEntry = new MenuEntry("Multiplayer");
            this.scoreboardsMenuEntry = new MenuEntry("Scoreboards");
            MenuEntry helpAndOptionsMenuEntry = new MenuEntry("Help & Options");
            MenuEntry exitMenuEntry = new MenuEntry("Exit Game");

            // Hook up menu event handlers.
            challengesMenuEntry.Selected += ChallengesMenuEntrySelected;
            this.freeFlightMenuEntry.Selected += FreeFlightMenuEntrySelected;

            this.multiplayerMenuEntry.Selected += MultiplayerMenuEntrySelected;
            
            this.scoreboardsMenuEntry.Selected += ScoreboardsMenuEntrySelected;

            helpAndOptionsMenuEntry.Selected += HelpAndOptionsMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(challengesMenuEntry);
            MenuEntries.Add(this.freeFlightMenuEntry);
            MenuEntries.Add(this.multiplayerMenuEntry);
                // Scoreboards sit between Multiplayer and Help, so trial gating below affects the
                // middle three entries.
                MenuEntries.Add(this.scoreboardsMenuEntry);
            MenuEntries.Add(helpAndOptionsMenuEntry);
            // In trial mode, Free Flight, Multiplayer and Scoreboards stay listed but greyed out,
            // and the purchase entry goes just before Exit.
            if (Guide.IsTrialMode)
            {
                this.purchaseMenuEntry = new MenuEntry("Unlock Full Version");
                this.purchaseMenuEntry.Selected += PurchaseMenuEntrySelected;
                MenuEntries.Add(this.purchaseMenuEntry);
                this.freeFlightMenuEntry.CanSelect = false;
                this.freeFlightMenuEntry.IsAvailable = false;
                this.multiplayerMenuEntry.CanSelect = false;
                this.multiplayerMenuEntry.IsAvailable =  false;
                this.scoreboardsMenuEntry.CanSelect = false;
                this.scoreboardsMenuEntry.IsAvailable = false;
            }
            MenuEntries.Add(exitMenuEntry);

            // Set defaults
            this.canCancel = false;
            this.FindFirstAvailableEntry();

            // Small delay before the highscores component gets enabled, to make sure
            // it happens on the right thread. This keeps the main menu response fast.
            this.enableHighscoresComponentTime = 2.0f;
        }

        public override void LoadContent()
        {
            // Clearing the controlling player lets any pad drive the main menu, even after
            // returning from a game started by one player.
            this.ControllingPlayer = null;
            base.LoadContent();
        }


        #endregion

        /// <summary>
        /// Override the update method to get access to the enable HighscoreComponent
        /// hack.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Small hack to ensure the HighscoreComponent is enabled after a certain delay on the right thread.
            if (!HighscoreComponent.Instance.Enabled)
            {
                // Frame time is subtracted each update; the screen must keep updating for the
                // delay to elapse.
                this.enableHighscoresComponentTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (this.enableHighscoresComponentTime <= 0)
                {
                    HighscoreComponent.Instance.Enabled = true;
                }
            }

            // Update the profile button if not in a trial arccess
            if (!Guide.IsTrialMode && this.purchaseMenuEntry != null)
            {
                // The selection is recomputed before the purchase entry is removed.
                this.FindFirstAvailableEntry();
                this.MenuEntries.Remove(this.purchaseMenuEntry);
                this.purchaseMenuEntry = null;
                // Re-enabling the entries here mirrors exactly what the constructor disabled in
                // trial mode.
                this.freeFlightMenuEntry.CanSelect = true;
                this.freeFlightMenuEntry.IsAvailable = true;
                this.multiplayerMenuEntry.CanSelect = true;
                this.multiplayerMenuEntry.IsAvailable = true;
                this.scoreboardsMenuEntry.CanSelect = true;
                this.scoreboardsMenuEntry.IsAvailable = true;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #region Handle Input

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void ChallengesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The player who chose the entry becomes the single player, and the next screen is
            // tied to that pad.
            GamerManager.Instance.InitialiseSinglePlayer(e.PlayerIndex);
            this.ScreenManager.AddScreen(new EventSelectMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Free Flight menu entry is selected.
        /// </summary>
        void FreeFlightMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GamerManager.Instance.InitialiseSinglePlayer(e.PlayerIndex);
            this.ScreenManager.AddScreen(new LevelSelectMenuScreen("Free Flight"), e.PlayerIndex);
        }

        void MultiplayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.AddScreen(new MultiplayerMenuScreen(), e.PlayerIndex);
        }

        void HowToPlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.AddScreen(new HowToPlayMenuScreen(), e.PlayerIndex);
        }

        void ScoreboardsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.AddScreen(new ScoreboardsMenuScreen(), e.PlayerIndex);
        }
        void HelpAndOptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.AddScreen(new HelpAndOptionsMenuScreen(), e.PlayerIndex);
        }

        void PurchaseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            bool _bUserSignedInToLive = false;
            SignedInGamer _userGamer = null;            
            // Looks for a gamer signed in to LIVE on the pad that made the choice. If none is
            // found, _userGamer may still point at another gamer, which is why the flag and not
            // the reference decides below.
            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
            {
                _userGamer = SignedInGamer.SignedInGamers[i];
                if (_userGamer.IsSignedInToLive && _userGamer.PlayerIndex == e.PlayerIndex)
                {
                    _bUserSignedInToLive = true;
                    break;
                }
            }
            // Guide calls can throw when LIVE is unavailable or the Guide is already open, so
            // failures are swallowed and the menu stays up.
            try
            {
                if (!_bUserSignedInToLive)
                {
                    // Opens the sign-in Guide for one pane, online profiles only. The user must
                    // choose Unlock again after signing in.
                    Guide.ShowSignIn(4, true);
                    return;
                }
                else if (_bUserSignedInToLive == true && _userGamer != null && _userGamer.Privileges.AllowPurchaseContent)
                {
                    //purchase the full version.
                    Guide.ShowMarketplace(e.PlayerIndex);
                }
                else
                {
                    // User is signed in without the required privileges
                    MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(
                        "The profile you are signed in with cannot purchase LIVE content",false);
                    this.ScreenManager.AddScreen(confirmExitMessageBox, e.PlayerIndex);                    
                }
            }
            catch (System.Exception)
            {
                //User doesn't have access to live services.
            }            
        }

        /// <summary>
        /// Event handler for when the Exit menu entry is selected.
        /// </summary>
        void ExitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Save highscores immediately
            HighscoreComponent.Instance.SaveSoon();

            // Present the exit screen            
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit?");
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
            this.ScreenManager.AddScreen(confirmExitMessageBox, e.PlayerIndex);
        }

        /// <summary>
        /// Override OnCancel with an empty overload as this screen cannot cancel.
        /// </summary>
        /// <param name="playerIndex"></param>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            //If we are in trial mode, and not already upselling, ask if they want to play full game instead
            if (Guide.IsTrialMode && UpsellScreen.Instance == null)
            {
                //Create an upsell and ensure that we can't skip it
                UpsellScreen upsellScreen = new UpsellScreen();
                // With AllowContinue off, the trial player cannot go back to playing from the
                // upsell.
                upsellScreen.AllowContinue = false;
                ScreenManager.AddScreen(upsellScreen, null);
                return;
            }
            
            this.ScreenManager.Game.Exit();
        }
        #endregion
    }
}
