/*
 * Models one target platform of the delivery challenge: a disc on a pillar that scores a resting
 * crate by how close it lands to the centre. The instance transform given at construction fixes
 * its position, radius and height. LoadCollisionContent builds a static physics body from that
 * transform. CheckCrateDelivery accepts at most one crate and returns a score from one of four
 * radial bands, and Update then removes the body and shrinks the platform and its crate. Reset
 * undoes all of this, re-adding the body if it was removed.
 */
using Microsoft.Xna.Framework;
using Jitter.LinearMath;
using Jitter.Dynamics;
using Haiku.Engine;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// A target platform in the delivery challenge.
    /// </summary>
    internal class Platform
    {
        /// <summary>
        /// Score bands by distance from centre. Each band's score falls linearly from its MAX at
        /// the inner edge to its MIN at the outer edge. The smallest possible score is 50, so any
        /// accepted crate returns a positive value.
        /// </summary>
        public const int FIRST_AREA_MIN_SCORE = 3000;
        public const int FIRST_AREA_MAX_SCORE = 4000;
        /// <summary>
        /// Outer edge of each band as a fraction of the platform radius: 0.16, 0.31 and 0.61. The
        /// fourth band runs from 0.61 out to 1.0.
        /// </summary>
        private const float FIRST_AREA_RADIUS_PORTION = 0.16f;

        public const int SECOND_AREA_MIN_SCORE = 1500;
        public const int SECOND_AREA_MAX_SCORE = 2000;
        private const float SECOND_AREA_RADIUS_PORTION = 0.31f;

        public const int THIRD_AREA_MIN_SCORE = 750;
        public const int THIRD_AREA_MAX_SCORE = 1000;
        private const float THIRD_AREA_RADIUS_PORTION = 0.61f;

        public const int FOURTH_AREA_MIN_SCORE = 50;
        public const int FOURTH_AREA_MAX_SCORE = 500;

        /// <summary>
        /// Unscaled pillar and disc sizes. They are multiplied by the transform's M22 for height
        /// and M11 for radius.
        /// </summary>
        private const float PILLAR_HEIGHT = 5.0f;
        private const float PILLAR_RADIUS = 0.15f;

        private const float PLATFORM_HEIGHT = 0.2f;
        private const float PLATFORM_RADIUS = 1.0f;
        private const float PLATFORM_FRICTION_COEFFICIENT = 2.0f;
        
        /// <summary>
        /// Scale lost per second once shrinking starts, so going from 1 to 0 takes about 1.33 s.
        /// </summary>
        private const float PLATFORM_SCALEDOWN_RATE = 0.75f;
        /// <summary>
        /// Delay after receiving a crate before shrinking starts. At 0, shrinking starts on the
        /// first Update whose time is past the receive time.
        /// </summary>
        private const float PLATFORM_START_SCALEDOWN_DELAY = 0.0f;

        private const float CRATE_SCALE = 1.0f;
        private const float CRATE_HEIGHT = 1.0f;
        
        Matrix transform;
        /// <summary>
        /// Horizontal platform radius in world units, fixed at construction as M11 ×
        /// PLATFORM_RADIUS.
        /// </summary>
        float radius;
        bool receivedCrate;
        RigidBody body;
        Crate crateReceived;

        /// <summary>
        /// Container and slot of this platform's instance. The challenge uses them to write
        /// transforms back.
        /// </summary>
        int instanceContainerIndex = -1;
        int instanceIndex = -1;

        float scale = 1.0f;
        /// <summary>
        /// Game time in seconds when a crate was accepted, or -1 when none has been.
        /// </summary>
        float receivedCrateTime = -1.0f;

        /// <summary>
        /// Tracks whether the body is currently in the collision world, so it is removed and
        /// re-added at most once each.
        /// </summary>
        bool bodyInWorld = true;

        bool visible = true;
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        public float Scale
        {
            get
            {
                return scale;
            }
        }

        public Matrix Transform
        {
            get
            {
                return transform;
            }
        }

        public int InstanceContainerIndex
        {
            get
            {
                return instanceContainerIndex;
            }
        }

        public int InstanceIndex
        {
            get
            {
                return instanceIndex;
            }
        }

        public Vector3 Position
        {
            get
            {
                return transform.Translation;
            }
        }

        public bool ReceivedCrate
        {
            get
            {
                return receivedCrate;
            }
        }

        public float PlatformTop
        {
            get
            {
                // Top surface height: the transform's Y plus the disc height scaled by M22.
                // CheckCrateDelivery computes the same value inline.
                return transform.Translation.Y + PLATFORM_HEIGHT * transform.M22;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Platform(Matrix transform, int instanceContainerIndex, int instanceIndex)
        {
            this.transform = transform;
            // Uses M11 as the horizontal scale. A transform with M11 = 2 gives a radius of 2.
            this.radius = transform.M11 * PLATFORM_RADIUS;
            this.receivedCrate = false;

            this.instanceContainerIndex = instanceContainerIndex;
            this.instanceIndex = instanceIndex;
        }

        /// <summary>
        /// Loads the collision content of the platform.
        /// </summary>
        public void LoadCollisionContent()
        {
            // Create it as a double cylinder rigidbody - we need a tall one in order to prevent gliders from flying around the scalable platform (again)
            body = CollisionManager.Instance.CreateDoubleCylinderRigidBody(PLATFORM_HEIGHT * transform.M22, radius,
                PILLAR_HEIGHT * transform.M22, PILLAR_RADIUS * transform.M11,
                new Vector3(0, -(PILLAR_HEIGHT * transform.M22 * 0.5f), 0.0f));

            // Set position and rotation
            body.Position = new JVector(transform.M41, transform.M42 + (PLATFORM_HEIGHT * transform.M22 * 0.5f), transform.M43);
            // The body takes only the translation and the disc's half height from the transform.
            // Its orientation is reset to identity.
            body.Orientation = JMatrix.Identity;

            // Static with zero restitution and high friction, so a landed crate stops rather than
            // bouncing or sliding.
            body.IsStatic = true;
            body.Restitution = 0.0f;
            body.Friction = PLATFORM_FRICTION_COEFFICIENT;
            body.AllowDeactivation = true;

            // Set the tag for this rigidbody
            body.Tag = CollisionTag.Platform;
        }

        /// <summary>
        /// Unloads the platform.
        /// </summary>
        public void Unload()
        {
            // The body is removed only if Update has not already taken it out of the world.
            if (bodyInWorld)
            {
                CollisionManager.Instance.RemoveRigidBody(body);
            }

            body = null;
            crateReceived = null;
        }

        /// <summary>
        /// Resets the platform.
        /// </summary>
        public void Reset()
        {
            receivedCrate = false;
            scale = 1.0f;
            receivedCrateTime = -1.0f;
            crateReceived = null;

            visible = true;

            // Re-adds a body that Update removed, so a reset platform collides again.
            if (!bodyInWorld)
            {
                CollisionManager.Instance.AddRigidBody(body);
            }
            bodyInWorld = true;
        }

        /// <summary>
        /// Updates the platform.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // A fully shrunk, hidden platform does no more work until Reset.
            if (!visible)
                return;

            if (receivedCrate)
            {
                if ((float)gameTime.TotalGameTime.TotalSeconds > receivedCrateTime + PLATFORM_START_SCALEDOWN_DELAY)
                {
                    // Collision is switched off as soon as shrinking begins, so the glider and
                    // crates pass through the shrinking platform.
                    if (bodyInWorld)
                    {
                        CollisionManager.Instance.RemoveRigidBody(body);
                        bodyInWorld = false;
                    }

                    // Scale drops by frame time × 0.75 and is clamped at 0. The challenge hides
                    // the platform when it reaches exactly 0.
                    scale -= (float)gameTime.ElapsedGameTime.TotalSeconds * PLATFORM_SCALEDOWN_RATE;
                    if (scale < 0.0f)
                        scale = 0.0f;

                    // The received crate shrinks in step with the platform, but only once it is
                    // retired and still visible.
                    if (crateReceived != null && 
                        !crateReceived.IsActive && 
                        crateReceived.Visible)
                    {
                        crateReceived.Scale = CRATE_SCALE * scale;
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the squared distance from a point to a 3D line.
        /// </summary>
        /// <param name="a">End point of line.</param>
        /// <param name="b">End point of line.</param>
        /// <param name="p">Point.</param>
        /// <returns>Squared distance.</returns>
        private float DistanceSquaredToLine(Vector3 a, Vector3 b, Vector3 p)
        {
            // Projects p onto the segment from a to b. t is the distance along the segment, and
            // points outside it measure to the nearer end. For example, a = (0,0,0), b = (2,0,0)
            // and p = (1,1,0) give t = 1 and a result of 1.
            Vector3 c = p - a;
            Vector3 v = Vector3.Normalize(b - a);
            float d = (b - a).Length();
            float t = Vector3.Dot(v, c);

            if (t < 0)
            {
                return (a - p).LengthSquared();
            }
            else if (t > d)
            {
                return (b - p).LengthSquared();
            }

            v *= t;
            return (a + v - p).LengthSquared();
        }

        /// <summary>
        /// Checks if a crate was delivered onto the platform.
        /// </summary>
        public int CheckCrateDelivery(GameTime gameTime, Crate crate)
        {
            // A platform accepts only one crate, so further checks score 0.
            if (receivedCrate)
                return 0;

            // Horizontal distance is measured in the XZ plane only, from the platform centre to
            // the crate centre.
            Vector2 p0 = new Vector2(transform.Translation.X, transform.Translation.Z);
            Vector2 d = p0 - new Vector2(crate.Position.X, crate.Position.Z);
            float distanceSquaredToCenter = d.LengthSquared();

            // The crate's bottom must be within 0.5 units above or below the platform top. Its
            // centre height is lowered by half the crate height.
            float crateY = crate.Position.Y - CRATE_HEIGHT * 0.5f;
            float platformY = transform.Translation.Y + PLATFORM_HEIGHT * transform.M22;
            if (distanceSquaredToCenter <= radius * radius &&
                (crateY <= platformY + 0.5f && crateY >= platformY - 0.5f))
            {
                // Acceptance requires dist ≤ radius, so areaPortion is between 0 and 1.
                float dist = (float)System.Math.Sqrt(distanceSquaredToCenter);
                float areaPortion = dist / radius;

                // The crate and time are recorded before scoring, and this starts the shrinking in
                // Update.
                receivedCrate = true;
                receivedCrateTime = (float)gameTime.TotalGameTime.TotalSeconds;
                crateReceived = crate;

                // Example with radius 1 and the crate 0.1 from centre: t = 0.1 / 0.16 = 0.625,
                // giving Lerp(4000, 3000, 0.625) = 3375.
                if (areaPortion <= FIRST_AREA_RADIUS_PORTION)
                {
                    float t = areaPortion / FIRST_AREA_RADIUS_PORTION;
                    return (int)MathHelper.Lerp(FIRST_AREA_MAX_SCORE, FIRST_AREA_MIN_SCORE, t);
                }
                else if (areaPortion <= SECOND_AREA_RADIUS_PORTION)
                {
                    // This divides by 0.15, the 0.31 minus 0.16 width of the ring.
                    float t = (areaPortion - FIRST_AREA_RADIUS_PORTION) / 0.15f;
                    // Example at portion 0.2: t = 0.04 / 0.15 ≈ 0.267, giving about 1866.7, which
                    // truncates to 1866.
                    return (int)MathHelper.Lerp(SECOND_AREA_MAX_SCORE, SECOND_AREA_MIN_SCORE, t);
                }
                else if (areaPortion <= THIRD_AREA_RADIUS_PORTION)
                {
                    // Divides by the width of the third band, 0.61 − 0.31 = 0.3.
                    float t = (areaPortion - SECOND_AREA_RADIUS_PORTION) / 0.3f;
                    return (int)MathHelper.Lerp(THIRD_AREA_MAX_SCORE, THIRD_AREA_MIN_SCORE, t);
                }
                else
                {
                    // Divides by the width of the outer band, 1.0 − 0.61 = 0.39. At the rim t = 1,
                    // which gives the minimum score of 50.
                    float t = (areaPortion - THIRD_AREA_RADIUS_PORTION) / 0.39f;
                    return (int)MathHelper.Lerp(FOURTH_AREA_MAX_SCORE, FOURTH_AREA_MIN_SCORE, t);
                }
            }

            // Returned when the crate is outside the radius or outside the height window. The
            // crate can still be checked again later.
            return 0;
        }
    }
}
