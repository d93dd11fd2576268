/*
 * Serializable leaderboard row holding a gamer tag, a last sync time and a comparable stats value;
 * equality and ordering look at different fields.
 */
using System;


namespace Fensavex.Framework.Core.Leaderboards
{
    [Serializable]
    public struct LeaderboardRecord : IComparable<LeaderboardRecord>
    {
        #region Fields
        string _gamerTag;
        DateTime _lastSyncDate;
        IComparable _gamerStats;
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

        public IComparable GamerStats
        {
            get { return _gamerStats; }
            set { _gamerStats = value; }
        }

        /// <summary>
        /// Two records are equal when their gamer tags match, whatever their stats or sync dates;
        /// null or any object that is not a LeaderboardRecord is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is LeaderboardRecord))
            {
                return false;
            }
            LeaderboardRecord record = (LeaderboardRecord)obj;
            
            return (this.GamerTag == record.GamerTag);            
        }

        #region IComparable<LeaderboardRecord> Members

        /// <summary>
        /// Order comes from the stats values alone, so sorting records sorts by stats; a record
        /// whose GamerStats is null throws NullReferenceException here.
        /// </summary>
        public int CompareTo(LeaderboardRecord other)
        {
            return this.GamerStats.CompareTo(other.GamerStats);
        }

        #endregion
    }
}
