// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.AvatarDescription: a valid, featureless description.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// What an avatar looks like.
    /// </summary>
    public class AvatarDescription
    {
        private AvatarDescription()
        {
        }

        /// <summary>Gets whether the description can be drawn (always).</summary>
        public bool IsValid
        {
            get { return true; }
        }

        /// <summary>Makes a random avatar description.</summary>
        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }
    }
}
