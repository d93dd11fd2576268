/*
 * Tests that an avatar element renders its avatar into a render target used as its material's
 * texture. ShowAvatar opens the avatar scene, points the element at the first signed-in gamer's
 * avatar with a standing pose, and pumps frames until the texture is set. Each test returns to the
 * main menu in finally, so the scene is left even when an assert fails.
 */
using System;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Avatars;
using Fensavex.Framework.UI.Elements;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class AvatarTests
    {
        private const string AvatarFile = "avatar.xml";
        private readonly GameFixture _game;

        public AvatarTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Opens the test's avatar scene and shows the first gamer's avatar in its element.
        /// </summary>
        private AvatarElement ShowAvatar()
        {
            UIScene scene = SceneSteps.Open(_game, AvatarFile, false);
            AvatarElement element = (AvatarElement)scene.FindChildByName("Avatar");
            SignedInGamer gamer = (SignedInGamer)_game.Service<IGamerContainer>().GetSignedInGamer(PlayerIndex.One).Gamer;
            element.AvatarSelector = new KnownAvatarSelector(gamer.Avatar, false, true);
            element.AnimationPreset = AvatarAnimationPreset.Stand0;
            // The texture stays null until the element has made its target, so frames run until it
            // is set.
            Assert.True(_game.RunUntil(() => !((SimpleMaterial)element.Material).Texture.IsNull));
            return element;
        }

        private static RenderTarget2D Target(AvatarElement element)
        {
            // Fails the test unless the texture's instance is a RenderTarget2D.
            return Assert.IsType<RenderTarget2D>(((SimpleMaterial)element.Material).Texture.Instance);
        }

        [Fact]
        public void SelectedAvatarIsAnimatedAndRenderedEachFrameIntoTheTextureOfTheElementsMaterial()
        {
            try
            {
                AvatarElement element = ShowAvatar();
                RenderTarget2D target = Target(element);
                // With no size set by the test, the target is 128 by 128, the size of the pixel
                // buffer below.
                Assert.Equal(new Point(128, 128), new Point(target.Width, target.Height));
                Assert.True(element.IsAnimationPlaying);

                // A frame clears the target and draws the avatar into it (the stand-in's renderer
                // draws nothing), so a mark left in it is gone after one frame.
                Color[] pixels = new Color[128 * 128];
                Array.Fill(pixels, Color.White);
                // SetData and GetData move the whole buffer, which matches the target's 128 by 128
                // pixels.
                target.SetData(pixels);
                _game.RunFrames(1);
                target.GetData(pixels);
                Assert.True(Array.TrueForAll(pixels, pixel => pixel == Color.Transparent));
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void ResizedElementGetsANewTargetAndLeavingTheSceneReleasesIt()
        {
            // Declared outside the try so the final assert can check the second target after the
            // scene is left.
            RenderTarget2D target = null;
            try
            {
                AvatarElement element = ShowAvatar();
                RenderTarget2D first = Target(element);
                element.Size = new Vector2(64, 32);
                // Changing Size makes the element replace its target; frames run until the texture
                // holds a different RenderTarget2D.
                Assert.True(_game.RunUntil(() => ((SimpleMaterial)element.Material).Texture.Instance is RenderTarget2D current && current != first));
                target = Target(element);
                Assert.Equal(new Point(64, 32), new Point(target.Width, target.Height));
                // The replaced target is disposed.
                Assert.True(first.IsDisposed);
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
            // Leaving the scene disposes the element's current target.
            Assert.True(target.IsDisposed);
        }
    }
}
