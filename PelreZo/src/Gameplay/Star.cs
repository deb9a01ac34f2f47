using System.Linq;
using Microsoft.Xna.Framework;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// A collectable star: a sphere of the given radius around the transform's translation, passed
    /// when the glider is inside it at either end of an update.
    /// </summary>
    class Star
    {
        #region Constants
        private const float STAR_DEPTH_FACTOR = 0.01f;
        #endregion

        #region Variables
        private float radius = 10f;
        private float depth = 0.5f;
        private bool visible = false;
        private Matrix transform = Matrix.Identity;
        private int instanceContainerIndex = -1;
        private int instanceIndex = -1;
        private int scoreValue = 0;

        /// <summary>
        /// Two planes one depth apart around the star's centre; Passed never reads them, so
        /// changing them has no effect on scoring.
        /// </summary>
        private Plane frontPlane;
        private Plane rearPlane;
        #endregion

        #region Properties
        public bool Visible
        {
            get { return this.visible; }
            set
            {
                this.visible = value;
            }
        }

        /// <summary>
        /// This is the center of the star
        /// </summary>
        public Vector3 Position
        {
            get { return transform.Translation; }
        }

        public Matrix Transform
        {
            get { return transform; }
        }

        public int InstanceContainerIndex
        {
            get { return this.instanceContainerIndex; }
        }
        public int InstanceIndex
        {
            get { return this.instanceIndex; }
        }
        public int ScoreValue
        {
            get { return this.scoreValue; }
        }
        #endregion

        #region Intialisation
        /// <summary>
        /// Depth is radius * 0.01, so a radius of 10 gives planes 0.1 either side of the centre.
        /// The transform parameter is changed locally below, but the field keeps the value passed
        /// in, so Position stays the star's centre.
        /// </summary>
        public Star(Matrix transform, float radius, int instanceContainerIndex, int instanceIndex, int scoreValue)
        {
            this.scoreValue = scoreValue;
            this.transform = transform;
            this.radius = radius;

            this.instanceContainerIndex = instanceContainerIndex;
            this.instanceIndex = instanceIndex;

            this.visible = true;
            this.depth = radius * STAR_DEPTH_FACTOR;
            // Shifting the local copy backward by depth puts the front plane behind the centre;
            // the three transformed points lie in the star's local XY plane.
            transform.Translation += transform.Backward * this.depth;

            this.frontPlane = new Plane(Vector3.Transform(new Vector3(1, 0, 0), transform), Vector3.Transform(new Vector3(-1, 0, 0), transform), Vector3.Transform(new Vector3(0, 1, 0), transform));

            // Moving forward by twice the depth lands one depth in front of the centre, for the
            // rear plane.
            transform.Translation += transform.Forward * this.depth * 2;
            this.rearPlane = new Plane(Vector3.Transform(new Vector3(1, 0, 0), transform), Vector3.Transform(new Vector3(-1, 0, 0), transform), Vector3.Transform(new Vector3(0, 1, 0), transform));
            // Negating both normal and D keeps the same plane but flips which side counts as
            // positive.
            rearPlane.Normal = -rearPlane.Normal;
            rearPlane.D = -rearPlane.D;
        }
        #endregion

        #region Game methods
        /// <summary>
        /// Only the two end positions are tested, so a glider that skips across the whole sphere in
        /// one update is not counted. Unlike Ring, this returns true on every call while the glider
        /// is inside; nothing here stops a repeat count.
        /// </summary>
        public bool Passed(Vector3 previousGliderPosition, Vector3 gliderPosition)
        {
            // Work out the vectors from the glider's previous and current positions to the centre of the star.
            Vector3 currentVect = this.Position - gliderPosition;
            Vector3 previousVect = this.Position - previousGliderPosition;

            // Check whether either of these vectors are still within the radius of the star.
            // If so, the star has been passed.
            // Using LengthSquared is much quicker than using Length, as there's no need to calculate
            // the square root for each during the length calculation.
            // It will still work for the purposes of checking where the glider is in relation to the star.

            // Therefore, we need to compare radius-squared to the vector squared length.
            float radSquared = this.radius * this.radius;

            // If either are inside radius-squared, they are within the star, and have passed through it.
            if (currentVect.LengthSquared() <= radSquared ||
                 previousVect.LengthSquared() <= radSquared)
            {
                return true;
            }

            // Nope, still not through the star then.
            return false;
        }

        #endregion
    }
}
