// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.SignedInGamerCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A live, read-only view of the signed-in gamers.
    /// </summary>
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        internal void Put(SignedInGamer gamer)
        {
            int index = 0;
            while (index < this.Items.Count && this.Items[index].PlayerIndex < gamer.PlayerIndex)
            {
                index++;
            }

            this.Items.Insert(index, gamer);
        }

        internal void Take(SignedInGamer gamer)
        {
            this.Items.Remove(gamer);
        }
    }
}
