/*
 * Declares a contract that lets callers push a value into implementers.
 */
namespace Fensavex.Game.Poker.GameLogic.AI
{
	public interface IAIPlayerDataSyncHelper
	{
		/// <summary>
		/// Write-only: callers can set this unsigned value but never read it back.
		/// </summary>
		uint RandAssuranceAgainstSuspicion { set; }
	}
}
