using Microsoft.Xna.Framework;

namespace PelreZo.HUD
{
    /// <summary>
    /// Holds updated info about the HUD as well as the state of the challenge in which
    /// a player is currently interacting.
    /// </summary>
    public class HUDUpdateInfo
    {
        /// <summary>
        /// Store information about the time and the score of a challenge run.
        /// </summary>
        public float timeElapsed;
        public float timeRemaining;
        public int gliderAltitudeSea;
        public int gliderAltitudeGround;
        public int gliderSpeed;
        public long challengeScore;
        public long trueChallengeScore;
        public long bonusScore;
        public long previousScore;
        public int challengeRingsTotal;
        public int challengeRingsCleared;
        public int challengeStarsCollected;
        public float challengeStarsMultiplier;
        public int challengeTargetsTotal;
        public int challengeTargetsCleared;

        /// <summary>
        /// Holds nearest target cue info.
        /// </summary>
        public bool[] targetAvailable = new bool[2];
        public bool[] showNearestTargetInsideCompass = new bool[2];
        public float[] nearestTargetAngle = new float[2];
        public float[] nearestTargetDistance = new float[2];
        public Vector2[] nearestTargetScreenPosition = new Vector2[2];

        /// <summary>
        /// compass alpha amount.
        /// </summary>
        public float compassAlpha;

        /// <summary>
        /// Pre-Game arrow pause infomation/message
        /// </summary>
        public float preGamePauseTime;
        public float preGameMessageSize;
        public string preGameMessage;

        /// <summary>
        /// The scores, bonus scores and names of each player for the post-game view.
        /// </summary>
        public long[] multiPlayerScores = new long[4];
        public long[] multiPlayerBonusScores = new long[4];
        public string[] multiPlayerNames = new string[4];
        
        // Show the score view at the end of the race.
        public bool showPostGameScores;

        // HUD display toggles
        public bool toggleFlightInfo;
        public bool toggleTargetScores;
        public bool drawHUD;

        //initialize the struct members.
        public HUDUpdateInfo()
        {
            this.Init();
        }

        /// <summary>
        /// Resets the information kept inside the struct.
        /// </summary>
        public void Init()
        {
            this.timeElapsed = 0;
            this.timeRemaining = 0;
            this.gliderAltitudeSea = 0;
            this.gliderAltitudeGround = 0;
            this.gliderSpeed = 0;
            this.challengeRingsCleared = 0;
            this.challengeRingsTotal = 0;
            this.challengeScore = 0;
            this.bonusScore = 0;
            this.previousScore = 0;
            this.challengeStarsCollected = 0;
            this.challengeStarsMultiplier = 1.0f;
            this.challengeTargetsTotal = 0;
            this.challengeTargetsCleared = 0;

            for (int i = 0; i < 2; i++)
            {
                this.targetAvailable[i] = false;
                this.showNearestTargetInsideCompass[i] = false;
                this.nearestTargetAngle[i] = 0;
                this.nearestTargetDistance[i] = 0;
                this.nearestTargetScreenPosition[i] = Vector2.Zero;
            }

            this.compassAlpha = 0;
            // A pause time of -1 is the starting value, below any elapsed time.
            this.preGamePauseTime = -1.0f;
            this.preGameMessageSize = 0;
            this.preGameMessage = null;

            for (int i = 0; i < 4; i++)
            {
                this.multiPlayerScores[i] = 0;
                this.multiPlayerBonusScores[i] = 0;
                this.multiPlayerNames[i] = null;
            }

            // Show the score view at the end of the race.
            this.showPostGameScores = true;

            // HUD display toggles
            this.toggleFlightInfo = false;
            this.toggleTargetScores = false;
            this.drawHUD = true;
        }

        // clear the race scores
        public void ClearScores()
        {
            this.challengeScore = 0;
            this.bonusScore = 0;
            this.previousScore = 0;
            for (int i = 0; i < 4; i++)
            {
                this.multiPlayerScores[i] = 0;
                this.multiPlayerBonusScores[i] = 0;
            }
        }
    }
}
