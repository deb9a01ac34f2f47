using System;
using System.Collections.Generic;
using Haiku.Engine;
using HeightMapShared;
using Jitter.Dynamics;
using Jitter.Dynamics.Constraints;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// The collision manager's terrain, contacts, ray casts and constraints. Each test starts and ends
    /// with an empty physics world.
    /// </summary>
    public class CollisionTests : IDisposable
    {
        const int TerrainTag = 1;

        public CollisionTests()
        {
            CollisionManager.Instance.RemoveTerrainCollision();
        }

        public void Dispose()
        {
            CollisionManager.Instance.RemoveTerrainCollision();
        }

        /// <summary>
        /// Builds terrain from a 4 x 3 heightmap, 10 units apart along X and 20 along Z, starting at (-15, 40).
        /// The cell between samples x 1..2 and z 1..2 is a flat plateau at height 6; the lowest height is 0.
        /// </summary>
        static void CreateTerrain()
        {
            HeightMap heightMap = new HeightMap();
            heightMap.xLength = 4;
            heightMap.zLength = 3;
            heightMap.xScale = 10;
            heightMap.zScale = 20;
            heightMap.xOffset = -15;
            heightMap.zOffset = 40;
            heightMap.heights = new float[] { 0, 1, 2, 3, 4, 6, 6, 5, 7, 6, 6, 8 };
            Model model = new ContentManager(new GameServiceContainer()).Load<Model>("NoSuchTerrain");
            model.Tag = heightMap;
            CollisionManager.Instance.CreateTerrainCollision(model, new List<InstanceContainer>(), new List<HeightMap>(),
                Matrix.Identity, TerrainTag);
        }

        [Fact]
        public void HeightmapTerrainGivesTheHeightAboveTheNearestSampleOrAboveTheLowestOutsideTheGrid()
        {
            CreateTerrain();

            // Nearest sample x 3, z 1 (height 5).
            Assert.Equal(15f, CollisionManager.Instance.GetVerticalDistanceToTerrain(new Vector3(16, 20, 64)), 3);
            // Nearest sample x 1, z 2 (height 6).
            Assert.Equal(14f, CollisionManager.Instance.GetVerticalDistanceToTerrain(new Vector3(-4, 20, 83)), 3);
            // Past the last X sample, and before the first Z sample.
            Assert.Equal(20f, CollisionManager.Instance.GetVerticalDistanceToTerrain(new Vector3(30, 20, 64)), 3);
            Assert.Equal(20f, CollisionManager.Instance.GetVerticalDistanceToTerrain(new Vector3(-4, 20, 25)), 3);
        }

        [Fact]
        public void SphereSunkIntoTheTerrainTouchesItAndIsPushedOut()
        {
            CreateTerrain();
            RigidBody sphere = CollisionManager.Instance.CreateSphereRigidBody(1);
            sphere.Tag = 3;
            // Half a unit deep in the plateau, away from its cell's diagonal.
            sphere.Position = new JVector(-2, 6.5f, 66);
            // The sphere's contacts: with the terrain, the normal from body2 to body1 (up from the terrain
            // to the sphere), and the deepest penetration; any other counts as wrong.
            int wrongContacts = 0;
            float deepest = 0;
            Jitter.Collision.CollisionDetectedHandler handler = delegate(RigidBody body1, RigidBody body2,
                JVector point1, JVector point2, JVector normal, float penetration)
            {
                if (body1 != sphere && body2 != sphere)
                {
                    return;
                }
                RigidBody other = body1 == sphere ? body2 : body1;
                float up = body1 == sphere ? normal.Y : -normal.Y;
                if ((int)other.Tag != TerrainTag || up < 0.9f)
                {
                    wrongContacts++;
                }
                deepest = Math.Max(deepest, penetration);
            };
            CollisionManager.Instance.Collision.CollisionDetected += handler;
            try
            {
                for (int i = 0; i < 30; i++)
                {
                    CollisionManager.Instance.Update(1f / 60f);
                }
            }
            finally
            {
                CollisionManager.Instance.Collision.CollisionDetected -= handler;
            }

            Assert.Equal(0, wrongContacts);
            Assert.Equal(0.5f, deepest, 2);
            Assert.True(sphere.Position.Y > 6.9f && sphere.Position.Y < 7.5f, "sphere Y " + sphere.Position.Y);
            Assert.Equal(-2f, sphere.Position.X, 1);
            Assert.Equal(66f, sphere.Position.Z, 1);
        }

        [Fact]
        public void RayCastGivesTheFractionToTheFirstBodyNotIgnored()
        {
            RigidBody near = CollisionManager.Instance.CreateCubeRigidBody(2);
            near.Position = new JVector(10, 0, 0);
            RigidBody far = CollisionManager.Instance.CreateCubeRigidBody(2);
            far.Position = new JVector(20, 0, 0);

            Assert.Equal(0.09f, CollisionManager.Instance.RayCast(Vector3.Zero, Vector3.Right, 100, null), 3);
            Assert.Equal(0.19f, CollisionManager.Instance.RayCast(Vector3.Zero, Vector3.Right, 100, near), 3);
            Assert.Equal(1f, CollisionManager.Instance.RayCast(Vector3.Zero, Vector3.UnitY, 100, null), 3);
        }

        [Fact]
        public void BodiesAreConstrainedInEitherOrderWhileTheirPointConstraintIsInTheWorld()
        {
            RigidBody glider = CollisionManager.Instance.CreateCubeRigidBody(1);
            RigidBody crate = CollisionManager.Instance.CreateCubeRigidBody(1);
            crate.Position = new JVector(0, -2, 0);
            RigidBody other = CollisionManager.Instance.CreateCubeRigidBody(1);
            PointConstraint rope = new PointConstraint(glider, crate, new JVector(0, -1, 0));

            CollisionManager.Instance.AddConstraint(rope);
            Assert.True(CollisionManager.Instance.AreBodiesConstrained(glider, crate));
            Assert.True(CollisionManager.Instance.AreBodiesConstrained(crate, glider));
            Assert.False(CollisionManager.Instance.AreBodiesConstrained(glider, other));

            Assert.True(CollisionManager.Instance.RemoveConstraint(rope));
            Assert.False(CollisionManager.Instance.AreBodiesConstrained(crate, glider));
        }
    }
}
