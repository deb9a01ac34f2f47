using System;
using System.Linq;
using Jitter.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Haiku.Engine
{
    /// <summary>
    /// The ZoomCamera is a special camera that is independent of the parent BaseCamera
    /// (the camera moves to a new position to zoom in on something). Used by
    /// CameraManager only.
    /// </summary>
    public class ZoomCamera : BaseCamera
    {
        private const float ZOOM_FROM_FOV_RATE = 1.5f; // The rate at which the camera FOV approaches that of the parent camera.
        private const float ZOOM_FROM_FORWARD_DURATION = 0.2f; // The time the camera takes to rotate fully towards the parent dir.
        private const float ZOOM_FROM_UP_DURATION = 0.2f; // The time the camera takes to rotate fully from the start up to the parent up.
        /// <summary>
        /// Compared against the lengths of differences between unit vectors, which range from 0
        /// (identical) to 2 (opposite).
        /// </summary>
        private const float FINISH_ZOOM_FROM_DIFFERENCE = 0.0001f;
        private const float START_UP_INTERPOLATION_FROM = 0.2f; // Per axis diff, so total dist between ups is < 2. In this dist, starts interpolating up towards the parent up, and scaling rotation speed. (interpolation may not reach complete).
        /// <summary>
        /// Also fixes how far ahead the target is placed while returning to the parent view: twice
        /// this distance, 2000 units.
        /// </summary>
        private const float MAX_DIST_TO_TARGET = 1000.0f; // Above this distance, the camera just zooms back from the target forward
        private const float MIN_FOV = 0.3f; // This is *only* for the smallest objects we want to get up close and personal to
        /// <summary>
        /// zoomMult = 4 * distance / 1000, clamped to 1. A target 100 units away gives 0.4; any
        /// target 250 units or more away gives the full zoom toward MIN_FOV.
        /// </summary>
        private const float FOV_DISTANCE_FACTOR = 4.0f; // The largest dist at which we allow zooming, will reach the min fov after distance/this
        private const float ZOOM_TO_TARGET_LERP_MULT = 4.0f; // Rotation multiplier as we travel from the target

        private BaseCamera parentCamera;

        private GetFocusPositionCallback getFocusPositionCallback;
        private bool finishedZoomFromTarget;
        /// <summary>
        /// A negative value means the return-to-parent timer has not started; the first
        /// ZoomFromTargetB frame stamps the current game time here.
        /// </summary>
        private float zoomFromForwardStartTime;
        private float zoomFromUpStartTime;

        /// <summary>
        /// Remembered on every frame that has a valid target, so ZoomFromTargetA can keep aiming at
        /// it after the callback is cleared or the target moves out of range.
        /// </summary>
        private Vector3 currentTarget;
        private float currentZoomFactor;
        private float currentDistanceToTarget;

        #region Accessors
        /// <summary>
        /// For use by CameraManager only - true once the camera has returned to the parent camera's view.
        /// </summary>
        public bool FinishedZoomFromTarget
        {
            get { return finishedZoomFromTarget; }
        }
        #endregion

        /// <summary>
        /// Construct a zoom camera completely from a parent camera.
        /// </summary>
        /// <param name="parentCamera"></param>
        public ZoomCamera(BaseCamera parentCamera)
            : base()
        {
            this.parentCamera = parentCamera;

            // Starts as an exact copy of the parent's view, so switching to this camera causes no
            // visible jump on the first frame.
            this.position = parentCamera.Position;
            this.velocity = parentCamera.Velocity;
            this.target = parentCamera.Target;
            this.up = parentCamera.Up;

            this.View = parentCamera.View;

            // The transform isn't saved anywhere in the base class currently,
            // so I recalculate it here.      
            Vector3 tempForward = this.target - this.position;
            tempForward.Normalize();
            this.transform = Matrix.CreateWorld(Position, tempForward, this.up);

            // Copy the projection
            CalculateProjectionMatrix(parentCamera.FOV, parentCamera.AspectRatio,
                parentCamera.NearPlaneDistance, parentCamera.FarPlaneDistance);

            // Set up the ZoomCamera.
            this.zoomFromForwardStartTime = -1.0f;
            this.zoomFromUpStartTime = -1.0f;
        }


        public override void LoadCollisionContent(RigidBody ignoreBody)
        {
        }
        public override void UnloadContent()
        {
        }

        #region Update and Draw


        /// <summary>
        /// Update the ZoomCamera's position, transform, and target.
        /// </summary>
        /// <param name="gameTime">Used for timing control.</param>
        /// <param name="zoomFactor">Used to alter the amount of movement towards
        /// the target.</param>
        public void Update(GameTime gameTime, float zoomFactor)
        {
            // Copy the current position from parent
            this.position = parentCamera.Position;

            // With no callback the camera winds down. It first keeps the last target while
            // currentZoomFactor drains, then turns back to the parent's view once the factor is 0
            // or below.
            if (this.getFocusPositionCallback == null)
            {
                // Bleed off the current properties
                if (currentZoomFactor > 0.0f)
                {
                    ZoomFromTargetA(gameTime, currentZoomFactor);
                }
                else
                {
                    ZoomFromTargetB(gameTime, currentZoomFactor);
                }
            }
            else
            {
                Vector3 newTarget = this.getFocusPositionCallback();
                Vector3 directionToTarget = newTarget - this.position;
                float distanceToTarget = directionToTarget.Length();

                // Targets more than 1000 units away are treated as if there were no target.
                if (distanceToTarget > MAX_DIST_TO_TARGET)
                {
                    // Bleed off the current properties
                    if (currentZoomFactor > 0.0f)
                    {
                        ZoomFromTargetA(gameTime, currentZoomFactor);
                    }
                    else
                    {
                        ZoomFromTargetB(gameTime, currentZoomFactor);
                    }
                }
                else
                {
                    // Do not bleed off the parameters used for a previous
                    // zoom target (they may have been used to set them this frame)
                    this.zoomFromForwardStartTime = -1.0f;
                    // Resetting the timers means the next return to the parent view gets its full
                    // 0.2 s for the forward and up turns, counted from when it actually begins.
                    this.zoomFromUpStartTime = -1.0f;

                    // Remember the current target settings
                    this.currentTarget = newTarget;
                    this.currentZoomFactor = zoomFactor;
                    this.currentDistanceToTarget = distanceToTarget;

                    ZoomToTarget(gameTime, newTarget, distanceToTarget, zoomFactor);
                }
            }
        }

        /// <summary>
        /// Keep zooming towards the remembered target while the zoom factor bleeds off.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="zoomFactor"></param>
        private void ZoomFromTargetA(GameTime gameTime, float zoomFactor)
        {
            // Bleed off the current properties
            ZoomToTarget(gameTime, this.currentTarget, this.currentDistanceToTarget,
                this.currentZoomFactor);
            // Drains by elapsed game seconds: a factor of 0.5 lasts 30 frames at 60 fps before
            // ZoomFromTargetB takes over.
            currentZoomFactor -= (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Rotate back towards the target, up vector and FOV of the parent BaseCamera.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="zoomFactor"></param>
        private void ZoomFromTargetB(GameTime gameTime, float zoomFactor)
        {
            // Get direction to target
            Vector3 vectorToMyTarget = this.target - this.position;

            // Get direction to parent camera current target
            Vector3 directionToParentTarget = parentCamera.Target - this.position;
            directionToParentTarget.Normalize();

            vectorToMyTarget.Normalize();

            Vector3 changeOverForward = directionToParentTarget - vectorToMyTarget;
            float distanceLeftForward = changeOverForward.Length();

            float forwardDuration;
            Vector3 newForward;

            if (this.zoomFromForwardStartTime < 0.0f)
            {
                this.zoomFromForwardStartTime = (float)gameTime.TotalGameTime.TotalSeconds;
            }

            // Seconds left in the 0.2 s window for matching the parent's forward direction.
            float dTimeLeft = ZOOM_FROM_FORWARD_DURATION -
                ((float)gameTime.TotalGameTime.TotalSeconds - this.zoomFromForwardStartTime);

            // The turn rate is the remaining gap divided by the remaining time, applied as a
            // fraction of this frame. For example, a gap of 0.4 with 0.1 s left at 60 fps gives a
            // rate of 4 and a slerp of about 0.067 this frame.
            if (dTimeLeft > 0.0f) // Check ordering for which is more likely.
            {
                // Round about way to get estimate rate
                forwardDuration = distanceLeftForward / dTimeLeft;

                // Slerp the required amount
                float lerpAmount = forwardDuration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                lerpAmount = MathHelper.Clamp(lerpAmount, 0.0f, 1.0f);
                newForward = MatrixHelper.VectorSlerp(vectorToMyTarget,
                    directionToParentTarget, lerpAmount);
            }
            else
            {
                // Lock onto the parent's forward vector.
                newForward = directionToParentTarget;
            }
            newForward.Normalize();

            // Change target to be where the parent camera is looking.
            this.target = this.position + newForward * MAX_DIST_TO_TARGET * 2.0f;

            // Change up vector only over the last bit
            if (distanceLeftForward < START_UP_INTERPOLATION_FROM)
            {
                // Relax the up vector to complete parent match as 
                // forward match approaches.

                if (this.zoomFromUpStartTime < 0.0f)
                {
                    this.zoomFromUpStartTime = (float)gameTime.TotalGameTime.TotalSeconds;
                }

                // The up vector has its own 0.2 s window, timed from when the forward gap first
                // fell below 0.2.
                dTimeLeft = ZOOM_FROM_UP_DURATION -
                    ((float)gameTime.TotalGameTime.TotalSeconds - this.zoomFromUpStartTime);

                if (dTimeLeft > 0.0f) // Check ordering for which is more likely.
                {
                    Vector3 changeOverUp = this.parentCamera.Up - this.up;

                    // Round about way to get estimate rate
                    float upDuration = changeOverUp.Length() / dTimeLeft;

                    // Slerp the required amount
                    float lerpAmount = upDuration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    lerpAmount = MathHelper.Clamp(lerpAmount, 0.0f, 1.0f);
                    this.up = MatrixHelper.VectorSlerp(this.up, this.parentCamera.Up,
                        lerpAmount);
                    this.up.Normalize();
                }
                else
                {
                    // Match the parent's up vector
                    this.up = this.parentCamera.Up;
                }
            }
            // Holds the up vector from before CreateWorld re-derives it; the finish check below
            // compares against this value.
            Vector3 newUp = this.up;

            this.transform = Matrix.CreateWorld(this.position, newForward, this.up);
            // Get the axis out of the transform, in case it is different (that would indicate
            // one axis was favoured over another during the CreateWorld() call).
            this.up = this.transform.Up;

            // Do a normal lerp for the FOV, faster the closer it is
            // to the parent FOV.
            float fovDuration = Math.Abs(this.FOV - this.parentCamera.FOV);
            if (fovDuration > 0.0f)
            {
                // The lerp rate is the inverse of the FOV gap, so the FOV closes faster as it
                // nears the parent's. A gap of 0.5 at 60 fps gives 0.017 * 1.5 * 2 = 0.05; a gap
                // of 0.01 gives 2.5, which clamps to 1 and snaps.
                fovDuration = (1.0f / (fovDuration));
            }
            else
            {
                // With no gap, the huge rate makes lerpFOV clamp to 1 whenever any time has
                // passed.
                fovDuration = float.MaxValue;
            }

            float lerpFOV = (float)gameTime.ElapsedGameTime.TotalSeconds * ZOOM_FROM_FOV_RATE * fovDuration;
            lerpFOV = MathHelper.Clamp(lerpFOV, 0.0f, 1.0f);
            this.FOV = MathHelper.Lerp(this.FOV, this.parentCamera.FOV, lerpFOV);

            // Recalc forward (for the following check)
            vectorToMyTarget = this.target - this.position;
            vectorToMyTarget.Normalize();

            // If parent matches, this is done - use the parent values.
            Vector3 tempChangeOver = directionToParentTarget - vectorToMyTarget;
            distanceLeftForward = tempChangeOver.Length();
            float distLeftUp = (this.parentCamera.Up - newUp).Length();
            // The return only finishes on a frame where the FOV snapped fully and both the up and
            // forward gaps are within 0.0001. The flag then stays set until ZoomToTarget clears
            // it.
            if ((lerpFOV >= 1.0f) && (distLeftUp <= FINISH_ZOOM_FROM_DIFFERENCE) &&
                (distanceLeftForward <= FINISH_ZOOM_FROM_DIFFERENCE))
            {
                // Copy the final values from the parent
                this.FOV = this.parentCamera.FOV;
                this.target = this.parentCamera.Target;
                this.up = this.parentCamera.Up;
                finishedZoomFromTarget = true;
            }
            // Only call the base update after all other changes are made.
            base.Update(gameTime);
        }

        /// <summary>
        /// Update the ZoomCamera's position, transform, and target.
        /// </summary>
        /// <param name="gameTime">Used for timing control.</param>
        /// <param name="newTarget">The location of the target object.</param>
        /// <param name="distanceToTarget">The distance to the target object from the
        /// current position.</param>
        /// <param name="zoomFactor">Used to alter the amount of movement towards
        /// the target.</param>
        private void ZoomToTarget(GameTime gameTime, Vector3 newTarget,
            float distanceToTarget, float zoomFactor)
        {
            // Get the directions to the target
            Vector3 directionToMyTarget = parentCamera.Target - this.position;
            Vector3 directionToNewTarget = newTarget - this.position;
            directionToMyTarget.Normalize();
            directionToNewTarget.Normalize();

            // The direction straight at the target, before blending; used below to measure how far
            // the view is from facing the target.
            Vector3 oldDirection = directionToNewTarget;

            // Calculate the new forward direction based on the zoom factor.
            // If the zoom factor is 0.0, the camera will face the same direction
            // as before. If the zoom factor is 1.0, the camera will face the same
            // direction as if it were pointed directly at the target. Any zoom factor
            // in between 0.0 and 1.0 its an interpolation of the two.
            directionToNewTarget = MatrixHelper.VectorSlerp(directionToMyTarget,
                directionToNewTarget, zoomFactor);
            directionToNewTarget.Normalize();

            // Calculate the new target based on the camera's forward direction
            // (directionToTarget) and directionToTarget.
            Vector3 vectorToMyTarget = this.target - this.position;
            // Lerp forward change from MyTarget to new direction as player must 
            // accelerate rotation as he approaches the target.
            float faceLerpAmount =
                (float)gameTime.ElapsedGameTime.TotalSeconds * ZOOM_TO_TARGET_LERP_MULT;
            // Turns about 6.7% of the remaining angle per frame at 60 fps. A frame of 0.25 s or
            // longer snaps straight to the blended direction.
            faceLerpAmount = MathHelper.Clamp(faceLerpAmount, 0.0f, 1.0f);
            vectorToMyTarget.Normalize();
            Vector3 newForward = MatrixHelper.VectorSlerp(vectorToMyTarget,
                directionToNewTarget, faceLerpAmount);
            newForward.Normalize();

            // The target sits at twice the target's distance along the new forward direction.
            this.target = this.position + newForward * distanceToTarget * 2.0f;

            // Now update the transform, rotating forwards to directionToTarget.
            // Forward is the forward vector out of the current tranform (in case
            // the position has changed)

            // Keep the up vector intact
            this.up = this.transform.Up;
            this.transform = Matrix.CreateWorld(this.position, newForward, this.up);
            // The transform can garble up vector matching if forward-facing
            // parameters are changed very quickly, so fix the up vector.
            this.up = this.transform.Up;

            // Linearly interpolate the FOV to zoom in or out.

            // The angular change between the old and new forward.
            // Small changes mean less distance is moved, and the camera
            // should turn more smartly.
            Vector3 angularChange = newForward - oldDirection;
            // The gap between two unit vectors ranges from 0 to 2, so this is 1 when facing the
            // target and 0 when facing directly away; a gap of 1 gives 0.5.
            float degreesTurned = 1.0f - (angularChange.Length() * 0.5f);
            degreesTurned = MathHelper.Clamp(degreesTurned, 0.0f, 1.0f);
            float zoomMult = (FOV_DISTANCE_FACTOR * distanceToTarget) / MAX_DIST_TO_TARGET;
            zoomMult = MathHelper.Clamp(zoomMult, 0.0f, 1.0f);

            // Take into acount the rate of change of forward target this frame, plus the main zoomFactor.
            zoomMult *= zoomFactor * degreesTurned;
            // For example, with zoomFactor 1, the camera already facing the target, and the target
            // 100 units away, the FOV moves 40% of the way from the parent's FOV toward 0.3.
            this.FOV = MathHelper.Lerp(this.parentCamera.FOV, MIN_FOV, zoomMult);

            // This signals that the ZoomCamera cannot start telescoping back towards the camera's
            // parent target yet.
            this.finishedZoomFromTarget = false;

            // Only call the base update after all other changes are made.
            base.Update(gameTime);
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Sets a callback where the ZoomCamera will get its new target position.
        /// </summary>
        /// <param name="getFocusPositionCallback"></param>
        /// <param name="forward">The new forward, only effects if this method
        /// causes a change of callback.</param>
        public void SetFocusPositionCallback(GetFocusPositionCallback getFocusPositionCallback,
            Vector3 forward, Vector3 up)
        {
            // Passing the same callback every frame changes nothing; only a different callback
            // resets the view.
            if (this.getFocusPositionCallback != getFocusPositionCallback)
            {
                // Setting the callback to null only clears it. The current view is kept, so Update
                // then winds back toward the parent.
                if (getFocusPositionCallback != null)
                {
                    // Stop using the up vector previously in the transform (the desired up is stored
                    // in this.up)
                    this.up = up;
                    this.transform = Matrix.CreateWorld(position, forward, up);
                    // A new target always starts from the parent's target and FOV, not from
                    // whatever a previous zoom left behind.
                    this.target = this.parentCamera.Target;
                    this.FOV = this.parentCamera.FOV;
                }
                this.getFocusPositionCallback = getFocusPositionCallback;
            }
        }
        #endregion
    }
}
