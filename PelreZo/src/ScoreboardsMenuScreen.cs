/*
 * Shows a paged highscore table for one event, world and filter, each chosen with left/right on
 * its own menu entry. Each change resets the page and calls UpdateScores, which fetches the list
 * from HighscoreComponent under a key built from the short challenge and world names, then
 * recomputes the page count. A page holds 10 rows, or 15 when the viewport is taller than 600
 * pixels. HandleInput, UpdateScores and Draw each repeat that rule, so they must change together.
 * LoadContent subscribes to highscore and sign-in events that UnloadContent removes, and the save
 * interval is 60 seconds from construction until unload sets it to 120.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Haiku.Engine;
using PelreZo.Gameplay;

namespace PelreZo
{

    /// <summary>
    /// The scoreboard screen.
    /// </summary>
    class ScoreboardsMenuScreen : MenuScreen
    {
        #region Fields

        // First time content load
        ContentManager content;


        #endregion

        #region Menu Entries and Pages

        // Selected menu entries
        private int selectedEvent = 0;
        /// <summary>
        /// selectedEvent indexes ChallengeManager.Instance.ChallengeList and selectedWorld indexes
        /// WorldManager.Instance.WorldList; both wrap in their left/right handlers.
        /// </summary>
        private int selectedWorld = 0;
        // Global, Local, Friends
        private int selectedFilter = 0;
        /// <summary>
        /// UpdateScores compares these exact strings to pick the fetch method, so renaming an item
        /// means changing both places.
        /// </summary>
        private string[] filterList = { "Global", "Local", "Friends" };


        // Controlling player name
        private string controllingPlayersName = null;


        // List of highscores
        List<Highscore> highScores = null;

        // Paging pages for highscores
        private int selectedPage = 1;
        /// <summary>
        /// Pages are 1-based. UpdateScores keeps selectedPage within 1..totalPages and never lets
        /// totalPages fall below 1, even with no scores.
        /// </summary>
        private int totalPages = 1;

        #endregion

        #region Background

        // Background texture
        Texture2D[] tableBackground;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScoreboardsMenuScreen() : base("Scoreboards")
        {
            // Set offset
            menuHorizontalOffset = -170;
            // The entry labels sit left of centre, and Draw writes each current value at the same
            // horizontal offset.
            menuEntrySpacing = 76;
            droppedEntries = 0;


            // Create our menu entries.
            MenuEntry eventMenuEntry = new MenuEntry("Event", true, true, true);
            MenuEntry worldMenuEntry = new MenuEntry("World", true, true, true);
            MenuEntry filterMenuEntry = new MenuEntry("Filter", true, true, true);
            MenuEntry pageMenuEntry = new MenuEntry("Page", true, true, true);

            // Hook up menu event handlers.
            eventMenuEntry.ChangeLeft += EventMenuEntryPrevious;
            eventMenuEntry.ChangeRight += EventMenuEntryNext;
            worldMenuEntry.ChangeLeft += WorldMenuEntryPrevious;
            worldMenuEntry.ChangeRight += WorldMenuEntryNext;
            filterMenuEntry.ChangeLeft += FilterMenuEntryPrevious;
            filterMenuEntry.ChangeRight += FilterMenuEntryNext;
            pageMenuEntry.ChangeLeft += PageMenuEntryPrevious;
            pageMenuEntry.ChangeRight += PageMenuEntryNext;

            // Add entries to the menu.
            MenuEntries.Add(eventMenuEntry);
            MenuEntries.Add(worldMenuEntry);
            MenuEntries.Add(filterMenuEntry);
            MenuEntries.Add(pageMenuEntry);
            FindFirstAvailableEntry();

            // Set button descriptions.
            buttonMessages[2] = "Find Me";
            // Labels button slot 2 with the X icon and "Find Me"; the jump itself is done in
            // HandleInput on the extended action.
            buttonIcons[2] = (int)ButtonIcons.X;

            // Save high scores
            HighscoreComponent.Instance.TimeBetweenSaves = 60.0f;
            HighscoreComponent.Instance.SaveSoon();

        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // The ContentManager is created once and reused if LoadContent runs again;
            // UnloadContent only unloads its assets.
            if (content == null)
                content = new Microsoft.Xna.Framework.Content.ContentManager(ScreenManager.Game.Services, PelreZo.ContentRootDirectory);

            // Entries 0 and 1 alternate as row backgrounds, and entry 2 marks the controlling
            // player's row.
            tableBackground = new Texture2D[3];
            tableBackground[0] = content.Load<Texture2D>("Textures/FrontEnd/TableBackground1");
            tableBackground[1] = content.Load<Texture2D>("Textures/FrontEnd/TableBackground2");
            tableBackground[2] = content.Load<Texture2D>("Textures/FrontEnd/TableBackgroundHighlighted");

            // Get the controlling player's name
            controllingPlayersName = GamerManager.Instance.NameFromPlayer(ControllingPlayer.GetValueOrDefault(PlayerIndex.One));
            
            // Every handler added here is removed in UnloadContent. The SignedInGamer events are
            // static, so a handler left attached would keep this screen referenced.
            HighscoreComponent.Instance.HighscoresChanged += Scoreboard_HighscoresChanged;

            SignedInGamer.SignedIn += SignedInGamer_SignedIn;
            SignedInGamer.SignedOut += SignedInGamer_SignedOut;

            // UpdateScores reads ScreenManager's viewport to size its pages, and is first called
            // here.
            UpdateScores();
        }


        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            // Only the controlling player's sign-in changes the name used for row highlighting and
            // Find Me; with no controlling player, PlayerIndex.One is assumed.
            if (e.Gamer.PlayerIndex == ControllingPlayer.GetValueOrDefault(PlayerIndex.One))
                controllingPlayersName = e.Gamer.Gamertag;
        }

        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            // On sign-out the name is looked up again from GamerManager rather than cleared.
            if (e.Gamer.PlayerIndex == ControllingPlayer.GetValueOrDefault(PlayerIndex.One))
                controllingPlayersName = GamerManager.Instance.NameFromPlayer(ControllingPlayer.GetValueOrDefault(PlayerIndex.One));
        }


        /// <summary>
        /// Unload graphics content used by the game screen.
        /// </summary>
        public override void UnloadContent()
        {
            // Save high scores
            HighscoreComponent.Instance.TimeBetweenSaves = 120.0f;
            // Detaches every handler added in LoadContent, after restoring the 120-second save
            // interval.
            HighscoreComponent.Instance.HighscoresChanged -= Scoreboard_HighscoresChanged;

            SignedInGamer.SignedIn -= SignedInGamer_SignedIn;
            SignedInGamer.SignedOut -= SignedInGamer_SignedOut;

            // Unloads the three backgrounds; the manager itself is kept for a later LoadContent.
            content.Unload();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
            // Base handling runs first, so menu navigation and the left/right handlers have
            // already applied this frame.
            base.HandleInput(input);

            PlayerIndex playerIndex;

            // Find Me acts only for the controlling player, and only when a name is known.
            if (input.IsExtendedAction(ControllingPlayer, out playerIndex))
            {
                if (playerIndex == ControllingPlayer && controllingPlayersName != null)
                {
                    // Find the player
                    bool found = false;
                    // Scans the whole list for the first entry with the player's name; a null list
                    // counts as not found.
                    for (int i = 0; highScores != null && i < highScores.Count; i++)
                    {
                        if (highScores[i].Gamer == controllingPlayersName)
                        {
                            int pageOffset = 10;
                            if (this.ScreenManager.GraphicsDevice.Viewport.Height > 600) pageOffset = 15;
                            // Turns the 0-based index into a 1-based page by ceiling division. For
                            // example, index 23 at 10 rows gives 24 / 10 = 2 with remainder 4, so
                            // page 3, which holds indices 20 to 29.
                            selectedPage = (i + 1) / pageOffset;
                            if ((i + 1) % pageOffset > 0) selectedPage++;
                            // Keeps the result inside 1..totalPages.
                            if (selectedPage == 0) selectedPage = 1;
                            else if (selectedPage > totalPages) selectedPage = totalPages;

                            found = true;
                            break;
                        }
                    }
                    
                    // On success the increment cue plays and a save is requested; otherwise the
                    // cancel cue plays and the page stays as it was.
                    if (found)
                    {
                        SoundManager.Instance.PlayCue("MenuIncrement");
                        HighscoreComponent.Instance.SaveSoon();
                    }
                    else
                        SoundManager.Instance.PlayCue("MenuCancel");
                }
            }
        }

        private void EventMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            selectedEvent--;
            // Wraps to the last challenge. Every change of event, world or filter sends the view
            // back to page 1 before refetching.
            if (selectedEvent < 0) selectedEvent = ChallengeManager.Instance.ChallengeList.Length - 1;
            selectedPage = 1;
            UpdateScores();
        }

        private void EventMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedEvent++;
            if (selectedEvent >= ChallengeManager.Instance.ChallengeList.Length) selectedEvent = 0;
            selectedPage = 1;
            UpdateScores();
        }

        private void WorldMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            selectedWorld--;
            if (selectedWorld < 0) selectedWorld = WorldManager.Instance.WorldList.Length - 1;
            selectedPage = 1;
            UpdateScores();
        }

        private void WorldMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedWorld++;
            if (selectedWorld >= WorldManager.Instance.WorldList.Length) selectedWorld = 0;
            selectedPage = 1;
            UpdateScores();
        }

        private void FilterMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            selectedFilter--;
            if (selectedFilter < 0) selectedFilter = filterList.Length - 1;
            selectedPage = 1;
            UpdateScores();
        }

        private void FilterMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedFilter++;
            if (selectedFilter >= filterList.Length) selectedFilter = 0;
            selectedPage = 1;
            UpdateScores();
        }

        private void UpdateScores()
        {
            HighscoreComponent.Instance.SaveSoon();
            // The key is the short challenge name followed by the short world name; only the
            // Friends query also receives the controlling player.
            if (filterList[selectedFilter] == "Global")
                highScores = HighscoreComponent.Instance.GetGlobalHighscores(ChallengeManager.Instance.ShortChallengeNameList[ChallengeManager.Instance.ChallengeList[selectedEvent]] + WorldManager.Instance.ShortWorldNameList[WorldManager.Instance.WorldList[selectedWorld]]);
            else if (filterList[selectedFilter] == "Local")
                highScores = HighscoreComponent.Instance.GetLocalHighscores(ChallengeManager.Instance.ShortChallengeNameList[ChallengeManager.Instance.ChallengeList[selectedEvent]] + WorldManager.Instance.ShortWorldNameList[WorldManager.Instance.WorldList[selectedWorld]]);
            else if (filterList[selectedFilter] == "Friends")
                highScores = HighscoreComponent.Instance.GetFriendsHighscores(ChallengeManager.Instance.ShortChallengeNameList[ChallengeManager.Instance.ChallengeList[selectedEvent]] + WorldManager.Instance.ShortWorldNameList[WorldManager.Instance.WorldList[selectedWorld]], ControllingPlayer, true);

            // A null result leaves a single empty page; Draw and HandleInput each check highScores
            // for null themselves.
            if (highScores == null)
            {
                selectedPage = 1;
                totalPages = 1;
                return;
            }

            int pageOffset = 10;
            if (this.ScreenManager.GraphicsDevice.Viewport.Height > 600) pageOffset = 15;


            // Ceiling division with a floor of one: 31 scores at 10 rows give 3 + 1 = 4 pages, and
            // 0 scores give 1.
            totalPages = highScores.Count / pageOffset;
            if (highScores.Count % pageOffset > 0) totalPages++;
            if (totalPages == 0) totalPages = 1;
            // Re-clamps the current page, which matters when HighscoresChanged shrinks the list
            // while a later page is shown.
            if (selectedPage < 1) selectedPage = 1;
            else if (selectedPage > totalPages) selectedPage = totalPages;

        }

        /// <summary>
        /// Page changes don't refetch; they only wrap between 1 and totalPages.
        /// </summary>
        private void PageMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            selectedPage--;
            if (selectedPage < 1) selectedPage = totalPages;
        }

        private void PageMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedPage++;
            if (selectedPage > totalPages) selectedPage = 1;
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Draws the scoreboard screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Update the menu.
            base.Draw(gameTime);


            
            // Draw background stuff.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.BodySmallFont;
            SpriteFont numberFont = ScreenManager.BodySmallNumberFont;
            Color color = new Color(Color.WhiteSmoke, TransitionAlpha);

            spriteBatch.Begin();

            Vector2 position;
            Vector2 origin;
            int entrySpacing;

            // Event Menu Entry
            position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 + menuHorizontalOffset, menuVerticalOffset + titleVerticalOffset + 32);
            // Values are centred at a fixed x beside their labels. The first sits 32 pixels below
            // the menu top, and each later one drops by entrySpacing.
            origin = font.MeasureString(ChallengeManager.Instance.ChallengeDisplayNames[ChallengeManager.Instance.ChallengeList[selectedEvent]]) / 2;
            spriteBatch.DrawString(font, ChallengeManager.Instance.ChallengeDisplayNames[ChallengeManager.Instance.ChallengeList[selectedEvent]], position, color, 0, origin, 1f, 0, 0);

            // World Menu Entry
            entrySpacing = menuEntrySpacing;
            // On viewports taller than 600 pixels, the value rows are 10 pixels further apart.
            if (this.ScreenManager.GraphicsDevice.Viewport.Height > 600) entrySpacing += 10;
            position = new Vector2(position.X, position.Y + entrySpacing);
            origin = font.MeasureString(WorldManager.Instance.WorldList[selectedWorld]) / 2;
            spriteBatch.DrawString(font, WorldManager.Instance.WorldList[selectedWorld], position, color, 0, origin, 1f, 0, 0);

            // Filter Menu Entry
            position = new Vector2(position.X, position.Y + entrySpacing);
            origin = font.MeasureString(filterList[selectedFilter]) / 2;
            spriteBatch.DrawString(font, filterList[selectedFilter], position, color, 0, origin, 1f, 0, 0);

            // Page Menu Entry
            position = new Vector2(position.X, position.Y + entrySpacing);
            // Shown as "current / total", for example "2 / 4".
            string selectedPageMessage = String.Format("{0} / {1}", selectedPage, totalPages);
            origin = font.MeasureString(selectedPageMessage) / 2;
            spriteBatch.DrawString(font, selectedPageMessage, position, color, 0, origin, 1f, 0, 0);

            // High Scores
            position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - 70, menuVerticalOffset + titleVerticalOffset);
            // Zeroing origin.X makes Rank and Player left-aligned at their x, centred only
            // vertically.
            origin = ScreenManager.BodyLargeFont.MeasureString("Rank") / 2;
            origin.X = 0;
            Color yellow = new Color(255, 222, 0, TransitionAlpha);
            DrawOutlinedString(ScreenManager.BodyLargeFont, "Rank", position, yellow, 0, origin, 1f, 2, Color.Black);

            position.X += 55;
            origin = ScreenManager.BodyLargeFont.MeasureString("Player") / 2;
            origin.X = 0;
            DrawOutlinedString(ScreenManager.BodyLargeFont, "Player", position, yellow, 0, origin, 1f, 2, Color.Black);

            origin = ScreenManager.BodyLargeFont.MeasureString("Score") / 2;
            // Doubling the half-width gives the full width, so Score is right-aligned to its x
            // position.
            origin.X *= 2;
            position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 + 245;
            DrawOutlinedString(ScreenManager.BodyLargeFont, "Score", position, yellow, 0, origin, 1f, 2, Color.Black);

            // Highscore entries
            int entryHeight = 28;
            int pageOffset = 10;
            if (this.ScreenManager.GraphicsDevice.Viewport.Height > 600) pageOffset = 15;
            // i walks the full list from the page's first row while j counts the rows drawn. For
            // example, page 2 at 15 rows starts at i = 15 and stops after 15 rows or at the end of
            // the list.
            for (int i = (selectedPage - 1) * pageOffset, j = 0; j < pageOffset && highScores != null && i < highScores.Count; i++, j++)
            {
                // Each row is 28 pixels tall, and the first row starts 22 pixels below the header
                // line.
                position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - 70, menuVerticalOffset + titleVerticalOffset + 22 + j * entryHeight);
                // The player's own row uses the highlighted background and other rows alternate by
                // their position on the page, all at a third of the screen's transition alpha.
                if (highScores[i].Gamer == controllingPlayersName)
                    spriteBatch.Draw(tableBackground[2], new Rectangle((int)position.X, (int)position.Y, 315, entryHeight), new Color(Color.White, (byte)(TransitionAlpha / 3)));
                else
                    spriteBatch.Draw(tableBackground[j % 2], new Rectangle((int)position.X, (int)position.Y, 315, entryHeight), new Color(Color.White, (byte)(TransitionAlpha / 3)));
                // Text moves 4 pixels right and 16 down from the row's top-left, so vertically
                // centred text lands mid-row.
                position.X += 4;
                position.Y += 16;

                // The rank text comes from StringManager.Instance.IntStrings indexed by the rank
                // value rather than from formatting; the score is handled the same way below.
                string rank = StringManager.Instance.IntStrings[highScores[i].Rank];
                origin = numberFont.MeasureString(rank) / 2;
                origin.X = 0;
                spriteBatch.DrawString(numberFont, rank, position, color, 0, origin, 1f, 0, 0);

                position.X += 51;
                position.Y += 2;
                string name = highScores[i].Gamer;
                origin = font.MeasureString(name) / 2;
                origin.X = 0;
                spriteBatch.DrawString(font, name, position, color, 0, origin, 1f, 0, 0);

                string score = StringManager.Instance.IntStrings[highScores[i].Score];
                origin.Y = numberFont.MeasureString(score).Y / 2;
                // An origin at the full width right-aligns the score at 241 pixels past centre, 4
                // pixels left of the Score header's right edge.
                origin.X = numberFont.MeasureString(score).X;
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 + 241;
                position.Y -= 2;
                spriteBatch.DrawString(numberFont, score, position, color, 0, origin, 1f, 0, 0);
            }
            spriteBatch.End();
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Any change to the stored highscores refetches the list and re-clamps the page.
        /// </summary>
        private void Scoreboard_HighscoresChanged(HighscoreComponent sender)
        {
            UpdateScores();
        }

        private void Scoreboard_CurrentPlayerChanged(int newPlayer)
        {
            // Takes the current player's name only when that player is on the controlling pad.
            if (GamerManager.Instance.CurrentPlayerController == ControllingPlayer.GetValueOrDefault(PlayerIndex.One))
                controllingPlayersName = GamerManager.Instance.CurrentPlayerName;
        }

        #endregion
    }
}
