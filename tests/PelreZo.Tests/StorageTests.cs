using System;
using System.IO;
using System.Reflection;
using Haiku.Engine;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// Settings saved through StorageManager and loaded by the next launch once the title has selected the device.
    /// StorageManager is one per process, so each test puts the in-memory settings back to the defaults it had at
    /// launch: a launch without a settings file leaves the player settings as they are.
    /// </summary>
    public class StorageTests
    {
        /// <summary>
        /// Puts values in memory unlike the ones a test expects, as a new process would not have them.
        /// </summary>
        static void Scramble()
        {
            StorageManager.Instance.Settings.musicVolume = Volume.Off;
            StorageManager.Instance.Settings.sfxVolume = Volume.VeryHigh;
            StorageManager.Instance.PlayerSettings[0].invertY = 1;
            StorageManager.Instance.PlayerSettings[0].autoCenter = 0;
        }

        /// <summary>
        /// The volume the sound manager gives its Music category now.
        /// </summary>
        static float MusicCategoryVolume()
        {
            FieldInfo field = typeof(SoundManager).GetField("musicCategory", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((AudioCategory)field.GetValue(SoundManager.Instance)).Volume;
        }

        [Fact]
        public void SavedSettingsComeBackAndApplyTheVolumeOnTheNextLaunch()
        {
            string folder = GameDriver.NewStorageFolder();
            try
            {
                using (GameDriver driver = new GameDriver(folder))
                {
                    driver.ToMainMenu();
                    StorageManager.Instance.Settings.musicVolume = Volume.High;
                    StorageManager.Instance.Settings.sfxVolume = Volume.Low;
                    StorageManager.Instance.PlayerSettings[0].invertY = 1;
                    StorageManager.Instance.SaveSettings();
                }

                GameDriver.ResetSettings();
                using (GameDriver driver = new GameDriver(folder))
                {
                    driver.ToMainMenu();
                    Assert.Equal(Volume.High, StorageManager.Instance.Settings.musicVolume);
                    Assert.Equal(Volume.Low, StorageManager.Instance.Settings.sfxVolume);
                    Assert.Equal(1, StorageManager.Instance.PlayerSettings[0].invertY);
                    Assert.Equal(2.0f, MusicCategoryVolume());
                }
            }
            finally
            {
                GameDriver.ResetSettings();
            }
        }

        [Fact]
        public void ACorruptOrMissingSettingsFileGivesTheDefaults()
        {
            string folder = GameDriver.NewStorageFolder();
            string container = Path.Combine(folder, "PelreZo Storage");
            Directory.CreateDirectory(container);
            File.WriteAllText(Path.Combine(container, "settings.xml"), "<SavedSettings><musicVolume>Hi");
            File.WriteAllText(Path.Combine(container, "player_settings.xml"), "not xml");
            try
            {
                Scramble();
                using (GameDriver driver = new GameDriver(folder))
                {
                    driver.ToMainMenu();
                    Assert.Equal(Volume.Normal, StorageManager.Instance.Settings.musicVolume);
                    Assert.Equal(Volume.Normal, StorageManager.Instance.Settings.sfxVolume);
                    Assert.Equal(0, StorageManager.Instance.PlayerSettings[0].invertY);
                    Assert.Equal(1, StorageManager.Instance.PlayerSettings[0].autoCenter);
                }

                Scramble();
                using (GameDriver driver = new GameDriver())
                {
                    driver.ToMainMenu();
                    Assert.Equal(Volume.Normal, StorageManager.Instance.Settings.musicVolume);
                    Assert.Equal(Volume.Normal, StorageManager.Instance.Settings.sfxVolume);
                }
            }
            finally
            {
                GameDriver.ResetSettings();
            }
        }
    }
}
