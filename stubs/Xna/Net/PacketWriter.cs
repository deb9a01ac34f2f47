// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.PacketWriter: a BinaryWriter over a growable buffer.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Builds one packet of network data.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        /// <summary>Creates an empty packet.</summary>
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        /// <summary>Gets the number of bytes written.</summary>
        public int Length
        {
            get { return (int)this.BaseStream.Length; }
        }

        /// <summary>Gets or sets the write position.</summary>
        public int Position
        {
            get { return (int)this.BaseStream.Position; }
            set { this.BaseStream.Position = value; }
        }

        internal byte[] TakeData()
        {
            byte[] data = ((MemoryStream)this.BaseStream).ToArray();
            this.BaseStream.SetLength(0);
            return data;
        }
    }
}
