/*
 * Event arguments carrying one caller-supplied object of any type, or null, returned unchanged by
 * Context.
 */
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Sound
{
    public class SoundEventArgs : EventComponentArgs
    {
        private object _context;

        public SoundEventArgs(object context)
        {
            _context = context;
        }

        public object Context
        {
            get { return _context; }
        }
    }
}
