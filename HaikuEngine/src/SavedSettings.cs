/*
 * Holds the game-wide and per-player options that are written as XML, along with their default
 * values.
 */
using System;

namespace Haiku.Engine
{
    /// <summary>
    /// The fields are public so that XmlSerializer can read and write them. The defaults are an 800
    /// by 600 window, not fullscreen, with both volumes set to Normal.
    /// </summary>
    [Serializable]
    public class SavedSettings
    {
        public int fullscreen;
        public int windowWidth;
        public int windowHeight;

        public Volume sfxVolume;
        public Volume musicVolume;

        public static SavedSettings Defaults()
        {
            return new SavedSettings { fullscreen = 0, windowHeight = 600, windowWidth = 800, sfxVolume = Volume.Normal, musicVolume = Volume.Normal };
        }
    }
    [Serializable]
    public class PlayerSavedSettings
    {
        public Sensitivity sensitivity;
        /// <summary>
        /// These int fields are used as 0 or 1 flags in the defaults below.
        /// </summary>
        public int vibration;
        public int invertY;        
        public int playedMoreThanOnce;
        public int autoCenter;
        static float[] sensitivityScale = { 0.5f, 0.75f, 1.0f, 1.25f, 1.5f };
        public static float[] SensitivityScale
        {
            get { return PlayerSavedSettings.sensitivityScale; }
        }
        /// <summary>
        /// Builds one default entry for each of the four player slots, matching the per-player
        /// arrays kept by StorageManager.
        /// </summary>
        public static PlayerSavedSettings[] AllDefaults()
        {
            PlayerSavedSettings[] retval = new PlayerSavedSettings[4];
            for (int i = 0; i < 4; ++i)
            {
                retval[i] = new PlayerSavedSettings();
                retval[i].sensitivity = Sensitivity.Normal;
                retval[i].vibration = 1;
                retval[i].invertY = 0;                
                retval[i].playedMoreThanOnce = 0;
                retval[i].autoCenter = 1;
            }
            return retval;
        }

        public static PlayerSavedSettings Defaults()
        {
            return new PlayerSavedSettings { sensitivity = Sensitivity.Normal, vibration = 1, invertY = 0, playedMoreThanOnce = 0, autoCenter = 1 };
        }
    }
}
