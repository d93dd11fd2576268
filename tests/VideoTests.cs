/*
 * Plays the video of a scene file and follows its player's state through reflection into the
 * element's private _videoPlayer field. The test registers a material named VideoTestMaterial
 * before opening the scene. It checks that one frame puts a 64x32 texture into that material, that
 * pausing holds across a wait longer than the clip, and that resuming plays on to Stopped. The
 * finally block returns to the main menu and unregisters the material.
 */
using System.Reflection;
using System.Threading;
using Fensavex.Framework.UI.Elements;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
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
        /// The state of the element's player (the stand-in's, compiled into the UI assembly).
        /// </summary>
        private static MediaState State(FensavexVideoPlayer element)
        {
            // Reflection depends on the field name _videoPlayer and on a public State property of
            // whatever type that field holds.
            object player = typeof(FensavexVideoPlayer).GetField("_videoPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(element);
            return (MediaState)player.GetType().GetProperty("State").GetValue(player);
        }

        /// <summary>
        /// The test video (data/video/blank.xnb) lasts half a second at 64x32.
        /// </summary>
        [Fact]
        public void SceneFileVideoPlaysIntoItsMaterialPausesKeepingItsPositionResumesAndEnds()
        {
            SimpleMaterial material = new SimpleMaterial("VideoEffect");
            material.Name = "VideoTestMaterial";
            TorqueObjectDatabase.Instance.Register(material);
            try
            {
                UIScene scene = SceneSteps.Open(_game, "video.xml", false);
                FensavexVideoPlayer element = (FensavexVideoPlayer)scene.FindChildByName("Video");
                Assert.Equal(MediaState.Playing, State(element));

                _game.RunFrames(1);
                // IsAssignableFrom both checks and returns the material's texture as a Texture2D.
                Texture2D frame = Assert.IsAssignableFrom<Texture2D>(material.Texture.Instance);
                Assert.Equal(new[] { 64, 32 }, new[] { frame.Width, frame.Height });

                element.PauseResume();
                Assert.Equal(MediaState.Paused, State(element));
                // 600 ms is longer than the half-second clip, and no frames run meanwhile. A
                // player that had kept going would have ended by now.
                Thread.Sleep(600);
                Assert.Equal(MediaState.Paused, State(element));

                element.PauseResume();
                Assert.Equal(MediaState.Playing, State(element));
                // After resuming, frames run until the clip plays to its end.
                Assert.True(_game.RunUntil(() => State(element) == MediaState.Stopped));
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
                TorqueObjectDatabase.Instance.Unregister(material);
            }
        }
    }
}
