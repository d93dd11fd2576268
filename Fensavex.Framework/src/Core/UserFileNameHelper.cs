/*
 * Builds a per-player file name by taking the format string configured under configKey and
 * inserting the signed-in gamer's gamertag as {0}, so "save_{0}.dat" becomes "save_Alpha.dat" for
 * gamertag "Alpha". It returns null when no gamer is signed in at that index or no format is
 * configured.
 */
namespace Fensavex.Framework.Core {
    public class UserFileNameHelper {
        static public string GetFileName(string configKey, Microsoft.Xna.Framework.PlayerIndex playerIndex) {
            IConfigurationService configuration = (IConfigurationService)GameServiceHelper.GetService(typeof(IConfigurationService));
            IGamerContainer gamerContainer = (IGamerContainer)GameServiceHelper.GetService(typeof(IGamerContainer));

            string fileNameFormat = configuration.GetString(configKey);
            GamerData gamerData = gamerContainer.GetSignedInGamer(playerIndex);

            if (gamerData == null || gamerData.Gamer == null || fileNameFormat == null) {
                return null;
            }

            return string.Format(fileNameFormat, gamerData.Gamer.Gamertag);
        }
    }
}
