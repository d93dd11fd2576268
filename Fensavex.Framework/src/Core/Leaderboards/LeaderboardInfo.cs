namespace Fensavex.Framework.Core.Leaderboards
{
    /// <summary>
    /// Settings for one leaderboard as read from XML by LeaderboardsHelper.
    /// </summary>
    public struct LeaderboardInfo
    {
        #region Fields
        int _id;
        ILeaderboardExpireController _expireConroller;
        int _maxNumberOfRows;
        #endregion

        public int Id
        {
            get { return _id; }
        }

        public ILeaderboardExpireController ExpireConroller
        {
            get { return _expireConroller; }
        }

        public int MaxNumberOfRows
        {
            get { return _maxNumberOfRows; }
        }

        public LeaderboardInfo(int id, ILeaderboardExpireController expController, int maxNumberOfRows)
        {
            _id = id;
            _expireConroller = expController;
            _maxNumberOfRows = maxNumberOfRows;
        }

    }
}
