/*
 * Declares the event IDs for a player joining or leaving the game lobby.
 */
using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.GameLogic
{
    using Fensavex.Framework.Players;

    [EventID]
    public class GameLobbyEvent
    {
        public static EventID PlayerJoined;
        public static EventID PlayerLeft;
    }
}
