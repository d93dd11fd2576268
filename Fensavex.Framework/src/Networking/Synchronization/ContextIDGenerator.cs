namespace Fensavex.Framework.Networking.Synchronization {
    /// <summary>
    /// Utility to produce the context id for synchronizatio events.
    /// </summary>
    public class ContextIDGenerator {
        public ContextIDGenerator() {
            _contextID = 0;
        }

        /// <summary>
        /// Creates the synchronization context id for the synchronzation request
        /// </summary>
        /// <returns>New context id</returns>
        public uint Generate() {
            // The first ID is 1. A uint wraps back to 0 after 4294967295 calls.
            _contextID++;
            return _contextID;
        }

        private uint _contextID;
    }
}
