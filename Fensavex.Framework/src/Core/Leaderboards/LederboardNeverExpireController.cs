/*
 * Answers false for every last reset date, so this check never asks for a reset.
 */
using System;
namespace Fensavex.Framework.Core.Leaderboards
{
    public class LederboardNeverExpireController : ILeaderboardExpireController
    {
        #region ILeaderboardExpireController implementation
        public bool IsExpired(DateTime lastResetDate)
        {
            return false;
        }
        #endregion
    }
}
