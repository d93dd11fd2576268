using Microsoft.Xna.Framework.Net;

namespace Fensavex.Framework.Networking
{
	/// <summary>
	/// Turns the game's rules into the session properties used to create and search sessions.
	/// </summary>
	public interface IMatchMakingHelper
	{
		NetworkSessionProperties FillSessionProperties(object dataRules);
	}
}
