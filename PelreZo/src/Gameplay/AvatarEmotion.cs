using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Haiku.Engine;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// The pilot's mood on the avatar's face. Each Emotion has its own eyes, eyebrows and mouth;
    /// a new face holds for a moment before a different one may replace it.
    /// </summary>
    internal class AvatarEmotion
    {
        #region Data

        /// <summary>
        /// Seconds a new face stays before a different emotion may replace it, so that a speed
        /// hovering at one of the pilot's thresholds does not make the face flicker. A request
        /// made during the hold shows when the hold ends.
        /// </summary>
        private const float HOLD_TIME = 1.0f;

        // The faces, indexed by Emotion: Normal, Happy, Excited, Angry, Sad, Frightened, Dazed.
        private static readonly AvatarEye[] EYES = new AvatarEye[]
        {
            AvatarEye.Neutral,
            AvatarEye.Happy,
            AvatarEye.Shocked,
            AvatarEye.Angry,
            AvatarEye.Sad,
            AvatarEye.Shocked,
            AvatarEye.Sad
        };

        private static readonly AvatarEyebrow[] EYEBROWS = new AvatarEyebrow[]
        {
            AvatarEyebrow.Neutral,
            AvatarEyebrow.Raised,
            AvatarEyebrow.Raised,
            AvatarEyebrow.Angry,
            AvatarEyebrow.Sad,
            AvatarEyebrow.Sad,
            AvatarEyebrow.Neutral
        };

        private static readonly AvatarMouth[] MOUTHS = new AvatarMouth[]
        {
            AvatarMouth.Neutral,
            AvatarMouth.Happy,
            AvatarMouth.Happy,
            AvatarMouth.Angry,
            AvatarMouth.Sad,
            AvatarMouth.Shocked,
            AvatarMouth.Shocked
        };

        private Emotion currentEmotion;
        private Emotion requestedEmotion;
        private float holdTimer;
        private AvatarExpression expression;

        #endregion Data

        /// <summary>
        /// Constructor: shows the initial emotion, with no hold, so the first change shows at once.
        /// </summary>
        public AvatarEmotion(Emotion initial)
        {
            Show(initial);
            requestedEmotion = initial;
            holdTimer = 0;
        }

        /// <summary>
        /// The emotion on the face.
        /// </summary>
        public Emotion CurrentEmotion
        {
            get { return currentEmotion; }
        }

        /// <summary>
        /// The face of the current emotion.
        /// </summary>
        public AvatarExpression Expression
        {
            get { return expression; }
        }

        /// <summary>
        /// Asks for an emotion: it shows at once unless another face is still holding, and then
        /// when the hold ends. Asking again for the shown emotion cancels a waiting request.
        /// </summary>
        public void SetEmotion(Emotion newEmotion)
        {
            requestedEmotion = newEmotion;
            if (newEmotion != currentEmotion && holdTimer <= 0)
                Show(newEmotion);
        }

        /// <summary>
        /// Counts down the hold and shows a waiting emotion once it ends.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (holdTimer > 0)
                holdTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (requestedEmotion != currentEmotion && holdTimer <= 0)
                Show(requestedEmotion);
        }

        private void Show(Emotion newEmotion)
        {
            currentEmotion = newEmotion;
            holdTimer = HOLD_TIME;

            int index = (int)newEmotion;
            expression.LeftEye = EYES[index];
            expression.RightEye = EYES[index];
            expression.LeftEyebrow = EYEBROWS[index];
            expression.RightEyebrow = EYEBROWS[index];
            expression.Mouth = MOUTHS[index];
        }
    }
}
