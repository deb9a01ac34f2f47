// Stand-in for EasyStorage's PlayerSaveDevice: one player's own container.
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    /// <summary>
    /// One player's device and container; its folder is StorageRoot/&lt;player&gt;/containerName (e.g. Storage/Two/...).
    /// </summary>
    public class PlayerSaveDevice : SaveDevice
    {
        private PlayerIndex player;

        /// <summary>Creates the device of the player on that pad for the named container.</summary>
        public PlayerSaveDevice(string containerName, PlayerIndex player)
            : base(containerName)
        {
            this.player = player;
        }

        /// <summary>Gets StorageRoot/&lt;player&gt;/containerName.</summary>
        public override string ContainerFolder
        {
            get { return Path.Combine(Path.Combine(EasyStorageSettings.StorageRoot, this.player.ToString()), this.ContainerName); }
        }
    }
}
