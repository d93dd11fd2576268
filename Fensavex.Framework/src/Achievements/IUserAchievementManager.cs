using System;

using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Achievements
{
    /// <summary>
    /// Called when achievement is awarded for player
    /// </summary>
    /// <param name="playerIndex">Player index</param>
    /// <param name="achievementID">Awarded achievement</param>
    public delegate void OnAchievementAwarded(PlayerIndex playerIndex, UInt32 achievementID, object context);
    
    /// <summary>
    /// Achievement awards are asynchronous; the Pending queries cover the time between the request
    /// and the callback.
    /// </summary>
    public interface IUserAchievementManager
    {
        /// <summary>
        /// Grand achievement for player. Since its async method, will return object
        /// describing operation state, which can be used in callback upon achievement
        /// is awarded
        /// </summary>
        /// <param name="playerIndex">Player index</param>
        /// <param name="achievementID">Achievement ID</param>
        /// <param name="callback">Called when achievement is awarded, may be null</param>
        /// <returns></returns>
        bool AwardAchievement(PlayerIndex playerIndex, UInt32 achievementID, OnAchievementAwarded callback, Object context);

        /// <summary>
        /// Return true if achievement is awarded
        /// </summary>
        bool IsAchievementAwarded(PlayerIndex playerIndex, UInt32 achievementID);

        /// <summary>
        /// Return true if achievement is PENDING to be awarded
        /// </summary>
        bool IsAchievementAwardPending(PlayerIndex playerIndex, UInt32 achievementID);

        /// <summary>
        /// Return true if any (not later than) is achievement is pending
        /// </summary>
        bool IsAnyAchievementAwardPending(PlayerIndex playerIndex);
        
        /// <summary>
        /// Return true if achievement list is loaded from some storage
        /// </summary>
        bool AreAchievementsLoaded(PlayerIndex playerIndex);
    }
}
