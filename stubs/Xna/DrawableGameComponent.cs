// Stand-in for XNA 3.1 Microsoft.Xna.Framework.DrawableGameComponent.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A component that the game also draws every step while it is visible.
    /// </summary>
    public class DrawableGameComponent : GameComponent
    {
        private bool visible = true;

        /// <summary>Creates a drawable component for the game.</summary>
        public DrawableGameComponent(Game game)
            : base(game)
        {
        }

        /// <summary>Gets or sets whether the game draws this component.</summary>
        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        /// <summary>Gets the game's graphics device.</summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return this.Game.GraphicsDevice; }
        }

        /// <summary>Initializes the component, then loads its content.</summary>
        public override void Initialize()
        {
            base.Initialize();
            this.LoadContent();
        }

        /// <summary>Draws the component.</summary>
        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>Loads the component's content.</summary>
        protected virtual void LoadContent()
        {
        }

        /// <summary>Unloads the component's content.</summary>
        protected virtual void UnloadContent()
        {
        }

        /// <summary>Unloads the content when the component is disposed.</summary>
        protected override void Dispose(bool disposing)
        {
            this.UnloadContent();
            base.Dispose(disposing);
        }
    }
}
