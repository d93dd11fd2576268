namespace Fensavex.Framework.GameLogic.AI
{
	/// <summary>
	/// Decision maker of a computer-controlled player.
	/// </summary>
	public interface IAIThinker
	{
	}
}
