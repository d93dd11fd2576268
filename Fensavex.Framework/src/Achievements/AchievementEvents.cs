/*
 * Declares the achievement event identifiers and the argument objects posted with achievement
 * events. One argument type carries only a player index, and the other carries a player index plus
 * an unsigned achievement ID. Both argument types are set once in their constructors and are
 * read-only afterwards.
 */
using Fensavex.Framework.Event;
using Microsoft.Xna;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Achievements
{
    [EventID]
    public class AchievementEvents
    {
        /// <summary>
        /// These static fields have no initializer here, so each stays null until something else
        /// assigns it.
        /// </summary>
        public static EventID Achievements_Loaded;
        public static EventID AchievementAwarded;
    }

    public class UserAchievementStatusArgs : EventComponentArgs
    {
        private PlayerIndex _playerIndex;

        public UserAchievementStatusArgs(PlayerIndex playerIndex)
        {
            _playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }
    }

    public class AchievementAwardedEventArgs : EventComponentArgs
    {
        protected uint _achievementID;

        protected PlayerIndex _playerIndex;

        public AchievementAwardedEventArgs(PlayerIndex playerIndex, uint achievementID)
        {
            _playerIndex = playerIndex;
            _achievementID = achievementID;
        }

        public uint AchievementID
        {
            get { return _achievementID; }
        }

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }
    }
}
