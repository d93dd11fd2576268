/*
 * Internal serializable form of a leaderboard record without its stats: only the gamer tag and
 * last sync date.
 */
using System;

namespace Fensavex.Framework.Core.Leaderboards
{
    [Serializable]
    internal struct LeaderboardSyncRecord
    {
        #region Fields
        string _gamerTag;
        DateTime _lastSyncDate;
        #endregion

        public string GamerTag
        {
            get { return _gamerTag; }
            set { _gamerTag = value; }
        }

        public DateTime LastSyncDate
        {
            get { return _lastSyncDate; }
            set { _lastSyncDate = value; }
        }
        
        /// <summary>
        /// Copies those two fields into a new instance and drops GamerStats; the source struct
        /// arrives by value, so the caller's record is untouched.
        /// </summary>
        public static LeaderboardSyncRecord PrepareFrom(LeaderboardRecord sourceRecord)
        {
            LeaderboardSyncRecord record = new LeaderboardSyncRecord();
            record.GamerTag = sourceRecord.GamerTag;
            record.LastSyncDate = sourceRecord.LastSyncDate;
            return record;
        }

    }
}
