// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.PacketReader: a BinaryReader over a growable buffer.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Reads one received packet of network data.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        /// <summary>Creates an empty reader.</summary>
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        /// <summary>Gets the number of bytes in the packet.</summary>
        public int Length
        {
            get { return (int)this.BaseStream.Length; }
        }

        /// <summary>Gets or sets the read position.</summary>
        public int Position
        {
            get { return (int)this.BaseStream.Position; }
            set { this.BaseStream.Position = value; }
        }
    }
}
