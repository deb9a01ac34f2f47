using SynapseGaming.LightingSystem.Core;

namespace Haiku.Engine
{
    /// <summary>
    /// Supplies the vertices and indices of a simple static model.
    /// </summary>
    public interface IInstanceSourceData
    {
        /// <summary>
        /// Vertex data for the model. Indices refer into this array.
        /// </summary>
        VertexPositionNormalTextureBump[] Vertices { get; }

        /// <summary>
        /// Indices are 16-bit, so a model can address at most 32767 vertices.
        /// </summary>
        short[] Indices { get; }
    }
}
