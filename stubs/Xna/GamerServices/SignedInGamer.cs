// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.SignedInGamer: nobody signs in unless a test calls SignIn.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer signed in on one of the pads.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        private PlayerIndex playerIndex;
        private bool isSignedInToLive;
        private GamerPrivileges privileges;
        private AvatarDescription avatar;
        private FriendCollection friends = new FriendCollection();

        private SignedInGamer(PlayerIndex playerIndex, string gamertag, bool isSignedInToLive)
            : base(gamertag)
        {
            this.playerIndex = playerIndex;
            this.isSignedInToLive = isSignedInToLive;
            this.privileges = new GamerPrivileges(isSignedInToLive);
            this.avatar = AvatarDescription.CreateRandom();
        }

        /// <summary>Raised when a gamer signs in.</summary>
        public static event EventHandler<SignedInEventArgs> SignedIn;

        /// <summary>Raised when a gamer signs out.</summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        /// <summary>Gets the pad the gamer is signed in on.</summary>
        public PlayerIndex PlayerIndex
        {
            get { return this.playerIndex; }
        }

        /// <summary>Gets whether the profile is signed in to LIVE.</summary>
        public bool IsSignedInToLive
        {
            get { return this.isSignedInToLive; }
        }

        /// <summary>Gets whether this is a guest of another profile (never, here).</summary>
        public bool IsGuest
        {
            get { return false; }
        }

        /// <summary>Gets what the profile may do.</summary>
        public GamerPrivileges Privileges
        {
            get { return this.privileges; }
        }

        /// <summary>Gets the profile's avatar.</summary>
        public AvatarDescription Avatar
        {
            get { return this.avatar; }
        }

        /// <summary>Gets the profile's friends (nobody, here).</summary>
        public FriendCollection GetFriends()
        {
            return this.friends;
        }

        /// <summary>
        /// Test hook (stand-in for the sign-in service): signs a gamer in on the pad, after signing out whoever was
        /// there, and raises SignedIn. Purchases are allowed when signed in to LIVE.
        /// </summary>
        public static SignedInGamer SignIn(PlayerIndex playerIndex, string gamertag, bool signedInToLive)
        {
            SignOut(playerIndex);
            SignedInGamer gamer = new SignedInGamer(playerIndex, gamertag, signedInToLive);
            Gamer.SignedInGamers.Put(gamer);
            if (SignedIn != null)
            {
                SignedIn(null, new SignedInEventArgs(gamer));
            }

            return gamer;
        }

        /// <summary>Test hook: signs out the gamer on the pad, if any, and raises SignedOut.</summary>
        public static void SignOut(PlayerIndex playerIndex)
        {
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[i];
                if (gamer.PlayerIndex == playerIndex)
                {
                    Gamer.SignedInGamers.Take(gamer);
                    if (SignedOut != null)
                    {
                        SignedOut(null, new SignedOutEventArgs(gamer));
                    }

                    return;
                }
            }
        }
    }
}
