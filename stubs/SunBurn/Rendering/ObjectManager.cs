// Stand-in for the SunBurn object manager behind SceneInterface.ObjectManager: keeps what is submitted.
using System.Collections.Generic;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// Keeps the scene objects and sprite containers submitted to the scene.
    /// </summary>
    public class ObjectManager
    {
        private List<SceneObject> sceneObjects = new List<SceneObject>();
        private List<SpriteContainer> spriteContainers = new List<SpriteContainer>();

        internal ObjectManager()
        {
        }

        /// <summary>Adds a scene object.</summary>
        public void Submit(SceneObject sceneObject)
        {
            this.sceneObjects.Add(sceneObject);
        }

        /// <summary>Removes a scene object.</summary>
        public void Remove(SceneObject sceneObject)
        {
            this.sceneObjects.Remove(sceneObject);
        }

        /// <summary>Adds a sprite container.</summary>
        public void Submit(SpriteContainer sprites)
        {
            this.spriteContainers.Add(sprites);
        }

        /// <summary>Removes a sprite container.</summary>
        public void Remove(SpriteContainer sprites)
        {
            this.spriteContainers.Remove(sprites);
        }

        /// <summary>Removes everything.</summary>
        internal void Clear()
        {
            this.sceneObjects.Clear();
            this.spriteContainers.Clear();
        }
    }
}
