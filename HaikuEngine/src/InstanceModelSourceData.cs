/*
 * Flattens every mesh of an XNA model into one vertex array and one 16-bit index array. Positions
 * and tangent-frame vectors are moved into the model's space by each mesh's absolute bone
 * transform. The constructor reads each mesh's vertex and index buffers back into scratch arrays
 * and then walks each part's triangles. A vertex is added the first time its buffer position is
 * seen within that mesh, and its merged number is reused after that. Meshes that lack either
 * buffer contribute nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Effects;

namespace Haiku.Engine
{
    /// <summary>
    /// The geometry data of a model in world space.
    /// Vertices and triangles are merged together so the resulting
    /// mesh data only contains unique vertices.
    /// </summary>
    public class InstanceModelSourceData : IInstanceSourceData
    {
        /// <summary>
        /// Collection of unique vertices.
        /// </summary>
        public VertexPositionNormalTextureBump[] Vertices
        {
            get
            {
                return _Vertices;
            }
        }

        /// <summary>
        /// List of indices, three per triangle.
        /// </summary>
        public short[] Indices
        {
            get
            {
                return _Indices;
            }
        }

        private VertexPositionNormalTextureBump[] _Vertices = new VertexPositionNormalTextureBump[1];
        private short[] _Indices = new short[1];

         /// <summary>
        /// Creates a new InstanceModelSourceData by combining the unique
        /// Vertices and Indices from a model.
        /// </summary>
        /// <param name="model">Model to create data from.</param>
        public InstanceModelSourceData(Model model)
        {
            List<VertexPositionNormalTextureBump> mergedVertices = new List<VertexPositionNormalTextureBump>(256);
            List<short> mergedIndices = new List<short>(256);
            // Maps a vertex's position in the current mesh's buffer to its number in
            // mergedVertices. It is cleared for each mesh because buffer positions restart with
            // every mesh.
            Dictionary<int, int> vertexMap = new Dictionary<int, int>(256);

            // Scratch arrays that are reused across meshes and only ever grown, so a later,
            // smaller mesh reads into the front of the larger array.
            VertexPositionNormalTextureBump[] meshVertices = new VertexPositionNormalTextureBump[1];
            short[] meshIndices = new short[1];
            // One absolute transform per bone, so a mesh nested under several bones gets the
            // product of its whole parent chain.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            for (int meshIndex = 0; meshIndex < model.Meshes.Count; ++meshIndex)
            {
                ModelMesh mesh = model.Meshes[meshIndex];

                if ( (mesh.VertexBuffer == null) ||
                     (mesh.IndexBuffer == null) )
                {
                    continue;
                }
                else
                {
                    // Assumes the whole vertex buffer holds only this vertex type and the index
                    // buffer only 16-bit indices. Integer division drops any trailing bytes that
                    // don't make a whole element.
                    int numMeshVertices = mesh.VertexBuffer.SizeInBytes / VertexPositionNormalTextureBump.SizeInBytes;
                    int numMeshIndices = mesh.IndexBuffer.SizeInBytes / sizeof(short);

                    if (meshVertices.Length < numMeshVertices)
                    {
                        meshVertices = new VertexPositionNormalTextureBump[numMeshVertices];
                    }

                    if (meshIndices.Length < numMeshIndices)
                    {
                        meshIndices = new short[numMeshIndices];
                    }

                    mesh.VertexBuffer.GetData<VertexPositionNormalTextureBump>(meshVertices, 0, numMeshVertices);
                    mesh.IndexBuffer.GetData<short>(meshIndices, 0, numMeshIndices);

                    Matrix transform = transforms[mesh.ParentBone.Index];
                    vertexMap.Clear();

                    for (int i = 0; i < mesh.MeshParts.Count; ++i)
                    {
                        ModelMeshPart mmp = mesh.MeshParts[i];

                        // A non-zero stream offset is rejected because the index math below reads
                        // vertices from the first element of the buffer.
                        if (mmp.StreamOffset != 0)
                        {
                            throw new Exception("Stream offset not supported.");
                        }

                        // Multiplying PrimitiveCount by three treats the part as a triangle list,
                        // so each t is one corner.
                        for (int t = 0; t < mmp.PrimitiveCount * 3; ++t)
                        {
                            // StartIndex picks out the part's slice of the index buffer, and
                            // BaseVertex shifts its indices into the shared vertex buffer. For
                            // example, StartIndex 30, BaseVertex 100 and a stored index 4 at
                            // meshIndices[30] give baseIndex 104.
                            int baseIndex = meshIndices[t + mmp.StartIndex] + mmp.BaseVertex;

                            //if the index is already defined, all we need to do is add it to the triangles.
                            if (vertexMap.ContainsKey(baseIndex))
                            {
                                mergedIndices.Add((short)vertexMap[baseIndex]);
                            }
                            else //otherwise, we need to create a new one and then add a reference to the triangle
                            {
                                VertexPositionNormalTextureBump vert = meshVertices[baseIndex];
                                // The position takes the full transform, including translation.
                                // The direction vectors use TransformNormal, which ignores
                                // translation, and are then renormalized because a scaled bone
                                // would change their lengths.
                                vert.Position = Vector3.Transform(vert.Position, transform);
                                vert.Normal = Vector3.TransformNormal(vert.Normal, transform);
                                vert.Tangent = Vector3.TransformNormal(vert.Tangent, transform);
                                vert.Binormal = Vector3.TransformNormal(vert.Binormal, transform);
                                vert.Normal.Normalize();
                                vert.Tangent.Normalize();
                                vert.Binormal.Normalize();

                                // The new vertex's merged number is the list count before it is
                                // added, so the number matches its position once Add runs.
                                int index = mergedVertices.Count;

                                vertexMap.Add(baseIndex, index);
                                mergedIndices.Add((short)index);

                                mergedVertices.Add(vert);
                            }
                        }
                    }
                }
            }

            // ToArray copies the lists into exact-size arrays, which replace the one-element
            // placeholders the properties expose.
            _Vertices = mergedVertices.ToArray();
            _Indices = mergedIndices.ToArray();
        }
    }
}
