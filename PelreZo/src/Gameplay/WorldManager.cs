/*
 * Holds the one shared game world and the fixed tables that describe the selectable worlds, and
 * renders that world each frame. The private constructor pairs each name in the world list with
 * its short name and its three ambience sounds by position, so every per-world array must stay in
 * the same order and have the same length. Initialize must run before Unload, Content or Draw,
 * because it creates the content manager and stores the reflection target those members use. Draw,
 * Update and SubmitWorldToRender/ClearWorldFromRender all do nothing until a World has been
 * assigned.
 */
using System;
using System.Collections.Generic;
using Haiku.Engine;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// A single instance is built when the type is first used; callers reach it only through
    /// Instance.
    /// </summary>
    class WorldManager
    {
        #region Singleton
        // a singleton instance of our game screen factory
        static readonly WorldManager instance = new WorldManager();

        /// <summary>
        /// Get our single game screen factory
        /// </summary>
        public static WorldManager Instance
        {
            // The instance is created by the static field initializer, so this never returns null.
            get { return instance; }
        }

        // these required world strings currently cannot be changed without updating the content
        readonly string[] worldList = new string[] { "Razor Tooth Cove", "Capricorn's Throne", "Forsaken Lagoon" };
        /// <summary>
        /// In trial mode only this one world can be played.
        /// </summary>
        readonly string[] trialWorldList = new string[] { "Razor Tooth Cove" };
        /// <summary>
        /// Trial mode offers one more world as a background than as a playable world.
        /// </summary>
        readonly string[] trialBackgroundList = new string[] { "Razor Tooth Cove", "Capricorn's Throne" };
        readonly string[] shortWorldNames = new string[] { "RT", "CT", "FL" };
        readonly string[] weatherList = new string[] { "Day", "Sunset" };
        // the sounds for each world, in the order of the world list
        readonly string[] waterAmbienceSoundName = new string[] { "WaterAmbience", "WaterAmbience", "LavaAmbience" };
        /// <summary>
        /// Index i here belongs to worldList[i]; for example index 2 pairs the third world with
        /// "VolcanoAmbience".
        /// </summary>
        readonly string[] terrainAmbienceSoundName = new string[] { "BirdAmbience", "DesertAmbience", "VolcanoAmbience" };
        readonly string[] birdSoundName = new string[] { "Seagull", "Eagle", "Crow" };


        /// <summary>
        /// Each lookup is keyed by the full world name and is filled once in the constructor.
        /// </summary>
        Dictionary<string, string> shortWorldNameList = new Dictionary<string, string>();
        Dictionary<string, string> waterAmbienceNameList = new Dictionary<string, string>();
        Dictionary<string, string> terrainAmbienceNameList = new Dictionary<string, string>();
        Dictionary<string, string> birdSoundNameList = new Dictionary<string, string>();

        // a singleton should have a private constructor
        WorldManager()
        {
            // The loop runs over worldList.Length, so a shorter parallel array throws
            // IndexOutOfRangeException while the singleton is being created.
            for (int i = 0; i < worldList.Length; i++)
            {
                // Dictionary.Add throws on a repeated key, so world names must be unique.
                shortWorldNameList.Add(worldList[i], shortWorldNames[i]);
                waterAmbienceNameList.Add(worldList[i], waterAmbienceSoundName[i]);
                terrainAmbienceNameList.Add(worldList[i], terrainAmbienceSoundName[i]);
                birdSoundNameList.Add(worldList[i], birdSoundName[i]);
            }
        }
        #endregion

        /// <summary>
        /// Creates the content manager and stores the reflection render target
        /// </summary>
        /// <param name="game"></param>
        public void Initialize(Game game, RenderTargetHelper reflection)
        {
            // create a new content manager to load content used just by this level.
            content = new ContentManager(game.Services);
            // Content loaded through this manager is freed together by Unload.
            content.RootDirectory = PelreZo.ContentRootDirectory;
            // The reflection target is reused by every later Draw call, so it must outlive this
            // manager's drawing.
            reflectionTarget = reflection;
        }

        /// <summary>
        /// Make sure to unload any loaded content when our manager is done.
        /// </summary>
        public void Unload()
        {
            // Throws NullReferenceException if Initialize has not run first.
            content.Unload();
        }

        ContentManager content;
        World world;
        
        RenderTargetHelper reflectionTarget;


        public ContentManager Content
        {
            get
            {
                return content;
            }
        }

        /// <summary>
        /// Assigning null turns off Update, Draw and the submit and clear calls.
        /// </summary>
        public World World
        {
            get
            {
                return world;
            }
            set
            {
                world = value;
            }
        }

        public String[] WeatherList
        {
            get
            {
                return weatherList;
            }
        }

        /// <summary>
        /// The list is chosen again on each read, so it follows any change in trial status.
        /// </summary>
        public String[] BackgroundWorldList
        {
            get
            {
                if (Guide.IsTrialMode)
                {
                    return trialBackgroundList;
                }
                else
                {
                    return worldList;
                }
            }
        }

        /// <summary>
        /// A non-trial game gets the same array instance as the full world list.
        /// </summary>
        public String[] WorldList
        {
            get
            {
                if (Guide.IsTrialMode)
                {
                    return trialWorldList;
                }
                else
                {
                    return worldList;
                }
            }
        }

        /// <summary>
        /// This and the three ambience lookups return the live dictionaries, so a caller's change
        /// is seen by every later lookup.
        /// </summary>
        public Dictionary<String, String> ShortWorldNameList
        {
            get
            {
                return shortWorldNameList;
            }
        }

        public Dictionary<string, string> WaterAmbienceNameList
        {
            get { return waterAmbienceNameList; }
        }

        public Dictionary<string, string> TerrainAmbienceNameList
        {
            get { return terrainAmbienceNameList; }
        }

        public Dictionary<string, string> BirdSoundNameList
        {
            get { return birdSoundNameList; }
        }
       
        #region Update/Draw

 
        public void Update(GameTime gameTime, Vector3 cameraPosition)
        {
            // no update if there is no instantiated world
            if (world == null)
            {
                return;
            }
        }

        /// <summary>
        /// This function renders the full world, including 3d and 2d
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            // no draw if there is no instantiated world
            if (world == null)
            {
                return;
            }

            #region Quick Fix, Reflection Rendering
            // Begin rendering for both sun, mirror, and post processing
            RenderManager.Instance.BeginFrameRendering(gameTime, CameraManager.Instance.CurrentCamera.View, CameraManager.Instance.CurrentCamera.Projection, true);
            // The Begin calls made here are closed by End calls in reverse order at the end of
            // Draw.
            RenderManager.Instance.BeginEditorRendering();

            // Hidden so the water surface is left out of the reflection pass drawn into the
            // reflection target.
            world.Weather.Water.Visibility = ObjectVisibility.None;

            // Renders the scene into the reflection target, using the water plane as the mirror.
            RenderManager.Instance.DrawScene(reflectionTarget, world.Weather.WaterPlane);

            // Must be restored before the main pass or the water would be missing from the frame.
            world.Weather.Water.Visibility = ObjectVisibility.Rendered;

            // The texture just rendered is handed to the water together with the camera position
            // before the main pass draws it.
            UpdateWater(reflectionTarget.GetTexture(), CameraManager.Instance.CurrentCamera.Position);

            RenderManager.Instance.BeginPostProcessing();
            // The main pass uses the current camera view and projection inside post processing.
            RenderManager.Instance.DrawScene(CameraManager.Instance.CurrentCamera.View, CameraManager.Instance.CurrentCamera.Projection);
            
            RenderManager.Instance.EndPostProcessing();
            RenderManager.Instance.EndEditorRendering();
            // Closes the frame rendering opened first in this method.
            RenderManager.Instance.EndFrameRendering();
            #endregion
        }

        #endregion


       

        #region Rendering

        /// <summary>
        /// There is no null check on world here; Draw only reaches this call after its own check.
        /// </summary>
        public void UpdateWater(Texture2D reflectionTexture, Vector3 cameraPosition)
        {
            world.Weather.UpdateWater(reflectionTexture, cameraPosition);
        }

        /// <summary>
        /// Adds terrain, sky, light rig, environment and water to the render manager;
        /// ClearWorldFromRender removes the same five objects.
        /// </summary>
        public void SubmitWorldToRender()
        {
            if (world == null)
            {
                return;
            }

            RenderManager.Instance.Submit(world.Terrain);
            RenderManager.Instance.Submit(world.Weather.Sky);
            RenderManager.Instance.Submit(world.Weather.LightRig);
            RenderManager.Instance.Submit(world.Weather.Environment);
            RenderManager.Instance.Submit(world.Weather.Water);
        }

        /// <summary>
        /// Must run while world still refers to the world that was submitted, since it removes that
        /// world's objects.
        /// </summary>
        public void ClearWorldFromRender()
        {
            if (world == null)
            {
                return;
            }

            RenderManager.Instance.Remove(world.Terrain);
            RenderManager.Instance.Remove(world.Weather.Sky);
            RenderManager.Instance.Remove(world.Weather.LightRig);
            RenderManager.Instance.Remove(world.Weather.Environment);
            RenderManager.Instance.Remove(world.Weather.Water);
        }

        #endregion

    }
}
