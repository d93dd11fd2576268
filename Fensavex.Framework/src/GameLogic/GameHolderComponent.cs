/*
 * Hosts a single game built from an XML scheme and drives it through events. Initialize looks up
 * the event and file services and subscribes a handler to each GameHolderEvent request. Each
 * handler answers by posting the matching response event with a success flag. Create reads the
 * scheme file, loads it with object and FSM node loaders, and keeps its root object if that object
 * is an IFensavexGame; later handlers act on that game, and Release drops it. All handlers run
 * under one lock object, exposed as SyncObject. Update forwards to the game each frame unless it
 * is frozen.
 */
using System;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;
using Fensavex.Framework.Core;
using Fensavex.Framework.FSM;

namespace Fensavex.Framework.GameLogic
{
    public class GameHolderComponent : GameComponent, IGameHolderService
    {
        private IEventService _eventService = null;
        private IFileService _fileService = null;
        private IFensavexGame _game = null;
        private bool _isFreezed = false;
        private object _syncObj = null;

        /// <summary>
        /// The services stay null until Initialize, so Initialize must run before any request event
        /// arrives or the handlers are disposed.
        /// </summary>
        public GameHolderComponent(Game game) : base(game)
        {
            _game = null;
            _eventService = null;
            _fileService = null;
            _syncObj = new object();
        }

        public override void Initialize()
        {
            _eventService = (IEventService)Game.Services.GetService(typeof(IEventService));
            _fileService = (IFileService)Game.Services.GetService(typeof(IFileService));

            // Subscribe all the events
            _eventService.Subscribe(GameHolderEvent.CreateGame, this, OnCreateGame);
            _eventService.Subscribe(GameHolderEvent.InitGame, this, OnInitGame);
            _eventService.Subscribe(GameHolderEvent.FreezeGame, this, OnFreezeGame);
            _eventService.Subscribe(GameHolderEvent.UnFreezeGame, this, OnUnFreezeGame);
            _eventService.Subscribe(GameHolderEvent.ReleaseGame, this, OnReleaseGame);
            _eventService.Subscribe(GameHolderEvent.TerminateGame, this, OnTerminateGame);

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // While frozen, both the game's update and base.Update are skipped.
            if(_isFreezed)
            {
                return;
            }

            if(_game != null)
            {
                _game.Update();
            }

            base.Update(gameTime);
        }

        protected void OnCreateGame(EventID eventId, object sender, EventComponentArgs args)
        {
            lock (_syncObj)
            {
                // Creating a game clears any freeze left from a previous one.
                _isFreezed = false;

                // The cast means CreateGame must be posted with GameHolderCreateGameArgs.
                string fsmXmlContent = _fileService.ReadAsString(((GameHolderCreateGameArgs)args).FsmXmlPath);
                GameScheme scheme = new GameScheme();
                // Both loaders are registered before Load, so the scheme can contain plain object
                // nodes and FSM nodes.
                scheme.RegisterLoader(new ObjectNodeLoader(scheme));
                scheme.RegisterLoader(new FSMNodeLoader(scheme));

                scheme.Load(fsmXmlContent);

                // If the root object is not an IFensavexGame this is null and GameCreated reports
                // false.
                _game = scheme.RootObject as IFensavexGame;

                SendResponse(GameHolderEvent.GameCreated, _game != null);
            }
        }

        protected void OnInitGame(EventID eventId, object sender, EventComponentArgs args)
        {
            lock (_syncObj)
            {
                // Starts true, but the response below still reports false when no game is held.
                bool result = true;
                if (_game != null)
                {
                    object context = ((GameHolderInitGameArgs)args).Context;
                    result = _game.Initialize(context);
                }

                // Example: if no game was created, GameInitialized carries false; if Initialize on
                // the game returns false, it also carries false.
                SendResponse(GameHolderEvent.GameInitialized, _game == null ? false : result);
            }
        }

        protected void OnFreezeGame(EventID eventId, object sender, EventComponentArgs args)
        {
            lock (_syncObj)
            {
                // The flag is set even with no game, so Update stops, and the response reports
                // false.
                _isFreezed = true;
                if (_game != null)
                    _game.Freeze();

                SendResponse(GameHolderEvent.GameFreezed, _game == null ? false : true);
            }
        }

        protected void OnUnFreezeGame(EventID eventId, object sender, EventComponentArgs args)
        {
            lock (_syncObj)
            {
                _isFreezed = false;
                if (_game != null)
                    _game.UnFreeze();

                SendResponse(GameHolderEvent.GameUnFreezed, _game == null ? false : true);
            }
        }

        protected void OnTerminateGame(EventID eventId, object sender, EventComponentArgs args)
        {
            lock (_syncObj)
            {
                // With no game, the freeze flag is left as it is and the response reports false.
                if(_game != null)
                {
                    _isFreezed = false;
                    bool forceTerminate = ((GameHolderTerminateGameArgs)args).ForceTerminate;
                    _game.Terminate(forceTerminate);
                }

                SendResponse(GameHolderEvent.GameTerminated, _game == null ? false : true);
            }
        }

        protected void OnReleaseGame(EventID eventId, object sender, EventComponentArgs args)
        {
            lock (_syncObj)
            {
                // The response is sent before the game is cleared, so it reports whether a game
                // was held. The game is only dropped here; it is not terminated.
                SendResponse(GameHolderEvent.GameReleased, _game == null ? false : true);
                _game = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing only on explicit disposal keeps the event service from calling
                // handlers on a disposed holder.
                OnDisposed(this, EventArgs.Empty);
            }
            base.Dispose(disposing);
        }

        protected void OnDisposed(object sender, EventArgs args)
        {
            _eventService.Unsubscribe(GameHolderEvent.CreateGame, this);
            _eventService.Unsubscribe(GameHolderEvent.InitGame, this);
            _eventService.Unsubscribe(GameHolderEvent.FreezeGame, this);
            _eventService.Unsubscribe(GameHolderEvent.UnFreezeGame, this);
            _eventService.Unsubscribe(GameHolderEvent.ReleaseGame, this);
            _eventService.Unsubscribe(GameHolderEvent.TerminateGame, this);
        }

        protected void SendResponse(EventID responseEvent, bool result)
        {
            _eventService.PostEvent(responseEvent, this, new GameHolderResponseArgs(result));
        }

        public IFensavexGame FensavexGame
        {
            get { return _game; }
        }

        public bool IsFreezed
        {
            get { return _isFreezed; }
        }

        /// <summary>
        /// Other code can lock this same object to keep the event handlers from changing the game
        /// meanwhile.
        /// </summary>
        public object SyncObject
        {
            get { return _syncObj; }
        }
    }
}
