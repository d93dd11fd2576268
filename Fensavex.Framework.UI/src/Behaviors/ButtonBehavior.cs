/*
 * Gives buttons their default handler and property behavior. A focus change that really changes
 * state is posted as Button_FocusedChanged. A trigger posts Button_Pressed, naming the owning
 * container and that container's parent. The other change callbacks do nothing, so subclasses such
 * as NavButtonBehavior can override them. Property access by name covers only DataTag here:
 * derived classes match their own names first and fall through to this switch, which throws
 * InvalidOperationException for any name it does not know.
 */
using System;
using Fensavex.Framework.Event;
using Fensavex.Framework.Core;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.Base;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.UI.Behaviors
{
    /// <summary>
    /// Base class for button behaviors.
    /// </summary>
    public class ButtonBehavior : CodeBehindComponent, IControlHandler, IPropertyProvider
    {
        #region members

        /// <summary>
        /// Free string set and read by name through the property methods below; nothing else in
        /// this class uses it.
        /// </summary>
        public string DataTag;

        #region IControlHandler

        public virtual void OnFocusedChanged(bool oldFocus, bool newFocus)
        {
            // only broadcast focus changed when states truly change
            if (oldFocus != newFocus)
            {
                IEventService eventService = GameServices<IEventService>.GetService();

                eventService.PostEvent( 
                    UILibEvents.Button_FocusedChanged, 
                    this, 
                    new FocusedChangedEventArgs(Owner as UIContainer, newFocus));
            }
        }

        public virtual void OnEnabledChanged(bool oldEnabled, bool newEnabled)
        {
        }

        public virtual void OnUnfocusedInputChanged(bool oldUnfocusedInput, bool newUnfocusedInput)
        {
        }

        public virtual void OnNavUpChanged(UIControl oldNavUp, UIControl newNavUp)
        {
        }

        public virtual void OnNavDownChanged(UIControl oldNavDown, UIControl newNavDown)
        {
        }

        public virtual void OnNavLeftChanged(UIControl oldNavLeft, UIControl newNavLeft)
        {
        }

        public virtual void OnNavRightChanged(UIControl oldNavRight, UIControl newNavRight)
        {
        }

        public virtual void OnTriggerChanged(TriggerEventContext[] oldTrigger, TriggerEventContext[] newTrigger)
        {
        }

        /// <summary>
        /// The event ID is not looked at, and true is returned whether or not a press event was
        /// posted.
        /// </summary>
        public virtual bool OnTrigger(EventID eventID, ControlTriggerArgs args)
        {
            UIContainer owner = Owner as UIContainer;
            if (owner != null)
            {
                IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
                // With no trigger args, the press is credited to PlayerIndex.One.
                ButtonPressedArgs buttonPressedArgs = new ButtonPressedArgs(owner.Parent, owner,
                    args == null ? PlayerIndex.One : args.PlayerIndex);
                eventService.PostEvent(UILibEvents.Button_Pressed, this, buttonPressedArgs);
            }

            return true;
        }

        public virtual bool OnCreate(object initParams)
        {
            return false;
        }

        #endregion IControlHandler

        #region IPropertyProvider

        public virtual void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "DataTag":
                    DataTag = (string)propValue;
                    break;
                default:
                    // Unknown names throw rather than being ignored, so an override must handle
                    // its own names before calling down to this method.
                    throw new InvalidOperationException();
            }
        }

        public virtual object GetProperty(string propName)
        {
            switch (propName)
            {
                case "DataTag":
                    return DataTag;
                default:
                    throw new InvalidOperationException();
            }
        }

        #endregion IPropertyProvider

        #endregion members
    }
}
