// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Audio.WaveBank: no sound; the file need not exist.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// An XACT wave bank.
    /// </summary>
    public class WaveBank
    {
        /// <summary>Loads a wave bank (.xwb) into the engine.</summary>
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }
    }
}
