#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Haiku.Engine
{
    /// <summary>
    /// Moves around the world in a circle at a specified rate.
    /// The class also has the capability to rotate in the different directions and add variation to its center orbital position and look at target.
    /// All vectors representing axes should be normalized.
    /// </summary>
    public class OrbitCamera : BaseCamera
    {
        /// <summary>
        /// Label on which way the camera should rotate.
        /// </summary>
        public enum RotateDirection : int
        {
            /// <summary>
            /// Rotate left.
            /// </summary>
            Clockwise = -1,
            /// <summary>
            /// No rotation.
            /// </summary>
            None = 0,
            /// <summary>
            /// Rotate right.
            /// </summary>
            CounterClockwise = 1
        };

        /// <summary>
        /// Each failed probe moves this many seconds further along the orbit. Thirty-three probes
        /// (0 to 32 inclusive) cover 3.3 seconds of orbit.
        /// </summary>
        private const float SEARCH_CLEAR_SPACE_TIME_STEP = 0.1f;
        private const int MAX_CLEAR_SPACE_SEARCH_ITERATIONS = 32;
        private const float VELOCITY_DAMPER_FOR_AUDIO = 0.1618f;
        private const float COLLISION_AVOIDANCE_SPEED_FACTOR = 0.2f;
        private const float LERP_VELOCITY_CHANGE_AFTER_COLLISION = 0.01f;
        private const float LERP_COLLISION_VELOCITY = 0.6f;
        private const float MAX_SPEED = 115;

        private float orbitTime = 60.0f;
        private RotateDirection orbitDirection = RotateDirection.Clockwise;
        private Vector3 orbitAxis = Vector3.Up;
        private Vector3 orbitOrigin = Vector3.Zero;
        private Vector3 orbitOriginVariance = Vector3.Zero;
        private Vector3 orbitOriginVarianceTime = Vector3.One;
        private Vector3 orbitRadius = new Vector3(0.0f, 0.0f, 100.0f);
        private Vector3 orbitRadiusVariance = Vector3.Zero;
        private Vector3 orbitRadiusVarianceTime = Vector3.One;
        private Vector3 lookOffset = Vector3.Zero;
        private Vector3 lookOffsetVariance = Vector3.Zero;
        private Vector3 lookOffsetVarianceTime = Vector3.One;
        private float revolutionTimer = 0.0f;
        /// <summary>
        /// A value of 1 means velocity fully follows the desired position. A collision resets it to
        /// 0, and it climbs back by 0.01 per Update, so full control returns after about 100
        /// updates.
        /// </summary>
        private float currentVelocityLerp = 1;

        /// <summary>
        /// The amount of time in seconds it should take to complete a revolution around the orbit.
        /// </summary>
        public float OrbitTime
        {
            get { return this.orbitTime; }
            set { this.orbitTime = value; }
        }

        /// <summary>
        /// The direction the orbit should rotate.
        /// </summary>
        public RotateDirection OrbitDirection
        {
            get { return this.orbitDirection; }
            set { this.orbitDirection = value; }
        }

        /// <summary>
        /// The axis the orbiting should revolve around. For example to orbit in the xz-plane this would be Vector3.up.
        /// </summary>
        public Vector3 OrbitAxis
        {
            get { return this.orbitAxis; }
            set { this.orbitAxis = value; }
        }

        /// <summary>
        /// Sets and Gets the origin of the orbit.
        /// </summary>
        public Vector3 OrbitOrigin
        {
            get { return this.orbitOrigin; }
            set { this.orbitOrigin = value; }
        }

        /// <summary>
        /// Sets and Gets the variance of the orbit relative to the axes.
        /// </summary>
        public Vector3 OrbitOriginVariance
        {
            get { return this.orbitOriginVariance; }
            set { this.orbitOriginVariance = value; }
        }

        /// <summary>
        /// Sets and Gets the time variance for the orbit originas a vector of divisors for time.
        /// Values up to 2.0f fit in a range of 0 to 1.
        /// </summary>
        public Vector3 OrbitOriginVarianceTime
        {
            get { return this.orbitOriginVarianceTime; }
            set
            {
                this.orbitOriginVarianceTime = value;
                // Time is divided by these values, so keeping them at or above 1 avoids division
                // by zero. It also limits each sine to at most 1 radian per second, a period of at
                // least 2π seconds.
                if( this.orbitOriginVarianceTime.X < 1.0f )
                {
                    this.orbitOriginVarianceTime.X = 1.0f;
                }
                if( this.orbitOriginVarianceTime.Y < 1.0f )
                {
                    this.orbitOriginVarianceTime.Y = 1.0f;
                }
                if( this.orbitOriginVarianceTime.Z < 1.0f )
                {
                    this.orbitOriginVarianceTime.Z = 1.0f;
                }
            }
        }

        /// <summary>
        /// Sets and Gets the radius of each axis from the orbit origin.
        /// </summary>
        public Vector3 OrbitRadius
        {
            get { return this.orbitRadius; }
            set { this.orbitRadius = value; }
        }

        /// <summary>
        /// Sets and Gets the amount of variance for each axis relative to the orbit radius.
        /// </summary>
        public Vector3 OrbitRadiusVariance
        {
            get { return this.orbitRadiusVariance; }
            set { this.orbitRadiusVariance = value; }
        }

        /// <summary>
        /// Sets and Gets the time variance for the orbit radius as a vector of divisors for time.
        /// Values up to 2.0f fit in a range of 0 to 1.
        /// </summary>
        public Vector3 OrbitRadiusVarianceTime
        {
            get { return this.orbitRadiusVarianceTime; }
            set
            {
                this.orbitRadiusVarianceTime = value;
                if( this.orbitRadiusVarianceTime.X < 1.0f )
                {
                    this.orbitRadiusVarianceTime.X = 1.0f;
                }
                if( this.orbitRadiusVarianceTime.Y < 1.0f )
                {
                    this.orbitRadiusVarianceTime.Y = 1.0f;
                }
                if( this.orbitRadiusVarianceTime.Z < 1.0f )
                {
                    this.orbitRadiusVarianceTime.Z = 1.0f;
                }
            }
        }

        /// <summary>
        /// Sets and Gets the origin of the look at target relative to the orbit origin.
        /// </summary>
        public Vector3 LookOffset
        {
            get { return this.lookOffset; }
            set { this.lookOffset = value; }
        }

        /// <summary>
        /// Sets and Gets the variance of the lookOffset relative to the axes.
        /// </summary>
        public Vector3 LookOffsetVariance
        {
            get { return this.lookOffsetVariance; }
            set { this.lookOffsetVariance = value; }
        }

        /// <summary>
        /// Sets and Gets the time variance for the look at origin as a vector of divisors for time.
        /// Values up to 2.0f fit in a range of 0 to 1.
        /// </summary>
        public Vector3 LookOffsetVarianceTime
        {
            get { return this.lookOffsetVarianceTime; }
            set
            {
                this.lookOffsetVarianceTime = value;
                if( this.lookOffsetVarianceTime.X < 1.0f )
                {
                    this.lookOffsetVarianceTime.X = 1.0f;
                }
                if( this.lookOffsetVarianceTime.Y < 1.0f )
                {
                    this.lookOffsetVarianceTime.Y = 1.0f;
                }
                if( this.lookOffsetVarianceTime.Z < 1.0f )
                {
                    this.lookOffsetVarianceTime.Z = 1.0f;
                }
            }
        }

        /// <summary>
        /// Initializes camera with an orbit axis, origin and radius and a look at offset, starts from the beginning of the orbit.
        /// </summary>
        /// <param name="orbitAxis">The direction of the axis of the orbit. (normalized!)</param>
        /// <param name="orbitOrigin">The center of orbit origin vector.</param>
        /// <param name="orbitRadius">The radius of the orbit in each axis.</param>
        /// <param name="lookOffset">The origin look at target vector relative to orbit origin.</param>
        /// <param name="orbitTime">Amount of time it should take for a single orbit.</param>
        public OrbitCamera(Vector3 orbitAxis, Vector3 orbitOrigin, Vector3 orbitRadius, Vector3 lookOffset,
                    float orbitTime)
            : base()
        {
            this.orbitTime = orbitTime;
            this.orbitAxis = orbitAxis;
            this.orbitOrigin = orbitOrigin;
            this.orbitRadius = orbitRadius;
            this.lookOffset = lookOffset;

            this.revolutionTimer = 0.0f;
            this.position = orbitOrigin;
            this.target = lookOffset;

            // Replace the original camera velocity callback with one which dampens the sound a bit.
            this.getVelocityCallback = new GetSoundVelocityCallback(GetOrbitVelocity);

            // base. is used so that an override of LoadCollisionContent cannot run on a partly
            // built object. The body must exist before CalculateStartPosition or Update uses it.
            base.LoadCollisionContent(null);
        }


        /// <summary>
        /// Searches along the orbit from a random point for a start position
        /// so the camera hopefully starts outside the terrain.
        /// </summary>
        public void CalculateStartPosition()
        {
            // The search starts at a random time in [0, orbitTime).
            float tempMove = (float)PseudoRandom.NextDouble() * this.orbitTime;

            this.revolutionTimer = 0;
            this.position = this.orbitOrigin;
            this.target = this.lookOffset;
            // If no probe passes, the camera stays at the orbit origin with the timer at 0.
            for( int i = 0; i <= MAX_CLEAR_SPACE_SEARCH_ITERATIONS; i++ )
            {
                Vector3 tempDesiredPosition = Vector3.Zero;
                Vector3 tempTarget = Vector3.Zero;
                CalculateDesiredPositionAndTarget(tempMove, out tempDesiredPosition, out tempTarget);
                // The probe is taken at the bottom of the collision sphere. The offset is added
                // back to the position once a probe passes.
                tempDesiredPosition.Y -= COLLISION_RADIUS;
                if( CollisionManager.Instance.GetVerticalDistanceToTerrain(tempDesiredPosition) < 9990 )
                {
                    this.position = tempDesiredPosition;
                    this.position.Y += COLLISION_RADIUS;
                    this.target = tempTarget;
                    this.revolutionTimer = tempMove;
                    break;
                }
                tempMove += SEARCH_CLEAR_SPACE_TIME_STEP;
            }
            // The body is synced and all motion is cleared, so the jump does not carry over any
            // old velocity.
            this.body.Position = Conversion.ToJitterVector(position);
            this.velocity = Vector3.Zero;
            this.body.LinearVelocity = Conversion.ToJitterVector(velocity);
        }

        /// <summary>
        /// Updates the position and target of the camera based on the timer and other modifiers.
        /// </summary>
        /// <param name="gameTime">A snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            this.revolutionTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Physics has moved the body since the last frame, so the position is read back from
            // the body.
            this.position = Conversion.ToXNAVector(this.body.Position);
            Vector3 tempDesiredPosition = Vector3.Zero;
            CalculateDesiredPositionAndTarget(this.revolutionTimer, out tempDesiredPosition, out this.target);
            // With a lerp weight of 1, velocity becomes the full offset to the desired point.
            // Lower weights after a collision blend in the previous velocity.
            this.velocity = Vector3.Lerp(this.velocity, tempDesiredPosition - this.position, this.currentVelocityLerp);
            this.currentVelocityLerp += LERP_VELOCITY_CHANGE_AFTER_COLLISION;
            if( this.currentVelocityLerp > 1 )
            {
                this.currentVelocityLerp = 1;
            }

            float currentMagnitude;
            if( this.collided )
            {
                currentMagnitude = this.velocity.Length();
                // On a collision, velocity is pulled 60% toward straight up at its current length.
                // For example, (10,0,0) becomes (4,6,0).
                this.velocity = Vector3.Lerp(this.velocity, Vector3.Up * currentMagnitude, LERP_COLLISION_VELOCITY);
                this.currentVelocityLerp = 0;
            }
            currentMagnitude = this.velocity.Length();
            // Speed is capped while keeping direction. A velocity of length 230 is scaled by half,
            // down to 115.
            if( currentMagnitude > MAX_SPEED )
            {
                this.velocity /= currentMagnitude;
                this.velocity *= MAX_SPEED;
            }
            this.body.LinearVelocity = Conversion.ToJitterVector(this.velocity);
            //Stops camera from going under terrain
            if( this.position.Y < COLLISION_RADIUS )
            {
                this.position.Y = COLLISION_RADIUS;
            }
            // The position is written back after clamping, so the body cannot stay lower than the
            // sphere's radius above Y = 0.
            this.body.Position = Conversion.ToJitterVector(position);



            // Up must be set before base.Update builds the transform and view matrices.
            this.up = Vector3.Up;
            base.Update(gameTime);
        }

        /// <summary>
        /// Determines the new look at target and new position in the orbit at the time of the revolution timer.
        /// </summary>
        /// <param name="timer">The revolution timer.</param>
        /// <param name="desiredPosition">The new orbit position.</param>
        /// <param name="nextTarget">The new look at target.</param>
        private void CalculateDesiredPositionAndTarget(float timer, out Vector3 desiredPosition, out Vector3 nextTarget)
        {
            // Each radius axis oscillates by its variance, with a period of 2π times its divisor
            // in seconds.
            desiredPosition = new Vector3(this.orbitRadius.X + this.orbitRadiusVariance.X * (float)Math.Sin(timer / this.orbitRadiusVarianceTime.X),
                                            this.orbitRadius.Y + this.orbitRadiusVariance.Y * (float)Math.Sin(timer / this.orbitRadiusVarianceTime.Y),
                                            this.orbitRadius.Z + this.orbitRadiusVariance.Z * (float)Math.Sin(timer / this.orbitRadiusVarianceTime.Z));

            // One full turn takes orbitTime seconds, in the orbit direction's sense about the axis.
            // With orbitTime 60 and timer 15, the angle is π/2 counter-clockwise or -π/2 clockwise.
            desiredPosition = Vector3.Transform(desiredPosition, Matrix.CreateFromAxisAngle(this.orbitAxis, timer / this.orbitTime * MathHelper.TwoPi * (int)this.orbitDirection));

            nextTarget = new Vector3(this.lookOffset.X + this.lookOffsetVariance.X * (float)Math.Sin(timer / this.lookOffsetVarianceTime.X),
                                        this.lookOffset.Y + this.lookOffsetVariance.Y * (float)Math.Sin(timer / this.lookOffsetVarianceTime.Y),
                                        this.lookOffset.Z + this.lookOffsetVariance.Z * (float)Math.Sin(timer / this.lookOffsetVarianceTime.Z));

            Vector3 originVariance = new Vector3(this.orbitOrigin.X + this.orbitOriginVariance.X * (float)Math.Sin(timer / this.orbitOriginVarianceTime.X),
                                                    this.orbitOrigin.Y + this.orbitOriginVariance.Y * (float)Math.Sin(timer / this.orbitOriginVarianceTime.Y),
                                                    this.orbitOrigin.Z + this.orbitOriginVariance.Z * (float)Math.Sin(timer / this.orbitOriginVarianceTime.Z));

            // Position and target share the same moving origin, so the target keeps its place
            // relative to the orbit.
            desiredPosition = desiredPosition + originVariance;
            nextTarget = nextTarget + originVariance;

        }

        /// <summary>
        /// Returns the dampen velocity of the camera.
        /// </summary>
        public Vector3 GetOrbitVelocity()
        {
            // Sound gets a scaled-down velocity. Actual velocity (100,0,0) is reported as
            // (16.18,0,0).
            return (velocity * VELOCITY_DAMPER_FOR_AUDIO);
        }
    }
}
