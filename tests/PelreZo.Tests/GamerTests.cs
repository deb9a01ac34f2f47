/*
 * Checks the names GamerManager gives players: "Player - " and the slot number while nobody is
 * signed in, and a signed-in gamer's name while that gamer stays signed in. Signed-in gamers and
 * the GamerManager singleton are static, so each fact signs gamers out first and recreates the
 * manager for pad One before asserting.
 */
using Haiku.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace PelreZo.Tests
{
    /// <summary>
    /// The names GamerManager gives players; scores are saved under them.
    /// </summary>
    public class GamerTests
    {
        [Fact]
        public void WithNobodySignedInEachSlotIsCalledPlayerAndItsNumber()
        {
            for (int i = 0; i < 4; i++)
            {
                SignedInGamer.SignOut((PlayerIndex)i);
            }
            GamerManager.CreateInstance(PlayerIndex.One);
            GamerManager gamers = GamerManager.Instance;

            // Single player on pad Three is still "Player - 1", so the name follows the player
            // slot, not the pad number.
            gamers.InitialiseSinglePlayer(PlayerIndex.Three);
            Assert.Equal("Player - 1", gamers.CurrentPlayerName);
            Assert.Equal("Player - 1", gamers.NameFromPlayer(PlayerIndex.Three));

            gamers.InitialiseMultiPlayer(PlayerIndex.One, 2);
            gamers.SetMultiPlayerControl(0, PlayerIndex.One, false, false);
            gamers.SetMultiPlayerControl(1, PlayerIndex.Four, true, false);
            Assert.Equal("Player - 2", gamers.NameFromPlayer(1));
            // Only two players were set up, so slot 2 has no name and gives null.
            Assert.Null(gamers.NameFromPlayer(2));
        }

        [Fact]
        public void AGamerSigningInOnThePlayersPadNamesThePlayerUntilSigningOut()
        {
            SignedInGamer.SignOut(PlayerIndex.One);
            GamerManager.CreateInstance(PlayerIndex.One);
            GamerManager gamers = GamerManager.Instance;

            SignedInGamer.SignIn(PlayerIndex.One, "Glider Ace", false);
            Assert.Equal("Glider Ace", gamers.CurrentPlayerName);

            SignedInGamer.SignOut(PlayerIndex.One);
            Assert.Equal("Player - 1", gamers.CurrentPlayerName);
        }
    }
}
