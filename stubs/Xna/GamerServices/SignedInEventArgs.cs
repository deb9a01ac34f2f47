// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.SignedInEventArgs.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Carries the gamer who signed in.
    /// </summary>
    public class SignedInEventArgs : EventArgs
    {
        private SignedInGamer gamer;

        /// <summary>Creates the arguments for that gamer.</summary>
        public SignedInEventArgs(SignedInGamer gamer)
        {
            this.gamer = gamer;
        }

        /// <summary>Gets the gamer who signed in.</summary>
        public SignedInGamer Gamer
        {
            get { return this.gamer; }
        }
    }
}
