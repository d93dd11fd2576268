using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Per-player settings table.
	/// </summary>
	public interface IUserSettingsService
	{
		/// <summary>
		/// Read value by key; false, and value untouched, if the key is absent
		/// </summary>
		bool Get<T>(PlayerIndex playerIndex, string key, ref T value);

		/// <summary>
		/// Store value by key in memory
		/// </summary>
		void Set<T>(PlayerIndex playerIndex, string key, T value);

		/// <summary>
		/// Check if the player's settings have been loaded
		/// </summary>
		bool AreSettingsReady(PlayerIndex playerIndex);
	}
}
