/*
 * Signature for event handlers that take an event ID and arguments and return a bool.
 */
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI
{
    public delegate bool EventHandlerDelegate(EventID eventID, EventComponentArgs args);
}
