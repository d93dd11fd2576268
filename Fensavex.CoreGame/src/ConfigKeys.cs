namespace Fensavex.Game.Poker
{
    /// <summary>
    /// Names of the keys of data\config.xml that the game reads.
    /// </summary>
    public static class ConfigKeys
    {
        public const string StartupNavigationPath = "StartupNavigationPath";
        public const string DefaultSoundVolume = "DefaultSoundVolume";
        public const string DefaultMusicVolume = "DefaultMusicVolume";
    }
}
