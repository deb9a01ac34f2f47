// Stand-in for EasyStorage's SaveDeviceEventArgs.
using System;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    /// <summary>
    /// Lets a handler choose what a save device does next.
    /// </summary>
    public class SaveDeviceEventArgs : EventArgs
    {
        private SaveDeviceEventResponse response;
        private PlayerIndex? playerToPrompt;

        /// <summary>Gets or sets what the device does next.</summary>
        public SaveDeviceEventResponse Response
        {
            get { return this.response; }
            set { this.response = value; }
        }

        /// <summary>Gets the player to prompt (null: any).</summary>
        public PlayerIndex? PlayerToPrompt
        {
            get { return this.playerToPrompt; }
        }
    }
}
