/*
 * Answers the matchmaking component's invite events. The validate and accept handlers read the
 * context ID from the event args and post the matching result event with that ID and true, so
 * every invite is approved. The join handler gathers the signed-in gamers and passes them, with
 * the event's context ID, to IMatchMaking.JoinInvited. SubscribeToEvents must run before the
 * invite events are posted, and UnsubscribeFromEvents removes all three subscriptions at once.
 */
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Game.Poker
{
    /// <summary>
    /// Answers the invite flow of the matchmaking component: an accepted invite is validated and
    /// accepted, then joined with the signed-in gamers.
    /// </summary>
    public static class InviteTracker
    {
        /// <summary>
        /// Owner key shared by all three subscriptions. It is private, so UnsubscribeAll on it
        /// removes only the subscriptions made here.
        /// </summary>
        private static object _eventOwner = new object();

        public static void SubscribeToEvents()
        {
            IEventService eventService = GameServices<IEventService>.GetService();
            eventService.Subscribe(MatchMakingEvent.InviteValidate, _eventOwner, new EventDelegate(OnInviteValidate));
            eventService.Subscribe(MatchMakingEvent.InviteAccepted, _eventOwner, new EventDelegate(OnInviteAccepted));
            eventService.Subscribe(MatchMakingEvent.JoinInvite, _eventOwner, new EventDelegate(OnJoinInvite));
        }

        public static void UnsubscribeFromEvents()
        {
            GameServices<IEventService>.GetService().UnsubscribeAll(_eventOwner);
        }

        private static void OnInviteValidate(EventID eventID, object sender, EventComponentArgs args)
        {
            // The cast throws InvalidCastException if the args are of another type. Posting the
            // same context ID back ties the result to its request.
            uint contextID = ((InviteValidateEventArgs)args).ContextID;
            GameServices<IEventService>.GetService().PostEvent(MatchMakingEvent.InviteValidateResult, _eventOwner,
                new InviteValidateResultEventArgs(contextID, true));
        }

        private static void OnInviteAccepted(EventID eventID, object sender, EventComponentArgs args)
        {
            uint contextID = ((InviteAcceptedArgs)args).ContextID;
            GameServices<IEventService>.GetService().PostEvent(MatchMakingEvent.InviteAcceptedResult, _eventOwner,
                new InviteAcceptedResultEventArgs(contextID, true));
        }

        private static void OnJoinInvite(EventID eventID, object sender, EventComponentArgs args)
        {
            IGamerContainer gamers = GameServices<IGamerContainer>.GetService();
            List<SignedInGamer> localGamers = new List<SignedInGamer>();
            // Walks the slots from One to Four, so the list keeps slot order. If no one is signed
            // in, the empty list is still passed to JoinInvited.
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; ++index)
            {
                if (gamers.IsSignedInGamer(index))
                {
                    // The cast assumes the Gamer held for a signed-in slot is a SignedInGamer.
                    localGamers.Add((SignedInGamer)gamers.GetSignedInGamer(index).Gamer);
                }
            }

            GameServices<IMatchMaking>.GetService().JoinInvited(((JoinInviteEventArgs)args).ContextID, localGamers);
        }
    }
}
