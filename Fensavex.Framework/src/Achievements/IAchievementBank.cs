using System;

using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Achievements
{
    /// <summary>
    /// Achievement storage interface
    /// </summary>
    public interface IAchievementBank
    {
        /// <summary>
        /// Return achievement description by index (starting from 0)
        /// </summary>
        /// <param name="index">Description index</param>
        AchievementDescription GetAchievementDescription(int index);

        /// <summary>
        /// Return achievement description by achievement identifier
        /// </summary>
        /// <param name="achievementID">Achievement identifier</param>
        AchievementDescription GetAchievementDescription(UInt32 achievementID);

        /// <summary>
        /// Return date of award achievement for specific gamer.
        /// </summary>
        /// <param name="achievementID">Achievement identifier</param>
        /// <param name="playerIndex">Achievement owner index</param>
        DateTime GetAchievementDateAward(UInt32 achievementID, PlayerIndex playerIndex);

        /// <summary>
        /// Find achievement description index
        /// </summary>
        /// <param name="achievementID">Achievement unique identifier</param>
        int FindAchievementIndex(UInt32 achievementID);

        /// <summary>
        /// Return total numer of achievements
        /// </summary>
        int TotalAchievementCount { get; }
    }
}
