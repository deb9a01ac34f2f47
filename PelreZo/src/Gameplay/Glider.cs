using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

using DPSF;
using DPSF.ParticleSystems;

using Jitter.Collision;
using Jitter.Dynamics;
using Jitter.LinearMath;

using Haiku.Engine;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// A class that encapsulates the logic for a glider.
    /// This class provides a method for updating the glider's
    /// state and reads input data from the player.
    /// </summary>
    class Glider
    {        
        // Conversion value for metres to units
        private const float METRES_TO_UNITS = 10;
        // The maximum roll values that the player can
        // assign to the glider. This is used in
        // conjunction with InputFactors to determine
        // how responsive the angles are to the controls
        private const float MAX_INPUT_ROLL = MathHelper.PiOver2 * 2 / 3; // 60 degrees
        private const float MAX_INPUT_PITCH = MathHelper.PiOver2 * 4 / 5; // 72 degrees

        // Megagrams per cubic metre
        private const float AIR_DENSITY = 1.29f;
        // Metres per second squared
        private const float GRAVITY = 9.81f * 2;
       
        // Determines how responsive the pitch inputs are
        private const float PITCH_INPUT_FACTOR = 0.5f;
        // Determines the length of physics update steps
        // This is used to make the flight physics more accurate
        private const int PHYSICS_ITERATIONS = 2;
        // Determines how responsive the roll inputs are
        private const float ROLL_INPUT_FACTOR = 0.8f;
        // Determines how responsive the yaw inputs are
        private const float YAW_INPUT_FACTOR = 3f;

        // These are the minimum and maximum drag and lift coefficients
        // used for determining forces when gliding
        private const float MIN_LIFT_COEFFICIENT = 0.001f;
        private const float MIN_DRAG_COEFFICIENT = 0.001f;       
        private const float MAX_DRAG_COEFFICIENT = 1f;
        private const float MIN_PLANAR_AREA = 1f;
        private const float MIN_SURFACE_AREA = 2.0f;
        
        // Amount of time between playing collision sounds for the player
        private const float TIME_BETWEEN_COLLISION_SOUNDS = 0.5f;

        // Offsets for accessory hand positions
        private const float HAND_HORIZONTAL_OFFSET = 0.5f;
        private const float HAND_VERTICAL_OFFSET = -0.025f;
        private const float HAND_FORWARD_OFFSET = 0.1f;

        // At this point, the glider is deemed crashed, i.e.
        // the glider will cause it inertial and frictional
        // energy to be conserved when crashing
        private const float COLLISION_PENETRATION_FOR_CRASH = 0.4f;

        // The variables left over from initialization
        // These will be stored to reset the glider's
        // state if the player crashes, chooses to retry,
        // or chooses to reset thier gliding position
        private GliderState startState;

        // The kinematic and dynamic state of the glider
        // is retained in the currentState variable, where
        // many of the methods will read and modify this
        private GliderState currentState;

        // The name of the model that this glider uses
        private string gliderName;

        /// <summary>
        /// A structure for storing variables that describe
        /// the glider's dynamic state. These variables are
        /// updated from the GliderState struct and updated 
        /// methods in this class.
        /// </summary>
        private struct DerivedGliderState
        {
            // The orientation of the glider about its
            // lateral, vertical, and longitudinal axes
            public Matrix orientation;
            // The orientation of the velocity vector 
            // that the glider is moving in
            public Matrix velocityOrientation;
            // The rate of change of the glider's angles
            public Vector3 angularVelocity;
        }

        // A set of derived state variables that will describe
        // the glider's dynamic state. These are stored in
        // a struct in order to supply them to the glider
        // for particle effects
        private DerivedGliderState derivedState;
        // Particle systems for wing trail
        private List<WingTrailParticleSystem> trailParticles;

        /// <summary>
        /// Stores constant variable for a glider variation
        /// </summary>
        private struct GliderVariety
        {
            public string gliderName;
            public float surfaceArea;
            public float liftCoefficient;
            public float dragCoefficient;
            public float mass;
            public float sweetSpot;
            public float turnBias;

            public GliderVariety(string gliderName, float surfaceArea, float liftCoefficient, 
                float dragCoefficient, float mass, float sweetSpot, float turnBias)
            {
                this.gliderName = gliderName;
                this.surfaceArea = surfaceArea;
                this.liftCoefficient = liftCoefficient;
                this.dragCoefficient = dragCoefficient;
                this.mass = mass;
                this.sweetSpot = sweetSpot;
                this.turnBias = turnBias;
            }
        }

        // The available glider designs
        private static readonly GliderVariety[] gliderVarieties = new GliderVariety[]
        {
            new GliderVariety("GliderStandard", 18f, 0.5f, 0.013f, 80f, MathHelper.ToRadians(20f), 0f),
            new GliderVariety("GliderStandard", 15f, 1f, 0.0075f, 90f, 0.4f, 0.5f),
            new GliderVariety("GliderStandard", 40f, 0.7f, 0.025f, 100f, 0.3f, -0.5f)
        };

        /// <summary>
        /// Stores variables that dictate the glider's
        /// kinematic and dynamic states
        /// </summary>
        private struct GliderState
        {
            // The position of the glider in absolute units
            public Vector3 position;
            // The vector along which the glider travels
            // The glider's presentation angles do not
            // dictate this vector solely
            public Vector3 velocity;
            /* Resultant forces */
            public Vector3 resultantForce;
            public Vector3 acceleration;
            // The glider's current rotations (yaw: Y axis, pitch: X axis, roll: Z axis)
            public Vector3 angles;
            // The glider's target angles about these axes
            public Vector3 targetAngles;
        }
        private float surfaceArea;
        private float liftCoefficient;
        private float sweetSpot;
        private float dragCoefficient;
        private float mass;
        private float terminalSpeed;
        private float turnBias;

        // A scene object for the glider
        private SceneObject sceneObject;
        // A model for the scene object
        Model gliderModel;

        // The player index of the pilot
        PlayerIndex player;

        // Lift force of the glider in Newtons
        Vector3 lift;

        // The rigid body instance for collisions
        RigidBody body;
        // Denotes whether the glider has crashed or not
        public bool Crashed { get { return crashed; } }
        private bool crashed;

        // Glider special effects variables
        #region Special Effects
            
        // Amount of lift from thermal currents
        private float thermalLift;
        /// <summary>
        /// The amount of lift from thermals
        /// </summary>
        public float ThermalLift 
        {
            get { return thermalLift; }
            set 
            {
                if (this.thermalLift <= 0f && value > 0f)
                {
                    SoundManager.Instance.PlayCue("Thermal", currentState.position,
                        Vector3.Zero, getSoundPositionCallback);
                }
                else if (this.thermalLift > 0f && value <= 0f)
                {
                    SoundManager.Instance.StopCue("Thermal");
                }

                this.thermalLift = value;
                
            }
        }
        private float effectiveThermalLift;

        #endregion
        // Denotes whether the pilot has performed an action (pressed A)
        public bool ActionPressed { get { return actionPressed; } }
        private bool actionPressed;
        // Denotes whether the pilot has performed an extra action (pressed X)
        public bool ExtraActionPressed { get { return extraActionPressed; } }
        private bool extraActionPressed;
        // Denotes whether the glider has collided in the current frame
        private bool collided;
        /// <summary>
        /// The transformation matrix of the glider in absolute coordinates
        /// </summary>
        public Matrix Transform
        {
            get
            {
                // Explicitly obtain orientation and add
                // translation
                Matrix transform = derivedState.orientation;
                transform.Translation = currentState.position;
                return transform;
            }
        }
        
        /// <summary>
        /// The altitude of the glider with respect to the
        /// terrain in absolute coordinates
        /// </summary>
        public float AbsoluteAltitude { get { return absoluteAltitude; } }
        private float absoluteAltitude;
        /// <summary>
        /// The altitude of the glider with respect to the
        /// origin
        /// </summary>
        public float TrueAltitude { get { return trueAltitude; } }
        private float trueAltitude;
        /// <summary>
        /// The true speed of the glider
        /// </summary>
        public float AirSpeed { get { return airSpeed; } }
        private float airSpeed;
        /// <summary>
        /// The ground speed of the glider
        /// </summary>
        public float GroundSpeed { get { return groundSpeed; } }
        private float groundSpeed;
        // World size for "barrier" purposes
        private float worldSize;
        // Flag determining if glider is "nearing" the edge of the world
        private bool nearingEdgeOfWorld;

        CollisionDetectedHandler collisionDetectHandler;
        /// <summary>
        /// The angles of the glider normalised about the maximum
        /// roll values that the glider can turn
        /// </summary>
        public Vector2 NormalisedAngles
        {
            get { return new Vector2(currentState.angles.Z / MAX_INPUT_ROLL, currentState.angles.X / MAX_INPUT_PITCH); }
        }
        /// <summary>
        /// The target angles of the glider normalised about the maximum
        /// roll values that the glider can turn
        /// </summary>
        public Vector2 NormalisedTargetAngles
        {
            get { return new Vector2(currentState.targetAngles.Z / MAX_INPUT_ROLL, currentState.targetAngles.X / MAX_INPUT_PITCH); }
        }
        /// <summary>
        /// The up-vector of the glider
        /// </summary>
        public Vector3 Up
        {
            get { return derivedState.orientation.Up; }
        }
        /// <summary>
        /// The forward-vector of the glider
        /// </summary>
        public Vector3 Forward
        {
            get { return derivedState.orientation.Forward; }
        }
        /// <summary>
        /// The lift vector of the glider.
        /// This is usually the glider's up vector
        /// scaled by the lift force the glider experiences
        /// </summary>
        public Vector3 Lift
        {
            get { return lift * 0.005f; }
        }
        /// <summary>
        /// The player index of the pilot
        /// </summary>
        public PlayerIndex Player { get { return player; } set { player = value; } }

        // Delegates for 3d sound callbacks
        Haiku.Engine.GetSoundPositionCallback getSoundPositionCallback;
        Haiku.Engine.GetSoundPositionCallback getSoundLeftWingPositionCallback;
        Haiku.Engine.GetSoundPositionCallback getSoundRightWingPositionCallback;
        Haiku.Engine.GetSoundVelocityCallback getSoundVelocityCallback;

        /// <summary>
        /// Gets the current position of the glider. Needed for
        /// 3d sound callbacks.
        /// </summary>
        /// <returns>Position of the glider</returns>
        public Vector3 GetPosition()
        {
            return currentState.position;
        }
        /// <summary>
        /// Gets the current position of the left wing. Needed for
        /// 3d sound callbacks.
        /// </summary>
        /// <returns>Position of the left wing</returns>
        public Vector3 GetLeftWingPosition()
        {
            return currentState.position + derivedState.orientation.Left * 3;
        }
        /// <summary>
        /// Gets the current position of the right wing. Needed for
        /// 3d sound callbacks.
        /// </summary>
        /// <returns>Position of the right wing</returns>
        public Vector3 GetRightWingPosition()
        {
            return currentState.position + derivedState.orientation.Right * 3;
        }
        /// <summary>
        /// The position of the glider in absolute coordinates
        /// </summary>
        public Vector3 Position
        {
            get { return currentState.position; }
            set { currentState.position = value; }
        }
        /// <summary>
        /// The position used to point a parachute at
        /// </summary>
        public Vector3 LeftHandPosition
        {
            get { return currentState.position + derivedState.orientation.Right * HAND_HORIZONTAL_OFFSET + derivedState.orientation.Down * HAND_VERTICAL_OFFSET + derivedState.orientation.Backward * HAND_FORWARD_OFFSET; }
        }
        /// <summary>
        /// Position of the left hand
        /// </summary>
        public Vector3 RightHandPosition
        {
            get { return currentState.position + derivedState.orientation.Left * HAND_HORIZONTAL_OFFSET + derivedState.orientation.Down * HAND_VERTICAL_OFFSET + derivedState.orientation.Backward * HAND_FORWARD_OFFSET; }
        }
        /// <summary>
        /// The angles of the glider about the lateral, vertical,
        /// and longitudinal axes
        /// </summary>
        public Vector3 Angles
        {
            get { return currentState.angles; }
            set { currentState.angles = value; }
        }
        /// <summary>
        /// Gets the velocity of the glider. This is the same as accessing
        /// the Velocity property.
        /// </summary>
        /// <returns>The velocity of the glider</returns>
        public Vector3 GetVelocity()
        {
            return currentState.velocity;
        }
        /// <summary>
        /// The velocity of the glider
        /// </summary>
        public Vector3 Velocity
        {
            get { return currentState.velocity; }
            set
            {
                currentState.velocity = value;
            }
        }
        /// <summary>
        /// The angular velocity of the glider
        /// </summary>
        public Vector3 AngularVelocity
        {
            get { return derivedState.angularVelocity; }
        }
        /// <summary>
        /// The orientation of the glider
        /// </summary>
        public Matrix Orientation
        {
            get { return Matrix.CreateFromYawPitchRoll(currentState.angles.Y, currentState.angles.X, currentState.angles.Z); }
            set 
            { 
                MatrixHelper.ToYawPitchRoll(value, out currentState.angles.Y, out currentState.angles.X, out currentState.angles.Z);
                UpdateDerivedState();
            }
        } 
        /// <summary>
        /// Access to the world size of the level to impose "barriers"
        /// and invisible walls along the edges of the world
        /// </summary>
        public float WorldSize { set { worldSize = value; } }
        /// <summary>
        /// A rigid body instance for collisions
        /// </summary>
        public RigidBody Body { get { return body; } }
        /// <summary>
        /// Accessor for three-dimensional sound callbacks
        /// </summary>
        public Haiku.Engine.GetSoundVelocityCallback GetGliderSoundVelocityCallback { get { return getSoundVelocityCallback; } }

        /// <summary>
        /// The centre of the screen, needed for touch screen inputs
        /// </summary>
        Vector2 screenCentre;
        public Vector2 ScreenCentre { get { return screenCentre; } set { screenCentre = value; } }
        /// <summary>
        /// Creates a instance of the glider
        /// </summary>
        /// <param name="position">The position to start the glider at</param>
        /// <param name="angles">The angles to start the glider with</param>
        /// <param name="speedFactor">Termainal speed factor</param>
        /// <param name="player">Player index of the gliding pilot</param>
        /// <param name="gliderVarietyIndex">Index for the glider design</param>
        public Glider(Vector3 position, Vector3 angles, float speedFactor, PlayerIndex player, int gliderVarietyIndex)
            : this(position, angles, speedFactor, gliderVarieties[gliderVarietyIndex].surfaceArea, 
                gliderVarieties[gliderVarietyIndex].liftCoefficient, gliderVarieties[gliderVarietyIndex].dragCoefficient, 
                gliderVarieties[gliderVarietyIndex].mass, gliderVarieties[gliderVarietyIndex].sweetSpot, 
                gliderVarieties[gliderVarietyIndex].turnBias, gliderVarieties[gliderVarietyIndex].gliderName, player)
        {

        }
        /// <summary>
        /// Creates an instance of the glider
        /// </summary>
        /// <param name="position">The position to start the glider at</param>
        /// <param name="angles">The angles to start the glider with</param>
        /// <param name="speedFactor">Terminal speed factor</param>
        /// <param name="surfaceArea">How much surface area the glider gets normal to the relative wind</param>
        /// <param name="liftCoefficient">The glider's lift capabilties</param>
        /// <param name="dragCoefficient">The glider's drag produced when flying</param>
        /// <param name="mass">The glider's aerial mass</param>
        /// <param name="sweetSpot">The angle that both gives the greatest lift and drag</param>
        /// <param name="turnBias">Amount of roll to be added to a turning glider</param>
        /// <param name="gliderName">The asset name for the glider model</param>
        /// <param name="player">Player index of the gliding pilot</param>
        public Glider(Vector3 position, Vector3 angles, float speedFactor, float surfaceArea, float liftCoefficient, float dragCoefficient, float mass,
            float sweetSpot, float turnBias, string gliderName, PlayerIndex player)
        {
            this.gliderName = gliderName;
            // Initialise sound callbacks
            getSoundPositionCallback = new GetSoundPositionCallback(GetPosition);
            getSoundVelocityCallback = new GetSoundVelocityCallback(GetVelocity);
            getSoundLeftWingPositionCallback = new GetSoundPositionCallback(GetLeftWingPosition);
            getSoundRightWingPositionCallback = new GetSoundPositionCallback(GetRightWingPosition);
            // Initialise physics variables
            surfaceArea = MathHelper.Clamp(surfaceArea, MIN_SURFACE_AREA, 1e+18f);   // Clamp the surface area at MIN
            this.surfaceArea = surfaceArea;
            
            this.liftCoefficient = liftCoefficient;

            // I'm pretty sure I need to clamp the drag coefficient to positive since it's used
            // to scale a drag vector opposite the velocity of the glider            
            dragCoefficient = MathHelper.Clamp(dragCoefficient, MIN_DRAG_COEFFICIENT, Math.Abs(dragCoefficient));
            this.dragCoefficient = dragCoefficient;
            
            this.mass = mass;
            // Compute terminal speed
            terminalSpeed = (float)Math.Sqrt((2 * mass * GRAVITY) / (AIR_DENSITY * surfaceArea * dragCoefficient));
            this.sweetSpot = sweetSpot;
            this.turnBias = turnBias;           
            this.player = player;


            // Clamp angles
            angles.X = MathHelper.Clamp(angles.X, -MAX_INPUT_PITCH, MAX_INPUT_PITCH);
            angles.Z = MathHelper.Clamp(angles.Z, -MAX_INPUT_ROLL, MAX_INPUT_ROLL);
            // Start the state of the glider
            derivedState.orientation = Matrix.CreateFromYawPitchRoll(angles.Y, angles.X, angles.Z);
            derivedState.velocityOrientation = derivedState.orientation;
            derivedState.angularVelocity = Vector3.Zero;
            
            startState.position = position;
            startState.velocity = derivedState.velocityOrientation.Backward * terminalSpeed * speedFactor;
            startState.acceleration = derivedState.velocityOrientation.Backward;
            startState.resultantForce = Vector3.Zero;
            startState.angles = angles;
            startState.targetAngles = angles;
            currentState = startState;

            // Second stage of velocity update is performed
            UpdateDerivedState();
        }
        /// <summary>
        /// Loads the models and any other content needed for this glider
        /// </summary>
        /// <param name="content">The content manager to use when  loading content</param>
        public void LoadRenderContent(ContentManager content)
        {
            // Load the glider model and load textures
            gliderModel = content.Load<Model>("Models/Vehicles/" + gliderName + "/Glider");
            // Load the scene object from the model
            sceneObject = new SceneObject(gliderModel);
            sceneObject.ObjectType = ObjectType.Dynamic;
            sceneObject.Visibility = ObjectVisibility.RenderedAndCastShadows;
        }
        /// <summary>
        /// Loads the collision content necessary for this glider
        /// </summary>
        public void LoadCollisionContent()
        {
            // Compute the dimensions of the glider's physics body

            // Get the model bounds from the glider and scale
            // its radius so that the glider's physics body
            // aligns with the model
            float totalLength = gliderModel.Meshes[0].BoundingSphere.Radius * 1.9f;
            float cubeWidth1 = 1;
            float cubeLength1 = 1.5f;
            float cubeWidth2 = 2;
            float cubeLength2 = 2;
            float cubeLength3 = 2.5f;            

            // Create the actual collision body with the specifed alignment
            // length and radius
            body = CollisionManager.Instance.CreateDoubleCubeRigidBody(
                totalLength,
                cubeWidth1, cubeLength1,
                cubeWidth2, cubeLength2,
                cubeLength3);
            body.IsStatic = false;
            body.Friction = 0.05f;
            body.Restitution = 0.2f;
            body.Mass = mass;
            body.Tag = CollisionTag.Glider;

            collisionDetectHandler = Collision_CollisionDetected;
            CollisionManager.Instance.Collision.CollisionDetected += collisionDetectHandler;

            // Attach to simulation
            UpdateRigidBodyFromCurrentState();

            // Release references to the model data.
            gliderModel = null;
        }
        /// <summary>
        /// Loads particle systems for gliders
        /// </summary>
        /// <param name="content">Content manager for loading content</param>
        public void LoadParticleContent(ContentManager content)
        {
            trailParticles = new List<WingTrailParticleSystem>();
            WingTrailParticleSystem trail = new WingTrailParticleSystem(null);
            trail.AutoInitialize(RenderManager.Instance.Graphics.GraphicsDevice, content);
            trailParticles.Add(trail);
            trail = new WingTrailParticleSystem(null);
            trail.AutoInitialize(RenderManager.Instance.Graphics.GraphicsDevice, content);
            trailParticles.Add(trail);
            for (int i = 0; i < trailParticles.Count; ++i)
            {
                RenderManager.Instance.ParticleSystemManager.AddParticleSystem(trailParticles[i]);
            }
        }
        /// <summary>
        /// Submits the glider's model to the render manager
        /// </summary>
        public void SubmitToRender()
        {
            // Submit present frame
            RenderManager.Instance.Submit(sceneObject);
        }
        /// <summary>
        /// Unloads glider content
        /// </summary>
        public void UnloadContent()
        {
            // Unload content
            RenderManager.Instance.Remove(sceneObject);
            sceneObject = null;

            CollisionManager.Instance.Collision.CollisionDetected -= collisionDetectHandler;
            collisionDetectHandler = null;
            CollisionManager.Instance.RemoveRigidBody(body);
            body = null;

            for (int i = 0; i < trailParticles.Count; ++i)
            {
                trailParticles[i].RemoveAllParticles();
                RenderManager.Instance.ParticleSystemManager.RemoveParticleSystem(trailParticles[i]);
            }

            SoundManager.Instance.StopCueNow("Thermal");
        }

        private float collisionSoundTime = -1f;
        public void Update(float elapsedSeconds)
        {
            collisionSoundTime -= elapsedSeconds;

            // Find out whether or not the glider is nearing a boundary
            nearingEdgeOfWorld = currentState.position.LengthSquared() >= (worldSize * .32f) * (worldSize * .32f);

            // Find out if auto center is being used or not
            bool autoCenter = StorageManager.Instance.PlayerSettings[(int)player].autoCenter > 0;

            // Update the glider using the input axes (roll, pitch)
            bool anyInput = UpdateFromInput(elapsedSeconds, autoCenter);

            // Only allow player movement and physics updates
            // if the glider has not crashed
            if (!crashed)
            {
                // Adjust the glider's angles so that the glider sits
                // parallel to the local horizon when the player is
                // not providing input and assist is enabled
                
                // YAW
                
                // Set the target yaw angle
                Vector2 planarVelocity = new Vector2(currentState.velocity.X, currentState.velocity.Z);
                // Dividing by groundSpeed normalises the horizontal velocity; groundSpeed is the
                // value from the last physics step, which is kept at 1 or more once physics has
                // run, but it is still zero on the first frame after construction or
                // reinitialisation, giving NaN components that the Clamp below does not remove.
                planarVelocity /= groundSpeed;

                // The dot with UnitY gives the cosine of the heading measured from the +Z axis,
                // and Acos only returns 0 to Pi, so the sign is taken from which side of Z the
                // velocity points.
                float dot = Vector2.Dot(Vector2.UnitY, planarVelocity);
                dot = MathHelper.Clamp(dot, -1, 1);
                float previousYaw = currentState.targetAngles.Y;
                float yaw = 0;
                if (derivedState.velocityOrientation.Forward.X < 0)
                {
                    yaw = -(float)Math.Acos(dot);
                }
                else
                {
                    yaw = (float)Math.Acos(dot);
                }
                // Clamp target angles
                const float yawLimit = MathHelper.PiOver4; // Limit of recovery rotation in radians
                // A new target yaw is only accepted when its magnitude differs from the current
                // target by less than 45 degrees; larger jumps, such as the wrap between +Pi and
                // -Pi, leave the old target in place for this frame.
                if (Math.Abs(Math.Abs(currentState.targetAngles.Y) - Math.Abs(yaw)) < yawLimit)
                {
                    currentState.targetAngles.Y = yaw;
                }

                // Determine how much to scale smooth damping values based on the player's sensitivity setting
                float sensitivityScale = PlayerSavedSettings.SensitivityScale[(int)StorageManager.Instance.PlayerSettings[(int)player].sensitivity];
                sensitivityScale *= 1.2f;


                // PITCH AND ROLL
                
                // They are self-damped angles using smooth orientation
                // Only smoothen the orientation if the player is not using the controls
                if (!anyInput)
                {
                    // If autocenter is being used, straighten out the wings over time
                    if (autoCenter)
                    {
                        currentState.targetAngles.Z = 0.0f;

                        // Snapping to zero once within float.Epsilon stops Lerp from creeping
                        // towards zero forever without reaching it.
                        if (Math.Abs(currentState.targetAngles.X) < float.Epsilon)
                            currentState.targetAngles.X = 0;
                        else
                            currentState.targetAngles.X = MathHelper.Lerp(currentState.targetAngles.X, 0, elapsedSeconds * sensitivityScale);
                    }                    
                }

                // Determine dampened angle for pitch and roll
                if (Math.Abs(currentState.angles.X - currentState.targetAngles.X) < float.Epsilon)
                    currentState.angles.X = currentState.targetAngles.X;
                else 
                    currentState.angles.X = MathHelper.Lerp(currentState.angles.X, currentState.targetAngles.X, elapsedSeconds * PITCH_INPUT_FACTOR * sensitivityScale);

                // Determine current yaw angle
                float currentYaw = currentState.targetAngles.Y;
                
                // Handle flip over
                if (currentState.angles.Y > MathHelper.PiOver2 && currentState.targetAngles.Y < 0)
                {
                    // Check if yaw is negative not, otherwise the glider
                    // will perform a 360 degree spin
                    if (currentState.angles.Y >= MathHelper.Pi)
                        currentState.angles.Y -= MathHelper.TwoPi;
                    else
                        currentYaw += MathHelper.TwoPi;
                }
                else if (currentState.angles.Y < -MathHelper.PiOver2 && currentState.targetAngles.Y > 0)
                {
                    // Check if yaw is positive not, otherwise the glider
                    // will perform a 360 degree spin
                    if (currentState.angles.Y <= -MathHelper.Pi)
                        currentState.angles.Y += MathHelper.TwoPi;
                    else
                        currentYaw -= MathHelper.TwoPi;
                }
                else
                {
                    // Check if the difference in magnitudes between the dampened
                    // yaw and the provided yaw is too great (limit it to PI/4)
                    // This is generally a rare situation, but that's just to be safe
                    if (Math.Abs(Math.Abs(currentState.angles.Y) - Math.Abs(currentYaw)) >= MathHelper.PiOver4)
                    {
                        currentYaw = previousYaw;
                        currentState.targetAngles.Y = previousYaw;
                    }
                }

                // Dampen the yaw angle
                currentState.angles.Y = MathHelper.Lerp(currentState.angles.Y, currentYaw, elapsedSeconds * YAW_INPUT_FACTOR);

                if (Math.Abs(currentState.angles.Z - currentState.targetAngles.Z) < float.Epsilon)
                    currentState.angles.Z = currentState.targetAngles.Z;
                else
                    currentState.angles.Z = MathHelper.Lerp(currentState.angles.Z, currentState.targetAngles.Z, elapsedSeconds * ROLL_INPUT_FACTOR * (1 + turnBias) * sensitivityScale);

                // Update derived state           
                int iterations = PHYSICS_ITERATIONS;
                // After a collision the frame is run as a single physics step instead of
                // PHYSICS_ITERATIONS sub-steps, so the whole elapsed time is integrated at once.
                if (collided)
                    iterations = 1;
                // With two iterations at 60 frames per second each sub-step is about 0.0083 s.
                float delta = elapsedSeconds / iterations;

                // Update state of the glider and its resultant forces based
                // on its current state (storing new state in derived state)
                for (int i = 0; i < iterations; ++i)
                {
                    UpdateFromPhysics(delta);
                    // The velocity orientation is rebuilt after each sub-step because the next
                    // sub-step's angle of attack, lift direction and drag direction are read from
                    // it.
                    UpdateDerivedVelocity();
                }
            }
            else
            {
                // Update resultant forces based on gravity acting on glider
                currentState.resultantForce = Vector3.Down * mass * GRAVITY;
                currentState.acceleration = currentState.resultantForce / mass;

                // Force the glider to crash
                currentState.targetAngles = Vector3.Zero;
            }

            airSpeed = currentState.velocity.Length();
            trueAltitude = currentState.position.Y;


            // Update the altitude of the glider by detecting the terrain underneath the craft
            absoluteAltitude = CollisionManager.Instance.GetVerticalDistanceToTerrain(currentState.position);
            // A distance of 9999.9 or more is treated as no terrain found below, and the altitude
            // falls back to the height above the origin plus 25.
            if (absoluteAltitude >= 9999.9f)
                absoluteAltitude = trueAltitude + 25f;
            

            // Create a transform using derived orientation
            // with the position updated
            UpdateDrawTransform();
            // Update angular velocity from latest transform
            UpdateAngularVelocity();

            // The rigid body is refreshed after the draw transform and angular velocity so that
            // the physics step sees this frame's position, velocity, orientation and force.
            UpdateRigidBodyFromCurrentState();

            // collided is cleared at the end of the frame, so it only reflects contacts reported
            // between this Update and the next.
            collided = false;
        }
        
        /// <summary>
        /// Updates the glider according to player input
        /// </summary>
        /// <param name="elapsedSeconds">Number of seconds since the last frame</param>
        /// <param name="autoCenter">If true, the player controls when straighting out the wings</param>
        private bool UpdateFromInput(float elapsedSeconds, bool autoCenter)
        {
            // Fetch the state of the aforementioned axes
            Vector2 axes = Vector2.Zero;

            // Reset action presses
            actionPressed = false;
            extraActionPressed = false;

            axes = InputManager.Instance.CurrentGamePadStates[(int)player].ThumbSticks.Left;

            if (InputManager.Instance.IsNewButtonPress(Buttons.A, player) || InputManager.Instance.IsNewButtonPress(Buttons.RightShoulder, player))
            {
                actionPressed = true;
            }
            if (InputManager.Instance.IsNewButtonPress(Buttons.X, player))
            {
                extraActionPressed = true;
            }

            // Determine whether to invert pitch
            float invertPitch = 1;
            if (StorageManager.Instance.PlayerSettings[(int)player].invertY > 0)
                invertPitch = -1;

            // Affect roll and pitch to bank the wings to, clamped by the max input angle
            if (nearingEdgeOfWorld)
            {
                // Determine whether the glider is turning away from the barrier
                // and out of the world or if the glider is actually flying away from
                // the barrier
                Vector2 planarPosition = new Vector2(-currentState.position.X, -currentState.position.Z);
                Vector2 planarGliderBackward = new Vector2(derivedState.orientation.Backward.X, derivedState.orientation.Backward.Z);
                planarGliderBackward.Normalize();                
                planarPosition.Normalize();

                // The glider is steered only when its backward vector points less than about 72
                // degrees (dot 0.3) toward the world centre; one already heading inward is left
                // under player control.
                if (Vector2.Dot(planarGliderBackward, planarPosition) < 0.3f)
                {
                    // Rotating the backward vector by 90 degrees gives a side direction whose dot
                    // with the centre direction picks the roll sign that turns toward the centre.
                    Vector2 planarPerpGliderBackward = planarGliderBackward;
                    planarPerpGliderBackward.X = -planarGliderBackward.Y;
                    planarPerpGliderBackward.Y = planarGliderBackward.X;


                    // Full stick toward the centre, so the target roll is the normal roll limit.
                    if (Vector2.Dot(planarPerpGliderBackward, planarPosition) > 0)                    
                        axes.X = 1;                    
                    else
                        axes.X = -1;

                    // Pitch input is cancelled while the glider is being turned back from the
                    // edge.
                    axes.Y = 0;
                }
                // Pitch is never inverted near the edge of the world
                invertPitch = 1;
            }
            else if (crashed)
            {
                // Stop input of the player
                return false;
            }


            // To determine if the player moved the controls, just check
            // if the left thumbstick has any values in it
            bool anyInput = axes.X != 0 || axes.Y != 0;

            // Affect roll and pitch differently depending on
            // the autoCenter setting from the Options store
            if (autoCenter)
            {
                // Set pitch target angle based on values of the thumbstick
                if (anyInput)
                    currentState.targetAngles.X = axes.Y * invertPitch * MAX_INPUT_PITCH;
                currentState.targetAngles.Z = axes.X * MAX_INPUT_ROLL;
            }
            else
            {
                // Set pitch angle based on values of the thumbstick
                currentState.targetAngles.X += axes.Y * invertPitch * MAX_INPUT_PITCH * NO_AUTOCENTER_PITCH_INPUT_FACTOR * elapsedSeconds;
                currentState.targetAngles.Z += axes.X * MAX_INPUT_ROLL * NO_AUTOCENTER_ROLL_INPUT_FACTOR * elapsedSeconds;

                // Clamp angles
                currentState.targetAngles.X = MathHelper.Clamp(currentState.targetAngles.X, -MAX_INPUT_PITCH, MAX_INPUT_PITCH);
                currentState.targetAngles.Z = MathHelper.Clamp(currentState.targetAngles.Z, -MAX_INPUT_ROLL, MAX_INPUT_ROLL);
            }
            
            return anyInput;
        }
        private static float NO_AUTOCENTER_PITCH_INPUT_FACTOR = 1.0f;
        private static float NO_AUTOCENTER_ROLL_INPUT_FACTOR = 2.0f;
        /// <summary>
        /// Updates the state of the glider and completes a physics
        /// iteration.
        /// </summary>
        /// <param name="elapsedSeconds">Elapsed seconds since last iteration</param>  
        private void UpdateFromPhysics(float elapsedSeconds)
        {
            // Obtain speed squared for later calculations
            float speedSquared = currentState.velocity.LengthSquared();
            float airSpeed = (float)Math.Sqrt(speedSquared);
            // Determine angle of attack
            float dot = Vector3.Dot(derivedState.velocityOrientation.Forward, derivedState.orientation.Backward);
            dot = MathHelper.Clamp(dot, -1, 1);
            float angleOfAttack = (float)Math.Acos(dot);
            // Determine if angle of attack should be negative or positive, i.e.
            // if we are climbing or diving (velocity is below orientation)
            if (derivedState.orientation.Backward.Y < derivedState.velocityOrientation.Forward.Y)
                angleOfAttack = -angleOfAttack;
            
            // Calculate dynamic pressure which takes into account sruface area,
            // angle of attack, and relative motion between the glider and the air
            float dynamicPressure = Math.Abs(Vector3.Dot(currentState.velocity, derivedState.orientation.Backward));
            // Determine amount of normal surface area to the relative wind for calculations
            float normalSurfaceArea = surfaceArea * Math.Abs(Vector3.Dot(Vector3.Up, derivedState.orientation.Up));
            normalSurfaceArea = Math.Max(normalSurfaceArea, MIN_PLANAR_AREA);

            // These arrangements for computing the lift and drag scalars are based off a
            // transfer function and interpolation scheme generated in MATLAB. In layman's
            // terms, the coefficients change based on the angle of attack i.e. varied dF/dw
            // where both coefficients use equations that are linear from 0, and $90, and 180
            // degrees (the critical points of the angle of attack and the equations used for
            // the coefficients). This means that as the angles are outside the domain or not
            // on the critical points, the coefficients are interpolated between them.
                       
            float localLiftCoefficient = liftCoefficient;
            float localDragCoefficient = dragCoefficient;

            // When the glider is flying upside down
            if (angleOfAttack < -MathHelper.PiOver2)
            {
                localLiftCoefficient = 0;
                localDragCoefficient = dragCoefficient;                                                
            }
            // When the glider is flying upright
            else if (angleOfAttack < MathHelper.PiOver2)
            {
                float maxAngle = 0, normalHorizAngleOfAttack = 0, lower = 0, upper = 0, normalDenom = 0, lowerDrag = 0, upperDrag = 0;

                // Below -5 degrees
                if (angleOfAttack < -(MathHelper.Pi / 36))              
                {
                    // maxAngle is the nominal range of angles covered by this section
                    maxAngle = MathHelper.PiOver2 - (MathHelper.Pi / 36);
                    normalHorizAngleOfAttack = Math.Abs(angleOfAttack) + (MathHelper.Pi / 36);

                    lower = 0;
                    upper = MIN_LIFT_COEFFICIENT;
                    normalDenom = (float)Math.Pow(maxAngle, 2);
                    lowerDrag = dragCoefficient;
                    upperDrag = dragCoefficient - MIN_DRAG_COEFFICIENT;
                }
                else if (angleOfAttack > -(MathHelper.Pi / 36) && angleOfAttack <= sweetSpot)
                {

                    maxAngle = sweetSpot + (MathHelper.Pi / 36);
                    normalHorizAngleOfAttack = angleOfAttack + (MathHelper.Pi / 36);

                    lower = MIN_LIFT_COEFFICIENT;
                    upper = liftCoefficient;
                    normalDenom = (float)Math.Pow(maxAngle, 2);
                    lowerDrag = dragCoefficient - MIN_DRAG_COEFFICIENT;
                    upperDrag = MIN_DRAG_COEFFICIENT;
                }
                else
                {
                    // Above the sweet spot lift falls back to the minimum and drag rises to the
                    // full coefficient at 90 degrees.
                    maxAngle = MathHelper.PiOver2 - sweetSpot;
                    normalHorizAngleOfAttack = angleOfAttack - sweetSpot;

                    lower = liftCoefficient;
                    upper = MIN_LIFT_COEFFICIENT;
                    normalDenom = (float)Math.Pow(maxAngle, 2);
                    lowerDrag = MIN_DRAG_COEFFICIENT;
                    upperDrag = dragCoefficient;
                }

                float normal = normalHorizAngleOfAttack / maxAngle; // Linearize
                localLiftCoefficient = MathHelper.Lerp(lower, upper, normal);


                float normalNum = (float)Math.Pow(normalHorizAngleOfAttack, 2);
                normal = normalNum / normalDenom; // Linearize
                localDragCoefficient = MathHelper.Lerp(lowerDrag, upperDrag, normal);
            }
            // When the glider is flying backwards
            else
            {
                localLiftCoefficient = 0;
                localDragCoefficient = dragCoefficient;
            }

            // Affect output with the global scalar and triple products 
            // to get the actual lift and drag force;
            float scalarLift = 0.5f * localLiftCoefficient * AIR_DENSITY * normalSurfaceArea * dynamicPressure * dynamicPressure;
            // Lift acts along the velocity frame's up vector, which is perpendicular to the flight
            // direction and built from the glider's up vector.
            lift = derivedState.velocityOrientation.Up;
            lift.Normalize();
            lift *= scalarLift;


            // Handle thermal lift
            // Check if glider is overlapping the atmospheric platform
            float normalizedThermal = ThermalLift * (normalSurfaceArea / surfaceArea);
            if (normalizedThermal > 0)
            {
                // Thermal lift builds at twice the thermal strength per second up to that
                // strength, and decays at 12 per second when the thermal is gone.
                effectiveThermalLift += normalizedThermal * elapsedSeconds * 2;
                if (effectiveThermalLift > normalizedThermal)
                    effectiveThermalLift = normalizedThermal;
            }
            else
            {
                effectiveThermalLift -= elapsedSeconds * 12f;
                if (effectiveThermalLift < 0)
                    effectiveThermalLift = 0;
            }

            // Note that drag opposes the relative motion, hence the negative
            Vector3 drag = -derivedState.velocityOrientation.Forward;
            // Compute part of angle of attack for angle normal to velocity and perpendicular to the drag vector
            float betaDot = Vector3.Dot(derivedState.velocityOrientation.Forward, derivedState.orientation.Down);
            betaDot = MathHelper.Clamp(betaDot, -1, 1);
            float angleBeta = (float)Math.Acos(betaDot);            
            float effectiveSurfaceArea = Math.Max(surfaceArea * (angleBeta / MathHelper.Pi), MIN_PLANAR_AREA);


            // Same algorithm as the lift vector, use the triple product to get the actual value for drag
            float drag_magnitude = 0.5f * localDragCoefficient * AIR_DENSITY * effectiveSurfaceArea * speedSquared;
            drag *= drag_magnitude;

            // Include gravity to get total sum of forces
            Vector3 gravity = Vector3.Down;
            gravity *= mass * GRAVITY;
            currentState.resultantForce = gravity + lift + drag;
            currentState.acceleration = currentState.resultantForce / mass;

            currentState.velocity += currentState.acceleration * elapsedSeconds;
            Vector2 planarVelocity = new Vector2(currentState.velocity.X, currentState.velocity.Z);
            groundSpeed = planarVelocity.Length();
            // The horizontal velocity is normalised with the new groundSpeed; if the velocity is
            // purely vertical this divides by zero and gives NaN components.
            planarVelocity /= groundSpeed;

            // Stop at slow speeds
            if (groundSpeed < 1)
            {
                currentState.velocity.X = planarVelocity.X;
                currentState.velocity.Z = planarVelocity.Y;
                groundSpeed = 1;
            }



            // Determine next position based on the new velocity from the forces
            // Movement applied to position in PostCollisionUpdate
            if (!CollisionManager.Instance.DoCollisionUpdate)
                currentState.position += currentState.velocity * elapsedSeconds;
        }
        /// <summary>
        /// Updates the derived state based on the glider's current angles
        /// and target angles
        /// </summary>
        private void UpdateDerivedState()
        {          
            UpdateDerivedVelocity();
            UpdateDrawTransform();
            UpdateAngularVelocity();
        }
        /// <summary>
        /// Updates the velocity orientation according to the two
        /// angles (or three for a gliding pilot)
        /// </summary>
        private void UpdateDerivedVelocity()
        {
            // Create orientation from angles
            derivedState.orientation = Matrix.CreateFromYawPitchRoll(currentState.angles.Y, currentState.angles.X, currentState.angles.Z);

            // For a near-zero velocity, Normalize would give NaN, so the velocity frame falls back
            // to the glider's own orientation.
            if (currentState.velocity.Length() > float.Epsilon)
            {
                // Normalise velocity
                Vector3 normalised = Vector3.Normalize(currentState.velocity);


                // Create an orientation using the normalised velocity
                // and the glider's up vector
                Vector3 up = derivedState.orientation.Up;
                // CreateWorld uses the velocity as forward and the glider's up as the up hint, so
                // the velocity frame carries the glider's bank.
                derivedState.velocityOrientation = Matrix.CreateWorld(Vector3.Zero, normalised, up);
            }
            else
            {
                // Else, just assign the current (orthonormalize) to the
                // velocity orientation
                derivedState.velocityOrientation = derivedState.orientation;
            }
        }
        /// <summary>
        /// Updates model transform matrix using latest orientation and position
        /// </summary>
        private void UpdateDrawTransform()
        {
            // Create a local transform based on the orientation         
            Matrix localTransform = Matrix.CreateRotationY(MathHelper.Pi) * derivedState.orientation;
            // Set its translation to the absolute posiiton
            localTransform.Translation = currentState.position;
            // Passs this to the scene node
            if (sceneObject != null)
                sceneObject.World = localTransform;
        }
        /// <summary>
        /// Updates angular velocity based on the current orientation and the target orientation
        /// </summary>
        private void UpdateAngularVelocity()
        {
            // Calculate current orientation from target angles (since the target angles are not shown)
            Matrix currentOrientation = Matrix.CreateFromYawPitchRoll(currentState.targetAngles.Y, currentState.targetAngles.X, currentState.targetAngles.Z);

            // Find out the angular velocity
            Vector3 previousForward = derivedState.orientation.Forward;
            Vector3 currentForward = currentOrientation.Forward;
            Vector3 diffForward = currentForward - previousForward;
            Vector3 yawAxis = Vector3.Zero;
            float yawAngle = 0;
            if (diffForward.LengthSquared() > 0)
            {
                // Normalize of a zero cross product gives NaN when the two vectors are exactly
                // opposite, which is why NaN is checked before it reaches the rigid body.
                yawAxis = Vector3.Cross(previousForward, currentForward);
                float dot = Vector3.Dot(previousForward, currentForward);
                dot = MathHelper.Clamp(dot, -1, 1);
                yawAxis.Normalize();
                yawAngle = (float)Math.Acos(dot);
            }

            Vector3 previousRight = derivedState.orientation.Right;
            Vector3 currentRight = currentOrientation.Right;
            Vector3 diffRight = currentRight - previousRight;
            Vector3 pitchAxis = Vector3.Zero;
            float pitchAngle = 0;
            if (diffRight.LengthSquared() > 0)
            {
                pitchAxis = Vector3.Cross(previousRight, currentRight);
                float dot = Vector3.Dot(previousRight, currentRight);
                dot = MathHelper.Clamp(dot, -1, 1);
                pitchAxis.Normalize();
                pitchAngle = (float)Math.Acos(dot);
            }

            Vector3 rotateAxis = yawAxis + pitchAxis;
            if (rotateAxis.LengthSquared() > 0)
                rotateAxis.Normalize();
            // The resulting magnitude is the mean of the forward and right turn angles, in
            // radians.
            float rotateAngle = (yawAngle + pitchAngle) * 0.5f;

            derivedState.angularVelocity = rotateAxis * rotateAngle;
        }

        /// <summary>
        /// Updates the rigid body with the current state
        /// </summary>
        private void UpdateRigidBodyFromCurrentState()
        {
            body.Position = Conversion.ToJitterVector(Position);
            body.LinearVelocity = Conversion.ToJitterVector(Velocity);
            body.Orientation = Conversion.ToJitterMatrix(Orientation);

            // A NaN angular velocity is not passed to Jitter; instead the body's own angular
            // velocity is scaled down by 0.1.
            if (float.IsNaN(AngularVelocity.X) || float.IsNaN(AngularVelocity.Y) || float.IsNaN(AngularVelocity.Z))
                body.AngularVelocity = body.AngularVelocity * 0.1f;
            else
                body.AngularVelocity = Conversion.ToJitterVector(AngularVelocity);

            // The resultant force is added every time the body is synced, so extra calls such as
            // reinitialisation queue more force for the next physics step.
            body.AddForce(Conversion.ToJitterVector(currentState.resultantForce));
        }

        private void Collision_CollisionDetected(RigidBody body1, RigidBody body2, JVector point1, JVector point2, JVector normal, float penetration)
        {
            // Handle collisions that involve the glider's body
            if (body1 == body || body2 == body)
            {
                RigidBody otherBody = body1;
                if (body == body1)
                    otherBody = body2;

                if (otherBody.Tag != null && ((int)otherBody.Tag == CollisionTag.Terrain || (int)otherBody.Tag == CollisionTag.Platform))
                {    
                    collided = true;
                    // Contacts only play sounds or crash the glider above a speed of 10 units per
                    // second (squared speed 100); slower scrapes still mark the frame as collided.
                    if (currentState.velocity.LengthSquared() > 100)
                    {
                        // The sound timer limits collision sounds to one per half second, however
                        // many contacts are reported.
                        if (collisionSoundTime <= 0)
                        {
                            if (body == body1)
                            {
                                SoundManager.Instance.PlayCue("GliderCollide", Conversion.ToXNAVector(point1));
                            }
                            else
                            {
                                SoundManager.Instance.PlayCue("GliderCollide", Conversion.ToXNAVector(point2));
                            }
                            collisionSoundTime = TIME_BETWEEN_COLLISION_SOUNDS;
                        }

                        // A crash needs penetration deeper than 0.4 at speed; the crash sound
                        // plays only on the first crash until ReInitialize clears the flag.
                        if (penetration > COLLISION_PENETRATION_FOR_CRASH)
                        {
                            if (!crashed)
                                SoundManager.Instance.PlayCue("Crash", currentState.position,
                                    currentState.velocity, getSoundPositionCallback);

                            crashed = true;
                        }
                    }
                }
            }
            else if (body1.Tag != null && body2.Tag != null)
            {
                RigidBody otherBody = null;

                if ((int)body1.Tag == CollisionTag.Crate && ((int)body2.Tag == CollisionTag.Terrain || (int)body2.Tag == CollisionTag.Platform))
                {
                    otherBody = body1;
                }
                else if ((int)body2.Tag == CollisionTag.Crate && ((int)body1.Tag == CollisionTag.Terrain || (int)body1.Tag == CollisionTag.Platform))
                {
                    otherBody = body2;
                }

                if (otherBody != null)
                {
                    if (CollisionManager.Instance.AreBodiesConstrained(body, otherBody))
                    {
                        collided = true;
                    }
                }
            }
        }

        /// <summary>
        /// Updates particle systems for glider
        /// </summary>
        public void UpdateParticles(GameTime gameTime)
        {
            if (sceneObject == null)
                return;

            // Trails are cleared below an air speed of 25 and fade in with the ratio of air speed
            // to terminal speed.
            if (airSpeed < 25)
            {
                trailParticles[0].RemoveAllParticles();
                trailParticles[1].RemoveAllParticles();
            }
            else
            {
                // Each of the two systems is stepped twice per frame with half the elapsed time,
                // giving smoother trails over the same span.
                float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds / 2;
                for (int i = 0; i < 2; ++i)
                {
                    WingTrailParticleSystem trail = trailParticles[0];
                    trail.trailStrength = airSpeed / terminalSpeed;
                    // Emitter positions are wing-tip offsets in model space, carried into the
                    // world by the scene object's transform, which includes the 180 degree turn.
                    trail.Emitter.PositionData.Position = Vector3.Transform(new Vector3(-4.2f, 1f, 1.8f), sceneObject.World);
                    trail.Update(elapsedSeconds);

                    trail = trailParticles[1];
                    trail.trailStrength = airSpeed / terminalSpeed;
                    trail.Emitter.PositionData.Position = Vector3.Transform(new Vector3(4.2f, 1f, 1.8f), sceneObject.World);
                    trail.Update(elapsedSeconds);
                }
            }
        }

        public void PostCollisionUpdate(float elapsedSeconds)
        {
            if (!CollisionManager.Instance.DoCollisionUpdate)
                return;

            // While colliding or crashed, the Jitter result is taken as the glider's state;
            // otherwise the glider's own integration drives the body.
            if (collided || crashed)
            {
                Position = Conversion.ToXNAVector(body.Position);
                Velocity = Conversion.ToXNAVector(body.LinearVelocity);
                // Setting Orientation decomposes the body's rotation into angles and rebuilds the
                // derived state.
                Orientation = Conversion.ToXNAMatrix(body.Orientation);
            }
            else
            {
                currentState.position += currentState.velocity * elapsedSeconds;
                // Thermal lift moves the glider straight up without being added to its velocity,
                // so it does not feed the drag or lift calculation.
                currentState.position.Y += effectiveThermalLift * elapsedSeconds;

                UpdateDerivedState();

                UpdateRigidBodyFromCurrentState();
            }

            // Height 0 is the water surface: the glider is held there, slowed by 2.5% per call,
            // and marked crashed.
            if (currentState.position.Y <= 0)
            {
                currentState.position.Y = 0;
                currentState.velocity = currentState.velocity * 0.975f;

                body.Position = new JVector(body.Position.X, 0, body.Position.Z);
                body.LinearVelocity = body.LinearVelocity * 0.975f;

                if (!crashed)
                    SoundManager.Instance.PlayCue("WaterCrash", currentState.position,
                        currentState.velocity, getSoundPositionCallback);

                crashed = true;
            }
        }

        /// <summary>
        /// Performs a reinitialization of the state back to the start
        /// </summary>
        public void ReInitialize()
        {
            ReInitialize(startState.position);
        }
        /// <summary>
        /// Performs a reinitialization of the state back to the start
        /// but only reinitialises the glider uses the player's height
        /// </summary>
        /// <param name="height">Height to reinitialize at</param>
        public void ReInitialize(float height)
        {
            ReInitialize(new Vector3(startState.position.X, height, startState.position.Z));
        }
        /// <summary>
        /// Performs a reinitialization of the state back to the start
        /// but places the glider at the given position
        /// </summary>
        /// <param name="position">Position to reinitialize at</param>
        public void ReInitialize(Vector3 position)
        {
            // The saved start state restores velocity, angles and target angles; only the position
            // is replaced.
            currentState = startState;


            currentState.position = position;

            // The body is synced before the derived state is rebuilt, so it receives the position
            // and velocity with the derived orientation left over from before the reset.
            UpdateRigidBodyFromCurrentState();

            UpdateDerivedState();
            trueAltitude = currentState.position.Y;
            airSpeed = currentState.velocity.Length();
            
            // The ThermalLift setter stops the thermal sound cue if a thermal was active.
            ThermalLift = 0;
            effectiveThermalLift = 0;
            collided = false;
            actionPressed = false;
            extraActionPressed = false;
            nearingEdgeOfWorld = false;
            crashed = false;

            for (int i = 0; i < trailParticles.Count; ++i)
                trailParticles[i].RemoveAllParticles();
        }

        /// <summary>
        /// Draws HUD elements related to the glider and flight
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="sceneInterface"></param>
        public void Draw(GameTime gameTime, SceneInterface sceneInterface)
        {
        }
    }
}
