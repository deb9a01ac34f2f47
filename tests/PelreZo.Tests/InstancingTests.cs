using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Effects.Deferred;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// Instanced models placed from locators, and what the render manager keeps in the scene.
    /// Each test initializes the render manager on a small game host and unloads the instance list after.
    /// </summary>
    public class InstancingTests : IDisposable
    {
        const string DataFolder = "InstancingTestData";

        readonly ContentManager content;

        public InstancingTests()
        {
            Game game = new Game();
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(game);
            RenderManager.Instance.Initialize(game, game.Services, graphics, DetailPreference.High, false);
            InstanceManager.Instance.UnloadInstanceList();

            // Content data in the DESIGN.md "Content" form: a model to instance and its locators.
            string folder = Path.Combine(AppContext.BaseDirectory, DataFolder);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Ring.xml"),
                "<Model><Mesh Name=\"Ring\" Radius=\"1\" Effect=\"SynapseGaming.LightingSystem.Effects.Deferred.DeferredObjectEffect\"/></Model>");
            File.WriteAllText(Path.Combine(folder, "Locators.xml"),
                "<Model>" +
                "<Mesh Name=\"Ring01\" Translation=\"10 20 30\" YawPitchRoll=\"90 0 0\"/>" +
                "<Mesh Name=\"Star01\" Translation=\"1 1 1\"/>" +
                "<Mesh Name=\"Ring02_Hidden\" Translation=\"2 2 2\"/>" +
                "<Mesh Name=\"BigRing03\" Translation=\"-5 0 5\" Scale=\"2 2 2\"/>" +
                "</Model>");
            content = new ContentManager(game.Services, DataFolder);
        }

        public void Dispose()
        {
            InstanceManager.Instance.ClearFromRender();
            InstanceManager.Instance.UnloadInstanceList();
        }

        /// <summary>
        /// The scene objects the render manager's scene holds (read through its private scene interface).
        /// </summary>
        static List<SceneObject> SceneObjects()
        {
            SceneInterface scene = (SceneInterface)typeof(RenderManager)
                .GetField("sceneInterface", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(RenderManager.Instance);
            return (List<SceneObject>)typeof(ObjectManager)
                .GetField("sceneObjects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene.ObjectManager);
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void LocatorsPlaceOneInstanceEachWithTheLocatorTransformAndFullContainersSpillOver()
        {
            int added = InstanceManager.Instance.AddModelInstancesToListFromLocators(content, "Ring", "Locators", "Ring",
                new string[] { "Hidden" }, Matrix.CreateRotationX(MathHelper.PiOver2));

            // Ring01 and BigRing03 match by name; Star01 does not, Ring02_Hidden is excluded.
            Assert.Equal(2, added);
            Assert.Single(InstanceManager.Instance.ContainerList);
            InstanceContainer container = InstanceManager.Instance.ContainerList[0];
            Assert.Equal(2, container.InstanceCount);
            Assert.NotNull(container.sceneObject);
            // The rotation acts in the instance's own space: up turns to +Z, then the locator's 90 degree yaw
            // turns it to +X; the locator's position and scale are kept.
            AssertNear(new Vector3(10, 20, 30), container.transforms[0].Translation);
            AssertNear(Vector3.Right, Vector3.TransformNormal(Vector3.Up, container.transforms[0]));
            AssertNear(new Vector3(-5, 0, 5), container.transforms[1].Translation);
            AssertNear(new Vector3(0, 0, 2), Vector3.TransformNormal(Vector3.Up, container.transforms[1]));

            // A container holds InstanceContainer.MaxInstances copies; the next one starts a new container.
            InstanceManager.Instance.AddModelInstancesToList(content, "Ring", InstanceContainer.MaxInstances + 1, Matrix.CreateTranslation(new Vector3(0, 7, 0)));
            Assert.Equal(3, InstanceManager.Instance.ContainerList.Count);
            Assert.Equal(InstanceContainer.MaxInstances, InstanceManager.Instance.ContainerList[1].InstanceCount);
            Assert.Equal(1, InstanceManager.Instance.ContainerList[2].InstanceCount);
            AssertNear(new Vector3(0, 7, 0), InstanceManager.Instance.ContainerList[2].transforms[0].Translation);

            // A source with geometry: the scene object draws the merged copies as one mesh with the container's effect.
            DeferredObjectEffect effect = new DeferredObjectEffect();
            InstanceContainer triangles = new InstanceContainer(RenderManager.Instance.Graphics.GraphicsDevice, effect);
            triangles.AddInstance(new Triangle(), Matrix.Identity);
            triangles.AddInstance(new Triangle(), Matrix.Identity);
            triangles.Build();
            RenderableMesh mesh = Assert.Single(triangles.sceneObject.RenderableMeshes);
            Assert.Same(effect, mesh.Effect);
            Assert.Equal(2, mesh.PrimitiveCount);
            Assert.Equal(6, mesh.VertexCount);
        }

        /// <summary>
        /// A source of one triangle.
        /// </summary>
        class Triangle : IInstanceSourceData
        {
            public VertexPositionNormalTextureBump[] Vertices
            {
                get { return new VertexPositionNormalTextureBump[3]; }
            }

            public short[] Indices
            {
                get { return new short[] { 0, 1, 2 }; }
            }
        }

        [Fact]
        public void SubmittedObjectsStayInTheSceneUntilRemovedOrCleared()
        {
            SceneObject kept = new SceneObject();
            SceneObject removed = new SceneObject();
            RenderManager.Instance.Submit(kept);
            RenderManager.Instance.Submit(removed);
            InstanceManager.Instance.AddModelInstancesToListFromLocators(content, "Ring", "Locators", "Ring", null, Matrix.Identity);
            SceneObject instances = InstanceManager.Instance.ContainerList[0].sceneObject;
            InstanceManager.Instance.SubmitToRender();

            RenderManager.Instance.Remove(removed);
            Assert.Equal(new SceneObject[] { kept, instances }, SceneObjects().ToArray());

            InstanceManager.Instance.ClearFromRender();
            Assert.Equal(new SceneObject[] { kept }, SceneObjects().ToArray());

            RenderManager.Instance.Clear();
            Assert.Empty(SceneObjects());
        }
    }
}
