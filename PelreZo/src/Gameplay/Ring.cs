using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// A ring the glider flies through; Ring objects are ordered by Index, so sorting puts them in
    /// course order.
    /// </summary>
    class Ring : IComparable<Ring>
    {
        #region Variables
        private bool visible = true;
        private Plane plane;
        private float radius;
        private Matrix transform;
        private int index;
        private bool checkpointRing;

        private int instanceContainerIndex;
        private int instanceIndex;

        private bool active;
        #endregion

        #region Properties
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
            }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public Plane Plane
        {
            get { return plane; }
            set { plane = value; }
        }

        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        public Vector3 Position
        {
            get {
                return transform.Translation;
            }
        }

        public Matrix Transform
        {
            get { return transform; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public bool CheckpointRing
        {
            get { return checkpointRing; }
            set { checkpointRing = value; }
        }
        public int InstanceContainerIndex
        {
            get { return this.instanceContainerIndex; }
        }
        public int InstanceIndex
        {
            get { return this.instanceIndex; }
        }
        #endregion

        #region Initialisation
        /// <summary>
        /// Rings start active; Passed clears Active the first time it returns true, so each ring
        /// counts at most once unless Active is set again.
        /// </summary>
        public Ring(Matrix transform, Plane plane, float radius, int index, bool checkpointRing, int instanceContainerIndex, int instanceIndex)
        {
            this.transform = transform;
            this.plane = plane;
            this.radius = radius;
            this.index = index;
            this.checkpointRing = checkpointRing;

            this.instanceContainerIndex = instanceContainerIndex;
            this.instanceIndex = instanceIndex;

            this.active = true;
        }
        #endregion

        #region Game methods
        /// <summary>
        /// Compares this Ring with another by their index values
        /// </summary>
        /// <param name="otherRing">The other Ring to compare against</param>
        /// <returns>The result of comparing the two index values</returns>
        public int CompareTo(Ring otherRing)
        {
            // Throws NullReferenceException when otherRing is null, since the index is read
            // without a check.
            return this.index.CompareTo(otherRing.index);
        }

        /// <summary>
        /// Checks to see whether the Ring has been passed or not
        /// </summary>
        /// <param name="previousGliderPosition">The position of the glider before this update</param>
        /// <param name="gliderPosition">The position of the glider after this update</param>
        public bool Passed(Vector3 previousGliderPosition, Vector3 gliderPosition)
        {
            // The Ring is not active, so I don't need to test it again
            if (!this.active)
            {
                return false;
            }

            // Work out the vectors from the glider's previous and current positions to the centre of the ring.
            Vector3 currentVect = this.Position - gliderPosition;
            Vector3 previousVect = this.Position - previousGliderPosition;

            // Check whether either of these vectors are still within the radius of the ring.
            // If so, the ring has been passed and is now inactive.
            // Using LengthSquared is much quicker than using Length, as there's no need to calculate
            // the square root for each during the length calculation.
            // It will still work for the purposes of checking where the glider is in relation to the rings.

            // Therefore, we need to compare radius-squared to the vector squared length.
            float radSquared = this.Radius * this.Radius;

            // If either are inside radius-squared, they are within the ring, and have passed through it.
            if (currentVect.LengthSquared() <= radSquared ||
                 previousVect.LengthSquared() <= radSquared)
            {
                // No more checking is required for 'normal' rings,
                // as they have passed the radius test, so return true
                if (!this.checkpointRing)
                {
                    this.active = false;
                    return true;
                }

                // Checkpoint rings need further testing.
                // When the glider passes through a checkpoint ring,
                // it's position will cross a defined 2D plane, and here we check for that.
                float previousDist, currentDist;

                previousDist = this.Plane.DotCoordinate(previousGliderPosition);
                currentDist = this.Plane.DotCoordinate(gliderPosition);

                // If the glider has crossed the ring's plane, deactivate the ring and return true.
                if ((previousDist <= 0f && currentDist > 0f) ||
                    (previousDist > 0f && currentDist <= 0f))
                {
                    this.active = false;
                    return true;
                }
            }

            // Seems the glider either didn't pass through the ring, or if it did, then not through the checkpoint plane,
            // so return false
            return false;
        }
        #endregion
    }
}
