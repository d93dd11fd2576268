namespace Fensavex.Framework.Input
{
	/// <summary>
	/// Direction a stick points to; Up is +y. Each compass name and its screen name are one value.
	/// </summary>
	public enum StickDirection
	{
		None = 0,
		North = 1,
		South = 2,
		West = 3,
		East = 4,

		Up = North,
		Down = South,
		Left = West,
		Right = East
	}
}
