namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Timer expiry callback.
	/// </summary>
	public delegate void TimerDelegate(uint timerID, object context);
}
