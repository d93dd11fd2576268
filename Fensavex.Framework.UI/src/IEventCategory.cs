/*
 * Collects event handlers along with their source attributes, clears them, and invokes them for an
 * event.
 */
using System;

namespace Fensavex.Framework.UI
{
    public interface IEventCategory
    {
        void AddEventHandler(EventHandlerDelegate handler, HandleEventAttribute sourceAttribute);
        void ClearHandlers();
        Boolean InvokeHandler(Event.EventID eventID, Event.EventComponentArgs args);
    }
}
