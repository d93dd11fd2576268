using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.Players
{
	/// <summary>
	/// A player backed by a LIVE gamer.
	/// </summary>
	public interface ILivePlayer : IPlayer
	{
		Gamer LiveGamer { get; }

		AvatarDescription Avatar { get; set; }

		string GamerTag { get; set; }
	}
}
