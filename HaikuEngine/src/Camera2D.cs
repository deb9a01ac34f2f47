
#region XNA
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Haiku.Engine
{
    /// <summary>
    /// Stores a 2D position, a horizontal view width and an aspect ratio. It builds no matrix, and
    /// Update and Reset leave all three values unchanged.
    /// </summary>
    public class Camera2D
    {

        #region Fields

        Vector2 position;

        // How much of the world do we see horizontally?

        float viewWidth;

        // Aspect ratio of our display.

        float aspectRatio;

        #endregion


        #region Properties


        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public Vector2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }









        /// <summary>
        /// Gets or sets the view width.
        /// </summary>
        public float ViewWidth
        {
            get { return this.viewWidth; }
            set { this.viewWidth = value; }
        }


        /// <summary>
        /// Gets or sets the aspect ratio.
        /// </summary>
        public float AspectRatio
        {
            get { return this.aspectRatio; }
            set { this.aspectRatio = value; }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Constructs a new 2D camera.
        /// </summary>
        public Camera2D(Vector2 startPosition, float viewWidth, float aspectRatio)
        {
            this.position = startPosition;
            // Stored exactly as given, with no range check, so zero or negative widths and ratios
            // are kept as they are.
            this.viewWidth = viewWidth;
            this.aspectRatio = aspectRatio;
        }


        #endregion


        #region Update and Draw


        /// <summary>
        /// Updates the camera.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            
        }


        #endregion


        #region Public Methods

        /// <summary>
        /// Resets the camera. Nothing needs resetting yet.
        /// </summary>
        public void Reset()
        {
        }


        #endregion
    }
}
