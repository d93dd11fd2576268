/*
 * Event arguments carrying one IPlayer, set once in the constructor and read back through Player;
 * nothing is checked, so a null player passes through.
 */
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Players;
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.Networking
{
    public class PlayerAvatarChangedEventArgs : EventComponentArgs
    {
        #region Fields
        private IPlayer _player;
        #endregion

        public PlayerAvatarChangedEventArgs(IPlayer player)
        {
            _player = player;
        }

        public IPlayer Player
        {
            get { return _player; }
        }

    }
}
