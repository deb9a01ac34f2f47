// Stand-in for Jitter 1 Jitter.Collision.CollisionDetectedHandler.
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace Jitter.Collision
{
    /// <summary>
    /// A contact: point1 lies on body1 and point2 on body2, the normal points from body2 to body1
    /// and penetration is the overlap depth (positive when overlapping).
    /// </summary>
    public delegate void CollisionDetectedHandler(RigidBody body1, RigidBody body2,
        JVector point1, JVector point2, JVector normal, float penetration);
}
