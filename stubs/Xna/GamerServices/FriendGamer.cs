// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.FriendGamer.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A friend of a signed-in gamer.
    /// </summary>
    public class FriendGamer : Gamer
    {
        internal FriendGamer(string gamertag)
            : base(gamertag)
        {
        }
    }
}
