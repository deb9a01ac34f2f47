using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// Plays a default avatar animation and a set of named animations side by side, and blends
    /// the named ones over the default by one weight each. The blended bones are relative to the
    /// avatar's bind pose, so identity is the bind pose.
    /// Public so that its nested Clip can be read by the XmlSerializer.
    /// </summary>
    public class AvatarMultiBlendAnimation
    {
        #region Clip data

        /// <summary>
        /// One bone's transform from a time in a clip onwards.
        /// </summary>
        public class Keyframe
        {
            /// <summary>
            /// Seconds from the start of the clip.
            /// </summary>
            public float Time;

            /// <summary>
            /// The bone this key moves.
            /// </summary>
            public int Bone;

            /// <summary>
            /// The bone's transform relative to its bind pose.
            /// </summary>
            public Matrix Transform = Matrix.Identity;
        }

        /// <summary>
        /// An avatar animation clip, loaded as content. Keyframes are sorted by time; a bone with
        /// no key yet stays in its bind pose, so a blank clip is the bind pose throughout.
        /// </summary>
        public class Clip
        {
            /// <summary>
            /// Length of the clip in seconds.
            /// </summary>
            public float Length;

            /// <summary>
            /// The keyframes, sorted by time.
            /// </summary>
            public List<Keyframe> Keyframes = new List<Keyframe>();
        }

        /// <summary>
        /// Plays one clip: its time and the bone transforms of its keyframes up to that time.
        /// </summary>
        private class ClipPlayer
        {
            private Clip clip;
            private float time;
            private int nextKeyframe;
            private Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];

            public ClipPlayer(Clip clip)
            {
                this.clip = clip;
                Reset();
            }

            public Matrix[] Bones
            {
                get { return bones; }
            }

            public void Reset()
            {
                time = 0;
                nextKeyframe = 0;
                for (int i = 0; i < bones.Length; i++)
                    bones[i] = Matrix.Identity;
                ReadKeyframes();
            }

            public void Advance(TimeSpan elapsed, bool loop)
            {
                time += (float)elapsed.TotalSeconds;
                if (clip.Length <= 0)
                {
                    time = 0;
                }
                else if (time >= clip.Length)
                {
                    if (loop)
                    {
                        // Start again from the bind pose and replay the keys up to the wrapped time.
                        float wrapped = time % clip.Length;
                        Reset();
                        time = wrapped;
                    }
                    else
                    {
                        time = clip.Length;
                    }
                }
                ReadKeyframes();
            }

            private void ReadKeyframes()
            {
                while (nextKeyframe < clip.Keyframes.Count && clip.Keyframes[nextKeyframe].Time <= time)
                {
                    Keyframe key = clip.Keyframes[nextKeyframe];
                    bones[key.Bone] = key.Transform;
                    nextKeyframe++;
                }
            }
        }

        #endregion Clip data

        #region Data

        /// <summary>
        /// Content folder of the avatar animation clips; a clip's asset is its name in here.
        /// </summary>
        private const string ANIMATION_FOLDER = "Animations/Avatar/";

        private string defaultAnimation;
        private string[] animationNames;

        private ClipPlayer defaultPlayer;
        private ClipPlayer[] players;

        /// <summary>
        /// Each update's weights, scaled so that they and the default's weight add up to one.
        /// </summary>
        private float[] blendWeights;

        private Matrix[] bones;
        private ReadOnlyCollection<Matrix> boneTransforms;

        #endregion Data

        /// <summary>
        /// Constructor: the default animation plays under the named ones.
        /// </summary>
        public AvatarMultiBlendAnimation(string defaultAnimation, string[] animationNames)
        {
            this.defaultAnimation = defaultAnimation;
            this.animationNames = animationNames;
            this.blendWeights = new float[animationNames.Length];

            this.bones = new Matrix[AvatarRenderer.BoneCount];
            for (int i = 0; i < bones.Length; i++)
                bones[i] = Matrix.Identity;
            this.boneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        /// <summary>
        /// The blended bone transforms, relative to the bind pose; a live view of BonesForEdit.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        /// <summary>
        /// The blended bone transforms, for editing in place after a blend (hand IK).
        /// </summary>
        public Matrix[] BonesForEdit
        {
            get { return bones; }
        }

        /// <summary>
        /// Loads the default clip and one clip per animation name.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            defaultPlayer = new ClipPlayer(content.Load<Clip>(ANIMATION_FOLDER + defaultAnimation));
            players = new ClipPlayer[animationNames.Length];
            for (int i = 0; i < animationNames.Length; i++)
                players[i] = new ClipPlayer(content.Load<Clip>(ANIMATION_FOLDER + animationNames[i]));
        }

        /// <summary>
        /// Rewinds every clip and poses the bones at the start of the default animation.
        /// Call after LoadContent.
        /// </summary>
        public void InitialiseDefaultAnimation()
        {
            defaultPlayer.Reset();
            for (int i = 0; i < players.Length; i++)
                players[i].Reset();
            Array.Copy(defaultPlayer.Bones, bones, bones.Length);
        }

        /// <summary>
        /// Advances every clip and blends each bone's matrix linearly, component by component.
        /// </summary>
        public void UpdateBlendSimple(TimeSpan elapsed, float[] weights, bool loop)
        {
            float defaultWeight = Advance(elapsed, weights, loop);
            for (int b = 0; b < bones.Length; b++)
            {
                Matrix blend = new Matrix();
                AddScaled(ref blend, defaultPlayer.Bones[b], defaultWeight);
                for (int i = 0; i < players.Length; i++)
                {
                    if (blendWeights[i] != 0)
                        AddScaled(ref blend, players[i].Bones[b], blendWeights[i]);
                }
                bones[b] = blend;
            }
        }

        /// <summary>
        /// Advances every clip and blends each bone's scale and translation linearly and its
        /// rotation as a normalised weighted sum of quaternions.
        /// </summary>
        public void UpdateBlendComplex(TimeSpan elapsed, float[] weights, bool loop)
        {
            float defaultWeight = Advance(elapsed, weights, loop);
            for (int b = 0; b < bones.Length; b++)
            {
                Vector3 scale;
                Quaternion rotation;
                Vector3 translation;
                defaultPlayer.Bones[b].Decompose(out scale, out rotation, out translation);

                // The default's rotation picks the hemisphere, so that q and -q do not cancel.
                Quaternion reference = rotation;
                Vector3 blendScale = scale * defaultWeight;
                Vector3 blendTranslation = translation * defaultWeight;
                Quaternion blendRotation = new Quaternion(rotation.X * defaultWeight, rotation.Y * defaultWeight,
                    rotation.Z * defaultWeight, rotation.W * defaultWeight);

                for (int i = 0; i < players.Length; i++)
                {
                    float weight = blendWeights[i];
                    if (weight == 0)
                        continue;

                    players[i].Bones[b].Decompose(out scale, out rotation, out translation);
                    blendScale += scale * weight;
                    blendTranslation += translation * weight;

                    float dot = reference.X * rotation.X + reference.Y * rotation.Y +
                        reference.Z * rotation.Z + reference.W * rotation.W;
                    if (dot < 0)
                        weight = -weight;
                    blendRotation.X += rotation.X * weight;
                    blendRotation.Y += rotation.Y * weight;
                    blendRotation.Z += rotation.Z * weight;
                    blendRotation.W += rotation.W * weight;
                }

                float length = (float)Math.Sqrt(blendRotation.X * blendRotation.X + blendRotation.Y * blendRotation.Y +
                    blendRotation.Z * blendRotation.Z + blendRotation.W * blendRotation.W);
                if (length > 0)
                {
                    blendRotation = new Quaternion(blendRotation.X / length, blendRotation.Y / length,
                        blendRotation.Z / length, blendRotation.W / length);
                }
                else
                {
                    blendRotation = Quaternion.Identity;
                }

                bones[b] = Matrix.CreateScale(blendScale) * Matrix.CreateFromQuaternion(blendRotation) *
                    Matrix.CreateTranslation(blendTranslation);
            }
        }

        /// <summary>
        /// Advances every clip and fills blendWeights; returns the default animation's weight.
        /// The default fills whatever the weights leave below one; above one they are scaled
        /// down to add up to one and the default gets nothing.
        /// </summary>
        private float Advance(TimeSpan elapsed, float[] weights, bool loop)
        {
            defaultPlayer.Advance(elapsed, loop);
            float sum = 0;
            for (int i = 0; i < players.Length; i++)
            {
                players[i].Advance(elapsed, loop);
                sum += weights[i];
            }

            float defaultWeight = Math.Max(0, 1 - sum);
            float total = defaultWeight + sum;
            for (int i = 0; i < players.Length; i++)
                blendWeights[i] = weights[i] / total;
            return defaultWeight / total;
        }

        /// <summary>
        /// sum += m * weight, component by component.
        /// </summary>
        private static void AddScaled(ref Matrix sum, Matrix m, float weight)
        {
            sum.M11 += m.M11 * weight; sum.M12 += m.M12 * weight; sum.M13 += m.M13 * weight; sum.M14 += m.M14 * weight;
            sum.M21 += m.M21 * weight; sum.M22 += m.M22 * weight; sum.M23 += m.M23 * weight; sum.M24 += m.M24 * weight;
            sum.M31 += m.M31 * weight; sum.M32 += m.M32 * weight; sum.M33 += m.M33 * weight; sum.M34 += m.M34 * weight;
            sum.M41 += m.M41 * weight; sum.M42 += m.M42 * weight; sum.M43 += m.M43 * weight; sum.M44 += m.M44 * weight;
        }
    }
}
