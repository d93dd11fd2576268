namespace Fensavex.Framework.Core
{
	/// <summary>
	/// Deterministic random numbers per channel.
	/// </summary>
	public interface IRandomService
	{
		void CreateChannel(ChannelID id);
		void RemoveChannel(ChannelID id);
		bool ContainsChannel(ChannelID channel);

		void SetRandomSeed(ChannelID id, ulong newKi);
		void Randomize(ChannelID id);

		ulong[] CreateRandomArray(ChannelID id, ulong lowerLimit, ulong upperLimit);
		void FillRandomArray(ChannelID id, ulong lowerLimit, ulong upperLimit, ulong[] elements);
		void Shuffle(ChannelID id, ulong[] elements);

		/// <summary>
		/// Return value in [0, upperLimit)
		/// </summary>
		ulong Random(ChannelID id, ulong upperLimit);

		/// <summary>
		/// Return value in [lowerLimit, upperLimit)
		/// </summary>
		ulong RandomRange(ChannelID id, ulong lowerLimit, ulong upperLimit);

		ulong GetRandomSeed(ChannelID id);
		ulong PreserveRandomSeed(ChannelID id);
		ulong RestoreRandomSeed(ChannelID id);
	}
}
