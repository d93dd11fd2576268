/*
 * Tests typed reads from the configuration service. It checks both the settings the game loaded
 * and a separate ConfigurationComponent given an XML string through LoadSettings, whose parameter
 * elements each give a name, a lowercase type name and a value.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class ConfigurationTests
    {
        private readonly GameFixture _game;

        public ConfigurationTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ConfigXmlValuesReadTypedIncludingTheStorageNames()
        {
            IConfigurationService config = _game.Service<IConfigurationService>();

            Assert.Equal("data\\ui\\scenes\\mainmenu.xml", config.GetString("StartupNavigationPath"));
            // The value read as a float compares exactly with the float literal 0.6f.
            Assert.Equal(0.6f, config.GetFloat("DefaultMusicVolume"));
            Assert.Equal("Poker", config.GetString("ContainerName"));
            // The {0} placeholder comes back as plain text, not formatted on read.
            Assert.Equal("{0}.settings", config.GetString("ProfileName"));
        }

        [Fact]
        public void EveryDeclaredTypeParsesInvariantlyMissingNamesDefaultAndUnknownTypesFail()
        {
            ConfigurationComponent config = new ConfigurationComponent(_game.Game);
            config.LoadSettings("<configuration>"
                + "<parameter name='s' type='int16' value='-7'/><parameter name='i' type='int32' value='123456'/>"
                + "<parameter name='l' type='int64' value='12345678901'/><parameter name='b' type='byte' value='255'/>"
                + "<parameter name='t' type='bool' value='true'/><parameter name='d' type='double' value='0.25'/>"
                + "</configuration>");

            Assert.Equal((short)-7, config.GetInt16("s"));
            Assert.Equal(123456, config.GetInt32("i"));
            Assert.Equal(12345678901L, config.GetInt64("l"));
            Assert.Equal((byte)255, config.GetByte("b"));
            Assert.True(config.GetBool("t"));
            Assert.Equal(0.25, config.GetDouble("d"));
            // Missing names give the numeric or bool default, but a missing string throws
            // KeyNotFoundException.
            Assert.Equal(0, config.GetInt32("missing"));
            Assert.False(config.GetBool("missing"));
            Assert.Throws<KeyNotFoundException>(() => config.GetString("missing"));
            // Type names are matched by case: 'Int32' is refused, while 'int32' above is accepted.
            Assert.ThrowsAny<Exception>(() => config.LoadSettings("<configuration><parameter name='x' type='Int32' value='1'/></configuration>"));
        }
    }
}
