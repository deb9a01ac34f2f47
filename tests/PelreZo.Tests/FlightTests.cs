/*
 * Drives the whole game a frame at a time through GameDriver, reaching each run from the menus and
 * flying it with player one's left stick. Private state such as the glider, the ring list and the
 * HUD info is read by reflection through GameDriver.Field. The steering helpers set the stick from
 * inside a TickUntil condition, so the pad is re-aimed before every frame it runs. Each test owns
 * its own driver in a using block, and disposing that driver removes its screens and restores
 * trial mode for the next test.
 */
using System;
using System.Collections.Generic;
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PelreZo.Gameplay;
using PelreZo.HUD;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// Flying, Ring Rush, Free Flight, the results, the pause menu and the reset screen, reached
    /// from the menus and flown with player one's left stick.
    /// </summary>
    public class FlightTests
    {
        [Fact]
        public void RingRushFlownThroughEveryRingCompletesWithATimeBonusAndSavesTheTotal()
        {
            using (GameDriver driver = new GameDriver())
            {
                GameplayScreen screen = driver.StartChallenge(0);
                Glider glider = GliderOf(screen);
                RingRush rush = (RingRush)ChallengeManager.Instance.CurrentChallenge;
                Vector3 start = glider.Position;

                // The countdown holds the glider at its start until "Fly!" has been shown.
                driver.TickUntil(delegate() { return SpriteBatch.FrameText.Contains("Fly!"); }, 90, "Fly!");
                Assert.Equal(ChallengeState.PreGame, rush.CurrentState);
                Assert.Equal(start, glider.Position);

                // The condition runs before every tick, so FlyTheCourse re-aims the stick each
                // frame. The loop stops on any state other than PreGame or InProgress, so a failed
                // run ends it early and the assert below reports it.
                driver.TickUntil(delegate() { FlyTheCourse(glider, rush); return rush.CurrentState != ChallengeState.PreGame && rush.CurrentState != ChallengeState.InProgress; }, 3000, "the end of the course");

                Assert.Equal(ChallengeState.Completed, rush.CurrentState);
                HUDUpdateInfo info = (HUDUpdateInfo)GameDriver.Field(screen, "hudUpdateInfo");
                // Every ring counted; the 8500 points alone earn no medal, the total with the time bonus does.
                Assert.Equal(6 * 1000 + 10 * 250, info.challengeScore);
                Assert.True(info.bonusScore > 0);
                long total = info.challengeScore + info.bonusScore;
                // The saved score under this key and index must be the sum of the challenge and
                // bonus scores, not the challenge score alone.
                Assert.Equal(total, HighscoreComponent.Instance.GetPlayerScore("RRRT", 0).Score);
                // One more frame lets the results screen draw the total into FrameText.
                driver.Tick(1);
                // "N0" with a fixed en-US culture adds comma group separators, so a total of 12345
                // is looked for as "12,345" whatever the test machine's culture is.
                Assert.Contains(total.ToString("N0", new System.Globalization.CultureInfo("en-US")), SpriteBatch.FrameText);
                Assert.Contains("Bronze Medal", SpriteBatch.FrameText);

                // A returns to the event list, once the trial's offer has been passed with A.
                driver.Press(Buttons.A);
                // The driver runs with simulated trial mode on, so the upsell screen comes between
                // the results and the event list.
                driver.WaitFor<UpsellScreen>();
                driver.Press(Buttons.A);
                driver.WaitFor<EventSelectMenuScreen>();
                Assert.NotNull(driver.Find<MainMenuScreen>());
                // Find skips exiting screens, so a null here means the gameplay screen is gone or
                // on its way out.
                Assert.Null(driver.Find<GameplayScreen>());
            }
        }

        [Fact]
        public void DivingIntoTheGroundCrashesAndFailsTheRunAndXRestartsItFromTheCountdown()
        {
            using (GameDriver driver = new GameDriver())
            {
                GameplayScreen screen = driver.StartChallenge(0);
                Glider glider = GliderOf(screen);
                RingRush rush = (RingRush)ChallengeManager.Instance.CurrentChallenge;
                Vector3 start = glider.Position;
                driver.TickUntil(delegate() { return rush.CurrentState == ChallengeState.InProgress; }, 120, "the run");

                // Stick forward: nose down into the island below the start.
                GameDriver.Hold(new Vector2(0f, 1f), Vector2.Zero, 0f, 0f);
                driver.TickUntil(delegate() { return glider.Crashed; }, 600, "a crash");
                // A height above zero means the crash was on the island, unlike the sea crash in
                // the Free Flight test, which ends at exactly zero.
                Assert.True(glider.Position.Y > 0f);
                Assert.Equal(ChallengeState.Failed, rush.CurrentState);
                GameDriver.Hold();
                driver.Tick(1);
                Assert.Contains("Results", SpriteBatch.FrameText);

                // X restarts: the reset screen, the trial's offer, then the countdown again from the start.
                driver.Press(Buttons.X);
                driver.WaitFor<UpsellScreen>();
                // Find searches the whole stack from the top down, so the reset screen is found
                // even though the upsell screen covers it.
                Assert.NotNull(driver.Find<ResetScreen>());
                driver.Press(Buttons.A);
                driver.WaitFor<GameplayScreen>();
                // The same RingRush object and glider are reused by the restart, so their state is
                // checked directly.
                Assert.Equal(ChallengeState.PreGame, rush.CurrentState);
                Assert.False(glider.Crashed);
                Assert.Equal(start, glider.Position);
            }
        }

        [Fact]
        public void FreeFlightRunsWithoutATimerUntilTheGliderCrashesIntoTheSea()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                // Trial mode is turned off for this test only; Dispose sets it back to true.
                Guide.SimulateTrialMode = false;
                driver.Tick(1);
                driver.Choose("Free Flight");
                driver.WaitFor<LevelSelectMenuScreen>();
                // A picks the level that is selected when the list opens.
                driver.Press(Buttons.A);
                GameplayScreen screen = driver.WaitFor<GameplayScreen>();
                Glider glider = GliderOf(screen);
                BaseChallenge flight = ChallengeManager.Instance.CurrentChallenge;
                Assert.IsType<FreeFlight>(flight);
                // Free Flight is in progress as soon as its screen is active, with no countdown to
                // wait for.
                Assert.Equal(ChallengeState.InProgress, flight.CurrentState);
                Assert.DoesNotContain("Time Remaining", SpriteBatch.FrameText);

                // Turn back toward the shore behind the start and dive into the sea beyond it.
                Vector3 sea = new Vector3(0f, 0f, 2400f);
                // The glider holds level toward the point until it is past Z 1700, then dives at
                // full stick. It gets 1800 frames to crash.
                driver.TickUntil(delegate() { Steer(glider, sea, glider.Position.Z > 1700f ? 1f : 0f); return glider.Crashed; }, 1800, "a crash");
                Assert.Equal(0f, glider.Position.Y);
                Assert.Equal(ChallengeState.Failed, flight.CurrentState);
                GameDriver.Hold();
                driver.Tick(1);
                Assert.Contains("Return to Menu", SpriteBatch.FrameText);
                // The end screen offers a way back to the menu but is not a results screen.
                Assert.DoesNotContain("Results", SpriteBatch.FrameText);

                // A returns to the Free Flight level list.
                driver.Press(Buttons.A);
                LevelSelectMenuScreen levels = driver.WaitFor<LevelSelectMenuScreen>();
                // The list's private eventType shows it is the Free Flight list, not a challenge
                // list reached through the event menu.
                Assert.Equal("Free Flight", GameDriver.Field(levels, "eventType"));
                Assert.NotNull(driver.Find<MainMenuScreen>());
            }
        }

        [Fact]
        public void StartPausesTheRunWhoseMenuResumesRestartsAndQuitsToTheMainMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                GameplayScreen screen = driver.StartChallenge(0);
                Glider glider = GliderOf(screen);
                RingRush rush = (RingRush)ChallengeManager.Instance.CurrentChallenge;
                Vector3 start = glider.Position;
                driver.TickUntil(delegate() { return rush.CurrentState == ChallengeState.InProgress; }, 120, "the run");

                driver.Press(Buttons.Start);
                driver.WaitFor<PauseMenuScreen>();
                Vector3 held = glider.Position;
                driver.Tick(30);
                // Thirty paused frames leave the glider exactly where it was.
                Assert.Equal(held, glider.Position);
                driver.Choose("Resume Game");
                driver.WaitFor<GameplayScreen>();
                driver.Tick(5);
                // After resuming, five frames are enough for the glider to move.
                Assert.NotEqual(held, glider.Position);
                List<Ring> rings = (List<Ring>)GameDriver.Field(rush, "rings");
                HUDUpdateInfo info = (HUDUpdateInfo)GameDriver.Field(screen, "hudUpdateInfo");
                FlyThrough(driver, glider, rings[0]);
                Assert.Equal(1000, info.trueChallengeScore);

                // Restart Challenge, confirmed: the reset screen puts the run back to its countdown.
                driver.Press(Buttons.Start);
                driver.WaitFor<PauseMenuScreen>();
                driver.Choose("Restart Challenge");
                // Restarting asks for confirmation first, and A accepts.
                driver.WaitFor<MessageBoxScreen>();
                driver.Press(Buttons.A);
                driver.WaitFor<ResetScreen>();
                driver.WaitFor<GameplayScreen>();
                Assert.Equal(ChallengeState.PreGame, rush.CurrentState);
                Assert.Equal(start, glider.Position);
                Assert.Equal(0, info.trueChallengeScore);
                // The restart brings the score back to zero and makes the ring that was flown
                // through active again.
                Assert.True(rings[0].Active);

                driver.Press(Buttons.Start);
                driver.WaitFor<PauseMenuScreen>();
                driver.Choose("Quit Game");
                driver.WaitFor<MessageBoxScreen>();
                driver.Press(Buttons.A);
                driver.WaitFor<MainMenuScreen>();
                // Quitting returns to the main menu with the background screen still below it.
                Assert.NotNull(driver.Find<BackgroundScreen>());
                Assert.Null(driver.Find<GameplayScreen>());
            }
        }

        [Fact]
        public void RingsCountOnlyInCourseOrderAndABonusRingRemovesTheBonusRingsSkipped()
        {
            using (GameDriver driver = new GameDriver())
            {
                GameplayScreen screen = driver.StartChallenge(0);
                Glider glider = GliderOf(screen);
                RingRush rush = (RingRush)ChallengeManager.Instance.CurrentChallenge;
                List<Ring> rings = (List<Ring>)GameDriver.Field(rush, "rings");
                HUDUpdateInfo info = (HUDUpdateInfo)GameDriver.Field(screen, "hudUpdateInfo");
                driver.TickUntil(delegate() { return rush.CurrentState == ChallengeState.InProgress; }, 120, "the run");

                // Course order: CheckpointRing01, Ring02, Ring03, CheckpointRing04...
                FlyThrough(driver, glider, rings[3]);
                // Flying through later rings before the first one gives no ring count and no
                // score.
                FlyThrough(driver, glider, rings[2]);
                Assert.Equal(0, info.challengeRingsCleared);
                Assert.Equal(0, info.trueChallengeScore);

                FlyThrough(driver, glider, rings[0]);
                Assert.Equal(1, info.challengeRingsCleared);
                // The first ring then counts: one ring cleared and 1000 points.
                Assert.Equal(1000, info.trueChallengeScore);

                // Ring03 before Ring02: Ring02 is taken away and no longer counts.
                FlyThrough(driver, glider, rings[2]);
                // Ring03 adds 250 to make 1250, and Ring02, which was skipped, is hidden.
                Assert.Equal(1250, info.trueChallengeScore);
                Assert.False(rings[1].Visible);
                FlyThrough(driver, glider, rings[1]);
                Assert.Equal(1250, info.trueChallengeScore);
                // Ring02 adds nothing after it is hidden, and the cleared count stays at 1 even
                // though Ring03 added score.
                Assert.Equal(1, info.challengeRingsCleared);
            }
        }

        /// <summary>
        /// Puts the glider just short of the ring, moving as it was, and runs two frames.
        /// </summary>
        private static void FlyThrough(GameDriver driver, Glider glider, Ring ring)
        {
            // The glider is put 10 units back along its own direction of travel. With a velocity
            // of (0, 0, -30), it is placed at the ring plus (0, 0, 10), and two frames carry it
            // through. The glider has to be moving, because a zero velocity has no direction to
            // normalize.
            glider.Position = ring.Position - Vector3.Normalize(glider.Velocity) * 10f;
            driver.Tick(2);
        }

        private static Glider GliderOf(GameplayScreen screen)
        {
            return (Glider)GameDriver.Field(screen, "glider");
        }

        /// <summary>
        /// The first ring still to pass in course order, up to the next checkpoint; null past the last.
        /// </summary>
        private static Ring NextRing(RingRush rush)
        {
            List<Ring> rings = (List<Ring>)GameDriver.Field(rush, "rings");
            int[] checkpoints = (int[])GameDriver.Field(rush, "checkpointRingIndices");
            int current = (int)GameDriver.Field(rush, "currentCheckpoint");
            // The scan starts at ring zero and skips rings that are no longer Active, up to and
            // including the current checkpoint's index. Once currentCheckpoint reaches the array's
            // length, the loop does not run at all.
            for (int i = 0; current < checkpoints.Length && i <= checkpoints[current]; i++)
            {
                if (rings[i].Active)
                {
                    return rings[i];
                }
            }
            // Null means no checkpoint is left, or no ring up to the current checkpoint is active.
            return null;
        }

        /// <summary>
        /// Sets the left stick to bank toward the target and to pitch down by dive (-1 up to 1 down).
        /// </summary>
        private static void Steer(Glider glider, Vector3 target, float dive)
        {
            Vector3 toTarget = target - glider.Position;
            // Headings are measured the same way for the velocity and for the target, so a glider
            // moving along -Z has a heading of 0.
            float heading = (float)Math.Atan2(-glider.Velocity.X, -glider.Velocity.Z);
            // WrapAngle keeps the difference within -pi to pi, so the turn goes the shorter way
            // round.
            float turn = MathHelper.WrapAngle((float)Math.Atan2(-toTarget.X, -toTarget.Z) - heading);
            // A turn of 0.2 radians gives a stick X of -0.6. Any error larger than one third of a
            // radian saturates the stick at -1 or 1.
            GameDriver.Hold(new Vector2(MathHelper.Clamp(-3f * turn, -1f, 1f), dive), Vector2.Zero, 0f, 0f);
        }

        /// <summary>
        /// Steers at the next ring in course order and pitches toward its height.
        /// </summary>
        private static void FlyTheCourse(Glider glider, RingRush rush)
        {
            Ring next = NextRing(rush);
            if (next == null)
            {
                // Past the last ring the pad is set back to neutral.
                GameDriver.Hold();
                return;
            }
            // The dive is the height above the ring divided by 50, clamped to between -0.3 and
            // 0.5. Being 20 above gives 0.4, being 40 above is clamped to 0.5, and being 30 below
            // is clamped to -0.3.
            Steer(glider, next.Position, MathHelper.Clamp((glider.Position.Y - next.Position.Y) / 50f, -0.3f, 0.5f));
        }
    }
}
