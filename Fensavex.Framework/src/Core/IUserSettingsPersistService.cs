using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Writes a player's settings to storage.
	/// </summary>
	public interface IUserSettingsPersistService
	{
		void Save(PlayerIndex playerIndex);
	}
}
