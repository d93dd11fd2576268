using System;
using Fensavex.Framework.Event;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core.Leaderboards
{
	/// <summary>
	/// The EventID attribute marks this class for EventID assignment. Its static fields are not
	/// initialised here.
	/// </summary>
	[EventID()]
	public class LeaderboardEvent
	{
        public static EventID Leaderboard_Synchronization_Initiate;
        public static EventID Leaderboard_Synchronization_DataUpdate;
        public static EventID Leaderboard_Synchronization_DataNeeded;
		public static EventID Leaderboard_DataReady;
	}

    [Serializable]
    internal class LeaderboardSyncInitiateArgs : EventComponentArgs
    {
        /// <summary>
        /// Hashtable keeps the record set in a form the binary serializer can handle.
        /// </summary>
        System.Collections.Hashtable _records;

        // make sync data available so we can (de)serialize the object properly
        public System.Collections.Hashtable Records
        {
            get { return this._records; }
            set { this._records = value; }
        }

        /// <summary>
        /// Identifies the gamer whose records are being synced.
        /// </summary>
        public string GamerTag { get; set; }
    }

    [Serializable]
    internal class LeaderboardSyncDataNeededArgs : EventComponentArgs
    {
        /// <summary>
        /// Same record table as the initiate message; kept separate so each event has its own type.
        /// </summary>
        System.Collections.Hashtable _records;

        // make sync data available so we can (de)serialize the object properly
        public System.Collections.Hashtable Records
        {
            get { return this._records; }
            set { this._records = value; }
        }

        public string GamerTag { get; set; }
    }

    [Serializable]
    internal class LeaderboardSyncDataReadyArgs : EventComponentArgs
    {
        /// <summary>
        /// Same shape as the other sync arguments; carries the records once they are ready.
        /// </summary>
        System.Collections.Hashtable _records;

        // make sync data available so we can (de)serialize the object properly
        public System.Collections.Hashtable Records
        {
            get { return this._records; }
            set { this._records = value; }
        }

        public string GamerTag { get; set; }
    }
}
