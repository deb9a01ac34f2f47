/*
 * Abstract base that requires an Update for each frame. RenderPosition always reads the origin
 * because its private field is never reassigned.
 */
using System;
using Microsoft.Xna.Framework;

namespace Haiku.Engine
{
    public abstract class Object
    {
        private Vector3 renderPosition = Vector3.Zero;
        public Vector3 RenderPosition
        {
            get { return renderPosition; }
        }

        public abstract void Update(GameTime gameTime);
    }
}
