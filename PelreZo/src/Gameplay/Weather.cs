using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Shadows;
using Haiku.Engine;

namespace PelreZo.Gameplay
{
    /// <summary>
    /// Encapsulates each different weather type within a level
    /// </summary>
    class Weather
    {
        SceneObject sky;
        LightRig lightRig;
        SceneEnvironment environment;
        SceneObject water;

        Matrix skyWorld;
        Matrix waterWorld;

        string weatherName;
        string weatherPath;
        float waterHeight;

        public string WeatherName
        {
            get { return weatherName; }
        }

        public SceneObject Sky
        {
            get { return sky; }
        }

        public Matrix SkyWorld
        {
            get { return skyWorld; }
        }

        public SceneObject Water
        {
            get { return water; }
        }

        public Matrix WaterWorld
        {
            get { return waterWorld; }
        }

        public float WaterHeight
        {
            get { return waterHeight; }
            set { waterHeight = value; }
        }

        public Plane WaterPlane
        {
            // The plane has normal Up and D = -waterHeight, so under the plane equation the
            // surface lies at y = waterHeight.
            get { return new Plane(Vector3.Up, -waterHeight); }
        }

        public LightRig LightRig
        {
            get { return lightRig; }
            set { lightRig = value; }
        }

        public SceneEnvironment Environment
        {
            get { return environment; }
            set { environment = value; }
        }


        /// <param name="world">The world this weather belongs to.</param>
        /// <param name="weather">Name of the weather folder within the world's Weather folder.</param>
        public Weather(World world, string weather, float waterHeight)
        {
            weatherName = weather;
            // Assets load from Models/<WorldName>/Weather/<weather>/, so each weather folder needs
            // SkySphere, WaterPlane, Lights and Environment.
            weatherPath = "Models/" + world.WorldName + "/Weather/" + weather + "/";
            this.waterHeight = waterHeight;
        }

        public void LoadContent(ContentManager content)
        {
            sky = new SceneObject(content.Load<Model>(weatherPath + "SkySphere"));
            sky.ObjectType = ObjectType.Dynamic;
            sky.Visibility = ObjectVisibility.Rendered;

            // The scale is kept in skyWorld so that Update can translate and rotate it without
            // losing the scale.
            skyWorld = Matrix.CreateScale(50.0f);
            sky.World = skyWorld;

            water = new SceneObject(content.Load<Model>(weatherPath + "WaterPlane"));
            water.ObjectType = ObjectType.Dynamic;
            water.Visibility = ObjectVisibility.Rendered;

            waterWorld = Matrix.CreateScale(75.0f);
            water.World = waterWorld;

            lightRig = content.Load<LightRig>(weatherPath + "Lights");

            environment = content.Load<SceneEnvironment>(weatherPath + "Environment");
        }

        public void Unload()
        {
            // References are only dropped here; the assets stay owned by the ContentManager that
            // loaded them.
            sky = null;
            water = null;
            lightRig = null;
            environment = null;
        }

        public void Update(GameTime gameTime, Vector3 cameraPosition)
        {
            // Sky dome
            skyWorld.Translation = new Vector3(
                cameraPosition.X,
                0,
                cameraPosition.Z);

            // Rotation builds up every frame, about -0.02 degrees per update, tied to frame rate
            // rather than gameTime. It is applied before the translation, so the dome stays
            // centred under the camera.
            skyWorld = Matrix.CreateRotationY(MathHelper.ToRadians(-0.02f)) * skyWorld;

            sky.World = skyWorld;
        }

        public void UpdateWater(Texture2D reflectionTexture, Vector3 cameraPosition)
        {
            // Update water
            for (int i = 0; i < water.RenderableMeshes.Count; ++i)
            {
                // Every water mesh effect must expose CameraPosition and ReflectTexture
                // parameters, or this throws.
                water.RenderableMeshes[i].Effect.Parameters["CameraPosition"].SetValue(cameraPosition);
                water.RenderableMeshes[i].Effect.Parameters["ReflectTexture"].SetValue(reflectionTexture);
            }
        }
    }
}
