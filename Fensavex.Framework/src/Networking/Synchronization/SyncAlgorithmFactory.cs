/*
 * Picks the synchronization algorithm for the current match: the host variant when the session's
 * host is local and the peer variant otherwise. It returns null when no session is active, so
 * callers must handle null.
 */
using Fensavex.Framework.Core;


namespace Fensavex.Framework.Networking.Synchronization {
    public class SyncAlgorithmFactory {

        public static ISyncAlgorithm GetSyncAlgorithm(ISynchronizationHelper syncHelper) {
            IMatchMaking matchMaking = GameServices<IMatchMaking>.GetService();

            ISyncAlgorithm syncAlgorithm = null;

            if (matchMaking.IsSessionActive) {
                if (matchMaking.Host.IsLocal) {
                    syncAlgorithm = new HostSyncAlgorithm(syncHelper);
                }
                else {
                    syncAlgorithm = new PeerSyncAlgorithm(syncHelper);
                }
            }

            return syncAlgorithm;
        }
    }
}
