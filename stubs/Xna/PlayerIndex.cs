// Stand-in for XNA 3.1 Microsoft.Xna.Framework.PlayerIndex.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// One of the four players (pads).
    /// </summary>
    public enum PlayerIndex
    {
        /// <summary>Player one.</summary>
        One = 0,
        /// <summary>Player two.</summary>
        Two = 1,
        /// <summary>Player three.</summary>
        Three = 2,
        /// <summary>Player four.</summary>
        Four = 3,
    }
}
