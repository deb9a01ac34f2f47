// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.RenderableMesh: one model mesh part of a scene object.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// One mesh part of a scene object: its effect, placement and geometry buffers.
    /// </summary>
    public class RenderableMesh
    {
        private SceneObject sceneObject;
        private ModelMesh mesh;
        private ModelMeshPart part;
        private Effect effect;
        private Matrix meshTransform;

        internal RenderableMesh(SceneObject sceneObject, ModelMesh mesh, ModelMeshPart part, Effect effect, Matrix meshTransform)
        {
            this.sceneObject = sceneObject;
            this.mesh = mesh;
            this.part = part;
            this.effect = effect;
            this.meshTransform = meshTransform;
        }

        /// <summary>Gets the effect the part is drawn with (the mesh's effect).</summary>
        public Effect Effect
        {
            get { return this.effect; }
        }

        /// <summary>Gets the world transform: the mesh's bone transform, then the object's.</summary>
        public Matrix World
        {
            get { return this.meshTransform * this.sceneObject.World; }
        }

        /// <summary>Gets the mesh's vertex buffer.</summary>
        public VertexBuffer VertexBuffer
        {
            get { return this.mesh.VertexBuffer; }
        }

        /// <summary>Gets the mesh's index buffer.</summary>
        public IndexBuffer IndexBuffer
        {
            get { return this.mesh.IndexBuffer; }
        }

        /// <summary>Gets the byte offset of the part's vertices.</summary>
        public int VertexStreamOffset
        {
            get { return this.part.StreamOffset; }
        }

        /// <summary>Gets the part's vertex count.</summary>
        public int VertexCount
        {
            get { return this.part.NumVertices; }
        }

        /// <summary>Gets the vertex size in bytes.</summary>
        public int VertexStride
        {
            get { return this.part.VertexStride; }
        }

        /// <summary>Gets the part's triangle count.</summary>
        public int PrimitiveCount
        {
            get { return this.part.PrimitiveCount; }
        }

        /// <summary>Gets the part's first index.</summary>
        public int ElementStart
        {
            get { return this.part.StartIndex; }
        }
    }
}
