using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using System.Threading;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Provide access to the drive/storage device on the Xbox
    /// </summary>
    public class StorageComponent : GameComponent, IStorageService
    {
        /// <summary>
        /// A small utility class which represents memory storage
        /// about a single user
        /// </summary>
        private class UserBucket
        {
            /// <summary>
            /// Only the owning player's slot ever holds this bucket; the index never changes after
            /// construction, so it doubles as the array position in the bucket table.
            /// </summary>
            private PlayerIndex _playerIndex;
            private StorageDevice _storageDevice;
            private UserBucketState _state;
            /// <summary>
            /// Requests wait here until a device is ready; each one is dequeued only when no active
            /// request is held, so a bucket runs at most one file job at a time.
            /// </summary>
            private Queue<OperationRequest> _operationQueue;
            /// <summary>
            /// Stays set while the job runs and after a job that found the device disconnected, so
            /// that request is retried rather than dropped; it is cleared once the job is done.
            /// </summary>
            private OperationRequest _activeRequest;

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="playerIndex">Index of the owenr</param>
            public UserBucket(PlayerIndex playerIndex)
            {
                _playerIndex = playerIndex;
                _storageDevice = null;
                _state = UserBucketState.None;
                _operationQueue = new Queue<OperationRequest>();
                _activeRequest = null;
            }

            /// <summary>
            /// Return the owner index
            /// </summary>
            public PlayerIndex PlayerIndex
            {
                get { return _playerIndex; }
            }

            /// <summary>
            /// Return/set storage selected by the user
            /// </summary>
            public StorageDevice Device
            {
                get { return _storageDevice; }
                set { _storageDevice = value; }
            }

            /// <summary>
            /// Return/set bucket state
            /// </summary>
            public UserBucketState State
            {
                get { return _state; }
                set { _state = value; }
            }

            /// <summary>
            /// Return queue of pending operation
            /// </summary>
            public Queue<OperationRequest> OperationQueue
            {
                get { return _operationQueue; }
            }

            /// <summary>
            /// Return/set active client request
            /// </summary>
            public OperationRequest ActiveRequest
            {
                get { return _activeRequest; }
                set { _activeRequest = value; }
            }
        };

        /// <summary>
        /// States for user bucket
        /// </summary>
        private enum UserBucketState
        {
            /// <summary>
            /// None and StorageReady are the only states in which the per-frame pass picks the
            /// bucket up; RequestingStorage and ProcessingRequest make it wait for the guide
            /// callback or the pool job.
            /// </summary>
            None = 0,       // haven't start selecting device
            RequestingStorage = 1,  // asked user for particular device
            StorageReady = 2,   // user select device, or we are working with default one
            ProcessingRequest = 3,  // working on request
        }

        /// <summary>
        /// A small dummy class used to represent client request. Not very
        /// useful right now, but reserved for future extensions 
        /// (e.g. to support priority queuing system)
        /// </summary>
        private class OperationRequest
        {
            private FileOperationDelegate _fileOperationCallback;
            private Object _context;
            private PlayerIndex _playerIndex;

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="fileOperationCallback">Callback performing actual store/load operation</param>
            /// <param name="context">Additional storage specific data</param>
            public OperationRequest(
                PlayerIndex playerIndex,
                FileOperationDelegate fileOperationCallback,
                Object context
                )
            {
                // The player index is also stored separately from the context so the job can be
                // handed it without casting the context.
                _fileOperationCallback = fileOperationCallback;
                _context = context;
                _playerIndex = playerIndex;
            }

            /// <summary>
            /// Return file operation callback
            /// </summary>
            public FileOperationDelegate FileOperationCallback
            {
                get { return _fileOperationCallback; }
            }

            /// <summary>
            /// Return user defined context
            /// </summary>
            public Object Context
            {
                get { return _context; }
            }

            /// <summary>
            /// Return player index
            /// </summary>
            public PlayerIndex PlayerIndex
            {
                get { return _playerIndex; }
            }
        };

        /// <summary>
        /// A small dummy class used as context when starting new thread to
        /// process file IO operation. It holds data required to satisfy client
        /// request
        /// </summary>
        private class FileOperationJobContext
        {
            private UserBucket _userBucket;
            private PlayerIndex _playerIndex;
            private StorageDevice _device;
            private Object _context;

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="bucket"></param>
            /// <param name="playerIndex"></param>
            /// <param name="device"></param>
            /// <param name="context"></param>
            public FileOperationJobContext(UserBucket bucket, PlayerIndex playerIndex, StorageDevice device, Object context)
            {
                // Built on the game thread under the bucket lock, so the job sees the device and
                // context as they were at dispatch even if the bucket changes later.
                _userBucket =  bucket;
                _playerIndex = playerIndex;
                _device = device;
                _context = context;
            }

            /// <summary>
            /// Return user bucket
            /// </summary>
            public UserBucket UserBucket
            {
                get { return _userBucket; }
            }

            /// <summary>
            /// Return player index
            /// </summary>
            public PlayerIndex PlayerIndex
            {
                get { return _playerIndex; }
            }

            /// <summary>
            /// Return storage device
            /// </summary>
            public StorageDevice Device
            {
                get { return _device; }
            }

            /// <summary>
            /// Return user defined context
            /// </summary>
            public Object Context
            {
                get { return _context; }
            }
        }

        /// <summary>
        /// Vector of per user settings. Every user has own storage device, queue of
        /// operations, and synchronization methods
        /// </summary>
        private UserBucket[] _userBuckets;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="game">Game</param>
        public StorageComponent(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            // Buckets exist from construction, so requests can be queued before Initialize or the
            // first Update runs.
            InitializeUserBuckets();
        }

        /// <summary>
        /// Initialize routine
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Per frame update
        /// </summary>
        /// <param name="gameTime">Game timings</param>
        public override void Update(GameTime gameTime)
        {
            /// process pending requests of all users, requesting device
            /// selection if device is not connected or selected
            ProcessPendingOperationRequests();
 
            /// basic stuff
            base.Update(gameTime);
        }

        /// <summary>
        /// Initiate asynchronous file operation with default players device
        /// </summary>
        /// <param name="operationContext">Framework operation context</param>
        /// <returns>True if asynchronous operation was initiated</returns>
        public bool ReadDataAsync(DataOperationContext operationContext)
        {
            return RequestFileOperation(operationContext.PlayerIndex, ReadOperationDelegate, operationContext);
        }

        /// <summary>
        /// Write Fensavex.Framework.Core.DataOperationContext piece of data into file on device assigned with player
        /// </summary>
        /// <param name="operationContext">Framework operation context</param>
        /// <returns>True if asynchronous operation was initiated</returns>
        public bool WriteDataAsync(DataOperationContext operationContext)
        {
            return RequestFileOperation(operationContext.PlayerIndex, WriteOperationDelegate, operationContext);
        }

        /// <summary>
        /// Request file operation with user defined delegate routine and context
        /// </summary>
        /// <param name="playerIndex">Index to owner thus associated storage device</param>
        /// <param name="fileOperationDelegate">File operation callback</param>
        /// <param name="context">User defined context</param>
        /// <returns></returns>
        public bool RequestFileOperation(PlayerIndex playerIndex, FileOperationDelegate fileOperationDelegate, object context)
        {
            // Indexes the bucket array directly, so a player index at or above the configured
            // maximum player count throws here.
            UserBucket userBucket = FindBucketByPlayerIndex(playerIndex);
            OperationRequest operationRequest = new OperationRequest(playerIndex, fileOperationDelegate, context);

            // The lock matters because a pool thread and the guide callback also touch the bucket;
            // the queue itself is not thread safe.
            lock (userBucket)
            {
                userBucket.OperationQueue.Enqueue(operationRequest);
            }

            // Always true: this only queues the request, and the outcome is reported later through
            // the context's ready callback.
            return true;
        }

        /// <summary>
        /// Initialize user buckets
        /// </summary>
        private void InitializeUserBuckets()
        {
            // One bucket per player index, so buckets[i] always belongs to player i.
            _userBuckets = new UserBucket[UsefulConstants.MaxPlayerCount];
            for (int playerIndex = 0; playerIndex < _userBuckets.Length; playerIndex++)
            {
                _userBuckets[playerIndex] = new UserBucket((PlayerIndex)playerIndex);
            }
        }

        /// <summary>
        /// Return user bucket by player index
        /// </summary>
        /// <param name="playerIndex">Player index</param>
        /// <returns>Bucket</returns>
        private UserBucket FindBucketByPlayerIndex(PlayerIndex playerIndex)
        {
            return _userBuckets[(int) playerIndex];
        }

        /// <summary>
        /// Read operation callback
        /// </summary>
        /// <param name="playerIndex">Index of player supplied device using for operation</param>
        /// <param name="device">Device using for operation</param>
        /// <param name="context">Default read routine context</param>
        /// <returns>True if the operation is done, whether or not the read succeeded</returns>
        private bool ReadOperationDelegate(PlayerIndex playerIndex, StorageDevice device, Object context)
        {
            /// we are unable to proceed, which is not error, next
            /// attemp upon device selection may succeeded
            bool connected = device.IsConnected;

            /// assume that operation will be successfull
            bool success = true;

            /// need access to file service to start operation
            IFileService fileService = (IFileService)GameServiceHelper.GetService(typeof(IFileService));

            /// convert context
            DataOperationContext doc = (DataOperationContext)context;

            /// we are connected, proceed with file operation
            if (connected)
            {
                /// open file storage, and open the file and working with it
                using (StorageContainer storageContainer = device.OpenContainer(doc.ContainerName))
                {
                    /// create path by combining storage path with file name
                    string path = Path.Combine(storageContainer.Path, doc.FileName);

                    // Any read error becomes success = false, which the ready callback reports;
                    // the request is still done, as the device is connected.
                    try
                    {
                        // A missing file is not a failure: the data stays as it was and the
                        // callback still reports success.
                        if (fileService.Exists(path))
                            doc.Data = fileService.ReadAsBytes(path);
                    }
                    catch
                    {
                        success = false;
                    }
                }
            }

            /// trigger callback if they are implemented
            if (doc.DataReady != null)
            {
                // Reports failure when the device is disconnected even though no exception
                // occurred; success only when connected and no error.
                doc.DataReady(doc, success ? connected : false);
            }

            // Returning false on disconnect keeps the request active, so it runs again once a
            // device is selected, and the ready callback fires again on that retry.
            if (connected)
            {
                /// we are done
                return true;
            }

            /// try again
            return false;
        }

        /// <summary>
        /// Write operation callback
        /// </summary>
        /// <param name="playerIndex">Index of player supplied device using for operation</param>
        /// <param name="device">Device using for operation</param>
        /// <param name="context">Default write routine context</param>
        /// <returns>True if the operation is done, whether or not the write succeeded</returns>
        private bool WriteOperationDelegate(PlayerIndex playerIndex, StorageDevice device, Object context)
        {
            /// we are unable to proceed, which is not error, next
            /// attemp upon device selection may succeeded
            bool connected = device.IsConnected;

            /// assume that operation will be successfull
            bool success = true;

            /// need access to file service to start operation
            IFileService fileService = (IFileService) GameServiceHelper.GetService(typeof(IFileService));

            /// convert context
            DataOperationContext doc = (DataOperationContext)context;

            /// we are connected, proceed with file operation
            if (connected)
            {
                /// open file storage, and open the file and working with it
                using (StorageContainer storageContainer = device.OpenContainer(doc.ContainerName))
                {
                    /// create path by combining storage path with file name
                    string path = Path.Combine(storageContainer.Path, doc.FileName);

                    // Write errors are handled like read errors: reported as failure, and the
                    // request is done.
                    try
                    {
                        fileService.WriteAsBytes(path, doc.Data);
                    }
                    catch
                    {
                        success = false;
                    }
                }
            }

            /// trigger callback if they are implemented
            if (doc.DataReady != null)
            {
                // Same rule as the read path: true only if the device was connected and the write
                // did not throw.
                doc.DataReady(doc, success ? connected : false);
            }

            // A disconnected device returns false, so the same write is retried later rather than
            // lost.
            if (connected)
            {
                /// we are done
                return true;
            }

            /// try again
            return false;
        }

        /// <summary>
        /// Handle all client requests and interact with XNA framework on behalf of client
        /// </summary>
        private void ProcessPendingOperationRequests()
        {
            // Runs on the game thread every frame and walks all players, so one player's pending
            // device prompt never blocks another's IO.
            for (int i = 0; i < _userBuckets.Length; i++)
            {
                UserBucket userBucket = _userBuckets[i];

                lock (userBucket)
                {
                    // Buckets with nothing queued and no active request are skipped, so the device
                    // selector is shown only when there is work to do.
                    if (userBucket.OperationQueue.Count > 0 || userBucket.ActiveRequest != null)
                    {
                        // ProcessingRequest is excluded so a second job is never started while one
                        // is still on the pool; RequestingStorage is excluded so the selector is
                        // not reopened each frame.
                        if (userBucket.State == UserBucketState.StorageReady ||
                            userBucket.State == UserBucketState.None)
                        {
                            ProcessUserBucket(userBucket);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Process user bucket
        /// </summary>
        /// <param name="bucket"></param>
        private void ProcessUserBucket(UserBucket bucket)
        {
            /// we have device, time to do IO work
            if (bucket.Device != null && bucket.Device.IsConnected)
            {
                /// perform operation
                if (bucket.ActiveRequest == null && bucket.OperationQueue.Count > 0)
                    bucket.ActiveRequest = bucket.OperationQueue.Dequeue();

                // ActiveRequest may already be set from a failed attempt; in that case the same
                // request is dispatched again instead of the next one in the queue.
                if (bucket.ActiveRequest != null)
                {
                    // Set before queuing the job so that the next frame's pass skips this bucket
                    // until the job updates the state under the lock.
                    bucket.State = UserBucketState.ProcessingRequest;

                    FileOperationJobContext jobContext = new FileOperationJobContext(
                        bucket, 
                        bucket.ActiveRequest.PlayerIndex, 
                        bucket.Device, 
                        bucket.ActiveRequest.Context);

                    // The callback runs on a pool thread; the bucket state is changed back only in
                    // FileOperationJob.
                    ThreadPool.QueueUserWorkItem(FileOperationJob, jobContext);

                    /// continue after job is done
                }
            }
            else
            {
                /// disconnected, need to reassign selected device
                bucket.Device = null;
                // Immediately overwritten by RequestingStorage below; the final state is what
                // stops the selector from being requested again each frame.
                bucket.State = UserBucketState.None;

                /// if there was no selected device, or device was disconnected,
                /// make asynchronous request for device selection
                bucket.State = UserBucketState.RequestingStorage;

                // Runs while the bucket lock is held; if the selector completes synchronously, the
                // callback re-enters on the same thread and takes no lock.
                IGuideService guideService = (IGuideService)GameServiceHelper.GetService(typeof(IGuideService));

                guideService.BeginShowStorageDeviceSelector(
                    AsyncDeviceSelectDelegate,
                    bucket
                    );
            }
        }

        /// <summary>
        /// Action for file operation job. Called from Thread pool. 
        /// </summary>
        /// <remarks>
        /// NO direct interaction with the XNA framework allowed 
        /// (e.g. READING FROM gfx device settings or using GuideService)
        /// </remarks>
        private void FileOperationJob(Object context)
        {
            // Any other context type is ignored, which leaves the bucket in ProcessingRequest with
            // no further processing.
            FileOperationJobContext jobContext = context as FileOperationJobContext;
            if (jobContext == null)
                return;

            UserBucket bucket = jobContext.UserBucket;
            // These early returns also leave the state unchanged, so the bucket would not be
            // picked up again.
            if (bucket == null ||
                bucket.ActiveRequest == null ||
                bucket.ActiveRequest.FileOperationCallback == null)
                return;

            bool operationResult = false;

            // Exceptions from the callback count as failure, which resets the bucket to device
            // selection and keeps the request.
            try
            {
                operationResult = bucket.ActiveRequest.FileOperationCallback(
                    jobContext.PlayerIndex,
                    jobContext.Device,
                    jobContext.Context
                    );
            }
            catch
            {
                /// don't allow exceptions be passed to XNA/Operating system
                operationResult = false;
            }

            // The state update must hold the same lock the per-frame pass uses, so that pass never
            // sees a half-updated bucket.
            lock (bucket)
            {
                UpdateFileOperationBucketState(bucket, operationResult);
            }
        }

        /// <summary>
        /// Asynchronous delegate called from XNA framework upon device selection
        /// </summary>
        /// <param name="result">Async state</param>
        private void AsyncDeviceSelectDelegate(IAsyncResult result)
        {
            // The bucket passed as async state to BeginShowStorageDeviceSelector comes back here.
            UserBucket userBucket = (UserBucket)result.AsyncState;

            /// retrieve selected device. There is no internal state or handles
            /// so we at least can try to sync to UI thread
            IGuideService guideService = (IGuideService)GameServiceHelper.GetService(typeof(IGuideService));
            // The device may be null if the player cancels; the bucket still becomes StorageReady,
            // and the next pass sees a null device and prompts again.
            StorageDevice device = guideService.EndShowStorageDeviceSelector(result);

            // A synchronous completion runs inside ProcessUserBucket, which already holds the
            // bucket lock.
            if (result.CompletedSynchronously == true)
            {
                /// called directly from BeginShowStorageDeviceSelector, we don't need to do lock
                UpdateSelectDeviceState(userBucket, device);
            }
            else
            {
                /// called asynchronously
                lock (userBucket)
                {
                    // Asynchronous completion runs on another thread, so it takes the lock itself.
                    UpdateSelectDeviceState(userBucket, device);
                }
            }
        }

        /// <summary>
        /// Update operation state for request processed in another thread
        /// </summary>
        /// <param name="userBucket">User bucket</param>
        /// <param name="operationResult">True if operation completed successfully</param>
        private void UpdateFileOperationBucketState(UserBucket userBucket, bool operationResult)
        {
            /// if operation we attempted to process returns false, then we will
            /// assume that storage device has been disconnected, and move back to the
            /// begining of the state (and making it re-establish device connection)
            if (operationResult == false)
            {
                // ActiveRequest is kept, so after reselection the same request is retried;
                // returning to None triggers a new device prompt on the next frame.
                userBucket.State = UserBucketState.None;
                return;
            }

            // Success clears the active request, so the next frame dequeues the next one.
            userBucket.State = UserBucketState.StorageReady;
            userBucket.ActiveRequest = null;
        }

        /// <summary>
        /// Update select device state
        /// </summary>
        /// <param name="userBucket">User bucket</param>
        /// <param name="device">Supplied storage device, can be NULL in case of cancel operation</param>
        private void UpdateSelectDeviceState(UserBucket userBucket, StorageDevice device)
        {
            // Overwrites any previous device; a null here means the player cancelled.
            userBucket.Device = device;
            userBucket.State = UserBucketState.StorageReady;
        }
    }
}
