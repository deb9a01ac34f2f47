using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Jitter;
using Jitter.Dynamics;
using Jitter.Collision;
using Jitter.LinearMath;

using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Lights;

using DPSF;
using DPSF.ParticleSystems;

using Haiku.Engine;

using HeightMapShared;


namespace PelreZo.Gameplay
{
    /// <summary>
    /// Stores all the world objects, models, and procedes to update the world.
    /// </summary>
    class World
    {
        // The name of this world.
        private string worldName;

        // References to the paths to the models
        private string worldPath;
        private string terrainPath;
        private string propPath;
        private string gameItemsPath;

        // The models in the world

        // The Terrain object
        private Weather weather;
        private SceneObject terrain;
        private Model terrainModel; // Store the raw terrain model for collision checks
        private Model gameItemLocators;
        private Matrix terrainWorld;

        private List<Thermal> thermals;
        private List<Bird> birds;
        private const int BIRDS_PER_THERMAL = 2;

        // Static values
        private static float MAX_HIGH_AMBIENT_DISTANCE = 650.0f;
        private static float HIGH_AMBIENT_HEIGHT = 700.0f;
        private static float LERP_TO_HIGH_AMBIENT_DISTANCE = 0.1f;
        private static float LERP_FROM_HIGH_AMBIENT_DISTANCE = 0.005f;

        // Switches for the optional world content
        private static bool doProps = true;
        private static bool doThermals = true;
        private static bool doBirds = true;

        private const float LERP_TO_AMBIENT_DISTANCE = 0.1f;
        private const float LERP_FROM_AMBIENT_DISTANCE = 0.005f;

        // The maximum height that the camera is from the ground
        private const float MAX_AMBIENT_DISTANCE = 450.0f;
        private const float SHORE_HEIGHT = 100.0f;

        private float previousTerrainDistance = MAX_AMBIENT_DISTANCE;
        private float previousHighTerrainDistance = MAX_HIGH_AMBIENT_DISTANCE;
        private float previousWaterDistance = MAX_AMBIENT_DISTANCE;
        private float gliderAbsAltitude;

        // Cached world sound position callbacks
        private GetSoundPositionCallback getTerrainPositionBelowGliderSoundPositionCallback;
        private GetSoundPositionCallback getWaterPositionBelowCameraSoundPositionCallback;
        private GetSoundPositionCallback getCameraPositionCallback;
        /// <summary>
        /// Cached callback that gets the terrain distance sound variable every Update().
        /// </summary>
        private GetSoundVariableValueCallback getTerrainDistanceCallback;
        private GetSoundVariableValueCallback getHighTerrainDistanceCallback;
        private GetSoundVariableValueCallback getWaterDistanceCallback;

        // Particles
        SkyMotesParticleSystem skyMotes;
        CloudsParticleSystem clouds;        

        // Dynamic objects in this world
        private Matrix gliderStartTransform;
        public Matrix GliderStartTransform
        {
            get { return gliderStartTransform; }
        }
        private Matrix orbitCameraStartTransform;
        public Matrix OrbitCameraStartTransform
        {
            get { return orbitCameraStartTransform; }
        }

        // Props are submitted as instances, but only their collision models are used
        // for collision, there is no Jitter body referencing them.
        private int propCount; // Store the number of props
        private int propsContainerStartIndex; // Starting index in the InstanceManager.ContainerList where the Prop containers start
        private int propsContainerCount; // Props will create a unique container for each unique prop that is used

        // Bird flocks are submitted as instances, and their paths are determined manually, so there
        // are no Jitter bodies associated with any single bird. No collision checks need to occur so
        // we don't need to store the container start index or count like we do with Props.
        private int birdContainerStartIndex;
        private int birdContainerEndIndex;

        // Ambient sound names
        string waterAmbienceName;
        string terrainAmbienceName;
        string highTerrainAmbienceName;
        string birdSoundName;

        /// <summary>
        /// The name of this world.
        /// </summary>
        public string WorldName
        {
            get { return worldName; }
        }

        /// <summary>
        /// Returns the weather that determines what effect will overlay the screen.
        /// </summary>
        public Weather Weather
        {
            get { return weather; }
        }

        /// <summary>
        /// Get the terrain object for SceneObject level calls.
        /// </summary>
        public SceneObject Terrain
        {
            get { return terrain; }
        }        

        /// <summary>
        /// Returns the world matrix for this scene object.
        /// </summary>
        public Matrix TerrainWorld
        {
            get { return terrainWorld; }
        }

        /// <summary>
        /// Constructor for world
        /// </summary>
        public World(string worldName, string weatherName, string challengeName)
        {
            this.worldName = worldName;

            // Create cached callbacks
            this.getWaterPositionBelowCameraSoundPositionCallback = GetWaterPositionBelowCamera;
            this.getTerrainPositionBelowGliderSoundPositionCallback = GetTerrainPositionBelowGlider;
            this.getTerrainDistanceCallback = GetTerrainDistance;
            this.getHighTerrainDistanceCallback = GetHighTerrainDistance;
            this.getWaterDistanceCallback = GetWaterDistance;

            // Set the paths to the world objects
            // Example, for world Lake, this is the terrainPath: "Models/Lake/Terrain/"
            this.worldPath = "Models/" + worldName + "/";
            this.terrainPath = worldPath + "Terrain/";
            this.propPath = worldPath + "Props/";
            this.gameItemsPath = worldPath + "GameItems/" + challengeName;

            // Load the weather for this world
            this.weather = new Weather(this, weatherName, 0.0f);

            this.waterAmbienceName = WorldManager.Instance.WaterAmbienceNameList[worldName];
            this.terrainAmbienceName = WorldManager.Instance.TerrainAmbienceNameList[worldName];
            this.birdSoundName = WorldManager.Instance.BirdSoundNameList[worldName];
            this.highTerrainAmbienceName = "High" + terrainAmbienceName;
        }

        // Load Base Content
        public void LoadBaseContent(ContentManager content)
        {
            // Load the locators
            this.gameItemLocators = content.Load<Model>(this.gameItemsPath);

            Matrix rootLocatorTransform = this.gameItemLocators.Root.Transform;

            // Start with defaults given in code.
            // Opponent start positions are stored as Matrix
            this.gliderStartTransform = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(180), MathHelper.ToRadians(45), 0);
            this.gliderStartTransform.Translation = new Vector3(0, 700, 1200);
            // Every mesh whose name contains "GliderStart" overwrites the transform, so with
            // several matching locators the last one in mesh order wins.
            for (int i = 0; i < gameItemLocators.Meshes.Count; i++)
            {
                ModelMesh mesh = gameItemLocators.Meshes[i];
                if (mesh.Name.Contains("GliderStart"))
                {
                    // Save the translation so we can set it afterwards so that it's at center.
                    Vector3 translation = (mesh.ParentBone.Transform * rootLocatorTransform).Translation;
                    gliderStartTransform = mesh.ParentBone.Transform;
                    gliderStartTransform.Translation = Vector3.Zero;
                    // The rotation is applied with the translation zeroed so it turns the locator
                    // in place; -90 degrees about X and then 180 degrees about Y map the locator's
                    // axes onto the glider's forward and up.
                    gliderStartTransform = Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateRotationY(MathHelper.Pi) * gliderStartTransform;
                    gliderStartTransform.Translation = translation;
                }
            }

            // Always set the orbit camera at the same place, for now.
            this.orbitCameraStartTransform = gliderStartTransform;
            for (int i = 0; i < gameItemLocators.Meshes.Count; i++)
            {
                ModelMesh mesh = gameItemLocators.Meshes[i];
                if (mesh.Name.Contains("OrbitCameraStart"))
                {
                    // Save the translation so we can set it afterwards so that it's at center.
                    Vector3 translation = (mesh.ParentBone.Transform * rootLocatorTransform).Translation;
                    orbitCameraStartTransform = mesh.ParentBone.Transform;
                    orbitCameraStartTransform.Translation = Vector3.Zero;
                    orbitCameraStartTransform = Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateRotationY(MathHelper.Pi) * orbitCameraStartTransform;
                    orbitCameraStartTransform.Translation = translation;
                }
            }

            // Save the glider's altitude
            // afterwards we can just check the distance
            // of the SceneObject to the ground and don't need the glider object
            this.gliderAbsAltitude = this.gliderStartTransform.Translation.Y;
        }

        // Load Render Content
        public void LoadRenderContent(ContentManager content)
        {
            // Once we have the terrain model load the collision data out of it
            // so we can create the terrain collision body.
            this.terrainModel = content.Load<Model>(terrainPath + "Terrain");
            this.terrain = new SceneObject(terrainModel);
            this.terrain.ObjectType = ObjectType.Static;
            this.terrain.Visibility = ObjectVisibility.RenderedAndCastShadows;

            this.terrainWorld = Matrix.CreateScale(1);

            this.terrain.World = terrainWorld;

            // Load the weather
            this.weather.LoadContent(content);            

            // Add the props that will be rendered in the world with instancing
            // Each instance of the model will add a collision body with the collision data
            // in its tag's CollisionMesh.
            if (doProps)
            {
                // Containers are appended to the shared list, so recording the count before and
                // after brackets exactly the containers this call adds; LoadCollisionContent
                // relies on this range.
                propsContainerStartIndex = InstanceManager.Instance.ContainerList.Count;
                propCount = InstanceManager.Instance.AddModelInstancesToListFromLocators(content, propPath + "FirTree", terrainPath + "Props", "FirTree", null, Matrix.CreateRotationX(MathHelper.PiOver2));
                propsContainerCount = InstanceManager.Instance.ContainerList.Count - propsContainerStartIndex;
            }

            // Add the birds that will be rendered in the world using instancing
            // No colliding with these, so don't worry about storing indices.
            // We add as many models as we have thermals and we use the bird to define how many birds per thermal.
            int numThermals = 0;
            if (doThermals)
            {
                // count the number of thermals
                for (int i = 0; i < gameItemLocators.Meshes.Count && doThermals; i++)
                {
                    ModelMesh mesh = gameItemLocators.Meshes[i];
                    if (mesh.Name.Contains("Thermal"))
                    {
                        numThermals++;
                    }
                }
            }
                
            // Setup birdContainerStartIndex and count for updating their transforms
            this.birdContainerStartIndex = 0;
            this.birdContainerEndIndex = 0;
            if (doBirds)
            {
                // Store the container index for the purpose of updaintg the transforms
                birdContainerStartIndex = InstanceManager.Instance.ContainerList.Count;

                // store as arrays, cost is by loading model.
                InstanceManager.Instance.AddModelInstancesToList(content, "Models/Common/Gull", numThermals * BIRDS_PER_THERMAL, Matrix.Identity);
                birdContainerEndIndex = InstanceManager.Instance.ContainerList.Count;
            }
        }

        // Load Update Content
        public void LoadUpdateContent(ContentManager content)
        {
            // thermals simply create a list of Thermal that have the namehint "thermal".
            Matrix rootLocatorTransform = this.gameItemLocators.Root.Transform;
            this.thermals = new List<Thermal>();
            // Must find the same "Thermal" meshes in the same order as the count in
            // LoadRenderContent, otherwise bird instances and birds stop matching one to one.
            for (int i = 0; i < gameItemLocators.Meshes.Count && doThermals; i++)
            {
                ModelMesh mesh = gameItemLocators.Meshes[i];
                if (mesh.Name.Contains("Thermal"))
                {
                    // First add the transform to the list.
                    Matrix transform = Matrix.Multiply(mesh.ParentBone.Transform, rootLocatorTransform);

                    Vector3 scale, translation;
                    Quaternion rotation;
                    // The locator's X and Z scale become the thermal's two size values; the
                    // rotation and Y scale are dropped.
                    transform.Decompose(out scale, out rotation, out translation);
                    thermals.Add(new Thermal(transform.Translation, scale.X, scale.Z));
                }
            }
                      
            this.birds = new List<Bird>(thermals.Count * BIRDS_PER_THERMAL);

            if (doBirds)
            {
                // Spawn from two or more thermals
                float angle = MathHelper.Pi;

                for (int i = 0; i < this.thermals.Count; i++)
                {
                    // Angles between the birds
                    float dAngle = 0.0f;
                    for (int k = 0; k < BIRDS_PER_THERMAL; k++)
                    {
                        // Get the current thermal's position and raise it by the thermal's height
                        // so they don't start on the ground
                        Vector3 position = thermals[i].Position;
                        position.Y = position.Y + (thermals[i].Height);

                        // Each later bird circles 15 units further in, so with a thermal radius of
                        // 60 the radii are 60 and 45; a radius under 15 times the bird index comes
                        // out negative.
                        Bird bird = new Bird(position, thermals[i].Radius - k * 15.0f, dAngle, this.birdSoundName);
                        birds.Add(bird);

                        dAngle += angle;
                    }
                }

                // Setup the bird transforms
                int birdContainerIndex = 0;
                // Walks the containers in the same order the birds were added, so the n-th
                // instance belongs to the n-th bird; this fails if the instance total differs from
                // birds.Count.
                for (int i = birdContainerStartIndex; i < birdContainerEndIndex; i++)
                {
                    // Render the birds without casting shadows.
                    InstanceManager.Instance.ContainerList[i].sceneObject.Visibility = ObjectVisibility.Rendered;

                    for (int n = 0; n < InstanceManager.Instance.ContainerList[i].InstanceCount; n++)
                    {
                        // Save the indices of the container and the transform so we can update it easily
                        this.birds[birdContainerIndex].SetInstanceIndices(i, n);
                        InstanceManager.Instance.ContainerList[i].transforms[n] = birds[birdContainerIndex].Transform;
                        birdContainerIndex++;
                    }
                }
            }

            // The locators are not read again once loading is done, so dropping the reference lets
            // the model be collected; the load methods must therefore run in this order.
            this.gameItemLocators = null;
        }

        // Load Collision Content
        public void LoadCollisionContent(ContentManager content)
        {
            List<CollisionMesh> propCollisions = new List<CollisionMesh>();
            List<HeightMapShared.HeightMap> heightmapPropCollisions = new List<HeightMapShared.HeightMap>();
            List<InstanceContainer> propContainers = new List<InstanceContainer>();

            // Now add the props to the instance list and the collision list
            Model prop = content.Load<Model>(propPath + "FirTree");
            if (doProps)
            {
                // Use the separate collision model if the prop has no collision data
                if (prop.Tag == null)
                {
                    prop = content.Load<Model>(propPath + "FirTree_Collision");
                    if (prop.Tag != null)
                    {
                        for (int i = 0; i < propCount; i++)
                        {
                            propCollisions.Add((CollisionMesh)prop.Tag);
                        }
                    }
                }
                else if (prop.Tag is CollisionMesh)
                {
                    for (int i = 0; i < propCount; i++)
                    {
                        propCollisions.Add((CollisionMesh)prop.Tag);
                    }
                }
                else if (prop.Tag is HeightMap)
                {
                    for (int i = 0; i < propCount; i++)
                    {
                        heightmapPropCollisions.Add((HeightMap)prop.Tag);
                    }
                }
                // Store off the items we needed to generate Jitter terrain collision with props
                // Collision container list  - Containers size needs to = collision mesh size
                propContainers = InstanceManager.Instance.ContainerList.GetRange(propsContainerStartIndex, propsContainerCount);
            }

            // Create the terrain collision together with the prop collisions of the matching kind
            if (prop.Tag is CollisionMesh)
            {
                CollisionManager.Instance.CreateTerrainCollision(terrainModel, propContainers, propCollisions, terrainWorld, CollisionTag.Terrain, CollisionTag.Platform);
            }
            else if (prop.Tag is HeightMapShared.HeightMap)
            {
                CollisionManager.Instance.CreateTerrainCollision(terrainModel, propContainers, heightmapPropCollisions, terrainWorld, CollisionTag.Terrain, CollisionTag.Platform);
            }
            else
            {
                // Create terrain collision without instanced meshes.
                CollisionManager.Instance.CreateTerrainCollision(terrainModel, propContainers, terrainWorld, CollisionTag.Terrain, CollisionTag.Platform);
            }

            // Garbage collection
            prop = null;
            // Terrain collision has been built, and terrainModel is not read again after this.
            terrainModel = null; // now we can get rid of it and free up memory since we don't want to use it again.
        }

        // Load Particle Content
        public void LoadParticlesContent(ContentManager content)
        {
            // Both systems are attached to the manager before AutoInitialize, and UpdateParticles
            // moves their emitters onto the camera every frame.
            skyMotes = new SkyMotesParticleSystem(null);
            RenderManager.Instance.ParticleSystemManager.AddParticleSystem(skyMotes);
            skyMotes.AutoInitialize(RenderManager.Instance.Graphics.GraphicsDevice, content);

            clouds = new CloudsParticleSystem(null);
            RenderManager.Instance.ParticleSystemManager.AddParticleSystem(clouds);
            clouds.AutoInitialize(RenderManager.Instance.Graphics.GraphicsDevice, content);

            // Add particles to thermals
            for (int i = 0; i < thermals.Count; i++)
            {
                thermals[i].LoadParticlesContent(content);
            }
        }

        // Start Ambient Sounds
        public void StartAmbientSounds(BaseCamera camera, Glider glider)
        {
            // reset start up distances so sounds slowly transition from the start
            this.previousWaterDistance = MAX_AMBIENT_DISTANCE;
            this.previousTerrainDistance = MAX_AMBIENT_DISTANCE;
            this.previousHighTerrainDistance = MAX_HIGH_AMBIENT_DISTANCE;

            // Create a cache of callbacks for GetCameraSoundPositionCallback
            this.getCameraPositionCallback = camera.GetPosition;

            // Create reference to GetPositionCallback
            GetSoundVelocityCallback cameraVelocityCallback = camera.GetVelocityCallback;
            if (glider != null)
            {
                cameraVelocityCallback = glider.GetGliderSoundVelocityCallback;
            }

            // Play camera ear sounds (The camera/nav needs to exist, then, unfortunately)
            // These must use GetLeftEarsound and GetRightEarSound.
            SoundManager.Instance.PlayCue("Wind_Left", camera.GetLeftEarPosition(), camera.GetVelocity(), camera.GetLeftEarSoundPositionCallback, cameraVelocityCallback);
            SoundManager.Instance.PlayCue("Wind_Right", camera.GetRightEarPosition(), camera.GetVelocity(), camera.GetRightEarSoundPositionCallback, cameraVelocityCallback);

            // Start ambient sounds for terrain and ocean
            SoundManager.Instance.PlayAmbience(0, terrainAmbienceName, "AmbientDistance", getTerrainDistanceCallback, World.MAX_AMBIENT_DISTANCE);
            SoundManager.Instance.PlayAmbience(1, waterAmbienceName, "AmbientDistance", getWaterDistanceCallback, World.MAX_AMBIENT_DISTANCE);
            SoundManager.Instance.PlayAmbience(2, highTerrainAmbienceName, "AmbientDistance", getHighTerrainDistanceCallback, MAX_HIGH_AMBIENT_DISTANCE);
        }

        /// <summary>
        /// GetWaterPositionBelowCamera() - Gets the position below the camera
        /// </summary>
        /// <returns>Vector3 returns position.</returns>
        public Vector3 GetWaterPositionBelowCamera()
        {
            Vector3 ambiencePosition = CameraManager.Instance.CurrentCamera.Position;
            // The water surface is treated as Y = 0, directly below the camera.
            ambiencePosition.Y = 0.0f;

            return ambiencePosition;
        }

        /// <summary>
        /// GetTerrainPositionBelowCamera() - Gets the position below the camera
        /// </summary>
        /// <returns>Vector3 returns position.</returns>
        public Vector3 GetTerrainPositionBelowGlider()
        {
            Vector3 ambiencePosition =  CameraManager.Instance.CurrentCamera.Position;

            // Find the glider 
            ambiencePosition.Y -= gliderAbsAltitude;
            
            return ambiencePosition;
        }


        /// <summary>
        /// GetHighTerrainDistance() - Used for cached callback to get the the distance from the camera
        /// to the ground for SoundManager.
        /// </summary>
        /// <returns>float returns ground distance.</returns>
        public float GetHighTerrainDistance()
        {
            // Gives you the distance from the height in question to the terrain
            float maxHeight = MAX_HIGH_AMBIENT_DISTANCE;
            // Distance from a fixed band at height 700, capped at 650, so this ambience is loudest
            // near 700 and silent below 50 or above 1350.
            float distance = Math.Abs(CameraManager.Instance.CurrentCamera.Position.Y - World.HIGH_AMBIENT_HEIGHT);
            float returnDistance = Math.Min(distance, MAX_HIGH_AMBIENT_DISTANCE);

            if (distance < MAX_HIGH_AMBIENT_DISTANCE)
            {
                // Inside the band the value moves 10% of the way toward the target each call;
                // outside it drifts back to the cap at 0.5% per call, so it fades out slowly.
                returnDistance = MathHelper.Lerp(previousHighTerrainDistance, distance, LERP_TO_HIGH_AMBIENT_DISTANCE);

            }
            else
            {
                // Lerp the value gradually
                returnDistance = MathHelper.Lerp(previousHighTerrainDistance, returnDistance, LERP_FROM_HIGH_AMBIENT_DISTANCE);

            }

            previousHighTerrainDistance = returnDistance;

            return returnDistance;
        }
        

        /// <summary>
        /// GetTerrainDistance() - Used for cached callback to get the the distance from the camera
        /// to the ground for SoundManager.
        /// </summary>
        /// <returns>float returns ground distance.</returns>
        public float GetTerrainDistance()
        {
            Vector3 playerPosition = GetTerrainPositionBelowGlider();

            // Be careful, because the relative altitude (what we ended up using) can push the ocean creaking sound off the normal altitude (200-500)
            float distanceToGround = gliderAbsAltitude;

            float cameraAltitude = CameraManager.Instance.CurrentCamera.Position.Y;


            float maxDistance = World.MAX_AMBIENT_DISTANCE;
            float distance = Math.Min(distanceToGround, World.MAX_AMBIENT_DISTANCE);

            if (cameraAltitude < distanceToGround)
            {
                // The distance won't matter from here, for now. We are below ground.
                distance = MAX_AMBIENT_DISTANCE;
            }

            // Fades in quickly, 10% per call, only while getting closer to the ground; for example
            // from a previous 450 and a ground distance of 100 it moves to 415. Otherwise it
            // returns toward the target at 0.5% per call.
            if (distanceToGround < World.MAX_AMBIENT_DISTANCE && playerPosition.Y > 0 && distanceToGround < previousTerrainDistance)
            {
                // Lerp the value gradually
                distance = MathHelper.Lerp(previousTerrainDistance, distanceToGround, World.LERP_TO_AMBIENT_DISTANCE);
            }
            else
            {
                // Lerp the value gradually
                distance = MathHelper.Lerp(previousTerrainDistance, distance, World.LERP_FROM_AMBIENT_DISTANCE);
            }

            previousTerrainDistance = distance;

            return distance;
        }

        /// <summary>
        /// GetWaterDistance() - Used for cached callback to get the the distance from the camera
        /// to the ground for SoundManager.
        /// </summary>
        /// <returns>float returns ground distance.</returns>
        public float GetWaterDistance()
        {
            Vector3 playerPosition = GetTerrainPositionBelowGlider();

            float cameraAltitude = CameraManager.Instance.CurrentCamera.Position.Y;

            float maxDistance = World.MAX_AMBIENT_DISTANCE;
            float distance = Math.Min(cameraAltitude, World.MAX_AMBIENT_DISTANCE);

            // If the position below the camera is above the shore height and so is the camera
            // don't try to use ambient audio
            if (playerPosition.Y >= World.SHORE_HEIGHT && cameraAltitude > World.SHORE_HEIGHT)
            {
                distance = MAX_AMBIENT_DISTANCE;
            }

            // The water sound only gets louder when the point below is under shore height (100)
            // and the camera is descending below its last value.
            if (cameraAltitude < World.MAX_AMBIENT_DISTANCE && playerPosition.Y < World.SHORE_HEIGHT && cameraAltitude < previousWaterDistance)
            {
                // Lerp the value gradually
                maxDistance = MathHelper.Lerp(previousWaterDistance, cameraAltitude, World.LERP_TO_AMBIENT_DISTANCE);
            }
            else
            {
                // Lerp the value gradually
                maxDistance = MathHelper.Lerp(previousWaterDistance, distance, World.LERP_FROM_AMBIENT_DISTANCE);
            }


            // The value is stored because each call eases from the previous one; the callbacks are
            // stateful, so each should be called once per frame.
            previousWaterDistance = maxDistance;

            return maxDistance;
        }

        /// <summary>
        /// Reset positional audio data.
        /// </summary>
        public void Reset()
        {
            // Reset the sound ambience
            this.previousWaterDistance = MAX_AMBIENT_DISTANCE;
            this.previousTerrainDistance = MAX_AMBIENT_DISTANCE;
            this.previousHighTerrainDistance = MAX_HIGH_AMBIENT_DISTANCE;
        }

        // Unload
        public void Unload()
        {
            // Important to remove the World geometry
            // and set it to null
            WorldManager.Instance.ClearWorldFromRender();
            terrain = null;

            // Remove the collision geometry as well.
            CollisionManager.Instance.RemoveTerrainCollision();

            // Each particle system is destroyed and removed from the manager before the reference
            // is dropped, so the manager keeps no systems that have been torn down.
            skyMotes.Destroy();
            RenderManager.Instance.ParticleSystemManager.RemoveParticleSystem(skyMotes);
            skyMotes = null;
            clouds.Destroy();
            RenderManager.Instance.ParticleSystemManager.RemoveParticleSystem(clouds);
            clouds = null;

            for (int i = 0; i < thermals.Count; i++)
            {
                thermals[i].Unload();
            }

            thermals.Clear();
            thermals = null;
            
            birds.Clear();
            birds = null;

            // unload the weather
            weather.Unload();
            weather = null;

            // Stop the ambient sounds
            SoundManager.Instance.StopAllCuesNow();
            SoundManager.Instance.StopAmbience();
            SoundManager.Instance.EmptyGarbage();
        }

        #region Updates and Transforms

        /// <summary>
        /// Updates the world and any dynamic objects, including the weather effects.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime, Vector3 cameraPosition, Glider glider)
        {
            // Update the weather
            weather.Update(gameTime, cameraPosition);

            // Update dynamic objects (thermals and birds)

            // Nearest thermal will be the max.
            float nearestThermalLift = 0.0f;

            // Lift is measured at the glider when there is one, otherwise at the camera, as in
            // free camera mode.
            Vector3 thermalPosition = cameraPosition;
            if (glider != null)
            {
                thermalPosition = glider.Position;
            }
            for (int i = 0; i < thermals.Count; i++)
            {
                // update the thermals first
                nearestThermalLift = Math.Max(nearestThermalLift, thermals[i].Update(gameTime, thermalPosition));
            }

            // update the birds and save the positions
            for (int i = 0; i < birds.Count; i++)
            {
                Bird bird = birds[i];
                bird.Update(gameTime, cameraPosition);
                // Submit the updated matrix to the instance manager.
                InstanceManager.Instance.ContainerList[bird.InstanceContainerIndex].transforms[bird.InstanceIndex] = bird.Transform;
            }
            if (glider == null)
            {
                // Without a glider, altitude is the camera's distance to the terrain, which keeps
                // the ambience callbacks working.
                gliderAbsAltitude = CollisionManager.Instance.GetVerticalDistanceToTerrain(cameraPosition);
            }
            else
            {
                // Only writes when the value changed, avoiding the property setter when it is
                // unchanged.
                if (glider.ThermalLift != nearestThermalLift)
                {
                    glider.ThermalLift = nearestThermalLift;
                }

                gliderAbsAltitude = glider.AbsoluteAltitude;
            }

        }

        public void UpdateParticles(GameTime gameTime, Vector3 cameraPosition, BoundingFrustum cameraFrustum)
        {
            skyMotes.Emitter.PositionData.Position = cameraPosition;
            skyMotes.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            clouds.Emitter.PositionData.Position = cameraPosition;
            clouds.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            // Update the thermals
            for (int i = 0; i < thermals.Count; i++)
            {
                thermals[i].UpdateParticles(gameTime, cameraPosition, cameraFrustum);
            }
        }

        #endregion

        public void UpdateHUDInfo(global::PelreZo.HUD.HUDUpdateInfo info, BaseCamera camera, Matrix projection, float screenWidth, float screenHeight)
        {
        }
    }

}
