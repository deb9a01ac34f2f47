// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.AvatarEyebrow.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The shapes an avatar's eyebrow can take.
    /// </summary>
    public enum AvatarEyebrow
    {
        /// <summary>At rest.</summary>
        Neutral,
        /// <summary>Raised.</summary>
        Raised,
        /// <summary>Sad.</summary>
        Sad,
        /// <summary>Angry.</summary>
        Angry,
    }
}
