/*
 * Runs the non-host side of state synchronization with the session host. BeginSynchronization
 * drops any earlier round. For each local gamer the helper says should sync, it creates a context
 * with a fresh context ID and sends the host a NetworkSyncRequest that carries that player's sync
 * pattern. Each context then advances as events arrive. A data request from the host is applied
 * and moves the context to WaitingForUI. The UI confirmation moves it to WaitingForSignOff and
 * sends a response to the host. A sign-off moves it to SignOff. Update ends the round once every
 * context has signed off, or restarts it after a gamer has left. Dispose removes the event
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Event;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Fensavex.Framework.Core;
using Fensavex.Framework.Players;

namespace Fensavex.Framework.Networking.Synchronization
{
    public class PeerSyncAlgorithm : ISyncAlgorithm, IDisposable
    {
        private ISynchronizationHelper _syncHelper;
        private IEventService _eventService;
        private IMessagingService _messagingService;
        private IPlayerContainer _playerContainer;
        private IMatchMaking _matchMaking;
        /// <summary>
        /// Each round gets new context IDs. Data requests and UI confirmations are matched by both
        /// player and context ID, so replies tagged for an earlier round find no context.
        /// </summary>
        private ContextIDGenerator _idGen;

        /// <summary>
        /// One context per local player taking part in the current round.
        /// </summary>
        private List<SyncContext> _players;
        private PeerState _status;
        /// <summary>
        /// Set by the gamer-left event and consumed by Update, so a departure causes at most one
        /// restart per Update.
        /// </summary>
        private bool _gamersLeft;

        private enum PeerState
        {
            Idle,
            Synching
        }

        private enum PlayerState
        {
            Idle,
            WaitingForUI,
            WaitingForSignOff,
            SignOff
        }

        /// <summary>
        /// A reference type, so a handler that changes the Status of a context taken from _players
        /// changes the stored entry itself.
        /// </summary>
        private class SyncContext
        {
            public IPlayer Player;
            public UInt32 ContextID;
            public PlayerState Status;

            public SyncContext()
            {
                Player = null;
                ContextID = 0;
                Status = PlayerState.Idle;
            }
        }

        /// <summary>
        /// Looks up all the services and subscribes to events at once. The services must be
        /// registered before construction, and the instance keeps receiving events until Dispose.
        /// </summary>
        public PeerSyncAlgorithm( ISynchronizationHelper syncHelper )
        {
            _syncHelper = syncHelper;
            _idGen = new ContextIDGenerator();

            _players = new List<SyncContext>( UsefulConstants.MaxPlayerCount );
            _status = PeerState.Idle;
            _eventService = GameServices<IEventService>.GetService();
            _messagingService = GameServices<IMessagingService>.GetService();
            _playerContainer = GameServices<IPlayerContainer>.GetService();
            _matchMaking = GameServices<IMatchMaking>.GetService();
            SubscribeToEvents();

            _gamersLeft = false;
        }

        /// <summary>
        /// Returns null when no session is active, or when the session host is not in the player
        /// container.
        /// </summary>
        private IPlayer FindHost()
        {
            IPlayer host = null;
            if (_matchMaking.IsSessionActive)
            {
                host = _playerContainer.FindPlayerByID( _matchMaking.Host.Id );
            }

            return host;
        }

        /// <summary>
        /// Returns the index of the context that matches both the player's ID and the context ID,
        /// or -1. The player must not be null, since its ID is read.
        /// </summary>
        private int FindSyncContext( IPlayer player, UInt32 contextID )
        {
            int result = -1;
            for (int i = 0; i < _players.Count; i++)
            {
                if (null != _players[i].Player &&
                    _players[i].ContextID == contextID &&
                    _players[i].Player.ID == player.ID)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches on the player alone and returns the first context for that player, or -1.
        /// </summary>
        private int FindSyncContext( IPlayer player )
        {
            int result = -1;
            for (int i = 0; i < _players.Count; i++)
            {
                if (null != _players[i].Player &&
                    _players[i].Player.ID == player.ID)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        private void SubscribeToEvents()
        {
            _eventService.Subscribe( SynchronizationEvents.NetworkSyncDataRequest, this, new EventDelegate( OnSyncDataRequest ) );
            _eventService.Subscribe( SynchronizationEvents.NetworkSyncSignoffRequest, this, new EventDelegate( OnSignoffRequest ) );
            _eventService.Subscribe( SynchronizationEvents.UIGameStateChangeReflected, this, new EventDelegate( OnGameUIReady ) );
            _eventService.Subscribe( SynchronizationEvents.NetworkNewHostReady, this, new EventDelegate( OnNewHostReady ) );
            _eventService.Subscribe( MatchMakingEvent.NetworkGamerLeft, this, new EventDelegate( OnNetworkGamerLeft ) );
        }

        private void UnsubscribeFromEvents()
        {
            _eventService.UnsubscribeAll( this );
        }

        private void OnSyncDataRequest( EventID eventID, object sender, EventComponentArgs args )
        {
            // The casts throw InvalidCastException if the event carries any other argument types.
            NetworkMessageEventArgs nmea = (NetworkMessageEventArgs)args;
            SynchronizationDataRequestArgs sdra = (SynchronizationDataRequestArgs)nmea.Args;
            // The context is looked up for the local recipient. A request whose context ID belongs
            // to another round is ignored.
            int index = FindSyncContext( nmea.To, sdra.ContextID );
            if (index >= 0)
            {
                // The data is applied before the status changes and before SyncDataApplied is
                // posted, so listeners to that event see the data already applied.
                _syncHelper.ApplySyncData( nmea.To, sdra.SyncData );

                SyncContext context = _players[index];
                context.Status = PlayerState.WaitingForUI;
                _eventService.PostEvent( SynchronizationEvents.SyncDataApplied, this, new SyncDataAppliedArgs( context.Player, context.ContextID ) );
            }
        }

        private void OnSignoffRequest( EventID eventID, object sender, EventComponentArgs args )
        {
            NetworkMessageEventArgs nmea = (NetworkMessageEventArgs)args;
            SynchronizationSignoffArgs ssa = (SynchronizationSignoffArgs)nmea.Args;
            // Sign-off is matched by the recipient player alone.
            int index = FindSyncContext( nmea.To );
            if (index >= 0)
            {
                _players[index].Status = PlayerState.SignOff;
            }
        }

        private void OnGameUIReady( EventID eventID, object sender, EventComponentArgs args )
        {
            UIGameStateChangeReflectedArgs gsra = (UIGameStateChangeReflectedArgs)args;
            int index = FindSyncContext( gsra.Player, gsra.ContextID );
            if (index >= 0)
            {
                SyncContext context = _players[index];
                // Only a context in WaitingForUI reacts, so a repeated confirmation does not send
                // a second response.
                if (PlayerState.WaitingForUI == context.Status)
                {
                    context.Status = PlayerState.WaitingForSignOff;
                    IPlayer host = FindHost();
                    if (null != host)
                    {
                        // The status has already advanced, so when no host is found the response
                        // is simply not sent.
                        _messagingService.PostMessage( context.Player, host, SynchronizationEvents.NetworkSyncDataResponse, new SynchronizationDataResponseArgs( context.ContextID ) );
                    }
                }
            }
        }

        private void OnNewHostReady( EventID eventID, object sender, EventComponentArgs args )
        {
            // A new host restarts synchronization only if a round was already in progress.
            if (IsSyncPending())
            {
                BeginSynchronization();
            }
        }

        private void OnNetworkGamerLeft( EventID eventID, object sender, EventComponentArgs args )
        {
            // Only sets the flag; the restart itself happens in Update.
            _gamersLeft = true;
        }

        /// <summary>
        /// With no contexts at all, for example when no host was found or no local player needed to
        /// sync, the check passes at once. The round then ends on the next Update, with nothing to
        /// release.
        /// </summary>
        private void CheckAllPlayersSignedOff()
        {
            bool signedOff = true;
            for (int i = 0; i < _players.Count; i++)
            {
                if (PlayerState.SignOff != _players[i].Status)
                {
                    signedOff = false;
                    break;
                }
            }

            if (signedOff)
            {
                for (int i = 0; i < _players.Count; i++)
                {
                    _syncHelper.ReleaseSyncPattern( _players[i].Player );
                }
                _players.Clear();

                _status = PeerState.Idle;

                SyncAlgorithmHelper.AdvertiseSyncReady( _eventService, 0, this );
            }
        }

        #region ISyncAlgorithm Members

        public void Update( GameTime gameTime )
        {
            if (IsSyncPending())
            {
                // A departed gamer takes precedence: the round restarts and the sign-off check is
                // skipped for this Update.
                if (_gamersLeft)
                {
                    BeginSynchronization();
                    _gamersLeft = false;
                }
                else
                {
                    CheckAllPlayersSignedOff();
                }
            }
        }

        public bool IsSyncPending()
        {
            return _status != PeerState.Idle;
        }

        public void BeginSynchronization()
        {
            // Without an active session it advertises readiness at once and never enters Synching.
            if (_matchMaking.IsSessionActive)
            {
                _gamersLeft = false;
                // Patterns from the previous round are released before its contexts are dropped.
                for (int i = 0; i < _players.Count; i++)
                {
                    _syncHelper.ReleaseSyncPattern( _players[i].Player );
                }
                _players.Clear();
                // Synching is set even if the host lookup below fails, in which case no contexts
                // are created.
                _status = PeerState.Synching;

                GamerCollection<LocalNetworkGamer> gamers = _matchMaking.LocalGamers;
                IPlayer host = FindHost();
                if (null != host)
                {
                    // Fetched once per round and sent with every request.
                    int[] inGameLivePlayers = _syncHelper.GetInGameLivePlayers();
                    for (int i = 0; i < gamers.Count; i++)
                    {
                        IPlayer player = _playerContainer.FindPlayerByID( gamers[i].Id );
                        if ( _syncHelper.IsPlayerShouldSync(player))
                        {
                            SyncContext sc = new SyncContext();
                            sc.ContextID = _idGen.Generate();
                            sc.Player = player;
                            // Contexts start in WaitingForSignOff; a data request from the host
                            // then moves them back to WaitingForUI.
                            sc.Status = PlayerState.WaitingForSignOff;

                            // The pattern must be prepared before GetSyncPattern reads it into the
                            // request.
                            _syncHelper.PrepareSyncPattern( player );
                            _players.Add( sc );

                            SynchronizationRequestArgs request = new SynchronizationRequestArgs( sc.ContextID, _syncHelper.GetSyncPattern( player ), inGameLivePlayers );

                            _messagingService.PostMessage( player, host, SynchronizationEvents.NetworkSyncRequest, request );
                        }
                    }
                }

                // SyncStarted is advertised even when no host was found and no request was sent.
                SyncAlgorithmHelper.AdvertiseSyncStarted( _eventService, 0, this );
            }
            else
            {
                SyncAlgorithmHelper.AdvertiseSyncReady( _eventService, 0, this );
            }
        }

        /// <summary>
        /// Aborts unconditionally. It releases every pattern, clears the pending gamer-left flag,
        /// returns to Idle and advertises readiness.
        /// </summary>
        public void BreakSynchronization()
        {
            for (int i = 0; i < _players.Count; i++)
            {
                _syncHelper.ReleaseSyncPattern( _players[i].Player );
            }
            _gamersLeft = false;
            _status = PeerState.Idle;
            _players.Clear();

            SyncAlgorithmHelper.AdvertiseSyncReady( _eventService, 0, this );
        }

        /// <summary>
        /// For example, with no session it returns true, with a remote host true, and with a local
        /// host false.
        /// </summary>
        public bool IsProperAlgorithm()
        {
            return !_matchMaking.IsSessionActive || !_matchMaking.Host.IsLocal;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Removes every subscription this instance holds; events are not delivered to it
            // afterwards.
            UnsubscribeFromEvents();
        }

        #endregion
    }
}
