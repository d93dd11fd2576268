using System;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Event;
using Fensavex.Framework.UI;
using Fensavex.Framework.Serialization;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.GUI;

namespace Fensavex.Framework.UI.Behaviors
{
    /// <summary>
    /// Behaviour that shows a localized tooltip when the button gains focus.
    /// </summary>
    public class ButtonTooltipBehaviour : SceneBehavior, IControlHandler, IPropertyProvider
    {
        public string TooltipID;
        public string TooltipPath;
        
        #region IControlHandler Members

        /// <summary>
        /// Focused state changed.  TextControls will use this information to show a border.
        /// </summary>
        /// <param name="oldFocus"></param>
        /// <param name="newFocus"></param>
        public void OnFocusedChanged(bool oldFocus, bool newFocus)
        {
            // Acts only on the change from unfocused to focused; losing focus leaves the tooltip
            // text as it is.
            if(!oldFocus)
            {
                if(newFocus)
                {
                    ILocalizationService localization =
                        GameServiceHelper.GetService(typeof(ILocalizationService)) as ILocalizationService;

                    ISceneManager sceneManager =
                        GameServiceHelper.GetService(typeof(ISceneManager)) as ISceneManager;
                    
                    // If either service is not registered, the tooltip is silently left unchanged.
                    if (sceneManager != null && localization != null)
                    {
                        // The scene that holds the tooltip control is the nearest UIScene up the
                        // owner's parents, however deeply the button sits in panels.
                        UIContainer container = Owner as UIContainer;
                        while (container != null && !(container is UIScene))
                        {
                            container = container.Parent;
                        }
                        UIScene scene = container as UIScene;
                        // TooltipPath names a control in the same scene, and that control has to
                        // be a UIContainer to receive the text.
                        UIContainer child = (scene != null) ? scene.FindChildByName(TooltipPath) as UIContainer : null;
                        if (child != null)
                        {
                            // TooltipID is a localization key, not display text.
                            child.Text = localization.GetStringByID(TooltipID);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Enabled state changed.  Controls will update their scenegraph rendering based on this state.
        /// The sequence for this is, the enabled state is changed, then notification is sent to the behaviors.
        /// </summary>
        /// <param name="oldEnabled"></param>
        /// <param name="newEnabled"></param>
        public void OnEnabledChanged(bool oldEnabled, bool newEnabled)
        {
        }
        
        /// <summary>
        /// UnfocusedInput changed.
        /// </summary>
        /// <param name="oldUnfocusedInput"></param>
        /// <param name="newUnfocusedInput"></param>
        public void OnUnfocusedInputChanged(bool oldUnfocusedInput, bool newUnfocusedInput)
        {
        }
                
        /// <summary>
        /// NavUp changed.  Controls implement this information in their focus selection.
        /// </summary>
        /// <param name="oldNavUp"></param>
        /// <param name="newNavUp"></param>
        public void OnNavUpChanged(UIControl oldNavUp, UIControl newNavUp)
        {
        }
        
        /// <summary>
        /// NavDown changed.  Controls implement this information in their focus selection.
        /// </summary>
        /// <param name="oldNavDown"></param>
        /// <param name="newNavDown"></param>
        public void OnNavDownChanged(UIControl oldNavDown, UIControl newNavDown)
        {
        }
                
        /// <summary>
        /// NavLeft changed.  Controls implement this information in their focus selection.
        /// </summary>
        /// <param name="oldNavLeft"></param>
        /// <param name="newNavLeft"></param>
        public void OnNavLeftChanged(UIControl oldNavLeft, UIControl newNavLeft)
        {
        }
        
        /// <summary>
        /// NavRight changed.  Controls implement this information in their focus selection.
        /// </summary>
        /// <param name="oldNavRight"></param>
        /// <param name="newNavRight"></param>
        public void OnNavRightChanged(UIControl oldNavRight, UIControl newNavRight)
        {
        }

        /// <summary>
        /// Trigger array changed.
        /// </summary>
        /// <param name="oldTrigger"></param>
        /// <param name="newTrigger"></param>
        public void OnTriggerChanged(TriggerEventContext[] oldTrigger, TriggerEventContext[] newTrigger)
        {
        }

        /// <summary>
        /// Processes the event coming from the event service.  Events are queued up and an invocation is done at the
        /// end of the frame.  A user specifices a string which maps to a particular enum from <see cref="EventID"/>.
        /// The string will be converted to an enum, and you will use this as the switch statement.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="args"></param>
        public bool OnTrigger(EventID eventID, ControlTriggerArgs args)
        {
            // Returning false reports that this behaviour did not handle the trigger.
            return false;
        }

        /// <summary>
        /// Called when the Behavior is being created by torque.  Usually when the Owner UIControl has its instance created.
        /// </summary>
        /// <param name="initParams">Initialization parameters. Not used currently.</param>
        public bool OnCreate(object initParams)
        {
            return false;
        }
        #endregion

        #region IPropertyProvider Members
        public void SetProperty(string propName, object propValue)
        {
            // Only TooltipID and TooltipPath are accepted; any other name throws, and the value is
            // cast to string.
            switch(propName)
            {
                    case "TooltipID":
                    {
                        TooltipID = (string)propValue;
                        break;
                    }
                    case "TooltipPath":
                        {
                            TooltipPath = (string)propValue;
                            break;
                        }
                    default:
                    {
                        throw new InvalidOperationException();
                    }
            }
        }

        public object GetProperty(string propName)
        {
            // Reading any name other than the two tooltip properties throws.
            switch(propName)
            {
                case "TooltipID":
                    {
                        return TooltipID;
                    }
                case "TooltipPath":
                    {
                        return TooltipPath;
                    }
                default:
                    {
                        throw new InvalidOperationException();
                    }
            }
        }
        #endregion
    }
}
