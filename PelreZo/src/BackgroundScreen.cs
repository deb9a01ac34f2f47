/*
 * Runs a free-flight world behind the front-end menus. The constructor builds a World, and
 * LoadContent loads its content, sets up a drifting orbit camera, registers world and camera with
 * the engine singletons, loads the panel textures and the static content of several menu screens,
 * then starts the music. Each frame, Update advances the camera, world, collision and particles,
 * and Draw renders the world with a translucent panel and two bars on top. UnloadContent clears
 * those registrations, unloads everything and stops the music. LoadContent must run before Update,
 * Draw or UnloadContent, because the camera and textures are only created there.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Haiku.Engine;
using PelreZo.Gameplay;

#endregion

namespace PelreZo
{ 
    class BackgroundScreen : GameScreen
    {
        /// <summary>
        /// Created on the first LoadContent and reused afterwards; the world, the textures and the
        /// menu screens' static content all load through it, so the single Unload in UnloadContent
        /// releases them together.
        /// </summary>
        ContentManager content;
        World world;
        string musicName;

        Texture2D menuBackground;
        Texture2D overlayBarTop;
        Texture2D overlayBarBase;
        
        OrbitCamera camera;

        public BackgroundScreen(string worldName, string weatherName, string musicName)
        {
            this.musicName = musicName;

            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.5);

            // Only the World object is built here; none of its content is loaded until
            // LoadContent.
            world = new World(worldName, weatherName, "Free Flight");
        }

        /// <summary>
        /// load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, PelreZo.ContentRootDirectory);

            // All five loads share this screen's ContentManager, which keeps their lifetime tied
            // to this screen.
            world.LoadBaseContent(content);
            world.LoadRenderContent(content);
            world.LoadUpdateContent(content);
            world.LoadCollisionContent(content);
            world.LoadParticlesContent(content);

            camera = new OrbitCamera(Vector3.Up, Vector3.Zero, 
                                     world.OrbitCameraStartTransform.Translation,
                                     new Vector3(0, 100, 0), 90.0f);

            // Each variance vector works per axis, with a matching time vector; an axis with zero
            // variance stays fixed. For example, the origin wanders only in X and Z, by 200 units
            // with times 20 and 30.
            camera.OrbitOriginVariance = new Vector3(200, 0, 200);
            camera.OrbitOriginVarianceTime = new Vector3(20, 0, 30);

            camera.OrbitRadiusVariance = new Vector3(0, 200, 300);
            camera.OrbitRadiusVarianceTime = new Vector3(0, 25, 70);

            camera.LookOffsetVariance = new Vector3(0, 100, 0);
            camera.LookOffsetVarianceTime = new Vector3(0, 40, 0);

            // Runs after every variance is assigned; the far clip plane is the weather's visible
            // distance.
            camera.CalculateStartPosition();
            camera.CalculateProjectionMatrix(MathHelper.ToRadians(75), RenderManager.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1, world.Weather.Environment.VisibleDistance);

            // Makes this camera and world the engine-wide current ones that WorldManager.Draw
            // renders; UnloadContent removes them again.
            CameraManager.Instance.CurrentCamera = camera;
            world.StartAmbientSounds(camera, null);

            WorldManager.Instance.World = world;
            WorldManager.Instance.SubmitWorldToRender();
            InstanceManager.Instance.SubmitToRender();

            menuBackground = content.Load<Texture2D>("Textures/FrontEnd/MenuBackground");
            overlayBarTop = content.Load<Texture2D>("Textures/FrontEnd/MenuOverlayBarTop");
            overlayBarBase = content.Load<Texture2D>("Textures/FrontEnd/MenuOverlayBarBase");
         
            // load static content for the screens
            ChallengeInfoMenuScreen.LoadStaticContent(content);
            LevelSelectMenuScreen.LoadStaticContent(content);
            EventSelectMenuScreen.LoadStaticContent(content);
            HowToPlayMenuScreen.LoadStaticContent(content);
            MultiplayerMenuScreen.LoadStaticContent(content);
            CreditsScreen.LoadStaticContent(content);

            // start the game music immediately
            SoundManager.Instance.PlayMusic(musicName);
        }

        /// <summary>
        /// Unload graphics content for the game.
        /// </summary>
        public override void UnloadContent()
        {
            // The world is detached from the renderer and the manager before it is unloaded, so
            // the manager never points at a world whose content is gone.
            WorldManager.Instance.ClearWorldFromRender();
            WorldManager.Instance.World = null;

            world.Unload();
            world = null;

            InstanceManager.Instance.ClearFromRender();
            InstanceManager.Instance.UnloadInstanceList();

            camera.UnloadContent();

            // unload static content for the screens
            ChallengeInfoMenuScreen.UnloadStaticContent();
            LevelSelectMenuScreen.UnloadStaticContent();
            EventSelectMenuScreen.UnloadStaticContent();
            HowToPlayMenuScreen.UnloadStaticContent();
            MultiplayerMenuScreen.UnloadStaticContent();
            CreditsScreen.UnloadStaticContent();

            //dispose of Contents used in this screen
            content.Unload();

            // stop the music completely
            SoundManager.Instance.StopMusic();
        }

        /// <summary>
        /// Updates the menu background that is rendered behind menu screens.
        /// </summary>
        public override void  Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The camera moves first so the world, its sounds and the particles use this frame's
            // position and frustum.
            camera.Update(gameTime);
            world.Update(gameTime, camera.Position, null);
            CollisionManager.Instance.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            world.UpdateParticles(gameTime, camera.Position, camera.Frustum);

            // Passes false for coveredByOtherScreen so the base class keeps this screen shown even
            // while menus sit on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// render the background screen
        /// </summary>
        public override void  Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;

            WorldManager.Instance.Draw(gameTime);

            // Sprites go after the world draw so they overlay the 3D scene.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            //draw the background (scaled to fit the screen)
            spriteBatch.Draw(menuBackground, new Rectangle(viewport.Width / 2 - menuBackground.Width / 2, 
                                                           overlayBarTop.Height, menuBackground.Width,
                                                           viewport.Height - overlayBarTop.Height - overlayBarBase.Height), 
                                                           new Color(Color.White, 224));

            // The source rectangle takes the middle viewport-wide strip of the bar texture. For a
            // 1600-wide texture on a 1280-wide viewport, the source X is (1600-1280)/2 = 160.
            spriteBatch.Draw(overlayBarTop, new Rectangle(0, 0, viewport.Width, overlayBarTop.Height), 
                                            new Rectangle((overlayBarTop.Width - viewport.Width) / 2, 0, viewport.Width, overlayBarTop.Height), Color.White);

            spriteBatch.Draw(overlayBarBase, new Rectangle(0, viewport.Height - overlayBarBase.Height, 
                                             viewport.Width, overlayBarBase.Height),
                                             new Rectangle((overlayBarBase.Width - viewport.Width) / 2, 0, viewport.Width, overlayBarBase.Height), Color.White);

            spriteBatch.End();

            // The fade is 255 - TransitionAlpha, so the screen is fully black when the alpha is 0
            // and clear when it is 255. For example, an alpha of 128 gives a fade of 127.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
    }
}
