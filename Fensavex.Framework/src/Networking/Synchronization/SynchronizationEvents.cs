/*
 * Declares the event identifiers used during network synchronization and marks the class with the
 * EventID attribute. The fields have no initializers, so each is null until assigned.
 */
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Networking.Synchronization
{
  [EventID]
  public class SynchronizationEvents
  {
    public static EventID SynchronizationStarted;
    public static EventID SynchronizationReady;
    public static EventID SyncDataApplied;
    public static EventID UIGameStateChangeReflected;
    public static EventID NetworkSyncRequest;
    public static EventID NetworkNewHostReady;
    public static EventID NetworkSyncDataRequest;
    public static EventID NetworkSyncDataResponse;
    public static EventID NetworkSyncSignoffRequest;
  }
}
