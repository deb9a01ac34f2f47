using System;
using Haiku.Engine;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelreZo.HUD
{
    /// <summary>
    /// This HUD sub-class will display a panel with the data in the control. It will be collapsable if the user presses
    /// a certain button. This class is called 'target scores' because it displays your target scores for a challenge track.
    /// </summary>
    class HUDTargetScores : HUDPanel
    {
        /// <summary>
        /// Shown on the competitor line when there is neither a higher score nor a next medal to
        /// aim for.
        /// </summary>
        const string noCompetitor = "No Competitor!";
        const string dash = "-";

        // holders for the scores
        Highscore playerScore;
        // the next score higher than the player's score (none if there is none)
        Highscore nextCompetitorScore;
 
        // the controlling player (for who actually owns these scores)
        PlayerIndex controllingPlayer;

        /// <summary>
        /// The first line is your score
        /// </summary>
        HUDPanelLine linePlayerScore;

        /// <summary>
        /// The second line is the next score after you (or where it is not valid) of the next level
        /// i.e. bronze, silver, gold, platinum
        /// </summary>
        HUDPanelLine lineCompetitorScore;

        // the closest next score after a player's score was last checked
        long closestNextScore; 

        /// <summary>
        /// This HUD object updates two values that display the score of the current player
        /// compared to a challenge for that track (bronze, silver, gold, platinum)
        /// </summary>
        public HUDTargetScores(Highscore playerScore, PlayerIndex controllingPlayer)
        {
            // playerScore must not be null; its EventName is used for every lookup and its Score
            // is used to index IntStrings.
            this.playerScore = playerScore;
            this.controllingPlayer = controllingPlayer;

            nextCompetitorScore = null;

            // Initialize builds both lines before UpdateCompetitor writes to them, so this order
            // must be kept.
            Initialize();

            // an extra update will determine how to update this challenge and competitor
            UpdateCompetitor(playerScore.Score);

            // note when the highscores have changed
            HighscoreComponent.Instance.HighscoresChanged += TargetScores_HighscoresChanged;
        }

        public void Unload()
        {
            // This must be called when the panel is dropped, or the highscore component keeps the
            // handler and goes on updating this panel.
            HighscoreComponent.Instance.HighscoresChanged -= TargetScores_HighscoresChanged;
        }

        private void Initialize()
        {
            // this HUD is not the traditional kind and should be aligned this way
            flipTitleAlignment = true;

            // create the title
            title.Text = "Target Scores";
            titleIcon.Texture = null;

            // instantiate the player's line
            int medal = HighscoreComponent.Instance.GetCurrentMedal(playerScore.EventName, playerScore.Score);
            // GetCurrentMedal can give -1 when there is no medal, which is why the icon index has
            // 1 added to it; medalIcons[0] is the no-medal icon.
            linePlayerScore = new HUDPanelLine(new Rectangle(0, 0, 0, 0), HUDIcon.medalIcons[medal + 1], playerScore.Gamer, (playerScore.Score > 0) ? StringManager.Instance.IntStrings[playerScore.Score] : dash, "");
            lines.Add(linePlayerScore);
            AddElement(linePlayerScore);

            // add second line
            string competitorGamertag     = noCompetitor;
            string competitorScoreVal     = dash;

            int competitorMedal = -1;
            if (nextCompetitorScore != null)
            {
                competitorGamertag = nextCompetitorScore.Gamer;
                competitorScoreVal = StringManager.Instance.IntStrings[nextCompetitorScore.Score];
                competitorMedal = HighscoreComponent.Instance.GetCurrentMedal(nextCompetitorScore.EventName, nextCompetitorScore.Score);
            }
            // nextCompetitorScore is always null at this point, so the line first shows the
            // no-competitor text; the UpdateCompetitor call in the constructor fills it in
            // afterwards.
            lineCompetitorScore = new HUDPanelLine(new Rectangle(0, 0, 0, 0), HUDIcon.medalIcons[competitorMedal + 1], competitorGamertag, competitorScoreVal, "");
            lines.Add(lineCompetitorScore);
            AddElement(lineCompetitorScore);

            // collapse downward
            this.HAlign = HAlignment.Right;
            this.VAlign = VAlignment.Bottom;
            collapseDown = true;
            SetWidth(240);

            // Sets the width of this panel (and all of the subclasses) and the height will automatically be set to
            // the number of lines in the list, begin positioning starting at the top right
            SetPosition(HUDManager.Instance.SafeZone.Right, HUDManager.Instance.SafeZone.Bottom);
        }

        public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            // toggle this control when the user presses the specified button
            if (updateInfo.toggleTargetScores)
            {
                ToggleCollapse();
            }

            // update the competitor score
            if (closestNextScore != -1 && updateInfo.trueChallengeScore > closestNextScore)
            {
                UpdateCompetitor(updateInfo.trueChallengeScore);
            }

            base.Update(gameTime, updateInfo);
        }

        /// <summary>
        /// If the highscores have changed, verify that they match our current highscores and update
        /// </summary>
        void TargetScores_HighscoresChanged(HighscoreComponent sender)
        {           
            // check if the highscore for the player has changed
            playerScore = sender.GetPlayerScore(playerScore.EventName, GamerManager.Instance.CurrentPlayer);

            // ensure that this highscore is up to date
            linePlayerScore.Title.Text = playerScore.Gamer;
            linePlayerScore.ValueMajor.Text = (playerScore.Score > 0) ? StringManager.Instance.IntStrings[playerScore.Score] : dash;
            int medal = HighscoreComponent.Instance.GetCurrentMedal(playerScore.EventName, playerScore.Score);
            linePlayerScore.Icon.Texture = HUDIcon.medalIcons[medal + 1];

            // this data may have changed, so update the competitor
            UpdateCompetitor(playerScore.Score); 
        }

        /// <summary>
        /// Sets the player score highscore for the panel
        /// </summary>
        /// <param name="playerScore"></param>
        public void SetPlayerScore(Highscore playerScore)
        {
            // set and update the player line
            this.playerScore = playerScore;
            linePlayerScore.Title.Text = playerScore.Gamer;
            linePlayerScore.ValueMajor.Text = (playerScore.Score > 0) ? StringManager.Instance.IntStrings[playerScore.Score] : dash;
            int medal = HighscoreComponent.Instance.GetCurrentMedal(playerScore.EventName, playerScore.Score);
            linePlayerScore.Icon.Texture = HUDIcon.medalIcons[medal + 1];

            // update the competitor line
            UpdateCompetitor(playerScore.Score);
        }

        /// <summary>
        /// Finds the closest score above the given score among the next medal and the next local, friend and
        /// global highscores, and shows it on the competitor line.
        /// </summary>
        private void UpdateCompetitor(long playersCurrentScore)
        {
            // get the next scores both local and global
            Highscore localScore = HighscoreComponent.Instance.GetNextLocal(playerScore.EventName, playersCurrentScore); 
            // Each candidate is the next score above the player's from one source. -1 from the
            // medal lookup means there is no next medal.
            Highscore friendScore = HighscoreComponent.Instance.GetNextFriend(playerScore.EventName, playersCurrentScore, GamerManager.Instance.CurrentPlayerController);
            Highscore globalScore = HighscoreComponent.Instance.GetNextGlobal(playerScore.EventName, playersCurrentScore);
            closestNextScore = HighscoreComponent.Instance.GetScoreForNextMedal(playerScore.EventName, playersCurrentScore);

            // determine if we were viewing a medal before
            int currentMedalIndex = HighscoreComponent.Instance.GetCurrentMedal(playerScore.EventName, playersCurrentScore);

            nextCompetitorScore = null;

            // check if the local score is closer than the medal
            if (localScore != null && (localScore.Score < closestNextScore || closestNextScore == -1))
            {
                nextCompetitorScore = localScore;
                closestNextScore = localScore.Score;
            }

            // check if the friend score is closer than anything else
            if (friendScore != null && (friendScore.Score < closestNextScore || closestNextScore == -1))
            {
                nextCompetitorScore = friendScore;
                closestNextScore = friendScore.Score;
            }

            // check if the global track is the closest
            if (globalScore != null && (globalScore.Score < closestNextScore || closestNextScore == -1))
            {
                nextCompetitorScore = globalScore;
                closestNextScore = globalScore.Score;
            }

            // check if there is no competitor at all
            if (nextCompetitorScore == null)
            {
                // check if the next score is potentially the next medal
                if ((currentMedalIndex + 1) <= medalText.Length - 1 && (currentMedalIndex + 1) >= 0)
                {
                    lineCompetitorScore.Title.Text = medalText[currentMedalIndex + 1];
                    lineCompetitorScore.ValueMajor.Text = StringManager.Instance.IntStrings[closestNextScore];
                    // The icon index is one more than the medal text index because of the no-medal
                    // icon at 0. For example, holding silver (index 1) shows "Gold Medal" with
                    // medalIcons[3].
                    lineCompetitorScore.Icon.Texture = HUDIcon.medalIcons[currentMedalIndex + 2];
                }
                // otherwise we are no longer competing
                else
                {
                    // closestNextScore stays at -1 here, so Update stops looking for a new
                    // competitor.
                    lineCompetitorScore.Title.Text = noCompetitor;
                    lineCompetitorScore.ValueMajor.Text = dash;
                    lineCompetitorScore.Icon.Texture = HUDIcon.medalIcons[0];
                }
            }
            // update the next competitor
            else
            {
                int newMedalIndex = HighscoreComponent.Instance.GetCurrentMedal(nextCompetitorScore.EventName, nextCompetitorScore.Score);
                lineCompetitorScore.Icon.Texture = HUDIcon.medalIcons[newMedalIndex + 1];
                lineCompetitorScore.Title.Text = nextCompetitorScore.Gamer;
                lineCompetitorScore.ValueMajor.Text = StringManager.Instance.IntStrings[nextCompetitorScore.Score]; 
            }
        }

        private static readonly String[] medalText = new String[] { "Bronze Medal", "Silver Medal", "Gold Medal", "Platinum Medal" };
    }
}
