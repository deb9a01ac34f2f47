// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.IndexBuffer: bytes in memory, nothing on a GPU.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Index data held as bytes.
    /// </summary>
    public class IndexBuffer
    {
        private byte[] data;
        private IndexElementSize indexElementSize;

        /// <summary>Makes a zeroed buffer of the given size and index size.</summary>
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, IndexElementSize indexElementSize)
        {
            this.data = new byte[sizeInBytes];
            this.indexElementSize = indexElementSize;
        }

        /// <summary>Gets the size in bytes.</summary>
        public int SizeInBytes
        {
            get { return this.data.Length; }
        }

        /// <summary>Gets the size of one index.</summary>
        public IndexElementSize IndexElementSize
        {
            get { return this.indexElementSize; }
        }

        /// <summary>Copies the indices into the buffer from its start.</summary>
        public void SetData<T>(T[] data) where T : struct
        {
            MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data)).CopyTo(new Span<byte>(this.data));
        }

        /// <summary>Reads elementCount indices from the buffer's start.</summary>
        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            this.GetData<T>(0, data, startIndex, elementCount);
        }

        /// <summary>Reads elementCount indices from offsetInBytes.</summary>
        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount) where T : struct
        {
            int size = Unsafe.SizeOf<T>();
            ReadOnlySpan<byte> source = new ReadOnlySpan<byte>(this.data, offsetInBytes, elementCount * size);
            MemoryMarshal.Cast<byte, T>(source).CopyTo(new Span<T>(data, startIndex, elementCount));
        }
    }
}
