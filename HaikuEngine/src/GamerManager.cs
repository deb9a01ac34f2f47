/*
 * Keeps one shared table that pairs each player slot with a pad, a display name and sign-in flags,
 * and tracks which slot is current. CreateInstance must run before Instance is used. It builds a
 * one-slot table from the gamer signed in on the given pad, and the Initialise methods later
 * rebuild the table for single or multi player. Names come from signed-in gamertags or, failing
 * that, from fixed offline names. Static sign-in and sign-out events update matching slots, and
 * CurrentPlayerChanged fires when the current slot is set or its sign-in state changes.
 */
namespace Haiku.Engine
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;

    /// <summary>
    /// One player slot: the pad it uses, the name shown for it, and whether a gamer is signed in
    /// there, both locally and to LIVE.
    /// </summary>
    public class PlayerControllerPairing
    {
        public PlayerIndex controllerIndex;
        public string playerName;
        public bool signedInPlayer;
        public bool signedInToLive;
    }

    public delegate void CurrentPlayerChanged(int newPlayer);

    public class GamerManager
    {
        /// <summary>
        /// Fallback names, indexed by pad (PlayerIndex.One is 0) or by slot number depending on the
        /// caller; the four entries cover indexes 0 to 3.
        /// </summary>
        private static readonly string[] offlineGamerNames = new[]
        {
            "Player - 1",
            "Player - 2",
            "Player - 3",
            "Player - 4"
        };

        /// <summary>
        /// Null until CreateInstance runs.
        /// </summary>
        private static GamerManager instance = null;

        private CurrentPlayerChanged currentPlayerChanged;
        private PlayerControllerPairing[] controlPairings;
        private int currentPlayer;

        public event CurrentPlayerChanged CurrentPlayerChanged
        {
            add
            {
                currentPlayerChanged += value;
            }

            remove
            {
                currentPlayerChanged -= value;
            }
        }

        public static GamerManager Instance
        {
            get
            {
                return GamerManager.instance;
            }
        }

        public int CurrentPlayer
        {
            get
            {
                return currentPlayer;
            }

            set
            {
                currentPlayer = value;

                // Listeners are called on every set, even when the value is unchanged; no range
                // check is made, and the getters below index controlPairings with this value.
                if (currentPlayerChanged != null)
                {
                    currentPlayerChanged(currentPlayer);
                }
            }
        }

        public int NumberOfPlayers
        {
            get
            {
                return controlPairings.Length;
            }
        }

        public bool SinglePlayer
        {
            get
            {
                return controlPairings.Length == 1;
            }
        }

        public string CurrentPlayerName
        {
            get
            {
                return controlPairings[currentPlayer].playerName;
            }
        }

        public bool CurrentPlayerSignedIn
        {
            get
            {
                return controlPairings[currentPlayer].signedInPlayer;
            }
        }

        public PlayerIndex CurrentPlayerController
        {
            get
            {
                return controlPairings[currentPlayer].controllerIndex;
            }
        }

        public PlayerIndex NextPlayerController
        {
            get
            {
                // Reads the slot after the current one, so it needs currentPlayer + 1 to be less
                // than NumberOfPlayers.
                return controlPairings[currentPlayer + 1].controllerIndex;
            }
        }

        /// <summary>
        /// Replaces any earlier instance, whose sign-in subscriptions to the static events are
        /// taken back first.
        /// </summary>
        public static void CreateInstance(PlayerIndex gamePadIndex)
        {
            if (GamerManager.instance != null)
            {
                SignedInGamer.SignedIn -= GamerManager.instance.SignedInGamer_SignedIn;
                SignedInGamer.SignedOut -= GamerManager.instance.SignedInGamer_SignedOut;
            }
            GamerManager.instance = new GamerManager(gamePadIndex);
        }

        //constructor
        GamerManager(PlayerIndex gamePadIndex)
        {
            // Starts in single-player form, with slot 0 on the given pad.
            controlPairings = new PlayerControllerPairing[1];
            controlPairings[0] = new PlayerControllerPairing();

            controlPairings[0].controllerIndex = gamePadIndex;
            controlPairings[0].signedInPlayer = false;
            controlPairings[0].signedInToLive = false;
            controlPairings[0].playerName = null;

            // Takes the gamertag and LIVE state of the first gamer signed in on this pad, if any.
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                SignedInGamer sig = Gamer.SignedInGamers[i];

                if (sig.PlayerIndex == gamePadIndex)
                {
                    controlPairings[0].playerName = sig.Gamertag;
                    controlPairings[0].signedInPlayer = true;
                    controlPairings[0].signedInToLive = sig.IsSignedInToLive;
                    break;
                }
            }

            if (!controlPairings[0].signedInPlayer)
            {
                // Example: with no gamer on PlayerIndex.Three the index is 2, so the name is
                // "Player - 3".
                controlPairings[0].playerName = offlineGamerNames[(int)gamePadIndex];
            }

            currentPlayer = 0;

            // These static events stay hooked until CreateInstance replaces this instance, so the
            // handlers must tolerate any later reshaping of controlPairings.
            SignedInGamer.SignedIn += new System.EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new System.EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        public void InitialiseSinglePlayer(PlayerIndex controllerIndex)
        {
            // setup for single player
            controlPairings = new PlayerControllerPairing[1];
            controlPairings[0] = new PlayerControllerPairing();
            controlPairings[0].controllerIndex = controllerIndex;
            controlPairings[0].signedInPlayer = false;
            controlPairings[0].signedInToLive = false;

            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                SignedInGamer sig = Gamer.SignedInGamers[i];

                if (sig.PlayerIndex == controllerIndex)
                {
                    controlPairings[0].playerName = sig.Gamertag;
                    controlPairings[0].signedInPlayer = true;
                    controlPairings[0].signedInToLive = sig.IsSignedInToLive;
                    break;
                }
            }

            // Replaces the name found above. NameFromPlayer finds slot 0 by its pad and rechecks
            // the signed-in gamers, so a pad with no gamer ends with both flags cleared and slot
            // 0's offline name, "Player - 1", whatever the pad.
            controlPairings[0].playerName = NameFromPlayer(controllerIndex);

            currentPlayer = 0;
        }
        public void InitialiseMultiPlayer(PlayerIndex defaultController, int numberOfPlayers)
        {
            // initial setup for multi player
            controlPairings = new PlayerControllerPairing[numberOfPlayers];

            for (int p = 0; p < numberOfPlayers; p++)
            {
                controlPairings[p] = new PlayerControllerPairing();
                controlPairings[p].controllerIndex = defaultController;
                controlPairings[p].signedInPlayer = true;
                controlPairings[p].playerName = null;
            }
        }

        public void SetMultiPlayerControl(int player, PlayerIndex controllerIndex, bool signedIn, bool signedInToLive)
        {
            controlPairings[player].controllerIndex = controllerIndex;
            controlPairings[player].signedInPlayer = signedIn;
            controlPairings[player].signedInToLive = signedInToLive;
            // The name is looked up by slot number, which clears both flags when no gamer is
            // signed in on that pad; slot 1 then gets "Player - 2".
            controlPairings[player].playerName = NameFromPlayer(player);
        }

        /// <summary>
        /// Tries, in order: a signed-in slot on this pad, any slot on this pad, a gamer signed in
        /// on the pad, and finally the offline name for the pad's index. The first two cases hand
        /// over to the slot overload below.
        /// </summary>
        public string NameFromPlayer(PlayerIndex controllerIndex)
        {
            for (int i = 0; i < controlPairings.Length; i++)
            {
                if ((controlPairings[i].controllerIndex == controllerIndex) && controlPairings[i].signedInPlayer)
                {
                    return NameFromPlayer(i);
                }
            }

            for (int i = 0; i < controlPairings.Length; i++)
            {
                if (controlPairings[i].controllerIndex == controllerIndex)
                {
                    return NameFromPlayer(i);
                }
            }

            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                SignedInGamer sig = Gamer.SignedInGamers[i];

                if (sig.PlayerIndex == controllerIndex)
                {
                    return sig.Gamertag;
                }
            }

            return offlineGamerNames[(int)controllerIndex];
        }

        /// <summary>
        /// Returns null for a slot outside the table. A slot marked signed in yields the gamertag
        /// now on its pad. Otherwise, including when that gamer has gone, the slot's flags are
        /// cleared as a side effect and the offline name for the slot number is returned.
        /// </summary>
        public string NameFromPlayer(int playerNumber)
        {
            if ((playerNumber < 0) || (playerNumber >= NumberOfPlayers)) return null;

            if (controlPairings[playerNumber].signedInPlayer)
            {
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    SignedInGamer sig = Gamer.SignedInGamers[i];

                    if (sig.PlayerIndex == controlPairings[playerNumber].controllerIndex)
                    {
                        return sig.Gamertag;
                    }
                }
            }

            controlPairings[playerNumber].signedInPlayer = false;
            controlPairings[playerNumber].signedInToLive = false;

            return offlineGamerNames[playerNumber];
        }

        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            // The null check covers an event arriving before a table exists. A slot matches only
            // if it is on the gamer's pad, signed in, and named after that gamer, so an offline
            // slot sharing the pad is left alone.
            for (int i = 0; ((controlPairings != null) && (i < controlPairings.Length)); i++)
            {
                PlayerControllerPairing controllerPlayer = controlPairings[i];

                if (controllerPlayer.controllerIndex == e.Gamer.PlayerIndex && controllerPlayer.signedInPlayer && (controllerPlayer.playerName == e.Gamer.Gamertag))
                {
                    // Gamer has just left
                    controllerPlayer.signedInPlayer = false;
                    controllerPlayer.signedInToLive = false;
                    // The offline name follows the slot number, not the pad.
                    controllerPlayer.playerName = offlineGamerNames[i];

                    // Listeners hear only about the current slot; in both branches the loop ends
                    // at the first match.
                    if (i == currentPlayer)
                    {
                        if (currentPlayerChanged != null)
                        {
                            currentPlayerChanged(currentPlayer);
                        }

                        return;
                    }

                    break;
                }
            }
        }

        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            for (int i = 0; ((controlPairings != null) && (i < controlPairings.Length)); i++)
            {
                PlayerControllerPairing controllerPlayer = controlPairings[i];

                // Any slot on the pad takes the new gamer, signed in or not. Only the first such
                // slot is updated, so when several slots share a pad, as after
                // InitialiseMultiPlayer, the rest keep their names.
                if (controllerPlayer.controllerIndex == e.Gamer.PlayerIndex)
                {
                    controllerPlayer.signedInPlayer = true;
                    controllerPlayer.signedInToLive = e.Gamer.IsSignedInToLive;
                    controllerPlayer.playerName = e.Gamer.Gamertag;

                    if (i == currentPlayer)
                    {
                        if (currentPlayerChanged != null)
                        {
                            currentPlayerChanged(currentPlayer);
                        }

                        return;
                    }

                    break;
                }
            }
        }

        public bool IsPlayerSignedInToLive(int playerNumber)
        {
            // No range check is made; playerNumber must be from 0 to NumberOfPlayers - 1.
            return controlPairings[playerNumber].signedInToLive;
        }
    }
}
