// Stand-in for Jitter 1 Jitter.Collision.CollisionSystemSAP (Jitter2's dynamic tree does the broad phase).
namespace Jitter.Collision
{
    /// <summary>The collision system the game creates.</summary>
    public class CollisionSystemSAP : CollisionSystem
    {
        /// <summary>Creates the collision system.</summary>
        public CollisionSystemSAP()
        {
        }
    }
}
