// Stand-in for Jitter 1 Jitter.Dynamics.Constraint: a link between two bodies, made as a Jitter2 constraint.
namespace Jitter.Dynamics
{
    /// <summary>The base of constraints between two bodies.</summary>
    public abstract class Constraint
    {
        private readonly RigidBody body1;
        private readonly RigidBody body2;
        private Jitter2.Dynamics.Constraints.Constraint handle;

        /// <summary>Links two bodies.</summary>
        protected Constraint(RigidBody body1, RigidBody body2)
        {
            this.body1 = body1;
            this.body2 = body2;
        }

        /// <summary>The first body.</summary>
        public RigidBody Body1
        {
            get { return this.body1; }
        }

        /// <summary>The second body.</summary>
        public RigidBody Body2
        {
            get { return this.body2; }
        }

        /// <summary>The Jitter2 constraint while both bodies are in the world, else null.</summary>
        internal Jitter2.Dynamics.Constraints.Constraint Handle
        {
            get { return this.handle; }
        }

        /// <summary>Makes the Jitter2 constraint once both bodies have Jitter2 bodies.</summary>
        internal void Attach(Jitter2.World world)
        {
            if (this.handle == null && this.body1.Handle != null && this.body2.Handle != null)
            {
                this.handle = Create(world);
            }
        }

        /// <summary>Removes the Jitter2 constraint, if any.</summary>
        internal void Detach(Jitter2.World world)
        {
            if (this.handle != null && this.handle.IsValid)
            {
                world.Remove(this.handle);
            }
            this.handle = null;
        }

        /// <summary>Creates the Jitter2 constraint between the two bodies' Jitter2 bodies.</summary>
        internal abstract Jitter2.Dynamics.Constraints.Constraint Create(Jitter2.World world);
    }
}
