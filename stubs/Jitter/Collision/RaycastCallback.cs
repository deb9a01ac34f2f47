// Stand-in for Jitter 1 Jitter.Collision.RaycastCallback.
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace Jitter.Collision
{
    /// <summary>Decides whether a ray hit on a body counts (true) or is skipped (false).</summary>
    public delegate bool RaycastCallback(RigidBody body, JVector normal, float fraction);
}
