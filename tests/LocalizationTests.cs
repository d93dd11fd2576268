/*
 * Checks the localization service against strings.xml under locale en and against a package added
 * at run time: lookup by id, placeholder replacement by pairs or arrays, and removal of the
 * package.
 */
using Fensavex.Framework.Core;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class LocalizationTests
    {
        private readonly GameFixture _game;

        public LocalizationTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void StringsXmlIsReadByIDAndAnAddedPackageReplacesKeysUntilRemoved()
        {
            ILocalizationService strings = _game.Service<ILocalizationService>();
            Assert.Equal("en", strings.Locale);
            Assert.Equal("Leaves the game.", LocalizationHelper.GetStringByID("MainMenu_Exit_Tooltip"));
            // Through LocalizationHelper, an unknown id comes back as the id itself.
            Assert.Equal("Test_NoSuchString", LocalizationHelper.GetStringByID("Test_NoSuchString"));

            strings.AddPackage("test", "<strings><string id='MainMenu_Exit_Tooltip'>Other</string>"
                + "<string id='Test_Greeting'>Hello [name], [count] chips</string></strings>");

            // A key already in strings.xml keeps its value; the package's own entry for that key
            // is not used.
            Assert.Equal("Leaves the game.", strings.GetStringByID("MainMenu_Exit_Tooltip"));
            Assert.Equal("Hello Ann, [count] chips", strings.GetStringByID("Test_Greeting", "[name]", "Ann"));
            Assert.Equal("Hello Ann, 5 chips", strings.GetStringByID("Test_Greeting", "[name]", "Ann", "[count]", "5"));
            Assert.Equal("Hello Bo, 7 chips", strings.GetStringByID("Test_Greeting", new[] { "[name]", "[count]" }, new[] { "Bo", "7" }));

            strings.RemovePackage("test");
            // After removal the package's key is gone, and the service returns null for it rather
            // than the id.
            Assert.Null(strings.GetStringByID("Test_Greeting", "[name]", "Ann"));
            Assert.Equal("Leaves the game.", strings.GetStringByID("MainMenu_Exit_Tooltip"));
        }
    }
}
