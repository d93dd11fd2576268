/*
 * Loads the game's data files into the services that the Game constructor registered.
 * InitializeComponents looks up each needed service on the container, then passes it the text of
 * its file, read through IFileService. Most steps run only when their service is registered and
 * their file exists, and a missing one is skipped without error. The XML type mappings and the
 * game rules are loaded without those checks. The last step builds the UI scene loader from names
 * held in configuration loaded earlier in the same call, so it must stay after the configuration
 * load.
 */
using Fensavex.Framework.Core;
using Fensavex.Framework.Sound;
using Fensavex.Framework.UI.SceneManagement;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Serialization;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Game.Poker.GameLogic.Rules;
using GarageGames.Torque.Avatars;
using Fensavex.Framework.Achievements;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Core.Leaderboards;

namespace Fensavex.CoreGame.Utils
{
    /// <summary>
    /// Holds the data file paths and the single loading routine that Game.Initialize calls.
    /// </summary>
    public class ComponentInitializer
    {
        /// <summary>
        /// Relative data paths, passed as written to IFileService and the loaders; each names one
        /// file read by InitializeComponents.
        /// </summary>
        private static string _ConfigFile = "data\\config.xml";
        private static string _ImpersonationFile = "data\\impersonation.xml";
        private static string _soundSettingsFile = "data\\sound\\xnapoker.xgs";
        private static string _soundBankFile = "data\\sound\\soundbank.xsb";
        private static string _waveBankFile = "data\\sound\\wavebank.xwb";
        private static string _xmlTypesDescription = "data\\xmlmappings.xml";
        private static string _binaryTypesDescription = "data\\typeregistrar.xml";
        private static string _achievementsDescriptionPath = "data\\achievements.xml";
        private static string _networkEventListPath = "data\\networkeventlist.xml";
        private static string _fontDescriptionFile = "data\\fonts\\fonts.xml";
        private static string _localizationStrings = "data\\ui\\localization\\en\\strings.xml";
        private static string _gameRulesRegistryPath = "data\\rules\\games_registry.xml";
        private static string _leaderboardsDescriptionPath = "data\\leaderboards.xml";
        private static string _surfaceListPath = "data\\surface_description.xml";

        #region Methods
        /// <summary>
        /// Expects every service to be registered and the components initialized already;
        /// Game.Initialize ensures this by calling it after base.Initialize.
        /// </summary>
        public static void InitializeComponents(GameServiceContainer serviceContainer)
        {
            // GameServiceContainer.GetService returns null for an unregistered type, and the null
            // checks below rely on that. fileService is used in every step with no such check, so
            // its registration is required.
            IFileService fileService =
                (IFileService)serviceContainer.GetService(typeof(IFileService));
            IConfigurationLoaderService configurationLoaderService =
                (IConfigurationLoaderService)serviceContainer.GetService(typeof(IConfigurationLoaderService));
            IImpersonationLoaderService impersonationLoaderService =
                (IImpersonationLoaderService)serviceContainer.GetService(typeof(IImpersonationLoaderService));
            ISoundConfiguration soundConfiguration =
                (ISoundConfiguration)serviceContainer.GetService(typeof(ISoundConfiguration));
            ISceneManagerSettings uiSettings =
                (ISceneManagerSettings)serviceContainer.GetService(typeof(ISceneManagerSettings));
            IAchievementBankSettings achievementBankSettings =
                (IAchievementBankSettings)serviceContainer.GetService(typeof(IAchievementBankSettings));
            IMessagingServiceConfiguration messagingConfiguration =
                (IMessagingServiceConfiguration)serviceContainer.GetService(typeof(IMessagingServiceConfiguration));
            IUIFontHolderSettings uiFonts =
                (IUIFontHolderSettings)serviceContainer.GetService(typeof(IUIFontHolderSettings));
            ILocalizationService locService =
                (ILocalizationService)serviceContainer.GetService(typeof(ILocalizationService));
            IAvatarsInitializer avatarsInitializer =
                (IAvatarsInitializer)serviceContainer.GetService(typeof(IAvatarsInitializer));

            // The XML type mappings come first: the loaders below and the scene loader use them.
            XmlTypeSystemInitializer.Initialize(_xmlTypesDescription);

            // Rules are loaded with no existence check here; RulesLoader is given the file service
            // and reads the registry itself.
            RulesLoader.LoadRules(_gameRulesRegistryPath, fileService);

            // config.xml is read as one string and handed to the loader; if the file is absent the
            // loader is left untouched.
            if (configurationLoaderService != null)
            {
                if (fileService.Exists(_ConfigFile))
                {
                    string settings = fileService.ReadAsString(_ConfigFile);
                    configurationLoaderService.LoadSettings(settings);
                }
            }

            if (soundConfiguration != null)
            {
                // All three audio files must exist; if any one is missing, SetConfigParams and
                // Load are both skipped.
                if (fileService.Exists(_soundSettingsFile) && fileService.Exists(_soundBankFile) && fileService.Exists(_waveBankFile))
                {
                    soundConfiguration.SetConfigParams(_soundSettingsFile, _soundBankFile, _waveBankFile);
                    soundConfiguration.Load();
                }
            }

            if (impersonationLoaderService != null)
            {
                if (fileService.Exists(_ImpersonationFile))
                {
                    string persons = fileService.ReadAsString(_ImpersonationFile);
                    impersonationLoaderService.LoadPersons(persons);
                }
            }

            // The binary type registry goes into the TypeInfoStorage singleton rather than a
            // container service, so only the file check guards it.
            if (fileService.Exists(_binaryTypesDescription))
            {
                string registry = fileService.ReadAsString(_binaryTypesDescription);
                TypeInfoStorage.Instance.LoadRegisteredTypes(registry);
            }

            if (achievementBankSettings != null)
            {
                if (fileService.Exists(_achievementsDescriptionPath))
                {
                    string names = fileService.ReadAsString(_achievementsDescriptionPath);
                    achievementBankSettings.Load(names);
                }
            }

            if (messagingConfiguration != null)
            {
                if (fileService.Exists(_networkEventListPath))
                {
                    string list = fileService.ReadAsString(_networkEventListPath);
                    messagingConfiguration.LoadNetworkMessageList(list);
                }
            }

            if (uiFonts != null)
            {
                if (fileService.Exists(_fontDescriptionFile))
                {
                    string list = fileService.ReadAsString(_fontDescriptionFile);
                    uiFonts.Load(list);
                }
            }

            if (locService != null)
            {
                if (fileService.Exists(_localizationStrings))
                {
                    string xml = fileService.ReadAsString(_localizationStrings);
                    // The package is keyed by its file path, and the locale is set to English only
                    // when the strings file was found.
                    locService.AddPackage(_localizationStrings, xml);
                    locService.Locale = "en";
                }
            }

            if (avatarsInitializer != null)
            {
                if (fileService.Exists(_surfaceListPath))
                {
                    string xml = fileService.ReadAsString(_surfaceListPath);
                    avatarsInitializer.InitializeAvatars(xml);
                }
            }

            // Leaderboards load through a static helper, so only the file check applies.
            if (fileService.Exists(_leaderboardsDescriptionPath))
            {
                string xml = fileService.ReadAsString(_leaderboardsDescriptionPath);
                LeaderboardsHelper.InitializeLeaderboards(xml);
            }

            // This step stays last because the assembly and type names come from the configuration
            // loaded above; the configuration service is looked up through GameServices, not
            // through the passed container.
            if (uiSettings != null)
            {
                IConfigurationService configService = GameServices<IConfigurationService>.GetService();
                CodeSceneLoader loader = CodeSceneLoaderInitializer.CreateLoader(
                    configService.GetString("UIAssembly"),
                    configService.GetString("UIInitilizerType"),
                    configService.GetString("UISceneFactoryType"));
                // The scene manager receives a loader that builds scenes from the configured UI
                // assembly and types.
                uiSettings.SetSceneLoader(loader);
            }
        }
        #endregion
    }
}
