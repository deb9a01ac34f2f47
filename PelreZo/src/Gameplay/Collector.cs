/*
 * Runs a timed collection challenge in which stars from the world's game-items model award points,
 * scaled by a growing multiplier, and stopwatch pickups add time. LoadRenderContent must run
 * first, because it records which instance containers hold the star and clock instances.
 * LoadContent then pairs each star mesh and each clock instance with its slot in those containers.
 * From then on, animation and hiding are written straight into those shared transform slots. Each
 * InProgress frame spins and pulses every visible pickup and tests it against the glider's swept
 * path, UpdateHUDInfo feeds counts, scores and compass targets to the HUD, and Reset restores
 * every slot and value for a new run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Jitter.Dynamics;

using Haiku.Engine;
using PelreZo.HUD;

namespace PelreZo.Gameplay
{
    internal class Collector : TimedChallenge
    {
        /// <summary>
        /// Base points for each tier before the multiplier is applied; LoadContent picks one from
        /// the tier index found for each mesh.
        /// </summary>
        private const int POINTS_PER_BRONZE = 50;
        private const int POINTS_PER_SILVER = 200;
        private const int POINTS_PER_GOLD = 1000;
        /// <summary>
        /// Added to the multiplier after each star, so the nth star collected (counting from one)
        /// scores its base value times 1 + 0.02 × (n − 1).
        /// </summary>
        private const float MULTIPLIER_PER_STAR = 0.02f;

        /// <summary>
        /// Stars add no time; only clocks extend the limit, by TIME_PER_CLOCK each.
        /// </summary>
        private const float TIME_PER_STAR = 0f;
        private const float TIME_PER_CLOCK = 30f;



        /// <summary>
        /// Multiplies the decomposed X scale handed to each Clock when it is built in LoadContent.
        /// </summary>
        private const float CLOCK_SCALE = 1.1f;

        private List<Star> stars;
        private int starsCollectedCount;
        private HUDChallengeStars challengeData;
        private int starCount;
        /// <summary>
        /// Half-open range [start, end) of the instance containers created for stars; the clock
        /// range is recorded directly after it.
        /// </summary>
        private int starContainerStartIndex;
        private int starContainerEndIndex;

        private List<Clock> clocks;
        private int clockCount;
        private int clockContainerStartIndex;
        private int clockContainerEndIndex;

        /// <summary>
        /// Reset copies this back into timeLimit, so each run starts from the constructor's value.
        /// </summary>
        private float originalTimeLimit;


        /// <summary>
        /// Star score factor, starting at 1.0 and set back to 1.0 in Reset.
        /// </summary>
        private float multiplier = 1.0f;

        /// <summary>
        /// Meshes whose names contain any of these words are skipped when star or clock locators
        /// are matched.
        /// </summary>
        private static readonly string[] ignoreStartLocators = new string[] { "Glider", "Camera" };

        /// <summary>
        /// Parallel to starLocatorNames: index 0 is gold, 1 silver, 2 bronze. LoadContent maps that
        /// index to points, so both arrays must keep this order.
        /// </summary>
        private static readonly string[] starModels = new string[] 
        { "Models/Common/StarGold", 
          "Models/Common/StarSilver",
          "Models/Common/StarBronze" };

        private static readonly string[] starLocatorNames = new string[]
        { "Gold", "Silver", "Bronze" };

        // Constructor
        public Collector(ChallengeManager challengeManager, string name, string worldName, float timeLimit)
            : base(challengeManager, name, worldName, timeLimit)
        {
            originalTimeLimit = timeLimit;
        }

        public override void LoadRenderContent(ContentManager content)
        {
            // Load stars
            starContainerStartIndex = InstanceManager.Instance.ContainerList.Count;
            // Returns the number of star instances added; the container counts taken before and
            // after bracket the containers they went into.
            starCount = InstanceManager.Instance.AddMultipleModelInstancesToListFromMultipleLocators(
                content, starModels, gameItemsPath, starLocatorNames, ignoreStartLocators, Matrix.CreateRotationX(MathHelper.PiOver2));
            starContainerEndIndex = InstanceManager.Instance.ContainerList.Count;

            // Load clocks
            clockContainerStartIndex = InstanceManager.Instance.ContainerList.Count;
            // Same bracketing for the stopwatch instances placed at "Clock" locators.
            clockCount = InstanceManager.Instance.AddModelInstancesToListFromLocators(
                content, "Models/Common/Stopwatch", gameItemsPath, "Clock", ignoreStartLocators, Matrix.CreateRotationX(MathHelper.PiOver2));
            clockContainerEndIndex = InstanceManager.Instance.ContainerList.Count;
        }

        public override void LoadContent(ContentManager content)
        {
            // The capacity uses starCount, so LoadRenderContent must already have run.
            stars = new List<Star>(starCount);

            Model gameItemsModel = content.Load<Model>(gameItemsPath);

            // Star instance slots are walked in order, starting at the first star container.
            int containerIndex = starContainerStartIndex;
            int instanceInContainerIndex = 0;


            // Check every game item
            long totalPoints = 0;
            // Each mesh is checked against the tier names in gold, silver, bronze order. The first
            // name it contains decides the tier unless the mesh name also holds an ignored word.
            // For example, "StarGold1" gives index 0, while "GliderGold" gives -1 because every
            // later check hits the same ignored word.
            for (int i = 0; i < gameItemsModel.Meshes.Count; ++i)
            {
                ModelMesh mesh = gameItemsModel.Meshes[i];

                int starPrefixIndex = -1;
                for (int j = 0; j < starLocatorNames.Length; ++j)
                {
                    if (mesh.Name.Contains(starLocatorNames[j]))
                    {
                        bool ignoreIt = false;
                        foreach (string s in ignoreStartLocators)
                        {
                            if (mesh.Name.Contains(s))
                            {
                                ignoreIt = true;
                                break;
                            }
                        }

                        if (!ignoreIt)
                        {
                            starPrefixIndex = j;
                            break;
                        }
                    }
                }

                if (starPrefixIndex != -1)
                {
                    // Star meshes are paired with instance slots one to one: the k-th star mesh
                    // found takes the next slot, and its placed matrix is read from there.
                    Matrix instanceTransform = InstanceManager.Instance.ContainerList[containerIndex].transforms[instanceInContainerIndex];

                    Vector3 scale, position;
                    Quaternion rotation;
                    // Only the scale is used; position and rotation stay inside the stored matrix.
                    instanceTransform.Decompose(out scale, out rotation, out position);

                    // Index 2 gives bronze (50), index 1 gives silver (200), and anything else
                    // (index 0) gives gold (1000).
                    int value = 0;
                    if (starPrefixIndex == 2)
                    {
                        value = POINTS_PER_BRONZE;
                    }
                    else if (starPrefixIndex == 1)
                    {
                        value = POINTS_PER_SILVER;
                    }
                    else
                    {
                        value = POINTS_PER_GOLD;
                    }

                    totalPoints += value;

                    // The Star keeps its container and slot, so later code can rewrite exactly
                    // that transform.
                    stars.Add(new Star(instanceTransform, scale.X, containerIndex, instanceInContainerIndex, value));

                    instanceInContainerIndex++;
                    // When the current container is full, the walk moves to slot 0 of the next
                    // one. For example, with containers of 4 and 3 instances, the fifth star lands
                    // in the second container at slot 0.
                    if (instanceInContainerIndex >= InstanceManager.Instance.ContainerList[containerIndex].InstanceCount)
                    {
                        containerIndex++;
                        instanceInContainerIndex = 0;
                    }
                }
            }

            starsCollectedCount = 0;



            // Get clock instances!
            clocks = new List<Clock>(clockCount);

            // Clocks need no name matching: every slot in every clock container becomes one Clock.
            containerIndex = clockContainerStartIndex;
            for (; containerIndex < clockContainerEndIndex; containerIndex++)
            {
                instanceInContainerIndex = 0;
                for (; instanceInContainerIndex < InstanceManager.Instance.ContainerList[containerIndex].InstanceCount; instanceInContainerIndex++)
                {
                    Matrix instanceTransform = InstanceManager.Instance.ContainerList[containerIndex].transforms[instanceInContainerIndex];
                    Vector3 scale, position;
                    Quaternion rotation;
                    instanceTransform.Decompose(out scale, out rotation, out position);

                    clocks.Add(new Clock(instanceTransform, scale.X * CLOCK_SCALE, containerIndex, instanceInContainerIndex));
                }
            }

            base.LoadContent(content);
        }

        public override void LoadHUDContent()
        {
            // HUD
            challengeData = new HUDChallengeStars();
            HUDManager.Instance.AddElement(challengeData);

            base.LoadHUDContent();

            
            // Custom!
            hudScoreAdded.SetStartPosition(challengeData.Rect.Left - challengeData.Rect.Width, challengeData.Rect.Top);
        }

        public override void Unload()
        {
            // Nulling the lists is what makes Reset and UpdateHUDInfo treat the challenge as
            // unloaded.
            stars.Clear();
            stars = null;

            clocks.Clear();
            clocks = null;

            HUDManager.Instance.RemoveElement(challengeData);
            challengeData = null;

            base.Unload();
        }

        public override void Reset()
        {
            // There is nothing to restore before LoadContent or after Unload.
            if (stars == null)
                return;

            // We want all the stars to be visible again
            for (int i = 0; i < stars.Count; ++i)
            {
                stars[i].Visible = true;
                // Writes back the stored placement, replacing whatever spin, pulse or zero scale
                // InProgress left in the slot.
                InstanceManager.Instance.ContainerList[stars[i].InstanceContainerIndex].transforms[stars[i].InstanceIndex] = stars[i].Transform; // Doing this since Bird squeezes the matrix!
            }

            starsCollectedCount = 0;


            // We want all the clocks to be visible again
            for (int i = 0; i < clocks.Count; ++i)
            {
                clocks[i].Visible = true;
                InstanceManager.Instance.ContainerList[clocks[i].InstanceContainerIndex].transforms[clocks[i].InstanceIndex] = clocks[i].Transform; // Doing this since Bird squeezes the matrix!
            }

            // The time limit and multiplier go back to their starting values, so a new run scores
            // from 1.0.
            timeLimit = originalTimeLimit;

            multiplier = 1.0f;

            base.Reset();
        }

        protected override void PreGame(GameTime gameTime, Matrix gliderTransform, RigidBody gliderBody)
        {
            base.PreGame(gameTime, gliderTransform, gliderBody);
        }

        protected override void InProgress(GameTime gameTime, Vector3 gliderVelocity, Matrix gliderTransform, Vector3 previousGliderPosition, RigidBody gliderBody, bool actionPressed)
        {
            // Hack to only have the player earn one star/checkpoint at a time!
            bool beginningStarAnimation = false;
            // These flags let at most one star and one clock be collected per frame, even if the
            // path crosses several.
            bool beginningClockAnimation = false;

            // Stretch yeah
            Vector3 endPoint = gliderTransform.Translation;
            // The test segment runs from the last position to 16 units beyond the current one
            // along the motion. For example, moving 4 units in a frame tests a 20-unit segment, so
            // a pickup just ahead is caught a frame early.
            Vector3 delta = endPoint - previousGliderPosition;
            // Skipped when the glider has not moved, since normalizing a zero vector would give
            // NaN components.
            if (delta.LengthSquared() > float.Epsilon)
            {
                delta.Normalize();
                delta = delta * 16.0f;
                endPoint = endPoint + delta;
            }

            // Update collectable stars
            for (int i = 0; i < stars.Count; ++i)
            {
                Star s = stars[i];

                if (s.Visible)
                {
                    // Each frame the slot is rebuilt from the stored placement. The spin is 1.5
                    // rad/s, offset by the index so the stars turn out of step, and the pulse
                    // scale ranges from 0.925 to 1.025.
                    InstanceManager.Instance.ContainerList[s.InstanceContainerIndex].transforms[s.InstanceIndex] = 
                        Matrix.CreateRotationY((float)gameTime.TotalGameTime.TotalSeconds * 1.5f + i) *
                        Matrix.CreateScale(0.975f + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5d) * 0.05f);

                    // Multiplying by the placement on the right applies the spin and pulse in the
                    // star's own frame before it is placed in the world.
                    InstanceManager.Instance.ContainerList[s.InstanceContainerIndex].transforms[s.InstanceIndex] *= stars[i].Transform;

                    if (!beginningStarAnimation && s.Passed(previousGliderPosition, endPoint))
                    {
                        SoundManager.Instance.PlayCue("StarCollected");
                        // Zero scale hides the instance inside the shared container without
                        // removing it, so every other slot index stays valid.
                        InstanceManager.Instance.ContainerList[s.InstanceContainerIndex].transforms[s.InstanceIndex] = Matrix.CreateScale(0.0f);
                        s.Visible = false;
                        // The score uses the multiplier from before this star's increment. For
                        // example, a silver star at 1.04 banks round(208) = 208.
                        AddScoreToBank((long)Math.Round(s.ScoreValue  * multiplier));
                        multiplier += MULTIPLIER_PER_STAR;
                        AddTimeToBank(TIME_PER_STAR);
                        beginningStarAnimation = true;
                        starsCollectedCount++;
                    }
                }
            }

            // Update collectable clocks
            for (int i = 0; i < clocks.Count; ++i)
            {
                Clock s = clocks[i];

                if (s.Visible)
                {
                    // Clocks animate exactly like stars, but collecting one only banks time; the
                    // multiplier and the star count are untouched.
                    InstanceManager.Instance.ContainerList[s.InstanceContainerIndex].transforms[s.InstanceIndex] =
                        Matrix.CreateRotationY((float)gameTime.TotalGameTime.TotalSeconds * 1.5f + i) *
                        Matrix.CreateScale(0.975f + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5d) * 0.05f);

                    InstanceManager.Instance.ContainerList[s.InstanceContainerIndex].transforms[s.InstanceIndex] *= clocks[i].Transform;

                    if (!beginningClockAnimation && s.Passed(previousGliderPosition, endPoint))
                    {
                        SoundManager.Instance.PlayCue("StarCollected");
                        InstanceManager.Instance.ContainerList[s.InstanceContainerIndex].transforms[s.InstanceIndex] = Matrix.CreateScale(0.0f);
                        s.Visible = false;
                        AddTimeToBank(TIME_PER_CLOCK);
                        beginningClockAnimation = true;
                    }
                }
            }


            base.InProgress(gameTime, gliderVelocity, gliderTransform,previousGliderPosition, gliderBody, actionPressed);
        }

        protected override void Failed(GameTime gameTime, bool actionPressed, Matrix gliderTransform)
        {
            base.Failed(gameTime, actionPressed, gliderTransform);
        }

        protected override void Completed(PlayerIndex? controllingPlayer, GameTime gameTime, bool actionPressed, Matrix gliderTransform)
        {
            base.Completed(controllingPlayer, gameTime, actionPressed, gliderTransform);
        }

        private Star NearestVisibleStar(Vector3 toPosition)
        {
            // Linear scan by squared distance. Strict less-than keeps the earlier star on ties,
            // and null means no star is visible.
            float distanceSquared = float.MaxValue;
            int starIndex = -1;

            for (int i = 0; i < stars.Count; ++i)
            {
                Star s = stars[i];

                if (s.Visible)
                {
                    float i_distanceSquared = (toPosition - s.Position).LengthSquared();

                    if (i_distanceSquared < distanceSquared)
                    {
                        distanceSquared = i_distanceSquared;
                        starIndex = i;
                    }
                }
            }

            if (starIndex == -1)
                return null;


            return stars[starIndex];
        }

        /// <summary>
        /// Same scan as NearestVisibleStar, run over the clocks.
        /// </summary>
        private Clock NearestVisibleClock(Vector3 toPosition)
        {
            float distanceSquared = float.MaxValue;
            int clockIndex = -1;

            for (int i = 0; i < clocks.Count; ++i)
            {
                Clock s = clocks[i];

                if (s.Visible)
                {
                    float i_distanceSquared = (toPosition - s.Position).LengthSquared();

                    if (i_distanceSquared < distanceSquared)
                    {
                        distanceSquared = i_distanceSquared;
                        clockIndex = i;
                    }
                }
            }

            if (clockIndex == -1)
                return null;


            return clocks[clockIndex];
        }

        public override void UpdateHUDInfo(HUDUpdateInfo info, BaseCamera camera, Matrix projection, float screenWidth, float screenHeight)
        {

            // The base update runs first, then both compass slots are cleared so that a slot with
            // nothing left shows no target.
            base.UpdateHUDInfo(info, camera, projection, screenWidth, screenHeight);

            // Reseeted by DoNothing
            for (int i = 0; i < 2; ++i)
            {
                info.targetAvailable[i] = false;
            }

            // Before LoadContent or after Unload, the HUD gets neutral values and no targets.
            if (stars == null)
            {
                info.challengeStarsCollected = 0;
                info.challengeStarsMultiplier = 1.0f;
                info.challengeScore = 0;
                return;
            }

            info.challengeStarsCollected = starsCollectedCount;
            info.challengeStarsMultiplier = multiplier;
            info.challengeScore = challengeScore;
            info.trueChallengeScore = challengeScore + ChallengeScoreBank;
            // Remaining time becomes a bonus at 100 points per second, truncated; for example,
            // 12.345 s gives 1234.
            info.bonusScore = (long)(TimeRemaining * 100);

            // Only even update targets if there are any gates left!
            Star nearestStar = NearestVisibleStar(camera.Position);

            if (nearestStar != null)
            {
                // Slot 0 points to the nearest star and slot 1 to the nearest clock, each measured
                // from the camera.
                UpdateNearestCompassTarget(info, nearestStar.Position, 0, camera, projection, screenWidth, screenHeight);
            }

            Clock nearestClock = NearestVisibleClock(camera.Position);

            if (nearestClock != null)
            {
                UpdateNearestCompassTarget(info, nearestClock.Position, 1, camera, projection, screenWidth, screenHeight);
            }
        }

        protected override void ShowFlyingHUD(bool show)
        {
            // The stars panel is shown or hidden together with the base flying HUD.
            challengeData.Visible = show;
            base.ShowFlyingHUD(show);
        }
    }
}
