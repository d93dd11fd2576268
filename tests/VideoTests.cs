using System;
using System.Reflection;
using Fensavex.Framework.UI.SceneManagement;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class VideoTests
    {
        private readonly GameFixture _game;

        public VideoTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// FensavexVideoPlayer makes its MonoGame VideoPlayer as it is constructed, and MonoGame
        /// DesktopGL has no VideoPlayer: a scene file holding one cannot be loaded. It is loaded
        /// here on the test's thread; navigated to, it would throw on the scene-loading thread.
        /// </summary>
        [Fact]
        public void SceneWithAVideoPlayerCannotBeLoadedOnDesktopGL()
        {
            TargetInvocationException error = Assert.Throws<TargetInvocationException>(
                () => new XmlSceneLoader().LoadScene(SceneSteps.Folder + "video.xml"));
            Assert.IsType<NotImplementedException>(error.InnerException);
            Assert.Equal("Microsoft.Xna.Framework.Media.VideoPlayer", error.InnerException.TargetSite.DeclaringType.FullName);
        }
    }
}
