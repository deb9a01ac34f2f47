/*
 * Runs a delivery challenge in which the player carries crates under the glider and drops them
 * onto target platforms before time runs out. LoadRenderContent adds platform, pillar and crate
 * model instances to the shared instance containers and records their index ranges. LoadContent
 * turns those ranges into Platform and Crate objects, and LoadCollisionContent then builds their
 * physics bodies, so the three must run in that order. Each frame the state handlers attach a free
 * crate, release it on the action button, move crate and platform transforms back into the
 * instance containers, and score crates that come to rest on a platform. The challenge ends when
 * time runs out or every platform has a crate.
 */
using System.Collections.Generic;
using Haiku.Engine;
using PelreZo.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Jitter.Dynamics;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// A challenge where you have to drop crates onto platforms.
    /// </summary>
    internal class Delivery : TimedChallenge
    {
        /// <summary>
        /// Cooldown in seconds after a successful release. For example, a crate released at 10.0 s
        /// means the next crate is not attached before 11.5 s.
        /// </summary>
        private const float MIN_TIME_BETWEEN_RELEASES = 1.5f;
        /// <summary>
        /// Size of the crate pool. Released crates stay in the pool, and a new one can be attached
        /// only while some crate is not Visible.
        /// </summary>
        private const int MAX_ACTIVE_CRATES = 8;

        /// <summary>
        /// Both model paths go to the instance manager in one call. The platform and pillar
        /// instances are then paired by index in LoadContent, Reset and UpdatePlatformScaling.
        /// </summary>
        private static readonly string[] pillarModels = new string[]
        { 
            "Models/Common/TargetPlatform",
            "Models/Common/TargetPillar"
        };
        
        private List<Platform> platforms;
        private List<Crate> crates;
        /// <summary>
        /// Index into crates of the crate attached to the glider, or -1 when none is attached.
        /// </summary>
        private int currentCrateIndex;
        /// <summary>
        /// Index of the most recently released crate, or -1 before the first release. Only
        /// GetFocusPositionDelegate reads it.
        /// </summary>
        private int lastReleasedCrate;
        private int cratesDeliveredCount;
        /// <summary>
        /// Absolute game time in seconds before which no new crate is attached, or -1 when no
        /// cooldown is pending.
        /// </summary>
        private float nextPossibleReleaseTime;

        private int platformCount;
        /// <summary>
        /// Half-open range [start, end) of instance container indices that hold the platform and
        /// pillar models.
        /// </summary>
        private int platformContainerStartIndex;
        private int platformContainerEndIndex;
        /// <summary>
        /// Half-open range [start, end) of instance container indices that hold the crate models.
        /// </summary>
        private int crateContainerStartIndex;
        private int crateContainerEndIndex;

        private HUDChallengeDelivery challengeData;

        public Delivery(ChallengeManager challengeManager, string name, string worldName, float timeLimit)
            : base(challengeManager, name, worldName, timeLimit)
        {
        }

        /// <summary>
        /// Loads the parts of the challenge that are only needed for rendering.
        /// </summary>
        public override void LoadRenderContent(ContentManager content)
        {
            // Read before any instances are added, so the range covers exactly the containers this
            // call creates.
            platformContainerStartIndex = Haiku.Engine.InstanceManager.Instance.ContainerList.Count;

            // Create platforms
            platformCount = Haiku.Engine.InstanceManager.Instance.AddMultipleModelInstancesToListFromLocators(content, pillarModels,
                gameItemsPath, "Platform", null, Matrix.CreateRotationX(MathHelper.PiOver2));
            platformContainerEndIndex = Haiku.Engine.InstanceManager.Instance.ContainerList.Count;

            // Create Crates
            crateContainerStartIndex = Haiku.Engine.InstanceManager.Instance.ContainerList.Count;
            // Every crate instance starts with a zero-scale transform, so it draws as nothing
            // until UpdateCrates writes a real body transform into its slot.
            InstanceManager.Instance.AddModelInstancesToList(content, "Models/Common/Crate", MAX_ACTIVE_CRATES, Matrix.CreateScale(0.0f));
            crateContainerEndIndex = InstanceManager.Instance.ContainerList.Count;
        }

        /// <summary>
        /// Loads the parts of the challenge that are needed for the update loop.
        /// </summary>
        /// <param name="content">Content manager</param>
        public override void LoadContent(ContentManager content)
        {
            // Setup platform data
            platforms = new List<Platform>(platformCount);
            // Uses the container ranges recorded by LoadRenderContent, which must therefore have
            // run first.
            for (int j = platformContainerStartIndex; j < platformContainerEndIndex; j++)
            {
                // Steps by two because each platform instance is followed by its pillar instance.
                // Only even slots become Platform objects.
                for (int i = 0; i < InstanceManager.Instance.ContainerList[j].InstanceCount; i += 2)
                {
                    // The container and slot indices are stored so that later code can write the
                    // platform's scaled or reset transform back into this exact instance.
                    platforms.Add(new Platform(Haiku.Engine.InstanceManager.Instance.ContainerList[j].transforms[i], j, i));
                }
            }

            // Setup Crate data
            crates = new List<Crate>(MAX_ACTIVE_CRATES);
            for (int j = crateContainerStartIndex; j < crateContainerEndIndex; j++)
            {
                for (int i = 0; i < Haiku.Engine.InstanceManager.Instance.ContainerList[j].InstanceCount; i++)
                {
                    crates.Add(new Crate(j, i));
                }
            }

            // Same starting state that Reset restores: no attached or released crate, no
            // deliveries and no release cooldown.
            currentCrateIndex = -1;
            lastReleasedCrate = -1;
            cratesDeliveredCount = 0;
            nextPossibleReleaseTime = -1;

            base.LoadContent(content);
        }

        /// <summary>
        /// Adds the delivery HUD panel before calling the base loader. After the base call, the
        /// score popup is positioned relative to that panel.
        /// </summary>
        public override void LoadHUDContent()
        {
            challengeData = new HUDChallengeDelivery();
            HUDManager.Instance.AddElement(challengeData);
            
            base.LoadHUDContent();

            // Places the score popup one panel-width to the left of the panel's left edge, level
            // with its top.
            hudScoreAdded.SetStartPosition(challengeData.Rect.Left - challengeData.Rect.Width, challengeData.Rect.Top);
        }

        /// <summary>
        /// Loads the parts of the challenge that are needed for the collision system.
        /// </summary>
        /// <param name="content">Content manager</param>
        public override void LoadCollisionContent(ContentManager content, RigidBody gliderBody, RigidBody cameraBody)
        {
            // Load collision content for platforms
            for (int i = 0; i < platforms.Count; i++)
            {
                // Requires the platforms list built in LoadContent.
                platforms[i].LoadCollisionContent();
            }

            // Load collision content for crates
            for (int i = 0; i < crates.Count; i++)
            {
                // Crates get the glider and camera bodies, which they need when attached to the
                // glider.
                crates[i].LoadCollisionContent(gliderBody, cameraBody);
            }
        }

        /// <summary>
        /// Resets the challenge.
        /// </summary>
        public override void Reset()
        {
            // Reset platforms
            for (int i = 0; i < platforms.Count; i++)
            {
                Platform p = platforms[i];
                p.Reset();
                // Restores the platform instance to its full-size transform, undoing any shrinking
                // done by UpdatePlatformScaling.
                InstanceManager.Instance.ContainerList[p.InstanceContainerIndex].transforms[p.InstanceIndex] = p.Transform;

                // Also reset the platform pillars
                if (p.InstanceIndex + 1 >= InstanceManager.Instance.ContainerList[p.InstanceContainerIndex].InstanceCount)
                {
                    InstanceManager.Instance.ContainerList[p.InstanceContainerIndex + 1].transforms[0] = p.Transform;
                }
                else
                {
                    InstanceManager.Instance.ContainerList[p.InstanceContainerIndex].transforms[p.InstanceIndex + 1] = p.Transform;
                }
            }

            // Reset crates
            for (int i = 0; i < crates.Count; i++)
            {
                Crate c = crates[i];
                c.Reset();
                // Hides the crate again by zero scale, matching the state set in
                // LoadRenderContent.
                InstanceManager.Instance.ContainerList[c.InstanceContainerIndex].transforms[c.InstanceIndex] = Matrix.CreateScale(0.0f);
            }
            currentCrateIndex = -1;
            lastReleasedCrate = -1;
            cratesDeliveredCount = 0;
            nextPossibleReleaseTime = -1;

            base.Reset();
        }

        /// <summary>
        /// Unloads the challenge.
        /// </summary>
        public override void Unload()
        {
            // Unload platforms
            for (int i = 0; i < platforms.Count; i++)
            {
                platforms[i].Unload();
            }
            platforms.Clear();
            platforms = null;

            // Unload crates
            for (int i = 0; i < crates.Count; i++)
            {
                crates[i].Unload();
            }
            crates.Clear();
            crates = null;

            HUDManager.Instance.RemoveElement(challengeData);
            challengeData = null;

            base.Unload();
        }

        /// <summary>
        /// PreGame update for this challenge.
        /// </summary>
        protected override void PreGame(GameTime gameTime, Matrix gliderTransform, RigidBody gliderBody)
        {
            // Before the challenge starts, the glider already carries a crate. The first crate
            // that is not Visible is picked and attached.
            if (currentCrateIndex == -1)
            {
                // Find an unused crate
                for (int i = 0; i < crates.Count; i++)
                {
                    if (!crates[i].Visible)
                    {
                        currentCrateIndex = i;
                        break;
                    }
                }
                
                // There are no free crates
                if (currentCrateIndex == -1)
                    return;

                // The crate is attached with the glider's current transform. Clearing the cooldown
                // lets InProgress handle release immediately.
                crates[currentCrateIndex].Attach(gliderBody, gliderTransform);
                nextPossibleReleaseTime = -1;
            }

            // Update crates
            UpdateCrates(gameTime, gliderTransform);

            base.PreGame(gameTime, gliderTransform, gliderBody);
        }

        /// <summary>
        /// InProgress update.
        /// </summary>
        protected override void InProgress(GameTime gameTime, Vector3 gliderVelocity, Matrix gliderTransform, Vector3 previousGliderPosition, RigidBody gliderBody, bool actionPressed)
        {
            UpdatePlatformScaling(gameTime);

            // Update crates
            UpdateCrates(gameTime, gliderTransform);

            // The challenge ends on timeout, or once the delivered count reaches the platform
            // count. Each platform scores at most one crate, so that means every platform has been
            // served.
            if (TimeRemaining <= 0 || cratesDeliveredCount >= platforms.Count)
            {
                // Any delivery at all counts as completion. With zero deliveries, elapsed time is
                // forced to the full limit and the challenge fails.
                if (cratesDeliveredCount >= 1)
                {
                    CurrentState = ChallengeState.Completed;
                }
                else
                {
                    elapsedTime = timeLimit;
                    CurrentState = ChallengeState.Failed;
                }
            }

            // Runs after the end check, so the base update already sees a state changed on this
            // frame.
            base.InProgress(gameTime, gliderVelocity, gliderTransform, previousGliderPosition, gliderBody, actionPressed);

            // To reduce falling crates and general cheating
            if (nextPossibleReleaseTime > 0)
            {
                // While the release cooldown is running, nothing below runs: no new crate is
                // attached and no release is possible.
                if ((float)gameTime.TotalGameTime.TotalSeconds < nextPossibleReleaseTime)
                    return;
            }

            // Find an unused crate
            if (currentCrateIndex == -1)
            {
                // Once the cooldown has passed, the first crate that is not Visible is attached.
                // If all of them are Visible, the glider stays empty until one frees up.
                for (int i = 0; i < crates.Count; i++)
                {
                    if (!crates[i].Visible)
                    {
                        currentCrateIndex = i;
                        break;
                    }
                }

                // There are no free crates
                if (currentCrateIndex == -1)
                    return;

                // Attach the crate to the glider rigid body
                crates[currentCrateIndex].Attach(gliderBody, gliderTransform);
                nextPossibleReleaseTime = -1;
            }
            // Release crate
            else 
            {
                if (actionPressed)
                {
                    // Release may refuse and return false. The crate then stays attached, and the
                    // player can press again on a later frame.
                    if (crates[currentCrateIndex].Release(gameTime, gliderTransform, gliderVelocity))
                    {
                        lastReleasedCrate = currentCrateIndex;
                        // Starts the cooldown from the current game time and frees the slot, so
                        // that the next frame after the cooldown attaches a new crate.
                        nextPossibleReleaseTime = (float)gameTime.TotalGameTime.TotalSeconds + MIN_TIME_BETWEEN_RELEASES;
                        currentCrateIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Failed update.
        /// </summary>
        protected override void Failed(GameTime gameTime, bool actionPressed, Matrix gliderTransform)
        {
            // Keeps shrinking platforms and simulating falling crates after failure. UpdateCrates
            // scores deliveries only while InProgress, so nothing is counted here.
            UpdatePlatformScaling(gameTime);
            UpdateCrates(gameTime, gliderTransform);

            base.Failed(gameTime, actionPressed, gliderTransform);
        }

        /// <summary>
        /// Completed update.
        /// </summary>
        protected override void Completed(PlayerIndex? controllingPlayer, GameTime gameTime, bool actionPressed, Matrix gliderTransform)
        {
            UpdatePlatformScaling(gameTime);
            UpdateCrates(gameTime, gliderTransform);

            base.Completed(controllingPlayer, gameTime, actionPressed, gliderTransform);
        }

        /// <summary>
        /// Updates the info needed by the HUD.
        /// </summary>
        public override void UpdateHUDInfo(HUDUpdateInfo updateInfo, BaseCamera camera, Matrix projection, float screenWidth, float screenHeight)
        {
            base.UpdateHUDInfo(updateInfo, camera, projection, screenWidth, screenHeight);

            updateInfo.challengeTargetsCleared = cratesDeliveredCount;
            // After Unload, platforms is null, so the total falls back to 0 instead of throwing.
            updateInfo.challengeTargetsTotal = platforms == null ? 0 : platforms.Count;

            updateInfo.challengeScore = challengeScore;
            updateInfo.trueChallengeScore = challengeScore + ChallengeScoreBank;
            // Time bonus is 100 points per remaining second, truncated. For example, 12.5 s gives
            // 1250.
            updateInfo.bonusScore = (long)(TimeRemaining * 100.0f);

            updateInfo.targetAvailable[(int)CompassPosition.Left] = false;
            updateInfo.targetAvailable[(int)CompassPosition.Right] = false;

            if (platforms == null)
                return;

            // Finds the platform still without a crate that is closest to the camera, comparing
            // squared distances to avoid square roots. Only the left compass slot is used, and the
            // right slot is always switched off.
            float minDistance = float.MaxValue;
            int nearestPlatform = -1;

            for (int i = 0; i < platforms.Count; i++)
            {
                if (!platforms[i].ReceivedCrate)
                {
                    float distance = (platforms[i].Position - camera.Position).LengthSquared();
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestPlatform = i;
                    }
                }
            }

            if (nearestPlatform != -1)
            {
                // No compass target is set once every platform has received a crate.
                UpdateNearestCompassTarget(updateInfo, platforms[nearestPlatform].Position, 
                    (int)CompassPosition.Left, camera, projection, screenWidth, screenHeight);
            }
        }

        /// <summary>
        /// Returns a delegate for getting the focus position in the world.
        /// This tell the DOF system where to focus if this challenge is run in cinematic mode.
        /// </summary>
        public override GetFocusPositionCallback GetFocusPositionDelegate()
        {
            // There is no focus point if nothing has been released yet, or if the last released
            // crate is no longer Visible.
            if (lastReleasedCrate == -1 || !crates[lastReleasedCrate].Visible)
                return null;

            return crates[lastReleasedCrate].FocusPositionDelegate;
        }

        protected override void ShowFlyingHUD(bool show)
        {
            // Shows or hides the delivery panel together with the base flying HUD.
            challengeData.Visible = show;
            base.ShowFlyingHUD(show);
        }

        /// <summary>
        /// Updates the scaling of the platforms when they receive crates.
        /// </summary>
        private void UpdatePlatformScaling(GameTime gameTime)
        {
            // Decrease sizes of platforms - has to be processed always due to threads
            for (int i = 0; i < platforms.Count; i++)
            {
                // Update runs for every platform each frame, as the comment above requires, even
                // when nothing is written back.
                Platform p = platforms[i];
                p.Update(gameTime);

                // Rewrites transforms only while a platform that has received a crate is still
                // shrinking and visible.
                if (p.ReceivedCrate && p.Scale < 1.0f && p.Visible)
                {
                    // Scaling is applied with the translation removed and then restored, so the
                    // platform shrinks about its own centre rather than the world origin.
                    Matrix temp = p.Transform;
                    temp.Translation = Vector3.Zero;
                    temp *= Matrix.CreateScale(p.Scale);
                    temp.Translation = p.Transform.Translation;
                    InstanceManager.Instance.ContainerList[p.InstanceContainerIndex].transforms[p.InstanceIndex] = temp;

                    // Also update the platform pillars
                    temp = p.Transform;
                    temp.Translation = Vector3.Zero;
                    // The pillar scales only in X and Z, so it thins out but keeps its full height
                    // while the platform disc shrinks in every axis.
                    temp *= Matrix.CreateScale(p.Scale, 1.0f, p.Scale);
                    temp.Translation = p.Transform.Translation;
                    // Uses the same pillar slot rule as Reset.
                    if (p.InstanceIndex + 1 >= InstanceManager.Instance.ContainerList[p.InstanceContainerIndex].InstanceCount)
                    {
                        InstanceManager.Instance.ContainerList[p.InstanceContainerIndex + 1].transforms[0] = temp;
                    }
                    else
                    {
                        InstanceManager.Instance.ContainerList[p.InstanceContainerIndex].transforms[p.InstanceIndex + 1] = temp;
                    }

                    // Platform.Update clamps the scale at exactly 0, so this equality is reached.
                    // Once the platform is hidden it is skipped by this method and by
                    // Platform.Update.
                    if (p.Scale == 0.0f)
                        p.Visible = false;
                }
            }
        }

        /// <summary>
        /// Updates the crates.
        /// </summary>
        private void UpdateCrates(GameTime gameTime, Matrix gliderTransform)
        {
            // Every visible crate, attached or free, is stepped, and its physics transform is
            // copied into its instance slot so the renderer follows the body.
            for (int i = 0; i < crates.Count; i++)
            {
                Crate c = crates[i];
                if (c.Visible)
                {
                    c.Update(gameTime, gliderTransform);
                    InstanceManager.Instance.ContainerList[c.InstanceContainerIndex].transforms[c.InstanceIndex] = c.GetBodyTransform();

                    // Only free-flying active crates are judged. Attached crates and crates
                    // already retired are left alone.
                    if (c.IsActive && !c.AttachedToGlider)
                    {
                        // Retire crate if it stops moving (-> also affects platform scaling)
                        bool gone = (c.Velocity.LengthSquared() < 0.05f && c.AngularVelocity.LengthSquared() < 0.05f);
                        // A crate counts as at rest when both its linear and angular squared
                        // speeds fall below 0.05. Only a resting crate is checked against the
                        // platforms, and only while InProgress.
                        if (gone && CurrentState == ChallengeState.InProgress)
                        {
                            CheckCrateDelivery(gameTime, c);
                        }

                        // A successful delivery clears IsActive, so this branch handles only
                        // crates that were not scored.
                        if (c.IsActive)
                        {
                            // A crate at or below height 0 is retired with a splash sound. A crate
                            // that is resting elsewhere is retired silently and earns no score.
                            if (c.Position.Y <= 0)
                            {
                                c.IsActive = false;
                                SoundManager.Instance.PlayCue("CrateSplash", c.Position);
                            }
                            else if (gone)
                                c.IsActive = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if a crate was delivered.
        /// </summary>
        private void CheckCrateDelivery(GameTime gameTime, Crate checkCrate)
        {
            // Platforms are tried in list order, and the first one that returns a positive score
            // takes the crate. A platform that already holds a crate returns 0, so it cannot score
            // twice.
            for (int i = 0; i < platforms.Count; i++)
            {
                int totalScore = platforms[i].CheckCrateDelivery(gameTime, checkCrate);
                if (totalScore > 0)
                {
                    cratesDeliveredCount++;
                    AddScoreToBank(totalScore);
                    // The crate is laid flat half a unit above the platform top and retired, so
                    // the platform can shrink it along with itself.
                    checkCrate.OrientFlat(platforms[i].PlatformTop + 0.5f);
                    checkCrate.IsActive = false;

                    // The sound cue depends on the score band. For example, 3375 plays the perfect
                    // cue and 1866 plays the good cue.
                    if (totalScore >= Platform.FIRST_AREA_MIN_SCORE)
                        SoundManager.Instance.PlayCue("PerfectDelivery");
                    else if (totalScore >= Platform.SECOND_AREA_MIN_SCORE)
                        SoundManager.Instance.PlayCue("GoodDelivery");
                    else if (totalScore >= Platform.THIRD_AREA_MIN_SCORE)
                        SoundManager.Instance.PlayCue("DecentDelivery");
                    else
                        SoundManager.Instance.PlayCue("ADelivery");
                    break;
                }
            }
        }
    }
}
