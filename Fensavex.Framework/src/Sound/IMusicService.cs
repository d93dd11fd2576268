namespace Fensavex.Framework.Sound
{
	/// <summary>
	/// One music cue at a time.
	/// </summary>
	public interface IMusicService
	{
		void PlayMusic(string musicName);
		bool IsMusicPlaying();
		void StopMusic();
		void SetMusicPause(bool pause);
		bool IsMusicPaused();
	}
}
