// Stand-in for SunBurn SynapseGaming.LightingSystem.Core.SceneInterface: its managers keep what is submitted; nothing drawn.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Rendering.Deferred;
using SynapseGaming.LightingSystem.Shadows.Deferred;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// The scene: its object, light, avatar, resource, render and shadow managers.
    /// </summary>
    public class SceneInterface
    {
        private GraphicsDeviceManager graphics;
        private ObjectManager objectManager;
        private LightManager lightManager;
        private AvatarManager avatarManager;
        private ResourceManager resourceManager;
        private BaseRenderManager renderManager;
        private DeferredShadowMapManager shadowMapManager;
        private SpriteManager spriteManager;
        private LightingSystemPreferences preferences;

        /// <summary>Makes a scene with no managers yet.</summary>
        public SceneInterface(GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;
        }

        /// <summary>Gets the scene object manager.</summary>
        public ObjectManager ObjectManager
        {
            get { return this.objectManager; }
        }

        /// <summary>Gets the light manager.</summary>
        public LightManager LightManager
        {
            get { return this.lightManager; }
        }

        /// <summary>Gets the avatar manager.</summary>
        public AvatarManager AvatarManager
        {
            get { return this.avatarManager; }
        }

        /// <summary>Gets the resource manager.</summary>
        public ResourceManager ResourceManager
        {
            get { return this.resourceManager; }
        }

        /// <summary>Gets the render manager (a DeferredRenderManager).</summary>
        public BaseRenderManager RenderManager
        {
            get { return this.renderManager; }
        }

        /// <summary>Gets the shadow map manager.</summary>
        public DeferredShadowMapManager ShadowMapManager
        {
            get { return this.shadowMapManager; }
        }

        /// <summary>
        /// Makes the managers; the stand-in makes every one of them whatever the flags say.
        /// </summary>
        public void CreateDefaultManagers(bool deferredRendering, bool avatarSupport, bool editorSupport)
        {
            this.objectManager = new ObjectManager();
            this.lightManager = new LightManager();
            this.avatarManager = new AvatarManager();
            this.resourceManager = new ResourceManager();
            this.renderManager = new DeferredRenderManager();
            this.shadowMapManager = new DeferredShadowMapManager();
        }

        /// <summary>Adds the 2D sprite manager.</summary>
        public void AddManager(SpriteManager manager)
        {
            this.spriteManager = manager;
        }

        /// <summary>Sets the quality preferences (kept only).</summary>
        public void ApplyPreferences(LightingSystemPreferences preferences)
        {
            this.preferences = preferences;
        }

        /// <summary>Starts rendering a frame (does nothing).</summary>
        public void BeginFrameRendering(SceneState sceneState, DeferredBuffers deferredBuffers)
        {
        }

        /// <summary>Ends rendering a frame (does nothing).</summary>
        public void EndFrameRendering()
        {
        }

        /// <summary>Updates the managers (nothing to update).</summary>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>Removes everything submitted.</summary>
        public void Clear()
        {
            this.objectManager.Clear();
            this.lightManager.Clear();
            this.avatarManager.Clear();
        }

        /// <summary>Removes everything submitted and forgets the owned resources.</summary>
        public void Unload()
        {
            this.Clear();
            this.resourceManager.Unload();
        }
    }
}
