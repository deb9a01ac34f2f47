/*
 * Holds a pickup's world transform, a collision radius and the container and slot indices of its
 * rendered instance, and tests whether the glider has touched it. Passed compares the squared
 * distances from the transform's translation to the glider's current and previous positions
 * against the squared radius, so a hit at either position counts. Visible starts true and is
 * changed only through its setter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// Adds time to the challenge timer when passed
    /// </summary>
    class Clock
    {
        private float radius = 10.0f;

        private bool visible;
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        
        private Matrix transform = Matrix.Identity;

        public Vector3 Position
        {
            get { return transform.Translation; }
        }

        public Matrix Transform
        {
            get { return transform; }
        }


        /// <summary>
        /// Both indices start at -1, but the only constructor always overwrites them; the class
        /// itself only exposes them.
        /// </summary>
        private int instanceContainerIndex = -1;

        public int InstanceContainerIndex
        {
            get { return instanceContainerIndex; }
        }


        private int instanceIndex = -1;

        public int InstanceIndex
        {
            get { return instanceIndex; }
        }


        public Clock(Matrix transform, float radius, int instanceContainerIndex, int instanceIndex)
        {

            this.transform = transform;
            this.radius = radius;
            this.instanceContainerIndex = instanceContainerIndex;
            this.instanceIndex = instanceIndex;

            this.visible = true;

        }

        /// <summary>
        /// Checks whether either glider position falls within the sphere created by the object
        /// </summary>
        /// <param name="previousGliderPosition"></param>
        /// <param name="gliderPosition"></param>
        /// <returns></returns>
        public bool Passed(Vector3 previousGliderPosition, Vector3 gliderPosition)
        {
            Vector3 direction = this.Position - gliderPosition;
            Vector3 previousDirection = this.Position - previousGliderPosition;

            // Comparing squared lengths avoids a square root: with radius 10 the bound is 100, so
            // a point 8 units away (64) passes and one 11 away (121) does not.
            float squaredRadius = radius * radius;

            if (direction.LengthSquared() <= squaredRadius
                || previousDirection.LengthSquared() <= squaredRadius)
                return true;

            return false;
        }
    }
}
