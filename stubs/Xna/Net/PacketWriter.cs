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

        internal byte[] TakeData()
        {
            byte[] data = ((MemoryStream)this.BaseStream).ToArray();
            this.BaseStream.SetLength(0);
            return data;
        }
    }
}
