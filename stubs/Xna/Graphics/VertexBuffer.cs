// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.VertexBuffer: bytes in memory, nothing on a GPU.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Vertex data held as bytes.
    /// </summary>
    public class VertexBuffer
    {
        private byte[] data;

        /// <summary>Makes a zeroed buffer of the given size.</summary>
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes)
        {
            this.data = new byte[sizeInBytes];
        }

        /// <summary>Gets the size in bytes.</summary>
        public int SizeInBytes
        {
            get { return this.data.Length; }
        }

        /// <summary>Copies the elements into the buffer from its start.</summary>
        public void SetData<T>(T[] data) where T : struct
        {
            MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data)).CopyTo(new Span<byte>(this.data));
        }

        /// <summary>Reads elementCount packed elements from the buffer's start.</summary>
        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            this.GetData<T>(0, data, startIndex, elementCount, Unsafe.SizeOf<T>());
        }

        /// <summary>Reads elementCount elements, one every vertexStride bytes from offsetInBytes.</summary>
        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            int size = Unsafe.SizeOf<T>();
            int stride = vertexStride == 0 ? size : vertexStride;
            for (int i = 0; i < elementCount; i++)
            {
                data[startIndex + i] = MemoryMarshal.Read<T>(new ReadOnlySpan<byte>(this.data, offsetInBytes + i * stride, size));
            }
        }
    }
}
