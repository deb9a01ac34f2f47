using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;

namespace Haiku.Engine
{
    /// <summary>
    /// Spring-driven camera that chases a target.
    /// </summary>
    public class ChaseCamera : BaseCamera
    {
        #region Constants

        /// <summary>
        /// Constant for the camera's desired position spring stiffness.
        /// </summary>
        const float STIFFNESS = 850f;

        /// <summary>
        /// Constant for the camera's desired position spring damping.
        /// </summary>
        const float DAMPING = 92.5f;

        /// <summary>
        /// Constant for the camera's spring mass.
        /// </summary>
        const float MASS = 4f;

        /// <summary>
        /// Constant for the camera's collision damping reduction per second (excluding unit length).
        /// </summary>
        const float COLLISION_DAMPING_REDUCTION_RATE = 0.045f;

        /// <summary>
        /// Constant for the camera's collision damping increase per second (excluding unit length).
        /// </summary>
        const float COLLISION_DAMPING_INCREASE_RATE = 0.045f;

        /// <summary>
        /// Constant for the camera's minimum allowed damping modification based on collisions.
        /// </summary>
        const float MIN_COLLISION_DAMPING = 0.045f;

        /// <summary>
        /// Constant for the camera's maximum allowed speed in any direction when the camera
        /// collides with something.
        /// </summary>
        const float MAX_DELTA_COLLISION_SPEED = 0.06f;

        /// <summary>
        /// Constant for the camera's position multiplier when we're in inverted mode.
        /// </summary>
        const float OFFSET_MULTIPLIER_FOR_INVERSE_LOOK = 2f;

        /// <summary>
        /// Constant for the camera's up vector multiplier when we're in inverted mode.
        /// </summary>
        const float UP_MULTIPLIER_FOR_INVERSE_LOOK = -3f;

        /// <summary>
        /// Constant for the camera's ray cast offset to check when entering/exiting
        /// inverted mode.
        /// </summary>
        const float RAY_OFFSET_FOR_INVERT = 3f;

        /// <summary>
        /// Constant for the camera's ray cast length to check when entering/exiting
        /// inverted mode.
        /// </summary>
        const float RAY_LENGTH_FOR_INVERT = 10f;

        /// <summary>
        /// Lowest height the camera may take.
        /// </summary>
        const float MIN_HEIGHT = 7f;

        #endregion

        #region Fields

        /// <summary>
        /// Override roll (banking) factor.
        /// </summary>
        private float rollFactor = 0.2f;

        /// <summary>
        /// The desired camera position.
        /// </summary>
        private Vector3 desiredPosition;

        /// <summary>
        /// The position of the chase target.
        /// </summary>
        private Vector3 chasePosition = Vector3.Zero;

        /// <summary>
        /// The forward vector of the chase target.
        /// </summary>
        private Vector3 chaseForward = Vector3.Forward;

        /// <summary>
        /// The up vector of the chase target.
        /// </summary>
        private Vector3 chaseUp = Vector3.Up;

        /// <summary>
        /// The up right vector of the chase target.
        /// </summary>
        private Vector3 chaseRight = Vector3.Right;

        /// <summary>
        /// The look offset relative to the chased object.
        /// </summary>
        private Vector3 desiredLookOffset = Vector3.Zero;

        /// <summary>
        /// Damping applied to the look override angles, lowered while colliding.
        /// </summary>
        private float collisionDamping = 1f;

        /// <summary>
        /// The view offset relative to the chased object.
        /// </summary>
        private Vector3 desiredPositionOffset = -Vector3.UnitZ;

        /// <summary>
        /// Whether or not the camera is in inverse look-orientation mode.
        /// </summary>
        private bool invert = false;

        /// <summary>
        /// Whether or not we're inverting the direction this frame.
        /// </summary>
        private bool invertThisFrame = false;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets override roll (banking) factor.  A value of 1.0
        /// means completely locked in the direction of the up vector.
        /// </summary>
        public float RollFactor
        {
            get { return rollFactor; }
            set { rollFactor = value; }
        }

        /// <summary>
        /// Gets or sets the position of the object the camera is chasing.
        /// </summary>
        /// <value>The position of the object the camera is chasing.</value>
        public Vector3 ChasePosition
        {
            get { return chasePosition; }
            set { chasePosition = value; }
        }

        /// <summary>
        /// Gets or sets the forward vector of the object the camera is chasing.
        /// </summary>
        /// <value>The forward vector of the object the camera is chasing.</value>
        public Vector3 ChaseForward
        {
            get { return chaseForward; }
            set { chaseForward = value; }
        }

        /// <summary>
        /// Gets or sets the up vector of the object the camera is chasing.
        /// </summary>
        /// <value>The up vector of the object the camera is chasing.</value>
        public Vector3 ChaseUp
        {
            get { return chaseUp; }
            set { chaseUp = value; }
        }
        
        /// <summary>
        /// Gets or sets the right vector of the object the camera is chasing.
        /// </summary>
        /// <value>The right vector of the object the camera is chasing.</value>
        public Vector3 ChaseRight
        {
            get { return chaseRight; }
            set { chaseRight = value; }
        }

        /// <summary>
        /// Gets or sets the desired look offset for the camera.
        /// </summary>
        /// <value>The desired look offset for the camera.</value>
        public Vector3 DesiredLookOffset
        {
            get { return desiredLookOffset; }
            set { desiredLookOffset = value; }
        }

        /// <summary>
        /// Gets or sets the desired view offset for the camera.
        /// </summary>
        /// <value>The desired view offset for the camera.</value>
        public Vector3 DesiredPositionOffset
        {
            get { return desiredPositionOffset; }
            set { desiredPositionOffset = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new ChaseCamera.
        /// </summary>
        /// <param name="chasePosition">Position of the object to chase.</param>
        /// <param name="chaseForward">Forward vector of object to chase.</param>
        /// <param name="chaseUp">Up vector of object to chase.</param>
        /// <param name="cameraOffset">The camera view offset.</param>
        /// <param name="lookOffset">The camera look offset.</param>
        public ChaseCamera(Vector3 chasePosition, Vector3 chaseForward, Vector3 chaseUp,
            Vector3 cameraOffset, Vector3 lookOffset)
        {
            this.chasePosition = chasePosition;
            this.chaseForward = chaseForward;
            this.chaseUp = chaseUp;
            this.desiredLookOffset = lookOffset;
            desiredPositionOffset = cameraOffset;
            UpdateWorldPositions();
            this.position = this.desiredPosition;
        }

        #endregion

        #region LoadCollisionContent

        /// <summary>
        /// Must be called for the camera to collide with the game geometry.
        /// </summary>
        /// <param name="ignoreBody">Jitter RigidBody to ignore collisions from.  Usually the player.</param>
        public override void LoadCollisionContent(Jitter.Dynamics.RigidBody ignoreBody)
        {
            base.LoadCollisionContent(ignoreBody);
            body.Position = Conversion.ToJitterVector(position);
            body.LinearVelocity = Conversion.ToJitterVector(velocity);
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the camera based on the supplied target.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        /// <param name="newChasePosition">Chase position.</param>
        /// <param name="newChaseForward">Forward vector of the chase object.</param>
        /// <param name="newChaseUp">Up vector of the chase object.</param>
        /// <param name="pitchOverrideAngle">Look angle about the right vector.</param>
        /// <param name="yawOverrideAngle">Look angle about the up vector.</param>
        /// <param name="invert">If true, invert the camera.</param>
        public void Update(GameTime gameTime, Vector3 newChasePosition,
           Vector3 newChaseForward, 
           Vector3 newChaseUp, float pitchOverrideAngle, float yawOverrideAngle,
           bool invert)
        {
            #region Collision damping update

            // The damping changes by a fixed step each call instead of by elapsed time. From 1, it
            // takes about 21 colliding updates to reach the 0.045 floor and about as many to
            // recover.
            if (collided)
            {
                collisionDamping -= COLLISION_DAMPING_REDUCTION_RATE;
                if (collisionDamping < MIN_COLLISION_DAMPING)
                {
                    collisionDamping = MIN_COLLISION_DAMPING;
                }
            }
            else
            {
                collisionDamping += COLLISION_DAMPING_INCREASE_RATE;
                if (collisionDamping > 1f)
                {
                    collisionDamping = 1f;
                }
            }

            #endregion

            #region Camera inversion

            #region Check for invert entry

            // Inversion only starts if a ray cast from 3 units behind the target, pointing
            // backward over 10 units, returns at least 1. Changing the shown comparison changes
            // when the camera may flip.
            if (invert && !this.invert)
            {
                Vector3 castStart = newChasePosition - newChaseForward * RAY_OFFSET_FOR_INVERT;
                if (CollisionManager.Instance.RayCast(castStart, -newChaseForward,
                       RAY_LENGTH_FOR_INVERT, body) >= 1f)
                {
                    this.invert = true;
                    invertThisFrame = true;
                }
            }

            #endregion

            #region Check for invert exit

            else if (!invert && this.invert)
            {
                // Leaving inversion uses the mirrored test: a ray from 3 units in front of the
                // target, pointing forward.
                Vector3 castStart = newChasePosition + newChaseForward * RAY_OFFSET_FOR_INVERT;
                if (CollisionManager.Instance.RayCast(castStart, newChaseForward,
                       RAY_LENGTH_FOR_INVERT, body) >= 1f)
                {
                    this.invert = false;
                    invertThisFrame = true;
                }
            }

            #endregion

            #region Check for invert

            // When inverted, forward is flipped and pitch is negated so stick input still feels
            // the same while looking backwards.
            if (this.invert)
            {
                newChaseForward = -newChaseForward;
                pitchOverrideAngle = -pitchOverrideAngle;
            }

            #endregion

            #endregion

            #region Apply damping to view angles

            // While colliding, the look overrides shrink toward 4.5% so the player cannot swing
            // the camera into geometry.
            pitchOverrideAngle *= collisionDamping;
            yawOverrideAngle *= collisionDamping;

            #endregion

            #region Create new "pseudo-up" vector based off of chase state.

            // The right vector is flattened and then blended back toward the full cross product by
            // RollFactor. At 0 the camera stays level, and at 1 it fully follows the target's
            // banking.
            Vector3 newChaseRight = Vector3.Cross(newChaseForward, newChaseUp);

            // Zero out the y axis, this way we can have smooth habaking
            // that isn't influenced by any y axis in our chase up.
            newChaseRight.Y = 0f;

            // Lerp the new chase right with the transformed chase up.
            // (it would be right if we had no yaw/pitch overrides)
            newChaseRight = Vector3.Lerp(newChaseRight,
                Vector3.Cross(newChaseForward, newChaseUp),
                RollFactor);

            // If forward and up are parallel the cross product is zero and normalizing yields NaN,
            // so callers must pass non-parallel vectors.
            newChaseRight.Normalize();

            #endregion

            #region Create pitch rotation quaternion.

            // Create a quaternion rotation for pitch
            Quaternion pitchRotation = Quaternion.CreateFromAxisAngle(
                newChaseRight, pitchOverrideAngle);

            // Create new chase up based on pitch change
            newChaseUp = Vector3.Cross(newChaseRight, newChaseForward);
            newChaseUp.Normalize();

            #endregion

            #region Create yaw rotation quaternion.

            // Create a quaternion rotation for yaw
            Quaternion yawRotation = Quaternion.CreateFromAxisAngle(
                newChaseUp, yawOverrideAngle);

            #endregion

            #region Create true chase forward and up.

            // This holds the rotated forward direction, and it is stored into chaseForward below.
            Vector3 newChaseTrueForward = newChaseForward;

            // Transform by both quaternions
            newChaseTrueForward = Vector3.Transform(newChaseTrueForward, pitchRotation);
            newChaseTrueForward = Vector3.Transform(newChaseTrueForward, yawRotation);

            newChaseTrueForward.Normalize();

            #endregion

            #region Update current chase parameters to reflect new values

            chasePosition = newChasePosition;
            chaseForward = newChaseTrueForward;

            #region Get the "True" (not pseudo) new chase up and right parameters

            // The look-at target is 20 units behind the chase position along the unrotated
            // forward. Up is rebuilt from the current camera position, so the roll lags the
            // spring.
            Vector3 LookAtTarget = chasePosition - newChaseForward * 20.0f;
            Vector3 lookDirection = Vector3.Normalize(LookAtTarget - position);
            newChaseUp = Vector3.Cross(lookDirection, newChaseRight);
            newChaseUp.Normalize();
            chaseUp = newChaseUp;
            chaseRight = newChaseRight;

            #endregion

            #endregion

            #region Now, do the camera update

            // The parameterless Update must run after the chase fields are set, since it rebuilds
            // the desired position from them.
            Update(gameTime);

            #endregion
        }

        /// <summary>
        /// Updates the camera.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(GameTime gameTime)
        {
            #region Get up-to-date world positions based on new chase parameters

            UpdateWorldPositions();

            #endregion

            #region Update position

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // When collision updates are on, the physics body's resolved position drives the
            // motion. The velocity is derived from how far the body moved in this frame; a zero
            // elapsed time divides by zero.
            if (CollisionManager.Instance.DoCollisionUpdate)
            {
                Vector3 newPosition = Conversion.ToXNAVector(body.Position);
                Vector3 newVelocity = (newPosition - position) / elapsed;

                // Damp velocity, if colliding
                if (collided)
                {
                    Vector3 deltaVelocity = newVelocity - velocity;
                    float deltaSpeed = deltaVelocity.Length();
                    // The change in velocity is limited to 0.06 per frame while colliding. A jump
                    // of 0.3 is scaled down to 0.06 in the same direction.
                    if (deltaSpeed > MAX_DELTA_COLLISION_SPEED)
                    {
                        deltaVelocity /= deltaSpeed;
                        deltaVelocity *= MAX_DELTA_COLLISION_SPEED;
                        newVelocity = velocity + deltaVelocity;
                    }
                }

                position += newVelocity * elapsed;
            }
            // On the frame of a flip, the camera snaps to the new desired spot and its velocity is
            // reversed, so the spring does not pull it through the target.
            if (invertThisFrame)
            {
                position = desiredPosition;
                velocity = -velocity;
                invertThisFrame = false;
            }

            #endregion

            #region Update velocity

            Vector3 stretch = position - desiredPosition;
            float realStiffness = STIFFNESS;
            if (invert)
            {
                float positionError = (position - chasePosition).Length();
                // Inverted and within 9 units of the target, stiffness is boosted: x10 at distance
                // 0, easing to x1 at 9 units. At 4.5 units this gives about 5.5 x 850.
                if (positionError < RAY_OFFSET_FOR_INVERT * 3f)
                {
                    float ratio = positionError / (RAY_OFFSET_FOR_INVERT * 3f);
                    float invertStiffnessModifier = MathHelper.Lerp(RAY_LENGTH_FOR_INVERT, 1f, ratio);
                    realStiffness *= invertStiffnessModifier;
                }
            }
            // Damped spring: acceleration = (-k*stretch - 92.5*v)/4. With k=850 and mass 4 this is
            // roughly critically damped, since 2*sqrt(850*4) is about 116.6.
            Vector3 force = -realStiffness * stretch - DAMPING * velocity;
            Vector3 acceleration = force / MASS;
            velocity += acceleration * elapsed;
            // Without collision updates, position is integrated here instead, using the new
            // velocity (semi-implicit Euler).
            if (!CollisionManager.Instance.DoCollisionUpdate)
            {
                position += velocity * elapsed;
            }
            // The height floor is applied after both integration paths, so it holds whichever path
            // moved the camera.
            if (position.Y < MIN_HEIGHT)// must always be above the minimum height
            {
                position.Y = MIN_HEIGHT;
            }

            #endregion

            #region Update body to reflect new position and velocity

            // The body is written back each frame so the next physics step starts from the
            // spring's result.
            body.LinearVelocity = Conversion.ToJitterVector(velocity);
            body.Position = Conversion.ToJitterVector(position);

            #endregion

            #region Base update

            base.Update(gameTime);

            #endregion
        }

        #endregion

        #region Reset

        /// <summary>
        /// Rest the camera immediately to the ideal position.
        /// </summary>
        public void Reset()
        {
            // Snaps the camera with no spring motion, and clears the collision state so damping
            // starts fresh at full strength.
            UpdateWorldPositions();

            //Stop motion.
            velocity = Vector3.Zero;
            position = desiredPosition;

            //Update body
            body.Position = Conversion.ToJitterVector(position);
            body.LinearVelocity = Conversion.ToJitterVector(velocity);

            //Clear collision so intermittent updates don't pull camera away
            //from the desired position.
            collided = false;

            //Reset other collision variables
            collisionDamping = 1f;
        }

        #endregion

        #region UpdateWorldPositions

        /// <summary>
        /// Updates the world positions and transform of the camera.
        /// </summary>
        private void UpdateWorldPositions()
        {
            // Construct a matrix to transform from object space to worldspace
            transform.Forward = chaseForward;
            transform.Up = chaseUp;
            transform.Right = chaseRight;
            transform.Translation = Vector3.Zero;

            // The inverted offset is doubled and lowered by 3 world-up units (Up * -3) before it
            // is transformed. For an offset of (0,2,5) this gives (0,1,10) in object space.
            if (invert)
            {
                // When we're inverted, we don't completely mirror things, we want
                // to maintain the distance from the chase object to maintain UI
                // simplicity.

                desiredPosition = chasePosition +
                    Vector3.TransformNormal(desiredPositionOffset * OFFSET_MULTIPLIER_FOR_INVERSE_LOOK +
                    Vector3.Up * UP_MULTIPLIER_FOR_INVERSE_LOOK,
                    transform);

                target = chasePosition +
                    Vector3.TransformNormal(desiredLookOffset,
                    transform);
            }
            else
            {
                // Calculate desired camera properties in world space
                desiredPosition = chasePosition +
                    Vector3.TransformNormal(desiredPositionOffset, transform);

                target = chasePosition +
                    Vector3.TransformNormal(desiredLookOffset, transform);
            }

            up = chaseUp;
        }

        #endregion
    }
}
