/*
 * Routes event messages between players, either through the local event service or over the
 * network transport. PostMessage keeps a message local unless a network list has been loaded, that
 * list contains the event ID and the recipient is not a local player. In that case it sends a
 * NetworkEventPacket from the sender's local gamer to the recipient's network gamer, reliably and
 * in order. Packets that arrive through OnDataArrived are queued. On the next Update, each one
 * that passes the optional filter is posted on the event service, wrapped in
 * NetworkMessageEventArgs. Initialize must run before any posting, because it fetches both
 * services.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;
using Fensavex.Framework.Core;
using Fensavex.Framework.Players;

namespace Fensavex.Framework.Networking
{
    public class MessagingComponent : GameComponent, IMessagingService, IMessagingServiceConfiguration
    {
        /// <summary>
        /// Holds one arrived packet, with its local recipient and its sender, until the next Update
        /// posts it or drops it.
        /// </summary>
        private class MessageEntry
        {
            private LocalNetworkPlayer _to;
            private IPlayer _from;
            private NetworkEventPacket _data;

            public MessageEntry(LocalNetworkPlayer to, IPlayer from, NetworkEventPacket data)
            {
                _to = to;
                _from = from;
                _data = data;
            }

            public LocalNetworkPlayer To
            {
                get { return _to; }
            }

            public IPlayer From
            {
                get { return _from; }
            }

            public NetworkEventPacket Data
            {
                get { return _data; }
            }
        }

        /// <summary>
        /// Packets received since the last Update.
        /// </summary>
        private List<MessageEntry> _messages;
        private IMessageFilter _filter;
        private IEventService _eventService;
        private ITransportService _transportService;
        /// <summary>
        /// Stays null until LoadNetworkMessageList is called; while it is null, every posted
        /// message is treated as local.
        /// </summary>
        private List<EventID> _networkMessages;

        public MessagingComponent(Game game)
            : base(game)
        {
            _messages = new List<MessageEntry>(8);
            _filter = null;
            _eventService = null;
            _networkMessages = null;
        }

        public override void Initialize()
        {
            _eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
            _transportService = (ITransportService)GameServiceHelper.GetService( typeof( ITransportService ) );

            base.Initialize();
        }

        public override void Update( GameTime gameTime )
        {
            for (int i = 0; i < _messages.Count; i++)
            {
                // Reads as "no filter, or the filter accepts the message". Rejected messages are
                // not kept for a later try, because the whole queue is cleared after the loop.
                if (!(null != _filter) || _filter.IsValidMessage( _messages[i].To, _messages[i].From, _messages[i].Data ))
                {
                    // The event ID comes from the packet, and the inner arguments are wrapped
                    // together with both players. The event is posted with this component as the
                    // sender.
                    NetworkMessageEventArgs args = new NetworkMessageEventArgs( _messages[i].To, _messages[i].From, _messages[i].Data.Args );
                    _eventService.PostEvent( _messages[i].Data.ID, this, args );
                }
            }

            // Every queued entry, whether posted or filtered out, is discarded here.
            _messages.Clear();


            base.Update( gameTime );
        }

        #region ITransportEventReceiver Members

        public void OnDataArrived( LocalNetworkPlayer to, IPlayer from, NetworkEventPacket data )
        {
            MessageEntry me = new MessageEntry( to, from, data );
            _messages.Add( me );
        }

        #endregion

        #region IMessagingService Members

        /// <summary>
        /// For example, if the network list contains X, a message X to a remote live player goes
        /// over the transport. The same X sent to an ILocalPlayer, or any ID not in the list, is
        /// posted on the local event service.
        /// </summary>
        public void PostMessage( IPlayer from, IPlayer to, EventID eventID, EventComponentArgs args )
        {
            if (IsLocalMessage( eventID, from, to ))
            {
                // The wrapper's constructor takes the recipient first and then the sender.
                NetworkMessageEventArgs networkArgs = new NetworkMessageEventArgs( to, from, args );
                _eventService.PostEvent( eventID, this, networkArgs );
            }
            else
            {
                // Nothing is sent, and no error is reported, unless both players are ILivePlayer,
                // the sender's gamer is a LocalNetworkGamer and the recipient's gamer is a
                // NetworkGamer.
                ILivePlayer livefrom = from as ILivePlayer;
                ILivePlayer liveto = to as ILivePlayer;
                if (null != livefrom && null != liveto)
                {
                    Microsoft.Xna.Framework.Net.LocalNetworkGamer fromlocal = livefrom.LiveGamer as Microsoft.Xna.Framework.Net.LocalNetworkGamer;
                    Microsoft.Xna.Framework.Net.NetworkGamer tonetwork = liveto.LiveGamer as Microsoft.Xna.Framework.Net.NetworkGamer;
                    if (null != fromlocal && null != tonetwork)
                    {
                        _transportService.SendTo( fromlocal, tonetwork, new NetworkEventPacket( eventID, args ), Microsoft.Xna.Framework.Net.SendDataOptions.Reliable | Microsoft.Xna.Framework.Net.SendDataOptions.InOrder );
                    }
                }
            }
        }

        #endregion

        #region IMessagingServiceConfiguration Members

        public IMessageFilter Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
            }
        }

        /// <summary>
        /// Replaces the previous list rather than adding to it. If the XML yields no IDs, the list
        /// ends up empty but not null, so every message again goes local because no ID is found in
        /// it.
        /// </summary>
        public void LoadNetworkMessageList(string xml)
        {
            if (null == _networkMessages)
            {
                _networkMessages = new List<EventID>(8);
            }
            else
            {
                _networkMessages.Clear();
            }

            EventListLoader loader = new EventListLoader();
            EventID[] ids = loader.LoadList(xml);
            if (null != ids && ids.Length > 0)
            {
                _networkMessages.AddRange(ids);
            }
        }

        #endregion

        /// <summary>
        /// A message is local in three cases: no list has been loaded, the recipient is an
        /// ILocalPlayer, or the event ID is not in the list.
        /// </summary>
        private bool IsLocalMessage( EventID eventID, IPlayer from, IPlayer to )
        {
            return (null == _networkMessages) || (to is ILocalPlayer) || !_networkMessages.Contains( eventID );
        }
    }
}
