// Stand-in for EasyStorage's FileAction delegate.
using System.IO;

namespace EasyStorage
{
    /// <summary>
    /// Reads or writes an open file.
    /// </summary>
    public delegate void FileAction(Stream stream);
}
