using System;
using Fensavex.Framework.Core;
using Fensavex.Framework.Sound;
using Fensavex.Game.Poker;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Music and category volumes of the started game (data/sound; ALSOFT_DRIVERS=null). The
    /// game plays the looping Music_UI from its first frame.
    /// </summary>
    [Collection("Game")]
    public class MusicTests
    {
        private readonly GameFixture _game;
        private readonly IMusicService _music;

        public MusicTests(GameFixture game)
        {
            _game = game;
            _music = game.Service<IMusicService>();
            Assert.True(_game.RunUntil(() => _music.IsMusicPlaying()));
        }

        [Fact]
        public void OneMusicPlaysLoopedPausedAndStopped()
        {
            ISoundService sound = _game.Service<ISoundService>();
            try
            {
                // Music_UI loops: it plays on long after its 0.1 s wave.
                _game.RunFrames(30);
                Assert.True(_music.IsMusicPlaying());

                // A new music replaces the old one: the old cue stops and leaves.
                _music.PlayMusic(SoundNames.UI_Select);
                _game.RunFrames(2);
                Assert.False(sound.IsPlaying(SoundNames.Music_UI));
                _music.PlayMusic(SoundNames.Music_UI);

                _music.SetMusicPause(true);
                Assert.True(_music.IsMusicPaused());
                _music.SetMusicPause(false);
                Assert.False(_music.IsMusicPaused());
                Assert.True(_music.IsMusicPlaying());

                _music.StopMusic();
                Assert.False(_music.IsMusicPlaying());
                _game.RunFrames(2);
                Assert.False(sound.IsPlaying(SoundNames.Music_UI));
            }
            finally
            {
                if (!_music.IsMusicPlaying())
                {
                    _music.PlayMusic(SoundNames.Music_UI);
                }
            }
        }

        [Fact]
        public void CategoryVolumeIsReadBackAndReachesTheXactCategory()
        {
            IVolumeControl volume = _game.Service<IVolumeControl>();
            float configured = _game.Service<IConfigurationService>().GetFloat(ConfigKeys.DefaultSoundVolume);
            try
            {
                volume.SetVolume(SoundCategory.Sound, 0.25f);
                Assert.Equal(0.25f, volume.GetVolume(SoundCategory.Sound));

                // Only the XACT category refuses a negative volume, and only the XACT project
                // knows which categories exist; a refused value is not read back.
                Assert.Throws<ArgumentException>(() => volume.SetVolume(SoundCategory.Sound, -1));
                Assert.Equal(0.25f, volume.GetVolume(SoundCategory.Sound));
                Assert.Throws<InvalidOperationException>(() => volume.SetVolume("NoSuchCategory", 0.5f));
                Assert.Equal(0, volume.GetVolume("NoSuchCategory"));
            }
            finally
            {
                volume.SetVolume(SoundCategory.Sound, configured);
            }
        }
    }
}
