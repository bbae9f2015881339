using System;
using HeroesOfHat.Users;

namespace HeroesOfHat.StateManagement
{
    /// <summary>
    /// Custom event argument which includes the player that requested the event.
    /// </summary>
    public sealed class PlayerEventArgs : EventArgs
    {
        #region Fields
        private Player player;
        #endregion

        #region Constructor
        /// <summary>
        /// The player may be null; nothing here checks it.
        /// </summary>
        public PlayerEventArgs(Player player)
        {
            this.player = player;
        }
        #endregion

        #region Properties
        public Player Player
        {
            get { return player; }
        }
        #endregion
    }
}
