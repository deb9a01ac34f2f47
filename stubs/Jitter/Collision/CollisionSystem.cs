// Stand-in for Jitter 1 Jitter.Collision.CollisionSystem: contacts and ray casts come from Jitter2.
using Jitter.Dynamics;
using Jitter.LinearMath;
using J2Proxy = Jitter2.Collision.IDynamicTreeProxy;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;
using J2Tree = Jitter2.Collision.DynamicTree;
using J2Vector = Jitter2.LinearMath.JVector;

namespace Jitter.Collision
{
    /// <summary>
    /// The collision side of a world: raises CollisionDetected for every contact Jitter2 finds
    /// and casts rays through the world's dynamic tree.
    /// </summary>
    public abstract class CollisionSystem
    {
        private readonly ContactFilter filter;
        private readonly J2Tree.RayCastFilterPre rayPreFilter;
        private readonly J2Tree.RayCastFilterPost rayPostFilter;
        private Jitter2.World world;
        private RaycastCallback rayCallback;

        /// <summary>Raised for every contact found during a step.</summary>
        public event CollisionDetectedHandler CollisionDetected;

        /// <summary>Creates the collision system; a World attaches it.</summary>
        protected CollisionSystem()
        {
            this.filter = new ContactFilter(this);
            this.rayPreFilter = new J2Tree.RayCastFilterPre(RayPreFilter);
            this.rayPostFilter = new J2Tree.RayCastFilterPost(RayPostFilter);
        }

        /// <summary>
        /// Casts a ray from origin along delta (the whole ray, not a direction). Returns the nearest
        /// hit that the callback accepts (null callback: any), its normal and its fraction of delta.
        /// </summary>
        public bool Raycast(JVector rayOrigin, JVector rayDelta, RaycastCallback raycast,
            out RigidBody body, out JVector normal, out float fraction)
        {
            body = null;
            normal = JVector.Zero;
            fraction = 0f;
            if (this.world == null)
            {
                return false;
            }

            this.rayCallback = raycast;
            J2Proxy proxy;
            J2Vector hitNormal;
            float lambda;
            bool hit = this.world.DynamicTree.RayCast(Jitter2Math.ToJitter2(rayOrigin),
                Jitter2Math.ToJitter2(rayDelta), 1f, this.rayPreFilter, this.rayPostFilter,
                out proxy, out hitNormal, out lambda);
            this.rayCallback = null;
            if (!hit)
            {
                return false;
            }

            body = BodyOf(proxy);
            normal = Jitter2Math.ToJitter1(hitNormal);
            fraction = lambda;
            return true;
        }

        /// <summary>Hands the Jitter2 world over and installs the contact filter on it.</summary>
        internal void Attach(Jitter2.World world)
        {
            this.world = world;
            world.NarrowPhaseFilter = this.filter;
        }

        /// <summary>The stand-in body that owns a Jitter2 proxy, or null.</summary>
        private static RigidBody BodyOf(J2Proxy proxy)
        {
            J2Shape shape = proxy as J2Shape;
            if (shape == null || shape.RigidBody == null)
            {
                return null;
            }
            return shape.RigidBody.Tag as RigidBody;
        }

        private bool RayPreFilter(J2Proxy proxy)
        {
            return BodyOf(proxy) != null;
        }

        private bool RayPostFilter(J2Tree.RayCastResult result)
        {
            if (this.rayCallback == null)
            {
                return true;
            }
            return this.rayCallback(BodyOf(result.Entity), Jitter2Math.ToJitter1(result.Normal), result.Lambda);
        }

        /// <summary>
        /// Called by Jitter2 for each contact: drops pairs that ignore each other, lets Jitter2's
        /// triangle edge filter smooth mesh contacts, then raises CollisionDetected.
        /// </summary>
        private sealed class ContactFilter : Jitter2.Collision.INarrowPhaseFilter
        {
            private readonly CollisionSystem owner;
            private readonly Jitter2.Collision.TriangleEdgeCollisionFilter edgeFilter =
                new Jitter2.Collision.TriangleEdgeCollisionFilter();

            public ContactFilter(CollisionSystem owner)
            {
                this.owner = owner;
            }

            public bool Filter(J2Shape shapeA, J2Shape shapeB, ref J2Vector pointA, ref J2Vector pointB,
                ref J2Vector normal, ref float penetration)
            {
                RigidBody bodyA = shapeA.RigidBody.Tag as RigidBody;
                RigidBody bodyB = shapeB.RigidBody.Tag as RigidBody;
                if (bodyA != null && bodyB != null && (bodyA.IgnoreBody == bodyB || bodyB.IgnoreBody == bodyA))
                {
                    return false;
                }
                // The depth is reported as Jitter2 found it: the edge filter may zero it while it smooths the normal.
                float depth = penetration;
                if (!this.edgeFilter.Filter(shapeA, shapeB, ref pointA, ref pointB, ref normal, ref penetration))
                {
                    return false;
                }

                // Jitter2's normal pushes B along it, so B is Jitter 1's body1 (normal from body2 to body1).
                CollisionDetectedHandler handler = this.owner.CollisionDetected;
                if (handler != null && bodyA != null && bodyB != null)
                {
                    handler(bodyB, bodyA, Jitter2Math.ToJitter1(pointB), Jitter2Math.ToJitter1(pointA),
                        Jitter2Math.ToJitter1(normal), depth);
                }
                return true;
            }
        }
    }
}
