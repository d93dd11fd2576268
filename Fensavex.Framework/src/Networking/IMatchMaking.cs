/*
 * Manages the network session. Create and search take a rules object and a helper that turns those
 * rules into session properties. JoinInvited takes the context ID from a JoinInvite event together
 * with the local gamers, as InviteTracker supplies them. The properties expose the current
 * session, its host, its gamers and the search results.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fensavex.Framework.Networking
{
	/// <summary>
	/// Creates, finds, joins and leaves the network session; results arrive as MatchMakingEvent
	/// posts.
	/// </summary>
	public interface IMatchMaking
	{
		/// <summary>
		/// privateSlots are counted within maxPlayers. dataRules goes to the helper's
		/// FillSessionProperties.
		/// </summary>
		void CreateSession(NetworkSessionType sessionType, List<SignedInGamer> localGamers, int maxPlayers, int privateSlots, bool allowHostMigration, bool allowJoinInProgress, object dataRules, IMatchMakingHelper helper);

		void LeaveSession();

		void LeaveSession(bool endGame);

		void SearchSession(NetworkSessionType sessionType, List<SignedInGamer> localPlayer, object dataRules, IMatchMakingHelper helper);

		void JoinSession(AvailableNetworkSession networkSession);

		void CancelPendingOperation();

		/// <summary>
		/// The context ID must be the one carried by the JoinInvite event, so that the join matches
		/// the accepted invite.
		/// </summary>
		void JoinInvited(uint contextID, IEnumerable<SignedInGamer> localGamers);

		NetworkGamer Host { get; }

		object Rules { get; set; }

		GamerCollection<NetworkGamer> AllGamers { get; }

		GamerCollection<LocalNetworkGamer> LocalGamers { get; }

		bool IsPlayerLocal(int playerID);

		void ClearSearchResult();

		NetworkSession CurrentNetworkSession { get; }

		AvailableNetworkSessionCollection AvailableSessions { get; }

		bool IsSessionActive { get; }

		HostSessionData HostData { get; set; }

		InviteContext Invite { get; }

		NetworkSession CurrentSession { get; }
	}
}
