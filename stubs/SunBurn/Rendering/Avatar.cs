// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.Avatar and IAvatar: an avatar's pose and placement, nothing drawn.
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// An avatar as the avatar manager hands it out.
    /// </summary>
    public interface IAvatar
    {
        /// <summary>Gets or sets the skin bone transforms.</summary>
        ReadOnlyCollection<Matrix> SkinBones { get; set; }

        /// <summary>Gets or sets the facial expression.</summary>
        AvatarExpression Expression { get; set; }
    }

    /// <summary>
    /// An avatar in the scene: placement, visibility, skin bones and expression.
    /// </summary>
    public class Avatar : IAvatar
    {
        private Matrix world = Matrix.Identity;
        private ObjectVisibility visibility = ObjectVisibility.Rendered;
        private ReadOnlyCollection<Matrix> skinBones;
        private AvatarExpression expression;

        /// <summary>Makes an avatar for a renderer and description.</summary>
        public Avatar(AvatarRenderer renderer, AvatarDescription description)
        {
        }

        /// <summary>Gets or sets the world transform.</summary>
        public Matrix World
        {
            get { return this.world; }
            set { this.world = value; }
        }

        /// <summary>Gets or sets how the avatar is drawn.</summary>
        public ObjectVisibility Visibility
        {
            get { return this.visibility; }
            set { this.visibility = value; }
        }

        /// <summary>Gets or sets the skin bone transforms.</summary>
        public ReadOnlyCollection<Matrix> SkinBones
        {
            get { return this.skinBones; }
            set { this.skinBones = value; }
        }

        /// <summary>Gets or sets the facial expression.</summary>
        public AvatarExpression Expression
        {
            get { return this.expression; }
            set { this.expression = value; }
        }
    }
}
