#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Jitter.Collision;
using Jitter.Dynamics;
using Jitter.LinearMath;
#endregion

namespace Haiku.Engine
{
    /// <summary>
    /// An abstract camera class that is to be implemented by a camera-type class.
    /// </summary>
    public abstract class BaseCamera
    {
        // Property variables
        protected Vector3 position = Vector3.Zero;
        /// <summary>
        /// The base class only reports velocity; subclasses are responsible for writing it.
        /// </summary>
        protected Vector3 velocity = Vector3.Zero;
        protected Vector3 target = Vector3.Forward;
        protected Vector3 up;

        // Raw camera data that can be changed at anytime
        private float fov = MathHelper.ToRadians(75.0f);
        /// <summary>
        /// These three values stay zero until CalculateProjectionMatrix is first called.
        /// </summary>
        protected float aspectRatio;
        protected float nearPlaneDistance;
        protected float farPlaneDistance;

        // 3D positional sound effects
        private GetSoundPositionCallback getLeftEarSoundPositionCallback;
        private GetSoundPositionCallback getRightEarSoundPositionCallback;
        protected GetSoundVelocityCallback getVelocityCallback;

        // Matrix and frustum variables
        protected Matrix transform = Matrix.Identity;
        /// <summary>
        /// The view matrix is only written in Update and stays at its default until the first
        /// Update.
        /// </summary>
        private Matrix view;
        private Matrix projection = Matrix.Identity;
        private BoundingFrustum frustum = new BoundingFrustum(Matrix.Identity);

        // Collisions
        protected const float COLLISION_RADIUS = 7;
        /// <summary>
        /// The body is null until LoadCollisionContent has run.
        /// </summary>
        protected RigidBody body;
        protected CollisionDetectedHandler cameraCollidedDetectionHandler;
        /// <summary>
        /// This flag is set by CameraCollided while physics runs and cleared at the end of base
        /// Update. A subclass must read it before calling base.Update, or the collision is lost.
        /// </summary>
        protected bool collided;
        /// <summary>
        /// This points away from the contact, seen from the camera's side. The sign of the contact
        /// normal is flipped when the camera is the second body of the pair.
        /// </summary>
        protected Vector3 awayFromCollision = Vector3.Zero;

        /// <summary>
        /// The position of the camera in the XNA universe.
        /// </summary>
        public Vector3 Position
        {
            get { return this.position; }
        }

        /// <summary>
        /// The velocity of the camera in the XNA universe.
        /// </summary>
        public Vector3 Velocity
        {
            get { return this.velocity; }
        }

        /// <summary>
        /// The position of the target of the camera in the XNA universe.
        /// </summary>
        public Vector3 Target
        {
            get { return this.target; }
        }

        /// <summary>
        /// The up of the camera in the XNA universe.
        /// </summary>
        public Vector3 Up
        {
            get { return this.up; }
        }

        /// <summary>
        /// A vector representing the direction the camera is facing.
        /// </summary>
        public Vector3 Forward
        {
            get
            {
                // The transform is rebuilt only in Update, so this value lags any change to
                // position or target made since then.
                return this.transform.Forward;
            }
        }

        /// <summary>
        /// Gets/Sets the field of view value in radians.
        /// </summary>
        public float FOV
        {
            get { return this.fov; }
            protected set
            {
                CalculateProjectionMatrix(value, this.aspectRatio, this.nearPlaneDistance, this.farPlaneDistance);
            }
        }

        /// <summary>
        /// The aspect ratio of the graphics device.
        /// </summary>
        public float AspectRatio
        {
            get { return this.aspectRatio; }
        }

        /// <summary>
        /// The minimum viewing distance.
        /// </summary>
        public float NearPlaneDistance
        {
            get { return this.nearPlaneDistance; }
        }

        /// <summary>
        /// The maximum viewing distance.
        /// </summary>
        public float FarPlaneDistance
        {
            get { return this.farPlaneDistance; }
        }

        /// <summary>
        /// Returns the position of the camera.
        /// </summary>
        /// <returns>Vector3 for the camera position.</returns>
        public Vector3 GetPosition()
        {
            return this.position;
        }
        /// <summary>
        /// Returns the position of left ear, which is the camera location plus 3 meters to the camera's left direction.
        /// </summary>
        /// <returns>Vector3 for the ear position.</returns>
        public Vector3 GetLeftEarPosition()
        {
            // The ear sits 3 units along the camera's left axis. A camera at the origin whose left
            // axis is (-1,0,0) puts the left ear at (-3,0,0).
            return (position + (transform.Left * 3.0f));
        }
        /// <summary>
        /// Returns the position of left ear callback method.
        /// </summary>
        /// <returns>GetSoundPositionCallback</returns>
        public GetSoundPositionCallback GetLeftEarSoundPositionCallback
        {
            get
            {
                return this.getLeftEarSoundPositionCallback;
            }
        }
        /// <summary>
        /// Returns the position of right ear, which is the camera location plus 3 meters to the camera's right direction.
        /// </summary>
        /// <returns>Vector3 for the ear position.</returns>
        public Vector3 GetRightEarPosition()
        {
            return (position + (transform.Right * 3.0f));
        }
        /// <summary>
        /// Returns the position of right ear callback method.
        /// </summary>
        /// <returns>GetSoundPositionCallback</returns>
        public GetSoundPositionCallback GetRightEarSoundPositionCallback
        {
            get
            {
                return this.getRightEarSoundPositionCallback;
            }
        }

        /// <summary>
        /// Returns the velocity of the camera.
        /// </summary>
        public Vector3 GetVelocity()
        {
            return (this.velocity);
        }

        /// <summary>
        /// Return the velocity callback method.
        /// </summary>
        public GetSoundVelocityCallback GetVelocityCallback
        {
            get
            {
                return this.getVelocityCallback;
            }
        }

        /// <summary>
        /// Gets/Sets the view matrix.
        /// </summary>
        public Matrix View
        {
            get { return this.view; }
            protected set { this.view = value; }
        }

        /// <summary>
        /// Gets/Sets the projection matrix.
        /// </summary>       
        public Matrix Projection
        {
            get { return this.projection; }
            protected set { this.projection = value; }
        }

        /// <summary>
        /// The viewing/bounding frustum of the camera.
        /// </summary>
        public BoundingFrustum Frustum
        {
            get { return this.frustum; }
        }

        /// <summary>
        /// Collision body of the camera.
        /// </summary>
        public RigidBody Body
        {
            get { return this.body; }
        }

        /// <summary>
        /// The constructor for the camera class.
        /// </summary>
        protected BaseCamera()
        {
            // The delegates are created once, so sound code can keep the same instances. Each call
            // reads the camera's live state.
            this.getLeftEarSoundPositionCallback = new GetSoundPositionCallback(GetLeftEarPosition);
            this.getRightEarSoundPositionCallback = new GetSoundPositionCallback(GetRightEarPosition);
            this.getVelocityCallback = new GetSoundVelocityCallback(GetVelocity);
        }

        /// <summary>
        /// Load Collision content for camera.  Use a null body if no object needs to be ignored.
        /// </summary>
        public virtual void LoadCollisionContent(RigidBody ignoreBody)
        {
            this.body = CollisionManager.Instance.CreateSphereRigidBody(COLLISION_RADIUS);
            // Zero friction and restitution stop contacts from slowing the sphere or bouncing it.
            this.body.Friction = 0.0f;
            this.body.Restitution = 0.0f;
            // A null body means no other body is ignored.
            this.body.IgnoreBody = ignoreBody;
            // The handler is kept in a field so that UnloadContent can remove this exact delegate
            // from the event.
            this.cameraCollidedDetectionHandler = CameraCollided;
            CollisionManager.Instance.Collision.CollisionDetected += this.cameraCollidedDetectionHandler;
        }

        /// <summary>
        /// Calculates the projection matrix.
        /// </summary>
        /// <param name="newFOV">The new field of view value.</param>
        /// <param name="aspectRatio">The new aspect ratio.</param>
        /// <param name="nearPlaneDistance">The new near plane distance.</param>
        /// <param name="farPlaneDistance">The new far plane distance.</param>
        public virtual void CalculateProjectionMatrix(float newFOV, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            // Clamp input values to appropriate limits.
            this.fov = MathHelper.Clamp(newFOV, 0.00001f, MathHelper.Pi - 0.00001f);
            this.aspectRatio = aspectRatio;
            this.nearPlaneDistance = nearPlaneDistance;
            this.farPlaneDistance = farPlaneDistance;

            this.projection = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, nearPlaneDistance, farPlaneDistance);
        }

        /// <summary>
        /// Unloads the content for the camera.
        /// </summary>
        public virtual void UnloadContent()
        {
            CollisionManager.Instance.RemoveRigidBody(this.body);
            // Unsubscribing stops the collision manager's event from keeping the camera alive and
            // calling into it after unload.
            CollisionManager.Instance.Collision.CollisionDetected -= this.cameraCollidedDetectionHandler;
        }

        /// <summary>
        /// Updates the needed matrices based on the current position of the camera.
        /// </summary>
        /// <param name="gameTime">A snapshot of timing values.</param>
        public virtual void Update(GameTime gameTime)
        {
            // Normalize needs the target to differ from the position. A zero-length direction
            // gives NaN components in the transform.
            transform = Matrix.CreateWorld(this.position, Vector3.Normalize(this.target - this.position), this.up);

            this.view = Matrix.CreateLookAt(this.position, this.target, this.up);
            // The matrices are multiplied view first, then projection, as XNA's row-vector
            // convention requires. The frustum is updated in place rather than rebuilt each frame.
            this.frustum.Matrix = view * projection;
            // The flag is reset every frame, so it only ever reflects contacts reported since the
            // last Update.
            this.collided = false;
        }

        /// <summary>
        /// Method for converting 3D world coordinates to 2D screen space.
        /// </summary>
        /// <param name="point">The 3D point in world space that we want to get the screen point of.</param>
        /// <param name="projection">The projection matrix we will be using to translate the screen point.(Normally our camera.Projection)</param>
        /// <returns>2D screen space Vector2 object.</returns>
        public Vector2 WorldToScreen(Vector3 point, Matrix projection, float screenWidth, float screenHeight, out bool behind)
        {
            //Convert our point to a Vector4 so we can then transform it using a matrix.
            Vector4 v4 = new Vector4(point, 1);
            behind = false;

            //First, translate the point using our camera.View.
            v4 = Vector4.Transform(v4, this.view);

            //We can then convert it to screen space by using the projection matrix.
            //It is important to note our camera.Projection will need to be the size of our screen size.
            v4 = Vector4.Transform(v4, projection);

            // After projection, a negative Z means the point is nearer than the near plane, which
            // includes everything behind the camera.
            if( v4.Z < 0 )
            {
                behind = true;
            }

            //Now we normalize then return the point as a Vector2.
            v4 /= v4.W;

            // Dividing by W before this maps the point into -1..1 device coordinates. Behind the
            // camera W is negative, which mirrors X and Y.
            float halfScreenHeight = screenHeight * 0.5f;
            float halfScreenWidth = screenWidth * 0.5f;

            // Device Y points up but screen Y points down, so Y is negated. For example, device
            // (0,0) on a 1280x720 screen gives (640,360).
            return new Vector2(v4.X * halfScreenWidth + halfScreenWidth, -v4.Y * halfScreenHeight + halfScreenHeight);
        }

        /// <summary>
        /// Converts a world coordinate to a screen position if it is in front of the camera and within the screen frustum
        /// Returns true if the point is within the frustum of the screen (actual on screen)
        /// Angle is to be used for GUI placement, if the point does not actually lie on the screen
        /// </summary>
        /// <param name="point">World coordinate point to convert to a screen space point</param>
        public bool WorldToScreen(Vector3 point, Matrix projection, float screenWidth, float screenHeight, out Vector2 screenPosition, out float angleFromScreenCentre)
        {
            bool onScreen = false;
            bool behind = false;
            screenPosition = WorldToScreen(point, projection, screenWidth, screenHeight, out behind);
            // The bounds are strict, so a point exactly on a screen edge counts as off screen.
            if( (screenPosition.X > 0) && (screenPosition.X < screenWidth) &&
                (screenPosition.Y > 0) && (screenPosition.Y < screenHeight) )
            {
                onScreen = true;
            }

            //reflect points which lie at the back of the screen so they show on the correct side of screen.
            Vector2 origin = new Vector2(screenWidth / 2.0f, screenHeight / 2.0f);

            if( behind )
            {
                onScreen = false;
                // Mirroring through the screen centre undoes the flip caused by a negative W, so
                // the point lands on the side it really lies on.
                screenPosition.X = screenWidth - screenPosition.X;
                screenPosition.Y = screenHeight - screenPosition.Y;
            }

            Vector2 VectorFromScreenCenter = origin - screenPosition;
            VectorFromScreenCenter.Normalize();
            Vector2 up = Vector2.UnitY;

            float tempDotProduct = Vector2.Dot(up, VectorFromScreenCenter);
            // The clamp keeps Acos defined when rounding pushes the dot product slightly past ±1.
            tempDotProduct = MathHelper.Clamp(tempDotProduct, -1, 1);
            // The angle is 0 for a point straight above the centre and π for one straight below,
            // because screen Y grows downward.
            angleFromScreenCentre = (float)Math.Acos(tempDotProduct);

            if( screenPosition.X < origin.X )
            {
                // Points in the left half get a negative angle, so the result covers -π..π.
                angleFromScreenCentre = -angleFromScreenCentre;
            }


            return onScreen;
        }

        /// <summary>
        /// Changes the up and away from collision vectors if the camera should collide.
        /// </summary>
        private void CameraCollided(RigidBody body1, RigidBody body2, JVector point1, JVector point2, JVector normal, float penetration)
        {
            // The camera may appear as either body of the pair, so both orders are checked.
            if( body1 == this.body )
            {
                this.collided = true;
                this.awayFromCollision = Conversion.ToXNAVector(normal);
            }
            else if( body2 == this.body )
            {
                this.collided = true;
                this.awayFromCollision = -Conversion.ToXNAVector(normal);
            }
        }
         
    }
}
