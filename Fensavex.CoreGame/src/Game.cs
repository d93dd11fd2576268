/*
 * Boots the poker game on the Torque/XNA game loop. The constructor builds the framework
 * components, adds them to Components so the loop drives them, and registers most of them under
 * one or more service interfaces so other code can find them. Initialize then has
 * ComponentInitializer fill those components from data files and sets up exit handling. BeginRun
 * loads the level scene. The first Update call runs the startup steps that need loaded
 * configuration: the random channel, UI sounds, the first scene navigation, music and volumes. A
 * RequestGameExit event releases the trackers and ends the run.
 */
using System;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Sound;
using Fensavex.Framework.UI.SceneManagement;
using Fensavex.Game.Poker.UILogic.Common;
using Fensavex.Game.Poker;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Avatars;
using Microsoft.Xna.Framework.GamerServices;
using Fensavex.Framework.Networking.Synchronization;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Core.Leaderboards;
using Fensavex.Game.Poker.GameLogic.Bankroll;
using Fensavex.Framework.Achievements;

namespace Fensavex.CoreGame
{
    /// <summary>
    /// Composition root of the program; Main creates the only instance and exposes it through
    /// Instance.
    /// </summary>
    public class Game : TorqueGame
    {
        /// <summary>
        /// True until the first Update has run the one-time startup block; only the constructor
        /// ever sets it to true.
        /// </summary>
        private bool _needInit;
        /// <summary>
        /// Created in the constructor, started in Initialize and released in OnRequestExit.
        /// </summary>
        private UserSettingsTracker _settingsTracker;
        #region Startup

        /// <summary>
        /// Set only by Main, so Instance is null until Main has constructed the game.
        /// </summary>
        private static Game _myGame;
        public static Game Instance { get { return _myGame; } }

        public Game()
        {
            _needInit = true;
            // Assigned before any component is constructed, so anything that reads
            // GameServiceHelper.Game while a component is being built already sees this instance.
            GameServiceHelper.Game = this;

            _settingsTracker = new UserSettingsTracker();

            //xbox network
            GamerServicesComponent gamerComponent = new GamerServicesComponent(this);

            AvatarComponent avatarComponent = new AvatarComponent(this);
            GameTimeComponent gameTimeSrvc = new GameTimeComponent(this);

            EventComponent eventComponent = new EventComponent(this);
            FileServiceComponent fileSrvc = new FileServiceComponent(this);
            ConfigurationComponent cfgSrvc = new ConfigurationComponent(this);
            ImpersonationComponent impSrvc = new ImpersonationComponent(this);
            LocalizationComponent locSrvc = new LocalizationComponent(this);
            RandomComponent rndSrvc = new RandomComponent(this);
            TimerComponent timerSrvc = new TimerComponent(this);
            UserSettingsComponent setSrvc = new UserSettingsComponent(this);
            Fensavex.Framework.GameLogic.GameHolderComponent holderSrvc = new Fensavex.Framework.GameLogic.GameHolderComponent(this);
            Fensavex.Framework.Input.GameInputComponent inputSrvc = new Fensavex.Framework.Input.GameInputComponent(this);
            MessagingComponent msgSrvc = new MessagingComponent(this);
            TransportComponent transportSrvc = new TransportComponent(this);
            Fensavex.Framework.Players.PlayerContainerComponent plrSrvc = new Fensavex.Framework.Players.PlayerContainerComponent(this);
            StorageComponent storageSrvc = new StorageComponent(this);
            GamerContainerComponent gamerSrvc = new GamerContainerComponent(this);

            SoundComponent soundSrvc = new SoundComponent(this);
            SceneManagerComponent managerSrvc = new SceneManagerComponent(this);
            UserAchievementsComponent achieveSrvc = new UserAchievementsComponent(this);

            Fensavex.Framework.Animation.AnimationBankComponent animSrvc = new Fensavex.Framework.Animation.AnimationBankComponent(this);
            MatchMakingComponent matchmakingComponent = new MatchMakingComponent(this);
            GuideHelperComponent guideHelperComponent = new GuideHelperComponent(this);
            LeaderboardComponent leaderboardComponent = new LeaderboardComponent(this);

            BankrollComponent bankrollComponent = new BankrollComponent(this);

            // Adding a component to Components is what makes the XNA loop call its Initialize and
            // Update; this is separate from the service registration below. gamerComponent is
            // added here but is not registered as a service.
            Components.Add(gameTimeSrvc);
            Components.Add(gamerComponent);
            Components.Add(avatarComponent);
            Components.Add(inputSrvc);
            Components.Add(eventComponent);
            Components.Add(fileSrvc);
            Components.Add(cfgSrvc);
            Components.Add(impSrvc);
            Components.Add(locSrvc);
            Components.Add(rndSrvc);
            Components.Add(timerSrvc);
            Components.Add(setSrvc);
            Components.Add(holderSrvc);
            Components.Add(msgSrvc);
            Components.Add(transportSrvc);
            Components.Add(plrSrvc);
            Components.Add(storageSrvc);
            Components.Add(gamerSrvc);
            Components.Add(soundSrvc);
            Components.Add(managerSrvc);
            Components.Add(achieveSrvc);
            Components.Add(animSrvc);
            Components.Add(matchmakingComponent);
            Components.Add(guideHelperComponent);
            Components.Add(leaderboardComponent);
            Components.Add(bankrollComponent);

            //asynch helper
            AsyncTaskComponent asyncTaskComponent = new AsyncTaskComponent(this);
            Components.Add(asyncTaskComponent);

            // Synchronization service
            SynchronizationComponent syncComp = new SynchronizationComponent(this);
            Components.Add(syncComp);
            // Each service key maps one type to one object, and GameServiceContainer throws if the
            // same type is added twice. Several components sit under more than one key. For
            // example, both configuration keys hold cfgSrvc, so settings loaded through
            // IConfigurationLoaderService in ComponentInitializer are read back through
            // IConfigurationService in Update.
            Services.AddService(typeof(IAvatarController), avatarComponent);
            Services.AddService(typeof(IAvatarRootRenderer), avatarComponent);
            Services.AddService(typeof(IGameTimeService), gameTimeSrvc);
            Services.AddService(typeof(IEventService), eventComponent);
            Services.AddService(typeof(IFileService), fileSrvc);
            Services.AddService(typeof(IConfigurationLoaderService), cfgSrvc);
            Services.AddService(typeof(IConfigurationService), cfgSrvc);
            Services.AddService(typeof(IImpersonationLoaderService), impSrvc);
            Services.AddService(typeof(IImpersonationService), impSrvc);
            Services.AddService(typeof(ILocalizationService), locSrvc);
            Services.AddService(typeof(IRandomService), rndSrvc);
            Services.AddService(typeof(ITimerService), timerSrvc);
            Services.AddService(typeof(IUserSettingsPersistService), setSrvc);
            Services.AddService(typeof(IUserSettingsService), setSrvc);
            Services.AddService(typeof(Fensavex.Framework.GameLogic.IGameHolderService), holderSrvc);
            Services.AddService(typeof(Fensavex.Framework.Input.IGameInputService), inputSrvc);
            Services.AddService(typeof(IMessagingService), msgSrvc);
            Services.AddService(typeof(IMessagingServiceConfiguration), msgSrvc);
            Services.AddService(typeof(ITransportService), transportSrvc);
            Services.AddService(typeof(Fensavex.Framework.Players.IPlayerContainer), plrSrvc);
            Services.AddService(typeof(IStorageService), storageSrvc);
            Services.AddService(typeof(IGamerContainer), gamerSrvc);

            // soundSrvc backs four interfaces, so the volumes set in Update apply to the same
            // object that ComponentInitializer configured through ISoundConfiguration.
            Services.AddService(typeof(ISoundConfiguration), soundSrvc);
            Services.AddService(typeof(IVolumeControl), soundSrvc);
            Services.AddService(typeof(ISoundService), soundSrvc);
            Services.AddService(typeof(IMusicService), soundSrvc);

            Services.AddService(typeof(ISceneManager), managerSrvc);
            Services.AddService(typeof(ISceneManagerSettings), managerSrvc);

            Services.AddService(typeof(IUserAchievementManager), achieveSrvc);
            Services.AddService(typeof(IAchievementBank), achieveSrvc);
            Services.AddService(typeof(IAchievementBankSettings), achieveSrvc);
            Services.AddService(typeof(Fensavex.Framework.Animation.IAnimationBank), animSrvc);

            Services.AddService(typeof(IMatchMaking), matchmakingComponent);
            Services.AddService(typeof(IGuideService), guideHelperComponent);
            Services.AddService(typeof(ILeaderboardService), leaderboardComponent);
            Services.AddService(typeof(IBankrollService), bankrollComponent);

            Services.AddService(typeof(IAvatarsInitializer), avatarComponent);
            Services.AddService(typeof(IAsyncTaskService), asyncTaskComponent);
            Services.AddService(typeof(ISynchronizationService), syncComp);
        }

        /// <summary>
        /// Process entry point: stores the game in _myGame before Run starts the XNA game loop.
        /// </summary>
        public static void Main()
        {
            _myGame = new Game();
            _myGame.Run();
        }
        #endregion

        /// <summary>
        /// XNA calls this every frame, after Initialize and BeginRun, so by the first call the data
        /// files and the level scene are already loaded.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // The base update, which updates the components, runs before the zone helper and the
            // startup block.
            base.Update(gameTime);

            GameZoneHelper.Update();

            // One-time startup that reads configuration values, which exist only after
            // ComponentInitializer has run in Initialize.
            if (_needInit)
            {
                IConfigurationService cfgSrvc = GameServices<IConfigurationService>.GetService();
                IRandomService rndSrvc = GameServices<IRandomService>.GetService();
                // The UI random channel has to exist before Randomize is called on it.
                rndSrvc.CreateChannel(UIConstant.UIRandomChannel);
                rndSrvc.Randomize(UIConstant.UIRandomChannel);

                SoundHelper.SubscribeToUISoundEvents();

                ISceneManager manager = (ISceneManager)this.Services.GetService(typeof(ISceneManager));
                // The configured startup path names the first scene the scene manager navigates
                // to.
                string initialPath = cfgSrvc.GetString(ConfigKeys.StartupNavigationPath);
                manager.NavigateForward(initialPath, false, null);

                IMusicService musicService = GameServices<IMusicService>.GetService();
                musicService.PlayMusic(SoundNames.Music_UI);

                IVolumeControl volumeController = GameServices<IVolumeControl>.GetService();
                float sfxVolume = cfgSrvc.GetFloat(ConfigKeys.DefaultSoundVolume);
                float mscVolume = cfgSrvc.GetFloat(ConfigKeys.DefaultMusicVolume);
                // Default volumes come from configuration and are set separately for the music and
                // sound categories.
                volumeController.SetVolume(SoundCategory.Music, mscVolume);
                volumeController.SetVolume(SoundCategory.Sound, sfxVolume);

                // Cleared at the end of the block so the startup steps run on a single frame only.
                _needInit = false;
            }
        }

        /// <summary>
        /// Loads the level scene once, after Initialize has run ComponentInitializer and before the
        /// first Update.
        /// </summary>
        protected override void BeginRun()
        {
            base.BeginRun();

            this.SceneLoader.Load("data\\levels\\levelData.txscene");
        }

        protected override void Initialize()
        {
            // base.Initialize runs first so the components added in the constructor are
            // initialized before ComponentInitializer loads data into them.
            base.Initialize();
            Utils.ComponentInitializer.InitializeComponents(this.Services);
            IEventService eventService = GameServices<IEventService>.GetService();
            // This is the only shutdown path set up here: a RequestGameExit event leads to
            // OnRequestExit.
            eventService.Subscribe(GlobalGameEvent.RequestGameExit, this, OnRequestExit);

            GameZoneHelper.Initialize();
            // The zone helper is initialized before a zone is set on it, and the game starts in
            // the community zone.
            GameZoneHelper.ZoneInfo.SetZone(GameZone.CommunityZone);
            // The InviteTracker subscriptions and the settings tracker started here are undone in
            // OnRequestExit.
            InviteTracker.SubscribeToEvents();
            _settingsTracker.Initialize();
        }

        /// <summary>
        /// Undoes the Initialize subscriptions and releases the settings tracker before calling
        /// Exit, which ends the game loop.
        /// </summary>
        protected void OnRequestExit(EventID eventID, object sender, EventComponentArgs args)
        {
            InviteTracker.UnsubscribeFromEvents();
            _settingsTracker.Release();
            this.Exit();
        }
    }
}
