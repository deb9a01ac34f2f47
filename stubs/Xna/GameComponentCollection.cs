// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GameComponentCollection.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The game's components, in the order they were added.
    /// </summary>
    public class GameComponentCollection : Collection<IGameComponent>
    {
        private Game game;

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        /// <summary>Adds a component, initializing it at once if the game is already initialized.</summary>
        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            if (this.game.IsInitialized)
            {
                item.Initialize();
            }
        }
    }
}
