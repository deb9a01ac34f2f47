// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Storage.StorageContainer: only the title location.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Storage locations.
    /// </summary>
    public class StorageContainer
    {
        /// <summary>Gets the program's folder.</summary>
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }
    }
}
