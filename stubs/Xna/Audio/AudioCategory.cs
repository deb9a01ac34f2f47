// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Audio.AudioCategory: keeps its volume in its engine.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// A named XACT category; its volume is stored in the engine under its name.
    /// </summary>
    public struct AudioCategory
    {
        private AudioEngine engine;
        private string name;

        internal AudioCategory(AudioEngine engine, string name)
        {
            this.engine = engine;
            this.name = name;
        }

        /// <summary>Gets the volume last set for this category (1 until set; stand-in only, for tests).</summary>
        public float Volume
        {
            get { return this.engine.GetVolume(this.name); }
        }

        /// <summary>Sets the volume of every sound in the category.</summary>
        public void SetVolume(float volume)
        {
            this.engine.SetVolume(this.name, volume);
        }
    }
}
