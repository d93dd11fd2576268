/*
 * Provides repeatable pseudo-random numbers on independent channels, each a linear congruential
 * generator whose state advances as Ki = (A * Ki + C) mod 2^32 on every draw. Channels live in a
 * dictionary keyed by ChannelID and are created explicitly or on first use; channel 0 exists from
 * construction. Every channel starts from the same fixed seed, so two channels that are never
 * reseeded produce identical sequences. SetRandomSeed, Randomize and
 * PreserveRandomSeed/RestoreRandomSeed let callers pin, vary or replay a sequence. The array
 * helpers build a run of consecutive values and shuffle it with draws from the same channel.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;


namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Equality and hash both come only from the integer, so separate instances with the same
	/// number address the same dictionary entry; the parameterless constructor yields -1.
	/// </summary>
	[System.Serializable]
	public class ChannelID
	{
		private int _channelID;

		public ChannelID()
		{
			this._channelID = -1;
		}

		public ChannelID(int id)
		{
			this._channelID = id;
		}

		public int ID
		{
			get { return _channelID; }
		}

		public override int GetHashCode()
		{
			return _channelID;		
		}

		public override bool Equals(object obj)
		{
			ChannelID id = (ChannelID)obj;
			return (_channelID == id._channelID);
		}		
	}



	public class RandomComponent : GameComponent, IRandomService
	{
		

		/// <summary>
		/// Ki is the generator's current state and the value each draw is reduced from;
		/// PreservedRandomSeed is a snapshot that RestoreRandomSeed copies back into Ki.
		/// </summary>
		protected class ChannelData
		{
			private ulong _ki;
			private ulong _preservedRandomSeed;

			public ChannelData(ulong ki, ulong preservedRandomSeed)
			{
				this._ki = ki;
				this._preservedRandomSeed = preservedRandomSeed;
			}

			

			public ulong Ki
			{
				get { return _ki; }
				set { _ki = value; }
			}

			

			public ulong PreservedRandomSeed
			{
				get { return this._preservedRandomSeed; }
				set { this._preservedRandomSeed = value; }
			}
		}

		#region Constants
		protected static readonly ulong A = 1664525;
		protected static readonly ulong C = 1013904223;
		/// <summary>
		/// M is 2^32, so after any draw Ki stays below 4,294,967,296.
		/// </summary>
		protected static readonly ulong M = 4294967296;
		protected static readonly ulong INITIAL_RANDOM_SEED = 24509;
		public static readonly ChannelID DefaultChannelID = new ChannelID(0);
		#endregion

		private Dictionary<ChannelID, ChannelData> _randomChannels = new Dictionary<ChannelID, ChannelData>();

		public RandomComponent(Game game)
			: base(game)
		{
			// Channel 0 is registered here, so calling CreateChannel with DefaultChannelID later
			// throws.
			CreateChannel(RandomComponent.DefaultChannelID);
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		#region Protected Helpers


		/// <summary>
		/// A missing channel is created on demand, so reading or drawing from an unknown ID starts
		/// it at INITIAL_RANDOM_SEED rather than failing.
		/// </summary>
		protected ChannelData GetChannelData(ChannelID id)
		{
			if (!_randomChannels.ContainsKey(id))
			{
				CreateChannel(id);
			}

			return _randomChannels[id];
		}

		/// <summary>
		/// Example from a fresh channel: (1664525 * 24509 + 1013904223) % 2^32 = 3,155,041,784. If
		/// A * currentKi wraps past 2^64 the result is unchanged, because 2^32 divides 2^64.
		/// </summary>
		protected ulong GetNextKi(ulong currentKi)
		{
			return (A * currentKi + C) % M;
		}

		#endregion


		#region Public Members

		/// <summary>
		/// Duplicate IDs throw; a new channel starts with Ki 24509 and a preserved seed of 0.
		/// </summary>
		public void CreateChannel(ChannelID id)
		{
			if (_randomChannels.ContainsKey(id))
				throw new System.Exception();

			ChannelData newChannelData = new ChannelData(RandomComponent.INITIAL_RANDOM_SEED, 0);
			_randomChannels.Add(id, newChannelData);
		}

		public void RemoveChannel(ChannelID id)
		{
			if (_randomChannels.ContainsKey(id))
			{
				_randomChannels.Remove(id);
			}
		}

		public bool ContainsChannel(ChannelID channel)
		{
			return _randomChannels.ContainsKey(channel);
		}

		/// <summary>
		/// The seed is stored as given and the next draw steps from it, so the same seed always
		/// replays the same sequence.
		/// </summary>
		public void SetRandomSeed(ChannelID id, ulong newKi)
		{
			ChannelData data = GetChannelData(id);
			if (data == null)
				throw new System.Exception();

			data.Ki = newKi;
		}

		public void Randomize(ChannelID id)
		{
			ChannelData data = GetChannelData(id);
			if (data == null)
				throw new System.Exception();

		
			// Seeds from the clock's tick count; values above 2^32 are fine because the first step
			// reduces them modulo M.
			data.Ki = (ulong)System.DateTime.Now.Ticks;
		}

		/// <summary>
		/// The array length is upperLimit - lowerLimit; for example, limits 3 and 7 give {3, 4, 5,
		/// 6} in shuffled order. Equal limits allocate an empty array, and FillRandomArray then
		/// throws.
		/// </summary>
		public ulong[] CreateRandomArray(ChannelID id, ulong lowerLimit, ulong upperLimit)
		{
			ulong count = GetArraySize(lowerLimit, upperLimit);
			ulong[] elements = new ulong[count];

			FillRandomArray(id, lowerLimit, upperLimit, elements);

			return elements;
		}

		/// <summary>
		/// elements needs at least upperLimit - lowerLimit slots; the whole array is then shuffled,
		/// including any slots past the filled range.
		/// </summary>
		public void FillRandomArray(ChannelID id, ulong lowerLimit, ulong upperLimit, ulong[] elements)
		{
			if (upperLimit <= lowerLimit)
				throw new System.Exception();

			// Create initial array
			int current = 0;
			for (ulong i = lowerLimit; i < upperLimit; i++)
			{
				elements[current] = i;
				current++;
			}

			// Now shuffle it
			Shuffle(id, elements);
		}

		/// <summary>
		/// With 4 elements, the first pass swaps index 1 and the second pass swaps indices 0 and 2,
		/// each with an index drawn from i to 3. A one-element array draws nothing and consumes no
		/// channel state.
		/// </summary>
		public void Shuffle(ChannelID id, ulong[] elements)
		{
			if (elements.Length.Equals(0))
			{
				// Nothing to shuffle
				return;
			}

			// Start at the second element and shuffle the odds
			ulong temp;
			ulong index;
			ulong numElements = (ulong)elements.Length - 1;
			
			// Each index swaps with one drawn from itself to the end, so every ordering is equally
			// likely; the last index could only swap with itself and is skipped.
			for (ulong i = 0; i < numElements; i++)
			{
				if (i % 2 != 0)
				{
					temp = elements[i];
					index = RandomRange(id, i, numElements + 1);
					elements[i] = elements[index];
					elements[index] = temp;
				}
			}

			// Shuffle the evens
			for (ulong i = 0; i < numElements; i++)
			{
				if (i % 2 != 1)
				{
					temp = elements[i];
					index = RandomRange(id, i, numElements + 1);
					elements[i] = elements[index];
					elements[index] = temp;
				}
			}
		}

		/// <summary>
		/// Draws the next state and reduces it: from a fresh channel with upperLimit 10 this
		/// returns 3,155,041,784 % 10 = 4. An upperLimit of 0 throws DivideByZeroException from the
		/// modulo.
		/// </summary>
		public ulong Random(ChannelID id, ulong upperLimit)
		{
			ChannelData data = GetChannelData(id);
			if (data == null)
				throw new System.Exception();

			data.Ki = GetNextKi(data.Ki);
			return data.Ki % upperLimit;
		}

		/// <summary>
		/// Result lies in [lowerLimit, upperLimit); from a fresh channel, limits 2 and 5 give
		/// 3,155,041,784 % 3 + 2 = 4.
		/// </summary>
		public ulong RandomRange(ChannelID id, ulong lowerLimit, ulong upperLimit)
		{
			ChannelData data = GetChannelData(id);
			if (lowerLimit >= upperLimit || data == null)
				throw new System.Exception();

			data.Ki = GetNextKi(data.Ki);
			return (data.Ki % (upperLimit - lowerLimit)) + lowerLimit;
		}

		public ulong GetRandomSeed(ChannelID id)
		{
			ChannelData data = GetChannelData(id);
			if (data == null)
				throw new System.Exception();

			return data.Ki;
		}

		public ulong PreserveRandomSeed(ChannelID id)
		{
			ChannelData data = GetChannelData(id);
			if (data == null)
				throw new System.Exception();

			data.PreservedRandomSeed = data.Ki;
			return data.PreservedRandomSeed;
		}

		/// <summary>
		/// Calling this before any PreserveRandomSeed sets Ki to the initial preserved value of 0.
		/// </summary>
		public ulong RestoreRandomSeed(ChannelID id)
		{
			ChannelData data = GetChannelData(id);
			if (data == null)
				throw new System.Exception();

			data.Ki = data.PreservedRandomSeed;

			return data.Ki;
		}

		#endregion

		#region Private Helpers
		protected ulong GetArraySize(ulong lowerLimit, ulong upperLimit)
		{
			return upperLimit - lowerLimit;
		}


		#endregion
	}
}
