#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Haiku.Engine;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

#endregion // Using Statements

namespace PelreZo
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to adjust various in game
    /// settings and reset data.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Each editable setting has a menu entry whose text is rebuilt from the matching field
        /// below by SetMenuEntryText.
        /// </summary>
        MenuEntry sensitivityMenuEntry;
        MenuEntry invertYMenuEntry;
        MenuEntry autoCenterMenuEntry;
        MenuEntry musicMenuEntry;
        MenuEntry soundMenuEntry;

        /// <summary>
        /// Working copies that the handlers edit. Stored settings change only when Save Changes is
        /// chosen, and cancelling reloads these from storage.
        /// </summary>
        Sensitivity sensitivity = Sensitivity.Normal;
        bool invertY = false;
        bool autoCenter = true;
        Volume musicVolume = Volume.Normal;
        Volume soundVolume = Volume.Normal;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
            : base("Options")
        {
            // Create our menu entries.
            sensitivityMenuEntry = new MenuEntry(string.Empty, true, false, true);
            invertYMenuEntry = new MenuEntry(string.Empty, true, false, true);
            autoCenterMenuEntry = new MenuEntry(string.Empty, true, false, true);
            musicMenuEntry = new MenuEntry(string.Empty, true, false, true);
            soundMenuEntry = new MenuEntry(string.Empty, true, false, true);

            MenuEntry exitMenuEntry = new MenuEntry("Save Changes", true, true, false);

            // Hook up menu event handlers.
            sensitivityMenuEntry.ChangeLeft += SensitivityMenuEntryPrevious;
            sensitivityMenuEntry.ChangeRight += SensitivityMenuEntryNext;
            // Left and right are both bound to the same toggle, so either direction flips the
            // value.
            invertYMenuEntry.ChangeLeft += InvertYMenuEntryToggle;
            invertYMenuEntry.ChangeRight += InvertYMenuEntryToggle;
            autoCenterMenuEntry.ChangeLeft += AutoCentreMenuEntryToggle;
            autoCenterMenuEntry.ChangeRight += AutoCentreMenuEntryToggle;
            musicMenuEntry.ChangeLeft += MusicVolumeMenuEntryPrevious;
            musicMenuEntry.ChangeRight += MusicVolumeMenuEntryNext;
            soundMenuEntry.ChangeLeft += SoundVolumeMenuEntryPrevious;
            soundMenuEntry.ChangeRight += SoundVolumeMenuEntryNext;
            exitMenuEntry.Selected += AcceptMenuEntrySelected;

            // Add entries to the menu.
            this.MenuEntries.Add(sensitivityMenuEntry);
            this.MenuEntries.Add(invertYMenuEntry);
            this.MenuEntries.Add(autoCenterMenuEntry);
            this.MenuEntries.Add(musicMenuEntry);
            this.MenuEntries.Add(soundMenuEntry);
            this.MenuEntries.Add(exitMenuEntry);

            FindFirstAvailableEntry();
        }


        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        public override void LoadContent()
        {
            // Stored values must be read first because the entry text is built from these fields.
            SetOptionsFromStorage();
            SetMenuEntryText();
            base.LoadContent();
        }

        
        /// <summary>
        /// Sensitivity, invert and auto-center are stored per player and read for the controlling
        /// player. When no player is set, GetValueOrDefault gives PlayerIndex.One. Volumes are
        /// shared by all players. Both volumes are also pushed to SoundManager, so a cancelled
        /// preview is undone.
        /// </summary>
        void SetOptionsFromStorage()
        {
            // Sets the sensitivity uisng stored value
            sensitivity = StorageManager.Instance.PlayerSettings[(int)ControllingPlayer.GetValueOrDefault()].sensitivity;
            
            // use stored invert and auto-center settings
            invertY = (StorageManager.Instance.PlayerSettings[(int)ControllingPlayer.GetValueOrDefault()].invertY > 0);
            // The flags are stored as integers, and any value above zero counts as On.
            autoCenter = (StorageManager.Instance.PlayerSettings[(int)ControllingPlayer.GetValueOrDefault()].autoCenter > 0);

            // use stored volume settings
            musicVolume = StorageManager.Instance.Settings.musicVolume;
            soundVolume = StorageManager.Instance.Settings.sfxVolume;
            SoundManager.Instance.SetSoundVolume(soundVolume);
            SoundManager.Instance.SetMusicVolume(musicVolume);
        }


        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        void SetMenuEntryText()
        {
            // The two-word members get spelled-out text. Any other value shows its enum name.
            switch (sensitivity)
            {
                case Sensitivity.VeryLow:
                    sensitivityMenuEntry.Text = "Stick Sensitivity: Very Low";
                    break;
                case Sensitivity.VeryHigh:
                    sensitivityMenuEntry.Text = "Stick Sensitivity: Very High";
                    break;
                default:
                    sensitivityMenuEntry.Text = "Stick Sensitivity: " + sensitivity;
                    break;
            }

            invertYMenuEntry.Text = "Invert Y Axis: " + (invertY ? "On" : "Off");
            autoCenterMenuEntry.Text = "Auto-Center: " + (autoCenter ? "On" : "Off");

            switch (musicVolume)
            {
                case Volume.VeryHigh:
                    musicMenuEntry.Text = "Music Volume: Very High";
                    break;
                case Volume.VeryLow:
                    musicMenuEntry.Text = "Music Volume: Very Low";
                    break;
                default:
                    musicMenuEntry.Text = "Music Volume: " + musicVolume;
                    break;
            }

            switch (soundVolume)
            {
                case Volume.VeryHigh:
                    soundMenuEntry.Text = "Sound FX Volume: Very High";
                    break;
                case Volume.VeryLow:
                    soundMenuEntry.Text = "Sound FX Volume: Very Low";
                    break;
                default:
                    soundMenuEntry.Text = "Sound FX Volume: " + soundVolume;
                    break;
            }
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the sensitivity menu entry is decreased.
        /// </summary>
        void SensitivityMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            // Enum arithmetic has no bounds, so stepping down from the lowest member is clamped
            // back to zero. This assumes the lowest member has the value zero.
            sensitivity--;

            if (sensitivity < 0)
                sensitivity = 0;

            SetMenuEntryText();
        }


        /// <summary>
        /// Event handler for when the sensitivity menu entry is increased.
        /// </summary>
        void SensitivityMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            sensitivity++;

            // Clamp at the top of the range so repeated presses stay on VeryHigh.
            if (sensitivity > Sensitivity.VeryHigh)
                sensitivity = Sensitivity.VeryHigh;

            SetMenuEntryText();
        }


        /// <summary>
        /// Event handler for when the invert y menu entry is selected.
        /// </summary>
        void InvertYMenuEntryToggle(object sender, PlayerIndexEventArgs e)
        {
            invertY = !invertY;

            SetMenuEntryText();
        }


        /// <summary>
        /// Event handler for when the auto-center menu entry is selected.
        /// </summary>
        void AutoCentreMenuEntryToggle(object sender, PlayerIndexEventArgs e)
        {
            autoCenter = !autoCenter;

            SetMenuEntryText();
        }


        /// <summary>
        /// Event handler for when the music menu entry is decreased.
        /// </summary>
        void MusicVolumeMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            musicVolume--;

            if (musicVolume < 0)
                musicVolume = 0;

            SetMenuEntryText();
            // The new volume is applied at once so the player hears it before saving.
            SoundManager.Instance.SetMusicVolume(musicVolume);
        }


        /// <summary>
        /// Event handler for when the music menu entry is increased.
        /// </summary>
        void MusicVolumeMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            musicVolume++;

            if (musicVolume > Volume.VeryHigh)
                musicVolume = Volume.VeryHigh;

            SetMenuEntryText();
            SoundManager.Instance.SetMusicVolume(musicVolume);
        }


        /// <summary>
        /// Event handler for when the sound fx menu entry is decreased.
        /// </summary>
        void SoundVolumeMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            soundVolume--;

            if (soundVolume < 0)
                soundVolume = 0;

            SetMenuEntryText();
            SoundManager.Instance.SetSoundVolume(soundVolume);
        }


        /// <summary>
        /// Event handler for when the sound fx menu entry is increased.
        /// </summary>
        void SoundVolumeMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            soundVolume++;

            if (soundVolume > Volume.VeryHigh)
                soundVolume = Volume.VeryHigh;

            SetMenuEntryText();
            SoundManager.Instance.SetSoundVolume(soundVolume);
        }


        /// <summary>
        /// Event handler for when the Ok menu entry is selected.
        /// </summary>
        void AcceptMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The edited values are copied into the in-memory settings before any storage check.
            // They stay there even if a device prompt is shown instead of a save. The index comes
            // from the player who pressed the entry.
            StorageManager.Instance.Settings.musicVolume = musicVolume;
            StorageManager.Instance.Settings.sfxVolume = soundVolume;
            StorageManager.Instance.PlayerSettings[(int)e.PlayerIndex].sensitivity = sensitivity;
            StorageManager.Instance.PlayerSettings[(int)e.PlayerIndex].invertY = invertY ? 1 : 0;
            StorageManager.Instance.PlayerSettings[(int)e.PlayerIndex].autoCenter = autoCenter ? 1 : 0;
            
            //If we don't have a storage device prompt for selection before saving
            if (!StorageManager.Instance.HasValidStorageDevice && !StorageManager.Instance.DeviceRejected)
            {
                // This branch neither saves nor exits. The screen stays open, and the player
                // chooses Save Changes again.
                StorageManager.Instance.PromptForDevice(e.PlayerIndex);
            }
            else
            {
                // Shared settings are saved before the per-player device check, so they are
                // written even if the player is then prompted.
                StorageManager.Instance.SaveSettings();

                //loop through the signed in gamer, make sure that player index matches ours.
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    // A player index with no signed-in gamer never triggers a prompt and goes
                    // straight to SavePlayerSettings.
                    SignedInGamer gamer = Gamer.SignedInGamers[i];

                    if ((gamer.PlayerIndex == e.PlayerIndex) &&
                        !StorageManager.Instance.HasValidPlayerStorageDevice(e.PlayerIndex) &&
                        !StorageManager.Instance.PlayerDeviceRejected(e.PlayerIndex))
                    {
                        //if we don't have a storage device or it's been rejected
                        //prompt for a new one.
                        StorageManager.Instance.PromptForPlayerDevice(e.PlayerIndex);
                        // Returning keeps the screen open without saving player settings. The
                        // shared settings were already saved above.
                        return;
                    }
                }

                StorageManager.Instance.SavePlayerSettings(e.PlayerIndex);
                ExitScreen();
            }
        }


        /// <summary>
        /// When the user cancels the options screen, we change the
        /// local back to our stored versions, so we don't affect
        /// the gameplay.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Reloading also resets the previewed volumes in SoundManager to their stored levels.
            SetOptionsFromStorage();
            base.OnCancel(playerIndex);
        }


        #endregion
    }
}
