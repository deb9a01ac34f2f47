// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.SignedOutEventArgs.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Carries the gamer who signed out.
    /// </summary>
    public class SignedOutEventArgs : EventArgs
    {
        private SignedInGamer gamer;

        /// <summary>Creates the arguments for that gamer.</summary>
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            this.gamer = gamer;
        }

        /// <summary>Gets the gamer who signed out.</summary>
        public SignedInGamer Gamer
        {
            get { return this.gamer; }
        }
    }
}
