namespace Fensavex.Framework.Sound
{
	/// <summary>
	/// Sound setup from the XACT project, sound bank and wave bank files.
	/// </summary>
	public interface ISoundConfiguration
	{
		void SetConfigParams(string soundProjectPath, string soundBank, string waveBank);

		/// <summary>
		/// Load the files set by SetConfigParams
		/// </summary>
		void Load();
	}
}
