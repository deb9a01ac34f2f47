/*
 * Drives the glider pilot's avatar: it picks the avatar's look, sets its facial emotion and blends
 * its flying animations from the steering input. SetAvatar builds the renderer and avatar and must
 * run before Update. Submit hands the avatar to the render manager and obtains the rendered avatar
 * handle that Update writes bones and expression into, so Submit must also precede Update. Each
 * Update derives the emotion from crash state, speed or a random timer, smooths the steering
 * direction into four blend weights, and animates either through the blend animation or through a
 * ragdoll after a crash. Ragdoll, hand IK and complex blending are switched by static flags, and
 * all three start off.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Haiku.Engine;
using SynapseGaming.LightingSystem.Rendering;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// Acts as an aviator, flying the glider.
    /// Can be an XBOX user.
    /// </summary>
    internal class Pilot
    {
        #region Data

        /// <summary>
        /// Above this speed the pilot looks excited.
        /// </summary>
        private const float EXCITED_SPEED = 45;
        /// <summary>
        /// Above this speed the pilot looks frightened. This is checked before the excited
        /// threshold.
        /// </summary>
        private const float FRIGHTENED_SPEED = 80;

        /// <summary>
        /// Base period in seconds for picking a random emotion while flying calmly. Each new period
        /// is chosen between 17.5 and 22.5 s.
        /// </summary>
        private const float RANDOM_EMOTION_TIME = 20;

        /// <summary>
        /// Multiplied by frame time to give the lerp factor. At 60 fps, 0.0167 s × 6 ≈ 0.1, so the
        /// direction moves about a tenth of the way toward the input each frame.
        /// </summary>
        private const float LERP_MULTIBLEND_TO_DIRECTION_RATE = 6.0f;

        /// <summary>
        /// Factor applied to frame time before advancing the animation. A 16.67 ms frame advances
        /// the animation by about 9.47 ms.
        /// </summary>
        private const float ANIMATION_SPEED = 0.568F; // good for 96fps models

        private const string DEFAULT_ANIMATION_NAME = "idle";

        private Avatar avatar;
        private AvatarDescription avatarDesc;
        private AvatarRenderer avatarRenderer;
        private AvatarMultiBlendAnimation multiAnimation;
        SynapseGaming.LightingSystem.Rendering.IAvatar synapseAvatar;
        private AvatarEmotion emotion;
        /// <summary>
        /// One weight per entry in ANIMATION_NAMES, rebuilt every Update.
        /// </summary>
        private float[] blendWeightings;

        private IKAnimator leftHandIK;
        private IKAnimator rightHandIK;

        private AvatarRagdoll ragdoll;
        private bool ragdolled;

        private bool initialisedRagdoll;

        private bool crashed;

        private bool fixedEmotion;

        #endregion Data

        /// <summary>
        /// Smoothed direction from the previous Update, used as the lerp start.
        /// </summary>
        private Vector2 previousDirection = Vector2.Zero;
        private float randomEmotionTimer = RANDOM_EMOTION_TIME;

        #region Constructor

        /// <summary>
        /// Order matters: blend weight index i drives the animation named at index i.
        /// </summary>
        private static readonly string[] ANIMATION_NAMES = new string[]
        {
            "left_turn",
            "right_turn",
            "dive",
            "climb"
        };

        /// <summary>
        /// Static switches for optional features. The ragdoll is created and used only when
        /// doRagdoll is true. IK and complex blending are used only when their flags are true.
        /// </summary>
        static bool doRagdoll = false;
        static bool doIK = false;
        static bool doComplexBlend = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public Pilot()
        {
            // The blend animation gets the default clip name plus the four directional clips.
            multiAnimation = new AvatarMultiBlendAnimation(DEFAULT_ANIMATION_NAME, ANIMATION_NAMES);
            blendWeightings = new float[ANIMATION_NAMES.Length];
            emotion = new AvatarEmotion(Emotion.Happy);

            ZeroBlendWeights();
            
            // start with idle anim
            blendWeightings[0] = 1.0f;
        }

        #endregion Constructor

        #region Position

        public Matrix World
        {
            get { return avatar.World; }
            set { avatar.World = value; }
        }

        #endregion

        public Emotion CurrentEmotion
        {
            get { return emotion.CurrentEmotion; }
        }

        private void ZeroBlendWeights()
        {
            for (int i = 0; i < blendWeightings.Length; i++)
                blendWeightings[i] = 0.0f;
        }

        /// <summary>
        /// LoadContent
        /// </summary>
        /// <param name="content"></param>
        public void LoadContent(ContentManager content)
        {
            multiAnimation.LoadContent(content);
        }

        /// <summary>
        /// SetAvatar
        /// </summary>
        /// <param name="player"></param>
        /// <param name="useGamerAvatar"></param>
        public void SetAvatar(PlayerIndex player, bool useGamerAvatar)
        {
            // Cleared first, so a stale description is never reused if no suitable gamer is found.
            avatarDesc = null;

            // A previously built avatar is taken out of the render manager and its renderer
            // disposed before a new one is made.
            if (avatarRenderer != null)
            {
                Remove();
                Unload();
            }

            // get Gamer avatar if requested
            if (useGamerAvatar)
            {
                // Uses the avatar of the first signed-in, non-guest gamer whose player index
                // matches.
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    if (Gamer.SignedInGamers[i].PlayerIndex == player &&
                        !Gamer.SignedInGamers[i].IsGuest)
                    {
                        avatarDesc = Gamer.SignedInGamers[i].Avatar;
                        break;
                    }
                }
            }

            // else use random
            if (avatarDesc == null || !avatarDesc.IsValid)
            {
                // Falls back to a random avatar when none was found or the found one is not valid.
                avatarDesc = AvatarDescription.CreateRandom();
            }

            avatarRenderer = new AvatarRenderer(avatarDesc, false);
            avatar = new Avatar(avatarRenderer, avatarDesc);
            avatar.Visibility = SynapseGaming.LightingSystem.Core.ObjectVisibility.RenderedAndCastShadows;

            // The default animation is initialised before its bone transforms are handed to the
            // avatar as skin bones.
            multiAnimation.InitialiseDefaultAnimation();

            avatar.SkinBones = multiAnimation.BoneTransforms;

            avatar.World = Matrix.Identity;

            if (doRagdoll)
                ragdoll = new AvatarRagdoll(avatarRenderer);

            ragdolled = false;

            // Fixed bone index chains for the left and right hand IK animators. They are used only
            // when doIK is true.
            List<int> lhIndices = new List<int>(4);
            lhIndices.Add(33);
            lhIndices.Add(25);
            lhIndices.Add(20);
            lhIndices.Add(12);

            leftHandIK = new IKAnimator(lhIndices, avatarRenderer);

            List<int> rhIndices = new List<int>(4);
            rhIndices.Add(36);
            rhIndices.Add(28);
            rhIndices.Add(22);
            rhIndices.Add(16);
            rightHandIK = new IKAnimator(rhIndices, avatarRenderer);

            // A freshly set avatar starts with the sad emotion.
            emotion.SetEmotion(Emotion.Sad);
        }

        /// <summary>
        /// Unload
        /// </summary>
        public void Unload()
        {
            // Only the description and avatar are cleared. The disposed renderer stays referenced,
            // and SetAvatar checks it to decide whether to remove and unload again.
            avatarRenderer.Dispose();
            avatarDesc = null;
            avatar = null;
        }

        /// <summary>
        /// Reset
        /// </summary>
        public void Reset()
        {
            // The ragdoll is reset only if it was actually started, which requires doRagdoll.
            crashed = false;
            if (ragdolled)
            {
                ragdolled = false;
                ragdoll.Reset();
            }
        }

        /// <summary>
        /// OnGliderCrashed
        /// </summary>
        /// <param name="velocity"></param>
        public void OnGliderCrashed(Vector3 velocity)
        {
            emotion.SetEmotion(Emotion.Sad);
            crashed = true;
            if (doRagdoll)
            {
                // The ragdoll starts from the current animated pose and world matrix, carrying the
                // glider's velocity at the crash.
                ragdoll.Start(multiAnimation.BoneTransforms, this.World, velocity);
                ragdolled = true;
            }
        }

        /// <summary>
        /// SetEmotion
        /// </summary>
        /// <param name="newEmotion"></param>
        public void SetEmotion(Emotion newEmotion)
        {
            emotion.SetEmotion(newEmotion);
        }

        public bool FixedEmotion
        {
            get { return fixedEmotion; }
            set
            {
                // Switching from not fixed to fixed restarts the random emotion timer at its full
                // 20 s. Other transitions leave the timer untouched.
                if (!FixedEmotion) // turning on
                    if (value)
                    {
                        randomEmotionTimer = RANDOM_EMOTION_TIME;
                    }

                fixedEmotion = value;
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="pilotDirection"></param>
        /// <param name="leftHandPosition"></param>
        /// <param name="rightHandPosition"></param>
        /// <param name="speed"></param>
        public void Update(GameTime gameTime, Vector2 pilotDirection,
            Vector3 leftHandPosition, Vector3 rightHandPosition,
            float speed)
        {
            // Nothing is updated until the avatar renderer has finished loading.
            if (!avatarRenderer.IsLoaded)
                return;

            // update emotion
            if (!fixedEmotion)
            {
                // Priority order: crashed gives sad, then frightened above 80, then excited above
                // 45. Otherwise the random timer counts down, but only while it is positive.
                if (crashed)
                {
                    emotion.SetEmotion(Emotion.Sad);
                }
                else if(speed > FRIGHTENED_SPEED)
                {
                    emotion.SetEmotion(Emotion.Frightened);
                }
                else if (speed > EXCITED_SPEED)
                {
                    emotion.SetEmotion(Emotion.Excited);
                }
                else if (randomEmotionTimer > 0)
                {
                    randomEmotionTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (randomEmotionTimer <= 0)
                    {
                        // When the timer runs out, an emotion is chosen from the first few enum
                        // values and the timer is restarted with a new random period.
                        int random = PseudoRandom.Next(0, 3);
                        emotion.SetEmotion((Emotion)random);
                        randomEmotionTimer = PseudoRandom.Next(RANDOM_EMOTION_TIME * 0.875f, RANDOM_EMOTION_TIME * 1.125f);
                    }
                }
            }

            emotion.Update(gameTime);

            // The ragdoll is initialised lazily, on the first Update after loading.
            if (doRagdoll)
            {
                if (!initialisedRagdoll)
                {
                    ragdoll.Initialise();
                    initialisedRagdoll = true;
                }
            }

            // update animation
            ZeroBlendWeights();
            
            // lerp for better results with digital input
            pilotDirection = Vector2.Lerp(previousDirection, pilotDirection,
                (float)gameTime.ElapsedGameTime.TotalSeconds * LERP_MULTIBLEND_TO_DIRECTION_RATE);

            // The smoothed value is saved so the next frame continues from it rather than from the
            // raw input.
            this.previousDirection = pilotDirection;
            
            // Each axis feeds at most one weight, by sign. Positive X goes to weight 0 and
            // negative X to weight 1, while positive Y goes to weight 2 and negative Y to weight
            // 3. For example, (0.5, -0.3) gives weights 0.5, 0, 0, 0.3.
            if (pilotDirection.X > 0)
            {
                blendWeightings[0] = pilotDirection.X;
            }
            else if (pilotDirection.X < 0)
            {
                blendWeightings[1] = -pilotDirection.X;
            }
            if (pilotDirection.Y > 0)
            {
                blendWeightings[2] = pilotDirection.Y;
            }
            else if (pilotDirection.Y < 0)
            {
                blendWeightings[3] = -pilotDirection.Y;
            }
           
            // After a crash with ragdoll on, the ragdoll drives both the world matrix and the skin
            // bones. The blend animation and IK are skipped.
            if (ragdolled)
            {
                // ragdoll
                this.World = ragdoll.Update(gameTime);
                synapseAvatar.SkinBones = ragdoll.BoneTransforms;
            }
            else
            {
                // animation
                TimeSpan blendtime = gameTime.ElapsedGameTime;
                // Scales the frame's ticks by ANIMATION_SPEED before blending.
                blendtime = new TimeSpan((long)(blendtime.Ticks * ANIMATION_SPEED));
                if (doComplexBlend)
                {
                    multiAnimation.UpdateBlendComplex(blendtime, blendWeightings, true);
                }
                else
                {
                    multiAnimation.UpdateBlendSimple(blendtime, blendWeightings, true);
                }

                // IK

                if (doIK)
                {
                    // IK edits the blended bones toward the given hand positions before they are
                    // copied to the rendered avatar.
                    leftHandIK.Update(multiAnimation.BonesForEdit, leftHandPosition);
                    rightHandIK.Update(multiAnimation.BonesForEdit, rightHandPosition);
                }

                // synapseAvatar is assigned only in Submit, so Submit must have run before the
                // animated path gets here.
                synapseAvatar.SkinBones = multiAnimation.BoneTransforms;
            }

            // The expression is written every frame, whichever path set the bones.
            synapseAvatar.Expression = emotion.Expression;
        }

        /// <summary>
        /// Submit
        /// </summary>
        public void Submit()
        {
            // After submitting, the render manager's avatar list is read and its first entry is
            // kept as the handle that Update writes bones and expression into.
            RenderManager.Instance.Submit(avatar);

            // HACK : The constructor we need is internal.
            List<SynapseGaming.LightingSystem.Rendering.IAvatar> avatars = new List<SynapseGaming.LightingSystem.Rendering.IAvatar>(1);
            RenderManager.Instance.GetAvatars(avatars);
            synapseAvatar = avatars[0];
        }

        /// <summary>
        /// Remove
        /// </summary>
        public void Remove()
        {
            RenderManager.Instance.Remove(avatar);
        }

    }
}
