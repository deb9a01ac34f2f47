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
    /// Point-sprite cloud puffs that fade in, hold and fade out around the emitter; LoadEvents sets
    /// the initializer and update events once the system is initialized.
    /// </summary>
    internal class CloudsParticleSystem : DefaultPointSpriteParticleSystem
    {
        // Stores if the Additive Blending is on or off
        public bool mbUseAdditiveBlending = true;

        // Constructor
        public CloudsParticleSystem(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        { }

        // Sets up the initialization function and events once the system is initialized
        protected override void AfterInitialize()
        {
            LoadEvents();
        }

        // This function is called every draw frame and before the actual drawing is done
        // It is here that the custom effect variables should be initialized for drawing
        protected override void SetEffectParameters()
        {
            //// Call the base function
            base.SetEffectParameters();

            // Set all of the Effect's variables
            Effect.Parameters["xColorBlendAmount"].SetValue(1.0f);
        }

        // This function is called every draw frame and will setup the render states BEFORE the actual drawing is done
        protected override void SetRenderState(RenderState cRenderState)
        {
            //// Call the base function
            base.SetRenderState(cRenderState);

            // Destination One adds each cloud onto what is already drawn instead of covering it,
            // so overlapping puffs brighten.
            if (mbUseAdditiveBlending)
            {
                //// Set the Destination Blend to One
                cRenderState.DestinationBlend = Blend.One;
            }
        }

        // This function sets up the Particle Initialization
        // This should only set the Particle's Particle Initialization Variables
        // The other Variables will be set in the Particle System's SetupParticleInitialization() function       
        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            //// ***** Set the Particle Initialization Variables

            //// Set the Lifespan
            cParticle.Lifetime = RandomNumber.Between(3.0f, 6.0f);

            //// Set the Position
            Vector3 vPosition = Emitter.PositionData.Position;
            // The spread is relative to the emitter, but the height test below uses the absolute
            // Y.
            vPosition.X += RandomNumber.Next(-200, 200);
            vPosition.Y += RandomNumber.Next(-150, 150);
            vPosition.Z += RandomNumber.Next(-200, 200);
            cParticle.Position = vPosition;

            //// Set the Size
            cParticle.StartSize = RandomNumber.Between(800, 1000);
            // EndSize starts where StartSize ends, at 1000, so a cloud never shrinks over its
            // life.
            cParticle.EndSize = RandomNumber.Between(1000, 1500);

            //// Set the Colors
            cParticle.StartColor = new Color(255, 255, 255, 0); // White, but with 0 Alpha
            // The peak alpha is only 6 to 12 out of 255, so a single puff stays faint.
            cParticle.EndColor = DPSFHelper.LerpColor(new Color(255, 255, 250, 6), new Color(255, 255, 250, 12), RandomNumber.NextFloat());
            // The start alpha is already 0, so a zero end alpha keeps puffs below world Y 100
            // invisible for their whole life.
            if (cParticle.Position.Y < 100.0f)
            {
                cParticle.EndColor.A = 0;
            }

            //// Set the Rotation
            cParticle.Rotation = RandomNumber.Between(0.0f, MathHelper.TwoPi);
            // This is at most an eighth of a turn per second either way, so puffs spin slowly.
            cParticle.RotationalVelocity = RandomNumber.Between(-MathHelper.Pi / 8.0f, MathHelper.Pi / 8.0f);

            //// Set the Velocity
            cParticle.Velocity = new Vector3(RandomNumber.Next(-3, 3), RandomNumber.Next(-3, 3), RandomNumber.Next(-2, 4));
        }

        // This function sets up the Particle Event Manager to have the events this particle system requires
        public void LoadEvents()
        {
            //// Setup the Initialization Function pointer to the local initialization function
            ParticleInitializationFunction = InitializeParticle;

            //// Clear all Events and Timelines
            ParticleEvents.RemoveAllEvents();

            //// Add the Events
            ParticleEvents.AddEveryTimeEvent(UpdateSizeBasedOnLifetime);
            ParticleEvents.AddEveryTimeEvent(UpdateColorBasedOnLifetime);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
        }

        // This function controls how the particle's size changes over its Lifetime
        public void UpdateSizeBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            //// Update the Particle's Size so it changes from its Start Size to End Size over its Lifespan
            cParticle.Size = cParticle.StartSize + ((cParticle.EndSize - cParticle.StartSize) * cParticle.NormalizedElapsedTime);
        }

        // This function controls the particle's color over its Lifetime
        public void UpdateColorBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            //// Calculate the Alpha
            float fAlpha = 1.0f;
            float fPercentThroughParticle = cParticle.NormalizedElapsedTime;
            if (fPercentThroughParticle < 0.25f)
            {
                // This is a blend factor from StartColor to EndColor, not the final alpha. At 0.1
                // of the life it is 0.4, so an end alpha of 10 shows as about 4.
                fAlpha = fPercentThroughParticle * 4;
            }
            else if (fPercentThroughParticle > 0.75f)
            {
                // This mirrors the fade-in, so at 0.9 of the life the factor is again 0.4, and it
                // reaches 0 at death.
                fAlpha = (1 - fPercentThroughParticle) * 4;
            }

            //// Update the Particle's Color
            cParticle.Color = DPSFHelper.LerpColor(cParticle.StartColor, cParticle.EndColor, fAlpha);
        }

    } // End of Class
}
