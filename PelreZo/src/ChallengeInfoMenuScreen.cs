/*
 * Shows the stats for one challenge in one world before play begins: the player's medal, next
 * medal target and personal best on the left, and the next local, friend and global rival scores
 * on the right, with a single Start entry that launches gameplay. Medal textures are static and
 * shared, so LoadStaticContent must run before any instance's LoadContent. UnloadStaticContent
 * sets a flag that makes Draw skip everything. LoadContent queries the highscore data once and
 * fixes all text and pixel positions into labels. Draw then only refreshes their fade alpha each
 * frame and renders them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;
using Haiku.Engine;
using PelreZo.HUD;
using PelreZo.Gameplay;

namespace PelreZo
{
    /// <summary>
    /// Takes its title and transition alpha from MenuScreen; every element beyond the Start entry
    /// is built and positioned by this class.
    /// </summary>
    internal class ChallengeInfoMenuScreen : MenuScreen
    {
        #region Constants

        /// <summary>
        /// Horizontal gap between the two panels, half on each side of the screen centre; it is
        /// also subtracted in the vertical layout to pull rows closer together.
        /// </summary>
        private const int MIDDLE_GAP = 10;
        /// <summary>
        /// Indent of a name under its heading.
        /// </summary>
        private const int NAME_GAP = 8;

        /// <summary>
        /// Both panels share this size; with a 1280-pixel viewport the left panel spans x 393 to
        /// 635 and the right one 645 to 887.
        /// </summary>
        private const int PANEL_WIDTH = 242;
        private const int PANEL_HEIGHT = 230;
        /// <summary>
        /// Inner margin, used both for horizontal insets and for vertical steps between elements.
        /// </summary>
        private const int PANEL_BORDER = 8;

        /// <summary>
        /// Besides the drawn size, these place the medal text to the right of the image and the
        /// personal best block below it.
        /// </summary>
        private const int MEDAL_WIDTH = 96;
        private const int MEDAL_HEIGHT = 96;

        /// <summary>
        /// Peak opacity of both panel backgrounds; Draw multiplies it by the fade factor, so they
        /// never exceed half opacity.
        /// </summary>
        private const float BACKGROUND_ALPHA = 0.5f;

        #endregion

        #region Properties

        /// <summary>
        /// Keys ChallengeManager's short and display name tables and selects the hints when
        /// starting.
        /// </summary>
        private string eventType;
        /// <summary>
        /// Keys WorldManager's short name table and is shown as the left title.
        /// </summary>
        private string worldName;
        /// <summary>
        /// Only passed on to GameplayScreen; it is not shown here.
        /// </summary>
        private string weatherName;

        private Label worldLabel;
        private Label challengeLabel;

        // Left panel
        private static Texture2D[] medalImages;
        /// <summary>
        /// Set by UnloadStaticContent and checked first in Draw, because medalGraphic holds one of
        /// the shared textures.
        /// </summary>
        private static bool staticContentDisposed;

        /// <summary>
        /// These and the right panel members stay null until LoadContent; Draw dereferences them,
        /// so LoadContent must run before any Draw.
        /// </summary>
        private HUDPanelBackground medalBackground;
        private Label medalAchievedLabel;
        private HUDBaseGraphic medalGraphic;
        private Label medalLabel;
        private Label nextMedalLabel;

        private Label personalBestLabel;
        private Label playerNameLabel;
        private Label playerScoreLabel;

        // Right panel
        private HUDPanelBackground rivalScoresBackground;
        private Label rivalScoresLabel;

        private Label nextLocalLabel;
        private Label nextLocalNameLabel;
        private Label nextLocalScoreLabel;

        private Label nextFriendLabel;
        private Label nextFriendNameLabel;
        private Label nextFriendScoreLabel;

        private Label nextGlobalLabel;
        private Label nextGlobalNameLabel;
        private Label nextGlobalScoreLabel;

        #endregion

        #region Initialization

        /// <summary>
        /// Order matches medalImages; both are indexed with the medal value plus one, so index 0
        /// means no medal.
        /// </summary>
        private static readonly string[] medalText =
        {
            "No Medal",
            "Bronze",
            "Silver",
            "Gold",
            "Platinum"
        };

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChallengeInfoMenuScreen(string eventType, string worldName, string weatherName)
            : base("Challenge Stats")
        {
            // No data is looked up here; highscore queries and layout wait until LoadContent.
            this.eventType = eventType;
            this.worldName = worldName;
            this.weatherName = weatherName;

            canNavigate = false;
            menuVerticalOffset = 50;
            droppedEntries = 1;

            // The only entry; selecting it calls OnStart directly.
            MenuEntry startGameMenuEntry = new MenuEntry("Start", true, true, false);

            startGameMenuEntry.Selected += OnStart;

            MenuEntries.Add(startGameMenuEntry);

            FindFirstAvailableEntry();
        }

        /// <summary>
        /// Load the images that will be shared amongst all instances of this screen.
        /// </summary>
        public static void LoadStaticContent(ContentManager content)
        {
            // Slot order must match medalText, since LoadContent indexes both arrays with the same
            // value.
            medalImages = new Texture2D[5];
            // The panel background content is loaded with the medals so every panel this screen
            // creates can draw.
            HUDPanelBackground.LoadContent(content);
            medalImages[0] = content.Load<Texture2D>("Textures/Frontend/Medals_None");
            medalImages[1] = content.Load<Texture2D>("Textures/Frontend/Medals_Bronze");
            medalImages[2] = content.Load<Texture2D>("Textures/Frontend/Medals_Silver");
            medalImages[3] = content.Load<Texture2D>("Textures/Frontend/Medals_Gold");
            medalImages[4] = content.Load<Texture2D>("Textures/Frontend/Medals_Platinum");

            // Cleared so screens drawn after a reload render again.
            staticContentDisposed = false;
        }

        /// <summary>
        /// Dispose static content.
        /// </summary>
        public static void UnloadStaticContent()
        {
            // Calling this before LoadStaticContent, or twice in a row, dereferences a null array.
            for (int i = 0; i < medalImages.Length; i++)
            {
                medalImages[i].Dispose();
                medalImages[i] = null;
            }

            medalImages = null;

            // From here on Draw returns at once for every instance.
            staticContentDisposed = true;
        }

        /// <summary>
        /// Specifically load elements of the GUI
        /// </summary>
        public override void LoadContent()
        {
            // Top labels
            string scoreKey = ChallengeManager.Instance.ShortChallengeNameList[eventType] + WorldManager.Instance.ShortWorldNameList[worldName];
            // The key is the short challenge name followed by the short world name, so each
            // challenge and world pair has its own table. The result is dereferenced below without
            // a null check, so GetPlayerScore must return a record even when no score exists.
            Highscore gamerScore = HighscoreComponent.Instance.GetPlayerScore(scoreKey, GamerManager.Instance.CurrentPlayer);
            // Each rival lookup is relative to the player's score and may return null, which the
            // right panel shows as "No Competitor!" with " - ".
            Highscore nextLocal = HighscoreComponent.Instance.GetNextLocal(scoreKey, gamerScore.Score);
            // The friend lookup also depends on which controller owns this screen.
            Highscore nextFriend = HighscoreComponent.Instance.GetNextFriend(scoreKey, gamerScore.Score, ControllingPlayer);
            Highscore nextGlobal = HighscoreComponent.Instance.GetNextGlobal(scoreKey, gamerScore.Score);

            int screenWidth = ScreenManager.GraphicsDevice.Viewport.Width;

            // World name label
            int panelLeft = screenWidth / 2 - (PANEL_WIDTH + MIDDLE_GAP / 2);
            // Both titles share this top; the panels start below them.
            int panelTop = menuVerticalOffset + titleVerticalOffset;

            Vector2 position = new Vector2(panelLeft, panelTop);

            // Left-aligned at panelLeft, so the title lines up with the left panel's edge.
            worldLabel = new Label(worldName, null, position, ScreenManager.BodyLargeFont, Color.White);
            worldLabel.Align = Label.Alignment.Left;

            Vector2 worldSize = ScreenManager.BodyLargeFont.MeasureString(worldName);

            // Challenge name label
            position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 + MIDDLE_GAP / 2 + PANEL_WIDTH, panelTop);

            // Right-aligned at screenWidth / 2 + 5 + 242, the right panel's outer edge, so the two
            // titles frame both panels.
            challengeLabel = new Label(ChallengeManager.Instance.ChallengeDisplayNames[eventType], null, position, ScreenManager.BodyLargeFont, Color.White);

            challengeLabel.Align = Label.Alignment.Right;

            // Only the height of this measurement is used, to place the right panel's top.
            Vector2 challengeSize = ScreenManager.BodyLargeFont.MeasureString(eventType);

            // Left hand panel
            medalBackground = new HUDPanelBackground();
            // The panel starts one border below the world title's measured height.
            medalBackground.SetArea(new Rectangle(panelLeft, panelTop + (int)worldSize.Y + PANEL_BORDER, PANEL_WIDTH, PANEL_HEIGHT));
            medalBackground.Alpha = BACKGROUND_ALPHA;

            // Centred on the panel's midpoint, one border inside its top.
            position = new Vector2(panelLeft + PANEL_WIDTH / 2, panelTop + (int)worldSize.Y + PANEL_BORDER + PANEL_BORDER);

            medalAchievedLabel = new Label("Medal Achieved", null, position, ScreenManager.BodyLargeFont, Color.Gold);

            Vector2 medalAchievedSize = ScreenManager.BodyLargeFont.MeasureString("Medal Achieved");

            medalAchievedLabel.Align = Label.Alignment.Centered;

            // Read as -1 to 3, since every use adds one to index the five-entry tables; -1 shows
            // "No Medal".
            int currentMedal = HighscoreComponent.Instance.GetCurrentMedal(scoreKey, gamerScore.Score);

            medalGraphic = new HUDBaseGraphic(medalImages[currentMedal + 1]);
            // The image sits 6 pixels in from the panel's left edge, below the header by its
            // measured height plus fixed borders and the middle gap.
            medalGraphic.SetArea(new Rectangle(panelLeft + PANEL_BORDER - 2, panelTop + (int)worldSize.Y - 5 + PANEL_BORDER + PANEL_BORDER + (int)medalAchievedSize.Y - 5 + PANEL_BORDER + MIDDLE_GAP, MEDAL_WIDTH, MEDAL_HEIGHT));

            Vector2 currentMedalSize = ScreenManager.BodyMediumFont.MeasureString(medalText[currentMedal + 1]);
            // Medal name and next-medal text share x = panelLeft + 105, just right of the image.
            // The name is raised by its own height from near the image's midpoint so it sits above
            // the next-medal line.
            Vector2 medalLabelPosition = new Vector2(panelLeft + PANEL_BORDER + MEDAL_WIDTH + PANEL_BORDER - 7, panelTop + (int)worldSize.Y - 5 + PANEL_BORDER + PANEL_BORDER + (int)medalAchievedSize.Y - 5 + PANEL_BORDER + MEDAL_HEIGHT / 2 - (int)currentMedalSize.Y + 15);

            medalLabel = new Label(medalText[currentMedal + 1], null, medalLabelPosition, ScreenManager.BodyMediumFont, Color.White);

            // Built with new so the format can be changed; with zero decimals, "N" prints group
            // separators only, 12345 becoming "12,345" whatever the machine culture.
            NumberFormatInfo intFormat = new CultureInfo("en-US").NumberFormat;
            intFormat.NumberDecimalDigits = 0;

            string nextMedalText = "Medals Complete!";

            // Example: medal value 1 (Silver, index 2) gives "Gold at …" from index 3; value 3
            // (Platinum) gives 5, not below 5, so the text stays "Medals Complete!".
            if (currentMedal + 2 < medalText.Length)
            {
                nextMedalText = String.Format("{0} at {1}", medalText[currentMedal + 2], HighscoreComponent.Instance.GetScoreForNextMedal(scoreKey, gamerScore.Score).ToString("N", intFormat));
            }

            Vector2 nextMedalSize = ScreenManager.BodySmallFont.MeasureString(nextMedalText);

            // Placed just below the image's vertical midpoint, under the medal name.
            Vector2 nextMedalLabelPosition = new Vector2(panelLeft + PANEL_BORDER + MEDAL_WIDTH + PANEL_BORDER - 7, panelTop + (int)worldSize.Y + 5 + PANEL_BORDER + PANEL_BORDER + (int)medalAchievedSize.Y - 5 + PANEL_BORDER + MEDAL_HEIGHT / 2 - 3);

            nextMedalLabel = new Label(nextMedalText, null, nextMedalLabelPosition, ScreenManager.BodySmallFont, Color.White);
            nextMedalLabel.DrawDropShadow = false;

            Vector2 personalBestSize = ScreenManager.BodyMediumFont.MeasureString("Personal Best");
            // The personal best block starts below the medal image plus two borders.
            Vector2 personalBestPosition = new Vector2(panelLeft + PANEL_BORDER, panelTop + (int)worldSize.Y + 5 + PANEL_BORDER + (int)medalAchievedSize.Y - 5 + PANEL_BORDER + MEDAL_HEIGHT + PANEL_BORDER + PANEL_BORDER);

            personalBestLabel = new Label("Personal Best", null, personalBestPosition, ScreenManager.BodyMediumFont, Color.White);
            Vector2 playerNamePosition = new Vector2(panelLeft + PANEL_BORDER + NAME_GAP, panelTop + (int)worldSize.Y + 5 + PANEL_BORDER + (int)medalAchievedSize.Y - 5 + PANEL_BORDER + MEDAL_HEIGHT + PANEL_BORDER + PANEL_BORDER + (int)personalBestSize.Y - 9);

            // Shows the name on the player's own record.
            playerNameLabel = new Label(gamerScore.Gamer, null, playerNamePosition, ScreenManager.BodySmallFont, Color.White);
            playerNameLabel.DrawDropShadow = false;

            Vector2 playerScorePosition = new Vector2(panelLeft + PANEL_WIDTH - PANEL_BORDER, panelTop + (int)worldSize.Y + 5 + PANEL_BORDER + (int)medalAchievedSize.Y - 5 + PANEL_BORDER + MEDAL_HEIGHT + PANEL_BORDER + PANEL_BORDER + (int)personalBestSize.Y - MIDDLE_GAP);
            string playerScoreString = "  -  ";

            // A score of zero or less shows the dash placeholder instead of a number.
            if (gamerScore.Score > 0)
            {
                playerScoreString = gamerScore.Score.ToString("N", intFormat);
            }

            playerScoreLabel = new Label(playerScoreString, null, playerScorePosition, ScreenManager.BodySmallFont, Color.White);
            // Right-aligned at panelLeft + 234, one border inside the panel's right edge.
            playerScoreLabel.Align = Label.Alignment.Right;
            playerScoreLabel.DrawDropShadow = false;

            // Right hand panel
            int panelRight = screenWidth / 2 + MIDDLE_GAP / 2;

            // Header centred on the right panel.
            position = new Vector2(panelRight + PANEL_WIDTH / 2, panelTop + (int)worldSize.Y + PANEL_BORDER + PANEL_BORDER);

            rivalScoresLabel = new Label("Rival Scores", null, position, ScreenManager.BodyLargeFont, Color.Gold);
            Vector2 rivalScoresSize = ScreenManager.BodyLargeFont.MeasureString("Rival Scores");

            rivalScoresLabel.Align = Label.Alignment.Centered;

            rivalScoresBackground = new HUDPanelBackground();
            // Its top comes from the challenge title's height while the left panel uses the world
            // title's, so the two panels line up only when those heights match.
            rivalScoresBackground.SetArea(new Rectangle(panelRight, panelTop + (int)challengeSize.Y + PANEL_BORDER, PANEL_WIDTH, PANEL_HEIGHT));
            rivalScoresBackground.Alpha = BACKGROUND_ALPHA;

            // One character per font gives the line heights used to step totalY down the rows.
            Vector2 rivalMediumSize = ScreenManager.BodyMediumFont.MeasureString("X");
            Vector2 rivalSmallSize = ScreenManager.BodySmallFont.MeasureString("X");

            // Next Local

            int totalY = panelTop + (int)worldSize.Y + PANEL_BORDER + (int)rivalScoresSize.Y + PANEL_BORDER - MIDDLE_GAP / 2;

            // totalY is a running cursor: header row, then the name and score row one medium
            // height minus 10 lower, then the next header one small height minus 1 lower.
            position = new Vector2(panelRight + PANEL_BORDER, totalY);

            nextLocalLabel = new Label("Next Local", null, position, ScreenManager.BodyMediumFont, Color.White);

            totalY += (int)rivalMediumSize.Y - MIDDLE_GAP;

            position = new Vector2(panelRight + PANEL_BORDER + NAME_GAP, totalY);

            // Reused by all three rival blocks; each block resets it before its null check.
            string name = "No Competitor!";

            if (nextLocal != null)
            {
                name = nextLocal.Gamer;
            }

            nextLocalNameLabel = new Label(name, null, position, ScreenManager.BodySmallFont, Color.White);
            nextLocalNameLabel.DrawDropShadow = true;

            Vector2 nextLocalScorePosition = new Vector2(panelRight + PANEL_WIDTH - PANEL_BORDER, totalY);
            // Placeholder when no rival record came back.
            string nextLocalScore = " - ";

            if (nextLocal != null)
            {
                nextLocalScore = nextLocal.Score.ToString("N", intFormat);
            }

            nextLocalScoreLabel = new Label(nextLocalScore, null, nextLocalScorePosition, ScreenManager.BodySmallFont, Color.White);
            nextLocalScoreLabel.Align = Label.Alignment.Right;
            nextLocalScoreLabel.DrawDropShadow = false;

            // Next Friend
            totalY += (int)rivalSmallSize.Y - 1;

            // Next Friend follows the same row pattern as Next Local.
            position = new Vector2(panelRight + PANEL_BORDER, totalY);

            nextFriendLabel = new Label("Next Friend", null, position, ScreenManager.BodyMediumFont, Color.White);

            totalY += (int)rivalMediumSize.Y - MIDDLE_GAP;

            // PANEL_BORDER equals NAME_GAP, so this indent matches the Next Local name.
            position = new Vector2(panelRight + PANEL_BORDER + PANEL_BORDER, totalY);

            name = "No Competitor!";

            if (nextFriend != null)
            {
                name = nextFriend.Gamer;
            }

            nextFriendNameLabel = new Label(name, null, position, ScreenManager.BodySmallFont, Color.White);
            nextFriendNameLabel.DrawDropShadow = false;

            Vector2 nextFriendScorePosition = new Vector2(panelRight + PANEL_WIDTH - PANEL_BORDER, totalY);
            string nextFriendScore = " - ";

            if (nextFriend != null)
            {
                nextFriendScore = nextFriend.Score.ToString("N", intFormat);
            }

            nextFriendScoreLabel = new Label(nextFriendScore, null, nextFriendScorePosition, ScreenManager.BodySmallFont, Color.White);
            nextFriendScoreLabel.Align = Label.Alignment.Right;
            nextFriendScoreLabel.DrawDropShadow = false;

            // Next Global
            totalY += (int)rivalSmallSize.Y - 1;

            // Next Global repeats the same row pattern a third time.
            position = new Vector2(panelRight + PANEL_BORDER, totalY);

            nextGlobalLabel = new Label("Next Global", null, position, ScreenManager.BodyMediumFont, Color.White);

            totalY += (int)rivalMediumSize.Y - MIDDLE_GAP;

            position = new Vector2(panelRight + PANEL_BORDER + PANEL_BORDER, totalY);

            name = "No Competitor!";

            if (nextGlobal != null)
            {
                name = nextGlobal.Gamer;
            }

            nextGlobalNameLabel = new Label(name, null, position, ScreenManager.BodySmallFont, Color.White);
            nextGlobalNameLabel.DrawDropShadow = false;

            Vector2 nextGlobalScorePosition = new Vector2(panelRight + PANEL_WIDTH - PANEL_BORDER, totalY);
            string nextGlobalScore = " - ";

            if (nextGlobal != null)
            {
                nextGlobalScore = nextGlobal.Score.ToString("N", intFormat);
            }

            nextGlobalScoreLabel = new Label(nextGlobalScore, null, nextGlobalScorePosition, ScreenManager.BodySmallFont, Color.White);
            nextGlobalScoreLabel.Align = Label.Alignment.Right;
            nextGlobalScoreLabel.DrawDropShadow = false;

            // Runs after all labels exist.
            base.LoadContent();
        }

        #endregion

        #region Start Game

        /// <summary>
        /// Event handler for when the user selects ok on the message box.
        /// </summary>
        void OnStart(object sender, PlayerIndexEventArgs e)
        {
            // Resets the player index; LoadContent read the personal best for whichever player was
            // current at that time.
            GamerManager.Instance.CurrentPlayer = 0;

            // Gameplay uses the world, weather and event this screen was created with.
            GameplayScreen gameplayScreen = new GameplayScreen(worldName, weatherName, eventType, 0, "Music_Gameplay1");
            string[] hintsAndTips = ChallengeManager.Instance.GetHintsAndTips(eventType);
            // The loading screen gets the event's hints and the controller that pressed Start.
            LoadingScreen.Load(ScreenManager, true, hintsAndTips, e.PlayerIndex, gameplayScreen);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the GUI.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Skipping all drawing avoids rendering the medal graphic with a texture that has been
            // disposed.
            if (staticContentDisposed)
                return;

            // Base drawing comes first, so the panels and labels below render over it.
            base.Draw(gameTime);

            SpriteBatch spriteBatch = HUDManager.Instance.SpriteBatch;

            spriteBatch.Begin();

            // Draw all components
            float alpha = (float)TransitionAlpha / 255.0f;

            // Labels take TransitionAlpha directly while graphics take a 0 to 1 factor; at
            // TransitionAlpha 128 the factor is about 0.5.
            worldLabel.Alpha = TransitionAlpha;
            challengeLabel.Alpha = TransitionAlpha;

            // At TransitionAlpha 128 the backgrounds get 0.5 × 0.5, about 0.25 opacity, and reach
            // 0.5 only when fully shown.
            medalBackground.Alpha = BACKGROUND_ALPHA * alpha;
            rivalScoresBackground.Alpha = BACKGROUND_ALPHA * alpha;

            medalAchievedLabel.Alpha = TransitionAlpha;
            rivalScoresLabel.Alpha = TransitionAlpha;

            if (medalGraphic != null)
                medalGraphic.Alpha = alpha;

            medalLabel.Alpha = TransitionAlpha;
            nextMedalLabel.Alpha = TransitionAlpha;

            personalBestLabel.Alpha = TransitionAlpha;
            playerNameLabel.Alpha = TransitionAlpha;
            playerScoreLabel.Alpha = TransitionAlpha;

            nextLocalLabel.Alpha = TransitionAlpha;
            nextLocalNameLabel.Alpha = TransitionAlpha;
            nextLocalScoreLabel.Alpha = TransitionAlpha;

            nextFriendLabel.Alpha = TransitionAlpha;
            nextFriendNameLabel.Alpha = TransitionAlpha;
            nextFriendScoreLabel.Alpha = TransitionAlpha;

            nextGlobalLabel.Alpha = TransitionAlpha;
            nextGlobalNameLabel.Alpha = TransitionAlpha;
            nextGlobalScoreLabel.Alpha = TransitionAlpha;

            // Titles are drawn first, outside the panel areas.
            worldLabel.Draw(spriteBatch, gameTime);
            challengeLabel.Draw(spriteBatch, gameTime);

            // Backgrounds are drawn before the panel text so the text lies on top of them.
            medalBackground.Draw(gameTime);
            rivalScoresBackground.Draw(gameTime);

            medalAchievedLabel.Draw(spriteBatch, gameTime);
            rivalScoresLabel.Draw(spriteBatch, gameTime);

            if (medalGraphic != null)
                medalGraphic.Draw(gameTime);

            medalLabel.Draw(spriteBatch, gameTime);
            nextMedalLabel.Draw(spriteBatch, gameTime);

            personalBestLabel.Draw(spriteBatch, gameTime);
            playerNameLabel.Draw(spriteBatch, gameTime);
            playerScoreLabel.Draw(spriteBatch, gameTime);

            nextLocalLabel.Draw(spriteBatch, gameTime);
            nextLocalNameLabel.Draw(spriteBatch, gameTime);
            nextLocalScoreLabel.Draw(spriteBatch, gameTime);

            nextFriendLabel.Draw(spriteBatch, gameTime);
            nextFriendNameLabel.Draw(spriteBatch, gameTime);
            nextFriendScoreLabel.Draw(spriteBatch, gameTime);

            nextGlobalLabel.Draw(spriteBatch, gameTime);
            nextGlobalNameLabel.Draw(spriteBatch, gameTime);
            nextGlobalScoreLabel.Draw(spriteBatch, gameTime);

            // Ends the batch begun above, after every label has been drawn into it.
            spriteBatch.End();
        }

        #endregion
    }
}
