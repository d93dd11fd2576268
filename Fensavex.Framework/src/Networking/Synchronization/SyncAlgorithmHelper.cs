/*
 * Posts the synchronization started and ready events through the given event service. Each event
 * carries the context ID in its args and names the algorithm as sender, so listeners can tie both
 * events to one synchronization.
 */
namespace Fensavex.Framework.Networking.Synchronization {
    public class SyncAlgorithmHelper {
        public static void AdvertiseSyncStarted(Event.IEventService eventService, uint contextID, ISyncAlgorithm syncAlgorithm) {
            SynchronizationStartedArgs args = new SynchronizationStartedArgs(contextID);
            eventService.PostEvent(SynchronizationEvents.SynchronizationStarted, syncAlgorithm, args);
        }

        public static void AdvertiseSyncReady(Event.IEventService eventService, uint contextID, ISyncAlgorithm syncAlgorithm) {
            SynchronizationFinishedArgs args = new SynchronizationFinishedArgs(contextID);
            eventService.PostEvent(SynchronizationEvents.SynchronizationReady, syncAlgorithm, args);
        }
    }
}
