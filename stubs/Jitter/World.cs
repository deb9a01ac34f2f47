// Stand-in for Jitter 1 Jitter.World: its bodies and constraints are handed on to a Jitter2 world.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Jitter.Collision;
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace Jitter
{
    /// <summary>The physics world: Jitter2 steps it single-threaded.</summary>
    public class World
    {
        private readonly Jitter2.World world;
        private readonly List<RigidBody> bodies = new List<RigidBody>();
        private readonly List<Constraint> constraints = new List<Constraint>();
        private readonly ReadOnlyCollection<Constraint> readOnlyConstraints;

        /// <summary>Creates the world on a collision system; the four capacities are not needed.</summary>
        public World(CollisionSystem collision, int bodyCapacity, int constraintCapacity,
            int contactCapacity, int islandCapacity)
        {
            this.world = new Jitter2.World();
            this.readOnlyConstraints = new ReadOnlyCollection<Constraint>(this.constraints);
            collision.Attach(this.world);
        }

        /// <summary>The gravity applied to every dynamic body.</summary>
        public JVector Gravity
        {
            get { return Jitter2Math.ToJitter1(this.world.Gravity); }
            set { this.world.Gravity = Jitter2Math.ToJitter2(value); }
        }

        /// <summary>Whether bodies may fall asleep.</summary>
        public bool AllowDeactivation
        {
            get { return this.world.AllowDeactivation; }
            set { this.world.AllowDeactivation = value; }
        }

        /// <summary>The constraints in the world (a live, read-only view).</summary>
        public ReadOnlyCollection<Constraint> Constraints
        {
            get { return this.readOnlyConstraints; }
        }

        /// <summary>Sets the solver and relaxation iterations.</summary>
        public void SetIterations(int iterations, int smallIterations)
        {
            this.world.SolverIterations = new ValueTuple<int, int>(Math.Max(1, iterations), Math.Max(0, smallIterations));
        }

        /// <summary>Adds a body (null, or a body already here, is ignored).</summary>
        public void AddBody(RigidBody body)
        {
            if (body == null || this.bodies.Contains(body))
            {
                return;
            }
            this.bodies.Add(body);
            body.Attach(this.world);
            for (int i = 0; i < this.constraints.Count; i++)
            {
                this.constraints[i].Attach(this.world);
            }
        }

        /// <summary>Removes a body and the constraints on it; it keeps its last state. False if it was not here.</summary>
        public bool RemoveBody(RigidBody body)
        {
            if (body == null || !this.bodies.Remove(body))
            {
                return false;
            }
            for (int i = this.constraints.Count - 1; i >= 0; i--)
            {
                Constraint constraint = this.constraints[i];
                if (constraint.Body1 == body || constraint.Body2 == body)
                {
                    constraint.Detach(this.world);
                    this.constraints.RemoveAt(i);
                }
            }
            body.Detach(true);
            return true;
        }

        /// <summary>Adds a constraint; it acts once both of its bodies are in the world.</summary>
        public void AddConstraint(Constraint constraint)
        {
            if (constraint == null || this.constraints.Contains(constraint))
            {
                return;
            }
            this.constraints.Add(constraint);
            if (this.bodies.Contains(constraint.Body1) && this.bodies.Contains(constraint.Body2))
            {
                constraint.Attach(this.world);
            }
        }

        /// <summary>Removes a constraint; true if it was in the world.</summary>
        public bool RemoveConstraint(Constraint constraint)
        {
            if (constraint == null || !this.constraints.Remove(constraint))
            {
                return false;
            }
            constraint.Detach(this.world);
            return true;
        }

        /// <summary>Removes every body and constraint.</summary>
        public void Clear()
        {
            for (int i = 0; i < this.constraints.Count; i++)
            {
                this.constraints[i].Detach(this.world);
            }
            this.constraints.Clear();
            for (int i = 0; i < this.bodies.Count; i++)
            {
                this.bodies[i].Detach(false);
            }
            this.bodies.Clear();
            this.world.Clear();
        }

        /// <summary>
        /// Advances the world by dt seconds: pending forces act during this step and are cleared.
        /// Always single-threaded, so contacts are raised on the caller's thread in a fixed order.
        /// </summary>
        public void Step(float timestep, bool multithread)
        {
            if (!(timestep > 0f))
            {
                return;
            }
            for (int i = 0; i < this.bodies.Count; i++)
            {
                this.bodies[i].ApplyForce(timestep);
            }
            this.world.Step(timestep, false);
            for (int i = 0; i < this.bodies.Count; i++)
            {
                this.bodies[i].SyncActivity();
            }
        }
    }
}
