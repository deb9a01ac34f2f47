/*
 * Wraps one lighting-system scene interface as a single shared instance that owns the deferred
 * buffers, post-processing, an optional sprite manager and a particle-system manager. One of the
 * Initialize overloads must run before anything else; the reflection and 2D overloads first run
 * the base Initialize and then add reflection buffers, HDR or sprite support. A frame renders
 * through the scene state: BeginFrameRendering or Begin2DFrameRendering prepares it with the
 * submitted environment, and DrawScene, Draw2DScene and BeginPostProcessing then consume it before
 * EndFrameRendering. Submit and Remove pass objects, avatars, light rigs and sprites to the
 * scene's managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering.Deferred;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Shadows.Deferred;

namespace Haiku.Engine
{
    /// <summary>
    /// Singleton that manages scene rendering, lighting and particle systems.
    /// </summary>
    public class RenderManager
    {
        /// <summary>
        /// Set only by Initialize; until then it is null, and DrawScene throws when it reaches the
        /// graphics device.
        /// </summary>
        private GraphicsDeviceManager graphics;
        private LightingSystemManager lightingSystemManager;
        /// <summary>
        /// Full-screen preferences, set only by ApplyPreferences with a non-null argument; the
        /// render-target DrawScene overloads reapply these after drawing with the target's own
        /// preferences.
        /// </summary>
        private LightingSystemPreferences preferences;

        private PostProcessManager postProcessManager;
        private DeferredBuffers deferredBuffers;
        /// <summary>
        /// Created only by the Initialize overload that takes a reflection size; the water-plane
        /// DrawScene overloads render into these buffers.
        /// </summary>
        private DeferredBuffers reflectionBuffers;
        private SpriteManager spriteManager;

        private SceneInterface sceneInterface;
        private SceneState sceneState;
        /// <summary>
        /// Last environment passed to Submit, handed to every BeginFrameRendering call; null until
        /// one is submitted.
        /// </summary>
        private SceneEnvironment environment;

        public DPSF.ParticleSystemManager ParticleSystemManager;

        private BaseCamera camera;

        /// <summary>
        /// Created during type initialization; the private constructor means this is the only
        /// instance.
        /// </summary>
        private static readonly RenderManager instance = new RenderManager();
        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static RenderManager Instance
        {
            get { return instance; }
        }

        public GraphicsDeviceManager Graphics
        {
            get { return graphics; }
        }

        public SpriteManager SpriteManager
        {
            get { return spriteManager; }
        }

        public BaseCamera Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        /// <summary>
        /// Does no setup; all fields stay empty until Initialize runs.
        /// </summary>
        private RenderManager() { }

        /// <summary>
        /// Initialize the RenderManager
        /// </summary>
        /// <param name="game">Game</param>
        /// <param name="services">Services</param>
        /// <param name="graphics">Graphics device manager</param>
        /// <param name="renderQuality">Preference (lowered for low memory systems)</param>
        /// <param name="usingAvatars">Whether or not to initialize avatar support.</param>
        public void Initialize(Game game, IServiceProvider services, GraphicsDeviceManager graphics,
            DetailPreference renderQuality, bool usingAvatars)
        {
            this.graphics = graphics;
            // Released again in Unload.
            lightingSystemManager = new LightingSystemManager(services);

            sceneInterface = new SceneInterface(graphics);
            // Default managers are created, and the usingAvatars flag decides whether avatar
            // support is included.
            sceneInterface.CreateDefaultManagers(true, usingAvatars, false);
            sceneState = new SceneState();

            int width = graphics.PreferredBackBufferWidth;
            int height = graphics.PreferredBackBufferHeight;
            // Anything below Maximum quality scales the buffer size, with truncation; for example,
            // 1280x720 becomes 1024x576.
            if (renderQuality != DetailPreference.Maximum)
            {
                width = (int)(width * 0.8f);
                height = (int)(height * 0.8f);
            }

            // Main deferred buffers, sized to the possibly reduced width and height; ownership is
            // handed to the scene's resource manager.
            deferredBuffers = new DeferredBuffers(graphics, DeferredBufferSizing.Full, width, height,
                DetailPreference.Medium, DetailPreference.Medium);
            sceneInterface.ResourceManager.AssignOwnership(deferredBuffers);
            // The settings below apply only when the render manager is the deferred one; with any
            // other render manager they are skipped.
            if (sceneInterface.RenderManager is DeferredRenderManager)
            {
                (sceneInterface.RenderManager as DeferredRenderManager).DepthFillOptimizationEnabled = false;
                (sceneInterface.RenderManager as DeferredRenderManager).OcclusionQueryEnabled = false;
                (sceneInterface.RenderManager as DeferredRenderManager).DetectOverSizedDeferredBuffers = false;
            }

            if (sceneInterface.ShadowMapManager is DeferredShadowMapManager)
            {
                DeferredShadowMapManager shadowManager = sceneInterface.ShadowMapManager as DeferredShadowMapManager;
                // The three shadow LOD range hints rise to 1.0, and shadow map pages are 1024.
                shadowManager.ShadowLODRangeHints[0] = 0.15f;
                shadowManager.ShadowLODRangeHints[1] = 0.32f;
                shadowManager.ShadowLODRangeHints[2] = 1.0f;
                shadowManager.PageSize = 1024;
            }

            postProcessManager = new PostProcessManager(graphics);
            sceneInterface.ResourceManager.AssignOwnership(postProcessManager);
            // The render manager does not clear the back buffer; DrawScene clears only the depth
            // buffer itself.
            if (sceneInterface.RenderManager is BaseRenderManager)
            {
                (sceneInterface.RenderManager as BaseRenderManager).ClearBackBufferEnabled = false;
            }

            ParticleSystemManager = new DPSF.ParticleSystemManager();
        }

        /// <summary>
        /// Always turns avatar support on, then adds square reflection buffers of
        /// reflectionTargetSize on each side.
        /// </summary>
        public void Initialize(Game game, IServiceProvider services, GraphicsDeviceManager graphics,
            DetailPreference renderQuality, bool useHDR, int reflectionTargetSize)
        {
            Initialize(game, services, graphics, renderQuality, true);

            reflectionBuffers = new DeferredBuffers(graphics, DeferredBufferSizing.Full,
                        reflectionTargetSize, reflectionTargetSize, DetailPreference.Medium, DetailPreference.Medium);
            sceneInterface.ResourceManager.AssignOwnership(reflectionBuffers);

            // The HDR post processor is added only on request; without it the post-process manager
            // has no processor added here.
            if (useHDR)
            {
                postProcessManager.AddPostProcessor(
                    new HighDynamicRangePostProcessor(graphics, false));
            }
        }

        /// <summary>
        /// The SpriteManager property stays null unless this overload was used.
        /// </summary>
        public void Initialize2D(Game game, IServiceProvider services, GraphicsDeviceManager graphics,
            DetailPreference renderQuality, bool usingAvatars)
        {
            Initialize(game, services, graphics, renderQuality, usingAvatars);
            spriteManager = new SpriteManager(graphics);
            sceneInterface.AddManager(spriteManager);
        }

        /// <summary>
        /// Releases the lighting system manager and the scene interface created in Initialize.
        /// </summary>
        public void Unload()
        {
            lightingSystemManager.Unload();
            sceneInterface.Unload();
        }

        public void Update(GameTime gameTime)
        {
            sceneInterface.Update(gameTime);
        }

        /// <summary>
        /// Must come before DrawScene(view, projection) or BeginPostProcessing in a frame, because
        /// both use the scene state prepared here.
        /// </summary>
        public void BeginFrameRendering(GameTime gameTime, Matrix view, Matrix projection, bool renderingToScreen)
        {
            //Notify scene state of frame preparation; build camera submissions
            sceneState.BeginFrameRendering(view, projection, gameTime, environment, renderingToScreen);
        }

        public void EndFrameRendering()
        {
            //do any frame clean-up of scene state
            sceneState.EndFrameRendering();
        }

        /// <summary>
        /// 2D specific - call from the appropriate thing that handles "swapping camera and update at the end of each frame"
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="viewPosition"></param>
        /// <param name="viewWidth"></param>
        /// <param name="aspectRatio"></param>
        /// <param name="renderingToScreen"></param>
        public void Begin2DFrameRendering(GameTime gameTime, Vector2 viewPosition, float viewWidth, float aspectRatio,
           bool renderingToScreen)
        {
            // 2D form of the frame setup: the view is given as a position, width and aspect ratio
            // rather than matrices.
            sceneState.BeginFrameRendering(viewPosition, viewWidth, aspectRatio, gameTime, 
                environment, renderingToScreen);
        }

        public void BeginEditorRendering()
        {
        }

        public void EndEditorRendering()
        {
        }

        public void BeginPostProcessing()
        {
            // Post-processing is bound to the same scene state, so BeginFrameRendering must
            // already have run.
            postProcessManager.BeginFrameRendering(sceneState);
        }

        public void EndPostProcessing()
        {
            postProcessManager.EndFrameRendering();
        }

        public void DrawScene(Matrix view, Matrix projection)
        {
            // Only depth is reset to 1.0; the Color.Black argument has no effect without the
            // target clear flag.
            graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            sceneInterface.BeginFrameRendering(sceneState, deferredBuffers);
            sceneInterface.RenderManager.Render();

            // Render particle effects
            ParticleSystemManager.SetWorldViewProjectionMatricesForAllParticleSystems(Matrix.Identity, view, projection);
            // Particles are drawn after the lit scene with an identity world matrix; a null list
            // ends the loop at once, and systems that are not Visible are skipped.
            List<DPSF.IDPSFParticleSystem> systems = ParticleSystemManager.ParticleSystems;
            for (int i = 0; systems != null && i < systems.Count; i++)
            {
                if (systems[i].Visible)
                {
                    systems[i].Draw();
                }
            }

            sceneInterface.EndFrameRendering();
        }

        public void DrawScene(RenderTargetHelper renderTarget)
        {
            // The helper's frame starts from the main scene state, but the scene is rendered with
            // the helper's own scene state into the shared main deferred buffers.
            renderTarget.BeginFrameRendering(sceneState);
            graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            //Use this custom lighting system preferences instead of full-screen preferences
            sceneInterface.ApplyPreferences(renderTarget.Preferences);
            sceneInterface.BeginFrameRendering(renderTarget.SceneState, deferredBuffers);
            sceneInterface.RenderManager.Render();
            sceneInterface.EndFrameRendering();

            //Notify render target helper of frame completion.
            //This can also be thought of as ending the scene state.
            renderTarget.EndFrameRendering();

            //Restore the full-screen lighting system preferences
            sceneInterface.ApplyPreferences(preferences);
        }

        public void DrawScene(RenderTargetHelper renderTarget, Plane waterPlane)
        {
            // Same as the render-target overload, except the water plane is passed to the helper
            // and the reflection buffers are used, so the reflection Initialize overload is
            // required.
            renderTarget.BeginFrameRendering(sceneState, waterPlane);
            graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            //Use this custom lighting system preferences instead of full-screen preferences
            sceneInterface.ApplyPreferences(renderTarget.Preferences);
            sceneInterface.BeginFrameRendering(renderTarget.SceneState, reflectionBuffers);
            sceneInterface.RenderManager.Render();
            sceneInterface.EndFrameRendering();

            //Notify render target helper of frame completion.
            //This can also be thought of as ending the scene state.
            renderTarget.EndFrameRendering();

            //Restore the full-screen lighting system preferences
            sceneInterface.ApplyPreferences(preferences);
        }

        public void DrawScene(RenderTargetHelper renderTarget, Plane waterPlane, out Texture2D depth)
        {
            renderTarget.BeginFrameRendering(sceneState, waterPlane);
            graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            //Use this custom lighting system preferences instead of full-screen preferences
            sceneInterface.ApplyPreferences(renderTarget.Preferences);
            sceneInterface.BeginFrameRendering(renderTarget.SceneState, reflectionBuffers);
            // The depth texture of the reflection buffers is read after the buffers are bound and
            // before Render.
            depth = reflectionBuffers.GetDeferredBuffer(DeferredBufferType.Depth).GetTexture();
            sceneInterface.RenderManager.Render();
            sceneInterface.EndFrameRendering();

            //Notify render target helper of frame completion.
            //This can also be thought of as ending the scene state.
            renderTarget.EndFrameRendering();

            //Restore the full-screen lighting system preferences
            sceneInterface.ApplyPreferences(preferences);
        }

        /// <summary>
        /// 2D related function - call from draw manager
        /// </summary>
        public void Draw2DScene()
        {
            // Unlike DrawScene, no depth clear is done here and no particles are drawn.
            sceneInterface.BeginFrameRendering(sceneState, deferredBuffers);
            sceneInterface.RenderManager.Render();
            sceneInterface.EndFrameRendering();
        }

        public void ApplyPreferences(LightingSystemPreferences preferences)
        {
            // With null, the stored preferences stay as they are and are applied again.
            if (preferences != null)
            { this.preferences = preferences; }
            sceneInterface.ApplyPreferences(this.preferences);
        }

        public void Submit(SceneEnvironment environment)
        {
            // Replaces any earlier environment, and it is used from the next BeginFrameRendering
            // on.
            this.environment = environment;
        }

        /// <summary>
        /// Empty body, so the stored environment stays until another Submit replaces it.
        /// </summary>
        public void Remove(SceneEnvironment environment)
        {
        }

        public void Submit(SceneObject sceneObject)
        {
            // Scene objects go to the scene's object manager, which is also where sprite
            // containers are sent.
            sceneInterface.ObjectManager.Submit(sceneObject);
        }

        public void Remove(SceneObject sceneObject)
        {
            sceneInterface.ObjectManager.Remove(sceneObject);
        }

        public void Submit(Avatar avatar)
        {
            // Avatars go to the avatar manager, which exists only when avatar support was created
            // in Initialize.
            sceneInterface.AvatarManager.Submit(avatar);
        }

        public void Remove(Avatar avatar)
        {
            sceneInterface.AvatarManager.Remove(avatar);
        }

        public void GetAvatars(List<IAvatar> avatars)
        {
            // Fills the caller's list with avatars from the avatar manager instead of returning a
            // new list.
            sceneInterface.AvatarManager.FindFast(avatars);
        }

        public void Submit(LightRig lightRig)
        {
            // Light rigs go to the light manager.
            sceneInterface.LightManager.Submit(lightRig);
        }

        public void Remove(LightRig lightRig)
        {
            sceneInterface.LightManager.Remove(lightRig);
        }

        public void Submit(SpriteContainer sprites)
        {
            // Sprite containers share the object manager with ordinary scene objects.
            sceneInterface.ObjectManager.Submit(sprites);
        }

        public void Remove(SpriteContainer sprites)
        {
            sceneInterface.ObjectManager.Remove(sprites);
        }

        public void RemoveAllParticles()
        {
            // Each registered particle system is emptied of particles but stays registered with
            // the particle manager.
            for (int i = 0; i < ParticleSystemManager.ParticleSystems.Count; i++)
            {
                DPSF.IDPSFParticleSystem particleSystem = (DPSF.IDPSFParticleSystem)ParticleSystemManager.ParticleSystems[i];
                particleSystem.RemoveAllParticles();
            }
        }

        public void Clear()
        {
            // Clears the scene interface's submitted content.
            sceneInterface.Clear();
        }
    }
}
