/*
 * Holds one shared camera slot behind a single static instance that is created on first use.
 * Update passes the frame's time to whichever camera is set and does nothing when none is.
 */
using Microsoft.Xna.Framework;

namespace Haiku.Engine
{
    public sealed class CameraManager
    {
        static readonly CameraManager instance = new CameraManager();

        private BaseCamera currentCamera;

        public BaseCamera CurrentCamera
        {
            get { return currentCamera; }
            set { currentCamera = value; }
        }

        public static CameraManager Instance
        {
            get { return instance; }
        }

        private CameraManager()
        {
        }

        //Update active camera
        public void Update(GameTime gameTime)
        {
            // A null camera is allowed here, but SoundManager.Update reads CurrentCamera without
            // this check.
            if(CurrentCamera != null)
            {
                CurrentCamera.Update(gameTime);
            }
        }
    }
}
