using System;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Timers that post an event or call back when they expire.
	/// </summary>
	public interface ITimerService
	{
		/// <summary>
		/// Set timer posting the event on expiry, return its id
		/// </summary>
		uint SetTimer(DateTime startTime, TimeSpan interval, bool recurrent, EventID eventID, object context);

		uint SetTimer(TimeSpan interval, bool recurrent, EventID eventID, object context);

		/// <summary>
		/// Set timer calling back on expiry, return its id
		/// </summary>
		uint SetTimer(DateTime startTime, TimeSpan interval, bool recurrent, TimerDelegate callback, object context);

		uint SetTimer(TimeSpan interval, bool recurrent, TimerDelegate callback, object context);

		void ClearTimer(uint timerID);

		/// <summary>
		/// Return the timer entry, null if there is none with this id
		/// </summary>
		TimerEntry GetTimerInfo(uint timerID);
	}
}
