using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Haiku.Engine;
using PelreZo;
using System.Collections.Generic;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// ChallengeManager is used to manage the game modes
    /// </summary>
    class ChallengeManager
    {

        #region Constants

        /// <summary>
        /// These are the game challenges.
        /// </summary>
        readonly string[] challengeList = {
            "Ring Rush",
            "Delivery",
            "Collector",
        };

        /// <summary>
        /// On trial mode only Ring Rush is available
        /// </summary>
        readonly string[] trialChallengeList = {
            "Ring Rush",
        };

        /// <summary>
        /// Challenge name to short form mapping
        /// </summary>
        private Dictionary<string, string> shortChallengeNameList = new Dictionary<string, string>();

        /// <summary>
        /// Challenge event name form mapping
        /// </summary>
        private Dictionary<string, string> challengeDisplayNames = new Dictionary<string, string>();

        /// <summary>
        /// Challenge top hint line
        /// </summary>
        private Dictionary<string, string> challengeHints1 = new Dictionary<string, string>();

        /// <summary>
        /// Challenge bottom hint line
        /// </summary>
        private Dictionary<string, string> challengeHints2 = new Dictionary<string, string>();

        /// <summary>
        /// A pool of general tips, picked uniformly at random by GetHintsAndTips.
        /// </summary>
        private readonly string[] generalGameTips ={
            "Thermals will give your glider a lift",
            "Soaring birds indicate thermals",
            "Pitch up for too long and you will stall",
            "Pitch down to gain speed at the cost of altitude",
            "Dive steeply then gradually pull up to recover from a stall",
            "Pitch up while turning to make tighter turns",
            "Use the Right Stick to view your surroundings",
            "Hold Left Shoulder to see how happy your avatar is",
            "Play Free Flight to explore, relax, or practice maneuvers",
            "With practice, controlled stalls can be used to your advantage",
            "Check the scoreboards to see how you rank against the world",
            "Scores are shared online during play. Play often to keep updated!",
			"Try disabling the Auto-Center option for an added challenge!"
        };

        private readonly string[] ringRushTips ={
            "Prioritize rings rather than stars while you learn the course",
            "Don't try to collect every star or you'll soon run out of time",
            "If the course is completed time left will be added as a bonus",
            "If you're low on time head straight for the next ring",
            "Practice the course to learn which routes are most effective",
            "Hold Left Trigger to locate the next ring",
        };
        private readonly string[] deliveryTips ={
            "More points are awarded for more accurate deliveries",
            "Scores are banded according to the segments of the target",
            "Deliveries are easier when near a target than when high above",
            "Hold Right Trigger to watch the last released crate falling",
            "Anticipate the momentum of the crate when timing your delivery",
            "Careful route planning will yield a higher score",
            "If all deliveries are made time left will be added as a bonus",
            "Hold Left Trigger to locate the closest target platform",
        };
        private readonly string[] collectorTips ={
            "Bronze, silver and gold stars award progressively higher scores",
            "Each star you collect increases your score multiplier by 2%",
            "Each clock pickup extends your time limit by 30 seconds",
            "Careful route planning will yield a higher score",
            "Don't linger in one area long or you'll run out of clock pickups",
            "Hold Left Trigger to locate nearest star (yellow) or clock (blue)",
        };

        /// <summary>
        /// Challenge tips array for each challenge type
        /// </summary>
        private Dictionary<string, string[]> challengeTips = new Dictionary<string, string[]>();
        
        #endregion

        #region Instance and Properties

        /// <summary>
        /// A single eager instance with a private constructor, shared by the whole game.
        /// </summary>
        private static readonly ChallengeManager instance = new ChallengeManager();

        public static ChallengeManager Instance
        {
            get
            {
                return instance;
            }
        }

        private ContentManager content = null;

        /// <summary>
        /// Gets content.
        /// </summary>
        public ContentManager Content
        {
            get { return content; }
        }


        private BaseChallenge currentChallenge = null;

        public BaseChallenge CurrentChallenge
        {
            get { return currentChallenge; }
            set { currentChallenge = value; }
        }


        /// <summary>
        /// Challenge list includes all the challenges
        /// </summary>
        public string[] ChallengeList
        {
            get
            {
                // The trial list keeps only index 0, so any caller indexing by menu entry must
                // keep the other entries unselectable while in trial mode.
                if (Guide.IsTrialMode == true)
                {
                    return trialChallengeList;
                }
                else
                {
                    return challengeList;
                }
            }

        } // ChallengeList

        public Dictionary<string, string> ShortChallengeNameList
        {
            get { return shortChallengeNameList; }
        }

        /// <summary>
        /// Gets challenge list with full title names
        /// </summary>
        public Dictionary<string, string> ChallengeDisplayNames
        {
            get { return challengeDisplayNames; }
        }




        #endregion

        #region Constructors
        private ChallengeManager()
        {
            // map the short names to the long names
            shortChallengeNameList.Add("Ring Rush", "RR");
            shortChallengeNameList.Add("Delivery", "DE");
            shortChallengeNameList.Add("Collector", "CO");

            // map the display names to the long names
            challengeDisplayNames.Add("Ring Rush", "Ring Rush");
            challengeDisplayNames.Add("Delivery", "Delivery Dash");
            challengeDisplayNames.Add("Collector", "Star Smash");

            // Free Flight has a display name and hints but no challenge tips, so its loading tip
            // always comes from the general pool.
            challengeDisplayNames.Add("Free Flight", "Free Flight");


            // Map challenge text
            challengeHints1.Add("Ring Rush", "Fly through the rings to complete the course");
            challengeHints2.Add("Ring Rush", "Collect stars for bonus points");

            challengeHints1.Add("Delivery", "Deliver the crates to the target platforms");
            challengeHints2.Add("Delivery", "Press A or Right Shoulder to release a crate");

            challengeHints1.Add("Collector", "Collect stars to earn points and increase multiplier");
            challengeHints2.Add("Collector", "Clocks will extend your time limit");

            challengeHints1.Add("Free Flight", "Sit back and enjoy the sensation of flight");
            challengeHints2.Add("Free Flight", "");

            // register challenge tips
            challengeTips.Add("Ring Rush", ringRushTips);
            challengeTips.Add("Delivery", deliveryTips);
            challengeTips.Add("Collector", collectorTips);
        }

        /// <summary>
        /// Gets hints and random game tips for the specified event.
        /// </summary>
        /// <param name="eventName">Challenge name string, exactly matching challengeHints</param>
        /// <returns></returns>
        public string[] GetHintsAndTips(string eventName)
        {
            // Slots: 0 is the display name, 1 and 2 are the hint lines, and 3 is one random tip.
            string[] hintsAndTips = new string[4];

            // A null event still gives four entries, with the first three empty and a general tip
            // in the last.
            if (eventName == null)
            {
                hintsAndTips[0] = "";
                hintsAndTips[1] = "";
                hintsAndTips[2] = "";
                hintsAndTips[3] = generalGameTips[PseudoRandom.Next(0, generalGameTips.Length)];
            }
            else
            {
                // A non-null name must be a key in all three dictionaries or the indexer throws.
                // Free Flight, Ring Rush, Delivery and Collector qualify.
                hintsAndTips[0] = challengeDisplayNames[eventName];
                hintsAndTips[1] = challengeHints1[eventName];
                hintsAndTips[2] = challengeHints2[eventName]; // line may be empty

                // About one time in three a general tip is shown even when the event has its own
                // tips.
                if (challengeTips.ContainsKey(eventName) == false || PseudoRandom.NextDouble() < 0.33)
                    hintsAndTips[3] = generalGameTips[PseudoRandom.Next(0, generalGameTips.Length)];
                else
                    hintsAndTips[3] = challengeTips[eventName][PseudoRandom.Next(0, challengeTips[eventName].Length)];
            }

            return hintsAndTips;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called from PelreZo to setup the sub-components
        /// </summary>
        /// <param name="game"></param>
        public void Initialize(Microsoft.Xna.Framework.Game game)
        {
            // A separate content manager owned by this class, released by Unload. The Content
            // property returns null after Unload until Initialize is called again.
            this.content = new ContentManager(game.Services);
            this.content.RootDirectory = PelreZo.ContentRootDirectory;

        }

        /// <summary>
        /// Submits game items to the renderer
        /// </summary>
        public void SubmitGameItemsToRender()
        {
            if (currentChallenge == null)
                return;

            // currentChallengeSceneObject is on RenderQueue so gets passed through to frustum culling etc.
            if (CurrentChallenge.ChallengeSceneObject != null)
                RenderManager.Instance.Submit(CurrentChallenge.ChallengeSceneObject);
        }

        /// <summary>
        /// Removes game items from the renderer
        /// </summary>
        public void ClearGameItemsFromRender()
        {
            // Only the scene object is removed here.
            if (currentChallenge == null)
                return;

            // only remove scene object here - other objects (route points etc)
            // are removed when current challenge is nulled in ResetCurrentChallenge()
            if (CurrentChallenge.ChallengeSceneObject != null)
                RenderManager.Instance.Remove(CurrentChallenge.ChallengeSceneObject);
        }

        /// <summary>
        /// Unloads content
        /// </summary>
        public void Unload()
        {
            // Unload clears the reference, so a second call does nothing.
            if (content != null)
            {
                content.Unload();
                content = null;
            }
        }

        public void Update(GameTime gameTime, Vector3 gliderVelocity, Matrix gliderTransform, bool actionPressed)
        {
        }



        #endregion
    }
}
