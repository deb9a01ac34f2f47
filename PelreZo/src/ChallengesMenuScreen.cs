using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Haiku.Engine;
using PelreZo.Gameplay;

namespace PelreZo
{
    /// <summary>
    /// Menu screen for choosing an event, a world and a target rival before starting a run. Each of
    /// the three entries cycles with left and right; only the Start entry is selectable.
    /// </summary>
    internal class ChallengesMenuScreen : MenuScreen
    {
        #region Properties

        private MenuEntry challengeMenuEntry;
        private int selectedChallenge;

        private MenuEntry worldMenuEntry;
        private int selectedWorld;

        private MenuEntry competitorMenuEntry;
        private HighscoreComponent.Competitor selectedCompetitor;

        /// <summary>
        /// Copies the array references once at construction, so the index bounds used by the
        /// wrap-around handlers follow these lists as they were at that moment.
        /// </summary>
        private string[] challengeList = ChallengeManager.Instance.ChallengeList;
        private string[] worldList = WorldManager.Instance.WorldList;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public ChallengesMenuScreen(string difficulty)
            : base("Select Challenge")
        {
            menuHorizontalOffset = -170;
            menuEntrySpacing = 76;
            // One entry is dropped below the others; with four entries this places Start apart
            // from the three option rows.
            droppedEntries = 1;

            // Create our menu entries.
            challengeMenuEntry = new MenuEntry("Event", true, false, true);
            worldMenuEntry = new MenuEntry("World", true, false, true);
            competitorMenuEntry = new MenuEntry("Target", true, false, true);

            MenuEntry startGameMenuEntry = new MenuEntry("Start", true, true, false);

            // Hook up menu event handlers.
            challengeMenuEntry.ChangeLeft += new EventHandler<PlayerIndexEventArgs>(ChallengeMenuEntryPrevious);
            challengeMenuEntry.ChangeRight += new EventHandler<PlayerIndexEventArgs>(ChallengeMenuEntryNext);
            worldMenuEntry.ChangeLeft += new EventHandler<PlayerIndexEventArgs>(WorldMenuEntryPrevious);
            worldMenuEntry.ChangeRight += new EventHandler<PlayerIndexEventArgs>(WorldMenuEntryNext);
            competitorMenuEntry.ChangeLeft += new EventHandler<PlayerIndexEventArgs>(CompetitorMenuEntryPrevious);
            competitorMenuEntry.ChangeRight += new EventHandler<PlayerIndexEventArgs>(CompetitorMenuEntryNext);

            startGameMenuEntry.Selected += OnStart;

            MenuEntries.Add(challengeMenuEntry);
            MenuEntries.Add(worldMenuEntry);
            MenuEntries.Add(competitorMenuEntry);
            MenuEntries.Add(startGameMenuEntry);

            FindFirstAvailableEntry();
        }

        #endregion

        #region Switch Handlers

        /// <summary>
        /// Event handler for when the Previous menu entry is selected.
        /// </summary>
        void ChallengeMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            // Wraps to the last challenge when stepping back from the first, so the index always
            // stays inside challengeList.
            selectedChallenge--;

            if (selectedChallenge < 0)
                selectedChallenge = challengeList.Length - 1;
        }

        /// <summary>
        /// Event handler for when the Next menu entry is selected.
        /// </summary>
        void ChallengeMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedChallenge++;

            if (selectedChallenge > challengeList.Length - 1)
                selectedChallenge = 0;
        }

        /// <summary>
        /// Event handler for when the Previous menu entry is selected.
        /// </summary>
        void WorldMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            selectedWorld--;

            if (selectedWorld < 0)
                selectedWorld = worldList.Length - 1;
        }

        /// <summary>
        /// Event handler for when the Next menu entry is selected.
        /// </summary>
        void WorldMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedWorld++;

            if (selectedWorld > worldList.Length - 1)
                selectedWorld = 0;
        }

        /// <summary>
        /// Event handler for when the Previous menu entry is selected.
        /// </summary>
        void CompetitorMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            // Enum arithmetic: the competitor wraps from the first value to Challenge and back.
            // The range check assumes Original is value 0 and Challenge is the highest value.
            selectedCompetitor--;

            // Cast to int because an enum decremented below its first member still holds -1 as a
            // value and would otherwise index outside CompetitorNames.
            if ((int)selectedCompetitor < 0)
                selectedCompetitor = HighscoreComponent.Competitor.Challenge;
        }

        /// <summary>
        /// Event handler for when the Next menu entry is selected.
        /// </summary>
        void CompetitorMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            selectedCompetitor++;

            if ((int)selectedCompetitor > (int)HighscoreComponent.Competitor.Challenge)
                selectedCompetitor = HighscoreComponent.Competitor.Original;
        }

        #endregion

        #region Start Game

        /// <summary>
        /// Event handler for when the user want to start the game.
        /// </summary>
        void OnStart(object sender, PlayerIndexEventArgs e)
        {
            // Runs always start for the first local player slot, whichever controller pressed
            // Start.
            GamerManager.Instance.CurrentPlayer = 0;

            // Weather is fixed to "Day" from this menu; the stats screen instead passes through
            // the weather it was given.
            GameplayScreen gameplayScreen = new GameplayScreen(worldList[selectedWorld], "Day", challengeList[selectedChallenge], 0, "Music_Gameplay1");
            string[] hintsAndTips = ChallengeManager.Instance.GetHintsAndTips(challengeList[selectedChallenge]);
            LoadingScreen.Load(ScreenManager, true, hintsAndTips, e.PlayerIndex, gameplayScreen);
        }

        #endregion

        #region Draw Selections

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Make sure our entries are in the right place before we draw them.
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.BodySmallFont;
            Color color = new Color(Color.WhiteSmoke, TransitionAlpha);

            spriteBatch.Begin();

            // The value text sits beside the menu labels, offset horizontally by
            // menuHorizontalOffset and starting 32 pixels below the title block.
            Vector2 position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 + menuHorizontalOffset, menuVerticalOffset + titleVerticalOffset + 32);

            // Centre the text on the Y axis.
            Vector2 origin = font.MeasureString(ChallengeManager.Instance.ChallengeList[selectedChallenge]) / 2;
            spriteBatch.DrawString(font, ChallengeManager.Instance.ChallengeList[selectedChallenge], position, color, 0, origin, 1.0f, SpriteEffects.None, 0);

            int offset = menuEntrySpacing;
            // Taller viewports get 10 extra pixels per row so the value text stays level with the
            // menu entries; for example with spacing 76 the rows step by 86 above a height of 600.
            if (ScreenManager.GraphicsDevice.Viewport.Height > 600)
                offset = menuEntrySpacing + 10;
            position.Y += offset;

            // Centre the text on the Y axis.
            origin = font.MeasureString(WorldManager.Instance.WorldList[selectedWorld]) / 2;
            spriteBatch.DrawString(font, WorldManager.Instance.WorldList[selectedWorld], position, color, 0, origin, 1.0f, SpriteEffects.None, 0);

            position.Y += offset;

            // Centre the text on the Y axis.
            origin = font.MeasureString(HighscoreComponent.CompetitorNames[(int)selectedCompetitor]) / 2;
            spriteBatch.DrawString(font, HighscoreComponent.CompetitorNames[(int)selectedCompetitor], position, color, 0, origin, 1.0f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
