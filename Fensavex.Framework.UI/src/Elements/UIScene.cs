/*
 * Represents a screen of UI. On creation it posts an initialize event, then focuses a default
 * child chosen by name. Navigation away from and to the scene is offered to each attached
 * component that implements ISceneHandler. Transitions play one of four named animations from the
 * scene's timeline, and when Modal is set, ProcessEvent reports every event as handled.
 */
using GarageGames.Torque.Core;
using Fensavex.Framework.Animation;
using Fensavex.Framework.Event;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.SceneManagement;

namespace Fensavex.Framework.UI.Elements
{
    public class UIScene : UIElement
    {
        /// <summary>
        /// These name the timeline animations that PlayTransition plays for each
        /// SceneTransitionType.
        /// </summary>
        static private readonly string TransitionFrom = "TransFrom";
        static private readonly string TransitionTo = "TransTo";
        static private readonly string TransitionBackFrom = "TransBackFrom";
        static private readonly string TransitionBackTo = "TransBackTo";

        private string _defaultFocusControlID;

        public bool Modal;
        public bool ActiveInput;

        #region UIElement Methods

        /// <summary>
        /// The initialize event is posted before base creation, and default focus is applied only
        /// after base.OnCreate has run.
        /// </summary>
        public override bool OnCreate(object initParams)
        {
            _eventService.PostEvent(UILibEvents.Container_Initialize, this, new UITargetEventArgs(this));
            bool result = base.OnCreate(initParams);
            OnDefaultFocusChanged();

            return result;
        }

        #endregion

        #region ISceneHandler Interface Methods

        /// <summary>
        /// Components are asked in order, and the first one that returns true stops the loop. With
        /// no components, or when none handles the call, false is returned.
        /// </summary>
        public virtual bool OnNavigateFrom(UIScene targetScene, bool stayVisible, NavigationType navType)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    ISceneHandler handler = component as ISceneHandler;
                    if (handler != null && handler.OnNavigateFrom(targetScene, stayVisible, navType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same first-true rule as OnNavigateFrom.
        /// </summary>
        public virtual bool OnNavigateTo(UIScene targetScene, NavigationType navType)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    ISceneHandler handler = component as ISceneHandler;
                    if (handler != null && handler.OnNavigateTo(targetScene, navType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Transitions
        
        /// <summary>
        /// When there is a timeline and a known transition type, the scene is made renderable
        /// before the animation starts, and the callback is passed on to PlayAnimation. Otherwise
        /// the callback fires at once, marked as finished successfully, so a caller waiting on it
        /// still continues. For an unmatched type the name passed is null.
        /// </summary>
        public void PlayTransition(SceneTransitionType transType, AnimationStateChangedDelegate animCallback, object context)
        {
            string transAnimName = null;
            switch(transType)
            {
                case SceneTransitionType.TransBackFrom:
                    transAnimName = TransitionBackFrom;
                    break;
                case SceneTransitionType.TransBackTo:
                    transAnimName = TransitionBackTo;
                    break;
                case SceneTransitionType.TransFrom:
                    transAnimName = TransitionFrom;
                    break;
                case SceneTransitionType.TransTo:
                    transAnimName = TransitionTo;
                    break;
            }

            if (Timeline != null && transAnimName != null)
            {
                Renderable = true;
                PlayAnimation(transAnimName, false, animCallback, context);
            }
            else if (animCallback != null)
            {
                animCallback(context, AnimationState.FinishedSuccessfuly, transAnimName);
            }
        }

        #endregion

        /// <summary>
        /// Focuses the named child with no changing control. It does nothing when no ID is set, or
        /// when the child is missing or is not a UIControl. It runs from OnCreate and on every
        /// DefaultControlID assignment.
        /// </summary>
        protected virtual void OnDefaultFocusChanged()
        {
            if (_defaultFocusControlID != null)
            {
                UIControl control = FindChildByName(_defaultFocusControlID) as UIControl;
                if (control != null)
                {
                    control.OnFocusChanged(null, true, ChangeFocusContext.None);
                }
            }
        }

        #region InputEvents

        /// <summary>
        /// Base handling always runs first; Modal changes only the reported result. For example, an
        /// event the base leaves unhandled still returns true from a modal scene.
        /// </summary>
        public override bool ProcessEvent(EventID eventID, EventComponentArgs eventArgs)
        {
            bool handled = base.ProcessEvent(eventID, eventArgs);
            return handled || Modal;
        }
        #endregion

        #region Properties

        public string DefaultControlID
        {
            get { return _defaultFocusControlID; }
            // Assigning the ID moves focus immediately, in addition to the move made during
            // OnCreate.
            set
            {
                _defaultFocusControlID = value;
                OnDefaultFocusChanged();
            }
        }

        #endregion

        #region IPropertySerializer

        /// <summary>
        /// The casts unbox directly, so Modal and ActiveInput must be boxed bools, and
        /// DefaultControlID a string or null. Setting DefaultControlID also moves focus.
        /// </summary>
        public override void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "Modal":
                    Modal = (bool)propValue;
                    break;
                case "ActiveInput":
                    ActiveInput = (bool)propValue;
                    break;
                case "DefaultControlID":
                    DefaultControlID = (string)propValue;
                    break;

                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        public override object GetProperty(string propName)
        {
            object propValue;
            switch (propName)
            {
                case "Modal":
                    propValue = Modal;
                    break;
                case "ActiveInput":
                    propValue = ActiveInput;
                    break;
                case "DefaultControlID":
                    propValue = DefaultControlID;
                    break;
                default:
                    propValue = base.GetProperty(propName);
                    break;
            }

            return propValue;
        }

        #endregion
    }
}
