using System;

namespace Fensavex.Framework.Core.Leaderboards
{
    public partial class LederboardYearExpireController : ILeaderboardExpireController
    {
        /// <summary>
        /// Expires on the first call in a later calendar year.
        /// </summary>
        public bool IsExpired(DateTime lastResetDate)
        {
            DateTime now = DateTime.Now;
            if (now.Year > lastResetDate.Year)
                return true;
            return false;
        }
    }
}
