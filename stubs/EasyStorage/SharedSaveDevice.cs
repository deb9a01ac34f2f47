// Stand-in for EasyStorage's SharedSaveDevice: the container shared by every player.
namespace EasyStorage
{
    /// <summary>
    /// The device and container every player shares; its folder is StorageRoot/containerName.
    /// </summary>
    public class SharedSaveDevice : SaveDevice
    {
        /// <summary>Creates the shared device for the named container.</summary>
        public SharedSaveDevice(string containerName)
            : base(containerName)
        {
        }

        /// <summary>Gets StorageRoot/containerName.</summary>
        public override string ContainerFolder
        {
            get { return System.IO.Path.Combine(EasyStorageSettings.StorageRoot, this.ContainerName); }
        }
    }
}
