using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Fensavex.Framework.Event;
using Fensavex.Framework.Players;
using Fensavex.Framework.Core;
using Fensavex.Framework.Core.Leaderboards;

namespace Fensavex.Framework.Networking
{
    /// <summary>
    /// Network lobby event identifiers.
    /// </summary>
    [EventID]
    public class NetworkEvent
    {
        /// <summary>
        /// Event that a data got arrived.
        /// </summary>
        public static EventID NetworkDataRulesEvent;

        /// <summary>
        /// Event that player is ready.
        /// </summary>
        public static EventID NetworkPlayerRulesReady;

        /// <summary>
        /// Player avatar data ready event.
        /// </summary>
        public static EventID NetworkPlayerAvatarReady;

        /// <summary>
        /// Startgame event.
        /// </summary>
        public static EventID NetworkLobbyGameStarted;

        /// <summary>
        /// User is done with lobby.
        /// </summary>
        public static EventID LobbyUIReady;
    }

    /// <summary>
    /// Data rules events arguments.
    /// </summary>
    [System.Serializable]
    public class NetworkDataRulesArgs : EventComponentArgs
    {
        /// <summary>
        /// Data rules to transfer.
        /// </summary>
        private object _rules;

        /// <summary>
        /// Query context.
        /// </summary>
        public object Rules
        {
            get { return _rules; }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public NetworkDataRulesArgs()
        {
            _rules = null;
        }

        /// <summary>
        /// Generates event with data for transfering.
        /// </summary>
        /// <param name="rules">Data to transfer.</param>
        public NetworkDataRulesArgs(object rules)
        {
            _rules = rules;
        }
    }

    /// <summary>
    /// Player avatar events arguments.
    /// </summary>
    [System.Serializable]
    public class NetworkPlayerAvatarArgs : EventComponentArgs
    {
        /// <summary>
        /// Avatar data to transfer.
        /// </summary>
        private byte[] _avatarData;

        /// <summary>
        /// Avatar data.
        /// </summary>
        public byte[] Data
        {
            get { return _avatarData; }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public NetworkPlayerAvatarArgs()
        {
            _avatarData = null;
        }

        /// <summary>
        /// Generates event with data for transfering.
        /// </summary>
        /// <param name="data">Data to transfer.</param>
        public NetworkPlayerAvatarArgs(byte[] data)
        {
            _avatarData = data;
        }
    }

    /// <summary>
    /// Player ready events arguments.
    /// </summary>
    [System.Serializable]
    public class NetworkPlayerRulesReadyArgs : EventComponentArgs
    {
        /// <summary>
        /// Gamertag to transfer.
        /// </summary>
        private string _gamerTag;

        /// <summary>
        /// Lobby ready state to transfer.
        /// </summary>
        private bool _lobbyReady;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public NetworkPlayerRulesReadyArgs()
        {
            _gamerTag = null;
            _lobbyReady = false;
        }

        /// <summary>
        /// Generates event with data for transfering.
        /// </summary>
        /// <param name="gamerTag">Gamertag.</param>
        /// <param name="lobbyReady">Lobby ready state.</param>
        public NetworkPlayerRulesReadyArgs(string gamerTag, bool lobbyReady)
        {
            _gamerTag = gamerTag;
            _lobbyReady = lobbyReady;
        }

        /// <summary>
        /// Gamer tag name.
        /// </summary>
        public string GamerTag
        {
            get { return _gamerTag; }
        }

        /// <summary>
        /// Lobby is ready.
        /// </summary>
        public bool LobbyReady
        {
            get { return _lobbyReady; }
        }
    }

    /// <summary>
    /// Handles lobby session events.
    /// </summary>
    public class LobbyHandler : System.IDisposable
    {
        /// <summary>
        /// Implement initialize for lobby.
        /// </summary>
        public void Initialize()
        {
            // Subscriptions go to the shared event service; Dispose removes them all for this
            // instance.
            SubscribeToEvents();
        }

        /// <summary>
        /// Disopses of subscriptions.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Subscribes to session events.
        /// </summary>
        private void SubscribeToEvents()
        {
            // Get event service.
            IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

            // Subscribes to events.
            eventService.Subscribe(MatchMakingEvent.NetworkGamerJoined, this, OnGamerJoined);
            eventService.Subscribe(NetworkEvent.NetworkDataRulesEvent, this, OnDataRulesArrived);
            eventService.Subscribe(NetworkEvent.NetworkPlayerRulesReady, this, OnPlayerDataRulesReady);
            eventService.Subscribe(MatchMakingEvent.LobbyShouldStartGame, this, OnLobbyShouldStartGame);
            eventService.Subscribe(MatchMakingEvent.NetworkGamerLeft, this, OnGamerLeft);
            eventService.Subscribe(MatchMakingEvent.RequestLobbyExit, this, OnRequestLobbyExit);
            eventService.Subscribe(NetworkEvent.NetworkPlayerAvatarReady, this, OnAvatarReady);
            eventService.Subscribe(MatchMakingEvent.LobbyScreenReady, this, OnLobbyScreenReady);
            eventService.Subscribe(NetworkEvent.LobbyUIReady, this, OnPeerLobbyScreenReady);
        }

        /// <summary>
        /// Unsubscribe all events.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            // Get event service.
            IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

            // Unsubscribe all from this object.
            eventService.UnsubscribeAll(this);
        }

        /// <summary>
        /// Gamer joined the session.
        /// </summary>
        private void OnGamerJoined(EventID eventID, object sender, EventComponentArgs args)
        {
            NetworkPlayerStatusChangedEventArgs typedArgs = (NetworkPlayerStatusChangedEventArgs)args;
            // Joins from gamers already gone are ignored, so no player object is created for them.
            if(typedArgs.Gamer.IsDisposed || typedArgs.Gamer.HasLeftSession)
            {
                return;
            }

            // Get current state.
            IMessagingService messagingService = (IMessagingService)GameServiceHelper.GetService(typeof(IMessagingService));
            IMatchMaking matchmaking = (IMatchMaking)GameServiceHelper.GetService(typeof(IMatchMaking));
            IPlayerContainer players = (IPlayerContainer)GameServiceHelper.GetService(typeof(IPlayerContainer));

            // Add player to collection.
            IPlayer newPlayer = CreateLobbyPlayer(typedArgs.Gamer.Id, typedArgs.Gamer);
            // The player is added before the loops below, so the newcomer is also among the
            // recipients considered.
            players.Add(newPlayer);

            // Player gamertag is not assigned.
            if (newPlayer is ILocalPlayer && newPlayer is ILivePlayer && (newPlayer as ILivePlayer).GamerTag == null)
            {
                // Get leaderboard service.
                ILeaderboardService leaderboardService = (ILeaderboardService)GameServiceHelper.GetService(typeof(ILeaderboardService));

                // The gamertag is filled from the leaderboard service only for local gamers that
                // have none yet.
                LocalNetworkGamer localGamer = (newPlayer as ILivePlayer).LiveGamer as LocalNetworkGamer;
                if (localGamer != null)
                {
                    PlayerIndex index = localGamer.SignedInGamer.PlayerIndex;
                    (newPlayer as ILivePlayer).GamerTag = leaderboardService.GetMyLeaderboardGamertag(index);
                }
            }

            // Send rules.
            if (matchmaking.Host.IsLocal)
            {
                // Get host.
                IPlayer hostPlayer = players.FindPlayerByID(matchmaking.Host.Id);

                // Create send event.
                NetworkDataRulesArgs sendEventArgs = new NetworkDataRulesArgs(matchmaking.Rules);

                // Send data to peer.
                messagingService.PostMessage(hostPlayer, newPlayer, NetworkEvent.NetworkDataRulesEvent, sendEventArgs);
            }

            // Send all other lobby players ready events.
            for (int i = 0; i < players.Count; i++)
            {
                // Every local player that already has rules data re-announces its tag, readiness
                // and avatar to the newcomer, so a late joiner learns state sent before it
                // arrived.
                IPlayer player = players.GetPlayerByIndex(i);

                if (player is ILocalPlayer)
                {
                    ILobbyPlayer lobbyPlayer = player as ILobbyPlayer;
                    if (lobbyPlayer != null && lobbyPlayer.IsDataReady)
                    {
                        ILivePlayer livePlayer = player as ILivePlayer;
                        NetworkPlayerRulesReadyArgs sendEventArgs = new NetworkPlayerRulesReadyArgs(livePlayer.GamerTag, lobbyPlayer.IsLobbyReady);
                        messagingService.PostMessage(player, newPlayer, NetworkEvent.NetworkPlayerRulesReady, sendEventArgs);

                        if (livePlayer != null)
                        {
                            // A local live player is assumed to wrap a LocalNetworkGamer; any
                            // other gamer type makes this cast throw.
                            LocalNetworkGamer gamer = (LocalNetworkGamer)livePlayer.LiveGamer;
                            SignedInGamer signedIn = gamer.SignedInGamer;

                            if (signedIn.Avatar != null)
                            {
                                NetworkPlayerAvatarArgs avatarArgs = new NetworkPlayerAvatarArgs(signedIn.Avatar.Description);
                                messagingService.PostMessage(player, newPlayer, NetworkEvent.NetworkPlayerAvatarReady, avatarArgs);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gamer left the session.
        /// </summary>
        private void OnGamerLeft(EventID eventID, object sender, EventComponentArgs args)
        {
            // Deserialize event args.
            NetworkPlayerStatusChangedEventArgs typedArgs = (NetworkPlayerStatusChangedEventArgs)args;

            // Get parameters needed.
            IPlayerContainer players = GameServices<IPlayerContainer>.GetService();

            // Get left player.
            IPlayer leftPlayer = players.FindPlayerByID(typedArgs.Gamer.Id);

            // Convert to lobby player.
            ILobbyPlayer lobbyPlayer = (leftPlayer as ILobbyPlayer);

            // Remove lobby player.
            if (lobbyPlayer != null)
            {
                players.Remove(leftPlayer);
            }
        }

        /// <summary>
        /// Event about when user receives data about current game.
        /// </summary>
        /// <param name="eventID">Event ID.</param>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnDataRulesArrived(EventID eventID, object sender, EventComponentArgs args)
        {
            // Deserialize event args.
            NetworkMessageEventArgs typedArgs = (NetworkMessageEventArgs)args;
            // The host sends rules to each joiner; this peer adopts them, replacing its own.
            NetworkDataRulesArgs dataRulesArgs = (NetworkDataRulesArgs)typedArgs.Args;

            // Get parameters needed.
            IMessagingService messagingService = (IMessagingService)GameServiceHelper.GetService(typeof(IMessagingService));
            IMatchMaking matchmaking = (IMatchMaking)GameServiceHelper.GetService(typeof(IMatchMaking));

            // Set received data to lobby.
            matchmaking.Rules = dataRulesArgs.Rules;

            // Get parameters needed.
            IPlayerContainer players = (IPlayerContainer)GameServiceHelper.GetService(typeof(IPlayerContainer));

            ILivePlayer receiverPlayer = typedArgs.To as ILivePlayer;
            ILobbyPlayer receiverLobbyPlayer = typedArgs.To as ILobbyPlayer;

            // The receiver has the rules from now on, so a gamer joining before its own ready
            // report comes back is told by OnGamerJoined.
            receiverLobbyPlayer.IsDataReady = true;

            // Go through all players and set their status.
            for (int i = 0; i < players.Count; i++)
            {
                // Send event.
                IPlayer player = players.GetPlayerByIndex(i);

                // The receiver's readiness is broadcast to every player, the receiver included,
                // and this dereferences both casts before the null check below.
                NetworkPlayerRulesReadyArgs sendEventArgs = new NetworkPlayerRulesReadyArgs(receiverPlayer.GamerTag, receiverLobbyPlayer.IsLobbyReady);
                messagingService.PostMessage(typedArgs.To, player, NetworkEvent.NetworkPlayerRulesReady, sendEventArgs);

                if(receiverPlayer != null)
                {
                    LocalNetworkGamer gamer = (LocalNetworkGamer)receiverPlayer.LiveGamer;
                    SignedInGamer signedIn = gamer.SignedInGamer;

                    if(signedIn.Avatar != null)
                    {
                        NetworkPlayerAvatarArgs avatarArgs = new NetworkPlayerAvatarArgs(signedIn.Avatar.Description);
                        messagingService.PostMessage(typedArgs.To, player, NetworkEvent.NetworkPlayerAvatarReady, avatarArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Event about when user is done with lobby setup.
        /// </summary>
        /// <param name="eventID">Event ID.</param>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnPlayerDataRulesReady(EventID eventID, object sender, EventComponentArgs args)
        {
            // Deserialize event args.
            NetworkMessageEventArgs typedArgs = (NetworkMessageEventArgs)args;
            // Remote gamertags arrive here; local players keep the tag they resolved themselves.
            NetworkPlayerRulesReadyArgs dataRulesArgs = (NetworkPlayerRulesReadyArgs)typedArgs.Args;

            ILobbyPlayer lobbyPlayer = typedArgs.From as ILobbyPlayer;
            ILivePlayer livePlayer = typedArgs.From as ILivePlayer;

            // Set gamertag of remote players.
            if (livePlayer != null && !(livePlayer is ILocalPlayer))
            {
                livePlayer.GamerTag = dataRulesArgs.GamerTag;
            }

            // Mark current remote player as ready.
            if (lobbyPlayer != null)
            {
                // Set ready value to true.
                lobbyPlayer.IsDataReady = true;
                // OR keeps a player ready once set: a later false never clears it.
                lobbyPlayer.IsLobbyReady |= dataRulesArgs.LobbyReady;

                // Notify listeners about data transferred.
                IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

                // Notify listeners about data transferred.
                eventService.PostEvent(MatchMakingEvent.LobbyPlayerJoined, this, new NetworkPlayerStatusChangedEventArgs(livePlayer.LiveGamer as NetworkGamer, livePlayer.GamerTag));
            }
        }

        /// <summary>
        /// Event handler about lobby game needs to be started.
        /// </summary>
        /// <param name="eventID">Event ID.</param>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnLobbyShouldStartGame(EventID eventID, object sender, EventComponentArgs args)
        {
            // Peers ignore this request; only the local host posts the start message.
            IMatchMaking matchmaking = (IMatchMaking)GameServiceHelper.GetService(typeof(IMatchMaking));

            // Only host sends start game command.
            if (matchmaking.Host.IsLocal)
            {
                LobbyShouldStartGameEventArgs typedArgs = (LobbyShouldStartGameEventArgs)args;

                IPlayerContainer players = (IPlayerContainer)GameServiceHelper.GetService(typeof(IPlayerContainer));
                IMessagingService messagingService = (IMessagingService)GameServiceHelper.GetService(typeof(IMessagingService));

                IPlayer hostPlayer = players.FindPlayerByID(matchmaking.Host.Id);
                NetworkLobbyGameStartedEventArgs eventArgs = new NetworkLobbyGameStartedEventArgs(typedArgs.StartContext);

                // Send send to all players start command.
                for (int i = 0; i < players.Count; i++)
                {
                    // The start message goes to every lobby player, the host itself included,
                    // sharing one args object.
                    IPlayer player = players.GetPlayerByIndex(i);
                    if (player is ILobbyPlayer)
                    {
                        messagingService.PostMessage(hostPlayer, player, NetworkEvent.NetworkLobbyGameStarted, eventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Exit from lobby.
        /// </summary>
        private void OnRequestLobbyExit(EventID eventID, object sender, EventComponentArgs args)
        {
            // Players and rules are cleared before leaving so no lobby state survives into the
            // next session.
            IMatchMaking matchmaking = GameServices<IMatchMaking>.GetService();
            IPlayerContainer players = GameServices<IPlayerContainer>.GetService();

            players.RemoveAll();
            matchmaking.Rules = null;
            matchmaking.LeaveSession();
        }

        /// <summary>
        /// Avatar messages set the avatar only for remote players; the change event is posted for
        /// local senders too.
        /// </summary>
        private void OnAvatarReady(EventID eventID, object sender, EventComponentArgs args)
        {
            NetworkMessageEventArgs typedArgs = (NetworkMessageEventArgs)args;
            NetworkPlayerAvatarArgs avatarArgs = (NetworkPlayerAvatarArgs)typedArgs.Args;

            ILivePlayer livePlayer = typedArgs.From as ILivePlayer;
            if (livePlayer != null && !(livePlayer is ILocalPlayer))
            {
                livePlayer.Avatar = new AvatarDescription(avatarArgs.Data);
            }

            IEventService eventService = GameServices<IEventService>.GetService();
            eventService.PostEvent(MatchMakingEvent.PlayerAvatarChanged, this, new PlayerAvatarChangedEventArgs(typedArgs.From));
        }

        /// <summary>
        /// View is created.
        /// </summary>
        /// <param name="eventID">Event ID.</param>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnLobbyScreenReady(EventID eventID, object sender, EventComponentArgs args)
        {
            // Get matchmaking.
            IMatchMaking matchmaking = (IMatchMaking)GameServiceHelper.GetService(typeof(IMatchMaking));
            IPlayerContainer players = (IPlayerContainer)GameServiceHelper.GetService(typeof(IPlayerContainer));
            IMessagingService messagingService = (IMessagingService)GameServiceHelper.GetService(typeof(IMessagingService));

            // Each local player sends LobbyUIReady to every player, itself included, so n local
            // and m total players send n×m messages.
            for (int senderIndex = 0; senderIndex < players.Count; senderIndex++)
            {
                IPlayer player = players.GetPlayerByIndex(senderIndex);
                if (player is ILocalPlayer)
                {
                    for (int index = 0; index < players.Count; index++)
                    {
                        IPlayer target = players.GetPlayerByIndex(index);
                        messagingService.PostMessage(player, target, NetworkEvent.LobbyUIReady, null);
                    }
                }
            }
        }

        /// <summary>
        /// Peer view is created.
        /// </summary>
        /// <param name="eventID">Event ID.</param>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnPeerLobbyScreenReady(EventID eventID, object sender, EventComponentArgs args)
        {
            // Deserialize event args.
            NetworkMessageEventArgs typedArgs = (NetworkMessageEventArgs)args;

            // Get parameters needed.
            IPlayerContainer players = (IPlayerContainer)GameServiceHelper.GetService(typeof(IPlayerContainer));

            // Get sending lobby player.
            ILobbyPlayer lobbyPlayer = typedArgs.From as ILobbyPlayer;

            // Any screen-ready message marks the sender lobby-ready; the status event carries no
            // arguments.
            if (lobbyPlayer != null)
            {
                // Set state.
                lobbyPlayer.IsLobbyReady = true;

                // Notify listeners about status change.
                IEventService eventService = GameServices<IEventService>.GetService();
                eventService.PostEvent(MatchMakingEvent.LobbyScreenStatusChanged, this, null);
            }
        }

        /// <summary>
        /// Creates lobby player for a local or remote gamer.
        /// </summary>
        /// <param name="id">Player id.</param>
        /// <param name="gamer">Player gameer.</param>
        /// <returns>New lobby player.</returns>
        private IPlayer CreateLobbyPlayer(int id, Gamer gamer)
        {
            // Local gamers get a player with a transport service for sending; all others become
            // remote players.
            IPlayer newPlayer = null;

            if (gamer is LocalNetworkGamer)
            {
                ITransportService transportService = (ITransportService)GameServiceHelper.GetService(typeof(ITransportService));
                newPlayer = new LobbyLocalNetworkPlayer(id, gamer as LocalNetworkGamer, transportService);
            }
            else
            {
                newPlayer = new LobbyRemoteNetworkPlayer(id, gamer as NetworkGamer);
            }

            return newPlayer;
        }
    }
}
