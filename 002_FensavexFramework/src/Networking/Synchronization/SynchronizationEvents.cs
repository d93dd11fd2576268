using Fensavex.Framework.Event;

namespace Fensavex.Framework.Networking.Synchronization
{
  /// <summary>
  /// The fields are never assigned here; the EventID attribute marks the class so the event system
  /// can fill them in.
  /// </summary>
  [EventID]
  public class SynchronizationEvents
  {
    public static readonly EventID SynchronizationStarted;
    public static readonly EventID SynchronizationReady;
    public static readonly EventID SyncDataApplied;
    public static readonly EventID UIGameStateChangeReflected;
    public static readonly EventID NetworkSyncRequest;
    public static readonly EventID NetworkNewHostReady;
    public static readonly EventID NetworkSyncDataRequest;
    public static readonly EventID NetworkSyncDataResponse;
    public static readonly EventID NetworkSyncSignoffRequest;
  }
}
