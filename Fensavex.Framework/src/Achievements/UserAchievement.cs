using System;

namespace Fensavex.Framework.Achievements
{
    /// <summary>
    /// Represents serializable information about award achievement.
    /// </summary>
    [Serializable]
    public class UserAchievement
    {
        /// <summary>
        /// Initializes a new instance of the UserAchievement class.
        /// </summary>
        /// <param name="achievementID">The ID of the achievement.</param>
        /// <param name="dateAwarded">The DateTime when the achievement was awarded.</param>
        public UserAchievement(uint achievementID, DateTime dateAwarded)
        {
            _achievementID = achievementID;
            _dateAwarded = dateAwarded;
        }
        /// <summary>
        /// Initializes a new instance of the UserAchievement class.
        /// </summary>
        public UserAchievement()
        {
            _achievementID = 0;
            _dateAwarded = DateTime.MinValue;
        }

        public uint AchievementID
        {
            get { return _achievementID; }
            set { _achievementID = value; }
        }

        public DateTime DateAwarded
        {
            get { return _dateAwarded; }
            set { _dateAwarded = value; }
        }

        #region data
        uint _achievementID;
        DateTime _dateAwarded;
        #endregion
    }
}
