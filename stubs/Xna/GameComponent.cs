// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GameComponent.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A component that the game updates every step while it is enabled.
    /// </summary>
    public class GameComponent : IGameComponent, IDisposable
    {
        private Game game;
        private bool enabled = true;

        /// <summary>Creates a component for the game.</summary>
        public GameComponent(Game game)
        {
            this.game = game;
        }

        /// <summary>Gets the game this component belongs to.</summary>
        public Game Game
        {
            get { return this.game; }
        }

        /// <summary>Gets or sets whether the game updates this component.</summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        /// <summary>Initializes the component.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>Updates the component.</summary>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>Releases the component.</summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>Releases the component's resources.</summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
