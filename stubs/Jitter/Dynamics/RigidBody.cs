// Stand-in for Jitter 1 Jitter.Dynamics.RigidBody: keeps its state out of a world, a Jitter2 body inside one.
using System;
using System.Collections.Generic;
using Jitter.Collision.Shapes;
using Jitter.LinearMath;
using J2Body = Jitter2.Dynamics.RigidBody;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;

namespace Jitter.Dynamics
{
    /// <summary>
    /// A body. Out of a world it keeps its own state; while in a world every property reads and
    /// writes the Jitter2 body made for it. Bodies are compared by reference.
    /// </summary>
    public class RigidBody
    {
        private readonly Shape shape;
        private JVector position;
        private JMatrix orientation = JMatrix.Identity;
        private JVector linearVelocity;
        private JVector angularVelocity;
        private JVector force;
        private float mass;
        private bool isStatic;
        private bool isActive = true;
        private bool allowDeactivation = true;
        private float friction = 0.2f;
        private float restitution;
        private object tag;
        private RigidBody ignoreBody;
        private J2Body handle;

        /// <summary>Creates a dynamic body of the shape, with the shape's mass at unit density.</summary>
        public RigidBody(Shape shape)
        {
            this.shape = shape;
            this.mass = shape.ComputeMass();
        }

        /// <summary>The position of the body's origin.</summary>
        public JVector Position
        {
            get { return this.handle != null ? Jitter2Math.ToJitter1(this.handle.Position) : this.position; }
            set
            {
                this.position = value;
                if (this.handle != null)
                {
                    this.handle.Position = Jitter2Math.ToJitter2(value);
                }
            }
        }

        /// <summary>The rotation (rows are the body's axes, as XNA's Matrix).</summary>
        public JMatrix Orientation
        {
            get { return this.handle != null ? Jitter2Math.FromQuaternion(this.handle.Orientation) : this.orientation; }
            set
            {
                this.orientation = value;
                if (this.handle != null)
                {
                    this.handle.Orientation = Jitter2Math.ToQuaternion(value);
                }
            }
        }

        /// <summary>The linear velocity (ignored while static).</summary>
        public JVector LinearVelocity
        {
            get { return this.handle != null ? Jitter2Math.ToJitter1(this.handle.Velocity) : this.linearVelocity; }
            set
            {
                this.linearVelocity = value;
                if (this.handle != null && !this.isStatic)
                {
                    this.handle.Velocity = Jitter2Math.ToJitter2(value);
                }
            }
        }

        /// <summary>The angular velocity (ignored while static).</summary>
        public JVector AngularVelocity
        {
            get { return this.handle != null ? Jitter2Math.ToJitter1(this.handle.AngularVelocity) : this.angularVelocity; }
            set
            {
                this.angularVelocity = value;
                if (this.handle != null && !this.isStatic)
                {
                    this.handle.AngularVelocity = Jitter2Math.ToJitter2(value);
                }
            }
        }

        /// <summary>The mass; setting it scales the shape's inertia to match.</summary>
        public float Mass
        {
            get { return this.mass; }
            set
            {
                this.mass = value;
                if (this.handle != null && !this.shape.IsMesh)
                {
                    this.handle.SetMassInertia(value);
                }
            }
        }

        /// <summary>A static body never moves (Jitter2's static motion type).</summary>
        public bool IsStatic
        {
            get { return this.isStatic; }
            set
            {
                this.isStatic = value;
                if (this.handle != null)
                {
                    ApplyMotion();
                }
            }
        }

        /// <summary>False while the body sleeps; the world updates it after each step.</summary>
        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                this.isActive = value;
                if (this.handle != null && !this.isStatic)
                {
                    this.handle.SetActivationState(value);
                }
            }
        }

        /// <summary>Whether the body may fall asleep when it comes to rest.</summary>
        public bool AllowDeactivation
        {
            get { return this.allowDeactivation; }
            set
            {
                this.allowDeactivation = value;
                if (this.handle != null)
                {
                    ApplyDeactivation();
                }
            }
        }

        /// <summary>The friction coefficient (0 or more).</summary>
        public float Friction
        {
            get { return this.friction; }
            set
            {
                this.friction = value;
                if (this.handle != null)
                {
                    this.handle.Friction = value;
                }
            }
        }

        /// <summary>The restitution (0 to 1).</summary>
        public float Restitution
        {
            get { return this.restitution; }
            set
            {
                this.restitution = value;
                if (this.handle != null)
                {
                    this.handle.Restitution = value;
                }
            }
        }

        /// <summary>The caller's data (the game stores a boxed int).</summary>
        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        /// <summary>A body this one never collides with (null: none).</summary>
        public RigidBody IgnoreBody
        {
            get { return this.ignoreBody; }
            set { this.ignoreBody = value; }
        }

        /// <summary>Adds a force that acts during the next world step, then is cleared.</summary>
        public void AddForce(JVector force)
        {
            this.force = this.force + force;
        }

        /// <summary>The Jitter2 body while in a world, else null.</summary>
        internal J2Body Handle
        {
            get { return this.handle; }
        }

        /// <summary>Makes the Jitter2 body in the given world from this body's state.</summary>
        internal void Attach(Jitter2.World world)
        {
            this.handle = world.CreateRigidBody();
            this.handle.Tag = this;
            ApplyMotion();
            this.handle.Position = Jitter2Math.ToJitter2(this.position);
            this.handle.Orientation = Jitter2Math.ToQuaternion(this.orientation);

            List<J2Shape> shapes = new List<J2Shape>();
            this.shape.CreateShapes(shapes);
            this.handle.AddShapes(shapes, Jitter2.Dynamics.MassInertiaUpdateMode.Preserve);
            if (!this.shape.IsMesh)
            {
                this.handle.SetMassInertia(this.mass);
            }

            this.handle.Friction = this.friction;
            this.handle.Restitution = this.restitution;
            ApplyDeactivation();
            if (!this.isStatic)
            {
                this.handle.Velocity = Jitter2Math.ToJitter2(this.linearVelocity);
                this.handle.AngularVelocity = Jitter2Math.ToJitter2(this.angularVelocity);
                this.handle.SetActivationState(this.isActive);
            }
        }

        /// <summary>Keeps the Jitter2 body's state and takes it out of its world.</summary>
        internal void Detach(bool removeFromWorld)
        {
            this.position = Jitter2Math.ToJitter1(this.handle.Position);
            this.orientation = Jitter2Math.FromQuaternion(this.handle.Orientation);
            if (!this.isStatic)
            {
                this.linearVelocity = Jitter2Math.ToJitter1(this.handle.Velocity);
                this.angularVelocity = Jitter2Math.ToJitter1(this.handle.AngularVelocity);
            }
            if (removeFromWorld)
            {
                this.handle.World.Remove(this.handle);
            }
            this.handle = null;
        }

        /// <summary>Turns the pending force into velocity over dt (Jitter 1 timing) and clears it.</summary>
        internal void ApplyForce(float dt)
        {
            if (this.handle != null && !this.isStatic && this.isActive && this.force.LengthSquared() > 0f)
            {
                this.LinearVelocity = this.LinearVelocity + this.force * (dt / this.mass);
            }
            this.force = JVector.Zero;
        }

        /// <summary>Reads back whether Jitter2 put the body to sleep.</summary>
        internal void SyncActivity()
        {
            if (this.handle != null && !this.isStatic)
            {
                this.isActive = this.handle.IsActive;
            }
        }

        private void ApplyMotion()
        {
            this.handle.MotionType = this.isStatic
                ? Jitter2.Dynamics.MotionType.Static
                : Jitter2.Dynamics.MotionType.Dynamic;
            if (!this.isStatic)
            {
                this.handle.SetActivationState(this.isActive);
            }
        }

        private void ApplyDeactivation()
        {
            // A day stands for "never" (Jitter2 has no per-body switch).
            this.handle.DeactivationTime = this.allowDeactivation ? TimeSpan.FromSeconds(1) : TimeSpan.FromDays(1);
        }
    }
}
