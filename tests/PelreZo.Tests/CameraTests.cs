/*
 * Checks the engine's cameras in three independent facts. The first starts a chase-camera flight
 * through GameDriver and compares the camera with two things: the sound listener's orientation and
 * the compass angle that WorldToScreen gives for points behind it. The second builds an
 * OrbitCamera on its own and reads the sign of its velocity after one-second updates in each
 * direction. The third is a plain matrix round trip through MatrixHelper.ToYawPitchRoll at a
 * straight-down pitch, where yaw and roll turn about the same axis.
 */
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// The engine's cameras: what the listener hears along, where the compass points, the menu
    /// orbit's direction and the angles read back from a camera's matrix.
    /// </summary>
    public class CameraTests
    {
        [Fact]
        public void InFlightTheListenerFacesAlongTheChaseCameraAndTheCompassTurnsToTargetsBehindIt()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartChallenge(0);
                driver.Tick(30);
                BaseCamera camera = CameraManager.Instance.CurrentCamera;
                AudioListener listener = (AudioListener)GameDriver.Field(SoundManager.Instance, "audioListener");
                // Forward crossed with world up gives the camera's level right vector, and right
                // crossed with forward gives an up that is perpendicular to forward; the listener
                // is expected to match both within 0.01.
                Vector3 right = Vector3.Normalize(Vector3.Cross(camera.Forward, Vector3.Up));
                Assert.True(Vector3.Distance(camera.Forward, listener.Forward) < 0.01f, "listener forward " + listener.Forward);
                Assert.True(Vector3.Distance(Vector3.Cross(right, camera.Forward), listener.Up) < 0.01f, "listener up " + listener.Up);

                // Behind the camera, a target to its right turns the compass right and one to its left, left.
                Vector2 screen;
                float angle;
                // The point is 50 units behind the camera and 20 to its right. WorldToScreen must
                // report it as off screen by returning false, and must still give a compass angle
                // between 0.5 and pi, which means turned right.
                Assert.False(camera.WorldToScreen(camera.Position - camera.Forward * 50.0f + right * 20.0f, camera.Projection, 1280, 720, out screen, out angle));
                Assert.InRange(angle, 0.5f, MathHelper.Pi);
                camera.WorldToScreen(camera.Position - camera.Forward * 50.0f - right * 20.0f, camera.Projection, 1280, 720, out screen, out angle);
                Assert.InRange(angle, -MathHelper.Pi, -0.5f);
            }
        }

        [Fact]
        public void AnOrbitCameraHeadsRoundItsAxisTheWayItsDirectionSays()
        {
            // The camera orbits the Up axis around the origin, starting on +Z at 100 units. No
            // OrbitDirection is set before the first update, so the first assertion relies on
            // clockwise being the default.
            OrbitCamera camera = new OrbitCamera(Vector3.Up, Vector3.Zero, new Vector3(0.0f, 0.0f, 100.0f), new Vector3(0.0f, 100.0f, 0.0f), 60.0f);
            try
            {
                // Seen from above, clockwise takes the start on +Z toward -X.
                camera.Update(GameDriver.Elapsed(1.0));
                Assert.True(camera.Velocity.X < -1.0f, "clockwise " + camera.Velocity);
                camera.OrbitDirection = OrbitCamera.RotateDirection.CounterClockwise;
                camera.Update(GameDriver.Elapsed(1.0));
                Assert.True(camera.Velocity.X > 1.0f, "counter-clockwise " + camera.Velocity);
                camera.OrbitDirection = OrbitCamera.RotateDirection.None;
                camera.Update(GameDriver.Elapsed(1.0));
                // With no direction set, the X velocity must be zero to three decimal places after
                // a full second.
                Assert.Equal(0.0f, camera.Velocity.X, 3);
            }
            finally
            {
                camera.UnloadContent();
            }
        }

        [Fact]
        public void YawIsReadBackFromACameraLookingStraightDown()
        {
            float yaw, pitch, roll;
            // A pitch of minus pi/2 looks straight down. Roll is 0, so the whole turn about the
            // vertical should read back as yaw 0.7; roll is not asserted.
            MatrixHelper.ToYawPitchRoll(Matrix.CreateFromYawPitchRoll(0.7f, -MathHelper.PiOver2, 0.0f), out yaw, out pitch, out roll);
            Assert.Equal(0.7f, yaw, 3);
            Assert.Equal(-MathHelper.PiOver2, pitch, 3);
        }
    }
}
