namespace DPSF.ParticleSystems
{
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework.Storage;

  /// <summary>
  /// Ground ring of a thermal column; owns a child updraft system that is created, updated, drawn
  /// and destroyed along with it.
  /// </summary>
  class GroundThermalParticleSystem : DefaultPointSpriteParticleSystem
  {
    public ThermalUpdraftParticleSystem updraftParticleSystem;

    public bool mbUseAdditiveBlending = true;
    public float thermalRadius = 150.0f;
    public float thermalHeight = 500.0f;
    float fadeAlpha = 1.0f;

    public GroundThermalParticleSystem(Microsoft.Xna.Framework.Game cGame)
      : base(cGame)
    {
    }

    public float FadeAlpha
    {
      set
      {
        fadeAlpha = value;
        // Also pushes the fade to the updraft child, so setting this before AfterInitialize has
        // created the child throws.
        this.updraftParticleSystem.FadeAlpha = value;
      }
      get
      {
        return fadeAlpha;
      }
    }

    protected override void SetEffectParameters()
    {
      // Call our parent versions of the function first
      base.SetEffectParameters();

      // Tell the effect to always use the particle color (and not the texture color)
      this.Effect.Parameters["xColorBlendAmount"].SetValue(0.0f);
    }

    protected override void SetRenderState(RenderState cRenderState)
    {
      // Call our parent versions of the function first
      base.SetRenderState(cRenderState);

      // Use additive blending
      if (this.mbUseAdditiveBlending)
      {
        // DestinationBlend One adds particle colour to the scene, so overlapping particles
        // brighten instead of hiding each other.
        cRenderState.DestinationBlend = Blend.One;
      }
    }

    protected override void AfterInitialize()
    {
      LoadEvents();
      updraftParticleSystem = new ThermalUpdraftParticleSystem(this.Game);
      updraftParticleSystem.AutoInitialize(this.GraphicsDevice, this.ContentManager);
    }

    protected override void AfterDestroy()
    {
      if (updraftParticleSystem != null)
      {
        updraftParticleSystem.Destroy();
        updraftParticleSystem = null;
      }
    }

    protected override void AfterUpdate(float fElapsedTimeInSeconds)
    {
      if (updraftParticleSystem.IsInitialized())
      {
        updraftParticleSystem.thermalRadius = thermalRadius;
        updraftParticleSystem.thermalHeight = thermalHeight;

        // The updraft child follows this emitter's position every frame, so moving this system
        // moves the whole column.
        updraftParticleSystem.Emitter.PositionData.Position = this.Emitter.PositionData.Position;
        updraftParticleSystem.Update(fElapsedTimeInSeconds);
      }
    }

    protected override void AfterDraw()
    {
      // Matrices are passed on before the IsInitialized check, so the child must already exist
      // even if it is not initialized yet.
      updraftParticleSystem.SetWorldViewProjectionMatrices(this.World, this.View, this.Projection);

      if (updraftParticleSystem.IsInitialized())
      {
        updraftParticleSystem.Draw();
      }
    }

    /// <summary>
    /// Loads the DPSF particle system events for use with this particle system
    /// </summary>
    public void LoadEvents()
    {
      // Load the particle initialization function
      this.ParticleInitializationFunction = this.InitializeParticleOnRing;

      // Add the update functions that we are going to use
      this.ParticleEvents.RemoveAllEvents();
      this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticlePositionAndVelocityUsingAcceleration);
      this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleRotationUsingRotationalVelocity);
      // Colour is set here from lifetime and fadeAlpha, replacing the default linear colour lerp.
      this.ParticleEvents.AddEveryTimeEvent(UpdateColorBasedOnLifetime);

      // Set the particle initialization properties
      this.InitialProperties.LifetimeMin = 0.8f;
      this.InitialProperties.LifetimeMax = 1.2f;

      this.InitialProperties.PositionMin = Vector3.Zero;
      this.InitialProperties.PositionMax = Vector3.Zero;

      this.InitialProperties.StartSizeMin = 35.0f;
      this.InitialProperties.StartSizeMax = 40.0f;
      this.InitialProperties.EndSizeMin = 35.0f;
      this.InitialProperties.EndSizeMax = 40.0f;

      // Start alpha is 0 and end alpha 80 to 96; the blend factor from UpdateColorBasedOnLifetime
      // picks the point between them, so peak alpha never exceeds the end colour.
      this.InitialProperties.StartColorMin = new Color(Color.White, 0);
      this.InitialProperties.StartColorMax = new Color(Color.White, 0);
      this.InitialProperties.EndColorMin = new Color(Color.White, 80);
      this.InitialProperties.EndColorMax = new Color(Color.White, 96);
      this.InitialProperties.InterpolateBetweenMinAndMaxColors = false;

      this.InitialProperties.RotationMin = 0.0f;
      this.InitialProperties.RotationMax = MathHelper.TwoPi;

      this.InitialProperties.VelocityMin = new Vector3(0.0f, 15.0f, 0.0f);
      this.InitialProperties.VelocityMax = new Vector3(0.0f, 20.0f, 0.0f);

      this.InitialProperties.AccelerationMin = Vector3.Zero;
      this.InitialProperties.AccelerationMax = Vector3.Zero;

      this.InitialProperties.RotationalVelocityMin = -MathHelper.PiOver4;
      this.InitialProperties.RotationalVelocityMax = MathHelper.PiOver4;
    }

    public void InitializeParticleOnRing(DefaultPointSpriteParticle cParticle)
    {
      // Orientation is forced to identity, so the later transform leaves the ring flat and
      // axis-aligned whatever orientation was set before.
      this.Emitter.OrientationData.Orientation = Quaternion.Identity;

      // Initialize the particle using our initial properties as a base
      this.InitializeParticleUsingInitialProperties(cParticle);

      // Get a position on our unit sphere and scale it to our radius
      cParticle.Position = DPSFHelper.PointOnSphere(
        this.RandomNumber.Between(0.0f, MathHelper.TwoPi),
        0.0f,
        this.thermalRadius);

      // Rotate the position by this particle system's orientation
      cParticle.Position = Vector3.Transform(cParticle.Position, this.Emitter.OrientationData.Orientation);

      // Offset the position by this particle system's position
      cParticle.Position += this.Emitter.PositionData.Position;

      // About 90% of particles are lifted up to three quarters of thermalHeight; the other 10%
      // stay on the ground ring. With the default height of 500 the lift is 0 to 375.
      if (this.RandomNumber.NextFloat() > 0.1f)
      {
        cParticle.Position.Y += this.RandomNumber.Between(0.0f, this.thermalHeight * 0.75f);
      }
    }

    public void UpdateColorBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
    {
      float temp = fadeAlpha;
      // Fades in over the first 10% of life and out over the last 25%. At normalized time 0.05 the
      // factor is 0.5, at 0.9 it is 0.4, and in between it is the full fadeAlpha.
      if (cParticle.NormalizedElapsedTime < 0.1f)
      {
        temp *= (cParticle.NormalizedElapsedTime * 10.0f);
      }
      else if (cParticle.NormalizedElapsedTime > 0.75f)
      {
        temp *= ((1.0f - cParticle.NormalizedElapsedTime) * 4.0f);
      }

      // Update the color based on the normalized elapsed time
      cParticle.Color = DPSFHelper.LerpColor(cParticle.StartColor, cParticle.EndColor, temp);
    }
  }
}
