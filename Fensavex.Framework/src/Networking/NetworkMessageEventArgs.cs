/*
 * Wraps an event's original arguments together with its sending and receiving players, so that
 * handlers of routed messages can tell who sent the message and to whom. The constructor takes the
 * recipient before the sender.
 */
using Fensavex.Framework.Event;
using Fensavex.Framework.Players;

namespace Fensavex.Framework.Networking
{
    public class NetworkMessageEventArgs : EventComponentArgs
    {
        private IPlayer _to;
        private IPlayer _from;
        private EventComponentArgs _args;

        public NetworkMessageEventArgs( IPlayer to, IPlayer from, EventComponentArgs args )
        {
            _to = to;
            _from = from;
            _args = args;
        }

        public IPlayer To
        {
            get { return _to; }
        }

        public IPlayer From
        {
            get { return _from; }
        }

        public EventComponentArgs Args
        {
            get { return _args; }
        }
    }
}
