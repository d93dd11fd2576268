/*
 * Wraps an XNA NetworkGamer as a player. Most properties read straight through to the gamer, while
 * the ID, the active flag and the avatar are held locally. The constructor stores the player in
 * the gamer's Tag, so code holding only the NetworkGamer can get back to this player; Dispose
 * clears that Tag again. Subclasses supply Initialize, SendEvent and Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Players
{
    public abstract class RemoteNetworkPlayer : IPlayer, INetworkPlayer, ILivePlayer, IDisposable
    {
        private int _id;
        private NetworkGamer _networkGamer = null;
        private bool _active = false;
        /// <summary>
        /// Null until something assigns Avatar; nothing here loads it.
        /// </summary>
        private AvatarDescription _avatarDescription = null;

        /// <summary>
        /// networkGamer must not be null, because its Tag is set at once.
        /// </summary>
        public RemoteNetworkPlayer(int id, NetworkGamer networkGamer)
        {
            _active = false;
            _id = id;
            _networkGamer = networkGamer;
            _avatarDescription = null;
            // Overwrites any Tag set earlier on this gamer.
            _networkGamer.Tag = this;
        }

        public abstract void Initialize();
        public abstract void SendEvent(IPlayer from, EventID eventID, EventComponentArgs args);
        public abstract void Update(GameTime time);

        public bool HasVoice
        {
            get { return _networkGamer.HasVoice; }
        }

        public bool IsHost
        {
            get { return _networkGamer.IsHost; }
        }

        public bool IsLocal
        {
            get { return _networkGamer.IsLocal; }
        }

        public bool IsMutedByLocalPlayer
        {
            get { return _networkGamer.IsMutedByLocalUser; }
        }

        public bool IsPrivateSlot
        {
            get { return _networkGamer.IsPrivateSlot; }
        }

        public bool IsReady
        {
            get { return _networkGamer.IsReady; }
        }

        public bool IsTalking
        {
            get { return _networkGamer.IsTalking; }
        }

        public NetworkMachine Machine
        {
            get { return _networkGamer.Machine; }
        }

        public TimeSpan RoundtripTime
        {
            get { return _networkGamer.RoundtripTime; }
        }

        public NetworkSession Session
        {
            get { return _networkGamer.Session; }
        }

        /// <summary>
        /// Name and GamerTag both return the gamer's Gamertag.
        /// </summary>
        public string Name
        {
            get { return _networkGamer.Gamertag; }
        }

        /// <summary>
        /// Starts false; only external code changes or reads it.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public int ID
        {
            get { return _id; }
        }

        public Gamer LiveGamer
        {
            get { return _networkGamer; }
        }

        public AvatarDescription Avatar
        {
            get { return _avatarDescription; }
            set { _avatarDescription = value; }
        }

        public string GamerTag
        {
            get
            {
                return _networkGamer.Gamertag;
            }
            // Assignments are ignored, so GamerTag always reflects the network gamer.
            set
            {
                // Can't specify the value
            }
        }

        /// <summary>
        /// Only detaches the Tag link; the NetworkGamer itself is left untouched.
        /// </summary>
        public void Dispose()
        {
            if(_networkGamer != null)
            {
                _networkGamer.Tag = null;
            }
        }
    }
}
