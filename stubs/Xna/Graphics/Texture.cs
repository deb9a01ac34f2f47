// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.Texture: the base of textures, holds no pixels.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A texture (base class).
    /// </summary>
    public abstract class Texture
    {
    }
}
