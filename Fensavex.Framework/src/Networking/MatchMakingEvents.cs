/*
 * Event argument classes that the match-making component posts or receives, each holding values
 * fixed in its constructor and read through getter-only properties. The create, search and join
 * result enums list their error value first, so a default value means failure. The invite classes
 * carry a uint context ID, which the component compares with its current invite to drop replies
 * that belong to replaced invites.
 */
using System;

using Fensavex.Framework.Core;
using Fensavex.Framework.Event;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fensavex.Framework.Networking
{
    public class NetworkSessionStatusChangedArgs : EventComponentArgs
    {

        #region Types
        /// <summary>
        /// Lobby is reported when a session's game ends, Game when one starts.
        /// </summary>
        public enum SessionStatus
        {
            SessionStatusLobby,
            SessionStatusGame
        }
        #endregion

        #region Fields
        SessionStatus _status;
        #endregion

        public SessionStatus Status
        {
            get { return _status; }
        }

        public NetworkSessionStatusChangedArgs(SessionStatus status)
        {
            _status = status;
        }
    }

    public class NetworkSessionCreateResultArgs : EventComponentArgs
    {
        public enum CreateResults
        {
            CreateResultError,
            CreateResultOK
        }
        #region Fields
        CreateResults _createResult;
        #endregion

        public NetworkSessionCreateResultArgs(CreateResults result)
        {
            _createResult = result;
        }

        public CreateResults CreateResult
        {
            get { return _createResult; }
        }
    }

    public class NetworkSessionSearchResultArgs : EventComponentArgs
    {
        public enum SearchResults
        {
            SearchResultError,
            SearchResultOK
        }
        #region Fields
        SearchResults _searchResult;
        /// <summary>
        /// The same collection that the component keeps as AvailableSessions; it is null on
        /// failure, and the component disposes it at the next search, join or ClearSearchResult.
        /// </summary>
        AvailableNetworkSessionCollection _sessions;
        #endregion

        public SearchResults SearchResult
        {
            get { return _searchResult; }
        }

        public AvailableNetworkSessionCollection Sessions
        {
            get { return _sessions; }
        }

        public NetworkSessionSearchResultArgs(SearchResults result, AvailableNetworkSessionCollection sessions)
        {
            _searchResult = result;
            _sessions = sessions;
        }
    }

    public class NetworkSessionJoinResultArgs : EventComponentArgs
    {
        public enum JoinResults
        {
            JoinResultError,
            JoinResultOK,
        }
        #region Fields
        JoinResults _joinResult;
        #endregion

        public JoinResults JoinResult
        {
            get { return _joinResult; }
        }

        public NetworkSessionJoinResultArgs(JoinResults result)
        {
            _joinResult = result;
        }
    }

    public class NetworkPlayerStatusChangedEventArgs : EventComponentArgs
    {
        #region Fields
        NetworkGamer _gamer;
        /// <summary>
        /// Null when built with the one-argument constructor, which is the one the match-making
        /// component uses.
        /// </summary>
        string _gamerTag;
        #endregion

        public NetworkPlayerStatusChangedEventArgs(NetworkGamer gamer)
        {
            _gamer = gamer;
            _gamerTag = null;
        }

        public NetworkPlayerStatusChangedEventArgs(NetworkGamer gamer, string gamerTag)
        {
            _gamer = gamer;
            _gamerTag = gamerTag;
        }

        public NetworkGamer Gamer
        {
            get { return _gamer; }
        }

        public string GamerTag
        {
            get { return _gamerTag; }
        }        
    }

    public class NetworkSessionHostMigratedEventArgs : EventComponentArgs
    {
        #region Fields   
        /// <summary>
        /// The gamer who became host, taken from the session's host change.
        /// </summary>
        private NetworkGamer _host;
        #endregion

        public NetworkSessionHostMigratedEventArgs(NetworkGamer newHost)
        {
            _host = newHost;
        }

        public NetworkGamer Host
        {
            get { return _host; }
        }
    }

    public class LobbyShouldStartGameEventArgs : EventComponentArgs
    {
        #region Fields
        /// <summary>
        /// Opaque context passed through unchanged; nothing here reads it.
        /// </summary>
        private object _startContext;
        #endregion

        public LobbyShouldStartGameEventArgs(object context)
        {
            _startContext = context;
        }

        public object StartContext
        {
            get { return _startContext; }
        }
    }

    [Serializable]
    public class NetworkLobbyGameStartedEventArgs : EventComponentArgs
    {
        #region Fields
        object _startContext;
        #endregion

        /// <summary>
        /// Leaves StartContext null; the component's handler starts the session game without
        /// reading these args.
        /// </summary>
        public NetworkLobbyGameStartedEventArgs()
        {
            _startContext = null;
        }

        public NetworkLobbyGameStartedEventArgs(object context)
        {
            _startContext = context;
        }

        public object StartContext
        {
            get { return _startContext; }
        }
    }

    public class InviteValidateEventArgs : EventComponentArgs
    {
        #region Fields
        /// <summary>
        /// The invite arguments that the component received, forwarded so a listener can judge the
        /// invite before it is joined.
        /// </summary>
        private InviteAcceptedEventArgs _validateArgs;
        private uint _contextID;
        #endregion

        public InviteValidateEventArgs(uint contextID, InviteAcceptedEventArgs validateArgs)
        {
            _contextID = contextID;
            _validateArgs = validateArgs;
        }

        public uint ContextID
        {
            get { return _contextID; }
        }

        public InviteAcceptedEventArgs ValidateArgs
        {
            get { return _validateArgs; }
        }
    }

    public class InviteValidateResultEventArgs : EventComponentArgs
    {
        #region Fields
        /// <summary>
        /// True lets the invite chain go on; false makes the component drop the invite with this
        /// ID.
        /// </summary>
        private bool _result;
        private uint _contextID;
        #endregion

        public InviteValidateResultEventArgs(uint contextID, bool result)
        {
            _contextID = contextID;
            _result = result;
        }

        public uint ContextID
        {
            get { return _contextID; }
        }

        public bool Result
        {
            get { return _result; }
        }
    }

    /// <summary>
    /// Posted once validation succeeds; the reply comes back as InviteAcceptedResultEventArgs with
    /// the same ID.
    /// </summary>
    public class InviteAcceptedArgs : EventComponentArgs
    {
        #region Fields
        uint _contextID;
        #endregion 

        public InviteAcceptedArgs(uint contextID)
        {
            _contextID = contextID;
        }

        public uint ContextID
        {
            get { return _contextID; }
        }
    }

    public class InviteAcceptedResultEventArgs : EventComponentArgs
    {
        #region Fields
        private bool _result;
        uint _contextID;
        #endregion

        public InviteAcceptedResultEventArgs(uint contextID, bool result)
        {
            _contextID = contextID;
            _result = result;
        }

        public uint ContextID
        {
            get { return _contextID; }
        }

        public bool Result
        {
            get { return _result; }
        }
    }

    /// <summary>
    /// Posted after both checks pass; passing its ID to JoinInvited starts the join.
    /// </summary>
    public class JoinInviteEventArgs : EventComponentArgs
    {
        #region Fields
        uint _contextID;
        #endregion

        public JoinInviteEventArgs(uint contextID)
        {
            _contextID = contextID;
        }

        public uint ContextID
        {
            get { return _contextID; }
        }
    }

    public class JoinInviteResultEventArgs : EventComponentArgs
    {
        #region Types
        /// <summary>
        /// Unlike the other result enums, None comes first, so a default value means no result
        /// rather than an error.
        /// </summary>
        public enum JoinInviteResult
        {
            None,
            OK,
            Error,
        }
        #endregion

        #region Fields
        JoinInviteResult _result;
        uint _contextID;
        #endregion

        public JoinInviteResultEventArgs(uint contextID, JoinInviteResult result)
        {
            _result = result;
            _contextID = contextID;
        }

        public JoinInviteResult Result
        {
            get { return _result; }
        }

        public uint ContextID
        {
            get { return _contextID; }
        }

    }
}
