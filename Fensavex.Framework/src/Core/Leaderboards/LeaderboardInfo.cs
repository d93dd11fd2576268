/*
 * Immutable description of one leaderboard: an integer id, its expire controller object and a row
 * limit, all fixed by the constructor and read through getter-only properties. Being a struct, a
 * default instance has id 0, a null controller and 0 rows.
 */
namespace Fensavex.Framework.Core.Leaderboards
{
    public struct LeaderboardInfo
    {
        #region Fields
        int _id;
        ILeaderboardExpireController _expireController;
        int _maxNumberOfRows;
        #endregion

        public int Id
        {
            get { return _id; }
        }

        public ILeaderboardExpireController ExpireController
        {
            get { return _expireController; }
        }

        public int MaxNumberOfRows
        {
            get { return _maxNumberOfRows; }
        }

        public LeaderboardInfo(int id, ILeaderboardExpireController expController, int maxNumberOfRows)
        {
            _id = id;
            _expireController = expController;
            _maxNumberOfRows = maxNumberOfRows;
        }

    }
}
