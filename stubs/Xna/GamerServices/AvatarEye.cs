// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.AvatarEye.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The shapes an avatar's eye can take.
    /// </summary>
    public enum AvatarEye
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
