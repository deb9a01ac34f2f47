using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Haiku.Engine
{
    /// <summary>
    /// Bends a chain of avatar bones so that its first bone (the hand) reaches a target, by
    /// cyclic coordinate descent. Works in the avatar's model space (the root at the origin).
    /// </summary>
    public class IKAnimator
    {
        private const int ITERATIONS = 8;
        private const float TOLERANCE_SQUARED = 0.0001f;
        private const float MIN_ANGLE = 0.0001f;

        private List<int> boneChain;
        private ReadOnlyCollection<Matrix> bindPose;
        private ReadOnlyCollection<int> parentBones;
        private Matrix[] animationTransforms;
        private List<Matrix> worldTransforms;
        private List<Matrix> localTransforms;

        /// <summary>
        /// Creates an IK solver for a chain of bones, listed from the end bone (the hand) towards
        /// the chain's root (the shoulder).
        /// </summary>
        public IKAnimator(List<int> boneChain, AvatarRenderer avatarRenderer)
        {
            this.boneChain = boneChain;
            this.bindPose = avatarRenderer.BindPose;
            this.parentBones = avatarRenderer.ParentBones;

            int boneCount = this.bindPose.Count;
            this.animationTransforms = new Matrix[boneCount];
            this.worldTransforms = new List<Matrix>(boneCount);
            this.localTransforms = new List<Matrix>(boneCount);
            for (int i = 0; i < boneCount; i++)
            {
                this.worldTransforms.Add(Matrix.Identity);
                this.localTransforms.Add(Matrix.Identity);
            }
        }

        /// <summary>
        /// Rotates the chain's bones so that the end bone moves towards target (model space).
        /// Edits the animation transforms of the chain's bones in place.
        /// </summary>
        public void Update(IList<Matrix> bones, Vector3 target)
        {
            int boneCount = Math.Min(bones.Count, this.animationTransforms.Length);
            for (int i = 0; i < boneCount; i++)
            {
                this.animationTransforms[i] = bones[i];
            }

            int endBone = this.boneChain[0];
            for (int iteration = 0; iteration < ITERATIONS; iteration++)
            {
                for (int link = 1; link < this.boneChain.Count; link++)
                {
                    UpdateTransforms(this.worldTransforms, this.localTransforms, Matrix.Identity,
                        this.bindPose, this.animationTransforms, this.parentBones);

                    Vector3 end = this.worldTransforms[endBone].Translation;
                    if ((target - end).LengthSquared() < TOLERANCE_SQUARED)
                    {
                        CopyChain(bones);
                        return;
                    }

                    RotateLink(this.boneChain[link], end, target);
                }
            }

            CopyChain(bones);
        }

        /// <summary>
        /// Builds the local and world transforms of every bone: local = animation * bindPose;
        /// world = local * world[parent], the root bone using rootWorld as its parent. The lists
        /// must already hold one entry per bone; a parent must come before its children.
        /// </summary>
        public static void UpdateTransforms(List<Matrix> worldOut, List<Matrix> localOut, Matrix rootWorld,
            ReadOnlyCollection<Matrix> bindPose, Matrix[] animationTransforms, ReadOnlyCollection<int> parentBones)
        {
            int boneCount = Math.Min(bindPose.Count, animationTransforms.Length);
            for (int i = 0; i < boneCount; i++)
            {
                Matrix local = animationTransforms[i] * bindPose[i];
                int parent = parentBones[i];
                Matrix world = parent < 0 ? local * rootWorld : local * worldOut[parent];

                localOut[i] = local;
                worldOut[i] = world;
            }
        }

        /// <summary>
        /// Turns one bone about its own position so that the end bone points at the target.
        /// </summary>
        private void RotateLink(int bone, Vector3 end, Vector3 target)
        {
            Matrix world = this.worldTransforms[bone];
            Vector3 pivot = world.Translation;
            Vector3 toEnd = end - pivot;
            Vector3 toTarget = target - pivot;
            if (toEnd.LengthSquared() < TOLERANCE_SQUARED || toTarget.LengthSquared() < TOLERANCE_SQUARED)
            {
                return;
            }
            toEnd.Normalize();
            toTarget.Normalize();

            Vector3 axis = Vector3.Cross(toEnd, toTarget);
            float dot = MathHelper.Clamp(Vector3.Dot(toEnd, toTarget), -1f, 1f);
            float angle = (float)Math.Acos(dot);
            if (angle < MIN_ANGLE || axis.LengthSquared() < TOLERANCE_SQUARED * TOLERANCE_SQUARED)
            {
                return;
            }
            axis.Normalize();

            // Rotate the bone's world transform about its own position, then express the result
            // back as an animation transform: local = world * inverse(parentWorld),
            // animation = local * inverse(bindPose).
            Matrix rotated = world * Matrix.CreateTranslation(-pivot)
                * Matrix.CreateFromAxisAngle(axis, angle) * Matrix.CreateTranslation(pivot);
            int parent = this.parentBones[bone];
            Matrix parentWorld = parent < 0 ? Matrix.Identity : this.worldTransforms[parent];
            Matrix local = rotated * Matrix.Invert(parentWorld);
            this.animationTransforms[bone] = local * Matrix.Invert(this.bindPose[bone]);
        }

        /// <summary>
        /// Writes the chain's edited animation transforms back to the caller's bones.
        /// </summary>
        private void CopyChain(IList<Matrix> bones)
        {
            for (int link = 0; link < this.boneChain.Count; link++)
            {
                int bone = this.boneChain[link];
                if (bone < bones.Count)
                {
                    bones[bone] = this.animationTransforms[bone];
                }
            }
        }
    }
}
