/*
 * Tests the player container with players that have no gamer behind them. It covers ID creation,
 * adding, lookup by ID, gamertag and index, per-frame updates, replacement, removal and disposal.
 * The first test ends with RemoveAll and the second calls it in finally, so the container is empty
 * again for later tests in the shared game.
 */
using System;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Players;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class PlayerContainerTests
    {
        /// <summary>
        /// A player that is not backed by a gamer (as a computer player is): counts its updates and
        /// its disposal.
        /// </summary>
        public class PlainPlayer : IPlayer, IDisposable
        {
            public PlainPlayer(int id, string name)
            {
                ID = id;
                Name = name;
            }

            /// <summary>
            /// Name is what FindPlayerByGamertag matches.
            /// </summary>
            public string Name { get; private set; }
            public bool Active { get; set; }
            public int ID { get; private set; }
            /// <summary>
            /// Raised only by Update and set only by Dispose, so the tests can see whether the
            /// container called them.
            /// </summary>
            public int Updates { get; private set; }
            public bool Disposed { get; private set; }

            public void Initialize()
            {
            }

            public void Update(GameTime time)
            {
                Updates++;
            }

            public void SendEvent(IPlayer from, EventID eventID, EventComponentArgs args)
            {
            }

            public void Dispose()
            {
                Disposed = true;
            }
        }

        private readonly GameFixture _game;

        public PlayerContainerTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void RegistryAddsFindsReplacesAndRemovesPlayersAndUpdatesThemEachFrame()
        {
            IPlayerContainer players = _game.Service<IPlayerContainer>();
            // Relies on earlier tests in the collection having emptied the container.
            Assert.Equal(0, players.Count);
            PlainPlayer ann = new PlainPlayer(players.CreatePlayerID(), "Ann");
            PlainPlayer bob = new PlainPlayer(players.CreatePlayerID(), "Bob");
            PlainPlayer cid = new PlainPlayer(players.CreatePlayerID(), "Cid");
            // CreatePlayerID is expected to give positive, strictly increasing IDs.
            Assert.True(ann.ID > 0 && bob.ID > ann.ID && cid.ID > bob.ID);
            players.Add(ann);
            players.Add(bob);
            players.Add(cid);

            Assert.Same(bob, players.FindPlayerByID(bob.ID));
            Assert.Same(cid, players.FindPlayerByGamertag("Cid"));
            Assert.Same(ann, players.GetPlayerByIndex(0));
            // Players are indexed in the order they were added: Ann 0, Bob 1, Cid 2.
            Assert.Equal(2, players.GetPlayerIndexByID(cid.ID));
            Assert.Null(players.FindPlayerByGamertag("Nobody"));
            // An unknown ID gives InvalidPlayerIndex, while an index at or past Count throws.
            Assert.Equal(UsefulConstants.InvalidPlayerIndex, players.GetPlayerIndexByID(cid.ID + 100));
            Assert.Throws<ArgumentOutOfRangeException>(() => players.GetPlayerByIndex(3));

            _game.RunFrames(2);
            // Two frames must update every added player at least twice.
            Assert.True(ann.Updates >= 2 && bob.Updates >= 2 && cid.Updates >= 2);

            // The replacement takes the old player's place; the old one is disposed and gone.
            PlainPlayer dan = new PlainPlayer(players.CreatePlayerID(), "Dan");
            players.ReplacePlayer(bob, dan);
            Assert.True(bob.Disposed);
            Assert.Null(players.FindPlayerByID(bob.ID));
            // Dan takes Bob's index 1, and the count stays 3.
            Assert.Equal(1, players.GetPlayerIndexByID(dan.ID));
            Assert.Equal(3, players.Count);

            players.Remove(ann);
            Assert.True(ann.Disposed);
            // Removing Ann at index 0 moves Dan down from 1 to 0.
            Assert.Same(dan, players.GetPlayerByIndex(0));

            players.RemoveAll();
            Assert.Equal(0, players.Count);
            Assert.True(cid.Disposed && dan.Disposed);
            // Once removed, a player is no longer updated by later frames.
            int updates = cid.Updates;
            _game.RunFrames(1);
            Assert.Equal(updates, cid.Updates);
        }

        [Fact]
        public void ReplacingAPlayerNotInTheRegistryThrowsAndDisposesNothing()
        {
            IPlayerContainer players = _game.Service<IPlayerContainer>();
            PlainPlayer kept = new PlainPlayer(players.CreatePlayerID(), "Kept");
            PlainPlayer absent = new PlainPlayer(players.CreatePlayerID(), "Absent");
            PlainPlayer other = new PlainPlayer(players.CreatePlayerID(), "Other");
            players.Add(kept);
            try
            {
                // A failed replacement leaves the container unchanged and does not dispose the
                // missing player; Other is never added.
                Assert.Throws<ArgumentOutOfRangeException>(() => players.ReplacePlayer(absent, other));
                Assert.False(absent.Disposed);
                Assert.Equal(1, players.Count);
                Assert.Same(kept, players.GetPlayerByIndex(0));
            }
            finally
            {
                players.RemoveAll();
            }
        }
    }
}
