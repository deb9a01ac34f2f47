// Stand-in for Jitter 1 Jitter.Dynamics.Constraints.PointConstraint, made as a Jitter2 BallSocket.
using Jitter.LinearMath;
using J2BallSocket = Jitter2.Dynamics.Constraints.BallSocket;

namespace Jitter.Dynamics.Constraints
{
    /// <summary>Keeps a point on each body together (a ball socket).</summary>
    public class PointConstraint : Constraint
    {
        private JVector localAnchor1;
        private JVector localAnchor2;
        private float softness = -1f;

        /// <summary>Joins the bodies at a world-space anchor (taken at their current poses).</summary>
        public PointConstraint(RigidBody body1, RigidBody body2, JVector anchor)
            : base(body1, body2)
        {
            this.localAnchor1 = ToLocal(body1, anchor);
            this.localAnchor2 = ToLocal(body2, anchor);
        }

        /// <summary>The anchor on body 1, in body 1's space.</summary>
        public JVector LocalAnchor1
        {
            get { return this.localAnchor1; }
            set
            {
                this.localAnchor1 = value;
                if (this.Handle != null)
                {
                    ((J2BallSocket)this.Handle).Anchor1 = Jitter2Math.ToJitter2(ToWorld(this.Body1, value));
                }
            }
        }

        /// <summary>The anchor on body 2, in body 2's space.</summary>
        public JVector LocalAnchor2
        {
            get { return this.localAnchor2; }
            set
            {
                this.localAnchor2 = value;
                if (this.Handle != null)
                {
                    ((J2BallSocket)this.Handle).Anchor2 = Jitter2Math.ToJitter2(ToWorld(this.Body2, value));
                }
            }
        }

        /// <summary>How soft the joint is (Jitter2's softness; unset keeps Jitter2's default).</summary>
        public float Softness
        {
            get { return this.softness; }
            set
            {
                this.softness = value;
                if (this.Handle != null)
                {
                    ((J2BallSocket)this.Handle).Softness = value;
                }
            }
        }

        internal override Jitter2.Dynamics.Constraints.Constraint Create(Jitter2.World world)
        {
            J2BallSocket socket = world.CreateConstraint<J2BallSocket>(this.Body1.Handle, this.Body2.Handle);
            socket.Initialize(Jitter2Math.ToJitter2(ToWorld(this.Body1, this.localAnchor1)));
            socket.Anchor2 = Jitter2Math.ToJitter2(ToWorld(this.Body2, this.localAnchor2));
            if (this.softness >= 0f)
            {
                socket.Softness = this.softness;
            }
            return socket;
        }

        /// <summary>A body-space point in world space (row vectors: p * R + position).</summary>
        private static JVector ToWorld(RigidBody body, JVector local)
        {
            JMatrix r = body.Orientation;
            JVector p = body.Position;
            return new JVector(
                p.X + local.X * r.M11 + local.Y * r.M21 + local.Z * r.M31,
                p.Y + local.X * r.M12 + local.Y * r.M22 + local.Z * r.M32,
                p.Z + local.X * r.M13 + local.Y * r.M23 + local.Z * r.M33);
        }

        /// <summary>A world-space point in body space.</summary>
        private static JVector ToLocal(RigidBody body, JVector world)
        {
            JMatrix r = body.Orientation;
            JVector p = body.Position;
            float x = world.X - p.X;
            float y = world.Y - p.Y;
            float z = world.Z - p.Z;
            return new JVector(
                x * r.M11 + y * r.M12 + z * r.M13,
                x * r.M21 + y * r.M22 + z * r.M23,
                x * r.M31 + y * r.M32 + z * r.M33);
        }
    }
}
