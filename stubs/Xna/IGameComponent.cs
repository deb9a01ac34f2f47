// Stand-in for XNA 3.1 Microsoft.Xna.Framework.IGameComponent.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Something that can be added to Game.Components.
    /// </summary>
    public interface IGameComponent
    {
        /// <summary>Called once, when the game initializes or when added to an initialized game.</summary>
        void Initialize();
    }
}
