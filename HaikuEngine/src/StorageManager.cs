/*
 * Loads and saves game settings, per-player settings and high scores through EasyStorage save
 * devices. Initialise has to run first, because it creates the shared save device that every other
 * method uses. The main player, chosen in PromptForDevice, uses the shared device. Every other
 * player slot gets its own lazily created PlayerSaveDevice. When a device is selected, its event
 * only sets a flag, and Update does the actual loading later. The Load and Save calls pass only a
 * Stream to their callbacks, so the player index, score dictionaries and score callback are handed
 * over through fields that must be set just before each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using EasyStorage;
using Microsoft.Xna.Framework.GamerServices;

namespace Haiku.Engine
{
    public class StorageManager 
    {
        static readonly StorageManager instance = new StorageManager();
        static readonly string settingsFile = "settings.xml";
        static readonly string playerSettingsFile = "player_settings.xml";
        static readonly string globalScoresFile = "global_scores.dat";
        static readonly string localScoresFile = "local_scores.dat";
        XmlSerializer settingsSerializer = new XmlSerializer(typeof(SavedSettings));
        XmlSerializer playerSettingsSerializer = new XmlSerializer(typeof(PlayerSavedSettings));

        SavedSettings settings = SavedSettings.Defaults();
        PlayerSavedSettings[] playerSettings = PlayerSavedSettings.AllDefaults();
        
        ISaveDevice saveDevice;

        /// <summary>
        /// Indexed by PlayerIndex. The main player's slot stays null unless that player was handled
        /// differently before becoming the main player.
        /// </summary>
        PlayerSaveDevice[] playerSaveDevices = new PlayerSaveDevice[4];

        AddScoreCallback addScoreCallback;
        bool readingLocalScores;
        Dictionary<string, List<Highscore>> globalScores;
        Dictionary<string, List<Highscore>> localScores;

        /// <summary>
        /// These flags are set from device events and cleared by Update after the load runs.
        /// </summary>
        bool loadSettingsASAP = false;
        bool[] loadPlayerSettingsASAP = new bool[4];

        /// <summary>
        /// Until PromptForDevice is called, this holds the enum's default value, PlayerIndex.One.
        /// </summary>
        PlayerIndex mainPlayer;
        PlayerIndex readingPlayer;
        PlayerIndex writingPlayer;

        bool deviceRejected = false;
        bool[] playerDeviceRejected = new bool[4];
        public bool DeviceRejected
        {
            get { return deviceRejected; }
        }
        /// <summary>
        /// For the main player, this reports the shared device's flag; for any other player, it
        /// reports that player's own flag.
        /// </summary>
        public bool PlayerDeviceRejected(PlayerIndex player)
        {
            if (player == mainPlayer)
            {
                return deviceRejected;
            }
            else
            {
                return playerDeviceRejected[(int)player];
            }
        }

        GameComponentCollection components;
        string storageContainer;

        public SavedSettings Settings
        {
            get { return settings; }
        }
        
        public static StorageManager Instance
        {
            get { return instance; }
        }

        public PlayerSavedSettings[] PlayerSettings
        {
            get { return playerSettings; }
        }

        private StorageManager()
            : base()
        {
        }

        public void Initialise(GameComponentCollection components, string storageContainer)
        {
            this.components = components;
            this.storageContainer = storageContainer;

            EasyStorageSettings.SetSupportedLanguages(Language.English);

            // create a SharedSaveDevice (Singleton) and add it as a component
            SharedSaveDevice saveDevice = new SharedSaveDevice(storageContainer);
            // The device is added as a game component, so it is updated along with the game's
            // other components.
            components.Add(saveDevice);

            // optionally handle Device Selector events (such as user selecting
            // a device or canceling)

            saveDevice.DeviceSelected += delegate(object s, EventArgs e)
            {
                LoadSettingsASAP();
                deviceRejected = false;
            };

            saveDevice.DeviceSelectorCanceled += delegate(object s, SaveDeviceEventArgs e)
            {
                // Cancelling the shared selector still forces a device choice; the rejected flag
                // records that the player tried to cancel.
                e.Response = SaveDeviceEventResponse.Force;        // force them to pick a device
                deviceRejected = true;
            };

            saveDevice.DeviceDisconnected += delegate(object s, SaveDeviceEventArgs e)
            {
                e.Response = SaveDeviceEventResponse.Force;        // force them to pick a device
            };

            // Stored under the interface type; HasValidStorageDevice and PromptForDevice cast it
            // back to SharedSaveDevice.
            this.saveDevice = saveDevice;       // save it here so we can use it later
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        // This can be desirable when the platform won't let you do this at any time/
        // Ex: XBOX 360 Job system
        private void LoadSettingsASAP()
        {
            loadSettingsASAP = true;
        }

        /// <summary>
        /// Call this once per frame. It runs any load that a device event asked for: first the
        /// shared load, then each player slot in index order.
        /// </summary>
        public void Update()
        {
            if (loadSettingsASAP)
             {
                LoadSettings();
                loadSettingsASAP = false;
            }
            for (int i = 0; i < 4; ++i)
            {
                if (loadPlayerSettingsASAP[i])
                {
                    LoadPlayerSettings((PlayerIndex)i);
                    loadPlayerSettingsASAP[i] = false;
                }
            }
        }

        // Handy little method that shows off how to load player settings
        // We want to make sure we can handle both cases where the settings file does and doesn't exist
        private void LoadSettings()
        {
            // With no device, the stored values are replaced by defaults and nothing is read.
            if (!HasValidStorageDevice)
            {
                // use default settings instead of loading from save device
                settings = SavedSettings.Defaults();
                return;
            }

            try
            {
                if (saveDevice.FileExists(settingsFile))
                {
                    // A false result from Load means the read failed; the settings then fall back
                    // to defaults, but the method still goes on to load the player settings.
                    if (!saveDevice.Load(settingsFile, ReadSettings))
                    {
                        // we could be very uptight here and assert, but let's be nice in case the
                        // file is corrupt
                        settings = SavedSettings.Defaults();
                    }
                }
                else
                {

                    settings = SavedSettings.Defaults();
                    // When the settings file is missing or throws, the method returns before
                    // reading player settings, so the main player's entry keeps its current value.
                    return;
                }
            }
            catch (Exception )
            {
                settings = SavedSettings.Defaults();
                return;
            }

            try
            {
                if (saveDevice.FileExists(playerSettingsFile))
                {
                    
                    // Must be set before Load, because ReadPlayerSettings picks its target slot
                    // from this field.
                    readingPlayer = mainPlayer;
                    if (!saveDevice.Load(playerSettingsFile, ReadPlayerSettings))
                    {
                        // we could be very uptight here and assert, but let's be nice in case the
                        // file is corrupt
                        playerSettings[(int)mainPlayer] = PlayerSavedSettings.Defaults();
                    }
                }
                else
                {

                    playerSettings[(int)mainPlayer] = PlayerSavedSettings.Defaults();
                    return;
                }
            }
            catch (Exception)
            {
                playerSettings[(int)mainPlayer] = PlayerSavedSettings.Defaults();
                return;
            }
        }

        public void SaveSettings()
        {
            if (!HasValidStorageDevice)
            {
                return;
            }

            // apparently this can throw, 
            try
            {
                // Game settings are written first; if that fails, the main player's file is not
                // written.
                if (!saveDevice.Save(settingsFile, WriteSettings))
                {
                    return;     // hosed
                }
                // Must be set before Save, because WritePlayerSettings picks which entry to write
                // from this field.
                writingPlayer = mainPlayer;
                if (!saveDevice.Save(playerSettingsFile,
                    WritePlayerSettings))
                {
                    return;     // hosed
                }

            }
            catch (Exception )
            {
            }
        }

        public void ReadPlayerSettings(Stream stream)
        {
            // Replaces the whole entry for readingPlayer with the deserialized object. Any
            // exception from a bad file goes up to the caller's try block.
            playerSettings[(int)readingPlayer] = (PlayerSavedSettings)(playerSettingsSerializer.Deserialize(stream));
            stream.Close();
        }

        public void WritePlayerSettings(Stream stream)
        {
            playerSettingsSerializer.Serialize(stream, playerSettings[(int)writingPlayer]);
            stream.Close();
        }

        public void ReadSettings(Stream stream)
        {

            settings = (SavedSettings)(settingsSerializer.Deserialize(stream));
            stream.Close();
            // Only a successful read pushes the volumes to SoundManager; the default fallbacks in
            // LoadSettings leave the current volumes as they are.
            SoundManager.Instance.SetMusicVolume(settings.musicVolume);
            SoundManager.Instance.SetSoundVolume(settings.sfxVolume);
        }

        public void WriteSettings(Stream stream)
        {
            settingsSerializer.Serialize(stream, settings);
            stream.Close();
        }

        public void ReadScores(Stream stream)
        {
            // Each line is one encoded score. Lines that Decode rejects are skipped, and every
            // accepted score is passed to the callback stored by LoadScores.
            using (StreamReader reader = new StreamReader(stream))
            {
                 string line;
                 while ((line = reader.ReadLine()) != null)
	             {
                     Highscore score = new Highscore();
                     if (score.Decode(line))
                     {
                         // The file being read is told apart only by readingLocalScores, so
                         // LoadScores must set it before each Load.
                         score.IsLocal = readingLocalScores;
                         score.IsGlobal = !readingLocalScores;

                         addScoreCallback(score);
                     }
	             }
            }
        }

        public void WriteGlobalScores(Stream stream)
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                // Writes every score under every key, in the dictionary's enumeration order; the
                // keys themselves are not written.
                foreach (KeyValuePair<string, List<Highscore>> entry in globalScores)
                {
                    foreach (Highscore score in entry.Value)
                    {
                        writer.Write(score.Encode());
                    }
                }
            }
        }

        public void WriteLocalScores(Stream stream)
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                foreach (KeyValuePair<string, List<Highscore>> entry in localScores)
                {
                    foreach (Highscore score in entry.Value)
                    {
                        writer.Write(score.Encode());
                    }
                }
            }
        }

        /// <summary>
        /// Local scores are read first and then global scores. A missing file counts as success, so
        /// with no files the method returns true and the callback is never called.
        /// </summary>
        public bool LoadScores(AddScoreCallback addScoreCallback)
        {
            if (!HasValidStorageDevice)
            {
                return false;
            }

            this.addScoreCallback = addScoreCallback;

            readingLocalScores = true;
            if (saveDevice.FileExists(localScoresFile))
            {
                if (!saveDevice.Load(localScoresFile, ReadScores))
                {
                    return false;
                }
            }

            readingLocalScores = false;
            if (saveDevice.FileExists(globalScoresFile))
            {
                if (!saveDevice.Load(globalScoresFile, ReadScores))
                {
                    return false;
                }
            }

            return true;
        }

        public bool SaveScores(
            Dictionary<string, List<Highscore>> globalScores,
            Dictionary<string, List<Highscore>> localScores)
        {
            if (!HasValidStorageDevice)
            {
                return false;
            }

            // Kept in fields because the write callbacks receive only a stream. Global scores are
            // saved first, and if that save fails, the local scores are not written.
            this.globalScores = globalScores;
            this.localScores = localScores;
            if (!saveDevice.Save(globalScoresFile, WriteGlobalScores))
            {
                return false;
            }

            if (!saveDevice.Save(localScoresFile, WriteLocalScores))
            {
                return false;
            }

            return true;
        }

        private void LoadPlayerSettingsASAP(PlayerIndex player)
        {
            loadPlayerSettingsASAP[(int)player] = true;
        }

        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            // A player who signs out loses their own save device component. Their rejected flag is
            // reset and their settings go back to defaults.
            if (playerSaveDevices[(int)e.Gamer.PlayerIndex] != null)
            {
                components.Remove(playerSaveDevices[(int)e.Gamer.PlayerIndex]);
                playerSaveDevices[(int)e.Gamer.PlayerIndex] = null;
            }
            playerDeviceRejected[(int)e.Gamer.PlayerIndex] = false;
            playerSettings[(int)e.Gamer.PlayerIndex] = PlayerSavedSettings.Defaults();
        }

        // We want to make sure we can handle both cases where the settings file does and doesn't exist
        private void LoadPlayerSettings(PlayerIndex player)
        {
            // The main player's settings come from the shared device through LoadSettings, which
            // also reloads the game settings.
            if (player == mainPlayer)
            {
                LoadSettings();
                return;
            }

            if (!HasValidPlayerStorageDevice(player))
            {
                // use default settings instead of loading from save device
                playerSettings[(int)player] = PlayerSavedSettings.Defaults();
                return;
            }

            try
            {
                if (playerSaveDevices[(int)player].FileExists(playerSettingsFile))
                {
                    readingPlayer = player;
                    // The result of Load is not checked here, so a failed read leaves the previous
                    // entry in place.
                    playerSaveDevices[(int)player].Load(playerSettingsFile, ReadPlayerSettings);
                }
                else
                {

                    playerSettings[(int)player] = PlayerSavedSettings.Defaults();
                    return;
                }
            }
            catch (Exception)
            {
                playerSettings[(int)player] = PlayerSavedSettings.Defaults();
                return;
            }
        }

        public void SavePlayerSettings(PlayerIndex player)
        {
            // The main player's settings are saved only through SaveSettings. Nothing is saved for
            // a player whose device is missing or invalid.
            if (player == mainPlayer || !HasValidPlayerStorageDevice(player))
            {
                return;
            }

            try
            {
                writingPlayer = player;
                playerSaveDevices[(int)player].Save(playerSettingsFile, WritePlayerSettings);
            }
            catch (Exception)
            {
            }
        }

        #region HandlingDevice

        public bool HasValidStorageDevice
        {
            get { return ((SharedSaveDevice)saveDevice).HasValidStorageDevice; }
        }

        public void PromptForDevice(PlayerIndex mainPlayer)
        {
            this.mainPlayer = mainPlayer;
            ((SharedSaveDevice)saveDevice).PromptForDevice();
        }

        /// <summary>
        /// Any device already in this slot is first removed from the components and then replaced.
        /// The event handlers capture player, so each one updates only that slot.
        /// </summary>
        private void CreatePlayerDevice(PlayerIndex player, bool addCallbacks)
        {
            // have to create a save device for this player
            if (playerSaveDevices[(int)player] != null)
            {
                components.Remove(playerSaveDevices[(int)player]);
            }
            PlayerSaveDevice saveDevice = new PlayerSaveDevice(storageContainer, player);
            components.Add(saveDevice);
            if (addCallbacks)
            {
                saveDevice.DeviceSelected += delegate(object s, EventArgs e)
                {
                    LoadPlayerSettingsASAP(player);
                    playerDeviceRejected[(int)player] = false;
                };

                saveDevice.DeviceSelectorCanceled += delegate(object s, SaveDeviceEventArgs e)
                {
                    e.Response = SaveDeviceEventResponse.Nothing;
                    // When PlayerToPrompt is null, GetValueOrDefault gives PlayerIndex.One, so
                    // slot 0 is the one flagged.
                    playerDeviceRejected[(int)e.PlayerToPrompt.GetValueOrDefault()] = true;
                };

                saveDevice.DeviceDisconnected += delegate(object s, SaveDeviceEventArgs e)
                {
                    e.Response = SaveDeviceEventResponse.Nothing;
                    // Losing the device clears the rejected flag instead of setting it, and no new
                    // selection is forced.
                    playerDeviceRejected[(int)e.PlayerToPrompt.GetValueOrDefault()] = false;
                };
            }
            playerSaveDevices[(int)player] = saveDevice;
        }

        public void PromptForPlayerDevice(PlayerIndex player)
        {
            if (player == mainPlayer)
            {
                return;
            }
            
            if (playerSaveDevices[(int)player] == null)
            {
                CreatePlayerDevice(player,true);
            }
            // Shows the device selector for this slot only. Settings are loaded later, in Update,
            // after the DeviceSelected event fires.
            playerSaveDevices[(int)player].PromptForDevice();
        }

        public bool HasValidPlayerStorageDevice(PlayerIndex player)
        {
            if (player == mainPlayer)
            {
                return this.HasValidStorageDevice;
            }
            else if (playerSaveDevices[(int)player] == null)
            {
                return false;
            }
            else
            {
                return playerSaveDevices[(int)player].HasValidStorageDevice;
            }
        }

        #endregion
    }
}
