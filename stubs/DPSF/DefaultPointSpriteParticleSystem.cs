// Stand-in for DPSF DefaultPointSpriteParticleSystem: particles are simulated for real, nothing is drawn.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>
    /// A point-sprite particle system: emits from its emitter, sets up each new particle, runs the
    /// per-particle events and retires particles at the end of their lifetime. Drawing only runs the
    /// effect and render-state hooks.
    /// </summary>
    public class DefaultPointSpriteParticleSystem : IDPSFParticleSystem
    {
        /// <summary>The emission rate AutoInitialize sets.</summary>
        private const float DefaultParticlesPerSecond = 100.0f;

        /// <summary>The most particles alive at once.</summary>
        private const int MaxNumberOfParticles = 1000;

        private Game game;
        private GraphicsDevice graphicsDevice;
        private ContentManager contentManager;
        private Effect effect;
        private RenderState renderState = new RenderState();
        private bool initialized;
        private bool visible = true;
        private float particlesToEmit;

        private Matrix world = Matrix.Identity;
        private Matrix view = Matrix.Identity;
        private Matrix projection = Matrix.Identity;

        private List<DefaultPointSpriteParticle> particles = new List<DefaultPointSpriteParticle>();
        private ParticleEmitter emitter = new ParticleEmitter();
        private ParticleEventManager particleEvents = new ParticleEventManager();
        private ParticleInitialProperties initialProperties = new ParticleInitialProperties();
        private RandomNumbers randomNumber = new RandomNumbers();
        private InitializeParticleDelegate particleInitializationFunction;

        /// <summary>Makes an uninitialized system for a game (which may be null).</summary>
        public DefaultPointSpriteParticleSystem(Game game)
        {
            this.game = game;
        }

        #region Properties

        /// <summary>Gets the game the system was made for (may be null).</summary>
        public Game Game
        {
            get { return this.game; }
        }

        /// <summary>Gets the graphics device given to AutoInitialize.</summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return this.graphicsDevice; }
        }

        /// <summary>Gets the content manager given to AutoInitialize.</summary>
        public ContentManager ContentManager
        {
            get { return this.contentManager; }
        }

        /// <summary>Gets the effect the particles are drawn with (null until initialized).</summary>
        public Effect Effect
        {
            get { return this.effect; }
        }

        /// <summary>Gets the emitter.</summary>
        public ParticleEmitter Emitter
        {
            get { return this.emitter; }
        }

        /// <summary>Gets the per-particle events.</summary>
        public ParticleEventManager ParticleEvents
        {
            get { return this.particleEvents; }
        }

        /// <summary>Gets the ranges InitializeParticleUsingInitialProperties picks from.</summary>
        public ParticleInitialProperties InitialProperties
        {
            get { return this.initialProperties; }
        }

        /// <summary>Gets the random number helper.</summary>
        public RandomNumbers RandomNumber
        {
            get { return this.randomNumber; }
        }

        /// <summary>
        /// Gets or sets the function that sets up each new particle; when null,
        /// InitializeParticleUsingInitialProperties is used.
        /// </summary>
        public InitializeParticleDelegate ParticleInitializationFunction
        {
            get { return this.particleInitializationFunction; }
            set { this.particleInitializationFunction = value; }
        }

        /// <summary>Gets or sets whether the system is drawn.</summary>
        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        /// <summary>Gets the world matrix.</summary>
        public Matrix World
        {
            get { return this.world; }
        }

        /// <summary>Gets the view matrix.</summary>
        public Matrix View
        {
            get { return this.view; }
        }

        /// <summary>Gets the projection matrix.</summary>
        public Matrix Projection
        {
            get { return this.projection; }
        }

        #endregion

        #region Life cycle

        /// <summary>
        /// Sets the system up with the stand-in's defaults (100 particles a second, at most 1000 alive),
        /// then calls AfterInitialize.
        /// </summary>
        public virtual void AutoInitialize(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;
            this.effect = new Effect();
            this.particles.Clear();
            this.particlesToEmit = 0.0f;
            this.emitter.ParticlesPerSecond = DefaultParticlesPerSecond;
            this.initialized = true;
            this.AfterInitialize();
        }

        /// <summary>Gets whether AutoInitialize has run (and Destroy has not since).</summary>
        public bool IsInitialized()
        {
            return this.initialized;
        }

        /// <summary>
        /// Emits new particles, runs the events on every particle, ages them and removes those past
        /// their lifetime, then calls AfterUpdate. Does nothing before AutoInitialize.
        /// </summary>
        public void Update(float elapsedTimeInSeconds)
        {
            if (!this.initialized)
            {
                return;
            }

            this.particlesToEmit += this.emitter.ParticlesPerSecond * elapsedTimeInSeconds;
            while (this.particlesToEmit >= 1.0f)
            {
                this.particlesToEmit -= 1.0f;
                if (this.particles.Count < MaxNumberOfParticles)
                {
                    this.particles.Add(this.CreateParticle());
                }
            }

            int alive = 0;
            for (int i = 0; i < this.particles.Count; i++)
            {
                DefaultPointSpriteParticle particle = this.particles[i];
                this.particleEvents.Run(particle, elapsedTimeInSeconds);
                particle.ElapsedTime += elapsedTimeInSeconds;
                if (particle.ElapsedTime < particle.Lifetime)
                {
                    this.particles[alive] = particle;
                    alive++;
                }
            }
            this.particles.RemoveRange(alive, this.particles.Count - alive);

            this.AfterUpdate(elapsedTimeInSeconds);
        }

        /// <summary>
        /// Draws nothing, but runs SetEffectParameters, SetRenderState and AfterDraw as a draw would.
        /// Does nothing while uninitialized or hidden.
        /// </summary>
        public void Draw()
        {
            if (!this.initialized || !this.visible)
            {
                return;
            }
            this.SetEffectParameters();
            this.SetRenderState(this.renderState);
            this.AfterDraw();
        }

        /// <summary>Removes every particle, marks the system uninitialized and calls AfterDestroy.</summary>
        public void Destroy()
        {
            this.particles.Clear();
            this.initialized = false;
            this.AfterDestroy();
        }

        /// <summary>Removes every active particle.</summary>
        public void RemoveAllParticles()
        {
            this.particles.Clear();
        }

        /// <summary>Sets the matrices the particles are drawn with.</summary>
        public void SetWorldViewProjectionMatrices(Matrix world, Matrix view, Matrix projection)
        {
            this.world = world;
            this.view = view;
            this.projection = projection;
        }

        #endregion

        #region Overridable steps

        /// <summary>Called at the end of AutoInitialize.</summary>
        protected virtual void AfterInitialize()
        {
        }

        /// <summary>Called at the end of Update.</summary>
        protected virtual void AfterUpdate(float elapsedTimeInSeconds)
        {
        }

        /// <summary>Called at the end of Draw.</summary>
        protected virtual void AfterDraw()
        {
        }

        /// <summary>Called at the end of Destroy.</summary>
        protected virtual void AfterDestroy()
        {
        }

        /// <summary>Sets the effect's parameters before drawing (nothing to set here).</summary>
        protected virtual void SetEffectParameters()
        {
        }

        /// <summary>Sets the render states before drawing (nothing to set here).</summary>
        protected virtual void SetRenderState(RenderState renderState)
        {
        }

        #endregion

        #region Particle set-up and events

        /// <summary>
        /// Sets up a particle from InitialProperties: each value is picked from its range; position,
        /// velocity and acceleration are turned by the emitter's orientation, and the position is
        /// offset from the emitter's.
        /// </summary>
        public void InitializeParticleUsingInitialProperties(DefaultPointSpriteParticle particle)
        {
            ParticleInitialProperties properties = this.initialProperties;
            Quaternion orientation = this.emitter.OrientationData.Orientation;

            particle.Lifetime = this.randomNumber.Between(properties.LifetimeMin, properties.LifetimeMax);
            particle.Position = this.emitter.PositionData.Position
                + Vector3.Transform(this.RandomVector(properties.PositionMin, properties.PositionMax), orientation);
            particle.Velocity = Vector3.Transform(this.RandomVector(properties.VelocityMin, properties.VelocityMax), orientation);
            particle.Acceleration = Vector3.Transform(this.RandomVector(properties.AccelerationMin, properties.AccelerationMax), orientation);

            particle.StartSize = this.randomNumber.Between(properties.StartSizeMin, properties.StartSizeMax);
            particle.EndSize = this.randomNumber.Between(properties.EndSizeMin, properties.EndSizeMax);
            particle.Size = particle.StartSize;

            particle.StartColor = this.RandomColor(properties.StartColorMin, properties.StartColorMax, properties.InterpolateBetweenMinAndMaxColors);
            particle.EndColor = this.RandomColor(properties.EndColorMin, properties.EndColorMax, properties.InterpolateBetweenMinAndMaxColors);
            particle.Color = particle.StartColor;

            particle.Rotation = this.randomNumber.Between(properties.RotationMin, properties.RotationMax);
            particle.RotationalVelocity = this.randomNumber.Between(properties.RotationalVelocityMin, properties.RotationalVelocityMax);
        }

        /// <summary>Moves the particle by its velocity.</summary>
        protected void UpdateParticlePositionUsingVelocity(DefaultPointSpriteParticle particle, float elapsedTimeInSeconds)
        {
            particle.Position += particle.Velocity * elapsedTimeInSeconds;
        }

        /// <summary>Turns the particle by its rotational velocity.</summary>
        protected void UpdateParticleRotationUsingRotationalVelocity(DefaultPointSpriteParticle particle, float elapsedTimeInSeconds)
        {
            particle.Rotation += particle.RotationalVelocity * elapsedTimeInSeconds;
        }

        /// <summary>Speeds the particle up by its acceleration, then moves it by its velocity.</summary>
        protected void UpdateParticlePositionAndVelocityUsingAcceleration(DefaultPointSpriteParticle particle, float elapsedTimeInSeconds)
        {
            particle.Velocity += particle.Acceleration * elapsedTimeInSeconds;
            particle.Position += particle.Velocity * elapsedTimeInSeconds;
        }

        /// <summary>Sets the size between the start and end sizes by how far through its life the particle is.</summary>
        protected void UpdateParticleSizeUsingLerp(DefaultPointSpriteParticle particle, float elapsedTimeInSeconds)
        {
            particle.Size = MathHelper.Lerp(particle.StartSize, particle.EndSize, particle.NormalizedElapsedTime);
        }

        #endregion

        private DefaultPointSpriteParticle CreateParticle()
        {
            DefaultPointSpriteParticle particle = new DefaultPointSpriteParticle();
            if (this.particleInitializationFunction != null)
            {
                this.particleInitializationFunction(particle);
            }
            else
            {
                this.InitializeParticleUsingInitialProperties(particle);
            }
            return particle;
        }

        private Vector3 RandomVector(Vector3 min, Vector3 max)
        {
            return new Vector3(
                this.randomNumber.Between(min.X, max.X),
                this.randomNumber.Between(min.Y, max.Y),
                this.randomNumber.Between(min.Z, max.Z));
        }

        private Color RandomColor(Color min, Color max, bool interpolate)
        {
            if (interpolate)
            {
                return DPSFHelper.LerpColor(min, max, this.randomNumber.NextFloat());
            }
            return new Color(
                (byte)this.randomNumber.Next(System.Math.Min(min.R, max.R), System.Math.Max(min.R, max.R) + 1),
                (byte)this.randomNumber.Next(System.Math.Min(min.G, max.G), System.Math.Max(min.G, max.G) + 1),
                (byte)this.randomNumber.Next(System.Math.Min(min.B, max.B), System.Math.Max(min.B, max.B) + 1),
                (byte)this.randomNumber.Next(System.Math.Min(min.A, max.A), System.Math.Max(min.A, max.A) + 1));
        }
    }
}
