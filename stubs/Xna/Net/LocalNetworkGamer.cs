// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.LocalNetworkGamer: sends to nobody, never receives.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A gamer of this console in a network session.
    /// </summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        internal LocalNetworkGamer(SignedInGamer gamer)
            : base(gamer.Gamertag)
        {
        }

        /// <summary>Gets whether a packet has arrived (never: no other console answers).</summary>
        public bool IsDataAvailable
        {
            get { return false; }
        }

        /// <summary>Sends the packet to every other gamer in the session (there are none) and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            data.TakeData();
        }

        /// <summary>Reads the next packet into the reader; returns its size (0: nothing ever arrives).</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            sender = null;
            return 0;
        }
    }
}
