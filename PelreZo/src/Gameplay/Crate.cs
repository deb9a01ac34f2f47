/*
 * Manages one crate as a Jitter rigid body that is either hanging under the glider, falling free,
 * or parked out of the physics world. LoadCollisionContent must run first: it builds the cube body
 * and the point constraint that later calls reuse, and leaves the body out of the world. Attach
 * puts the body into the world under the glider and links it with the constraint; Release drops
 * that link and throws the crate with the glider's velocity. While free, Update adds extra
 * gravity, damps motion once a platform was hit, and hides the crate after it has been inactive
 * long enough; the collision handler, subscribed when IsActive switches the body on, records
 * platform hits and plays impact sounds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelreZo.Gameplay
{
    using Haiku.Engine;
    using Jitter;
    using Jitter.Collision;
    using Jitter.Dynamics;
    using Jitter.Dynamics.Constraints;
    using Jitter.Collision.Shapes;
    using Jitter.LinearMath;


    /// <summary>
    /// Represents a crate which can be collected and then released
    /// </summary>
    class Crate
    {
        //should presumably match the model
        public const float CRATE_SIZE = 1.0f;
        #region Constants
        #region Rendering
        /// <summary>
        /// Cooldown in seconds after an impact sound; collisionSoundTime is set to this and counted
        /// down in Update, so impacts closer together than this produce one sound.
        /// </summary>
        private const float TIME_BETWEEN_COLLISION_SOUNDS = 0.5f;
        /// <summary>
        /// Seconds a visible crate may stay inactive before Update hides it and takes its body out
        /// of the world.
        /// </summary>
        private const float VISIBLE_AFTER_INACTIVE_FOR = 6.0f;
        #endregion
        #region Release
        /// <summary>
        /// Release sets the linear velocity to the given velocity times this, so a crate dropped at
        /// speed 10 starts at 12 in the same direction.
        /// </summary>
        private const float RELEASE_VELOCITY_FACTOR = 1.2f;
        private const float RELEASE_PUSH_FORCE = 1.0f;
        #endregion
        #region Collection
        /// <summary>
        /// Both offsets are applied along the glider transform's axes: 0.5 along Down and -0.5
        /// along Forward, i.e. half a unit below and half a unit behind the glider's origin.
        /// </summary>
        private const float ATTACHED_CRATE_VERTICAL_OFFSET = 0.5f;
        private const float ATTACHED_CRATE_FORWARD_OFFSET = -0.5f;
        #endregion
        #region Physics and Logic
        /// <summary>
        /// Multiplier on Earth gravity for the extra downward force Update adds on every call.
        /// </summary>
        private const float GRAVITY_FOR_CRATES_FACTOR = 9.0f;
        #endregion
        #endregion

        #region Fields
        private Jitter.Dynamics.RigidBody body;
        /// <summary>
        /// Tracks whether body is currently added to the CollisionManager world, so adds and
        /// removals are not repeated.
        /// </summary>
        private bool bodyInWorld = false;

        /// <summary>
        /// Indices handed in by the constructor and only exposed through properties; -1 means not
        /// assigned.
        /// </summary>
        int instanceContainerIndex = -1;
        int instanceIndex = -1;
        #region Behaviour
        private bool attachedToGlider;
        private PointConstraint attachedCrateConstraint;
        /// <summary>
        /// Countdown in seconds until another impact sound may play; it starts negative so the
        /// first qualifying impact plays at once.
        /// </summary>
        private float collisionSoundTime = -1.0f;
        /// <summary>
        /// Set by the first contact with a platform body and cleared by Reset; it enables the
        /// damping and the scale-based removal in Update.
        /// </summary>
        private bool hitPlatform = false;
        #endregion
        #region Rendering
        private bool visible = false;
        private float scale = CRATE_SIZE;
        /// <summary>
        /// Countdown for the inactive-but-visible timeout, reloaded whenever IsActive changes
        /// state.
        /// </summary>
        private float inactiveTime = -1.0f;
        #endregion

        /// <summary>
        /// Kept in a field so the same delegate instance is added to and removed from the
        /// CollisionDetected event.
        /// </summary>
        private CollisionDetectedHandler collisionDetectionHandler;
        private GetFocusPositionCallback focusPositionDelegate;
        #endregion

        #region Properties
        public bool Visible { get { return visible; } }
        public float Scale { get { return scale; } set { scale = value; } }
        public bool AttachedToGlider { get { return attachedToGlider; } }

        public int InstanceContainerIndex { get { return instanceContainerIndex; } }
        public int InstanceIndex { get { return instanceIndex; } }

        #region Collision
        public bool IsActive
        {
            get
            {
                return body.IsActive;
            }
            set
            {
                // Only a real state change touches the event: activating subscribes the collision
                // handler, deactivating unsubscribes it, and assigning the current value again
                // leaves the subscription as it is.
                if (value && !body.IsActive)
                {
                    CollisionManager.Instance.Collision.CollisionDetected += collisionDetectionHandler;
                    // The countdown is full again for when the physics engine puts the body to
                    // sleep by itself.
                    inactiveTime = VISIBLE_AFTER_INACTIVE_FOR;
                }
                else if (!value && body.IsActive)
                {
                    inactiveTime = VISIBLE_AFTER_INACTIVE_FOR;
                    CollisionManager.Instance.Collision.CollisionDetected -= collisionDetectionHandler;
                }
                // An active body is dynamic and an inactive one static, so a deactivated crate
                // stops responding to forces.
                body.IsActive = value;
                body.IsStatic = !value;
            }
        }
        #endregion
        /// <summary>
        /// These copy Jitter vector components into XNA vectors; they read body, so they throw
        /// after Unload has cleared it.
        /// </summary>
        public Vector3 Position
        {
            get { return new Vector3(body.Position.X, body.Position.Y, body.Position.Z); }
        }
        public Vector3 Velocity
        {
            get { return new Vector3(body.LinearVelocity.X, body.LinearVelocity.Y, body.LinearVelocity.Z); }
        }
        public Vector3 AngularVelocity
        {
            get { return new Vector3(body.AngularVelocity.X, body.AngularVelocity.Y, body.AngularVelocity.Z); }
        }

        public GetFocusPositionCallback FocusPositionDelegate { get { return focusPositionDelegate; } }
        #endregion

        /// <summary>
        /// Initializes this Crate
        /// </summary>
        public Crate(int instanceContainerIndex, int instanceIndex)
        {
            this.instanceContainerIndex = instanceContainerIndex;
            this.instanceIndex = instanceIndex;
            collisionDetectionHandler = this.Collision_CollisionDetected;
            scale = CRATE_SIZE;
            focusPositionDelegate = GetPosition;
        }

        #region Load and Reset
        /// <summary>
        /// Loads this Crate's collision content
        /// </summary>
        public void LoadCollisionContent(RigidBody gliderBody, RigidBody cameraBody)
        {
            // The body is created and configured, then removed again below, so after loading it
            // exists but takes no part in the simulation until Attach adds it.
            body = CollisionManager.Instance.CreateCubeRigidBody(CRATE_SIZE);
            body.AllowDeactivation = true;
            body.IsActive = false;
            body.IsStatic = false;
            body.Restitution = 0.0f;
            body.Friction = 2.0f;
            body.Tag = CollisionTag.Crate;
            // Contacts with the camera body are ignored for this crate.
            body.IgnoreBody = cameraBody;
            
            CollisionManager.Instance.RemoveRigidBody(body);
            bodyInWorld = false;

            // One constraint is built here and reused by every Attach; its anchors are rewritten
            // each time it is attached.
            attachedCrateConstraint = new PointConstraint(gliderBody, body, JVector.Zero);

        }
        /// <summary>
        /// Resets this Crate
        /// </summary>
        public void Reset()
        {
            // The constraint is only in the world while attached, so it is removed only then.
            if (attachedToGlider)
            {
                CollisionManager.Instance.RemoveConstraint(attachedCrateConstraint);
            }
            attachedToGlider = false;
            IsActive = false;
            // Unsubscribes again because the physics engine may have put the body to sleep by
            // itself, in which case the IsActive setter saw no change and left the handler
            // subscribed; removing an absent handler from an event does nothing.
            CollisionManager.Instance.Collision.CollisionDetected -= collisionDetectionHandler;
            hitPlatform = false;

            scale = CRATE_SIZE;

            visible = false;

            if (bodyInWorld)
            {
                CollisionManager.Instance.RemoveRigidBody(body);
                bodyInWorld = false;
            }
       
        }
        /// <summary>
        /// Unloads this Crate
        /// </summary>
        public void Unload()
        {
            IsActive = false;
            CollisionManager.Instance.Collision.CollisionDetected -= collisionDetectionHandler;
            if (attachedToGlider)
            {
                CollisionManager.Instance.RemoveConstraint(attachedCrateConstraint);
            }
            if (bodyInWorld)
            {
                CollisionManager.Instance.RemoveRigidBody(body);
            }
            // From here on body is null, so Update, the position properties and the other members
            // that use body must not be called until LoadCollisionContent runs again.
            body = null;
            attachedCrateConstraint = null;
            focusPositionDelegate = null;
        }
        #endregion

        #region Attach and Release
        /// <summary>
        /// Attaches this Crate to the Glider
        /// </summary>
        public void Attach(RigidBody gliderBody, Matrix transform)
        {
            visible = true;
            scale = CRATE_SIZE;
            // teleport body to glider
            body.Position = Conversion.ToJitterVector(transform.Translation + transform.Down * ATTACHED_CRATE_VERTICAL_OFFSET + transform.Forward * ATTACHED_CRATE_FORWARD_OFFSET);
            body.Orientation = Conversion.ToJitterMatrix(transform);
            IsActive = true;
            // The body is placed and activated before it is added to the world, so it enters at
            // the glider with the collision handler already subscribed.
            CollisionManager.Instance.AddRigidBody(body);
            bodyInWorld = true;

            // connect body with glider
            attachedCrateConstraint.LocalAnchor1 = JVector.Up * CRATE_SIZE + JVector.Backward * CRATE_SIZE * 0.5f;
            // This anchor sits halfway along the same offset used to place the body, measured
            // along the glider transform's axes.
            attachedCrateConstraint.LocalAnchor2 = Conversion.ToJitterVector(transform.Down * ATTACHED_CRATE_VERTICAL_OFFSET * 0.5f + transform.Forward * ATTACHED_CRATE_FORWARD_OFFSET * 0.5f);
            CollisionManager.Instance.AddConstraint(attachedCrateConstraint);
            attachedToGlider = true;
        }
        /// <summary>
        /// Releases this Crate from the Glider
        /// </summary>
        public bool Release(GameTime gameTime, Matrix gliderTransform, Vector3 velocity)
        {
            // The removal result decides everything: if the constraint was not in the world,
            // nothing is moved, no sound plays and false is returned.
            bool result = CollisionManager.Instance.RemoveConstraint(attachedCrateConstraint);
            if (result)
            {
                Vector3 position = gliderTransform.Translation + gliderTransform.Down * ATTACHED_CRATE_VERTICAL_OFFSET + gliderTransform.Forward * ATTACHED_CRATE_FORWARD_OFFSET;
                // Starts from the attach point and goes a further 0.8 down, so the crate appears
                // 1.3 units below and 0.5 behind the glider origin.
                position += gliderTransform.Down * 0.8f;
                body.AngularVelocity = JVector.Zero;
                body.Position = Conversion.ToJitterVector(position);
                body.Orientation = Conversion.ToJitterMatrix(gliderTransform);
                // Example: velocity (10, 0, 0) gives a starting linear velocity of (12, 0, 0) plus
                // an added force of (10, 0, 0).
                body.LinearVelocity = Conversion.ToJitterVector(velocity * RELEASE_VELOCITY_FACTOR);
                body.AddForce(Conversion.ToJitterVector(velocity * RELEASE_PUSH_FORCE));
                attachedToGlider = false;

                SoundManager.Instance.PlayCue("CrateRelease", position, Microsoft.Xna.Framework.Vector3.Zero);
            }
            return result;
        }
        #endregion

        #region Collision
        /// <summary>
        /// Handles collision detections
        /// </summary>
        void Collision_CollisionDetected(Jitter.Dynamics.RigidBody body1, Jitter.Dynamics.RigidBody body2, JVector point1, JVector point2, JVector normal, float penetration)
        {
            // The event is raised for contacts between any bodies, so pairs that do not include
            // this crate are dropped first.
            if (body1 != body && body2 != body)
                return;

            // ignore glider
            if (attachedToGlider)
            {
                return;
            }

            // see if we hit something
            RigidBody otherBody = body1;
            // Picks whichever body of the pair is not this crate.
            if (body == body1)
            {
                otherBody = body2;
            }

            // Tag is unboxed to int below, so untagged bodies are skipped before that cast.
            if (otherBody.Tag == null)
            {
                return;
            }

            // Glider contacts return before the sound check, so they never play an impact sound.
            if ((int)otherBody.Tag == CollisionTag.Glider)
            {
                // crates collide differently with the glider
                return;
            }
            else if ((int)otherBody.Tag == CollisionTag.Platform)
            {
                if (!hitPlatform)
                {
                    // hit the platform for the first time
                    hitPlatform = true;
                }
            }

            // A sound plays only when the cooldown has run out and the crate moves faster than 10
            // units per second (squared speed above 100), at the contact point belonging to this
            // crate.
            if (collisionSoundTime <= 0.0f)
            {
                // play a collision sound
                float velocitySquared = body.LinearVelocity.LengthSquared();
                if (velocitySquared > 100)
                {
                    if (body == body1)
                    {
                        SoundManager.Instance.PlayCue("CrateCollide", Conversion.ToXNAVector(point1));
                    }
                    else
                    {
                        SoundManager.Instance.PlayCue("CrateCollide", Conversion.ToXNAVector(point2));
                    }
                    collisionSoundTime = TIME_BETWEEN_COLLISION_SOUNDS;
                }
            }
        }
        #endregion

        #region Updating
        /// <summary>
        /// Allows this Crate to run logic
        /// </summary>
        public void Update(GameTime gameTime, Matrix gliderTransform)
        {
            if (!Visible)
                return;
            // Invisible crates return above, so the cooldown, damping, timeout and extra gravity
            // only run for visible crates.
            collisionSoundTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (attachedToGlider)
            {
                // teleport body to glider
                body.Position = Conversion.ToJitterVector(gliderTransform.Translation + gliderTransform.Down * ATTACHED_CRATE_VERTICAL_OFFSET + gliderTransform.Forward * ATTACHED_CRATE_FORWARD_OFFSET);
                body.Orientation = Conversion.ToJitterMatrix(gliderTransform);
            }

            // After a platform hit, speeds above 3 (squared 9) lose 2.5% per call, e.g. linear
            // speed 5 becomes 4.875; damping stops at speed 3, and its strength depends on how
            // often Update runs.
            if (hitPlatform)
            {
                // dampen velocity
                if (body.LinearVelocity.LengthSquared() > 9.0f)
                {
                    body.LinearVelocity *= (1.0f - 0.025f);
                }
                if (body.AngularVelocity.LengthSquared() > 9.0f)
                {
                    body.AngularVelocity *= (1.0f - 0.025f);
                }

                // Scale only changes from outside through the Scale property; once it reaches zero
                // the crate is taken out of the world and hidden.
                if (scale <= 0.0f && bodyInWorld)
                {
                    CollisionManager.Instance.RemoveRigidBody(body);
                    bodyInWorld = false;
                    visible = false;
                }
            }

            // Deactivation is allowed on this body, so IsActive also turns false when the engine
            // puts it to sleep, and a crate that rests too long disappears after
            // VISIBLE_AFTER_INACTIVE_FOR seconds.
            if (!IsActive && Visible)
            {
                inactiveTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (inactiveTime <= 0.0f)
                {
                    visible = false;
                    if (bodyInWorld)
                    {
                        CollisionManager.Instance.RemoveRigidBody(body);
                        bodyInWorld = false;
                    }
                } 
            }

            // Adds a downward force of nine times the crate's weight on each call, on top of any
            // gravity the world itself applies.
            body.AddForce(new JVector(0.0f, -9.81f * body.Mass * GRAVITY_FOR_CRATES_FACTOR, 0.0f));
        }
        /// <summary>
        /// Gets the body transform
        /// </summary>
        public Matrix GetBodyTransform()
        {
            // A hidden crate returns a zero-scale matrix, which collapses anything drawn with it
            // to a point.
            if (!visible)
            {
                return Matrix.CreateScale(0.0f);
            }

            // Rotation, then uniform scale, then the translation written straight into the matrix,
            // so the scale never affects the position.
            Matrix m = Conversion.ToXNAMatrix(body.Orientation);
            m *= Matrix.CreateScale(scale);
            m.Translation = Conversion.ToXNAVector(body.Position);
            return m;
        }

        public Vector3 GetPosition()
        {
            return Conversion.ToXNAVector(body.Position);
        }
        #endregion

        /// <summary>
        /// Orients the crate flat on axises with given height
        /// </summary>
        public void OrientFlat(float height)
        {
            JMatrix orientation = body.Orientation;
            JVector right = JVector.Zero;
            JVector up = JVector.Zero;
            // Snaps the orientation to the nearest axis-aligned one: the first row's
            // largest-magnitude component becomes right as a signed unit axis, e.g. (0.2, -0.9,
            // 0.3) gives (0, -1, 0); the comparisons are strict.
            if (Math.Abs(orientation.M11) > Math.Abs(orientation.M12) && Math.Abs(orientation.M11) > Math.Abs(orientation.M13))
            {
                if (orientation.M11 > 0)
                {
                    right.X = 1;
                }
                else
                {

                    right.X = -1;
                }
            }
            else if (Math.Abs(orientation.M12) > Math.Abs(orientation.M11) && Math.Abs(orientation.M12) > Math.Abs(orientation.M13))
            {
                if (orientation.M12 > 0)
                {
                    right.Y = 1;
                }
                else
                {
                    right.Y = -1;
                }
            }
            else if (Math.Abs(orientation.M13) > Math.Abs(orientation.M11) && Math.Abs(orientation.M13) > Math.Abs(orientation.M12))
            {
                if (orientation.M13 > 0)
                {
                    right.Z = 1;
                }
                else
                {
                    right.Z = -1;
                }
            }

            // The second row is snapped the same way to give up.
            if (Math.Abs(orientation.M21) > Math.Abs(orientation.M22) && Math.Abs(orientation.M21) > Math.Abs(orientation.M23))
            {
                if (orientation.M21 > 0)
                {
                    up.X = 1;
                }
                else
                {

                    up.X = -1;
                }
            }
            else if (Math.Abs(orientation.M22) > Math.Abs(orientation.M21) && Math.Abs(orientation.M22) > Math.Abs(orientation.M23))
            {
                if (orientation.M22 > 0)
                {
                    up.Y = 1;
                }
                else
                {
                    up.Y = -1;
                }
            }
            else if (Math.Abs(orientation.M23) > Math.Abs(orientation.M21) && Math.Abs(orientation.M23) > Math.Abs(orientation.M22))
            {
                if (orientation.M23 > 0)
                {
                    up.Z = 1;
                }
                else
                {
                    up.Z = -1;
                }
            }

            // The third row is rebuilt as right × up rather than snapped, so it is perpendicular
            // to both.
            JVector forward = Jitter.LinearMath.JVector.Cross(right, up);
            orientation.M11 = right.X;
            orientation.M12 = right.Y;
            orientation.M13 = right.Z;

            orientation.M21 = up.X;
            orientation.M22 = up.Y;
            orientation.M23 = up.Z;

            orientation.M31 = forward.X;
            orientation.M32 = forward.Y;
            orientation.M33 = forward.Z;


            body.Orientation = orientation;

            // Only the height changes; X and Z keep their current values.
            JVector bodyPosition = body.Position;
            bodyPosition.Y = height;
            body.Position = bodyPosition;
        }

    }
}
