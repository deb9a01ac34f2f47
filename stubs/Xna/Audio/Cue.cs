// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Audio.Cue: no sound, keeps its name and play/pause/stop state.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// One playing instance of a sound bank cue. It plays until stopped; a paused cue still counts as playing.
    /// </summary>
    public class Cue
    {
        private string name;
        private bool isPlaying;
        private bool isPaused;

        internal Cue(string name)
        {
            this.name = name;
        }

        /// <summary>Gets the cue's name.</summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>Gets whether the cue has been played and not stopped.</summary>
        public bool IsPlaying
        {
            get { return this.isPlaying; }
        }

        /// <summary>Gets whether the cue is paused.</summary>
        public bool IsPaused
        {
            get { return this.isPaused; }
        }

        /// <summary>Starts the cue.</summary>
        public void Play()
        {
            this.isPlaying = true;
            this.isPaused = false;
        }

        /// <summary>Pauses a playing cue.</summary>
        public void Pause()
        {
            if (this.isPlaying)
            {
                this.isPaused = true;
            }
        }

        /// <summary>Resumes a paused cue.</summary>
        public void Resume()
        {
            this.isPaused = false;
        }

        /// <summary>Stops the cue.</summary>
        public void Stop(AudioStopOptions options)
        {
            this.isPlaying = false;
            this.isPaused = false;
        }

        /// <summary>Sets a cue variable (no sound: ignored).</summary>
        public void SetVariable(string name, float value)
        {
        }

        /// <summary>Positions the cue relative to the listener (no sound: ignored).</summary>
        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }
    }
}
