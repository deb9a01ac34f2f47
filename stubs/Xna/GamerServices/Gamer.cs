// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.Gamer.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A profile, known by its gamertag.
    /// </summary>
    public abstract class Gamer
    {
        private static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();
        private string gamertag;

        /// <summary>Creates a gamer with that gamertag.</summary>
        protected Gamer(string gamertag)
        {
            this.gamertag = gamertag;
        }

        /// <summary>Gets the gamers signed in on this console, in pad order (empty unless a test signs one in).</summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        /// <summary>Gets the gamer's name.</summary>
        public string Gamertag
        {
            get { return this.gamertag; }
        }
    }
}
