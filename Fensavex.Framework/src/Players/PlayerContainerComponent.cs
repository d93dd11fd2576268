/*
 * Holds the game's players in a list, in the order they were added, and calls each player's Update
 * once per frame. Players that implement IDisposable are disposed whenever they leave the
 * container, through Remove, RemoveAll or ReplacePlayer. IDs come from a counter inside the
 * container, and every lookup scans the list linearly.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework;

using Fensavex.Framework.Core;


namespace Fensavex.Framework.Players {
    public class PlayerContainerComponent : GameComponent, IPlayerContainer {
        public PlayerContainerComponent(Game game) : base(game) {
            // The counter starts at 0, so the first CreatePlayerID call returns 1.
            _currentPlayerID = 0;
            _players = new List<IPlayer>(16);
        }
        #region Game component overrides
        public override void Initialize() {
            base.Initialize();
        }

        public override void Update(GameTime gameTime) {
            UpdatePlayers(gameTime);
            base.Update(gameTime);
        }
        #endregion

        #region IPlayerContainer methods
        public void Add(IPlayer player) {
            _players.Add(player);
        }

        /// <summary>
        /// Disposal happens before removal, whether or not the player is in the list.
        /// </summary>
        public void Remove(IPlayer player) {
            IDisposable disposablePlayer = player as IDisposable;
            if (disposablePlayer != null) {
                disposablePlayer.Dispose();
            }

            _players.Remove(player);
        }

        public int CreatePlayerID() {
            // Atomic increment, so concurrent callers each receive a distinct ID.
            return Interlocked.Increment(ref _currentPlayerID);
        }

        public IPlayer FindPlayerByID(int id) {
            FindByIDPredicate predicate = new FindByIDPredicate(id);
            // List.Find returns null when no player matches; if IDs repeat, the first match wins.
            return _players.Find(predicate.PredicateMethod);
        }

        public IPlayer FindPlayerByGamertag(string gamertag) {
            FindByGamertagPredicate predicate = new FindByGamertagPredicate(gamertag);
            // Names are compared with ordinal, case-sensitive string equality.
            return _players.Find(predicate.PredicateMethod);
        }


        public IPlayer GetPlayerByIndex(int index) {
            if (index < 0 || index >= _players.Count) {
                throw new ArgumentOutOfRangeException("index");
            }

            return _players[index];
        }

        public int Count { get { return _players.Count; } }

        public void RemoveAll() {
            for (int i = 0; i < _players.Count; i++) {
                IDisposable disposablePlayer = _players[i] as IDisposable;
                if (disposablePlayer != null) {
                    disposablePlayer.Dispose();
                }
            }

            _players.Clear();
        }

        public int GetPlayerIndexByID(int id) {
            for (int i = 0; i < _players.Count; i++) {
                if (_players[i].ID == id) {
                    return i;
                }
            }

            // The result is a position in this list, not a PlayerIndex; the sentinel marks an
            // unknown ID.
            return UsefulConstants.InvalidPlayerIndex;
        }

        /// <summary>
        /// The replacement goes into the old player's slot and the old one is disposed. If the old
        /// player is not in the list, Insert throws before anything is disposed.
        /// </summary>
        public void ReplacePlayer(IPlayer player, IPlayer toPlayer) {
            int playerIndex = GetPlayerIndexByID(player.ID);

            // Example: with [A, B, C], replacing B by D inserts at 1, giving [A, D, B, C], and
            // then removing B leaves [A, D, C].
            _players.Insert(playerIndex, toPlayer);
            _players.Remove(player);

            IDisposable disposablePlayer = player as IDisposable;
            if (disposablePlayer != null) {
                disposablePlayer.Dispose();
            }
        }
        #endregion

        private class FindByIDPredicate {
            public FindByIDPredicate(int id) {
                _id = id;
            }

            public bool PredicateMethod(IPlayer player) {
                return player.ID == _id;
            }

            private int _id;
        }

        private class FindByGamertagPredicate {
            public FindByGamertagPredicate(string gamertag) {
                _gamertag = gamertag;
            }

            public bool PredicateMethod(IPlayer player) {
                return player.Name == _gamertag;
            }

            private string _gamertag;
        }

        #region Internals


        private void UpdatePlayers(GameTime gameTime) {
            // If a player adds or removes players from its own Update, the list changes during
            // enumeration and foreach throws InvalidOperationException.
            foreach (IPlayer player in _players) {
                player.Update(gameTime);
            }
        }


        /// <summary>
        /// Changed only through Interlocked in CreatePlayerID.
        /// </summary>
        private int _currentPlayerID;
        private List<IPlayer> _players;
        #endregion
    }
}
