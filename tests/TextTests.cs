using System.Collections.Generic;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using GarageGames.Torque.Core;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Labels of the test's scene files drawn in the running program. The font asset is missing
    /// art, so the program has the stand-in's blank font (each character an 8 by 16 cell drawn from
    /// one texel at its top left); while a test reads pixels that texel is made white, so each
    /// character drawn shows as one lit pixel.
    /// </summary>
    [Collection("Game")]
    public class TextTests
    {
        private const string TextFile = "text.xml";
        private const string ScrollFile = "scroll.xml";
        private readonly GameFixture _game;

        public TextTests(GameFixture game)
        {
            _game = game;
        }

        private SpriteFont Font
        {
            get { return ((Resource<SpriteFont>)_game.Service<IUIContentHolderService>().GetFont("UIFont24-Sprite")).Instance; }
        }

        /// <summary>
        /// Renders the scene as a frame does, into a 1280 by 720 target, and reads it back.
        /// </summary>
        private Color[] Draw()
        {
            GraphicsDevice device = _game.Game.GraphicsDevice;
            Font.Texture.SetData(new Color[] { Color.White });
            try
            {
                using (RenderTarget2D target = new RenderTarget2D(device, 1280, 720))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.Black);
                    TorqueEngineComponent.Instance.RenderScene();
                    device.SetRenderTarget(null);
                    Color[] pixels = new Color[1280 * 720];
                    target.GetData(pixels);
                    return pixels;
                }
            }
            finally
            {
                Font.Texture.SetData(new Color[] { Color.Transparent });
            }
        }

        /// <summary>
        /// Runs frames until the area shows the count of lit pixels. Pixels are read only every
        /// tenth frame: a read is a second draw at the same game time, which autoscroll takes for
        /// a scroll of no length.
        /// </summary>
        private bool RunUntilDrawn(Rectangle area, int count)
        {
            for (int i = 0; i < 60; ++i)
            {
                _game.RunFrames(10);
                if (Lit(Draw(), area, Color.White).Count == count)
                {
                    return true;
                }
            }
            return false;
        }

        private static List<Point> Lit(Color[] pixels, Rectangle area, Color color)
        {
            List<Point> lit = new List<Point>();
            for (int y = area.Top; y < area.Bottom; ++y)
            {
                for (int x = area.Left; x < area.Right; ++x)
                {
                    if (pixels[y * 1280 + x] == color)
                    {
                        lit.Add(new Point(x, y));
                    }
                }
            }
            return lit;
        }

        private static List<Point> Glyphs(int x, int y, int count)
        {
            List<Point> glyphs = new List<Point>();
            for (int i = 0; i < count; ++i)
            {
                glyphs.Add(new Point(x + 8 * i, y));
            }
            return glyphs;
        }

        [Fact]
        public void LabelDrawsItsTextInTheFontRegisteredForItsNameAndSizeAlignedInItsBounds()
        {
            IUIContentHolderService fonts = _game.Service<IUIContentHolderService>();
            Assert.NotNull(Font);
            Assert.Null(fonts.GetFont("UIFont"));
            try
            {
                UIScene scene = SceneSteps.Open(_game, TextFile, false);
                _game.RunFrames(2);
                Assert.Equal(Font.MeasureString("ABCD"), ((TextLabel)scene.FindChildByName("Left")).TextSize);

                // World (0, 0) is the screen's centre (640, 360); each label is 160 by 32.
                Color[] pixels = Draw();
                Assert.Equal(Glyphs(120, 64, 4), Lit(pixels, new Rectangle(100, 50, 200, 60), Color.White));
                Assert.Equal(Glyphs(184, 152, 4), Lit(pixels, new Rectangle(100, 130, 200, 60), Color.White));
                Assert.Equal(Glyphs(248, 240, 4), Lit(pixels, new Rectangle(100, 210, 200, 60), Color.White));
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void ALabelScaledUpDrawsItsTextAtThatScaleAlignedInItsScaledBounds()
        {
            try
            {
                UIScene scene = SceneSteps.Open(_game, TextFile, false);
                scene.FindChildByName("Left").Scale = new Vector2(2f, 2f);
                _game.RunFrames(2);
                // The box grows to 320 by 64 around (200, 80): characters 16 apart from its top
                // left, each texel 2 by 2.
                List<Point> texels = new List<Point>();
                for (int y = 48; y < 50; ++y)
                {
                    for (int x = 40; x < 104; x += 16)
                    {
                        texels.Add(new Point(x, y));
                        texels.Add(new Point(x + 1, y));
                    }
                }
                Assert.Equal(texels, Lit(Draw(), new Rectangle(0, 40, 300, 60), Color.White));
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void OverflowingTextStartsAtTheLeftAndIsClippedToTheBounds()
        {
            try
            {
                UIScene scene = SceneSteps.Open(_game, TextFile, false);
                _game.RunFrames(2);
                // 10 characters (80 wide) in a box 40 wide centred at (640, 80).
                Assert.Equal(Glyphs(620, 72, 5), Lit(Draw(), new Rectangle(580, 50, 160, 60), Color.White));
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void ShadowIsDrawnOffsetInItsColourAndALabelWithoutMaterialDrawsNothing()
        {
            try
            {
                UIScene scene = SceneSteps.Open(_game, TextFile, false);
                _game.RunFrames(2);
                Color[] pixels = Draw();
                Rectangle shadowed = new Rectangle(540, 130, 200, 60);
                Assert.Equal(Glyphs(560, 144, 2), Lit(pixels, shadowed, Color.White));
                Assert.Equal(Glyphs(562, 146, 2), Lit(pixels, shadowed, new Color(255, 0, 0)));
                Assert.Empty(Lit(pixels, new Rectangle(540, 210, 200, 60), Color.White));
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void SceneFileScrollsTextByItsAmountOrAutomaticallyBackAndForth()
        {
            XmlSceneLoader loader = new XmlSceneLoader();
            UIScene loaded = loader.LoadScene(SceneSteps.Folder + ScrollFile);
            TextLabel ticker = (TextLabel)loaded.FindChildByName("Ticker");
            Assert.Equal(new Vector2(16, 4), ((TextLabel)loaded.FindChildByName("Scrolled")).ScrollAmount);
            Assert.Equal(Fensavex.Framework.UI.Text.AutoscrollType.Horizontal, ticker.AutoscrollType);
            Assert.Equal(60f, ticker.AutoscrollSpeed);
            Assert.Equal(0.2f, ticker.AutoscrollTimeout);
            loader.UnloadScene(loaded);
            try
            {
                UIScene scene = SceneSteps.Open(_game, ScrollFile, false);
                _game.RunFrames(2);
                Assert.Equal(Glyphs(136, 68, 2), Lit(Draw(), new Rectangle(100, 50, 200, 60), Color.White));

                // 10 characters (80 wide) in a box 76 wide from x 602: scrolled 4 pixels left the
                // first is clipped.
                Rectangle tickerArea = new Rectangle(580, 50, 160, 60);
                Assert.True(RunUntilDrawn(tickerArea, 9));
                Assert.True(RunUntilDrawn(tickerArea, 10));
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }
    }
}
