// Stand-in for the DPSF particle event manager: the events run on every particle every update.
using System.Collections.Generic;

namespace DPSF
{
    /// <summary>
    /// The per-particle events of a particle system.
    /// </summary>
    public class ParticleEventManager
    {
        private List<UpdateParticleDelegate> everyTimeEvents = new List<UpdateParticleDelegate>();

        internal ParticleEventManager()
        {
        }

        /// <summary>Adds an event that runs on every particle every update, after those already added.</summary>
        public void AddEveryTimeEvent(UpdateParticleDelegate particleEvent)
        {
            this.everyTimeEvents.Add(particleEvent);
        }

        /// <summary>Removes every event.</summary>
        public void RemoveAllEvents()
        {
            this.everyTimeEvents.Clear();
        }

        /// <summary>Runs the events on one particle, in the order they were added.</summary>
        internal void Run(DefaultPointSpriteParticle particle, float elapsedTimeInSeconds)
        {
            for (int i = 0; i < this.everyTimeEvents.Count; i++)
            {
                this.everyTimeEvents[i](particle, elapsedTimeInSeconds);
            }
        }
    }
}
