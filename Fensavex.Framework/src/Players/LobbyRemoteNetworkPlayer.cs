/*
 * Represents a remote lobby member backed by an XNA network gamer and adds two ready flags that
 * other code sets. Its Initialize, SendEvent and Update do nothing, so events sent to it are
 * dropped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Players
{
    public class LobbyRemoteNetworkPlayer : RemoteNetworkPlayer, ILobbyPlayer
    {
        /// <summary>
        /// Both flags start false and change only through their setters.
        /// </summary>
        private bool _isDataReady = false;
        private bool _isLobbyReady = false;

        public LobbyRemoteNetworkPlayer(int id, NetworkGamer networkGamer) : base(id, networkGamer)
        {
            _isDataReady = false;
            _isLobbyReady = false;
        }

        public override void Initialize()
        {

        }

        public override void SendEvent(IPlayer from, EventID eventID, EventComponentArgs args)
        {

        }

        public override void Update(GameTime time)
        {

        }

        public bool IsDataReady
        {
            get { return _isDataReady; }
            set { _isDataReady = value; }
        }

        public bool IsLobbyReady
        {
            get { return _isLobbyReady; }
            set { _isLobbyReady = value; }
        }
    }
}
