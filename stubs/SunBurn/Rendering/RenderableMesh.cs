// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.RenderableMesh: one drawable piece of a scene object.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// One drawable piece of a scene object (a model mesh part, or geometry handed in): its effect,
    /// placement and geometry buffers.
    /// </summary>
    public class RenderableMesh
    {
        private SceneObject sceneObject;
        private Effect effect;
        private Matrix meshTransform;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private int vertexStreamOffset;
        private int vertexCount;
        private int vertexStride;
        private int primitiveCount;
        private int elementStart;

        /// <summary>
        /// Makes a piece of the scene object drawn with the effect: vertexCount vertices of vertexStride
        /// bytes from vertexStreamOffset, and primitiveCount triangles from index elementStart.
        /// </summary>
        public RenderableMesh(SceneObject sceneObject, Effect effect, Matrix meshTransform,
            VertexBuffer vertexBuffer, IndexBuffer indexBuffer, int vertexStreamOffset, int vertexCount,
            int vertexStride, int primitiveCount, int elementStart)
        {
            this.sceneObject = sceneObject;
            this.effect = effect;
            this.meshTransform = meshTransform;
            this.vertexBuffer = vertexBuffer;
            this.indexBuffer = indexBuffer;
            this.vertexStreamOffset = vertexStreamOffset;
            this.vertexCount = vertexCount;
            this.vertexStride = vertexStride;
            this.primitiveCount = primitiveCount;
            this.elementStart = elementStart;
        }

        /// <summary>Gets the effect the piece is drawn with.</summary>
        public Effect Effect
        {
            get { return this.effect; }
        }

        /// <summary>Gets the world transform: the mesh's bone transform, then the object's.</summary>
        public Matrix World
        {
            get { return this.meshTransform * this.sceneObject.World; }
        }

        /// <summary>Gets the vertex buffer.</summary>
        public VertexBuffer VertexBuffer
        {
            get { return this.vertexBuffer; }
        }

        /// <summary>Gets the index buffer.</summary>
        public IndexBuffer IndexBuffer
        {
            get { return this.indexBuffer; }
        }

        /// <summary>Gets the byte offset of the piece's vertices.</summary>
        public int VertexStreamOffset
        {
            get { return this.vertexStreamOffset; }
        }

        /// <summary>Gets the piece's vertex count.</summary>
        public int VertexCount
        {
            get { return this.vertexCount; }
        }

        /// <summary>Gets the vertex size in bytes.</summary>
        public int VertexStride
        {
            get { return this.vertexStride; }
        }

        /// <summary>Gets the piece's triangle count.</summary>
        public int PrimitiveCount
        {
            get { return this.primitiveCount; }
        }

        /// <summary>Gets the piece's first index.</summary>
        public int ElementStart
        {
            get { return this.elementStart; }
        }
    }
}
