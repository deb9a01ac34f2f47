// Stand-in for the SunBurn avatar manager behind SceneInterface.AvatarManager: keeps what is submitted.
using System.Collections.Generic;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// Keeps the avatars submitted to the scene.
    /// </summary>
    public class AvatarManager
    {
        private List<Avatar> avatars = new List<Avatar>();

        internal AvatarManager()
        {
        }

        /// <summary>Adds an avatar.</summary>
        public void Submit(Avatar avatar)
        {
            this.avatars.Add(avatar);
        }

        /// <summary>Removes an avatar.</summary>
        public void Remove(Avatar avatar)
        {
            this.avatars.Remove(avatar);
        }

        /// <summary>Adds every submitted avatar to the list, in submission order.</summary>
        public void FindFast(List<IAvatar> foundAvatars)
        {
            for (int i = 0; i < this.avatars.Count; i++)
            {
                foundAvatars.Add(this.avatars[i]);
            }
        }

        /// <summary>Removes everything.</summary>
        internal void Clear()
        {
            this.avatars.Clear();
        }
    }
}
