/*
 * Models one thermal as an upright cylinder of rising air and runs its ground particle effect.
 * Update takes the glider position and returns that frame's lift, testing horizontal distance on X
 * and Z against the radius and the glider's height against the column from position.Y up to
 * position.Y + height. UpdateParticles fades and culls the particle system by camera distance and
 * view frustum. LoadParticlesContent must run before UpdateParticles or Unload, which both use the
 * system it creates, and it must run again after Unload before the next UpdateParticles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Haiku.Engine;

using PelreZo.HUD;

using DPSF;
using DPSF.ParticleSystems;

namespace PelreZo.Gameplay
{
    class Thermal
    {
        private const float THERMAL_FORCE = 25.0f;
        private const float THERMAL_PARTICLES_OFF_DISTANCE = 975.0f;
        private const float THERMAL_PARTICLES_FADE_OVER = 100.0f;
        /// <summary>
        /// Squared limits let UpdateParticles compare against a squared distance and take a square
        /// root only inside the fade band, from 875 to 975 units.
        /// </summary>
        private const float THERMAL_PARTICLES_OFF_DISTANCE_SQUARED = THERMAL_PARTICLES_OFF_DISTANCE * THERMAL_PARTICLES_OFF_DISTANCE;
        private const float THERMAL_PARTICLES_FADE_DISTANCE_SQUARED = (THERMAL_PARTICLES_OFF_DISTANCE - THERMAL_PARTICLES_FADE_OVER) * (THERMAL_PARTICLES_OFF_DISTANCE - THERMAL_PARTICLES_FADE_OVER);

        private const float INV_THERMAL_PARTICLES_FADE_OVER = 1.0f / THERMAL_PARTICLES_FADE_OVER;

        private Vector3 position;
        private float radius;
        private float radiusSquared;
        private float height;
        private float inverseHeight;

        private GroundThermalParticleSystem particles;

        /// <summary>
        /// Used only for frustum culling; it spans radius either side of position on X and Z and
        /// rises height above position.Y.
        /// </summary>
        private BoundingBox bounds;
        public float Height
        {
            get { return height; }
        }

        public Vector3 Position
        {
            get { return position; }
        }

        public float Radius
        {
            get { return radius; }
        }

        public Thermal(Vector3 position, float radius, float height)
        {
            this.position = position;
            this.radius = radius;
            this.radiusSquared = radius * radius;
            this.height = height;
            this.inverseHeight = 1.0f / height;

            Vector3 boundsMin = position;
            boundsMin.X -= radius;
            boundsMin.Z -= radius;
            Vector3 boundsMax = position;
            boundsMax.X += radius;
            boundsMax.Y += height;
            boundsMax.Z += radius;

            bounds = new BoundingBox(boundsMin, boundsMax);
        }

        public void LoadParticlesContent(ContentManager content)
        {
            // Radius and height are handed to the system before AutoInitialize, and the emitter is
            // placed at the thermal's base afterwards.
            particles = new GroundThermalParticleSystem(null);
            particles.thermalRadius = radius;
            particles.thermalHeight = height;
            RenderManager.Instance.ParticleSystemManager.AddParticleSystem(particles);
            particles.AutoInitialize(RenderManager.Instance.Graphics.GraphicsDevice, content);

            particles.Emitter.PositionData.Position = position;
        }

        public float Update(GameTime gameTime, Vector3 gliderPosition)
        {
            Vector2 thermalTest = Vector2.Zero;
            float distSquared;
            float liftAmount = 0.0f;
            // Distance of the glider below the thermal's top; it is negative above the top and
            // exceeds height below the base.
            float relativeHeight = (position.Y + height) - gliderPosition.Y;

            thermalTest.X = gliderPosition.X - position.X;
            thermalTest.Y = gliderPosition.Z - position.Z;

            distSquared = thermalTest.LengthSquared();

            // Lift applies only strictly between top and base and within the radius, edge
            // included. With a height of zero the height test can never pass, so lift stays zero.
            if (relativeHeight > 0.0f && relativeHeight < height && distSquared <= radiusSquared)
            {
                // Fraction is depth below the top as a share of the height: 0 at the top, 1 at the
                // base.
                float fraction = relativeHeight * inverseHeight;

                // Apply full lift at the mid of the thermal and no lift any higher
                liftAmount = THERMAL_FORCE;
                // Only the top quarter ramps linearly from zero. Example: height 200, glider 30
                // below the top gives fraction 0.15, factor 0.6 and lift 15 of 25; deeper than 50
                // gets the full 25.
                if (fraction < 0.25f)
                {
                    // The glider is low down, and so will receive diminishing lift towards the bottom
                    // of the thermal
                    liftAmount = MathHelper.Lerp(0.0f, liftAmount, fraction * 4.0f);
                }
            }

            return liftAmount;
        }

        public void UpdateParticles(GameTime gameTime, Vector3 cameraPosition, BoundingFrustum cameraFrustum)
        {
            Vector2 particleTest = Vector2.Zero;
            float distSquared;

            particleTest.X = cameraPosition.X - position.X;
            particleTest.Y = cameraPosition.Z - position.Z;

            distSquared = particleTest.LengthSquared();

            if (distSquared < THERMAL_PARTICLES_OFF_DISTANCE_SQUARED && cameraFrustum.Intersects(bounds))
            {
                if (distSquared >= THERMAL_PARTICLES_FADE_DISTANCE_SQUARED)
                {
                    // Example: a camera 925 units away gives toClose 50 and FadeAlpha 0.5; at 875
                    // it is 1, near 975 it nears 0.
                    float toClose = THERMAL_PARTICLES_OFF_DISTANCE - (float)Math.Sqrt(distSquared);
                    float fadeAlpha = toClose * INV_THERMAL_PARTICLES_FADE_OVER;
                    particles.FadeAlpha = fadeAlpha;
                }
                else
                {
                    particles.FadeAlpha = 1.0f;
                }

                particles.Visible = true;
                // The system is advanced only while shown, so a hidden thermal's particles keep
                // their state until it comes back into range.
                particles.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            else
            {
                particles.Visible = false;
            }
        }

        public void Unload()
        {
            // Destroyed, then unregistered, then dropped, so a later UpdateParticles needs
            // LoadParticlesContent first.
            particles.Destroy();
            RenderManager.Instance.ParticleSystemManager.RemoveParticleSystem(particles);
            particles = null;
        }
    }
}
