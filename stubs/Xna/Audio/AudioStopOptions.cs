// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Audio.AudioStopOptions.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// How a cue stops.
    /// </summary>
    public enum AudioStopOptions
    {
        /// <summary>Stops as the sound designer authored it (release, fade).</summary>
        AsAuthored,
        /// <summary>Stops at once.</summary>
        Immediate,
    }
}
