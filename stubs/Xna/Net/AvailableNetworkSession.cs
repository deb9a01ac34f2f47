// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.AvailableNetworkSession: never found here.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A session found by NetworkSession.Find, which can be joined.
    /// </summary>
    public class AvailableNetworkSession
    {
        private AvailableNetworkSession()
        {
        }
    }
}
