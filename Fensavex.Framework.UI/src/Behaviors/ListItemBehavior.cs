/*
 * Component that turns a list item's control notifications into event-service posts: an actual
 * focus change posts ListItem_FocusedChanged, and a trigger on a UIListItem owner posts
 * ListItem_Pressed. It ignores the other IControlHandler notifications.
 */
using Microsoft.Xna.Framework;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.Core;
using GarageGames.Torque.Serialization;
using GarageGames.Torque.Core;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI.Behaviors
{
    public class ListItemBehavior : CodeBehindComponent, IControlHandler
    {
        #region IControlHandler Members

        /// <summary>
        /// UIControl notifies even when Focused is assigned its current value, so this comparison
        /// keeps repeated focus events from being posted. The owner is passed as a UIContainer,
        /// which is null when the owner is not one.
        /// </summary>
        public void OnFocusedChanged(bool oldFocus, bool newFocus)
        {
            if (oldFocus != newFocus)
            {
                IEventService eventService = GameServices<IEventService>.GetService();
                eventService.PostEvent(UILibEvents.ListItem_FocusedChanged, this, new FocusedChangedEventArgs(Owner as UIContainer, newFocus));
            }
        }

        public void OnEnabledChanged(bool oldEnabled, bool newEnabled)
        {
        }

        public void OnUnfocusedInputChanged(bool oldUnfocusedInput, bool newUnfocusedInput)
        {
        }

        public void OnNavUpChanged(UIControl oldNavUp, UIControl newNavUp)
        {
        }

        public void OnNavDownChanged(UIControl oldNavDown, UIControl newNavDown)
        {
        }

        public void OnNavLeftChanged(UIControl oldNavLeft, UIControl newNavLeft)
        {
        }

        public void OnNavRightChanged(UIControl oldNavRight, UIControl newNavRight)
        {
        }

        public void OnTriggerChanged(TriggerEventContext[] oldTrigger, TriggerEventContext[] newTrigger)
        {
        }

        /// <summary>
        /// Returning true claims the trigger, so UIControl.OnTrigger offers it to no later
        /// component. The list passed is the item's parent when that parent is a UIList, otherwise
        /// null.
        /// </summary>
        public bool OnTrigger(EventID eventID, ControlTriggerArgs args)
        {
            UIListItem listItem = Owner as UIListItem;
            if (listItem != null)
            {
                IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
                eventService.PostEvent(UILibEvents.ListItem_Pressed, this , new ListItemPressedArgs(listItem, listItem.Parent as UIList, null));
            }
            return listItem != null;
        }

        public bool OnCreate(object initParams)
        {
            return false;
        }
        #endregion
    }
}
