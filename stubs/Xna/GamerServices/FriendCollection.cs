// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.FriendCollection: always empty (no LIVE service).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer's friends list.
    /// </summary>
    public class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        internal FriendCollection()
            : base(new List<FriendGamer>())
        {
        }
    }
}
