// Stand-in for DPSF IDPSFParticleSystem: what the particle system manager sees of a system.
using Microsoft.Xna.Framework;

namespace DPSF
{
    /// <summary>
    /// A particle system as the manager sees it.
    /// </summary>
    public interface IDPSFParticleSystem
    {
        /// <summary>Gets whether the system is drawn.</summary>
        bool Visible { get; }

        /// <summary>Draws the system's particles.</summary>
        void Draw();

        /// <summary>Removes every active particle.</summary>
        void RemoveAllParticles();

        /// <summary>Sets the matrices the particles are drawn with.</summary>
        void SetWorldViewProjectionMatrices(Matrix world, Matrix view, Matrix projection);
    }
}
