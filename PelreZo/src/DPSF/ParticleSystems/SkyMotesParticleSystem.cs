using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    class SkyMotesParticleSystem : DefaultPointSpriteParticleSystem
    {
        public SkyMotesParticleSystem(Game cGame) : base(cGame)
        {
        }

        /// <summary>
        /// When set, the destination blend is One, so motes brighten whatever is behind them.
        /// </summary>
        public bool mbUseAdditiveBlending = true;

        // Sets up the initialization function and events once the system is initialized
        protected override void AfterInitialize()
        {
            LoadEvents();
        }

        protected override void SetEffectParameters()
        {
            base.SetEffectParameters();
            //Based on the value of the TextureColor and the Vertex Color, the Color of the particle is the TextureColor value and Vertex Alpha.
            Effect.Parameters["xColorBlendAmount"].SetValue(1.0f);
        }

        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);
            if (mbUseAdditiveBlending)
                cRenderState.DestinationBlend = Blend.One;
        }

        #region Particle Initialization Function

        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            //Setup Position
            Vector3 v3Pos = Emitter.PositionData.Position;
            // Random.Next leaves out its upper bound, so positions range from -150 to 149 and
            // velocity components from -3 to 2 (Z from -2 to 3).
            v3Pos.X += RandomNumber.Next(-150, 150);
            v3Pos.Y += RandomNumber.Next(-100, 100);
            v3Pos.Z += RandomNumber.Next(-150, 150);
            cParticle.Position = v3Pos;

            //Setup Lifetime
            cParticle.Lifetime = RandomNumber.Between(3, 5);

            //Setup Size
            cParticle.StartSize = RandomNumber.Between(1.0f, 1.5f);
            cParticle.EndSize = RandomNumber.Between(1.0f, 1.5f);
            //Setup Color
            //Set to white
            cParticle.StartColor = new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)255, (byte)255, (byte)0);
            cParticle.EndColor = DPSFHelper.LerpColor(
                new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)255, (byte)255, (byte)96),
                new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)255, (byte)255, (byte)128), 
                RandomNumber.NextFloat());

            //Setup Rotation
            cParticle.Rotation = RandomNumber.Between(0.0f, MathHelper.TwoPi);
            cParticle.RotationalVelocity = RandomNumber.Between(-MathHelper.PiOver4, MathHelper.PiOver4);

            //Set up initial velocity
            cParticle.Velocity = new Vector3(
                (float)RandomNumber.Next(-3, 3),
                (float)RandomNumber.Next(-3, 3),
                (float)RandomNumber.Next(-2, 4));

        }

        #endregion

        #region Particle Event Functions

        public void LoadEvents()
        {
            ParticleInitializationFunction = InitializeParticle;
            // Clearing first means calling LoadEvents again never registers the events twice.
            ParticleEvents.RemoveAllEvents();
            // KillBelowGround runs before the position update, so a mote that drops below zero is
            // caught on the next frame.
            ParticleEvents.AddEveryTimeEvent(KillBelowGround);
            ParticleEvents.AddEveryTimeEvent(UpdateSizeBasedOnLifetime);
            ParticleEvents.AddEveryTimeEvent(UpdateColorBasedOnLifetime);
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
        }

        public void UpdateSizeBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            //Update size by lerpping between start and end based on Normalized Elapsed Time
            cParticle.Size = cParticle.StartSize + ((cParticle.EndSize - cParticle.StartSize) * cParticle.NormalizedElapsedTime);
        }

        public void UpdateColorBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            //Update color by lerpping between start and end based on Normalized Elapsed Time
            float lerpAmount = 1.0f;
            float difference = cParticle.NormalizedElapsedTime;
            //Setup lerpping in and out
            if (difference < 0.1f)
                lerpAmount = difference * 10;
            else if (difference > 0.9f)
                lerpAmount = (1 - difference) * 10;
            //Calculate Color
            cParticle.Color = DPSFHelper.LerpColor(cParticle.StartColor, cParticle.EndColor, lerpAmount);
        }

        public void KillBelowGround(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            if (cParticle.Position.Y < 0)
                cParticle.Lifetime = 0.01f;
        }

        #endregion
    }
}
