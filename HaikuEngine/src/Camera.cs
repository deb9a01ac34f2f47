#region Using Statements

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

#endregion

namespace Haiku.Engine
{
    /// <summary>
    /// Each Update eases eye and lookAt toward eyeTarget and lookTarget. The Set*Position methods
    /// snap by setting both; the Set*Target methods move only the goal.
    /// </summary>
    public class Camera : Object
    {
        public enum CameraMode
        {
            Orbit,
            Manual,
            Debug,
            Chase
        }

        //how far to move the camera away from the object it looks at
        Vector3 camOffset;

        Vector3 eye;
        Vector3 eyeTarget;
        Vector3 lookAt;
        Vector3 lookTarget;
        Matrix projection;
        Matrix view;
        /// <summary>
        /// In degrees, converted with ToRadians when the projection is built.
        /// </summary>
        float fov;
        CameraMode camMode;

        //camera objects
        float camMinSpeed;
        float camSpringSpeed;
        float camSnapDistance;
        float camZoomInFactor;
        float camZoomOutFactor;
        /// <summary>
        /// Update writes to this listener every call, so it must be assigned through Ear first.
        /// </summary>
        AudioListener ear;

        float height;
        float width;

        public Camera()
        {

            //Set default values
            fov = 45f;
            camMode = CameraMode.Orbit;
            camMinSpeed = .01f;
            camSpringSpeed = .06f;
            camSnapDistance = .02f; //snap to target destination if distance is closer than x
            camZoomInFactor = .5f; //factor for zooming in (mouse wheel up)
            camZoomOutFactor = 2; //factor for zooming out (mouse wheel down)
            camOffset = new Vector3(0, 16, 12);// //move camera away from object


            // The aspect ratio is read once here. Later back buffer size changes are not picked
            // up.
            height = RenderManager.Instance.Graphics.PreferredBackBufferHeight;
            width = RenderManager.Instance.Graphics.PreferredBackBufferWidth;

        }

        /// <summary>
        /// Set the camera's look position, instantly snapping to it
        /// </summary>
        /// <param name="target">look target</param>
        public void SetLookPosition(Vector3 target)
        {
            lookAt = target;
            lookTarget = lookAt;
        }

        /// <summary>
        /// Set the camera's look position, instantly snapping to it
        /// </summary>
        /// <param name="targetObject">look target</param>
        public void SetLookPosition(Object targetObject)
        {
            lookAt = targetObject.RenderPosition;
            lookTarget = lookAt;
        }

        /// <summary>
        /// Set this camera's look target (sides, up down)
        /// </summary>
        /// <param name="target"></param>
        public void SetLookTarget(Vector3 target)
        {
            lookTarget = target;
        }

        /// <summary>
        /// Set this camera's look target (sides, up down)
        /// </summary>
        /// <param name="targetObject"></param>
        public void SetLookTarget(Object targetObject)
        {
            lookTarget = targetObject.RenderPosition;
        }

        /// <summary>
        /// Immediately transition the camera to new position
        /// </summary>
        /// <param name="target">position to move to</param>
        public void SetEyePosition(Vector3 target)
        {
            eye = target;
            eyeTarget = eye;
        }

        /// <summary>
        /// Immediately transition the camera to new position
        /// </summary>
        /// <param name="targetObject">position to move to</param>
        public void SetEyePosition(Object targetObject)
        {
            eye = targetObject.RenderPosition;
            eyeTarget = eye;
        }

        /// <summary>
        /// Immediately transition the camera to new position taking into account the camera offset
        /// </summary>
        /// <param name="target">position to move to</param>
        public void SetEyePositionOffset(Vector3 target)
        {
            // With the default offset the eye sits 16 above and 12 on the +Z side of the target.
            eye = target + camOffset;
            eyeTarget = eye;
        }

        /// <summary>
        /// Immediately transition the camera to new position taking into account the camera offset
        /// </summary>
        /// <param name="targetObject">position to move to</param>
        public void SetEyePositionOffset(Object targetObject)
        {
            eye = targetObject.RenderPosition + camOffset;
            eyeTarget = eye;
        }

        /// <summary>
        /// Transition the camera to a new position
        /// </summary>
        /// <param name="target">position to move to</param>
        public void SetEyeTarget(Vector3 target)
        {
            eyeTarget = target;
        }

        /// <summary>
        /// Transition the camera to a new position
        /// </summary>
        /// <param name="targetObject">position to move to</param>
        public void SetEyeTarget(Object targetObject)
        {
            eyeTarget = targetObject.RenderPosition;
        }

        /// <summary>
        /// Transition the camera to a new position taking into account the camera offset
        /// </summary>
        /// <param name="target">position to move to</param>
        public void SetEyeTargetOffset(Vector3 target)
        {
            eyeTarget = target + camOffset;
        }

        /// <summary>
        /// Transition the camera to a new position taking into account the camera offset
        /// </summary>
        /// <param name="targetObject">position to move to</param>
        public void SetEyeTargetOffset(Object targetObject)
        {
            eyeTarget = targetObject.RenderPosition + camOffset;
        }

        /// <summary>
        /// Pan the camera along a direction
        /// </summary>
        /// <param name="x">pan target position, avatar space</param>
        /// <param name="z">pan target position, avatar space</param>
        public void Pan(float x, float z)
        {
            // X is scaled by 8 and Z by 6 with its sign flipped. The eye goal follows the look
            // goal at the usual offset.
            lookTarget.X += (x*8);
            lookTarget.Z -= (z*6);
            SetEyeTargetOffset(lookTarget);
        }

        /// <summary>
        /// Zoom the camera from a centre point (zoom in, zoom out)
        /// </summary>
        /// <param name="zoomFactor">zoom level</param>
        /// <param name="levelCentre">scene centre</param>
        public void Zoom(float zoomFactor, Vector3 levelCentre)
        {
                // A negative factor pulls lookTarget toward levelCentre; -0.5 moves it halfway
                // there. The eye goal then becomes lookTarget + 2 * offset = (0, 32, 24), and the
                // Z push leaves (0, 32, 12.1).
                if (zoomFactor < 0) //zooming out
                {
                    lookTarget += (lookTarget - levelCentre) * zoomFactor; //get closer or further from the centre of the level

                    SetEyeTargetOffset(lookTarget - (zoomFactor * camZoomOutFactor * camOffset));
                    eyeTarget.Z += (zoomFactor*camZoomOutFactor*camOffset.Z + .1f); //zoom back
                }
                else //zooming in
                {
                    // A factor of 0.5 gives lookTarget + 0.75 * offset = (0, 12, 9).
                    SetEyeTargetOffset(lookTarget - (zoomFactor*camZoomInFactor*camOffset));
                }
        }

        /// <summary>
        /// Orbit the camera around a target
        /// </summary>
        /// <param name="origin">target to orbit around</param>
        /// <param name="angle">orbit angle</param>
        public void Orbit(Vector3 origin, float angle)
        {
            SetLookPosition(origin);
            // The eye sits on a circle of radius 15 around origin, 15 units above it. Angle 0 is
            // on the +X side.
            SetEyePosition(new Vector3(origin.X + 15 * (float)Math.Cos(angle), origin.Y + 15, origin.Z + 15 * (float)Math.Sin(angle)));
        }

        public void Orbit(Object originObject, float angle)
        {
            Orbit(originObject.RenderPosition, angle);
        }

        /// <summary>
        /// Orbit the camera around a target smoothly
        /// </summary>
        /// <param name="origin">target to orbit around</param>
        /// <param name="angle">orbit angle</param>
        public void OrbitTransition(Vector3 origin, float angle)
        {
            // Wrapping to -pi..pi does not change the point, because cos and sin are periodic.
            angle = MathHelper.WrapAngle(angle);
            SetLookTarget(origin);
            SetEyeTarget(new Vector3(origin.X + 15 * (float)Math.Cos(angle), origin.Y + 15, origin.Z + 15*(float)Math.Sin(angle)));
        }

        /// <summary>
        /// Orbit the camera around a target smoothly
        /// </summary>
        /// <param name="originObject">target to orbit around</param>
        /// <param name="angle">orbit angle</param>
        public void OrbitTransition(Object originObject, float angle)
        {
            OrbitTransition(originObject.RenderPosition, angle);
        }

        /// <summary>
        /// Smoothly move the camera to a target position
        /// </summary>
        /// <param name="position">current position</param>
        /// <param name="target">target position</param>
        /// <returns></returns>
        private Vector3 SmoothMove(Vector3 position, Vector3 target)
        {
            // The snap also protects the division by direction.Length() below from a zero length.
            if ((position - target).Length() < camSnapDistance)
            {
                return target; //cut off very small values, since we can't make a direction out of a zero length vector
            }

            Vector3 direction = new Vector3(0);
            direction = target - position; //get direction vector
            // Each step covers 6% of the gap plus a fixed 0.01. A gap of 10 moves 0.61, and a gap
            // of 0.05 moves 0.013. The step exceeds the gap below about 0.0106, so camSnapDistance
            // must stay above that. Steps are per call and are not scaled by elapsed time.
            position += (direction * camSpringSpeed) + ((direction / direction.Length()) * camMinSpeed); //minSpeed is makes sure transition speed doesn't get far too slow

            return position;
        }

        public override void Update(GameTime gameTime)
        {

            // Easing is skipped once both goals are reached, but the view, projection and listener
            // are still rebuilt.
            if (eye != eyeTarget || lookAt != lookTarget)
            {

                switch (camMode)
                {
                    
                    // Debug mode leaves eye, lookAt and view untouched. The view is then whatever
                    // was set through View.
                    case CameraMode.Debug:
                        break;
                    case CameraMode.Orbit:
                        lookAt = SmoothMove(lookAt, lookTarget);
                        eye = SmoothMove(eye, eyeTarget);
                        break;
                    case CameraMode.Manual:
                        lookAt = SmoothMove(lookAt, lookTarget);
                        eye = SmoothMove(eye, eyeTarget);

                        // Forcing eye.X means eye never reaches an eyeTarget with a different X,
                        // so in Manual mode this branch runs every frame.
                        eye.X = lookAt.X; //camera coming in front of the top of heads
                        break;
                }
            }
            if (camMode != CameraMode.Debug)
            {
                view = Matrix.Identity;
                view = Matrix.CreateLookAt(eye, lookAt, Vector3.UnitY);
            }

            projection = Matrix.Identity;
            //Set up the projection matrix.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fov), width / height, 0.1f, 1000.0f);

            // The listener follows the eye and the axes of the camera that the view is made from,
            // including a view set externally in Debug mode.
            Matrix eyeWorld = Matrix.Invert(view);
            ear.Position = eye;
            ear.Up = eyeWorld.Up;
            ear.Forward = eyeWorld.Forward;
        }

        #region Accessor Methods
        public Vector3 Eye
        {
            get { return eye; }
            set { eye = value; }
        }
        public Vector3 LookAt
        {
            get { return lookAt; }
            set { lookAt = value; }
        }
        public Matrix Projection
        {
            get { return projection; }
        }
        public Matrix View
        {
            get { return view; }
            set { view = value; }
        }

        public float CamSpringSpeed
        {
            get { return this.camSpringSpeed; }
            set { this.camSpringSpeed = value; }
        }

        public AudioListener Ear
        {
            get { return ear; }
            set { ear = value; }
        }

        public CameraMode CamMode
        {
            get { return camMode; }
            set { camMode = value; }
        }

        public float Fov
        {
            get { return fov; }
            set { fov = value; }
        }
        #endregion
    }
}
