using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Haiku.Engine;
using PelreZo.HUD;

using Jitter.Dynamics;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// Contains the implementation for the free flight mode
    /// <para>- No time limit, or anything</para>
    /// </summary>
    class FreeFlight : BaseChallenge
    {

        public FreeFlight(ChallengeManager challengeManager, string name, string worldName)
            : base(challengeManager, name, worldName)
        {
        }

        /// <summary>
        /// Free flight skips the pre-game stage and goes straight to InProgress on the first
        /// pre-game update.
        /// </summary>
        protected override void PreGame(GameTime gameTime, Matrix gliderTransform, RigidBody gliderBody)
        {
            // override the state as soon as we're dropped into the level
            CurrentState = ChallengeState.InProgress;
        }

        #region HUD methods

        public override void UpdateHUDInfo(HUDUpdateInfo updateInfo, BaseCamera camera, Matrix projection, float screenWidth, float screenHeight)
        {
            // A value of -1 is passed to the HUD as the pre-game pause time.
            updateInfo.preGamePauseTime = -1.0f;

            // there's no target crate info in free flight
            for (int i = 0; i < 2; ++i)
            {
                updateInfo.targetAvailable[i] = false;
            }

            // _never_ show scores in this mode
            updateInfo.showPostGameScores = false;

            // The base is called last, after the fields are set.
            base.UpdateHUDInfo(updateInfo, camera, projection, screenWidth, screenHeight);

        }
        #endregion
    }
}
