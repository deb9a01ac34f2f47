// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Audio.SoundBank: hands out silent cues; the file need not exist.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// An XACT sound bank; every cue name is accepted.
    /// </summary>
    public class SoundBank
    {
        /// <summary>Loads a sound bank (.xsb) into the engine.</summary>
        public SoundBank(AudioEngine audioEngine, string filename)
        {
        }

        /// <summary>Plays a new cue of that name, fire and forget.</summary>
        public void PlayCue(string name)
        {
            this.GetCue(name).Play();
        }

        /// <summary>Gets a new, not yet playing cue of that name.</summary>
        public Cue GetCue(string name)
        {
            return new Cue(name);
        }
    }
}
