/*
 * Holds the current zone as a GameZone bit set, plus one active flag per player slot. Zones can be
 * replaced, combined with OR, removed with AND NOT, and tested for overlap. A new instance starts
 * with GameZone.None and no active players.
 */
using Fensavex.Framework.Core;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// Info about which zone the current game or scene is in
    /// </summary>
    /// <remarks>
    /// Scoping the encapsulated info about the current playing session, separate from the current game
    /// </remarks>
    public class GameZoneInfo
    {
        #region members
        private GameZone _zone;
        /// <summary>
        /// Length is UsefulConstants.MaxPlayerCount, indexed by the numeric value of PlayerIndex.
        /// </summary>
        private bool[] _activePlayers;
        #endregion members

        public GameZoneInfo()
        {
            _activePlayers = new bool[UsefulConstants.MaxPlayerCount];

            Reset();
        }

        #region methods
        public void SetZone(GameZone zone)
        {
            _zone = zone;
        }

        public void AddZone(GameZone zone)
        {
            _zone |= zone;
        }

        public void RemoveZone(GameZone zone)
        {
            _zone &= ~zone;
        }

        public bool TestZone(GameZone zone)
        {
            // True if any bit of the argument is set in the current zone. A non-empty zone added
            // with AddZone tests true until RemoveZone clears its bits, while other bits added
            // alongside it stay set.
            return (_zone & zone) != 0;
        }

        public void SetPlayerState(PlayerIndex playerIndex, bool state)
        {
            _activePlayers[(int)playerIndex] = state;
        }

        public bool GetPlayerState(PlayerIndex playerIndex)
        {
            return _activePlayers[(int)playerIndex];
        }

        public void ResetZone()
        {
            _zone = GameZone.None;
        }

        public void ResetPlayerState()
        {
            for (int i = 0; i < _activePlayers.Length; i++)
            {
                _activePlayers[i] = false;
            }
        }

        public void Reset()
        {
            ResetZone();
            ResetPlayerState();
        }
        #endregion methods


        #region properties
        public GameZone Zone
        {
            get { return _zone; }
        }
        #endregion properties
    }
}
