/*
 * Runs calls into the XNA Guide one at a time through a FIFO queue that Update drains, and posts
 * events through IEventService when Guide visibility or trial mode changes. The Begin* and Show*
 * methods only enqueue a job object that captures their arguments. Update starts at most one job
 * per call, and only while the Guide is hidden and no earlier asynchronous job is still pending.
 * An asynchronous job returns the IAsyncResult from Guide.Begin*, and Update keeps it to hold back
 * the queue; callers finish such a job with the matching End* method. The trial and visibility
 * flags are cached between frames and compared with the live Guide values on every Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Core
{
    public class GuideHelperComponent : GameComponent, IGuideService
    {
        /// <summary>
        /// Jobs run in the order they were enqueued, and only Update removes them. A request made
        /// while the Guide is open therefore waits in the queue.
        /// </summary>
        private Queue<GuideJob> _jobs;
        /// <summary>
        /// Holds Guide.IsVisible as it was on the previous Update; comparing the live value with it
        /// is how opening and closing are detected.
        /// </summary>
        private bool _guideShown;
        /// <summary>
        /// Starts as true. If the game is not in trial mode when Initialize runs, a
        /// TrialStateChanged event with PrevState true and CurrentState false is posted at that
        /// point.
        /// </summary>
        private bool _trialStatus;
        /// <summary>
        /// Holds the result of the last asynchronous job started; while it is set and not
        /// completed, no further job is dequeued. It is null when nothing is pending or the last
        /// job was synchronous.
        /// </summary>
        private IAsyncResult _pendingResult;

        public GuideHelperComponent(Game game)
            : base(game)
        {
            _jobs = new Queue<GuideJob>();
            _guideShown = false;
            _trialStatus = true;
            _pendingResult = null;
        }

        public override void Initialize()
        {
            // Syncing with the current visibility here stops the first Update from posting a
            // StateChanged event for a Guide that was already open before the component started.
            _guideShown = Guide.IsVisible;
            UpdateTrialStatus();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // fire Guide Start/End events if needed
            if (_guideShown != Guide.IsVisible)
            {
                IEventService evtService = GameServices<IEventService>.GetService();
                // The arguments carry the old and the new visibility; for example, PrevState is
                // false and CurrentState is true when the Guide has just opened.
                GuideStateChangedEventArgs args = new GuideStateChangedEventArgs(_guideShown, Guide.IsVisible);
                evtService.PostEvent(GuideEvent.StateChanged, this, args);

                // This is stored after posting so the event can report the previous value. It is
                // also stored before the dequeue check below, so a Guide that opened this frame
                // already blocks new jobs.
                _guideShown = Guide.IsVisible;
            }

            // check to see if we're waiting on a return value
            bool inFlight = (_pendingResult != null) && (!_pendingResult.IsCompleted);
            if (!inFlight)
            {
                // Dropping a completed result here is what frees the queue. The End* methods the
                // caller uses never touch this field.
                _pendingResult = null;
            }

            // try to dequeue another job if there's one
            if (!_guideShown && _jobs.Count > 0 && (!inFlight))
            {
                // Only one job starts per Update, even when several are queued. For example, three
                // queued Show* calls take at least three Updates, and longer if the Guide becomes
                // visible in between.
                GuideJob job = _jobs.Dequeue();
                // The field is cleared before the call, so if DoJob throws, nothing is left
                // pending and the queue is not held back.
                _pendingResult = null;
                try
                {
                    // Synchronous jobs return null, so the next Update can start another job
                    // straight away if the Guide is hidden. An exception from the job is caught
                    // and dropped here, and the job is already out of the queue, so it is not
                    // retried.
                    _pendingResult = job.DoJob();                    
                }
                catch
                {

                }
            }

            // Trial mode is checked on every Update after the queue work, so IsTrial reflects the
            // value read during the most recent Update.
            UpdateTrialStatus();
            base.Update(gameTime);
        }

        private void UpdateTrialStatus()
        {
            // Example: the cache holds true and Guide.IsTrialMode now reads false. One
            // TrialStateChanged event is posted with PrevState true and CurrentState false, and no
            // further events follow while the value stays false.
            bool newStatus = Guide.IsTrialMode;
            if (newStatus != _trialStatus)
            {
                GuideStateChangedEventArgs args = new GuideStateChangedEventArgs(_trialStatus, newStatus);
                IEventService evtService = GameServices<IEventService>.GetService();
                evtService.PostEvent(GuideEvent.TrialStateChanged, this, args);
            }
            _trialStatus = newStatus;
        }

        /// <summary>
        /// Nothing is shown immediately. The job waits in the queue, and the callback and state are
        /// passed to Guide.BeginShowKeyboardInput only when Update starts the job; the entered text
        /// is then read with EndShowKeyboardInput.
        /// </summary>
        public void BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            GuideJob job = new ShowKeyboardInputJob(player, title, description, defaultText, callback, state);
            _jobs.Enqueue(job);
        }

        public void BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            GuideJob job = new ShowMessageBoxJob(player, title, text, buttons, focusButton, icon, callback, state);
            _jobs.Enqueue(job);
        }

        /// <summary>
        /// The four overloads map one-to-one onto the Guide.BeginShowStorageDeviceSelector
        /// overloads with the same parameters, and each one is queued like the other asynchronous
        /// requests.
        /// </summary>
        public void BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            GuideJob job = new ShowDeviceSelectorJob(callback, state);
            _jobs.Enqueue(job);
        }

        public void BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            GuideJob job = new ShowDeviceSelectorForPlayerJob(player, callback, state);
            _jobs.Enqueue(job);
        }

        public void BeginShowStorageDeviceSelector(int sizeInBytes, int directoryCount, AsyncCallback callback, object state)
        {
            GuideJob job = new ShowDeviceSelectorWithSizeJob(sizeInBytes, directoryCount, callback, state);
            _jobs.Enqueue(job);
        }

        public void BeginShowStorageDeviceSelector(PlayerIndex player, int sizeInBytes, int directoryCount, AsyncCallback callback, object state)
        {
            GuideJob job = new ShowDeviceSelectorForPlayerWithSizeJob(player, sizeInBytes, directoryCount, callback, state);
            _jobs.Enqueue(job);
        }

        /// <summary>
        /// The End* methods pass straight through to Guide and are not queued. The caller passes in
        /// the IAsyncResult that its callback received, and these methods neither read nor clear
        /// _pendingResult.
        /// </summary>
        public string EndShowKeyboardInput(IAsyncResult result)
        {
            return Guide.EndShowKeyboardInput(result);
        }

        public int? EndShowMessageBox(IAsyncResult result)
        {
            return Guide.EndShowMessageBox(result);
        }

        public Microsoft.Xna.Framework.Storage.StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return Guide.EndShowStorageDeviceSelector(result);
        }

        /// <summary>
        /// The Show* methods from here on queue synchronous Guide calls. Their jobs return null, so
        /// they never hold back the queue after starting, and no completion is reported to the
        /// caller.
        /// </summary>
        public void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            GuideJob job = new ComposeMessageJob(player, text, recipients);
            _jobs.Enqueue(job);
        }

        public void ShowFriendRequest(PlayerIndex player, Gamer gamer)
        {
            GuideJob job = new FriendsRequestJob(player, gamer);
            _jobs.Enqueue(job);
        }

        public void ShowFriends(PlayerIndex player)
        {
            GuideJob job = new FriendsJob(player);
            _jobs.Enqueue(job);
        }

        public void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            GuideJob job = new GameInviteJob(player, recipients);
            _jobs.Enqueue(job);
        }

        public void ShowGamerCard(PlayerIndex player, Gamer gamer)
        {
            GuideJob job = new GamercardJob(player, gamer);
            _jobs.Enqueue(job);
        }

        public void ShowMarketplace(PlayerIndex player)
        {
            GuideJob job = new MarketplaceJob(player);
            _jobs.Enqueue(job);
        }

        public void ShowMessages(PlayerIndex player)
        {
            GuideJob job = new MessagesJob(player);
            _jobs.Enqueue(job);
        }

        public void ShowPlayerReview(PlayerIndex player, Gamer gamer)
        {
            GuideJob job = new PlayerReviewJob(player, gamer);
            _jobs.Enqueue(job);
        }

        public void ShowPlayers(PlayerIndex player)
        {
            GuideJob job = new PlayersJob(player);
            _jobs.Enqueue(job);
        }

        public void ShowSignIn(int paneCount, bool onlineOnly)
        {
            GuideJob job = new SignInJob(paneCount, onlineOnly);
            _jobs.Enqueue(job);
        }

        /// <summary>
        /// Returns the trial flag cached by the last Initialize or Update rather than reading
        /// Guide.IsTrialMode live; before Initialize runs it is true.
        /// </summary>
        public bool IsTrial()
        {
            return _trialStatus;
        }

        #region GuideJobs
        
        /// <summary>
        /// A deferred Guide call whose arguments were captured when it was enqueued.
        /// </summary>
        private abstract class GuideJob
        {
            /// <summary>
            /// Returns the Guide's IAsyncResult for an asynchronous operation, or null when the
            /// Guide call returns without one. Update uses this value to decide whether to wait
            /// before starting the next job.
            /// </summary>
            public abstract IAsyncResult DoJob();
        }

        /// <summary>
        /// Each job class below stores its constructor arguments in fields and passes them to the
        /// matching Guide method in DoJob.
        /// </summary>
        private class ShowKeyboardInputJob : GuideJob
        {
            private PlayerIndex _player;
            private string _title;
            private string _description;
            private string _defaultText;
            private AsyncCallback _callback;
            private object _state;
            public ShowKeyboardInputJob(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
            {
                _player = player;
                _title = title;
                _description = description;
                _defaultText = defaultText;
                _callback = callback;
                _state = state;
            }
            public override IAsyncResult DoJob()
            {
                return Guide.BeginShowKeyboardInput(_player, _title, _description, _defaultText, _callback, _state);
            }
        }

        private class ShowMessageBoxJob : GuideJob
        {
            private PlayerIndex _player;
            private string _title;
            private string _text;
            /// <summary>
            /// The sequence is stored as given and is not enumerated until DoJob passes it to
            /// Guide.
            /// </summary>
            private IEnumerable<string> _buttons;
            private int _focusButton;
            private MessageBoxIcon _icon;
            private AsyncCallback _callback;
            private object _state;
            public ShowMessageBoxJob(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
            {
                _player = player;
                _text = text;
                _buttons = buttons;
                _focusButton = focusButton;
                _icon = icon;
                _callback = callback;
                _state = state;
                _title = title;
            }
            public override IAsyncResult DoJob()
            {
                return Guide.BeginShowMessageBox(_player, _title, _text, _buttons, _focusButton, _icon, _callback, _state);
            }
        }

        private class ShowDeviceSelectorJob : GuideJob
        {
            private AsyncCallback _callback;
            private object _state;
            public ShowDeviceSelectorJob(AsyncCallback callback, object state)
            {
                _callback = callback;
                _state = state;
            }
            public override IAsyncResult DoJob()
            {
                return Guide.BeginShowStorageDeviceSelector(_callback, _state);
            }
        }

        private class ShowDeviceSelectorForPlayerJob : GuideJob
        {
            private PlayerIndex _player;
            private AsyncCallback _callback;
            private object _state;
            public ShowDeviceSelectorForPlayerJob(PlayerIndex player, AsyncCallback callback, object state)
            {
                _player = player;
                _callback = callback;
                _state = state;
            }
            public override IAsyncResult DoJob()
            {
                return Guide.BeginShowStorageDeviceSelector(_player, _callback, _state);
            }
        }

        private class ShowDeviceSelectorWithSizeJob : GuideJob
        {
            private int _sizeInBytes;
            private int _directoryCount;
            private AsyncCallback _callback;
            private object _state;
            public ShowDeviceSelectorWithSizeJob(int sizeInBytes, int directoryCount, AsyncCallback callback, object state)
            {
                _sizeInBytes = sizeInBytes;
                _directoryCount = directoryCount;
                _callback = callback;
                _state = state;
            }
            public override IAsyncResult DoJob()
            {
                return Guide.BeginShowStorageDeviceSelector(_sizeInBytes, _directoryCount, _callback, _state);
            }
        }

        private class ShowDeviceSelectorForPlayerWithSizeJob : GuideJob
        {
            private PlayerIndex _player;
            private int _sizeInBytes;
            private int _directoryCount;
            private AsyncCallback _callback;
            private object _state;
            public ShowDeviceSelectorForPlayerWithSizeJob(PlayerIndex player, int sizeInBytes, int directoryCount, AsyncCallback callback, object state)
            {
                _player = player;
                _sizeInBytes = sizeInBytes;
                _directoryCount = directoryCount;
                _callback = callback;
                _state = state;
            }
            public override IAsyncResult DoJob()
            {
                return Guide.BeginShowStorageDeviceSelector(_player, _sizeInBytes, _directoryCount, _callback, _state);
            }
        }

        private class ComposeMessageJob : GuideJob
        {
            private PlayerIndex _player;
            private string _text;
            /// <summary>
            /// The recipients are kept as the caller supplied them and are read only when the job
            /// runs.
            /// </summary>
            private IEnumerable<Gamer> _recipients;
            public ComposeMessageJob(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
            {
                _player = player;
                _text = text;
                _recipients = recipients;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowComposeMessage(_player, _text, _recipients);
                return null;
            }
        }

        private class FriendsRequestJob : GuideJob
        {
            private PlayerIndex _player;
            private Gamer _gamer;
            public FriendsRequestJob(PlayerIndex player, Gamer gamer)
            {
                _player = player;
                _gamer = gamer;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowFriendRequest(_player, _gamer);
                return null;
            }
        }

        private class FriendsJob : GuideJob
        {
            private PlayerIndex _player;
            public FriendsJob(PlayerIndex player)
            {
                _player = player;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowFriends(_player);
                return null;
            }
        }

        private class GameInviteJob : GuideJob
        {
            private PlayerIndex _player;
            private IEnumerable<Gamer> _recipients;
            public GameInviteJob(PlayerIndex player, IEnumerable<Gamer> recipients)
            {
                _player = player;
                _recipients = recipients;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowGameInvite(_player, _recipients);
                return null;
            }
        }

        private class GamercardJob : GuideJob
        {
            private PlayerIndex _player;
            private Gamer _gamer;
            public GamercardJob(PlayerIndex player, Gamer gamer)
            {
                _player = player;
                _gamer = gamer;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowGamerCard(_player, _gamer);
                return null;
            }
        }

        private class MarketplaceJob : GuideJob
        {
            private PlayerIndex _player;
            public MarketplaceJob(PlayerIndex player)
            {
                _player = player;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowMarketplace(_player);
                return null;
            }
        }

        private class MessagesJob : GuideJob
        {
            private PlayerIndex _player;
            public MessagesJob(PlayerIndex player)
            {
                _player = player;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowMessages(_player);
                return null;
            }
        }

        private class PlayerReviewJob : GuideJob
        {
            private PlayerIndex _player;
            private Gamer _gamer;
            public PlayerReviewJob(PlayerIndex player, Gamer gamer)
            {
                _player = player;
                _gamer = gamer;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowPlayerReview(_player, _gamer);
                return null;
            }
        }

        private class PlayersJob : GuideJob
        {
            private PlayerIndex _player;
            public PlayersJob(PlayerIndex player)
            {
                _player = player;
            }
            public override IAsyncResult DoJob()
            {
                Guide.ShowPlayers(_player);
                return null;
            }
        }

        private class SignInJob : GuideJob
        {
            private int _paneCount;
            private bool _onlineOnly;
            public SignInJob(int paneCount, bool onlineOnly)
            {
                _paneCount = paneCount;
                _onlineOnly = onlineOnly;
            }
            public override IAsyncResult DoJob()
            {
                // paneCount and onlineOnly are passed to Guide.ShowSignIn unchanged, with no range
                // check here.
                Guide.ShowSignIn(_paneCount, _onlineOnly);
                return null;
            }
        }
        #endregion
    }
}
