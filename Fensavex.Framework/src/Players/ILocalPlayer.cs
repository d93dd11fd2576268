using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.Players
{
	/// <summary>
	/// A player signed in on this machine.
	/// </summary>
	public interface ILocalPlayer : IPlayer
	{
		PlayerIndex PlayerIndex { get; }

		GamerPrivileges Privileges { get; }
	}
}
