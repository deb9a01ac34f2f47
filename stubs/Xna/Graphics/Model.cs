// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.Model and its parts: bones, meshes and effects, no geometry.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A model: a bone hierarchy, meshes and a Tag.
    /// </summary>
    public class Model
    {
        private ModelBoneCollection bones;
        private ModelMeshCollection meshes;

        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            this.bones = new ModelBoneCollection(bones);
            this.meshes = new ModelMeshCollection(meshes);
        }

        /// <summary>Gets the bones; bone 0 is the root.</summary>
        public ModelBoneCollection Bones
        {
            get { return this.bones; }
        }

        /// <summary>Gets the meshes.</summary>
        public ModelMeshCollection Meshes
        {
            get { return this.meshes; }
        }

        /// <summary>Gets the root bone.</summary>
        public ModelBone Root
        {
            get { return this.bones[0]; }
        }

        /// <summary>Gets or sets custom data attached by the content.</summary>
        public object Tag { get; set; }

        /// <summary>
        /// Fills the array with each bone's transform times its parents' transforms.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < this.bones.Count; i++)
            {
                ModelBone bone = this.bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }

    /// <summary>
    /// A bone: its index and its transform relative to its parent.
    /// </summary>
    public class ModelBone
    {
        private int index;
        private ModelBone parent;
        private Matrix transform;

        internal ModelBone(int index, ModelBone parent, Matrix transform)
        {
            this.index = index;
            this.parent = parent;
            this.transform = transform;
        }

        /// <summary>Gets the index in Model.Bones.</summary>
        public int Index
        {
            get { return this.index; }
        }

        /// <summary>Gets or sets the transform relative to the parent bone.</summary>
        public Matrix Transform
        {
            get { return this.transform; }
            set { this.transform = value; }
        }

        /// <summary>The parent bone (null for the root); parents come before children.</summary>
        internal ModelBone Parent
        {
            get { return this.parent; }
        }
    }

    /// <summary>
    /// A mesh: name, bone, bounding sphere, parts and effects; no vertex or index data.
    /// </summary>
    public class ModelMesh
    {
        private string name;
        private ModelBone parentBone;
        private BoundingSphere boundingSphere;
        private ModelMeshPartCollection meshParts;
        private ModelEffectCollection effects;

        internal ModelMesh(string name, ModelBone parentBone, BoundingSphere boundingSphere, Effect effect)
        {
            this.name = name;
            this.parentBone = parentBone;
            this.boundingSphere = boundingSphere;
            this.meshParts = new ModelMeshPartCollection(new ModelMeshPart[] { new ModelMeshPart() });
            this.effects = new ModelEffectCollection(new Effect[] { effect });
        }

        /// <summary>Gets the mesh name.</summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>Gets the bone the mesh hangs from.</summary>
        public ModelBone ParentBone
        {
            get { return this.parentBone; }
        }

        /// <summary>Gets the bounding sphere in the bone's space.</summary>
        public BoundingSphere BoundingSphere
        {
            get { return this.boundingSphere; }
        }

        /// <summary>Gets the parts (one per mesh).</summary>
        public ModelMeshPartCollection MeshParts
        {
            get { return this.meshParts; }
        }

        /// <summary>Gets the effects (one per part).</summary>
        public ModelEffectCollection Effects
        {
            get { return this.effects; }
        }

        /// <summary>Gets the vertex buffer: null, data models have no geometry.</summary>
        public VertexBuffer VertexBuffer
        {
            get { return null; }
        }

        /// <summary>Gets the index buffer: null, data models have no geometry.</summary>
        public IndexBuffer IndexBuffer
        {
            get { return null; }
        }
    }

    /// <summary>
    /// A mesh part; with no geometry every count and offset is 0.
    /// </summary>
    public class ModelMeshPart
    {
        internal ModelMeshPart()
        {
        }

        /// <summary>Gets the vertex count.</summary>
        public int NumVertices
        {
            get { return 0; }
        }

        /// <summary>Gets the byte offset into the vertex buffer.</summary>
        public int StreamOffset
        {
            get { return 0; }
        }

        /// <summary>Gets the first vertex.</summary>
        public int BaseVertex
        {
            get { return 0; }
        }

        /// <summary>Gets the vertex size in bytes.</summary>
        public int VertexStride
        {
            get { return 0; }
        }

        /// <summary>Gets the triangle count.</summary>
        public int PrimitiveCount
        {
            get { return 0; }
        }

        /// <summary>Gets the first index.</summary>
        public int StartIndex
        {
            get { return 0; }
        }
    }

    /// <summary>The bones of a model.</summary>
    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> list)
            : base(list)
        {
        }
    }

    /// <summary>The meshes of a model.</summary>
    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> list)
            : base(list)
        {
        }
    }

    /// <summary>The parts of a mesh.</summary>
    public class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> list)
            : base(list)
        {
        }
    }

    /// <summary>The effects of a mesh.</summary>
    public class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> list)
            : base(list)
        {
        }
    }
}
