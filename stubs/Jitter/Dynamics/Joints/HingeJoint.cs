// Stand-in for Jitter 1 Jitter.Dynamics.Joints.HingeJoint: only constructed by the project, never activated.
using Jitter.LinearMath;

namespace Jitter.Dynamics.Joints
{
    /// <summary>A hinge between two bodies; constructing it does not add anything to the world.</summary>
    public class HingeJoint
    {
        /// <summary>Describes a hinge at a world position about a world axis (inactive).</summary>
        public HingeJoint(World world, RigidBody body1, RigidBody body2, JVector position, JVector hingeAxis)
        {
        }
    }
}
