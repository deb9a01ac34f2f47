// Stand-in for EasyStorage's SaveDevice: one storage device, a folder on disk.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    /// <summary>
    /// A save device for one container. The only device is the folder EasyStorageSettings.StorageRoot;
    /// PromptForDevice selects it at once.
    /// </summary>
    public abstract class SaveDevice : IGameComponent, ISaveDevice
    {
        private string containerName;
        private bool hasValidStorageDevice;

        /// <summary>Creates a device for the named container, with no device selected yet.</summary>
        protected SaveDevice(string containerName)
        {
            this.containerName = containerName;
        }

        /// <summary>Raised when a device has been selected.</summary>
        public event EventHandler DeviceSelected;

        /// <summary>Raised when the player cancels the device selector (never, here).</summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;

        /// <summary>Raised when the selected device goes away (never, here).</summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        /// <summary>Gets the container's name.</summary>
        protected string ContainerName
        {
            get { return this.containerName; }
        }

        /// <summary>Gets whether a device has been selected.</summary>
        public bool HasValidStorageDevice
        {
            get { return this.hasValidStorageDevice; }
        }

        /// <summary>Gets the folder that holds this container's files (stand-in only, for tests).</summary>
        public abstract string ContainerFolder
        {
            get;
        }

        /// <summary>Called when added to the game's components.</summary>
        public void Initialize()
        {
        }

        /// <summary>Selects the one storage device at once and raises DeviceSelected.</summary>
        public void PromptForDevice()
        {
            this.hasValidStorageDevice = true;
            if (this.DeviceSelected != null)
            {
                this.DeviceSelected(this, EventArgs.Empty);
            }
        }

        /// <summary>Tells whether the file exists in the container.</summary>
        public bool FileExists(string fileName)
        {
            return this.hasValidStorageDevice && File.Exists(Path.Combine(this.ContainerFolder, fileName));
        }

        /// <summary>Opens the file for reading and hands it to the action; false without a device, file or on error.</summary>
        public bool Load(string fileName, FileAction loadAction)
        {
            if (!this.FileExists(fileName))
            {
                return false;
            }

            try
            {
                using (FileStream stream = File.OpenRead(Path.Combine(this.ContainerFolder, fileName)))
                {
                    loadAction(stream);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>Creates the container folder and the file and hands it to the action; false without a device or on error.</summary>
        public bool Save(string fileName, FileAction saveAction)
        {
            if (!this.hasValidStorageDevice)
            {
                return false;
            }

            try
            {
                Directory.CreateDirectory(this.ContainerFolder);
                using (FileStream stream = File.Create(Path.Combine(this.ContainerFolder, fileName)))
                {
                    saveAction(stream);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
