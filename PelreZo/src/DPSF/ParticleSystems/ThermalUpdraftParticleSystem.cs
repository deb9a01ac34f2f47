namespace DPSF.ParticleSystems
{
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework.Storage;

  /// <summary>
  /// Rising particles filling the inside of a thermal column; position, radius and height are set
  /// each frame by GroundThermalParticleSystem.
  /// </summary>
  public class ThermalUpdraftParticleSystem : DefaultPointSpriteParticleSystem
  {
    public bool mbUseAdditiveBlending = true;
    public float thermalRadius = 150.0f;
    public float thermalHeight = 500.0f;
    public float FadeAlpha = 1.0f;

    public ThermalUpdraftParticleSystem(Microsoft.Xna.Framework.Game cGame)
      : base(cGame)
    {
    }

    // Sets up the initialization function and events once the system is initialized
    protected override void AfterInitialize()
    {
      LoadEvents();
    }

    protected override void SetEffectParameters()
    {
      // Call our parent versions of the function first
      base.SetEffectParameters();

      // Tell the effect to always use the particle color (and not the texture color)
      this.Effect.Parameters["xColorBlendAmount"].SetValue(0);
    }

    protected override void SetRenderState(RenderState cRenderState)
    {
      // Call our parent versions of the function first
      base.SetRenderState(cRenderState);

      // Use additive blending
      if (this.mbUseAdditiveBlending)
      {
        cRenderState.DestinationBlend = Blend.One;
      }
    }

    public void LoadEvents()
    {
      // Load the particle initialization function
      this.ParticleInitializationFunction = this.InitializeUpdraftParticle;

      // Add the update functions that we are going to use
      this.ParticleEvents.RemoveAllEvents();
      this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticlePositionAndVelocityUsingAcceleration);
      this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleRotationUsingRotationalVelocity);
      this.ParticleEvents.AddEveryTimeEvent(this.UpdateColorBasedOnLifetime);
      this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleSizeUsingLerp);
    }

    public void InitializeUpdraftParticle(DefaultPointSpriteParticle cParticle)
    {
      Quaternion temp = this.Emitter.OrientationData.Orientation;
      // Initial properties are applied with identity orientation, and the real orientation is put
      // back afterwards so that position can still be rotated by it below.
      this.Emitter.OrientationData.Orientation = Quaternion.Identity;

      // Initialize the particle using our initial properties as a base
      this.InitializeParticleUsingInitialProperties(cParticle);

      this.Emitter.OrientationData.Orientation = temp;

      // Get a position on our unit sphere and scale it to our radius
      cParticle.Position = DPSFHelper.PointOnSphere(
        this.RandomNumber.Between(0.0f, MathHelper.TwoPi),
        0.0f,
        this.RandomNumber.Between(1.0f, this.thermalRadius - 1.0f));

      // Rotate the position by this particle system's orientation
      cParticle.Position = Vector3.Transform(cParticle.Position, this.Emitter.OrientationData.Orientation);
      // Height offset is 0 to thermalHeight minus 100, so particles start at least 100 units below
      // the top. With the default 500 that is 0 to 400.
      cParticle.Position.Y += this.RandomNumber.Between(0.0f, this.thermalHeight - 100.0f);

      // Offset the position by this particle system's position
      cParticle.Position += this.Emitter.PositionData.Position;

      // Get a random size
      cParticle.StartSize = this.RandomNumber.Between(3.0f, 4.0f);
      cParticle.EndSize = this.RandomNumber.Between(3.0f, 4.0f);
      cParticle.Size = cParticle.StartSize;

      // Set the particle's start and end colors
      cParticle.StartColor = new Color(255, 255, 255, (byte)0);
      // End alpha 192 is the peak; the fade factor, not time alone, decides how much of it shows.
      cParticle.EndColor = new Color(255, 255, 255, (byte)192);
      cParticle.Color = cParticle.StartColor;

      // Set the particle's lifetime
      cParticle.Lifetime = this.RandomNumber.Between(2.0f, 3.0f);

      // Set the particle's movement parameters
      cParticle.Velocity = new Vector3(0.0f, this.RandomNumber.Between(25.0f, 35.0f), 0.0f);
      cParticle.Acceleration = Vector3.Zero;

      // Set the particle's rotation parameters
      cParticle.Rotation = this.RandomNumber.Between(0.0f, MathHelper.TwoPi);
      cParticle.RotationalVelocity = this.RandomNumber.Between(-MathHelper.PiOver4, MathHelper.PiOver4);
    }

    public void UpdateColorBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
    {
      float temp = FadeAlpha;
      // Symmetric fade: in over the first 25% and out over the last 25%. At 0.125 the factor is
      // 0.5 times FadeAlpha.
      if (cParticle.NormalizedElapsedTime < 0.25f)
      {
        temp *= (cParticle.NormalizedElapsedTime * 4.0f);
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
