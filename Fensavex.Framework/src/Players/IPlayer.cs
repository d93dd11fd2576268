using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Players
{
	/// <summary>
	/// A participant of the game, local, remote or computer-controlled, as the player container
	/// holds it.
	/// </summary>
	public interface IPlayer
	{
		string Name { get; }

		bool Active { get; set; }

		int ID { get; }

		void Initialize();

		void Update(GameTime time);

		void SendEvent(IPlayer from, EventID eventID, EventComponentArgs args);
	}
}
