// Stand-in for EasyStorage's EasyStorageSettings: also holds where the one storage device lives.
using System;
using System.IO;

namespace EasyStorage
{
    /// <summary>
    /// Settings shared by every save device.
    /// </summary>
    public static class EasyStorageSettings
    {
        private static string storageRoot = Path.Combine(AppContext.BaseDirectory, "Storage");

        /// <summary>
        /// Gets or sets the folder that is the one storage device (stand-in only; default: the program's folder
        /// plus "Storage"). A test may point it elsewhere.
        /// </summary>
        public static string StorageRoot
        {
            get { return storageRoot; }
            set { storageRoot = value; }
        }

        /// <summary>Sets the languages the device messages may use (no messages are shown here).</summary>
        public static void SetSupportedLanguages(params Language[] languages)
        {
        }
    }
}
