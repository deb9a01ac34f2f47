/*
 * Sets up a local multiplayer game in two steps on one menu. First the player count is chosen from
 * 2 to 4 with left and right, and selecting it calls PlayersSelected, which swaps the menu entry
 * and starts the GamerManager setup. Then Update takes one A or Enter press per player slot,
 * checking the pressing controller's sign-in and storage device, and passes each assignment to
 * GamerManager. When every slot is filled it adds EventSelectMenuScreen and exits. Draw shows one
 * silhouette per player, with the slot now being assigned highlighted.
 */
#region Using Statements

using System;

using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion // Using Statements

namespace PelreZo
{
    class MultiplayerMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Shared by every instance; loaded by LoadStaticContent and needed by Draw.
        /// </summary>
        static Texture2D playerSilhouette;
        static Texture2D playerSilhouetteSelected;
        static bool staticContentDisposed = false;

        MenuEntry numberOfPlayersMenuEntry;

        MenuEntry pressAOnSelectedController;

        /// <summary>
        /// Count shown while choosing, kept between 2 and 4.
        /// </summary>
        int selectedPlayerCount = 2;

        /// <summary>
        /// Stays 0 until a count is chosen, which is how Update and Draw tell the two steps apart.
        /// </summary>
        int numberOfPlayers;
        /// <summary>
        /// Index of the next player slot to assign; reaching numberOfPlayers ends the screen.
        /// </summary>
        int numberOfPlayersChosenController;

        /// <summary>
        /// Indexed by the slot number to build the prompt text.
        /// </summary>
        static readonly string[] playerNames =
        {
            "One",
            "Two",
            "Three",
            "Four"
        };
		/// <summary>
		/// Per controller, whether the sign-in guide has already been opened, so it opens at most
		/// once per controller.
		/// </summary>
		bool[] shownSignIn = new bool[4];
        /// <summary>
        /// Per controller, the slot that first claimed it while signed in, or -1.
        /// </summary>
        int[] primaryPlayerOnController = new int[4];

        #endregion // Fields

        #region Initialization

        public MultiplayerMenuScreen()
            : base("Player Setup")
        {
            menuEntrySpacing = 76;

            droppedEntries = 0;
            canNavigate = false;

            // Left and right change the count, and selecting it moves to controller assignment.
            numberOfPlayersMenuEntry = new MenuEntry("Number of Players", true, true, true);
            numberOfPlayersMenuEntry.Selected += OnNumberOfPlayersSelected;
            numberOfPlayersMenuEntry.ChangeLeft += OnNumberOfPlayersPrevious;
            numberOfPlayersMenuEntry.ChangeRight += OnNumberOfPlayersNext;
            MenuEntries.Add(numberOfPlayersMenuEntry);

            numberOfPlayers = 0;
            numberOfPlayersChosenController = 0;

            // Added to the menu only once a count is chosen; its text follows the slot being
            // assigned.
            pressAOnSelectedController = new MenuEntry("Player One", true, true, false);

            FindFirstAvailableEntry();
        }

        public static void LoadStaticContent(ContentManager content)
        {
            playerSilhouette = content.Load<Texture2D>(@"Textures/FrontEnd/PlayerSilhouette");
            playerSilhouetteSelected = content.Load<Texture2D>(@"Textures/FrontEnd/PlayerSilhouetteSelected");
            staticContentDisposed = false;
        }

        public static void UnloadStaticContent()
        {
            playerSilhouette.Dispose();
            playerSilhouetteSelected.Dispose();
            playerSilhouette = null;
            playerSilhouetteSelected = null;
            staticContentDisposed = true;
        }

        #endregion // Initialization

        #region Handle Input

        /// <summary>
        /// Clamps at 2, so pressing left at 2 changes nothing.
        /// </summary>
        void OnNumberOfPlayersPrevious(object sender, PlayerIndexEventArgs e)
        {
            selectedPlayerCount--;
            if (selectedPlayerCount < 2)
                selectedPlayerCount = 2;
        }

        /// <summary>
        /// Clamps at 4, the number of controllers tracked.
        /// </summary>
        void OnNumberOfPlayersNext(object sender, PlayerIndexEventArgs e)
        {
            selectedPlayerCount++;
            if (selectedPlayerCount > 4)
                selectedPlayerCount = 4;
        }

        void OnNumberOfPlayersSelected(object sender, PlayerIndexEventArgs e)
        {
            PlayersSelected(selectedPlayerCount);
        }

        /// <summary>
        /// Starts controller assignment for count players and clears per-controller state left from
        /// any earlier setup.
        /// </summary>
        public void PlayersSelected(int count)
        {
            numberOfPlayers = count;
            numberOfPlayersChosenController = 0;

            MenuEntries.Remove(numberOfPlayersMenuEntry);
            MenuEntries.Add(pressAOnSelectedController);

            droppedEntries = 0;
            canNavigate = false;
            FindFirstAvailableEntry();

            // Falls back to PlayerIndex.One when the screen has no controlling player.
            GamerManager.Instance.InitialiseMultiPlayer(ControllingPlayer.GetValueOrDefault(PlayerIndex.One), numberOfPlayers);

			for (int i = 0; i < 4; ++i)
			{
				shownSignIn[i] = false;
				primaryPlayerOnController[i] = -1;
			}
        }
		

        #endregion // Handle Input

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            //We need to check here to make sure we do not call engine code after we are dead

            if ((numberOfPlayers > 0) && !IsExiting)
            {
                // Checked before input, so the screen change happens on the Update after the last
                // slot is filled; the IsExiting test stops it being added twice while this screen
                // transitions off.
                if (numberOfPlayersChosenController == numberOfPlayers)
                {
                    ScreenManager.AddScreen(new EventSelectMenuScreen(), ControllingPlayer);

                    ExitScreen();
                    base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                    return;
                }

                // The index is below numberOfPlayers here, so it is always within the four names.
                pressAOnSelectedController.Text = String.Format("Player {0}", playerNames[numberOfPlayersChosenController]);

                PlayerIndex player = PlayerIndex.One;
                // Any controller or keyboard may answer; the index that pressed comes back through
                // player.
                if (InputManager.Instance.IsNewButtonPress(Buttons.A, null, out player) ||
                    InputManager.Instance.IsNewKeyPress(Keys.A, null, out player) ||
                    InputManager.Instance.IsNewKeyPress(Keys.Enter, null, out player))
                {
                    bool signedIn = false;
                    bool signedLive = false;
                    SignedInGamer gamer = null;

                    // Looks for a gamer signed in on the controller that pressed.
                    for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
                    {
                        gamer = SignedInGamer.SignedInGamers[i];
                        if (gamer.PlayerIndex == player)
                        {
                            // With no storage device and no earlier refusal, the press only opens
                            // the device prompt and the slot is not assigned; a later press checks
                            // again.
                            if (!StorageManager.Instance.HasValidPlayerStorageDevice(player) && !StorageManager.Instance.PlayerDeviceRejected(player))
                            {
                                StorageManager.Instance.PromptForPlayerDevice(player);
                                return;
                            }
                            else
                            {
                                signedIn = true;
                                signedLive = gamer.IsSignedInToLive;
                            }
                            break;
                        }
                    }

                    // A controller with no gamer gets the sign-in guide once, and that press
                    // assigns nothing.
                    if (!signedIn && !shownSignIn[(int)player])
                    {
						try
						{
							// Marked before the call, so if the guide throws, the next press from
							// this controller goes on as unsigned.
							shownSignIn[(int)player] = true;
							Guide.ShowSignIn(4, false);
						}
						catch (Exception)
						{
						}
                        return;
                    }
					else
					{
						// The guide was already shown, so the controller takes the slot without
						// sign-in.
						if (!signedIn)
						{
							signedLive = false;
						}
						else if (primaryPlayerOnController[(int)player] != -1)
						{
							// The controller's signed-in gamer already holds a slot, so this slot
							// uses it as not signed in.
							signedLive = false;
							signedIn = false;
						}
						else
						{
                            // First slot for this signed-in controller; later slots on it fall
                            // into the branch above.
                            signedIn = true;
                            primaryPlayerOnController[(int)player] = numberOfPlayersChosenController;
						}
					}

                    // Each slot gets its controller and sign-in state in order; a controller can
                    // serve more than one slot.
                    GamerManager.Instance.SetMultiPlayerControl(numberOfPlayersChosenController, player, signedIn, signedLive);

                    SoundManager.Instance.PlayCue("MenuSelect");
                    // Moves the highlight and prompt to the next slot.
                    numberOfPlayersChosenController++;
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (staticContentDisposed)
                return;

            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Count step: one plain silhouette per chosen player.
            if (numberOfPlayers == 0)
            {
                spriteBatch.Begin();

                // Centres the row: with 3 players and a 100-pixel silhouette the first centre sits
                // 100 pixels left of middle, and each next one is 100 further right, since the
                // origin is half the width.
                Vector2 silhouettePosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 +
                                                         menuHorizontalOffset - (selectedPlayerCount - 1) * (playerSilhouette.Width / 2), 
                                                         titleVerticalOffset + 
                                                         menuVerticalOffset + 30);

                for (int i = 0; i < selectedPlayerCount; i++)
                {
                    spriteBatch.Draw(playerSilhouette, silhouettePosition, null,
                                    new Color(Color.White,
                                              TransitionAlpha), 0,
                                    new Vector2(playerSilhouette.Width / 2, 0), 1, 0, 0);

                    silhouettePosition.X += playerSilhouette.Width;
                }

                spriteBatch.End();

                return;
            }
            else if (numberOfPlayersChosenController < numberOfPlayers)
            {
                SpriteFont font = ScreenManager.BodySmallFont;
                Color color = new Color(Color.WhiteSmoke, TransitionAlpha);

                spriteBatch.Begin();

                // Same centred row as the count step, highlighting the slot now being assigned.
                Vector2 origin = new Vector2(playerSilhouette.Width / 2, 0);
                Vector2 silhouettePosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 +
                                                         menuHorizontalOffset - (numberOfPlayers - 1) * (playerSilhouette.Width / 2), 
                                                         titleVerticalOffset + 
                                                         menuVerticalOffset + 30);
                for (int i = 0; i < numberOfPlayers; i++)
                {
                    if (i == numberOfPlayersChosenController)
                    {
                        spriteBatch.Draw(playerSilhouetteSelected, silhouettePosition, null,
                                        new Color(Color.White,
                                                  TransitionAlpha), 0,
                                        origin, 1, 0, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(playerSilhouette, silhouettePosition, null,
                                        new Color(Color.White,
                                                  TransitionAlpha), 0,
                                        origin, 1, 0, 0);
                    }

                    silhouettePosition.X += playerSilhouette.Width;
                }

                // Prompt centred under the row, 40 pixels below the silhouettes.
                silhouettePosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 +
                                                 menuHorizontalOffset, 
                                                 titleVerticalOffset + 
                                                 menuVerticalOffset + 70 + playerSilhouette.Height);
                origin = font.MeasureString("Press A to assign Controller") / 2;

                spriteBatch.DrawString(font, "Press A to assign Controller", silhouettePosition, color,
                    0,
                    origin,
                    1, 0, 0);

                spriteBatch.End();
            }
        }

        #endregion // Update and Draw
    }
}
