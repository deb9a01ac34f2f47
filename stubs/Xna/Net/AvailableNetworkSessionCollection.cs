// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.AvailableNetworkSessionCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The sessions a search found.
    /// </summary>
    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection()
            : base(new List<AvailableNetworkSession>())
        {
        }
    }
}
