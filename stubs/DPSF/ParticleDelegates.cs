// Stand-in for the DPSF particle function delegates: initialisation and per-frame events.
namespace DPSF
{
    /// <summary>Sets up a newly emitted particle.</summary>
    public delegate void InitializeParticleDelegate(DefaultPointSpriteParticle particle);

    /// <summary>Updates one particle for the elapsed time.</summary>
    public delegate void UpdateParticleDelegate(DefaultPointSpriteParticle particle, float elapsedTimeInSeconds);
}
