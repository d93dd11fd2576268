/*
 * A local network player for the lobby that adds two readiness flags, data ready and lobby ready,
 * both false at construction. Initialize and SendEvent do nothing, so events sent to this player
 * are discarded, while incoming network data still flows through the inherited Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;

namespace Fensavex.Framework.Players
{
    public class LobbyLocalNetworkPlayer : LocalNetworkPlayer, ILobbyPlayer
    {
        #region Internal fields
        bool _isDataReady;
        bool _isLobbyReady;
        #endregion

        #region Initialization
        public LobbyLocalNetworkPlayer(int id, LocalNetworkGamer gamer, ITransportService transportService)
            : base(id, gamer, transportService)
        {
            _isDataReady = false;
            _isLobbyReady = false;
        }
        #endregion
        
        #region IPlayer interface
        public override void Initialize()
        {
        }

        public override void SendEvent(IPlayer from, EventID eventID, EventComponentArgs args)
        {
        }
        #endregion

        #region ILobbyPlayer interface
        /// <summary>
        /// These are plain flags with no checks; setting one leaves the other and the gamer's own
        /// IsReady unchanged.
        /// </summary>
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
        #endregion
    }
}
