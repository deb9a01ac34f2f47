using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Effects.Deferred;
using SynapseGaming.LightingSystem.Rendering;

namespace Haiku.Engine
{
    /// <summary>
    /// Batches copies of static models into one skinned scene object. Each copy's vertices carry
    /// the copy's index into the bone palette, and transforms holds one matrix per copy, so moving
    /// or hiding (zero scale) a copy is a write to transforms.
    /// </summary>
    public class InstanceContainer
    {
        /// <summary>
        /// Size of the skinning bone palette: the most instances one container holds.
        /// </summary>
        public const int MaxInstances = 60;

        /// <summary>
        /// Indices are 16-bit, so one container addresses at most this many vertices.
        /// </summary>
        public const int MaxVertices = ushort.MaxValue + 1;

        /// <summary>
        /// One matrix per instance, the bone palette of sceneObject. Sized to InstanceCount by Build.
        /// </summary>
        public Matrix[] transforms = new Matrix[MaxInstances];

        /// <summary>
        /// The scene object that draws every instance; null until Build.
        /// </summary>
        public SceneObject sceneObject;

        private GraphicsDevice graphicsDevice;
        private DeferredObjectEffect effect;
        private List<InstanceVertex> vertices = new List<InstanceVertex>();
        private List<ushort> indices = new List<ushort>();
        private int instanceCount;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        /// <summary>
        /// A model vertex followed by four bone indices, all set to the vertex's instance index
        /// (so the index is also the vertex's last byte).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct InstanceVertex
        {
            public VertexPositionNormalTextureBump Vertex;
            public byte BoneIndex0;
            public byte BoneIndex1;
            public byte BoneIndex2;
            public byte BoneIndex3;
        }

        /// <summary>
        /// Makes an empty container drawn with the given (skinned) effect.
        /// </summary>
        public InstanceContainer(GraphicsDevice graphicsDevice, DeferredObjectEffect baseEffect)
        {
            this.graphicsDevice = graphicsDevice;
            this.effect = baseEffect;
        }

        /// <summary>
        /// Number of instances added.
        /// </summary>
        public int InstanceCount
        {
            get { return instanceCount; }
        }

        /// <summary>
        /// The merged vertices of every instance; null until Build, and null when the models have
        /// no geometry.
        /// </summary>
        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        /// <summary>
        /// The merged 16-bit indices of every instance; null until Build, and null when the models
        /// have no geometry.
        /// </summary>
        public IndexBuffer IndexBuffer
        {
            get { return indexBuffer; }
        }

        /// <summary>
        /// Number of merged vertices.
        /// </summary>
        public int VertexCount
        {
            get { return vertices.Count; }
        }

        /// <summary>
        /// Size of one merged vertex in bytes: the model vertex plus four bone-index bytes.
        /// </summary>
        public int VertexStride
        {
            get { return Marshal.SizeOf(typeof(InstanceVertex)); }
        }

        /// <summary>
        /// Number of merged triangles.
        /// </summary>
        public int PrimitiveCount
        {
            get { return indices.Count / 3; }
        }

        /// <summary>
        /// Whether one more copy of the source fits: a free bone palette slot, and few enough
        /// vertices for 16-bit indices.
        /// </summary>
        public bool HasSpaceForInstance(IInstanceSourceData source)
        {
            return instanceCount < MaxInstances &&
                vertices.Count + source.Vertices.Length <= MaxVertices;
        }

        /// <summary>
        /// Adds a copy of the source placed by transform. Check HasSpaceForInstance first.
        /// </summary>
        public void AddInstance(IInstanceSourceData source, Matrix transform)
        {
            int baseVertex = vertices.Count;
            byte instanceIndex = (byte)instanceCount;
            foreach (VertexPositionNormalTextureBump sourceVertex in source.Vertices)
            {
                InstanceVertex vertex = new InstanceVertex();
                vertex.Vertex = sourceVertex;
                vertex.BoneIndex0 = instanceIndex;
                vertex.BoneIndex1 = instanceIndex;
                vertex.BoneIndex2 = instanceIndex;
                vertex.BoneIndex3 = instanceIndex;
                vertices.Add(vertex);
            }

            // Source indices are 16-bit and may have wrapped negative; read them back unsigned.
            foreach (short index in source.Indices)
            {
                indices.Add((ushort)(baseVertex + (ushort)index));
            }

            transforms[instanceCount] = transform;
            instanceCount++;
        }

        /// <summary>
        /// Builds the scene object, whose bone palette is transforms, and (when there is geometry)
        /// the merged buffers, which it draws as one mesh with the container's effect. Call once,
        /// after the last AddInstance.
        /// </summary>
        public void Build()
        {
            Array.Resize(ref transforms, instanceCount);

            sceneObject = new SceneObject();
            if (vertices.Count > 0)
            {
                vertexBuffer = new VertexBuffer(graphicsDevice, vertices.Count * VertexStride);
                vertexBuffer.SetData<InstanceVertex>(vertices.ToArray());
                indexBuffer = new IndexBuffer(graphicsDevice, indices.Count * sizeof(ushort), IndexElementSize.SixteenBits);
                indexBuffer.SetData<ushort>(indices.ToArray());
                sceneObject.RenderableMeshes.Add(new RenderableMesh(sceneObject, effect, Matrix.Identity,
                    vertexBuffer, indexBuffer, 0, VertexCount, VertexStride, PrimitiveCount, 0));
            }

            sceneObject.SkinBones = transforms;
            sceneObject.ObjectType = ObjectType.Dynamic;
            sceneObject.Visibility = ObjectVisibility.RenderedAndCastShadows;
        }

        /// <summary>
        /// Releases the merged buffers.
        /// </summary>
        public void Dispose()
        {
            vertexBuffer = null;
            indexBuffer = null;
        }
    }
}
