/*
 * Defines the argument objects for a synchronization exchange, all sharing a context ID of type
 * ContextIDType, an alias for UInt32. The Started, Finished, SyncDataApplied and
 * UIGameStateChangeReflected types take a context ID, and the last two also take a player. The
 * Request, Response, DataRequest, DataResponse and Signoff types are marked [Serializable] and
 * each has a parameterless constructor alongside the one that takes a context ID. Request adds a
 * sync pattern and an array of player numbers, and DataRequest adds a data object; every field is
 * set only in a constructor and read through get-only properties.
 */
using System;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking.Synchronization;
using Fensavex.Framework.Players;

namespace Fensavex.Framework.Networking.Synchronization
{
    using ContextIDType = UInt32;

    public class SynchronizationArgs : EventComponentArgs
    {
        protected ContextIDType _contextID;

        /// <summary>
        /// The parameterless constructor gives context ID 0, and the parameterless derived
        /// constructors rely on it, so new SynchronizationSignoffArgs() reports ContextID 0.
        /// </summary>
        public SynchronizationArgs()
        {
            _contextID = 0;
        }
        
        public SynchronizationArgs(ContextIDType contextID)
        {
            _contextID = contextID;
        }

        public ContextIDType ContextID
        {
            get { return _contextID; }
        } 
    }

    public class SynchronizationStartedArgs : SynchronizationArgs
    {
        public SynchronizationStartedArgs(ContextIDType contextID) : base(contextID)
        {
        }
    }

    public class SynchronizationFinishedArgs : SynchronizationArgs
    {
        public SynchronizationFinishedArgs(ContextIDType contextID) : base(contextID)
        {
        }
    }

    public class SyncDataAppliedArgs : SynchronizationArgs
    {
        private IPlayer _player;
        public SyncDataAppliedArgs(IPlayer player, ContextIDType contextID) : base(contextID)
        {
            _player = player;
        }

        public IPlayer Player
        {
            get { return _player; }
        }
    }

    public class UIGameStateChangeReflectedArgs : SynchronizationArgs
    {
        private IPlayer _player;
        public UIGameStateChangeReflectedArgs(IPlayer player, ContextIDType contextID) : base(contextID)
        {
            _player = player;
        }

        public IPlayer Player
        {
            get { return _player; }
        }
    }

    [Serializable]
    public class SynchronizationRequestArgs : SynchronizationArgs
    {
        /// <summary>
        /// Typed as object, so any value, including null, is accepted and returned without
        /// conversion.
        /// </summary>
        protected object _syncPattern;
        /// <summary>
        /// The array reference is stored and returned as-is, so changes made to the array after
        /// construction show up through InGameLivePlayers.
        /// </summary>
        protected int[] _ingameLivePlayers;

        public SynchronizationRequestArgs()
        {
            _syncPattern = null;
            _ingameLivePlayers = null;
        }

        public SynchronizationRequestArgs(ContextIDType contextID, object syncPattern, int[] ingameLivePlayers)
            : base(contextID)
        {
            _syncPattern = syncPattern;
            _ingameLivePlayers = ingameLivePlayers;
        }

        public object SyncPattern
        {
            get { return _syncPattern; }
        }

        public int[] InGameLivePlayers
        {
            get { return _ingameLivePlayers; }
        }
    }

    [Serializable]
    public class SynchronizationResponseArgs : SynchronizationArgs
    {
        public SynchronizationResponseArgs()
        {
        }

        public SynchronizationResponseArgs(ContextIDType contextID) : base(contextID)
        {
        }
    }

    [Serializable]
    public class SynchronizationDataRequestArgs : SynchronizationArgs
    {
        /// <summary>
        /// Like the sync pattern, this is an untyped object, and the parameterless constructor
        /// leaves it null.
        /// </summary>
        protected object _syncData;

        public SynchronizationDataRequestArgs()
        {
            _syncData = null;
        }

        public SynchronizationDataRequestArgs(ContextIDType contextID, object syncData) : base(contextID)
        {
            _syncData = syncData;
        }

        public object SyncData
        {
            get { return _syncData; }
        }

    }

    [Serializable]
    public class SynchronizationDataResponseArgs : SynchronizationArgs
    {
        public SynchronizationDataResponseArgs()
        {
        }

        public SynchronizationDataResponseArgs(ContextIDType contextID) : base(contextID)
        {
        }
    }

    [Serializable]
    public class SynchronizationSignoffArgs : SynchronizationArgs
    {
        public SynchronizationSignoffArgs()
        {
        }

        public SynchronizationSignoffArgs(ContextIDType contextID) : base(contextID)
        {
        }
    }
}
