/*
 * Keeps a table of key/value settings for each local player slot, and loads and saves it through
 * the storage service using a small per-slot state machine advanced in Update. Event handlers and
 * public calls only record a requested state. UpdateUserSettings starts a load or save once the
 * slot's current state is None or Ready, and the storage callbacks set the slot back to Ready and
 * post a result event. Loads wait until UserSettingsBeginLoad has been received at least once, and
 * a sign-out clears the slot. Each slot's entry object is the lock shared by callers, handlers and
 * callbacks.
 */
using Microsoft.Xna.Framework;
using System.Collections;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

using Fensavex.Framework.Event;
using Fensavex.Framework.Serialization;


namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Posted with UserSettingsLoadResult and UserSettingsSaveResult. Result is false when the
    /// container or file name was missing, the storage call failed, or the loaded data could not be
    /// deserialized.
    /// </summary>
    public class UserSettingsEventArgs : EventComponentArgs
    {
        private PlayerIndex _playerIndex;
        private bool _result;

        public UserSettingsEventArgs(PlayerIndex playerIndex, bool result)
        {
            _playerIndex = playerIndex;
            _result = result;
        }

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        public bool Result
        {
            get { return _result; }
        }
    }


    public class UserSettingsComponent : GameComponent, IUserSettingsService,
                                         IUserSettingsPersistService
    {
        /// <summary>
        /// Used two ways per slot. State holds None, Loading, Saving or Ready, which is what is
        /// happening now. RequestingState holds None, NeedLoad, ShouldLoad, NeedSave or Ready,
        /// which is what Update should do next. NeedLoad waits for the begin-load event, while
        /// ShouldLoad starts on the next Update.
        /// </summary>
        private enum UserSettingState
        {
            None,
            NeedLoad,
            ShouldLoad,
            NeedSave,
            Loading,
            Saving,
            Ready
        }


        /// <summary>
        /// Per-slot record. The instance is also that slot's lock, so it is never replaced; only
        /// its fields change.
        /// </summary>
        private class UserSettingsEntry
        {
            private UserSettingState _state;
            private UserSettingState _requestingState;
            private Hashtable _settings;

            public UserSettingsEntry()
            {
                _state = UserSettingState.None;
                _requestingState = UserSettingState.None;
                _settings = new Hashtable();
            }

            public UserSettingState State
            {
                get { return _state; }
                set { _state = value; }
            }

            public UserSettingState RequestingState
            {
                get { return _requestingState; }
                set { _requestingState = value; }
            }

            public Hashtable Settings
            {
                get { return _settings; }
                set { _settings = value; }
            }
        }


        /// <summary>
        /// All slots exist from construction, so lookups by PlayerIndex never hit null.
        /// _beginLoadReceived starts false, so sign-ins wait in NeedLoad.
        /// </summary>
        public UserSettingsComponent(Game game)
                : base(game)
        {
            _userSettings = new UserSettingsEntry[UsefulConstants.MaxPlayerCount];
            for (int i = 0; i < _userSettings.Length; ++i)
            {
                _userSettings[i] = new UserSettingsEntry();
            }

            _beginLoadReceived = false;
        }

        public override void Initialize()
        {
            SubscribeToEvents();

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            UpdateUserSettings();
            base.Update(gameTime);
        }

        /// <summary>
        /// Returns false and leaves value untouched when the key is absent. The stored object is
        /// cast to T, so reading with a different type than was stored throws InvalidCastException;
        /// a boxed int read as long is one example. State is not checked, so before a load
        /// completes this reads whatever the current table holds.
        /// </summary>
        public bool Get<T>(PlayerIndex playerIndex, string key, ref T value)
        {
            bool result = false;
            lock (_userSettings[(int)playerIndex])
            {
                if (_userSettings[(int)playerIndex].Settings.ContainsKey(key))
                {
                    result = true;
                    value = (T)_userSettings[(int)playerIndex].Settings[key];
                }
            }
            return result;
        }

        /// <summary>
        /// Changes memory only, overwriting any existing key. Nothing is written until Save is
        /// called and a later Update starts the write.
        /// </summary>
        public void Set<T>(PlayerIndex playerIndex, string key, T value)
        {
            lock (_userSettings[(int)playerIndex])
            {
                _userSettings[(int)playerIndex].Settings[key] = value;
            }
        }

        /// <summary>
        /// A freshly signed-in slot stays in None until its load callback sets Ready, so this is
        /// false in the meantime.
        /// </summary>
        public bool AreSettingsReady(PlayerIndex playerIndex)
        {
            bool result;
            lock (_userSettings[(int)playerIndex])
            {
                result = _userSettings[(int)playerIndex].State == UserSettingState.Ready;
            }
            return result;
        }

        /// <summary>
        /// Records a save for the next Update. While a load is still requested (NeedLoad or
        /// ShouldLoad), the save is dropped rather than queued, and the load goes ahead.
        /// </summary>
        public void Save(PlayerIndex playerIndex)
        {
            lock (_userSettings[(int)playerIndex])
            {
                if (UserSettingState.NeedLoad != _userSettings[(int)playerIndex].RequestingState &&
                    UserSettingState.ShouldLoad != _userSettings[(int)playerIndex].RequestingState)
                {
                    _userSettings[(int)playerIndex].RequestingState = UserSettingState.NeedSave;
                }
            }
        }

        /// <summary>
        /// The sign-in and sign-out handlers cast their args to SignInChangedEventArgs, which is
        /// the type GamerContainerComponent posts with those events.
        /// </summary>
        private void SubscribeToEvents()
        {
            IEventService eventService = (IEventService)
                GameServiceHelper.GetService(typeof(IEventService));

            eventService.Subscribe(GamerEvent.GamerSignedIn, this,
                new EventDelegate(OnPlayerSignedIn));
            eventService.Subscribe(GamerEvent.GamerSignedOut, this,
                new EventDelegate(OnPlayerSignedOut));
            eventService.Subscribe(UserSettingsEvents.UserSettingsBeginLoad, this,
                new EventDelegate(OnBeginLoad));
        }

        /// <summary>
        /// Removes every subscription this component holds with the event service in one call.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            IEventService eventService = (IEventService)
                GameServiceHelper.GetService(typeof(IEventService));
            eventService.UnsubscribeAll(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeFromEvents();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting State to None means a load callback still in flight for this slot finds it not
        /// Loading and is ignored. Before the first UserSettingsBeginLoad the request is NeedLoad;
        /// after it, the request is ShouldLoad and the next Update loads. The table is not cleared
        /// here.
        /// </summary>
        private void OnPlayerSignedIn(EventID eventID, object owner, EventComponentArgs eventArgs)
        {
            SignInChangedEventArgs args = (SignInChangedEventArgs)eventArgs;
            lock (_userSettings[(int)args.Gamer.PlayerIndex])
            {
                _userSettings[(int)args.Gamer.PlayerIndex].State = UserSettingState.None;
                _userSettings[(int)args.Gamer.PlayerIndex].RequestingState = (_beginLoadReceived ? UserSettingState.ShouldLoad : UserSettingState.NeedLoad);
            }

            IEventService eventService = (IEventService)
                GameServiceHelper.GetService(typeof(IEventService));

            eventService.PostEvent(UserSettingsEvents.UserSettingsReadyToLoad, this, null);

        }

        /// <summary>
        /// Clears the slot's settings and request, so unsaved changes are lost and any pending load
        /// or save callback is ignored.
        /// </summary>
        private void OnPlayerSignedOut(EventID eventID, object owner, EventComponentArgs eventArgs)
        {
            SignInChangedEventArgs args = (SignInChangedEventArgs)eventArgs;
            ResetPlayerSettings(args.Gamer.PlayerIndex);
        }

        /// <summary>
        /// Example: two players signed in before this event sit in NeedLoad; both become ShouldLoad
        /// and load on the next Update. Setting the flag afterwards lets later sign-ins skip
        /// NeedLoad.
        /// </summary>
        private void OnBeginLoad(EventID eventID, object owner, EventComponentArgs eventArgs)
        {
            // Load all settings that are in the Need Load state.
            for (int i = 0; i < _userSettings.Length; ++i)
            {
                lock (_userSettings[i])
                {
                    if (_userSettings[i].RequestingState == UserSettingState.NeedLoad)
                    {
                        _userSettings[i].RequestingState = UserSettingState.ShouldLoad;
                    }
                }
            }

            _beginLoadReceived = true;
        }

        /// <summary>
        /// The container name comes from configuration, and the file name from the profile key and
        /// player index. The player index goes into the request so the callback can cast
        /// data.Context back to it.
        /// </summary>
        private void LoadPlayerSettings(PlayerIndex playerIndex)
        {
            IConfigurationService configurationService = (IConfigurationService)
                GameServiceHelper.GetService(typeof(IConfigurationService));
            string containerName = configurationService.GetString(_ContainerNameKey);
            string profileName = UserFileNameHelper.GetFileName(
                _ProfileNameKey,
                playerIndex
                );

            if (null != containerName && null != profileName)
            {
                IStorageService storageService = (IStorageService)
                    GameServiceHelper.GetService(typeof(IStorageService));

                DataOperationContext data = new DataOperationContext(
                    playerIndex,
                    playerIndex,
                    null,
                    DataReadReadyCallback,
                    containerName,
                    profileName
                    );

                // The state is set before ReadDataAsync is called: DataReadReadyCallback ignores a
                // slot that is not Loading, and it may run before the call returns.
                lock (_userSettings[(int)playerIndex])
                {
                    _userSettings[(int)playerIndex].State = UserSettingState.Loading;
                    _userSettings[(int)playerIndex].RequestingState = UserSettingState.Ready;
                }

                storageService.ReadDataAsync(data);
            }
            else
            {
                // Without both names there is nothing to read. A failed load result is posted and
                // the slot becomes Ready with its current table.
                UserSettingsEventArgs args = new UserSettingsEventArgs(playerIndex, false);
                IEventService eventService = (IEventService)
                    GameServiceHelper.GetService(typeof(IEventService));

                eventService.PostEvent(UserSettingsEvents.UserSettingsLoadResult, this, args);

                lock (_userSettings[(int)playerIndex])
                {
                    _userSettings[(int)playerIndex].State = UserSettingState.Ready;
                    _userSettings[(int)playerIndex].RequestingState =
                        _userSettings[(int)playerIndex].State;
                }
            }
        }

        /// <summary>
        /// Clears the existing table in place, or creates one if none exists, then sets both states
        /// to None so Update starts nothing until a new request is recorded.
        /// </summary>
        private void ResetPlayerSettings(PlayerIndex playerIndex)
        {
            lock (_userSettings[(int)playerIndex])
            {
                if (null != _userSettings[(int)playerIndex].Settings)
                {
                    _userSettings[(int)playerIndex].Settings.Clear();
                }
                else
                {
                    _userSettings[(int)playerIndex].Settings = new Hashtable();
                }
                _userSettings[(int)playerIndex].State = UserSettingState.None;
                _userSettings[(int)playerIndex].RequestingState =
                    _userSettings[(int)playerIndex].State;
            }
        }

        /// <summary>
        /// The table is serialized to a byte array under the slot lock, so the write uses a
        /// snapshot. Set calls made after this point go into the next save.
        /// </summary>
        private void SavePlayerSettings(PlayerIndex playerIndex)
        {
            IConfigurationService configurationService = (IConfigurationService)
                GameServiceHelper.GetService(typeof(IConfigurationService));
            string containerName = configurationService.GetString(_ContainerNameKey);
            string profileName = UserFileNameHelper.GetFileName(
                _ProfileNameKey,
                playerIndex
                );

            if (null != containerName && null != profileName)
            {
                IStorageService storageService = (IStorageService)
                     GameServiceHelper.GetService(typeof(IStorageService));

                byte[] binaryData = null;

                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    Serializer serializer = new Serializer(TypeInfoStorage.Instance.TypeRegistrar);
                    lock (_userSettings[(int)playerIndex])
                    {
                        serializer.Serialize(_userSettings[(int)playerIndex].Settings, writer);
                    }
                    binaryData = stream.ToArray();
                }

                DataOperationContext data = new DataOperationContext(
                    playerIndex,
                    playerIndex,
                    binaryData,
                    DataWriteReadyCallback,
                    containerName,
                    profileName
                    );

                // State becomes Saving before WriteDataAsync because DataWriteReadyCallback only
                // acts on a Saving slot and may run before the call returns.
                lock (_userSettings[(int)playerIndex])
                {
                    _userSettings[(int)playerIndex].State = UserSettingState.Saving;
                    _userSettings[(int)playerIndex].RequestingState = UserSettingState.Ready;
                }

                storageService.WriteDataAsync(data);
            }
            else
            {
                // Missing names mean no write: a failed save result is posted and the slot returns
                // to Ready.
                UserSettingsEventArgs args = new UserSettingsEventArgs(playerIndex, false);
                IEventService eventService = (IEventService)
                    GameServiceHelper.GetService(typeof(IEventService));
                eventService.PostEvent(UserSettingsEvents.UserSettingsSaveResult, this, args);

                lock (_userSettings[(int)playerIndex])
                {
                    _userSettings[(int)playerIndex].State = UserSettingState.Ready;
                    _userSettings[(int)playerIndex].RequestingState =
                        _userSettings[(int)playerIndex].State;
                }
            }
        }

        /// <summary>
        /// Acts only while the slot is still Loading; after a sign-out or a new sign-in, the result
        /// is dropped with no event. Worked cases: a success with data gives the deserialized
        /// table, a success with null Data gives an empty table and a true result, and a failed
        /// read gives an empty table and false.
        /// </summary>
        private void DataReadReadyCallback(DataOperationContext data, bool success)
        {
            PlayerIndex playerIndex = (PlayerIndex)data.Context;
            if (UserSettingState.Loading == _userSettings[(int)playerIndex].State)
            {
                if (success && data.Data != null)
                {
                    using (MemoryStream stream = new MemoryStream(data.Data))
                    {
                        BinaryReader reader = new BinaryReader(stream);
                        Serializer serializer = new Serializer(TypeInfoStorage.Instance.TypeRegistrar);
                        object[] deserializedData = null;
                        // A file that cannot be read back is reported as a failed read, with an
                        // empty table, instead of failing the storage request again every frame.
                        try
                        {
                            deserializedData = serializer.Deserialize(reader);
                        }
                        catch
                        {
                            success = false;
                        }

                        // An empty file (nothing deserialized) gives an empty table. If the first
                        // element is not a Hashtable, the cast throws.
                        Hashtable settings = (null != deserializedData && deserializedData.Length > 0) ?
                            (Hashtable)deserializedData[0] : new Hashtable();

                        lock (_userSettings[(int)playerIndex])
                        {
                            _userSettings[(int)playerIndex].Settings = settings;
                            _userSettings[(int)playerIndex].State = UserSettingState.Ready;
                            _userSettings[(int)playerIndex].RequestingState =
                                _userSettings[(int)playerIndex].State;
                        }
                    }
                }
                else
                {
                    lock (_userSettings[(int)playerIndex])
                    {
                        _userSettings[(int)playerIndex].Settings = new Hashtable();
                        _userSettings[(int)playerIndex].State = UserSettingState.Ready;
                        _userSettings[(int)playerIndex].RequestingState =
                            _userSettings[(int)playerIndex].State;
                    }
                }

                {
                    // Posted in every Loading case after the slot is already Ready, so handlers
                    // can read the settings straight away.
                    UserSettingsEventArgs args = new UserSettingsEventArgs(playerIndex, success);
                    {
                        IEventService eventService = (IEventService)
                            GameServiceHelper.GetService(typeof(IEventService));
                        eventService.PostEvent(UserSettingsEvents.UserSettingsLoadResult,
                            this, args);
                    }
                }
            }
        }

        /// <summary>
        /// Updates only a slot still in Saving. The settings in memory are kept whether or not the
        /// write succeeded, and success is passed on unchanged.
        /// </summary>
        private void DataWriteReadyCallback(DataOperationContext data, bool success)
        {
            PlayerIndex playerIndex = (PlayerIndex)data.Context;
            if (UserSettingState.Saving == _userSettings[(int)playerIndex].State)
            {
                lock (_userSettings[(int)playerIndex])
                {
                    _userSettings[(int)playerIndex].State = UserSettingState.Ready;
                    // A save asked for while this one was writing stays requested, so the changes
                    // made since are written next.
                    if (UserSettingState.NeedSave != _userSettings[(int)playerIndex].RequestingState)
                    {
                        _userSettings[(int)playerIndex].RequestingState =
                            _userSettings[(int)playerIndex].State;
                    }
                }

                UserSettingsEventArgs args = new UserSettingsEventArgs(playerIndex, success);
                IEventService eventService = (IEventService)
                    GameServiceHelper.GetService(typeof(IEventService));
                eventService.PostEvent(UserSettingsEvents.UserSettingsSaveResult, this, args);
            }
        }

        /// <summary>
        /// Called once per Update. A Loading or Saving slot is skipped until its callback sets it
        /// back to Ready, and a NeedLoad request does nothing here.
        /// </summary>
        private void UpdateUserSettings()
        {
            for (int i = 0; i < _userSettings.Length; ++i)
            {
                UserSettingsEntry entry = _userSettings[i];
                if (UserSettingState.Ready == entry.State ||
                    UserSettingState.None == entry.State)
                {
                    switch (entry.RequestingState)
                    {
                        case UserSettingState.ShouldLoad:
                            LoadPlayerSettings((PlayerIndex)i);
                            break;

                        case UserSettingState.NeedSave:
                            SavePlayerSettings((PlayerIndex)i);
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Indexed by PlayerIndex; each element is the lock for its slot.
        /// </summary>
        private UserSettingsEntry[] _userSettings;
        /// <summary>
        /// Set by the first UserSettingsBeginLoad and not cleared anywhere in this class.
        /// </summary>
        private bool _beginLoadReceived;

        /// <summary>
        /// Configuration key read for the storage container name.
        /// </summary>
        private static readonly string _ContainerNameKey = "ContainerName";
        /// <summary>
        /// Passed with the player index to UserFileNameHelper to form each player's file name.
        /// </summary>
        private static readonly string _ProfileNameKey = "ProfileName";
    }
}
