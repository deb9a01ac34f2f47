/*
 * Plays game modes end to end through GameDriver with the full version on, setting
 * Guide.SimulateTrialMode to false. A simple autopilot steers the glider: FlyToward sets pad One's
 * left stick for one frame, Collect repeats it until an item is taken, and LandingMiss predicts
 * where a released crate would come down. Private fields of screens and challenges are read with
 * GameDriver.Field, and Score adds a challenge's score to its bank. The last two facts skip the
 * game loop and build a Crate, Platform and rigid bodies directly through CollisionManager,
 * removing the bodies in finally because the collision manager is shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Haiku.Engine;
using Jitter.Dynamics;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PelreZo.Gameplay;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// Delivery Dash, Star Smash, the hot-seat multiplayer round and the scoreboards, unlocked and
    /// played from the menus in Razor Tooth Cove; then the delivery bands they score by and how long
    /// a crate at rest stays in sight.
    /// </summary>
    public class ModeTests
    {
        [Fact]
        public void DeliveryDashCrateReleasedOverThePlatformComesToRestOnItAndScores()
        {
            using (GameDriver driver = new GameDriver())
            {
                Guide.SimulateTrialMode = false;
                // Challenge 1 is Delivery Dash, and challenge 2 below is Star Smash.
                GameplayScreen screen = driver.StartChallenge(1);
                Glider glider = (Glider)GameDriver.Field(screen, "glider");
                BaseChallenge delivery = ChallengeManager.Instance.CurrentChallenge;
                Platform platform = ((List<Platform>)GameDriver.Field(delivery, "platforms"))[0];
                Crate crate = ((List<Crate>)GameDriver.Field(delivery, "crates"))[0];
                // The crate starts hanging from the glider; the test waits up to 150 ticks for the
                // countdown to end.
                driver.TickUntil(delegate() { return delivery.CurrentState == ChallengeState.InProgress; }, 150, "the countdown");
                Assert.True(crate.AttachedToGlider);

                // Release when the crate's fall would end near the platform's centre.
                float lastMiss = float.MaxValue;
                driver.TickUntil(delegate()
                {
                    float miss = LandingMiss(glider, platform);
                    // Release when the predicted miss is under 15% of the platform's X scale,
                    // which is its radius for the uniform scale used here. Also release when the
                    // miss has just begun to grow after a frame under 50%, since the closest pass
                    // has then gone by. With radius 30, that is a miss under 4.5, or a miss rising
                    // after one under 15.
                    bool release = crate.AttachedToGlider && (miss < 0.15f * platform.Transform.M11 || (miss > lastMiss && lastMiss < 0.5f * platform.Transform.M11));
                    lastMiss = miss;
                    // The glider flies 15 above the platform top, and A is held only on the
                    // release frame.
                    FlyToward(driver, glider, platform.Position, platform.PlatformTop + 15.0f, release);
                    return platform.ReceivedCrate;
                }, 900, "a delivery");

                Assert.False(crate.AttachedToGlider);
                Assert.False(crate.IsActive);
                // The resting centre is the platform centre's Y plus 0.2 of its Y scale plus 0.5
                // for the crate. For NewPlatform that is 200 + 6 + 0.5 = 206.5.
                Assert.Equal(platform.Position.Y + 0.2f * platform.Transform.M22 + 0.5f, crate.Position.Y, 3);
                Assert.True(Score(delivery) > 0);
                // A delivery scores without ending the challenge.
                Assert.Equal(ChallengeState.InProgress, delivery.CurrentState);
            }
        }

        [Fact]
        public void StarSmashStarsScoreWithTheRisingMultiplierAndAClockAddsThirtySeconds()
        {
            using (GameDriver driver = new GameDriver())
            {
                Guide.SimulateTrialMode = false;
                GameplayScreen screen = driver.StartChallenge(2);
                Glider glider = (Glider)GameDriver.Field(screen, "glider");
                BaseChallenge collector = ChallengeManager.Instance.CurrentChallenge;
                List<Star> stars = (List<Star>)GameDriver.Field(collector, "stars");
                Clock clock = ((List<Clock>)GameDriver.Field(collector, "clocks"))[0];

                Collect(driver, glider, stars[0].Position, delegate() { return !stars[0].Visible; });
                // The first bronze star is worth 50 at the starting multiplier.
                Assert.Equal(50, Score(collector));

                Collect(driver, glider, clock.Position, delegate() { return !clock.Visible; });
                // The clock's 30 seconds may sit in timeLimit or timeAddedBank, so the two are
                // summed against 180 + 30.
                Assert.Equal(180.0f + 30.0f, (float)GameDriver.Field(collector, "timeLimit") + (float)GameDriver.Field(collector, "timeAddedBank"), 3);

                // The second bronze star is worth 50 at the multiplier of 1.02 the first one left.
                Collect(driver, glider, stars[1].Position, delegate() { return !stars[1].Visible; });
                // 50 times 1.02 gives 51.
                Assert.Equal(50 + 51, Score(collector));
            }
        }

        [Fact]
        public void TwoPlayersSharingOnePadFlyStarSmashInTurnAndBothScoresAreSaved()
        {
            using (GameDriver driver = new GameDriver())
            {
                Guide.SimulateTrialMode = false;
                driver.ToMainMenu();
                driver.Choose("Multiplayer");
                driver.WaitFor<MultiplayerMenuScreen>();
                // Two players; the first A on the unsigned pad offers sign-in, then each A binds a slot.
                driver.Press(Buttons.A);
                driver.Press(Buttons.A);
                driver.Press(Buttons.A);
                driver.Press(Buttons.A);
                driver.WaitFor<EventSelectMenuScreen>();
                // Two Downs reach the third event; its scores are later saved under CORT.
                driver.Press(Buttons.DPadDown);
                driver.Press(Buttons.DPadDown);
                driver.Press(Buttons.A);
                driver.WaitFor<LevelSelectMenuScreen>();
                driver.Press(Buttons.A);
                GameplayScreen screen = driver.WaitFor<GameplayScreen>();
                Assert.Equal(2, GamerManager.Instance.NumberOfPlayers);

                // Player one takes a bronze star and dives into the ground; player two takes two.
                for (int player = 0; player < 2; player++)
                {
                    Glider glider = (Glider)GameDriver.Field(screen, "glider");
                    BaseChallenge collector = ChallengeManager.Instance.CurrentChallenge;
                    List<Star> stars = (List<Star>)GameDriver.Field(collector, "stars");
                    // Turns go in order, so the current player matches the loop index.
                    Assert.Equal(player, GamerManager.Instance.CurrentPlayer);
                    // Player 0 takes star 0, scoring 50. Player 1 takes stars 0 and 1, scoring 50
                    // + 51 = 101.
                    for (int star = 0; star <= player; star++)
                    {
                        Star target = stars[star];
                        Collect(driver, glider, target.Position, delegate() { return !target.Visible; });
                    }
                    driver.TickUntil(delegate()
                    {
                        // A stick Y of +1 points the nose down; FlyToward likewise pushes Y
                        // positive when the glider is above its target height.
                        GameDriver.Hold(new Vector2(0, 1), Vector2.Zero, 0, 0);
                        driver.Tick(1);
                        return collector.CurrentState == ChallengeState.Failed;
                    }, 600, "a crash");
                    GameDriver.Hold();
                    driver.Tick(30);
                    if (player == 0)
                    {
                        // After the first crash, the round waits for the second player's start
                        // prompt to be confirmed with A.
                        Assert.Contains("Player - 2 Start", SpriteBatch.FrameText);
                        driver.Press(Buttons.A);
                        driver.WaitFor<GameplayScreen>();
                    }
                }

                Assert.Contains("Congratulations Player - 2, you are the winner!", SpriteBatch.FrameText);
                Assert.Equal(50, HighscoreComponent.Instance.GetPlayerScore("CORT", 0).Score);
                Assert.Equal(101, HighscoreComponent.Instance.GetPlayerScore("CORT", 1).Score);
                driver.Press(Buttons.A);
                driver.WaitFor<EventSelectMenuScreen>();
                // Each local score is saved as "name;score;event" in local_scores.dat under
                // "PelreZo Storage" in the storage folder.
                string saved = File.ReadAllText(Path.Combine(driver.StorageFolder, "PelreZo Storage", "local_scores.dat"));
                Assert.Contains("Player - 1;50;CORT", saved);
                Assert.Contains("Player - 2;101;CORT", saved);
            }
        }

        [Fact]
        public void ScoreboardsListTheSavedLocalScoresAndFindMeTurnsToThePlayersPage()
        {
            string folder = Path.Combine(Path.GetTempPath(), "PelreZoTests", Guid.NewGuid().ToString("N"));
            // The file holds 20 rivals, from 29900 down to 28000 in steps of 100, then Player - 1
            // at 1234. The player is therefore the 21st entry and ends up on the second of two
            // pages.
            Directory.CreateDirectory(Path.Combine(folder, "PelreZo Storage"));
            string saved = "";
            for (int i = 1; i <= 20; i++)
            {
                saved += Encode("Rival " + i, 30000 - i * 100, "DECT");
            }
            saved += Encode("Player - 1", 1234, "DECT");
            File.WriteAllText(Path.Combine(folder, "PelreZo Storage", "local_scores.dat"), saved);

            using (GameDriver driver = new GameDriver(folder))
            {
                Guide.SimulateTrialMode = false;
                driver.ToMainMenu();
                driver.Tick(90);
                driver.Choose("Scoreboards");
                driver.WaitFor<ScoreboardsMenuScreen>();
                // The scoreboard opens on Ring Rush, where the default global score by Glider One
                // shows.
                Assert.Contains("Ring Rush", SpriteBatch.FrameText);
                Assert.Contains("Glider One", SpriteBatch.FrameText);

                // Event Delivery Dash, world Capricorn's Throne, filter Local.
                driver.Press(Buttons.DPadRight);
                driver.Press(Buttons.DPadDown);
                driver.Press(Buttons.DPadRight);
                driver.Press(Buttons.DPadDown);
                driver.Press(Buttons.DPadRight);
                Assert.Contains("Delivery Dash", SpriteBatch.FrameText);
                Assert.Contains("Capricorn's Throne", SpriteBatch.FrameText);
                Assert.Contains("Local", SpriteBatch.FrameText);
                Assert.Contains("1 / 2", SpriteBatch.FrameText);
                Assert.Contains("Rival 1", SpriteBatch.FrameText);
                Assert.DoesNotContain("Player - 1", SpriteBatch.FrameText);

                // X, which turns to the player's page, jumps to page 2, where Player - 1's 1234 is
                // listed.
                driver.Press(Buttons.X);
                Assert.Contains("2 / 2", SpriteBatch.FrameText);
                Assert.Contains("Player - 1", SpriteBatch.FrameText);
                Assert.Contains("1234", SpriteBatch.FrameText);
            }
        }

        [Fact]
        public void DeliveryPointsFallInBandsWithTheRestingCratesDistanceFromThePlatformCentre()
        {
            // Crate.LoadCollisionContent takes a glider body and a camera body; plain unit cubes
            // serve here, and every body is removed in finally.
            RigidBody gliderBody = CollisionManager.Instance.CreateCubeRigidBody(1.0f);
            RigidBody cameraBody = CollisionManager.Instance.CreateCubeRigidBody(1.0f);
            Crate crate = new Crate(0, 0);
            crate.LoadCollisionContent(gliderBody, cameraBody);
            try
            {
                // Radius 30 and top at 206; a resting crate's base sinks a few hundredths into it.
                Assert.Equal(4000, Deliver(NewPlatform(), crate, gliderBody, 0.0f, 206.47f));
                // A fraction of 0.1 puts the crate 3 units east, at x 103. The points fall in
                // bands: about 3375 at 0.1, 1750 at 0.235, 875 at 0.46 and 275 at 0.805. At 1.05
                // the crate is beyond the radius and scores 0.
                Assert.InRange(Deliver(NewPlatform(), crate, gliderBody, 0.1f, 206.47f), 3374, 3376);
                Assert.InRange(Deliver(NewPlatform(), crate, gliderBody, 0.235f, 206.47f), 1749, 1751);
                Assert.InRange(Deliver(NewPlatform(), crate, gliderBody, 0.46f, 206.47f), 874, 876);
                Assert.InRange(Deliver(NewPlatform(), crate, gliderBody, 0.805f, 206.47f), 274, 276);
                Assert.Equal(0, Deliver(NewPlatform(), crate, gliderBody, 1.05f, 206.47f));
                // A centre at 208.5 is 2 above the 206.5 resting height, so the crate is not on
                // the platform and scores 0.
                Assert.Equal(0, Deliver(NewPlatform(), crate, gliderBody, 0.0f, 208.5f));

                // A platform takes one crate only.
                Platform platform = NewPlatform();
                Assert.Equal(4000, Deliver(platform, crate, gliderBody, 0.0f, 206.5f));
                // The same platform judges the same crate a second time and gives 0.
                Assert.Equal(0, Deliver(platform, crate, gliderBody, 0.0f, 206.5f));
            }
            finally
            {
                crate.Unload();
                CollisionManager.Instance.RemoveRigidBody(gliderBody);
                CollisionManager.Instance.RemoveRigidBody(cameraBody);
            }
        }

        [Fact]
        public void ACrateThatThePhysicsPutsToSleepStaysInSightForSixSeconds()
        {
            RigidBody gliderBody = CollisionManager.Instance.CreateCubeRigidBody(1.0f);
            RigidBody cameraBody = CollisionManager.Instance.CreateCubeRigidBody(1.0f);
            RigidBody ground = CollisionManager.Instance.CreateCubeRigidBody(20.0f);
            ground.IsStatic = true;
            ground.Position = new JVector(0.0f, 100.0f, 0.0f);
            Crate crate = new Crate(0, 0);
            crate.LoadCollisionContent(gliderBody, cameraBody);
            try
            {
                // Dropped onto the ground, where the physics engine puts it to sleep by itself.
                Matrix drop = Matrix.CreateTranslation(new Vector3(0.0f, 113.0f, 0.0f));
                crate.Attach(gliderBody, drop);
                // Release must accept the drop; the crate is then left to the physics alone.
                Assert.True(crate.Release(GameDriver.Elapsed(1.0 / 30.0), drop, Vector3.Zero));
                int frames = 0;
                // Up to 600 physics steps of 1/30 s, or 20 simulated seconds, are allowed for the
                // engine to put the crate to sleep.
                while (crate.IsActive && frames++ < 600)
                {
                    CollisionManager.Instance.Update(1.0f / 30.0f);
                }
                Assert.False(crate.IsActive);
                // The crate is still visible after 5 seconds of updates at rest but hidden after
                // 7, so it disappears somewhere between the two.
                for (int i = 0; i < 5 * 30; i++)
                {
                    crate.Update(GameDriver.Elapsed(1.0 / 30.0), drop);
                }
                Assert.True(crate.Visible);
                for (int i = 0; i < 2 * 30; i++)
                {
                    crate.Update(GameDriver.Elapsed(1.0 / 30.0), drop);
                }
                Assert.False(crate.Visible);
            }
            finally
            {
                crate.Unload();
                CollisionManager.Instance.RemoveRigidBody(gliderBody);
                CollisionManager.Instance.RemoveRigidBody(cameraBody);
                CollisionManager.Instance.RemoveRigidBody(ground);
            }
        }

        static Platform NewPlatform()
        {
            // Scale 30 placed at (100, 200, -50), giving the radius 30 and top 206 that the
            // delivery fact assumes.
            return new Platform(Matrix.CreateScale(30.0f) * Matrix.CreateTranslation(new Vector3(100.0f, 200.0f, -50.0f)), 0, 0);
        }

        /// <summary>
        /// Puts the crate's centre at the given fraction of the radius east of the platform centre
        /// and the given height, and asks the platform to judge it.
        /// </summary>
        static int Deliver(Platform platform, Crate crate, RigidBody gliderBody, float fractionOfRadius, float height)
        {
            // Attach hangs the crate 0.5 below and 0.5 behind the given transform.
            crate.Attach(gliderBody, Matrix.CreateTranslation(new Vector3(100.0f + 30.0f * fractionOfRadius, 0.0f, -50.5f)));
            // The height passed to Deliver is given here, after Attach has placed the crate
            // horizontally.
            crate.OrientFlat(height);
            // Zero elapsed time makes the platform judge the crate where it stands now.
            return platform.CheckCrateDelivery(GameDriver.Elapsed(0.0), crate);
        }

        /// <summary>
        /// Flies toward an item at its height until it is taken.
        /// </summary>
        static void Collect(GameDriver driver, Glider glider, Vector3 item, Func<bool> taken)
        {
            driver.TickUntil(delegate()
            {
                FlyToward(driver, glider, item, item.Y, false);
                return taken();
            }, 900, "an item at " + item);
        }

        /// <summary>
        /// One frame of a plain autopilot: the left stick banks toward the target and pitches toward
        /// the height; A is held for the frame when asked.
        /// </summary>
        static void FlyToward(GameDriver driver, Glider glider, Vector3 target, float height, bool pressA)
        {
            Vector3 v = glider.Velocity;
            float dx = target.X - glider.Position.X;
            float dz = target.Z - glider.Position.Z;
            // Atan2 of the cross and dot products of the horizontal velocity and the direction to
            // the target gives the signed angle between them. For example, velocity (0, 0, 1) with
            // the target at dx 1, dz 0 gives atan2(-1, 0), which is -pi/2.
            float turn = (float)Math.Atan2(v.X * dz - v.Z * dx, v.X * dx + v.Z * dz);
            // Being 10 above the height gives 0.1, and climbing at 10 a second adds 0.3, for a
            // pitch of 0.4.
            float pitch = (glider.Position.Y - height) * 0.01f + v.Y * 0.03f;
            // A gain of 1.5 saturates the bank at a turn of 2/3 radian. Pitch is held between -0.5
            // and 0.6.
            Vector2 stick = new Vector2(MathHelper.Clamp(turn * 1.5f, -1.0f, 1.0f), MathHelper.Clamp(pitch, -0.5f, 0.6f));
            GamePad.SetState(PlayerIndex.One, new GamePadState(stick, Vector2.Zero, 0, 0, pressA ? new Buttons[] { Buttons.A } : new Buttons[0]));
            driver.Tick(1);
        }

        /// <summary>
        /// How far from the platform centre a crate released now would come down: it leaves a
        /// little below the glider at about its velocity and falls under the crates' extra gravity.
        /// </summary>
        static float LandingMiss(Glider glider, Platform platform)
        {
            Vector3 position = glider.Position - new Vector3(0, 1.3f, 0);
            Vector3 velocity = glider.Velocity * 1.05f;
            // Each simulated frame of 1/30 s removes 1.13 of vertical speed and 0.4% of all speed.
            // It stops at the crate's resting centre height, half a unit above PlatformTop, or
            // after 300 frames.
            for (int frame = 0; frame < 300 && position.Y > platform.PlatformTop + 0.5f; frame++)
            {
                velocity.Y -= 1.13f;
                velocity *= 0.996f;
                position += velocity / 30.0f;
            }
            // Only the horizontal miss counts, as the distance in X and Z from the platform
            // centre.
            return new Vector2(position.X - platform.Position.X, position.Z - platform.Position.Z).Length();
        }

        static long Score(BaseChallenge challenge)
        {
            // A challenge's score is split between challengeScore and challengeScoreBank, so the
            // two are added.
            return (long)GameDriver.Field(challenge, "challengeScore") + (long)GameDriver.Field(challenge, "challengeScoreBank");
        }

        static string Encode(string gamer, long score, string eventName)
        {
            Highscore highscore = new Highscore();
            highscore.Gamer = gamer;
            highscore.Score = score;
            highscore.EventName = eventName;
            // Encoded scores are concatenated as they are, which gives the same format the game
            // writes to local_scores.dat.
            return highscore.Encode();
        }
    }
}
