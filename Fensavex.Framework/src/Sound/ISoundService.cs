/*
 * Declares sound-effect playback by cue name, either plain or placed in 3D from emitter and
 * listener positions, with stop and pause for one cue or for all cues.
 */
using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Sound
{
	/// <summary>
	/// Sound effects by cue name; finishedEventID is posted when the sound ends.
	/// </summary>
	public interface ISoundService
	{
		void PlaySound(string soundName, EventID finishedEventID, object context);
		void PlaySound3D(string soundName, Vector3 emitterPos, Vector3 listenerPos, Vector3 emitterVelocity, Vector3 listenerVelocity, EventID finishedEventID, object context);
		/// <summary>
		/// This overload takes the same positions as the one above but no emitter or listener
		/// velocities.
		/// </summary>
		void PlaySound3D(string soundName, Vector3 emitterPos, Vector3 listenerPos, EventID finishedEventID, object context);
		bool IsPlaying(string soundName);
		void UpdateSoundProperties(string soundName, Vector3 emitterPos, Vector3 listenerPos, Vector3 emitterVelocity, Vector3 listenerVelocity);
		void StopSound(string soundName);
		void StopAll();
		void SetPause(string soundName, bool pause);
		/// <summary>
		/// SetPause takes a single cue name, while this takes none.
		/// </summary>
		void SetPauseAll(bool pause);
		bool IsPaused(string soundName);
	}
}
