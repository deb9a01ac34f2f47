// Stand-in for EasyStorage's ISaveDevice.
namespace EasyStorage
{
    /// <summary>
    /// Files in one storage container.
    /// </summary>
    public interface ISaveDevice
    {
        /// <summary>Tells whether the file exists in the container.</summary>
        bool FileExists(string fileName);

        /// <summary>Opens the file for reading and hands it to the action; false if that failed.</summary>
        bool Load(string fileName, FileAction loadAction);

        /// <summary>Creates (or replaces) the file and hands it to the action for writing; false if that failed.</summary>
        bool Save(string fileName, FileAction saveAction);
    }
}
