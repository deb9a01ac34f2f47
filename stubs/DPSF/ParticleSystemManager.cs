// Stand-in for DPSF ParticleSystemManager: keeps the added particle systems.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DPSF
{
    /// <summary>
    /// Keeps a list of particle systems.
    /// </summary>
    public class ParticleSystemManager
    {
        private List<IDPSFParticleSystem> particleSystems = new List<IDPSFParticleSystem>();

        /// <summary>Makes an empty manager.</summary>
        public ParticleSystemManager()
        {
        }

        /// <summary>Gets the managed systems, in the order they were added.</summary>
        public List<IDPSFParticleSystem> ParticleSystems
        {
            get { return this.particleSystems; }
        }

        /// <summary>Adds a system.</summary>
        public void AddParticleSystem(IDPSFParticleSystem particleSystem)
        {
            this.particleSystems.Add(particleSystem);
        }

        /// <summary>Removes a system.</summary>
        public void RemoveParticleSystem(IDPSFParticleSystem particleSystem)
        {
            this.particleSystems.Remove(particleSystem);
        }

        /// <summary>Sets the drawing matrices of every system.</summary>
        public void SetWorldViewProjectionMatricesForAllParticleSystems(Matrix world, Matrix view, Matrix projection)
        {
            for (int i = 0; i < this.particleSystems.Count; i++)
            {
                this.particleSystems[i].SetWorldViewProjectionMatrices(world, view, projection);
            }
        }
    }
}
