/*
 * Batches outgoing objects by recipient, local sender and send option. On each Update it
 * serializes each non-empty batch into one packet, sends it, and empties all batches. ReceiveFrom
 * drains one local gamer's incoming packets, deserializes each, and passes every
 * NetworkEventPacket found, together with the sending player, to the messaging service. Initialize
 * must run before ReceiveFrom, since the player container and messaging service are only fetched
 * there.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Fensavex.Framework.Event;
using Fensavex.Framework.Players;
using Fensavex.Framework.Serialization;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Networking
{
    /// <summary>
    /// Class to manage data that are going to be send to the network.
    /// </summary>
    public class TransportComponent : GameComponent, ITransportService
    {
        /// <summary>
        /// The outer key is the recipient, and the inner key is the local gamer sending to it.
        /// </summary>
        Dictionary<NetworkGamer, Dictionary<LocalNetworkGamer, SendEntry>> _sendData;

        Serializer _serializer;
        PacketWriter _packetWriter;
        PacketReader _packetReader;
        IMessagingService _messagingService;
        IPlayerContainer _playerContainer;


        public TransportComponent(Game game):base(game)
        {
            _sendData = new Dictionary<NetworkGamer, Dictionary<LocalNetworkGamer, SendEntry>>();
            _serializer = new Serializer(TypeInfoStorage.Instance.TypeRegistrar);
            _packetWriter = new PacketWriter();
            _packetReader = new PacketReader();
            _messagingService = null;
            _playerContainer = null;
        }

        public override void Initialize()
        {
            _messagingService = (IMessagingService)GameServiceHelper.GetService(typeof(IMessagingService));
            _playerContainer = (IPlayerContainer)GameServiceHelper.GetService(typeof(IPlayerContainer));

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            SendCachedData();
            base.Update(gameTime);
        }
        
        /// <summary>
        /// Send all cached data to the corresponding local gamer.
        /// </summary>
        void SendCachedData()
        {
            foreach (KeyValuePair<NetworkGamer, Dictionary<LocalNetworkGamer, SendEntry>> gamerEntry in _sendData)
            {
                // foreach dictionary
                foreach (KeyValuePair<LocalNetworkGamer, SendEntry> senderEntry in gamerEntry.Value)
                {
                    // For each sender and recipient pair, the four option lists go out as four
                    // separate packets in this order: none, in-order, reliable, reliable in-order.
                    SendDataToGamer(senderEntry.Key, gamerEntry.Key, senderEntry.Value.NoneList, SendDataOptions.None);
                    SendDataToGamer(senderEntry.Key, gamerEntry.Key, senderEntry.Value.InOrderList, SendDataOptions.InOrder);
                    SendDataToGamer(senderEntry.Key, gamerEntry.Key, senderEntry.Value.ReliableList, SendDataOptions.Reliable);
                    SendDataToGamer(senderEntry.Key, gamerEntry.Key, senderEntry.Value.ReliableInOrderList, SendDataOptions.ReliableInOrder);
                }
            }

            // This is cleared whether or not each batch went out, so data for a gamer that was
            // disposed or has left is dropped, not kept for later.
            _sendData.Clear();
        }

        /// <summary>
        /// Sends one batch from sender to gamer with the given option; the list itself is not
        /// emptied here.
        /// </summary>
        void SendDataToGamer(LocalNetworkGamer sender, NetworkGamer gamer, ArrayList data, SendDataOptions options)
        {
            // Empty lists send nothing.
            if (data.Count > 0 && !sender.IsDisposed && !gamer.IsDisposed && !sender.HasLeftSession && !gamer.HasLeftSession)
            {
                try
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        // Every object of one batch goes into the one shared writer, so the batch
                        // leaves as a single packet.
                        _serializer.Serialize(data[i], _packetWriter);
                    }

                    // A failed serialization or send is swallowed, so that batch is lost with no
                    // retry and no report.
                    sender.SendData(_packetWriter, options, gamer);
                }
                catch (Exception )
                {
                    // What the batch left in the shared writer must not lead the next packet.
                    _packetWriter = new PacketWriter();
                }
            }
        }




        // ITransportService
        public void SendTo(LocalNetworkGamer sender, NetworkGamer gamer, object data, SendDataOptions options)
        {
            // Objects are kept by reference until the next Update serializes them, so changing a
            // queued object before then changes what is sent.
            SendEntry senderEntry = null;

            Dictionary<LocalNetworkGamer, SendEntry> gamerEntry = null;
            if (! _sendData.TryGetValue(gamer, out gamerEntry))
            {
                gamerEntry = new Dictionary<LocalNetworkGamer, SendEntry>();
                _sendData[gamer] = gamerEntry;
            }

            if (! gamerEntry.TryGetValue(sender, out senderEntry))
            {
                senderEntry = new SendEntry();
                gamerEntry[sender] = senderEntry;
            }

            if(options == SendDataOptions.None)
            {
                senderEntry.NoneList.Add(data);
                return;
            }

            if(SendDataOptions.Reliable == options)
            {
                senderEntry.ReliableList.Add(data);
                return;
            }

            if(SendDataOptions.InOrder == options)
            {
                senderEntry.InOrderList.Add(data);
                return;
            }

            if(SendDataOptions.ReliableInOrder == options)
            {
                senderEntry.ReliableInOrderList.Add(data);
                return;
            }

            // Any other value throws, but the dictionaries created above for this pair remain,
            // holding empty lists.
            throw new ArgumentException("options");
        }

        public void ReceiveFrom(LocalNetworkPlayer player, LocalNetworkGamer receiver)
        {
            // Each pass takes one packet, which may carry several objects because the sending side
            // packs a whole batch into one.
            while (receiver.IsDataAvailable)
            {
                NetworkGamer gamer = null;
                receiver.ReceiveData(_packetReader, out gamer);

                // A null result skips the packet.
                object[] dataArray = _serializer.Deserialize(_packetReader);

                if (dataArray != null)
                {
                    // The sender is looked up by the gamer's ID, and the result is passed on as it
                    // is.
                    IPlayer senderPlayer = _playerContainer.FindPlayerByID(gamer.Id);
                    
                    for (int i = 0; i < dataArray.Length; i++)
                    {
                        // Objects of any other type are ignored.
                        if(dataArray[i] is NetworkEventPacket)
                        {
                            _messagingService.OnDataArrived(player, senderPlayer, ((NetworkEventPacket)dataArray[i]));
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Holds one list per send option, with queued objects kept until SendCachedData sends them
        /// and discards them.
        /// </summary>
        class SendEntry
        {
            ArrayList _sendOptionNone;
            ArrayList _sendOptionReliable;
            ArrayList _sendOptionInOrder;
            ArrayList _sendOptionReliableInOrder;

            public SendEntry()
            {
                _sendOptionNone = new ArrayList();
                _sendOptionReliable = new ArrayList();
                _sendOptionInOrder = new ArrayList();
                _sendOptionReliableInOrder = new ArrayList();
            }

            public ArrayList NoneList
            {
                get
                {
                    return _sendOptionNone;
                }
            }

            public ArrayList ReliableList
            {
                get
                {
                    return _sendOptionReliable;
                }
            }

            public ArrayList InOrderList
            {
                get
                {
                    return _sendOptionInOrder;
                }
            }

            public ArrayList ReliableInOrderList
            {
                get
                {
                    return _sendOptionReliableInOrder;
                }
            }
        }
    }
}
