using System;
using Microsoft.Xna.Framework.Net;

namespace Fensavex.Framework.Players
{
	/// <summary>
	/// A player taking part in a network session, local or remote.
	/// </summary>
	public interface INetworkPlayer : IPlayer
	{
		bool HasVoice { get; }

		bool IsHost { get; }

		bool IsLocal { get; }

		bool IsMutedByLocalPlayer { get; }

		bool IsPrivateSlot { get; }

		bool IsReady { get; }

		bool IsTalking { get; }

		NetworkMachine Machine { get; }

		TimeSpan RoundtripTime { get; }

		NetworkSession Session { get; }
	}
}
