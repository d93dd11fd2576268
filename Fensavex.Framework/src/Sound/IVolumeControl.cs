namespace Fensavex.Framework.Sound
{
	/// <summary>
	/// Volume per sound category.
	/// </summary>
	public interface IVolumeControl
	{
		float GetVolume(string categoryName);

		void SetVolume(string categoryName, float volume);
	}
}
