// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.NetworkSession: in-process only; no other console ever answers.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A network session. Searches find nothing, and a created session never gets remote gamers.
    /// </summary>
    public class NetworkSession : IDisposable
    {
        private GamerCollection<LocalNetworkGamer> localGamers;
        private GamerCollection<NetworkGamer> remoteGamers = new GamerCollection<NetworkGamer>(new List<NetworkGamer>());

        private NetworkSession(List<LocalNetworkGamer> localGamers)
        {
            this.localGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
        }

        /// <summary>Gets this console's gamers in the session.</summary>
        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return this.localGamers; }
        }

        /// <summary>Gets the other consoles' gamers in the session (none).</summary>
        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get { return this.remoteGamers; }
        }

        /// <summary>Searches for sessions with matching properties; finds none.</summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            return new AvailableNetworkSessionCollection();
        }

        /// <summary>Joins a found session (none can be found here).</summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw new InvalidOperationException("The session is no longer available.");
        }

        /// <summary>Hosts a session for the signed-in gamers (up to maxLocalGamers); throws when nobody is signed in.</summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            List<LocalNetworkGamer> gamers = new List<LocalNetworkGamer>();
            for (int i = 0; i < Gamer.SignedInGamers.Count && gamers.Count < maxLocalGamers; i++)
            {
                gamers.Add(new LocalNetworkGamer(Gamer.SignedInGamers[i]));
            }

            if (gamers.Count == 0)
            {
                throw new InvalidOperationException("A signed-in gamer is needed to create a session.");
            }

            return new NetworkSession(gamers);
        }

        /// <summary>Pumps the session's network traffic (there is none).</summary>
        public void Update()
        {
        }

        /// <summary>Leaves the session.</summary>
        public void Dispose()
        {
        }
    }
}
