// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.NetworkSessionType.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Where a session is found: the local network or LIVE.
    /// </summary>
    public enum NetworkSessionType
    {
        /// <summary>Consoles on the same local network.</summary>
        SystemLink,
        /// <summary>LIVE matchmaking.</summary>
        PlayerMatch,
    }
}
