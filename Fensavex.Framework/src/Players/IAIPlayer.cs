using Fensavex.Framework.Core;
using Fensavex.Framework.GameLogic.AI;

namespace Fensavex.Framework.Players
{
	/// <summary>
	/// A computer-controlled player: the person it plays and the thinker that decides for it.
	/// </summary>
	public interface IAIPlayer : IPlayer
	{
		PersonInfo PersonInfo { get; }

		IAIThinker Thinker { get; }
	}
}
