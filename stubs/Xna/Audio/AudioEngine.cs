// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Audio.AudioEngine: no sound, categories keep their volume.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// The XACT engine; the settings file need not exist.
    /// </summary>
    public class AudioEngine
    {
        private Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

        /// <summary>Creates the engine for an XACT settings file (.xgs).</summary>
        public AudioEngine(string settingsFile)
        {
        }

        /// <summary>Does the engine's periodic work (nothing to do without sound).</summary>
        public void Update()
        {
        }

        /// <summary>Gets the named category; the same name always shares one volume.</summary>
        public AudioCategory GetCategory(string name)
        {
            return new AudioCategory(this, name);
        }

        internal float GetVolume(string name)
        {
            float volume;
            if (this.categoryVolumes.TryGetValue(name, out volume))
            {
                return volume;
            }

            return 1.0f;
        }

        internal void SetVolume(string name, float volume)
        {
            this.categoryVolumes[name] = volume;
        }
    }
}
