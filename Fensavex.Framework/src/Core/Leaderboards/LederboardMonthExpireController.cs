/*
 * Reports expiry once the local clock reaches a later calendar month than the last reset,
 * comparing years first; a reset on the last day of a month expires the next day.
 */
using System;

namespace Fensavex.Framework.Core.Leaderboards
{
    public class LederboardMonthExpireController : ILeaderboardExpireController
    {
        public bool IsExpired(DateTime lastResetDate)
        {
            DateTime now = DateTime.Now;
            if (now.Year > lastResetDate.Year)
                return true;
            if (now.Year == lastResetDate.Year && now.Month > lastResetDate.Month)
                return true;
            return false;
        }
    }
}
