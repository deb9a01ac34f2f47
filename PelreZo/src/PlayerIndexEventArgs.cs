using System;
using Microsoft.Xna.Framework;


namespace PelreZo
{
    /// <summary>
    /// Event arguments carrying the index of the player that raised the event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        #region Fields

        PlayerIndex playerIndex;

        #endregion

        /// <summary>
        /// Constructs new event arguments for the given player.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Gets the index of the player that raised the event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
