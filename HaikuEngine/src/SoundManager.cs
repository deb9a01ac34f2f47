/*
 * Wraps XACT audio behind one shared instance. LoadContent opens the engine, wave bank and sound
 * bank and must run first. Initialise3DAudio then sizes the fixed slot tables before any
 * positional or ambient call. Positional cues occupy numbered emitter slots, each pairing a cue
 * with an emitter and optional position and velocity callbacks, while ambient cues occupy
 * caller-chosen slots with one named variable fed by a callback. Update, called each frame, places
 * the listener, polls callbacks, frees slots whose cues have ended and then updates the engine,
 * and music moves between two cues.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Haiku.Engine
{
    public sealed class SoundManager
    {
        static readonly SoundManager instance = new SoundManager();

        private AudioEngine audioEngine;
        private WaveBank waveBank;
        private SoundBank soundBank;
        
        private AudioCategory musicCategory;
        private AudioCategory sfxCategory;
        private AudioCategory nonPositionalCategory;

        /// <summary>
        /// Two music slots let a new track start while the previous one carries out its authored
        /// stop.
        /// </summary>
        private const int NumMusicTracks = 2;
        private Cue[] musicCue = new Cue[NumMusicTracks];

        private AudioListener audioListener;

        private int max3DAudioEmitters;
        private int maxAmbientTracks;

        /// <summary>
        /// Parallel arrays indexed by emitter slot. A slot is free exactly when its cue entry is
        /// null.
        /// </summary>
        private AudioEmitter[] soundEmitters;
        private Cue[] cues;
        private GetSoundPositionCallback[] soundPositionCallbacks;
        private GetSoundVelocityCallback[] soundVelocityCallbacks;

        /// <summary>
        /// Parallel arrays indexed by ambient slot. Each name is the cue variable that receives its
        /// callback's value.
        /// </summary>
        private Cue[] ambientCues;
        private GetSoundVariableValueCallback[] ambientVariableCallbacks;
        private string[] ambientVariableNames;

        /// <summary>
        /// Indexed by a Volume's integer value, so only values 0 to 5 are valid. Entries above 1.0
        /// raise a category above its authored level.
        /// </summary>
        static float[] volumeToValue = new float[] { 0.0f, 0.33f, 0.66f, 1.0f, 2.0f, 3.66f };

        public static SoundManager Instance
        {
            get
            {
                return instance;
            }
        }

        private SoundManager()
        {
        }

        public void LoadContent(string contentRootDirectory)
        {
            LoadContent(contentRootDirectory, "PelreZo");
        }

        public void LoadContent(string contentRootDirectory, string xgsName)
        {
            // All three files are resolved under the title's install location. The engine is
            // created first because both banks are built against it.
            audioEngine = new AudioEngine(@System.IO.Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, contentRootDirectory + "/Sound/" + xgsName +".xgs"));
            waveBank = new WaveBank(audioEngine, @System.IO.Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, contentRootDirectory + @"/Sound/Wave Bank.xwb"));
            soundBank = new SoundBank(audioEngine, @System.IO.Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, contentRootDirectory + "/Sound/Sound Bank.xsb"));

            audioListener = new AudioListener();

            for (int i = 0; i < NumMusicTracks; ++i)
            {
                musicCue[i] = null;
            }

            musicCategory = audioEngine.GetCategory("Music");
            sfxCategory = audioEngine.GetCategory("Default");
            nonPositionalCategory = audioEngine.GetCategory("NonPositional");

            musicCategory.SetVolume(1.0f);
            sfxCategory.SetVolume(1.0f);
            nonPositionalCategory.SetVolume(1.0f);
        }

        /// <summary>
        /// Must run after LoadContent and before Update, positional PlayCue or PlayAmbience.
        /// Calling it again replaces every table, so earlier slot numbers no longer refer to their
        /// cues.
        /// </summary>
        public void Initialise3DAudio(int max3DAudioEmitters, int maxAmbientTracks)
        {
            this.max3DAudioEmitters = max3DAudioEmitters;
            this.maxAmbientTracks = maxAmbientTracks;

            soundEmitters = new AudioEmitter[max3DAudioEmitters];
            cues = new Cue[max3DAudioEmitters];
            soundPositionCallbacks = new GetSoundPositionCallback[max3DAudioEmitters];
            soundVelocityCallbacks = new GetSoundVelocityCallback[max3DAudioEmitters];

            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                soundEmitters[i] = new AudioEmitter();
                cues[i] = null;
                soundPositionCallbacks[i] = null;
                soundVelocityCallbacks[i] = null;
            }

            ambientCues = new Cue[maxAmbientTracks];
            ambientVariableCallbacks = new GetSoundVariableValueCallback[maxAmbientTracks];
            ambientVariableNames = new string[maxAmbientTracks];

            for (int i = 0; i < maxAmbientTracks; ++i)
            {
                ambientCues[i] = null;
                ambientVariableCallbacks[i] = null;
                ambientVariableNames[i] = null;
            }
        }

        public void Update(GameTime gameTime)
        {
            // Throws if no camera has been set on CameraManager, since CurrentCamera is used
            // without a null check.
            // The listener takes the camera's own axes, from the inverse of its view.
            Matrix cameraWorld = Matrix.Invert(CameraManager.Instance.CurrentCamera.View);
            Update(gameTime, CameraManager.Instance.CurrentCamera.Position, cameraWorld.Up, cameraWorld.Forward, CameraManager.Instance.CurrentCamera.Velocity);
        }

        public void Update(GameTime gameTime, Vector3 position, Vector3 up, Vector3 forward, Vector3 velocity)
        {
            audioListener.Position = position;
            audioListener.Up = up;
            audioListener.Forward = forward;
            audioListener.Velocity = velocity;

            // Each playing cue has its callbacks polled. A cue that has ended frees its slot and
            // drops its callbacks here.
            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                if (cues[i] != null)
                {
                    if (cues[i].IsPlaying)
                    {
                        if (soundPositionCallbacks[i] != null)
                        {
                            soundEmitters[i].Position = soundPositionCallbacks[i]();
                        }
                        if (soundVelocityCallbacks[i] != null)
                        {
                            soundEmitters[i].Velocity = soundVelocityCallbacks[i]();

                            // Speed is rewritten only when a velocity callback exists; otherwise
                            // the value set by PlayCue stays.
                            cues[i].SetVariable("Speed", soundEmitters[i].Velocity.Length());
                        }

                        // Apply3D runs every frame so the cue follows the latest listener position
                        // even when neither callback is set.
                        cues[i].Apply3D(audioListener, soundEmitters[i]);
                    }
                    else
                    {
                        cues[i] = null;
                        soundPositionCallbacks[i] = null;
                        soundVelocityCallbacks[i] = null;
                    }
                }
            }

            for (int i = 0; i < maxAmbientTracks; ++i)
            {
                if (ambientCues[i] != null)
                {
                    if (ambientCues[i].IsPlaying)
                    {
                        if (ambientVariableCallbacks[i] != null)
                        {
                            var val = ambientVariableCallbacks[i]();

                            // The value goes to whichever cue variable PlayAmbience named for this
                            // slot.
                            ambientCues[i].SetVariable(ambientVariableNames[i], val);
                        }
                    }
                    else
                    {
                        ambientCues[i] = null;
                        ambientVariableCallbacks[i] = null;
                        ambientVariableNames[i] = null;
                    }
                }
            }

            // The engine update runs last so it picks up this frame's listener, emitter and
            // variable changes together.
            audioEngine.Update();
        }

        /// <summary>
        /// Fire-and-forget: this cue takes no slot, so IsCuePlaying, StopCue and the pause and
        /// resume methods never reach it.
        /// </summary>
        public void PlayCue(string cueName)
        {
            soundBank.PlayCue(cueName);
        }

        /// <summary>
        /// These shorter overloads fill a missing velocity with zero and missing callbacks with
        /// null.
        /// </summary>
        public int PlayCue(string cueName, Vector3 position)
        {
            return PlayCue(cueName, position, Vector3.Zero);
        }

        public int PlayCue(string cueName, Vector3 position, Vector3 velocity)
        {
            return PlayCue(cueName, position, velocity, null, null);
        }

        public int PlayCue(string cueName, Vector3 position, Vector3 velocity, GetSoundPositionCallback positionCallback)
        {
            return PlayCue(cueName, position, velocity, positionCallback, null);
        }

        public int PlayCue(string cueName, Vector3 position, Vector3 velocity, GetSoundPositionCallback positionCallback, GetSoundVelocityCallback velocityCallback)
        {
            // The first free slot wins. If every one of the max3DAudioEmitters slots holds a cue,
            // nothing plays and the result is -1.
            int emitterIndex = -1;
            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                if (cues[i] == null)
                {
                    emitterIndex = i;
                    break;
                }
            }

            if (emitterIndex == -1)
            {
                return -1;
            }

            cues[emitterIndex] = soundBank.GetCue(cueName);
            soundPositionCallbacks[emitterIndex] = positionCallback;
            soundVelocityCallbacks[emitterIndex] = velocityCallback;
            soundEmitters[emitterIndex].Position = position;
            soundEmitters[emitterIndex].Velocity = velocity;

            // Speed and 3D placement are applied before Play so the cue starts at the given spot.
            // The returned index lets the caller query or stop this cue later.
            cues[emitterIndex].SetVariable("Speed", velocity.Length());

            cues[emitterIndex].Apply3D(audioListener, soundEmitters[emitterIndex]);
            cues[emitterIndex].Play();

            return emitterIndex;
        }


        /// <summary>
        /// The caller picks ambientIndex. Any cue already in that slot is replaced in the table but
        /// not stopped here.
        /// </summary>
        public void PlayAmbience(int ambientIndex, string cueName, string variableName, GetSoundVariableValueCallback variableCallback, float variableStartValue)
        {
            ambientCues[ambientIndex] = soundBank.GetCue(cueName);
            ambientVariableCallbacks[ambientIndex] = variableCallback;
            ambientVariableNames[ambientIndex] = variableName;

            ambientCues[ambientIndex].SetVariable(ambientVariableNames[ambientIndex], variableStartValue);

            ambientCues[ambientIndex].Play();
        }

        public bool IsCuePlaying(string cueName)
        {
            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                if (cues[i] != null && cues[i].Name == cueName && cues[i].IsPlaying == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// cueIndex must lie within 0 to max3DAudioEmitters - 1. A slot that Update has freed
        /// returns false.
        /// </summary>
        public bool IsCuePlaying(int cueIndex)
        {
            if (cues[cueIndex] != null && cues[cueIndex].IsPlaying == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Music cues are left alone here; PauseMusic handles them separately.
        /// </summary>
        public void PauseAllCues()
        {
            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                if (cues[i] != null && cues[i].IsPlaying == true)
                {
                    cues[i].Pause();
                }
            }

            for (int i = 0; i < maxAmbientTracks; ++i)
            {
                if (ambientCues[i] != null && ambientCues[i].IsPlaying == true)
                {
                    ambientCues[i].Pause();
                }
            }
        }

        public void ResumeAllCues()
        {
            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                if (cues[i] != null && cues[i].IsPlaying == true && cues[i].IsPaused == true)
                {
                    cues[i].Resume();
                }
            }

            for (int i = 0; i < maxAmbientTracks; ++i)
            {
                if (ambientCues[i] != null && ambientCues[i].IsPlaying == true && ambientCues[i].IsPaused == true)
                {
                    ambientCues[i].Resume();
                }
            }
        }

        /// <summary>
        /// Stops the cue as authored but keeps its slot. The slot is only freed once Update sees
        /// the cue is no longer playing, so PlayCue can't reuse it at once.
        /// </summary>
        public void StopCue(int index)
        {
            if (cues[index] != null)
            {
                cues[index].Stop(AudioStopOptions.AsAuthored);
            }
        }

        public void StopCue(string name)
        {
            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                if (cues[i] != null && cues[i].Name == name)
                {
                    StopCue(i);
                }
            }
        }

        /// <summary>
        /// Unlike StopCue, this cuts the sound at once and frees every slot whose cue has this name
        /// in the same call.
        /// </summary>
        public void StopCueNow(string name)
        {
            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                if (cues[i] != null && cues[i].Name == name)
                {
                    cues[i].Stop(AudioStopOptions.Immediate);
                    cues[i] = null;
                    soundPositionCallbacks[i] = null;
                    soundVelocityCallbacks[i] = null;
                }
            }
        }

        public void StopAllCuesNow()
        {
            for (int i = 0; i < max3DAudioEmitters; ++i)
            {
                if (cues[i] != null)
                {
                    cues[i].Stop(AudioStopOptions.Immediate);
                    cues[i] = null;
                    soundPositionCallbacks[i] = null;
                    soundVelocityCallbacks[i] = null;
                }
            }
        }

        /// <summary>
        /// Every ambient slot is stopped immediately and cleared, so PlayAmbience can refill any
        /// index.
        /// </summary>
        public void StopAmbience()
        {
            for (int i = 0; i < maxAmbientTracks; ++i)
            {
                if (ambientCues[i] != null)
                {
                    ambientCues[i].Stop(AudioStopOptions.Immediate);
                    ambientCues[i] = null;
                    ambientVariableCallbacks[i] = null;
                    ambientVariableNames[i] = null;
                }
            }
        }

        public void EmptyGarbage()
        {
        }

        /// <summary>
        /// Stops each playing music cue as authored and loads the new one into the last idle slot
        /// found. If slot 0 plays and slot 1 is empty, the new cue goes to slot 1, and if neither
        /// plays it also goes to slot 1. If both play, musicIndex stays 0 and slot 0's cue is
        /// replaced.
        /// </summary>
        public void PlayMusic(string cueName)
        {
            int musicIndex = 0;
            for (int i = 0; i < NumMusicTracks; ++i)
            {
                if (musicCue[i] != null && musicCue[i].IsPlaying == true)
                {
                    musicCue[i].Stop(AudioStopOptions.AsAuthored);
                    continue;
                }

                musicIndex = i;
            }


            musicCue[musicIndex] = soundBank.GetCue(cueName);

            if (musicCue[musicIndex] != null)
            {
                musicCue[musicIndex].Play();
            }
        }

        public void StopMusic()
        {
            for (int i = 0; i < NumMusicTracks; ++i)
            {
                if (musicCue[i] != null && musicCue[i].IsPlaying == true)
                {
                    musicCue[i].Stop(AudioStopOptions.AsAuthored);
                    continue;
                }
            }

        }

        public void PauseMusic()
        {
            for (int i = 0; i < NumMusicTracks; ++i)
            {
                if (musicCue[i] != null && musicCue[i].IsPlaying == true)
                {
                    musicCue[i].Pause();
                    continue;
                }
            }
        }

        /// <summary>
        /// Only a cue that is both playing and paused is resumed, which is the same test
        /// ResumeAllCues uses.
        /// </summary>
        public void ResumeMusic()
        {
            for (int i = 0; i < NumMusicTracks; ++i)
            {
                if (musicCue[i] != null)
                {
                    if (musicCue[i].IsPlaying == true && musicCue[i].IsPaused == true)
                    {
                        musicCue[i].Resume();
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Both effect categories get the same level. For example, a Volume whose integer value is
        /// 2 sets them to 0.66.
        /// </summary>
        public void SetSoundVolume(Volume soundVolume)
        {
            sfxCategory.SetVolume(volumeToValue[(int)soundVolume]);
            nonPositionalCategory.SetVolume(volumeToValue[(int)soundVolume]);
        }

        public void SetMusicVolume(Volume musicVolume)
        {
            musicCategory.SetVolume(volumeToValue[(int)musicVolume]);
        }
    }
}
