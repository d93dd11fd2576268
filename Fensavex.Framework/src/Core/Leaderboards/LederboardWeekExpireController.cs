/*
 * Reports expiry on any Monday at least one full day after the last reset, or after more than
 * seven full days; a Sunday 10:00 reset expires at Monday 10:00.
 */
using System;

namespace Fensavex.Framework.Core.Leaderboards
{
    public class LederboardWeekExpireController : ILeaderboardExpireController
    {
        public bool IsExpired(DateTime lastResetDate)
        {
            DateTime now = DateTime.Now;
            TimeSpan span = (now - lastResetDate);
            if ((now.DayOfWeek == DayOfWeek.Monday) && ((span.Days) > 0))
                return true;

            if (span.Days > 7)
                return true;

            return false;
        }
    }
}
