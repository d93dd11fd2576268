/*
 * Wraps a LocalNetworkGamer as a player. The constructor sets the gamer's Tag to this object and
 * Dispose clears it, so code holding only the gamer can find its player in between. Network and
 * Live properties read straight through to the gamer or its signed-in gamer. Update passes
 * incoming data to the transport service whenever the gamer reports some. The Avatar and GamerTag
 * setters discard their values, and subclasses supply Initialize and SendEvent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;

namespace Fensavex.Framework.Players
{
    public abstract class LocalNetworkPlayer : IPlayer, ILocalPlayer, INetworkPlayer, ILivePlayer, IDisposable
    {
        #region Internal fields
        bool _active;
        int _id;

        LocalNetworkGamer _gamer;
        ITransportService _transportService;
        string _gamerTag;
        #endregion

        #region Initialization
        public LocalNetworkPlayer(int id, LocalNetworkGamer gamer, ITransportService transportService)
        {
            _active = false;
            _id = id;
            _gamer = gamer;
            _transportService = transportService;
            // The gamer must not be null, because it is dereferenced here.
            _gamer.Tag = this;
        }
        #endregion

        #region IPlayer interface
        public string Name
        {
            get { return _gamer.Gamertag; }
        }

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public int ID
        {
            get { return _id; }
        }

        public virtual void Update(GameTime time)
        {
            // Checked once per Update; the transport service is called only when the gamer reports
            // available data.
            if (_gamer.IsDataAvailable)
            {
                _transportService.ReceiveFrom(this, _gamer);
            }
        }

        public abstract void Initialize();
        #endregion

        #region INetworkPlayer interface
        /// <summary>
        /// PlayerIndex and Privileges come from the signed-in profile behind the network gamer.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return _gamer.SignedInGamer.PlayerIndex; }
        }

        public GamerPrivileges Privileges
        {
            get { return _gamer.SignedInGamer.Privileges; }
        }

        public bool HasVoice
        {
            get { return _gamer.HasVoice; }
        }

        public bool IsHost
        {
            get { return _gamer.IsHost; }
        }

        public bool IsLocal
        {
            get { return _gamer.IsLocal; }
        }

        public bool IsMutedByLocalPlayer
        {
            get { return _gamer.IsMutedByLocalUser; }
        }

        public bool IsPrivateSlot
        {
            get { return _gamer.IsPrivateSlot; }
        }

        public bool IsReady
        {
            get { return _gamer.IsReady; }
        }

        public bool IsTalking
        {
            get { return _gamer.IsTalking; }
        }

        public NetworkMachine Machine
        {
            get { return _gamer.Machine; }
        }

        public TimeSpan RoundtripTime
        {
            get { return _gamer.RoundtripTime; }
        }

        public NetworkSession Session
        {
            get { return _gamer.Session; }
        }
        #endregion

        #region ILivePlayer interface
        public Gamer LiveGamer
        {
            get { return _gamer; }
        }

        public AvatarDescription Avatar
        {
            // The avatar always comes from the signed-in gamer, and the setter below ignores its
            // value.
            get
            {
                return _gamer.SignedInGamer.Avatar;
            }
            set
            {
            }
        }

        public string GamerTag
        {
            // Returns the same value as Name; the setter ignores its value.
            get { return _gamer.Gamertag; }
            set {
            }
        }
        #endregion

        public abstract void SendEvent(IPlayer from, EventID eventID, EventComponentArgs args);

        #region IDisposable interface
        /// <summary>
        /// Overrides should call this base method so the gamer's Tag link back to this player is
        /// cleared.
        /// </summary>
        public virtual void Dispose()
        {
            if (_gamer != null)
                _gamer.Tag = null;
        }
        #endregion
    }
}
