using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;

using Haiku.Engine;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// Base class for all objects that have position, rotation and scale, and can be drawn.
    /// </summary>
    abstract class BaseObject
    {
        private SceneObject sceneObject;
        private Vector3 position = Vector3.Zero;
        private Vector3 angles = Vector3.Zero;
        private Vector3 scale = Vector3.One;
        private Matrix world = Matrix.Identity;
        private bool visible;

        /// <summary>
        /// Underlying method for drawing an object, thus this instance's associated 3D representation.
        /// </summary>
        public SceneObject SceneObject
        {
            get { return sceneObject; }
            set { sceneObject = value; }
        }
        /// <summary>
        /// True if already submitted to RenderManager for drawing.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
        }

        /// <summary>
        /// Sets and gets the position of the object's center in world space.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                UpdateWorldMatrix();
            }
        }
        /// <summary>
        /// Sets and gets the yaw, pitch, and roll about the center of the object.
        /// </summary>
        public Vector3 Angles
        {
            get { return angles; }
            set
            {
                angles = value;
                UpdateWorldMatrix();
            }
        }
        /// <summary>
        /// Sets and gets the change in size of the object.
        /// </summary>
        public Vector3 Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                UpdateWorldMatrix();
            }
        }
        /// <summary>
        /// Gets the current composite of position, rotation, and scale.
        /// </summary>
        public Matrix World
        {
            get { return world; }
        }

        /// <summary>
        /// General constructor for all objects that exist in the world and can be drawn.
        /// </summary>
        /// <param name="position">Initial position.</param>
        /// <param name="angles">Initial yaw, pitch, roll.</param>
        /// <param name="scale">Initial size.</param>
        public BaseObject(Vector3 position, Vector3 angles, Vector3 scale)
        {
            this.position = position;
            this.angles = angles;
            this.scale = scale;
        }

        /// <summary>
        /// Loads content for this object.
        /// </summary>
        /// <param name="content">Reference to content pipeline.</param>
        public virtual void LoadContent(ContentManager content)
        { }

        /// <summary>
        /// Un-initializes this object.
        /// </summary>
        public virtual void Unload()
        {
            this.SceneObject = null;
        }

        /// <summary>
        /// Adds this instance to the list of objects to be rendered.
        /// </summary>
        public virtual void Submit()
        {
            // The visible flag keeps the same SceneObject from being submitted twice; Remove
            // mirrors it.
            if (!visible)
                RenderManager.Instance.Submit(this.SceneObject);
            visible = true;
        }

        /// <summary>
        /// Removes this instance from the list of objects to be rendered.
        /// </summary>
        public virtual void Remove()
        {
            if (visible)
                RenderManager.Instance.Remove(this.SceneObject);
            visible = false;
        }

        /// <summary>
        /// Updates this object's world matrix and applies it to the instance's scene component.
        /// </summary>
        protected void UpdateWorldMatrix()
        {
            // Order is scale, then rotation, then translation, so the object scales and turns
            // about its own center before it is moved.
            world = Matrix.CreateScale(scale);
            // Yaw is read from angles.Y and pitch from angles.X, so Angles holds (pitch, yaw,
            // roll) in X, Y, Z order.
            world *= Matrix.CreateFromYawPitchRoll(angles.Y, angles.X, angles.Z);
            world *= Matrix.CreateTranslation(position);

            // SceneObject must already be set before any setter runs, because every setter calls
            // this method; the constructor sets the fields directly to avoid it.
            this.sceneObject.World = world;
        }
    }
}
