/*
 * Tests the sound service in the running game. Cues are played by name, in 2D and 3D, then paused,
 * resumed and stopped, each with the test's own Finished event ID and a context object. When a cue
 * ends, that context comes back in SoundEventArgs. The constructor subscribes to Finished and
 * gathers the contexts in _ended in arrival order. Dispose stops every cue and unsubscribes, then
 * runs frames so the stopped cues' end events are handled before the next test begins.
 */
using System.Collections.Generic;
using Fensavex.Framework.Event;
using Fensavex.Framework.Sound;
using Fensavex.Game.Poker;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Sound effects of the started game, from the XACT files of data/sound (run with
    /// ALSOFT_DRIVERS=null). The UI cues last about 0.1 s.
    /// </summary>
    [Collection("Game")]
    public class SoundTests : System.IDisposable
    {
        /// <summary>
        /// An event ID used only by these tests; the service posts it when a cue played with it
        /// ends.
        /// </summary>
        private static readonly EventID Finished = new EventID(-801, "SoundTests.Finished");

        private readonly GameFixture _game;
        private readonly IEventService _events;
        private readonly ISoundService _sound;
        private readonly List<object> _ended = new List<object>();

        public SoundTests(GameFixture game)
        {
            _game = game;
            _events = game.Service<IEventService>();
            _sound = game.Service<ISoundService>();
            _events.Subscribe(Finished, this, delegate(EventID id, object sender, EventComponentArgs args)
            {
                _ended.Add(((SoundEventArgs)args).Context);
            });
            _game.RunFrames(1);
        }

        public void Dispose()
        {
            _sound.StopAll();
            _events.UnsubscribeAll(this);
            // These frames let the events from StopAll pass now rather than during the next test's
            // frames.
            _game.RunFrames(2);
        }

        [Fact]
        public void CuePlaysByNameAndItsEndIsPostedUnderTheCallersEventId()
        {
            object context = new object();
            _sound.PlaySound(SoundNames.UI_Press, Finished, context);
            Assert.True(_sound.IsPlaying(SoundNames.UI_Press));

            // The limit of 120 frames leaves a wide margin over the cue's length.
            Assert.True(_game.RunUntil(() => _ended.Count > 0, 120));
            Assert.Same(context, Assert.Single(_ended));
            Assert.False(_sound.IsPlaying(SoundNames.UI_Press));
        }

        [Fact]
        public void Cues3DPlayAndEndWithBothOverloads()
        {
            // One overload takes four vectors and the other three; both must post Finished with
            // their own context.
            _sound.PlaySound3D(SoundNames.UI_Focus, new Vector3(5, 0, 0), Vector3.Zero, Vector3.UnitX, Vector3.Zero, Finished, "moving");
            _sound.PlaySound3D(SoundNames.UI_Select, new Vector3(0, 0, -5), Vector3.Zero, Finished, "still");
            Assert.True(_sound.IsPlaying(SoundNames.UI_Focus));
            Assert.True(_sound.IsPlaying(SoundNames.UI_Select));
            // Moving the emitter while it plays must not stop the cue or lose its end event.
            _sound.UpdateSoundProperties(SoundNames.UI_Focus, new Vector3(-5, 0, 0), Vector3.Zero, Vector3.Zero, Vector3.Zero);

            Assert.True(_game.RunUntil(() => _ended.Count == 2, 120));
            Assert.Contains("moving", _ended);
            Assert.Contains("still", _ended);
        }

        [Fact]
        public void PausedCueWaitsResumedCueEndsStoppedCueEndsAtOnce()
        {
            _sound.PlaySound(SoundNames.UI_Select, Finished, "paused");
            _sound.SetPause(SoundNames.UI_Select, true);
            Assert.True(_sound.IsPaused(SoundNames.UI_Select));
            // Thirty frames outlast the cue, yet the paused cue posts nothing.
            _game.RunFrames(30);
            Assert.Empty(_ended);

            _sound.SetPause(SoundNames.UI_Select, false);
            Assert.False(_sound.IsPaused(SoundNames.UI_Select));
            Assert.True(_game.RunUntil(() => _ended.Count == 1, 120));

            _sound.PlaySound(SoundNames.UI_Press, Finished, "stopped");
            // A stopped cue posts its end within two frames, after the resumed cue's end.
            _sound.StopSound(SoundNames.UI_Press);
            _game.RunFrames(2);
            Assert.Equal(new object[] { "paused", "stopped" }, _ended);
        }

        [Fact]
        public void PauseAllAndStopAllReachEveryCue()
        {
            _sound.PlaySound(SoundNames.UI_Press, Finished, 1);
            _sound.PlaySound(SoundNames.UI_Focus, Finished, 2);
            // Pausing all cues holds both of them. Stopping all then ends both and posts both
            // ends.
            _sound.SetPauseAll(true);
            Assert.True(_sound.IsPaused(SoundNames.UI_Press) && _sound.IsPaused(SoundNames.UI_Focus));
            _game.RunFrames(30);
            Assert.Empty(_ended);

            _sound.SetPauseAll(false);
            Assert.False(_sound.IsPaused(SoundNames.UI_Press) || _sound.IsPaused(SoundNames.UI_Focus));
            _sound.StopAll();
            _game.RunFrames(2);
            Assert.Equal(2, _ended.Count);
        }
    }
}
