using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace HeightMapShared
{
    /// <summary>
    /// A prop's collision triangles, stored in the prop model's Tag (read from XML by the content
    /// loader, hence public fields and a parameterless constructor).
    /// </summary>
    public class CollisionMesh
    {
        /// <summary>
        /// The vertex positions, in model space.
        /// </summary>
        public List<Vector3> vertices = new List<Vector3>();

        /// <summary>
        /// The triangle list: three indices into vertices per triangle.
        /// </summary>
        public List<int> indices = new List<int>();
    }
}
