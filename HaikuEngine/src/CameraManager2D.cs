/*
 * Holds one shared 2D camera and advances it each frame. Callers set CurrentCamera, and Update
 * passes the game time to that camera, or does nothing while no camera is set.
 */
using SynapseGaming.LightingSystem.Rendering;

namespace Haiku.Engine
{
    public sealed class CameraManager2D
    {
        private Camera2D currentCamera;

        public Camera2D CurrentCamera
        {
            get { return currentCamera; }
            set{ currentCamera=value;}
        }

        private CameraManager2D()
        {

        }
        /// <summary>
        /// The single instance is created when the class is first used; the private constructor
        /// stops any other instance from being made.
        /// </summary>
        private static readonly CameraManager2D instance = new CameraManager2D();

        public static CameraManager2D Instance
        {
            get
            {
                return instance;
            }
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // update the current camera if any exists.
            if (CurrentCamera != null)
            {
                CurrentCamera.Update(gameTime);
            }
        }
    }
}
