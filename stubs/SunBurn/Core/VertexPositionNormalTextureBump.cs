// Stand-in for SunBurn SynapseGaming.LightingSystem.Core.VertexPositionNormalTextureBump: the model vertex layout.
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// A bump-mapped model vertex: position, normal, texture coordinate, tangent and binormal, packed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionNormalTextureBump
    {
        /// <summary>The size of one vertex in bytes (14 floats).</summary>
        public static readonly int SizeInBytes = 56;

        /// <summary>The position.</summary>
        public Vector3 Position;

        /// <summary>The normal.</summary>
        public Vector3 Normal;

        /// <summary>The texture coordinate.</summary>
        public Vector2 TextureCoordinate;

        /// <summary>The tangent.</summary>
        public Vector3 Tangent;

        /// <summary>The binormal.</summary>
        public Vector3 Binormal;
    }
}
