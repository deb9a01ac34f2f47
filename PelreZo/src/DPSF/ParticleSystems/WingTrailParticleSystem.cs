using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A short-lived white point-sprite trail whose peak opacity scales with trailStrength.
    /// </summary>
    class WingTrailParticleSystem : DefaultPointSpriteParticleSystem
    {
        /// <summary>
        /// This is read for each particle as it is spawned, so a change affects only new particles.
        /// It is expected to be in 0..1, which gives a peak alpha of 6 to 32.
        /// </summary>
        public float trailStrength;
        public bool mbUseAdditiveBlending = true;

        public WingTrailParticleSystem(Game cGame)
            : base(cGame)
        { }

         #region Initialization Methods

        // Sets up the initialization function and events once the system is initialized
        protected override void AfterInitialize()
        {
            LoadEvents();
        }

        protected override void SetEffectParameters()
        {
            // Make sure to call the base function
            base.SetEffectParameters();
            base.Effect.Parameters["xColorBlendAmount"].SetValue(1.0f);
        }

        // Tells DPSF how we want our render states modified/set
        protected override void SetRenderState(RenderState cRenderState)
        {
            // Calling the base first keeps the default states, so that only the destination blend
            // is overridden.
            base.SetRenderState(cRenderState);

            if (mbUseAdditiveBlending)
            {
                // The colors of the particles (including overlaps) will overexpose (create a white glow)
                // This is pretty sweet since the "further" away the particle is from viewer,
                // the more "black" the color will be so it doesn't affect it.
                cRenderState.DestinationBlend = Blend.One;
            }
        }
        #endregion

        #region Particle Methods

        // Initializes any needed data for each particle
        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            // 0.25 seconds is very short, so the trail stays close to the wing.
            cParticle.Lifetime = 0.25f;
            cParticle.Position = base.Emitter.PositionData.Position;
            
            cParticle.StartSize = 1.8f;
            cParticle.EndSize = 1.8f;

            const float colorValue = 255.0f;

            // The particles start fully transparent so that they do not pop in at the emitter.
            cParticle.StartColor = new Color(
                (byte)colorValue,
                (byte)colorValue,
                (byte)colorValue,
                (byte)0.0f);

            cParticle.EndColor = new Color(
                (byte)colorValue,
                (byte)colorValue,
                (byte)colorValue,
                (byte)(6.0f + 26.0f * trailStrength));

            cParticle.Rotation = 0.0f;
            cParticle.RotationalVelocity = base.RandomNumber.Between(-MathHelper.Pi / 8.0f, MathHelper.Pi / 8.0f);
            cParticle.Velocity = Vector3.Zero;
        }

        #endregion

        // Sets all the events the system should perform
        public void LoadEvents()
        {
            // Initializes any needed data for each particle
            base.ParticleInitializationFunction = InitializeParticle;

            // Remove any of the Initialize Particle events
            base.ParticleEvents.RemoveAllEvents();

            // Add any events (any order, any quantity, any combination)
            base.ParticleEvents.AddEveryTimeEvent(UpdateSizeBasedOnLifetime);
            base.ParticleEvents.AddEveryTimeEvent(UpdateColorBasedOnLifetime);
            base.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
        }

        #region Event Delegate Functions

        // Updates the size of the particle based on its current lifetime
        public void UpdateSizeBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Size = cParticle.StartSize + ((cParticle.EndSize - cParticle.StartSize) * cParticle.NormalizedElapsedTime);
        }

        // Updates the color of the particle based on its current lifetime
        public void UpdateColorBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            float elapsed = cParticle.NormalizedElapsedTime;
            // Fades in from the transparent start colour over the first half, then out again.
            float exposure = elapsed * 2.0f;

            if (elapsed > 0.5)
            {
                exposure = (1.0f - elapsed) * 2.0f;
            }
            cParticle.Color = DPSFHelper.LerpColor(cParticle.StartColor, cParticle.EndColor, exposure);
        }
        #endregion

    }
}
