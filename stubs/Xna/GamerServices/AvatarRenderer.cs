// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.AvatarRenderer: a skeleton, nothing drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Draws an avatar (here: only its skeleton exists, loaded at once).
    /// </summary>
    public class AvatarRenderer : IDisposable
    {
        /// <summary>The number of bones in an avatar skeleton.</summary>
        public const int BoneCount = 71;

        private static ReadOnlyCollection<Matrix> bindPose = CreateBindPose();
        private static ReadOnlyCollection<int> parentBones = CreateParentBones();

        /// <summary>Creates a renderer for the description.</summary>
        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
        }

        /// <summary>Gets whether the avatar has loaded (at once).</summary>
        public bool IsLoaded
        {
            get { return true; }
        }

        /// <summary>Gets each bone's bind pose, relative to its parent: the root at the origin, every other bone 0.1 above its parent.</summary>
        public ReadOnlyCollection<Matrix> BindPose
        {
            get { return bindPose; }
        }

        /// <summary>Gets each bone's parent (-1 for the root; a parent always comes before its child).</summary>
        public ReadOnlyCollection<int> ParentBones
        {
            get { return parentBones; }
        }

        /// <summary>Releases the renderer.</summary>
        public void Dispose()
        {
        }

        private static ReadOnlyCollection<Matrix> CreateBindPose()
        {
            List<Matrix> pose = new List<Matrix>(BoneCount);
            pose.Add(Matrix.Identity);
            for (int i = 1; i < BoneCount; i++)
            {
                pose.Add(Matrix.CreateTranslation(new Vector3(0f, 0.1f, 0f)));
            }

            return new ReadOnlyCollection<Matrix>(pose);
        }

        /// <summary>
        /// Every bone hangs from the root, except the two arm chains the game's IK names
        /// (12-20-25-33 and 16-22-28-36), which hang from each other.
        /// </summary>
        private static ReadOnlyCollection<int> CreateParentBones()
        {
            int[] parents = new int[BoneCount];
            parents[0] = -1;
            parents[20] = 12;
            parents[25] = 20;
            parents[33] = 25;
            parents[22] = 16;
            parents[28] = 22;
            parents[36] = 28;
            return new ReadOnlyCollection<int>(parents);
        }
    }
}
