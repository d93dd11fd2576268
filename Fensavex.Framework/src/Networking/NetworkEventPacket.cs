/*
 * Pairs an EventID with its argument object so the two can be serialized and sent together.
 * TransportComponent hands received packets of this type to the messaging service.
 */
using System;
using Fensavex.Framework.Event;
using Fensavex.Framework.Serialization;

namespace Fensavex.Framework.Networking
{
    /// <summary>
    /// Class used to send and receive event notification over the network.
    /// </summary>
    [Serializable]
    public class NetworkEventPacket
    {
        EventID _id;
        EventComponentArgs _args;

        // for serialization
        public NetworkEventPacket()
        {
            // This value is null until EventInitialiser.Init has run.
            _id = BaseEventIDs.ErrorInvalidEventID;
            _args = null;
        }

        public NetworkEventPacket(EventID id, EventComponentArgs args)
        {
            _id = id;
            _args = args;
        }

        public EventID ID
        {
            get
            {
                return _id;
            }
        }

        public EventComponentArgs Args
        {
            get
            {
                return _args;
            }
        }
    }
}
