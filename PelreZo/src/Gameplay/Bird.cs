using System;
using Microsoft.Xna.Framework;

using Haiku.Engine;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// Bird game object
    /// </summary>
    internal class Bird
    {
        /// <summary>
        /// Birds farther than this from the camera are frozen and neither move nor call.
        /// </summary>
        private const float UPDATE_MAX_DISTANCE_TO_CAMERA = 1750.0f; // Roughly half a Gate 
        private const float UPDATE_MAX_DISTANCE_TO_CAMERA_SQUARED = UPDATE_MAX_DISTANCE_TO_CAMERA * UPDATE_MAX_DISTANCE_TO_CAMERA;

        /// <summary>
        /// Calls only count down within this smaller radius, so a far bird's timer waits until the
        /// camera comes close.
        /// </summary>
        private const float SOUND_MAX_DISTANCE_TO_CAMERA = 550.0f; // Just to be safe (given the position offsets)
        private const float SOUND_MAX_DISTANCE_TO_CAMERA_SQUARED = SOUND_MAX_DISTANCE_TO_CAMERA * SOUND_MAX_DISTANCE_TO_CAMERA;

        private const float ROLL_VARIANCE = 0.002f; // Radians of roll per second, roll causes bird to go down slightly, so helps bring them back up.
        private const float MAX_ROLL = 0.1f; // Used as a magnitude in +/- directions
        private const float PITCH_VARIANCE = 0.002f; // In radians per second
        private const float MAX_PITCH = 0.16f; // Just a magnitude in +/- directions

        // Max variation up and down
        private const float HEIGHT_VARIATION = 15f;
        private const float BIRD_HEIGHT_VARIANCE_RATE = 0.75f;

        private const float MIN_SPEED = 2f;
        private const float MAX_SPEED = 4f;
        private const float SPEED_VARIANCE = 0.1f;

        private const float MIN_TIME_BETWEEN_SOUND = 12f;
        private const float MAX_TIME_BETWEEN_SOUND = 48f;

        private Matrix transform;
        private Matrix birdScale = Matrix.CreateScale(10.0f);

        public Matrix Transform { get { return transform; } }

        private Vector3 centreOfFlight;
        private Vector3 velocity;

        private float timeVariant;

        private float flightRadius;
        private float yaw;
        private float pitch;
        private float roll;
        
        private float startHeight;
        private float height;

        private float speed;

        private int instanceContainerIndex;
        private int instanceIndex;

        public int InstanceIndex { get { return instanceIndex; } }
        public int InstanceContainerIndex { get { return instanceContainerIndex; } }

        private float flightDirection;

        private float nextSoundTime = -1.0f;

        private GetSoundPositionCallback getSoundPositionCallback;
        private GetSoundVelocityCallback getSoundVelocityCallback;

        private string soundName;

        // Constructor
        public Bird(Vector3 centreOfFlight, float flightRadius, float startAngle, string soundName)
        {
            this.centreOfFlight = centreOfFlight;
            this.flightRadius = flightRadius;

            this.soundName = soundName;

            // Randomize a bit
            this.yaw = startAngle;
            // Starting pitch and roll are uniform in their plus/minus limits.
            this.pitch = (float)PseudoRandom.NextDouble() * MAX_PITCH * 2.0f - MAX_PITCH;
            this.roll = (float)PseudoRandom.NextDouble() * MAX_ROLL * 2.0f - MAX_ROLL;
            this.timeVariant = startAngle;

            // Altitude
            startHeight = centreOfFlight.Y + (float)PseudoRandom.NextDouble() * HEIGHT_VARIATION * 2.0f - HEIGHT_VARIATION; // 15 meters variation
            height = startHeight + ((float)(Math.Sin(timeVariant)) + 1.0f) * 0.5f * HEIGHT_VARIATION;

            // Speed
            speed = MIN_SPEED + (float)PseudoRandom.NextDouble() * (MAX_SPEED - MIN_SPEED);

            // Direction
            flightDirection = (PseudoRandom.NextDouble() > 0.5) ? -1.0f : 1.0f;

            UpdateTransform();

            // The first call happens 12 to 48 seconds after the bird is first in range.
            nextSoundTime = PseudoRandom.Next(MIN_TIME_BETWEEN_SOUND, MAX_TIME_BETWEEN_SOUND);

            // Delegates are made once here so each call does not allocate a new one.
            getSoundPositionCallback = new GetSoundPositionCallback(GetPosition);
            getSoundVelocityCallback = new GetSoundVelocityCallback(GetVelocity);
        }

        // Set the instance indices
        public void SetInstanceIndices(int instanceContainerIndex, int instanceIndex)
        {
            this.instanceContainerIndex = instanceContainerIndex;
            this.instanceIndex = instanceIndex;
        }

        public Vector3 GetVelocity()
        {
            return velocity;
        }

        public Vector3 GetPosition()
        {
            return transform.Translation;
        }

        public void Update(GameTime gameTime, Vector3 cameraPosition)
        {
            // Distance to camera update optimization
            float distanceToCameraSquared = (transform.Translation - cameraPosition).LengthSquared();

            if (distanceToCameraSquared > UPDATE_MAX_DISTANCE_TO_CAMERA_SQUARED)
                return;


            // Height change
            float heightWas = height;
            // A random step makes each bird bob at its own uneven rate, always moving forward in
            // phase.
            timeVariant += (float)gameTime.ElapsedGameTime.TotalSeconds * BIRD_HEIGHT_VARIANCE_RATE * (float)PseudoRandom.NextDouble();
            height = startHeight + ((float)(Math.Sin(timeVariant)) + 1.0f) * 0.5f * HEIGHT_VARIATION;

            // Speed change
            speed += (float)PseudoRandom.NextDouble() * SPEED_VARIANCE * 2.0f - SPEED_VARIANCE;
            speed = MathHelper.Clamp(speed, MIN_SPEED, MAX_SPEED);

            // Direction
            yaw += flightDirection * ((speed / flightRadius) * 0.1f);

            // Pitch
            if (height > heightWas)
            {
                pitch -= PITCH_VARIANCE;
            }
            else
            {
                pitch += PITCH_VARIANCE;
            }

            pitch = MathHelper.Clamp(pitch, -MAX_PITCH, MAX_PITCH);

            // Roll
            roll += (float)PseudoRandom.NextDouble() * ROLL_VARIANCE * 2.0f - ROLL_VARIANCE; // Keeping it under control
            roll = MathHelper.Clamp(roll, -MAX_ROLL, MAX_ROLL);
            // Applied after the clamp, so the final roll can go 0.15 past the limit, on the side
            // set by flight direction.
            roll -= flightDirection * MAX_ROLL * 1.5f; // To bring it back up after going down after taking a loop. Amounts manually tuned.

            UpdateTransform();

            // Animate the sound
            if (distanceToCameraSquared <= SOUND_MAX_DISTANCE_TO_CAMERA_SQUARED)
            {
                nextSoundTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (nextSoundTime <= 0)
                {
                    nextSoundTime = PseudoRandom.Next(MIN_TIME_BETWEEN_SOUND, MAX_TIME_BETWEEN_SOUND);
                    SoundManager.Instance.PlayCue(this.soundName, this.transform.Translation, this.velocity, getSoundPositionCallback, getSoundVelocityCallback);
                }
            }
        }

        /// <summary>
        /// Rebuilds the transform from yaw, pitch, roll and height; velocity is taken from the new
        /// forward vector, so it must follow the rotation.
        /// </summary>
        private void UpdateTransform()
        {
            Vector3 position = this.centreOfFlight;

            // Bird model is backwards
            float zeroYaw = this.yaw + MathHelper.PiOver2;
            // Flips 180 degrees for one flight direction so the model faces along its path either
            // way round the circle.
            if (flightDirection > 0.0f)
                zeroYaw += MathHelper.Pi;

            this.transform = (this.birdScale) * Matrix.CreateFromYawPitchRoll(zeroYaw, this.pitch, this.roll); // Set rotation

            // Placing the bird by yaw alone keeps it on a circle of flightRadius around the
            // centre, whatever its pitch and roll.
            this.transform.Translation = Matrix.CreateRotationY(this.yaw).Forward * this.flightRadius; // Set position around the circle

            position.Y = this.height; // Set at height

            this.transform.Translation += position; // Move to center of flight

            // Update velocity
            // The transform is scaled, so its forward axis is normalised first.
            velocity = Vector3.Normalize(this.transform.Forward) * this.speed;
        }
    }
}
