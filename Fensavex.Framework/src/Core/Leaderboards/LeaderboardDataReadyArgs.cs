/*
 * Event arguments holding plain settable values for a leaderboard result: a PlayerIndex, an
 * integer leaderboard ID, an array of LeaderboardRecord, a row-count limit and a sender object,
 * with no logic of their own.
 */
using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Core.Leaderboards
{
	public class LeaderboardDataReadyArgs : EventComponentArgs
	{
		PlayerIndex _playerIndex;
		int _leaderboardId;
		LeaderboardRecord[] _records;

		public PlayerIndex PlayerIndex
		{
			get { return _playerIndex; }
			set { _playerIndex = value; }
		}

		public int LeaderboardId
		{
			get { return _leaderboardId; }
			set { _leaderboardId = value; }
		}

		public LeaderboardRecord[] Records
		{
			get { return _records; }
			set { _records = value; }
		}

		public int MaxNumberOfRows
		{
			get;
			set;			
		}

		public object Sender
		{
			get;
			set;
		}
	}
}
