/*
 * Checks the state the program reaches by itself after start. It waits until a scene is open and
 * no transition is pending, then expects the first scene to be MainMenu with HelpButton focused,
 * music playing, and the music and sound volumes equal to the configured defaults.
 */
using Fensavex.Framework.Core;
using Fensavex.Framework.Sound;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using Fensavex.Game.Poker;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture _game;

        public StartTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void StartOpensStartupSceneWithFocusPlaysMusicAndAppliesConfigVolumes()
        {
            ISceneManager scenes = _game.Service<ISceneManager>();
            Assert.True(_game.RunUntil(() => scenes.GetSceneCount() > 0 && !scenes.TransitionPending));

            UIScene scene = scenes.GetSceneByIndex(0);
            Assert.Equal("MainMenu", scene.Name);
            // FindChildByName gives a base type; the cast to UIControl reaches Focused, and it
            // throws if HelpButton is not a control.
            Assert.True(((UIControl)scene.FindChildByName("HelpButton")).Focused);

            Assert.True(_game.Service<IMusicService>().IsMusicPlaying());
            IConfigurationService config = _game.Service<IConfigurationService>();
            IVolumeControl volume = _game.Service<IVolumeControl>();
            Assert.Equal(config.GetFloat(ConfigKeys.DefaultMusicVolume), volume.GetVolume(SoundCategory.Music));
            Assert.Equal(config.GetFloat(ConfigKeys.DefaultSoundVolume), volume.GetVolume(SoundCategory.Sound));
        }
    }
}
