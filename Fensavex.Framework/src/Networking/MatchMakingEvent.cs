/*
 * Groups the static event IDs for matchmaking. They cover network session creation, search,
 * joining and ending, status changes, host migration and spoiled sessions; gamers joining and
 * leaving and avatar changes; lobby readiness, start and exit; and the steps for validating,
 * accepting and joining invites. The class is tagged with EventIDAttribute.
 */
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Networking
{
    [EventIDAttribute]
    public class MatchMakingEvent
    {
        public static EventID NetworkGamerJoined;
        public static EventID NetworkGamerLeft;
        public static EventID NetworkSessionCreated;
        public static EventID NetworkSessionEnd;
        public static EventID NetworkSessionSearch;
        public static EventID NetworkSessionJoin;
        public static EventID NetworkSessionStatusChanged;
        public static EventID PlayerAvatarChanged;
        public static EventID NetworkSessionHostMigrated;
        public static EventID NetworkSessionSpoiled;

        // Lobby events
        public static EventID LobbyPlayerJoined;
        public static EventID LobbyScreenReady;
        public static EventID LobbyScreenStatusChanged;
        public static EventID LobbyShouldStartGame;
        public static EventID RequestLobbyExit;

        //Invite events-
        public static EventID InviteValidate;
        public static EventID InviteValidateResult;
        public static EventID InviteAccepted;
        public static EventID InviteAcceptedResult;
        public static EventID JoinInvite;
        public static EventID JoinInviteReady;
    }
}
