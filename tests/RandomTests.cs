/*
 * Tests the random service's channels. It covers seeding and replay per channel, independence from
 * draws on other channels, half-open ranges, arrays and shuffles that are permutations, saving and
 * restoring a seed, refusal of bad ranges and duplicate channels, and an even spread over the
 * orderings of a three-element shuffle. Each test creates its channels with fixed IDs and removes
 * them in finally, because creating an existing channel throws.
 */
using System;
using System.Linq;
using Fensavex.Framework.Core;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class RandomTests
    {
        private readonly GameFixture _game;
        /// <summary>
        /// Fixed IDs are reused by every test, which is why each test must remove its channels.
        /// </summary>
        private static readonly ChannelID _channel = new ChannelID(9001);
        private static readonly ChannelID _other = new ChannelID(9002);

        public RandomTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Eight draws with a bound of 1000, used as a sequence to compare.
        /// </summary>
        private static ulong[] Draw(IRandomService random, ChannelID channel)
        {
            ulong[] values = new ulong[8];
            for (int i = 0; i < values.Length; ++i)
            {
                values[i] = random.Random(channel, 1000);
            }
            return values;
        }

        [Fact]
        public void SeededChannelReplaysItsSequenceUnaffectedByOtherChannels()
        {
            IRandomService random = _game.Service<IRandomService>();
            random.CreateChannel(_channel);
            random.CreateChannel(_other);
            try
            {
                random.SetRandomSeed(_channel, 42);
                ulong[] first = Draw(random, _channel);
                // More than four distinct values out of eight shows the sequence is not constant,
                // so comparing replays means something.
                Assert.True(first.Distinct().Count() > 4);

                random.SetRandomSeed(_channel, 42);
                // Reseeding with 42 and drawing on the other channel between each value must not
                // change the channel's sequence; that holds only if every channel keeps its own
                // state.
                random.Randomize(_other);
                ulong[] again = new ulong[first.Length];
                for (int i = 0; i < again.Length; ++i)
                {
                    again[i] = random.Random(_channel, 1000);
                    random.Random(_other, 1000);
                }
                Assert.Equal(first, again);

                random.SetRandomSeed(_channel, 43);
                Assert.NotEqual(first, Draw(random, _channel));
                // A new ChannelID with the same number counts as the same channel.
                Assert.ThrowsAny<Exception>(() => random.CreateChannel(new ChannelID(9001)));
            }
            finally
            {
                random.RemoveChannel(_channel);
                random.RemoveChannel(_other);
            }
            Assert.False(random.ContainsChannel(_channel));
        }

        [Fact]
        public void RangesArraysAndShufflesKeepTheirBoundsAndPreservedSeedsReplay()
        {
            IRandomService random = _game.Service<IRandomService>();
            random.CreateChannel(_channel);
            try
            {
                random.SetRandomSeed(_channel, 7);
                for (int i = 0; i < 50; ++i)
                {
                    // The upper bound is exclusive: (10, 15) gives values from 10 to 14.
                    ulong value = random.RandomRange(_channel, 10, 15);
                    Assert.InRange(value, 10UL, 14UL);
                }

                ulong[] array = random.CreateRandomArray(_channel, 3, 7);
                // A range of 3 to 7 gives each of 3, 4, 5 and 6 exactly once in random order, so
                // the sorted array is compared.
                Assert.Equal(new ulong[] { 3, 4, 5, 6 }, array.OrderBy(v => v));
                ulong[] filled = new ulong[4];
                random.FillRandomArray(_channel, 3, 7, filled);
                Assert.Equal(new ulong[] { 3, 4, 5, 6 }, filled.OrderBy(v => v));

                ulong[] deck = Enumerable.Range(0, 52).Select(v => (ulong)v).ToArray();
                random.Shuffle(_channel, deck);
                Assert.Equal(Enumerable.Range(0, 52).Select(v => (ulong)v), deck.OrderBy(v => v));
                // A fixed seed makes this deterministic; the shuffled deck must differ from its
                // starting order.
                Assert.NotEqual(Enumerable.Range(0, 52).Select(v => (ulong)v), deck);

                // Restore returns the saved seed and rewinds the channel to it, so the same eight
                // values come out again.
                ulong preserved = random.PreserveRandomSeed(_channel);
                ulong[] sequence = Draw(random, _channel);
                Assert.Equal(preserved, random.RestoreRandomSeed(_channel));
                Assert.Equal(sequence, Draw(random, _channel));

                // An empty range (5, 5) and a reversed range (7, 3) are both refused.
                Assert.ThrowsAny<Exception>(() => random.RandomRange(_channel, 5, 5));
                Assert.ThrowsAny<Exception>(() => random.FillRandomArray(_channel, 7, 3, filled));
            }
            finally
            {
                random.RemoveChannel(_channel);
            }
        }

        [Fact]
        public void ShuffleGivesEveryOrderingEquallyOften()
        {
            IRandomService random = _game.Service<IRandomService>();
            random.CreateChannel(_channel);
            try
            {
                int[] counts = new int[6];
                for (ulong seed = 0; seed < 600; ++seed)
                {
                    random.SetRandomSeed(_channel, seed);
                    ulong[] three = { 0, 1, 2 };
                    random.Shuffle(_channel, three);
                    // Maps each of the six orderings to a distinct slot: first value × 2, plus 1
                    // if the second is greater than the third. For example, {1, 2, 0} gives 1×2 +
                    // 1 = 3.
                    counts[three[0] * 2 + (three[1] < three[2] ? 0UL : 1UL)]++;
                }
                // 600 seeds over six orderings gives 100 each on average; each count must fall
                // between 80 and 120.
                Assert.All(counts, count => Assert.InRange(count, 80, 120));
            }
            finally
            {
                random.RemoveChannel(_channel);
            }
        }
    }
}
