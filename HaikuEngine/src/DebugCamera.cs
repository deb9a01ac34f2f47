#region

using System;
using Jitter.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Haiku.Engine
{
    /// <summary>
    /// Free camera class that allows you to fly around in the scene with
    /// complete control.
    /// </summary>
    public class DebugCamera : BaseCamera
    {
        /// <summary>
        /// The free, un-transformed, rotation around the euler angles.
        /// </summary>
        private Vector3 viewRotation;

        private Vector3 previousObjectPosition;

        /// <summary>
        /// True if this camera is currently active.
        /// </summary>
        private bool enabled;

        private BaseCamera previousCamera;

        bool isLocked;

        bool isPaused;

        bool trackObject;

        bool focusOnObject;

        float focusOnObjectDistance;

        bool fixedAvatarEmotion;

        int currentAvatarEmotion;


        public bool IsPaused
        {
            get
            {
                return isPaused;
            }
        }

        #region Construction

        /// <summary>
        /// Assign default values to speeds and sensitivity.
        /// You may want to use a custom constructor which allow user to
        /// specify these data.
        /// </summary>
        private float moveScale = 30.0f;
        private float fastMoveTriggerFactor = 7.5f;
        private float rotateScale = 3.0f;
        private float fovAdjust = .01f;

        public DebugCamera(
            float moveScale,
            float fastMoveTriggerFactor,
            float rotateScale,
            float fovAdjust)
        {
            this.moveScale = moveScale;
            this.fastMoveTriggerFactor = fastMoveTriggerFactor;
            this.rotateScale = rotateScale;
            this.fovAdjust = fovAdjust;
        }
        #endregion

        #region Content Loading
        public override void LoadCollisionContent(RigidBody ignoreBody)
        {
                        
        }

        public override void UnloadContent()
        {

        }
        #endregion

        #region Update

        /// <summary>
        /// Update the view matrix according the the input stored in the
        /// current input component.
        /// </summary>
        public void UpdateDebugCameraControls(
            GameTime gameTime, GamePadState gamepad, GamePadState previousGamepad, 
            Vector3 objectPosition, ref Emotion avatarEmotion, out bool setEmotion)
        {
            setEmotion = false;
            // The out parameter has to be assigned before the early return. Both states must be
            // connected because a disconnected pad reports every button up, so a button held
            // across a reconnect would otherwise read as a fresh press.
            if (!gamepad.IsConnected || !previousGamepad.IsConnected)
                return;

            // Y:  Toggle the debug camera on and off.
            if (gamepad.IsButtonDown(Buttons.Y) &&
                previousGamepad.IsButtonUp(Buttons.Y))
            {
                // If we were already enabled, we just disable reset to the
                // previous camera.
                if (enabled && previousCamera != null)
                {
                    CameraManager.Instance.CurrentCamera = previousCamera;
                    SoundManager.Instance.StopAmbience();
                    enabled = false;
                }
                else
                {
                    // Otherwise, we were not enabled and we should turn
                    // ourselves on.

                    // Remember what we just walked away from.
                    previousCamera = CameraManager.Instance.CurrentCamera;

                    // Decompose the rotation matrix into the rotation
                    // parameters we need.
                    float yaw;
                    float pitch;
                    float roll;
                    // While locked, re-enabling keeps this camera's own last position, up and
                    // rotation instead of copying the camera it replaces.
                    if (!isLocked)
                    {
                        position = previousCamera.Position;
                        up = previousCamera.Up;
                        target = previousCamera.Target;

                        View = previousCamera.View;
                        Projection = previousCamera.Projection;

                        // Yaw, pitch and roll are recovered from the inherited eye-to-target
                        // direction so free look starts from the view the previous camera had.
                        Vector3 worldForward = Position - target;
                        worldForward.Normalize();

                        var worldMat4 = Matrix.CreateWorld(Vector3.Zero, worldForward, up);

                        MatrixHelper.ToYawPitchRoll(worldMat4, out yaw, out pitch, out roll);
                        viewRotation.X = yaw;
                        viewRotation.Y = pitch;
                        viewRotation.Z = roll;
                    }

                    CameraManager.Instance.CurrentCamera = this;
                    SoundManager.Instance.StopAmbience();
                    enabled = true;
                }

                // Re-baselined on every toggle so the first tracked frame sees no jump from
                // movement made while the camera was off.
                previousObjectPosition = objectPosition;
            }
            

            // Start:  Stop and start the game.
            if (gamepad.IsButtonDown(Buttons.Start) &&
                previousGamepad.IsButtonUp(Buttons.Start))
            {
                // Start, X, A, B and the emotion buttons all run before the enabled check below,
                // so they act even while this camera is not current.
                isPaused = !isPaused;
            }

            // X:  Lock and unlock the camera.
            if (gamepad.IsButtonDown(Buttons.X) &&
                previousGamepad.IsButtonUp(Buttons.X))
            {
                isLocked = !isLocked;
                if (isLocked)
                {
                    SoundManager.Instance.PlayCue("MenuIncrement");
                }
                else
                {
                    SoundManager.Instance.PlayCue("MenuCancel");
                }
            }

            // A:  Keep the object centered.
            if (gamepad.IsButtonDown(Buttons.A) &&
                previousGamepad.IsButtonUp(Buttons.A))
            {
                focusOnObject = !focusOnObject;
                if(focusOnObject)
                {
                    // The orbit radius starts at the current eye-to-object distance.
                    focusOnObjectDistance = (position - objectPosition).Length();
                    previousObjectPosition = objectPosition;
                    SoundManager.Instance.PlayCue("MenuIncrement");

                    target = objectPosition;
                    base.Update(gameTime);
                    // While focused, viewRotation holds only this frame's stick delta (it is
                    // assigned, not accumulated, below), so it must start at zero.
                    viewRotation = Vector3.Zero;
                }
                else
                {
                    SoundManager.Instance.PlayCue("MenuCancel");

                    // Leaving focus rebuilds absolute yaw, pitch and roll from the current view so
                    // free look continues from where the orbit left it.
                    Vector3 worldForward = Position - target;
                    worldForward.Normalize();

                    var worldMat4 = Matrix.CreateWorld(Vector3.Zero, worldForward, up);

                    float yaw, pitch, roll;

                    MatrixHelper.ToYawPitchRoll(worldMat4, out yaw, out pitch, out roll);
                    viewRotation.X = yaw;
                    viewRotation.Y = pitch;
                    viewRotation.Z = roll;
                }
            }

            // B:  Follow the object's movement.
            if (gamepad.IsButtonDown(Buttons.B) &&
                previousGamepad.IsButtonUp(Buttons.B))
            {
                trackObject = !trackObject;
                if (trackObject)
                {
                    previousObjectPosition = objectPosition;
                    SoundManager.Instance.PlayCue("MenuIncrement");
                }
                else
                {
                    SoundManager.Instance.PlayCue("MenuCancel");
                }
            }

            // Activate a fixed emotion with the D-pad up button.
            if (gamepad.IsButtonDown(Buttons.DPadUp) &&
                !previousGamepad.IsButtonDown(Buttons.DPadUp))
            {
                fixedAvatarEmotion = !fixedAvatarEmotion;
                if (fixedAvatarEmotion)
                {
                    SoundManager.Instance.PlayCue("MenuIncrement");
                }
                else
                {
                    SoundManager.Instance.PlayCue("MenuCancel");
                }
            }

            // Iterate the emotion forwards with the D-pad down button.
            if (gamepad.IsButtonDown(Buttons.DPadDown) &&
                !previousGamepad.IsButtonDown(Buttons.DPadDown))
            {
                SoundManager.Instance.PlayCue("MenuDecrement");
                currentAvatarEmotion++;
                // The index wraps after 6, so only the values 0 to 6 are ever cast to Emotion.
                if (currentAvatarEmotion >= (int)Emotion.Count)
                {
                    currentAvatarEmotion = 0;
                }
                avatarEmotion = (Emotion)currentAvatarEmotion;
                setEmotion = true;
            }

            // While fixed, the chosen emotion overrides the caller's value on every call, even
            // when the camera is disabled.
            if (fixedAvatarEmotion)
            {
                setEmotion = true;
                avatarEmotion = (Emotion)currentAvatarEmotion;
            }
            
            // The rest of the controls are only available when we are active.
            if(!enabled)
                return;


            // previousObjectPosition is updated only at the end of this method, so this is the
            // object's movement since the last enabled call.
            Vector3 deltaPosition = objectPosition - previousObjectPosition;

            // Taken from last frame's position and target, before any movement below. It is the
            // axis for the D-pad tilt.
            Vector3 worldForward2 = Position - target;
            worldForward2.Normalize();


            // Get the elapsed game time from the game.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            float rotationSpeedDelta = rotateScale * elapsedTime;
            float moveSpeedDelta = elapsedTime * moveScale; 

            // A full right trigger halves both speeds: 1 - 1.0 * 0.5 = 0.5.
            rotationSpeedDelta *= (1.0f - gamepad.Triggers.Right * .5f);
            moveSpeedDelta *= (1.0f - gamepad.Triggers.Right * .5f);
            // The left trigger forces the player to move faster.
            if (gamepad.Triggers.Left > .001f)
            {
                // With moveScale 30 at 60 fps a frame moves 0.5 units. A full left trigger with
                // factor 7.5 makes that 3.75. A pull below 1/7.5 (about 0.13) actually slows
                // movement.
                moveSpeedDelta *= gamepad.Triggers.Left * fastMoveTriggerFactor;
            }

            // Rotate camera using the right thumbstick.
            if (focusOnObject)
            {
                viewRotation = new Vector3(
                    -1 * gamepad.ThumbSticks.Right.X * rotationSpeedDelta,
                    -1 * gamepad.ThumbSticks.Right.Y * rotationSpeedDelta,
                    0);
            }
            else
            {
                viewRotation += new Vector3(
                    -1 * gamepad.ThumbSticks.Right.X * rotationSpeedDelta,
                    -1 * gamepad.ThumbSticks.Right.Y * rotationSpeedDelta,
                    0);
            }

            // Pitch stays 0.01 rad short of straight up or down, where yaw and pitch stop being
            // distinguishable.
            if (viewRotation.Y > MathHelper.PiOver2 - .01f)
            {
                viewRotation.Y = MathHelper.PiOver2 - .01f;
            }
            else if (viewRotation.Y < -(MathHelper.PiOver2 - .01f))
            {
                viewRotation.Y = -(MathHelper.PiOver2 - .01f);
            }
            var rotation = Quaternion.CreateFromYawPitchRoll(
                viewRotation.X, viewRotation.Y, viewRotation.Z);

            // Move the camera in X and Z using the left thumbstick.
            if (trackObject)
            {
                // Tracking is applied before the focus and free-move steps so both work from the
                // shifted position.
                position += deltaPosition;
            }
            if (focusOnObject)
            {
                // The radius is re-measured after tracking, then pushing the left stick up
                // shortens it.
                focusOnObjectDistance = (position - objectPosition).Length();
                focusOnObjectDistance += moveSpeedDelta * -gamepad.ThumbSticks.Left.Y; 
            }
            else
            {
                // Movement follows the full rotation including pitch, so flying forward while
                // pitched also changes height.
                position += Vector3.Transform(
                    new Vector3(moveSpeedDelta, 0.0f, moveSpeedDelta) *
                    new Vector3(-gamepad.ThumbSticks.Left.X, 0,
                                gamepad.ThumbSticks.Left.Y), rotation);
            }

            // The left and right shoulder buttons affect field of view.
            if (gamepad.IsButtonDown(Buttons.RightShoulder))
            {
                // FOV changes by fovAdjust on every frame the shoulder is held, not once per
                // press.
                FOV -= fovAdjust;
            }
            if (gamepad.IsButtonDown(Buttons.LeftShoulder))
            {
                FOV += fovAdjust;
            }
                

            // The D-pad left and right buttons tilt the camera.
            if (gamepad.IsButtonDown(Buttons.DPadRight))
            {
                // Tilt turns up by 0.01 rad per frame held, about the view axis.
                up = Vector3.Transform(up, Matrix.CreateFromAxisAngle(
                    worldForward2, -0.01f));
            }
            if (gamepad.IsButtonDown(Buttons.DPadLeft))
            {
                up = Vector3.Transform(up, Matrix.CreateFromAxisAngle(
                    worldForward2, 0.01f));
            }

            // Pressing the right stick resets the camera.
            if ((gamepad.IsButtonDown(Buttons.RightStick) &&
                 !previousGamepad.IsButtonDown(Buttons.RightStick)))
            {
                up = Vector3.Up;
                target = objectPosition;
                // The free-look angles are taken from the new view too, or the target would be
                // put back along the old rotation below.
                MatrixHelper.ToYawPitchRoll(Matrix.CreateWorld(Vector3.Zero, Vector3.Normalize(position - target), up),
                    out viewRotation.X, out viewRotation.Y, out viewRotation.Z);
            }

            // Pressing the left stick resets the FOV.
            if ((gamepad.IsButtonDown(Buttons.LeftStick) &&
                 !previousGamepad.IsButtonDown(Buttons.LeftStick)))
            {
                // 75 degrees. The FOV here is in radians.
                FOV = MathHelper.ToRadians(75);
            }

            if(focusOnObject)
            {
                // The orbit turns the eye offset by the yaw delta about up, then by the pitch
                // delta about the right vector. The radius stays at focusOnObjectDistance.
                Vector3 r = position - objectPosition;
                r.Normalize();
                Matrix rotationRT = Matrix.CreateFromAxisAngle(
                    up, viewRotation.X);
                Vector3 vRight = Vector3.Cross(r, up);
                Matrix rotationUP = Matrix.CreateFromAxisAngle(vRight, viewRotation.Y);

                r *= focusOnObjectDistance;
                Vector3 r2 = Vector3.Transform(r, rotationRT);
                r2 = Vector3.Transform(r2, rotationUP);
                position = objectPosition + r2;
                target = objectPosition;
            }
            else
            {
                // The target is placed one unit from the eye along the rotated Backward axis.
                Matrix rotationM2 = Matrix.CreateFromYawPitchRoll(
                    viewRotation.X,
                    viewRotation.Y,
                    viewRotation.Z);

                target = position +
                         Vector3.Transform(Vector3.Backward, rotationM2);
            }
            // Stored last so next frame's delta covers exactly one call.
            previousObjectPosition = objectPosition;
        }
        #endregion
    }
}
