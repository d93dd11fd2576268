/*
 * Contract for objects that process an event by its ID and arguments, returning a bool.
 */
namespace Fensavex.Framework.UI
{
    public interface IEventHandler
    {
        bool ProcessEvent(Fensavex.Framework.Event.EventID eventID, Fensavex.Framework.Event.EventComponentArgs eventArgs);
    }
}
