// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.AvatarMouth.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The shapes an avatar's mouth can take.
    /// </summary>
    public enum AvatarMouth
    {
        /// <summary>At rest.</summary>
        Neutral,
        /// <summary>Happy.</summary>
        Happy,
        /// <summary>Sad.</summary>
        Sad,
        /// <summary>Angry.</summary>
        Angry,
        /// <summary>Shocked.</summary>
        Shocked,
    }
}
