// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.SceneObject: keeps its meshes, placement and bounds; nothing drawn.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// An object in the scene: its world transform, visibility, type,
    /// renderable meshes and skin bones.
    /// </summary>
    public class SceneObject
    {
        private Matrix world = Matrix.Identity;
        private ObjectVisibility visibility = ObjectVisibility.Rendered;
        private ObjectType objectType = ObjectType.Dynamic;
        private List<RenderableMesh> renderableMeshes = new List<RenderableMesh>();
        private BoundingSphere objectBoundingSphere = new BoundingSphere(Vector3.Zero, 0.0f);
        private Matrix[] skinBones;

        /// <summary>
        /// Makes an object with no model and no meshes until renderable meshes are added.
        /// </summary>
        public SceneObject()
        {
        }

        /// <summary>
        /// Makes an object from a model: one renderable mesh per mesh part, with the mesh's effect.
        /// </summary>
        public SceneObject(Model model)
        {
            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];
                Matrix meshTransform = boneTransforms[mesh.ParentBone.Index];
                for (int p = 0; p < mesh.MeshParts.Count; p++)
                {
                    ModelMeshPart part = mesh.MeshParts[p];
                    this.renderableMeshes.Add(new RenderableMesh(this, mesh.Effects[p], meshTransform, mesh.VertexBuffer,
                        mesh.IndexBuffer, part.StreamOffset, part.NumVertices, part.VertexStride, part.PrimitiveCount, part.StartIndex));
                }

                BoundingSphere meshSphere = mesh.BoundingSphere.Transform(meshTransform);
                this.objectBoundingSphere = i == 0
                    ? meshSphere
                    : BoundingSphere.CreateMerged(this.objectBoundingSphere, meshSphere);
            }
        }

        /// <summary>Gets or sets the world transform.</summary>
        public Matrix World
        {
            get { return this.world; }
            set { this.world = value; }
        }

        /// <summary>Gets or sets how the object is drawn.</summary>
        public ObjectVisibility Visibility
        {
            get { return this.visibility; }
            set { this.visibility = value; }
        }

        /// <summary>Gets or sets whether the object moves.</summary>
        public ObjectType ObjectType
        {
            get { return this.objectType; }
            set { this.objectType = value; }
        }

        /// <summary>Gets the renderable meshes, one per model mesh part.</summary>
        public List<RenderableMesh> RenderableMeshes
        {
            get { return this.renderableMeshes; }
        }

        /// <summary>Gets or sets the bone palette that skins the object (null when not skinned).</summary>
        public Matrix[] SkinBones
        {
            get { return this.skinBones; }
            set { this.skinBones = value; }
        }

        /// <summary>
        /// Gets the bounding sphere of the model's meshes (each placed by its bone) in world space.
        /// </summary>
        public BoundingSphere WorldBoundingSphere
        {
            get { return this.objectBoundingSphere.Transform(this.world); }
        }
    }
}
