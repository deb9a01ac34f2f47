// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.GamerCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A read-only list of the gamers in a session.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T>
        where T : NetworkGamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }
}
