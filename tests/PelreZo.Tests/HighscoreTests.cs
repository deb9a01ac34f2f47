/*
 * Checks HighscoreComponent both inside a running game and on its own.
 * ANewScoreIsKeptAfterARestart runs two GameDriver sessions over one fresh temporary folder, so
 * the second session can only see what the first one stored. The other facts build a component
 * directly with NewComponent and call its query methods without ticking any game. That component
 * has one medal event, three default global scores and a 0..99999 range. GamerManager is recreated
 * each time so that player 0's name is known.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// The highscore service: scores kept across launches, medals, next rivals, the ranked tables and the score range.
    /// </summary>
    public class HighscoreTests
    {
        /// <summary>
        /// A component set up as PelreZo sets up Ring Rush at Razor Tooth Cove (medals, default scores, 0..99999),
        /// with player one as the single player.
        /// </summary>
        static HighscoreComponent NewComponent()
        {
            GamerManager.CreateInstance(PlayerIndex.One);
            Dictionary<string, List<int>> medals = new Dictionary<string, List<int>>();
            // The thresholds ascend. GetCurrentMedal returns the index of the highest one reached,
            // or -1 below the first. GetScoreForNextMedal returns the next threshold, or -1 once
            // the last is reached.
            medals.Add("RRRT", new List<int>(new int[] { 10000, 20000, 30000, 42000 }));
            List<Highscore> defaults = new List<Highscore>();
            defaults.Add(Score("Glider One", 41871));
            defaults.Add(Score("Sky Runner", 43772));
            defaults.Add(Score("wind rider", 39670));
            // The last two arguments are the score range; the clamping fact shows 150000 stored as
            // 99999 and -5 as 0.
            return new HighscoreComponent(new Game(), new NetworkSessionProperties(), new string[] { "RRRT" }, medals, defaults, 0L, 99999L);
        }

        static Highscore Score(string gamer, long score)
        {
            Highscore highscore = new Highscore();
            // Ranks start at -1; the ranked-table fact expects the component to number them 1 to 4
            // itself.
            highscore.Rank = -1;
            highscore.Gamer = gamer;
            highscore.Score = score;
            highscore.EventName = "RRRT";
            highscore.IsGlobal = true;
            return highscore;
        }

        /// <summary>
        /// Runs the game until the main menu has enabled the highscore component, which then loads the scores.
        /// </summary>
        static void ToScoresLoaded(GameDriver driver)
        {
            driver.ToMainMenu();
            driver.TickUntil(delegate() { return HighscoreComponent.Instance.Enabled; }, 120, "highscores enabled");
            // One frame after Enabled turns true lets the component's update load the stored
            // scores before the test reads them.
            driver.Tick(1);
        }

        [Fact]
        public void ANewScoreIsKeptAfterARestart()
        {
            // A new GUID folder keeps files from earlier runs out, which the Assert.Single below
            // depends on.
            string folder = Path.Combine(Path.GetTempPath(), "PelreZoTests", Guid.NewGuid().ToString("N"));
            string gamer;
            using (GameDriver driver = new GameDriver(folder))
            {
                ToScoresLoaded(driver);
                gamer = GamerManager.Instance.NameFromPlayer(0);
                HighscoreComponent.Instance.SetNewScore(0, 12345, "RRRT");
                // One frame runs after the new score and before disposal; the second session sees
                // only what reached the folder.
                driver.Tick(1);
            }

            using (GameDriver driver = new GameDriver(folder))
            {
                ToScoresLoaded(driver);
                List<Highscore> local = HighscoreComponent.Instance.GetLocalHighscores("RRRT");
                // The defaults are global scores only, so the local table holds just the score
                // saved in the first session.
                Assert.Single(local);
                Assert.Equal(gamer, local[0].Gamer);
                Assert.Equal(12345L, local[0].Score);
                Assert.Equal(12345L, HighscoreComponent.Instance.GetPlayerScore("RRRT", 0).Score);
            }
        }

        [Fact]
        public void MedalsAndTheNextMedalChangeExactlyAtTheThresholds()
        {
            HighscoreComponent scores = NewComponent();

            // Worked through the thresholds: 9999 gives -1 with 10000 next, 10000 gives medal 0,
            // 41999 gives medal 2 with 42000 next, and 42000 gives the last medal, 3, with no next
            // medal.
            Assert.Equal(-1, scores.GetCurrentMedal("RRRT", 9999));
            Assert.Equal(10000L, scores.GetScoreForNextMedal("RRRT", 9999));
            Assert.Equal(0, scores.GetCurrentMedal("RRRT", 10000));
            Assert.Equal(20000L, scores.GetScoreForNextMedal("RRRT", 10000));
            Assert.Equal(2, scores.GetCurrentMedal("RRRT", 41999));
            Assert.Equal(42000L, scores.GetScoreForNextMedal("RRRT", 41999));
            Assert.Equal(3, scores.GetCurrentMedal("RRRT", 42000));
            Assert.Equal(-1L, scores.GetScoreForNextMedal("RRRT", 42000));
        }

        [Fact]
        public void TheNextRivalIsTheLowestScoreStrictlyAbove()
        {
            HighscoreComponent scores = NewComponent();
            scores.SetNewScore(0, 20000, "RRRT");

            // The next rival is strictly above the score. At 19999 it is the local 20000, and at
            // 20000 there is none. Globally, 20000 leads to 39670, 39670 leads to 41871, and the
            // top score of 43772 has no rival. An event the component does not know gives null.
            Assert.Equal(20000L, scores.GetNextLocal("RRRT", 19999).Score);
            Assert.Null(scores.GetNextLocal("RRRT", 20000));
            Assert.Equal("wind rider", scores.GetNextGlobal("RRRT", 20000).Gamer);
            Assert.Equal("Glider One", scores.GetNextGlobal("RRRT", 39670).Gamer);
            Assert.Null(scores.GetNextGlobal("RRRT", 43772));
            Assert.Null(scores.GetNextGlobal("DERT", 0));
        }

        [Fact]
        public void ScoresAreClampedAndTheGlobalTableIsBestFirstAndRanked()
        {
            HighscoreComponent scores = NewComponent();
            string gamer = GamerManager.Instance.NameFromPlayer(0);
            // The 150000 score is clamped to 99999. The later 500 does not displace it, so the
            // player appears once in the global table.
            scores.SetNewScore(0, 150000, "RRRT");
            scores.SetNewScore(0, 500, "RRRT");
            // RRCT was not among the component's events, yet it still gets a local table; the -5
            // score is clamped up to the minimum of 0.
            scores.SetNewScore(0, -5, "RRCT");

            List<Highscore> table = scores.GetGlobalHighscores("RRRT");
            // The table is sorted best first: the clamped 99999, then 43772, 41871 and 39670,
            // ranked 1 to 4.
            Assert.Equal(new string[] { gamer, "Sky Runner", "Glider One", "wind rider" },
                table.ConvertAll(delegate(Highscore h) { return h.Gamer; }).ToArray());
            Assert.Equal(new long[] { 99999, 43772, 41871, 39670 },
                table.ConvertAll(delegate(Highscore h) { return h.Score; }).ToArray());
            Assert.Equal(new int[] { 1, 2, 3, 4 }, table.ConvertAll(delegate(Highscore h) { return h.Rank; }).ToArray());
            Assert.Equal(0L, scores.GetLocalHighscores("RRCT")[0].Score);
        }
    }
}
