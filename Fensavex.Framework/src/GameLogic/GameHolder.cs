/*
 * Declares the event IDs and argument types that drive a hosted game's lifecycle through the event
 * service. Request events ask the holder to create, initialize, freeze, unfreeze, terminate or
 * release the game. Matching response events report the outcome as a success flag.
 */
using Microsoft.Xna.Framework;
using Fensavex.Framework.Players;
using Fensavex.Framework.Event;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.GameLogic
{
    [EventID]
    public class GameHolderEvent
    {
        /// <summary>
        /// Requests handled by GameHolderComponent, which subscribes to each of them.
        /// </summary>
        public static EventID CreateGame;
        public static EventID InitGame;
        public static EventID FreezeGame;
        public static EventID UnFreezeGame;
        public static EventID TerminateGame;
        public static EventID ReleaseGame;

        /// <summary>
        /// Responses, each posted with GameHolderResponseArgs.
        /// </summary>
        public static EventID GameCreated;
        public static EventID GameInitialized;
        public static EventID GameFreezed;
        public static EventID GameUnFreezed;
        public static EventID GameTerminated;
        public static EventID GameReleased;
    }

    public class GameHolderCreateGameArgs : EventComponentArgs
    {
        /// <summary>
        /// Path of the scheme XML, which is read through the file service when the game is created.
        /// </summary>
        string _fsmXmlPath;

        public GameHolderCreateGameArgs(string fsmXmlPath)
        {
            _fsmXmlPath = fsmXmlPath;
        }

        public string FsmXmlPath
        {
            get { return _fsmXmlPath; }
        }
    }

    public class GameHolderInitGameArgs : EventComponentArgs
    {
        /// <summary>
        /// Passed unchanged to the game's Initialize.
        /// </summary>
        object _context;

        public GameHolderInitGameArgs(object context)
        {
            _context = context;
        }

        public object Context
        {
            get { return _context; }
        }
    }

    public class GameHolderFreezeGameArgs : EventComponentArgs
    {
        public GameHolderFreezeGameArgs()
        {
        }       
    }

    public class GameHolderTerminateGameArgs : EventComponentArgs
    {
        /// <summary>
        /// Passed straight through to the game's Terminate.
        /// </summary>
        bool _forceTerminate;

        public GameHolderTerminateGameArgs(bool forceTerminate)
        {
            _forceTerminate = forceTerminate;
        }

        public bool ForceTerminate
        {
            get { return _forceTerminate; }
        }
    }

    public class GameHolderResponseArgs : EventComponentArgs
    {
        /// <summary>
        /// False when no game is held or the step failed.
        /// </summary>
        private bool _result = false;

        public GameHolderResponseArgs(bool result)
        {
            _result = result;
        }

        public bool Result
        {
            get { return _result; }
        }
    }
}
