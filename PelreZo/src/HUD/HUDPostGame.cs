/*
 * Builds and fills the results screen shown after an event: a grid of up to four player rows with
 * score, bonus and total columns, two side-by-side panels comparing this run with the previous
 * best in single-player when an event name is given, a standings line in multiplayer, and button
 * prompts for what comes next. The constructor creates every element once, many of them hidden,
 * and lays them out from the viewport size. Show then changes only text, textures, visibility and
 * prompt positions, using the HUDUpdateInfo it is given. LoadContent must run before the
 * constructor, because the button graphics take their textures from static fields it sets. Between
 * Show calls the class remembers the previous player, leader and top total, so each multiplayer
 * turn can say whether the lead changed; Reset clears that memory.
 */
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Globalization;

namespace PelreZo.HUD
{
    /// <summary>
    /// Every child is added through AddElement in the constructor and none is added or removed
    /// later, so Show works only by toggling, retexting and moving existing elements.
    /// </summary>
    internal class HUDPostGame : HUDBaseGroup
    {
        /// <summary>
        /// RUN_TOP_EDGE is measured down from the top of the results background, and
        /// RUN_BORDER_EDGE sets the outer margins and the gap between the two run panels, as traced
        /// in the constructor.
        /// </summary>
        private const int RUN_TOP_EDGE = 97;
        private const int RUN_BORDER_EDGE = 12;

        /// <summary>
        /// Two panels side by side plus three 12-pixel gaps take 2 * 270 + 3 * 12 = 576 pixels,
        /// which is exactly the width of the results background.
        /// </summary>
        private const int RUN_BACKGROUND_WIDTH = 270;
        private const int RUN_BACKGROUND_HEIGHT = 150;

        /// <summary>
        /// Inner padding of a run panel: RUN_BORDER from its left and right edges,
        /// RUN_VERTICAL_BORDER from its top.
        /// </summary>
        private const int RUN_BORDER = 8;
        private const int RUN_VERTICAL_BORDER = 6;

        private const int MEDAL_WIDTH = 96;
        private const int MEDAL_HEIGHT = 96;

        private const int BUTTON_WIDTH = 48;
        private const int BUTTON_HEIGHT = 48;

        /// <summary>
        /// Measured up from a run panel's bottom edge: 150 - 40 places the medal name 110 pixels
        /// below the panel top.
        /// </summary>
        private const int MEDAL_NAME_BOTTOM_OFFSET = 40;

        /// <summary>
        /// Show places a button icon BUTTON_WIDTH / 2 + 8 = 32 pixels left of its prompt's shifted
        /// position and 6 pixels above it.
        /// </summary>
        private const int BUTTON_HORIZONTAL_SEPARATE = 8;
        private const int BUTTON_VERTICAL_OFFSET = 6;

        private const float RUN_BACKGROUND_ALPHA = 0.4f;

        /// <summary>
        /// Filled only by LoadContent, in the same order as medalText; Show indexes both with medal
        /// + 1, so index 0 is the no-medal entry.
        /// </summary>
        static Texture2D[] medalImages;

        private HUDPanelBackground background;

        private static readonly string[] medalText = { "No Medal", "Bronze Medal", "Silver Medal", "Gold Medal", "Platinum Medal" };

        private HUDHeadingText title;
        private HUDTitleText nameTitle;
        private HUDTitleText scoreTitle;
        private HUDTitleText bonusTitle;
        private HUDTitleText totalTitle;

        private HUDTitleText[] completionNames;
        private HUDTitleText[] challengeScores;
        private HUDTitleText[] bonusScores;
        private HUDTitleText[] totalScores;

        private static Texture2D buttonAImage;
        private static Texture2D buttonXImage;

        private HUDBaseGraphic buttonA;
        private HUDBaseGraphic buttonX;

        private HUDTitleText summaryMessage;

        private HUDTitleText continueMessage;
        private Vector2 continueMessagePosition;

        private HUDTitleText retryMessage;
        private Vector2 retryMessagePosition;

        private HUDTitleText nextPlayerMessage;
        private Vector2 nextPlayerMessagePosition;

        private HUDPanelBackground thisRunBackground;
        private HUDTitleText thisRunTitle;
        private HUDBaseGraphic thisRunMedal;
        private HUDGiantTextBig thisRunScore;
        private HUDTitleText thisRunMedalName;

        private HUDPanelBackground previousBestBackground;
        private HUDTitleText previousBestTitle;
        private HUDBaseGraphic previousBestMedal;
        private HUDGiantTextBig previousBestScore;
        private HUDTitleText previousBestMedalName;

        /// <summary>
        /// Standings remembered between multiplayer Show calls; -1 means nothing is recorded yet,
        /// which is what Reset restores.
        /// </summary>
        private int previousPlayer = -1;
        private int previousWinningPlayer = -1;
        private long previousHighestScore = -1;

        /// <summary>
        /// Names of the players who share the top total among those who have played; cleared and
        /// refilled on every Show.
        /// </summary>
        List<string> tiedPlayers = new List<string>(4);

        public HUDPostGame()
            : base()
        {
            Visible = true;
            // The background is 576 by 260, centred and then moved 20 pixels down. On a 1280 by
            // 720 viewport that gives X = 640 - 288 = 352 and Y = 360 - 130 + 20 = 250.
            const int width = 576;

            background = new HUDPanelBackground();
            background.SetArea(new Rectangle(
                              HUDManager.Instance.Graphics.Viewport.Width / 2 - (width / 2),
                     HUDManager.Instance.Graphics.Viewport.Height / 2 - (260 / 2) + 20,
                              width,
                              260));
            AddElement(background);

            title = new HUDHeadingText("Results");
            title.SetArea(new Rectangle(HUDManager.Instance.Graphics.Viewport.Width / 2,
                            background.Rect.Y,
                            50, 50));
            title.HAlign = HAlignment.Centered;
            title.VAlign = VAlignment.Bottom;
            title.Color = new Color(255, 222, 0);
            AddElement(title);

            const int COLUMNS_MARGIN = 20;
            // The width of five zeros in the large body font sets the width of each numeric
            // column, and its height sets the row step.
            Vector2 textSize = HUDBaseText.bodyLargeFont.MeasureString("00000");
            HUDBaseText.bodyLargeFont.MeasureString("WWWWWWWWWWWWWWW");

            const int COLUMN_SPACING = 30;
            const int ROW_MARGIN = 10;

            // The name column is left-aligned 20 pixels inside the background, while the three
            // numeric columns are right-aligned and packed leftward from the right edge. With X =
            // 352, totalX = 352 + 576 - 20 = 908, and bonusX and scoreX each step further left by
            // the five-zero width plus 30.
            int nameX = background.Rect.X + COLUMNS_MARGIN;
            int totalX = background.Rect.X + background.Rect.Width - COLUMNS_MARGIN;
            int bonusX = totalX - ((int)textSize.X + COLUMN_SPACING);
            int scoreX = bonusX - ((int)textSize.X + COLUMN_SPACING);

            {
                nameTitle = new HUDTitleText("Player");
                nameTitle.HAlign = HAlignment.Left;
                nameTitle.VAlign = VAlignment.Top;
                nameTitle.Color = new Color(255, 222, 0);
                nameTitle.SetArea(new Rectangle(nameX,
                                background.Rect.Y + 15,
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                AddElement(nameTitle);
                scoreTitle = new HUDTitleText("Score");
                scoreTitle.HAlign = HAlignment.Right;
                scoreTitle.VAlign = VAlignment.Top;
                scoreTitle.Color = new Color(255, 222, 0);
                scoreTitle.SetArea(new Rectangle(scoreX,
                                background.Rect.Y + 15,
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                AddElement(scoreTitle);
                bonusTitle = new HUDTitleText("Bonus");
                bonusTitle.HAlign = HAlignment.Right;
                bonusTitle.VAlign = VAlignment.Top;
                bonusTitle.Color = new Color(255, 222, 0);
                bonusTitle.SetArea(new Rectangle(bonusX,
                                background.Rect.Y + 15,
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                AddElement(bonusTitle);
                totalTitle = new HUDTitleText("Total");
                totalTitle.HAlign = HAlignment.Right;
                totalTitle.VAlign = VAlignment.Top;
                totalTitle.Color = new Color(255, 222, 0);
                totalTitle.SetArea(new Rectangle(totalX,
                                background.Rect.Y + 15,
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                AddElement(totalTitle);
            }

            // Show indexes these arrays by player number, so NumberOfPlayers must not exceed these
            // four rows.
            completionNames = new HUDTitleText[4];
            challengeScores = new HUDTitleText[4];
            bonusScores = new HUDTitleText[4];
            totalScores = new HUDTitleText[4];

            for (int i = 0; i < 4; ++i)
            {
                // Row i sits at background top + 15 + (i + 1) * (row height - 10), so row 0 falls
                // one step below the column headings, which use the offset 15 alone. The
                // placeholder texts are overwritten in Show.
                completionNames[i] = new HUDTitleText("Player " + (i + 1));
                completionNames[i].Visible = false;
                completionNames[i].HAlign = HAlignment.Left;
                completionNames[i].SetArea(new Rectangle(nameX,
                                background.Rect.Y + 15 + (int)((i + 1) * (textSize.Y - 10)),
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                AddElement(completionNames[i]);
                challengeScores[i] = new HUDTitleText("31500");
                challengeScores[i].Visible = false;
                challengeScores[i].HAlign = HAlignment.Right;
                challengeScores[i].SetArea(new Rectangle(scoreX,
                                background.Rect.Y + 15 + (int)((i + 1) * (textSize.Y - 10)),
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                AddElement(challengeScores[i]);
                bonusScores[i] = new HUDTitleText("1000");
                bonusScores[i].Visible = false;
                bonusScores[i].HAlign = HAlignment.Right;
                bonusScores[i].SetArea(new Rectangle(bonusX,
                                background.Rect.Y + 15 + (int)((i + 1) * (textSize.Y - 10)),
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                AddElement(bonusScores[i]);
                totalScores[i] = new HUDTitleText("32500");
                totalScores[i].Visible = false;
                totalScores[i].HAlign = HAlignment.Right;
                totalScores[i].SetArea(new Rectangle(totalX,
                                background.Rect.Y + 15 + (int)((i + 1) * (textSize.Y - 10)),
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                AddElement(totalScores[i]);
            }

            int runX = (int)background.StaticGlobalPosition.X;
            int runY = (int)background.StaticGlobalPosition.Y;

            // The left panel starts 12 pixels inside the background and 97 pixels below its top.
            // Because the background's X is W / 2 - 288, this panel spans W / 2 - 276 to W / 2 - 6
            // for any viewport width W.
            runX += RUN_BORDER_EDGE;
            runY += RUN_TOP_EDGE;

            thisRunBackground = new HUDPanelBackground();
            thisRunBackground.SetArea(new Rectangle(
                                      runX,
                                      runY,
                                      RUN_BACKGROUND_WIDTH,
                                      RUN_BACKGROUND_HEIGHT));
            thisRunBackground.Alpha = RUN_BACKGROUND_ALPHA;
            thisRunBackground.Visible = false;
            AddElement(thisRunBackground);

            thisRunTitle = new HUDTitleText("This Run");
            thisRunTitle.Visible = false;
            thisRunTitle.HAlign = HAlignment.Centered;
            thisRunTitle.Color = new Color(255, 222, 0);
            // The title is centred on the panel's horizontal midpoint, runX + 135, and sits 6
            // pixels below the panel top.
            thisRunTitle.SetArea(new Rectangle(
                                 runX + RUN_BACKGROUND_WIDTH / 2,
                                 runY + RUN_VERTICAL_BORDER,
                                 200, 100));
            AddElement(thisRunTitle);

            thisRunMedal = new HUDBaseGraphic();
            // The medal goes under the title. Its Y adds the title's measured height plus 4, so
            // the medal follows whatever height the title text has.
            thisRunMedal.SetArea(new Rectangle(
                                 runX + RUN_BORDER,
                                 runY + (thisRunTitle.Rect.Height + (RUN_VERTICAL_BORDER - 2)),
                                 MEDAL_WIDTH, MEDAL_HEIGHT));
            thisRunMedal.Visible = false;
            AddElement(thisRunMedal);

            thisRunScore = new HUDGiantTextBig("99,999");
            // The score is right-aligned 8 pixels inside the panel's right edge and vertically
            // centred at 150 / 2 + 8 = 83 pixels below the panel top, beside the medal.
            thisRunScore.SetArea(new Rectangle(
                                 runX + RUN_BACKGROUND_WIDTH - RUN_BORDER,
                                 runY + RUN_BACKGROUND_HEIGHT / 2 + RUN_BORDER,
                                 200, 200));
            thisRunScore.HAlign = HAlignment.Right;
            thisRunScore.VAlign = VAlignment.Centered;
            thisRunScore.Visible = false;
            AddElement(thisRunScore);

            thisRunMedalName = new HUDTitleText("Platinum");
            // The medal name uses the small body font and is right-aligned under the score, 110
            // pixels below the panel top.
            thisRunMedalName.Font = HUDBaseText.bodySmallFont;
            thisRunMedalName.SetArea(new Rectangle(
                                     runX + RUN_BACKGROUND_WIDTH - RUN_BORDER,
                                     runY + RUN_BACKGROUND_HEIGHT - MEDAL_NAME_BOTTOM_OFFSET,
                                     200, 200));
            thisRunMedalName.Visible = false;
            thisRunMedalName.HAlign = HAlignment.Right;
            AddElement(thisRunMedalName);

            // The right panel starts 6 pixels right of the viewport centre and spans W / 2 + 6 to
            // W / 2 + 276. That leaves a 12-pixel gap to the left panel and 288 - 276 = 12 pixels
            // to the background's right edge. runY is left unchanged, so both panels share a top.
            runX = HUDManager.Instance.Graphics.Viewport.Width / 2;

            runX += RUN_BORDER_EDGE / 2;

            previousBestBackground = new HUDPanelBackground();
            previousBestBackground.SetArea(new Rectangle(
                                           runX,
                                           runY,
                                           RUN_BACKGROUND_WIDTH,
                                           RUN_BACKGROUND_HEIGHT));
            previousBestBackground.Alpha = RUN_BACKGROUND_ALPHA;
            previousBestBackground.Visible = false;
            AddElement(previousBestBackground);

            previousBestTitle = new HUDTitleText("Previous Best");
            previousBestTitle.Visible = false;
            previousBestTitle.HAlign = HAlignment.Centered;
            previousBestTitle.Color = new Color(255, 222, 0);
            previousBestTitle.SetArea(new Rectangle(
                                     runX + RUN_BACKGROUND_WIDTH / 2,
                                     runY + RUN_VERTICAL_BORDER,
                                     200, 100));
            AddElement(previousBestTitle);

            previousBestMedal = new HUDBaseGraphic();
            // Same layout as the left panel, with every offset taken from the new runX.
            previousBestMedal.SetArea(new Rectangle(
                                      runX + RUN_BORDER,
                                      runY + (previousBestTitle.Rect.Height + (RUN_VERTICAL_BORDER - 2)),
                                      MEDAL_WIDTH, MEDAL_HEIGHT));
            previousBestMedal.Visible = false;
            AddElement(previousBestMedal);

            previousBestScore = new HUDGiantTextBig("99,999");
            previousBestScore.SetArea(new Rectangle(
                                      runX + RUN_BACKGROUND_WIDTH - RUN_BORDER,
                                      runY + RUN_BACKGROUND_HEIGHT / 2 + RUN_BORDER,
                                      200, 200));
            previousBestScore.HAlign = HAlignment.Right;
            previousBestScore.VAlign = VAlignment.Centered;
            previousBestScore.Visible = false;
            AddElement(previousBestScore);

            previousBestMedalName = new HUDTitleText("Platinum");
            previousBestMedalName.Font = HUDBaseText.bodySmallFont;
            previousBestMedalName.SetArea(new Rectangle(
                                     runX + RUN_BACKGROUND_WIDTH - RUN_BORDER,
                                     runY + RUN_BACKGROUND_HEIGHT - MEDAL_NAME_BOTTOM_OFFSET,
                                     200, 200));
            previousBestMedalName.Visible = false;
            previousBestMedalName.HAlign = HAlignment.Right;
            AddElement(previousBestMedalName);

            summaryMessage = new HUDTitleText("WWWWWWWWWWWWWWWW, WWWWWWWWWWWWWWWW, WWWWWWWWWWWWWWWW and WWWWWWWWWWWWWWWW tied");
            summaryMessage.HAlign = HAlignment.Centered;
            summaryMessage.VAlign = VAlignment.Top;
            summaryMessage.Color = new Color(255, 222, 0);

            {
                Vector2 messageSize;
                messageSize = summaryMessage.Font.MeasureString("WWWWWWWWWWWWWWWW, WWWWWWWWWWWWWWWW, WWWWWWWWWWWWWWWW and WWWWWWWWWWWWWWWW tied");
                // The summary line sits below the four rows, at background top + 15 + 4 * row
                // height + 10.
                summaryMessage.SetArea(new Rectangle(HUDManager.Instance.Graphics.Viewport.Width / 2,
                                background.Rect.Y + 15 + (int)(4 * textSize.Y + 10),
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                summaryMessage.Visible = false;
                AddElement(summaryMessage);

                retryMessage = new HUDTitleText("Restart");
                retryMessage.HAlign = HAlignment.Centered;
                retryMessage.VAlign = VAlignment.Top;
                retryMessage.Color = new Color(90, 160, 230);
                messageSize = retryMessage.Font.MeasureString("Restart");
                // Restart and the next-player prompt share one spot 5 pixels under the background;
                // Show hides one whenever it shows the other.
                retryMessage.SetArea(new Rectangle(HUDManager.Instance.Graphics.Viewport.Width / 2,
                                background.Rect.Y + background.Rect.Height + (int)(ROW_MARGIN / 2.0f),
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                // The untouched position is stored so Show can offset from it on every call
                // without the shift piling up.
                retryMessagePosition = retryMessage.StaticGlobalPosition;
                AddElement(retryMessage);

                nextPlayerMessage = new HUDTitleText("WWWWWWWWWWWWWWWW Start");
                nextPlayerMessage.HAlign = HAlignment.Centered;
                nextPlayerMessage.VAlign = VAlignment.Top;
                nextPlayerMessage.Color = new Color(90, 160, 230);
                messageSize = nextPlayerMessage.Font.MeasureString("WWWWWWWWWWWWWWWW Start");
                nextPlayerMessage.SetArea(new Rectangle(HUDManager.Instance.Graphics.Viewport.Width / 2,
                                background.Rect.Y + background.Rect.Height + (int)(ROW_MARGIN / 2.0f),
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                nextPlayerMessagePosition = nextPlayerMessage.StaticGlobalPosition;
                AddElement(nextPlayerMessage);

                continueMessage = new HUDTitleText("Return to Menu");
                continueMessage.HAlign = HAlignment.Centered;
                continueMessage.VAlign = VAlignment.Top;
                continueMessage.Color = new Color(90, 160, 230);
                messageSize = continueMessage.Font.MeasureString("Return to Menu");
                // Return to Menu sits one message height plus ROW_MARGIN below the background, a
                // line beneath the Restart spot.
                continueMessage.SetArea(new Rectangle(HUDManager.Instance.Graphics.Viewport.Width / 2,
                                background.Rect.Y + background.Rect.Height + ROW_MARGIN + (int)(messageSize.Y),
                                HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));
                continueMessagePosition = continueMessage.StaticGlobalPosition;
                AddElement(continueMessage);

                // Both icons start hidden. Show moves them beside whichever prompt is visible.
                buttonA = new HUDBaseGraphic(buttonAImage);
                buttonA.SetArea(new Rectangle(
                                HUDManager.Instance.Graphics.Viewport.Width / 2,
                                background.Rect.Y + background.Rect.Height + ROW_MARGIN + (int)(messageSize.Y),
                                BUTTON_WIDTH,BUTTON_HEIGHT));
                buttonA.Visible = false;
                buttonA.HAlign = HAlignment.Centered;
                AddElement(buttonA);

                buttonX = new HUDBaseGraphic(buttonXImage);
                buttonX.SetArea(new Rectangle(
                                HUDManager.Instance.Graphics.Viewport.Width / 2,
                                background.Rect.Y + background.Rect.Height + (int)(ROW_MARGIN / 2.0f),
                                BUTTON_WIDTH, BUTTON_HEIGHT));
                buttonX.Visible = false;
                buttonX.HAlign = HAlignment.Centered;
                AddElement(buttonX);
            }

            HAlign = HAlignment.Left;
            VAlign = VAlignment.Top;

            // The group itself covers the whole viewport from the origin, while the children above
            // were placed in viewport coordinates.
            SetArea(new Rectangle(0, 0, HUDManager.Instance.Graphics.Viewport.Width, HUDManager.Instance.Graphics.Viewport.Height));

            // The screen starts with no remembered standings.
            Reset();
        }

        /// <summary>
        /// Must run before any HUDPostGame is built: the constructor passes buttonAImage and
        /// buttonXImage to its button graphics, and Show indexes medalImages. The five medal
        /// textures load in medalText order.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            medalImages = new Texture2D[5];
            medalImages[0] = content.Load<Texture2D>("Textures/Frontend/Medals_None");
            medalImages[1] = content.Load<Texture2D>("Textures/Frontend/Medals_Bronze");
            medalImages[2] = content.Load<Texture2D>("Textures/Frontend/Medals_Silver");
            medalImages[3] = content.Load<Texture2D>("Textures/Frontend/Medals_Gold");
            medalImages[4] = content.Load<Texture2D>("Textures/Frontend/Medals_Platinum");
            buttonAImage = content.Load<Texture2D>("Textures/Buttons/48/button_a");
            buttonXImage = content.Load<Texture2D>("Textures/Buttons/48/button_x");
        }

        /// <summary>
        /// Call between matches. The next Show then treats the standings as empty: it hides the
        /// summary line (unless no one has scored) and records any positive top total as the new
        /// lead.
        /// </summary>
        public void Reset()
        {
            previousPlayer = -1;
            previousWinningPlayer = -1;
            previousHighestScore = -1;
        }

        /// <summary>
        /// Called after each finished turn. The updateInfo arrays are indexed by player number and
        /// need at least NumberOfPlayers entries. shortEventName is passed to the highscore medal
        /// lookup and may be null, which skips the single-player panels.
        /// </summary>
        public void Show(HUDUpdateInfo updateInfo, string shortEventName)
        {
            // Starts below a zero total, so the first counted player with a total of zero or more
            // becomes the provisional leader.
            int highestScoreIndex = -1;
            long highestScore = -1;

            tiedPlayers.Clear();

            for (int i = 0; i < GamerManager.Instance.NumberOfPlayers; ++i)
            {
                // Each player gets a row, but the row is visible only when showPostGameScores is
                // set.
                completionNames[i].Visible = updateInfo.showPostGameScores;
                completionNames[i].Text = updateInfo.multiPlayerNames[i];
                challengeScores[i].Visible = updateInfo.showPostGameScores;
                // Zero or negative values show as a dash; positive values come from the IntStrings
                // lookup keyed by the value itself.
                if (updateInfo.multiPlayerScores[i] > 0)
                {
                    challengeScores[i].Text = (StringManager.Instance.IntStrings[updateInfo.multiPlayerScores[i]]);
                }
                else
                {
                    challengeScores[i].Text = ("   -   ");
                }
                bonusScores[i].Visible = updateInfo.showPostGameScores;
                if (updateInfo.multiPlayerBonusScores[i] > 0)
                {
                    bonusScores[i].Text = (StringManager.Instance.IntStrings[updateInfo.multiPlayerBonusScores[i]]);
                }
                else
                {
                    bonusScores[i].Text = ("   -   ");
                }
                // The total is score plus bonus, for example 31500 + 1000 = 32500.
                long total = updateInfo.multiPlayerScores[i] + updateInfo.multiPlayerBonusScores[i];
                totalScores[i].Visible = updateInfo.showPostGameScores;
                if (total > 0)
                {
                    totalScores[i].Text = (StringManager.Instance.IntStrings[total]);
                }
                else
                {
                    totalScores[i].Text = ("   -   ");
                }

                // Only players up to CurrentPlayer have played, so later rows are shown but never
                // compete for the lead. The strict > keeps the lowest index among equal totals:
                // totals 800 and 800 give index 0.
                if (i <= GamerManager.Instance.CurrentPlayer && total > highestScore)
                {
                    highestScore = total;
                    highestScoreIndex = i;
                }
            }

            // Add the currently tied players to the list
            for (int i = 0; i <= GamerManager.Instance.CurrentPlayer; ++i)
            {
                // Every played player whose total equals the top is collected, the leader
                // included, so a Count above 1 means a tie.
                long total = updateInfo.multiPlayerScores[i] + updateInfo.multiPlayerBonusScores[i];
                if (total == highestScore)
                {
                    tiedPlayers.Add(updateInfo.multiPlayerNames[i]);
                }
            }

            // Rows past the player count are hidden, so a smaller match after a larger one shows
            // no leftover rows.
            for (int i = GamerManager.Instance.NumberOfPlayers; i < completionNames.Length; ++i)
            {
                completionNames[i].Visible = false;
                challengeScores[i].Visible = false;
                bonusScores[i].Visible = false;
                totalScores[i].Visible = false;
            }

            // The background and headings follow the same flag as the rows.
            background.Visible = updateInfo.showPostGameScores;
            title.Visible = updateInfo.showPostGameScores;
            nameTitle.Visible = updateInfo.showPostGameScores;
            scoreTitle.Visible = updateInfo.showPostGameScores;
            bonusTitle.Visible = updateInfo.showPostGameScores;
            totalTitle.Visible = updateInfo.showPostGameScores;

            // The single-player panels need an event name; without one, neither the panels nor the
            // summary are touched.
            if (GamerManager.Instance.SinglePlayer && shortEventName != null)
            {
                // In single-player only player 0's total counts.
                long score = updateInfo.multiPlayerScores[0] + updateInfo.multiPlayerBonusScores[0];

                // Both results are used with + 1 as an index into five-entry arrays, so the lookup
                // must return a value from -1 to 3.
                int medal = HighscoreComponent.Instance.GetCurrentMedal(shortEventName, score);
                int previousMedal = HighscoreComponent.Instance.GetCurrentMedal(shortEventName, updateInfo.previousScore);

                // The N format with zero decimal digits groups thousands without a fraction, so
                // 12345 becomes 12,345.
                NumberFormatInfo numberNoDecimalFormat = (new CultureInfo("en-US")).NumberFormat;
                numberNoDecimalFormat.NumberDecimalDigits = 0;

                if (score > 0)
                {
                    thisRunScore.Text = score.ToString("N", numberNoDecimalFormat);
                }
                else
                {
                    thisRunScore.Text = "-";
                }

                thisRunMedal.Texture = medalImages[medal + 1];
                thisRunMedalName.Text = medalText[medal + 1];

                thisRunBackground.Visible = true;
                thisRunTitle.Visible = true;
                thisRunMedal.Visible = true;
                thisRunScore.Visible = true;
                thisRunMedalName.Visible = true;

                // A previous best of zero or less shows as a dash, the same as an empty current
                // run.
                if (updateInfo.previousScore > 0)
                {
                    previousBestScore.Text = updateInfo.previousScore.ToString("N", numberNoDecimalFormat);
                }
                else
                {
                    previousBestScore.Text = "-";
                }

                previousBestMedal.Texture = medalImages[previousMedal + 1];
                previousBestMedalName.Text = medalText[previousMedal + 1];

                previousBestBackground.Visible = true;
                previousBestTitle.Visible = true;
                previousBestMedal.Visible = true;
                previousBestScore.Visible = true;
                previousBestMedalName.Visible = true;
            }

            
            else if (!GamerManager.Instance.SinglePlayer)
            {
                // Score summary message
                {
                    // The summary stays hidden on the first summarised turn of a match, because
                    // previousPlayer is -1 until the end of this block, unless the no-score case
                    // below shows it.
                    if (previousPlayer == -1)
                    {
                        summaryMessage.Visible = false;
                    }
                    else
                    {
                        summaryMessage.Visible = updateInfo.showPostGameScores;
                    }
                    // The branches are checked in priority order: the top total is zero, the top
                    // total is strictly higher than before, the top is tied, or the earlier leader
                    // is restated. In a three-player match with totals 500 then 700, turn two says
                    // player 2 has taken the lead; with 500 then 500 it gives the tie text.
                    if (highestScore == 0)
                    {
                        summaryMessage.Text = "No score";
                        summaryMessage.Visible = updateInfo.showPostGameScores;
                    }
                    else if (highestScore > previousHighestScore)
                    {
                        // Setting Text resets the builder to the name, the suffix is appended in
                        // place, and CalculateSize follows each such edit. The leader and top
                        // total are stored only here, so they change only when the top total
                        // strictly rises.
                        summaryMessage.Text = updateInfo.multiPlayerNames[highestScoreIndex];
                        summaryMessage.TextBuilder.Append(" has taken the lead");
                        summaryMessage.CalculateSize();
                        previousHighestScore = highestScore;
                        previousWinningPlayer = highestScoreIndex;
                    }
                    else if (tiedPlayers.Count > 1)
                    {
                        // The tie text joins names with commas and a final "and". For three names
                        // the loop appends ", " after the first, " and " after the second and "
                        // tied" after the last, giving "A, B and C tied"; two names give "A and B
                        // tied".
                        summaryMessage.TextBuilder.Remove(0, summaryMessage.TextBuilder.Length);
                        for (int i = 0; i < tiedPlayers.Count; ++i)
                        {
                            summaryMessage.TextBuilder.Append(tiedPlayers[i]);
                            if (i == tiedPlayers.Count - 2)
                            {
                                summaryMessage.TextBuilder.Append(" and ");
                            }
                            else if (i == tiedPlayers.Count - 1)
                            {
                                summaryMessage.TextBuilder.Append(" tied");
                            }
                            else
                            {
                                summaryMessage.TextBuilder.Append(", ");
                            }
                        }
                        summaryMessage.CalculateSize();
                    }
                    else if (previousWinningPlayer >= 0 && previousWinningPlayer < GamerManager.Instance.NumberOfPlayers)
                    {
                        summaryMessage.Text = updateInfo.multiPlayerNames[previousWinningPlayer];
                        summaryMessage.TextBuilder.Append(" retains the lead");
                        summaryMessage.CalculateSize();
                    }

                    // On the last player's turn, a single recorded leader replaces any line chosen
                    // above with the winner message; a tie at the top keeps the tie text.
                    if (GamerManager.Instance.CurrentPlayer >= GamerManager.Instance.NumberOfPlayers - 1 &&
                        previousWinningPlayer >= 0 && previousWinningPlayer < GamerManager.Instance.NumberOfPlayers && tiedPlayers.Count <= 1)
                    {
                        summaryMessage.Text = "Congratulations ";
                        summaryMessage.TextBuilder.Append(updateInfo.multiPlayerNames[previousWinningPlayer]);
                        summaryMessage.TextBuilder.Append(", you are the winner!");
                        summaryMessage.CalculateSize();
                    }

                    // Recorded last, so the next call knows a turn has already been summarised.
                    previousPlayer = GamerManager.Instance.CurrentPlayer;
                }
            }

            // After the last player's turn the screen offers Return to Menu and Restart instead of
            // handing over to another player.
            if (GamerManager.Instance.CurrentPlayer >= GamerManager.Instance.NumberOfPlayers - 1)
            {
                continueMessage.Visible = true;
                nextPlayerMessage.Visible = false;
                retryMessage.Visible = true;

                PlayerIndex cont = GamerManager.Instance.CurrentPlayerController;
            }
            else
            {
                if (!GamerManager.Instance.SinglePlayer)
                {
                    retryMessage.Visible = false;
                    // In multiplayer the prompt names the next player, so a next player named
                    // Player 2 gives "Player 2 Start".
                    nextPlayerMessage.Text = updateInfo.multiPlayerNames[GamerManager.Instance.CurrentPlayer + 1];
                    nextPlayerMessage.TextBuilder.Append(" Start");
                    nextPlayerMessage.CalculateSize();
                    nextPlayerMessage.Visible = true;
                    nextPlayerMessagePosition = nextPlayerMessage.StaticGlobalPosition;

                    PlayerIndex cont = GamerManager.Instance.NextPlayerController;
                }
                continueMessage.Visible = false;
            }

            // A visible prompt is drawn 20 pixels right of its stored position, with its button 32
            // pixels left of that and 6 up: a prompt stored at X 640 moves to 660 and its button
            // to 628. Return to Menu gets button A before the next-player prompt does; when
            // neither is shown, A is hidden.
            if (continueMessage.Visible)
            {
                Vector2 position = continueMessagePosition;
                position.X += 20;
                continueMessage.StaticGlobalPosition = position;
                buttonA.SetArea(new Rectangle((int)position.X - BUTTON_WIDTH/2 - BUTTON_HORIZONTAL_SEPARATE, (int)position.Y - BUTTON_VERTICAL_OFFSET, buttonA.Rect.Width, buttonA.Rect.Height));
                buttonA.Visible = true;
            }
            else if (nextPlayerMessage.Visible)
            {
                Vector2 position = nextPlayerMessagePosition;
                position.X += 20;
                nextPlayerMessage.StaticGlobalPosition = position;
                buttonA.SetArea(new Rectangle((int)position.X - BUTTON_WIDTH/2 - BUTTON_HORIZONTAL_SEPARATE, (int)position.Y - BUTTON_VERTICAL_OFFSET, buttonA.Rect.Width, buttonA.Rect.Height));
                buttonA.Visible = true;
            }
            else
            {
                buttonA.Visible = false;
            }

            // Restart pairs with button X, using the same offsets from its own stored position.
            if (retryMessage.Visible)
            {
                Vector2 position = retryMessagePosition;
                position.X += 20;
                retryMessage.StaticGlobalPosition = position;
                buttonX.SetArea(new Rectangle((int)position.X - BUTTON_WIDTH/2 - BUTTON_HORIZONTAL_SEPARATE, (int)position.Y - BUTTON_VERTICAL_OFFSET, buttonA.Rect.Width, buttonA.Rect.Height));
                buttonX.Visible = true;
            }
            else
            {
                buttonX.Visible = false;
            }
        }

        /// <summary>
        /// Nothing changes per frame; all visible state is set by Show.
        /// </summary>
        public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
        }
    }
}
