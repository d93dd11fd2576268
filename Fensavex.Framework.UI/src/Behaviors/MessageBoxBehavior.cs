/*
 * Fills a message box scene with localized header, body and button text, and turns a press of one
 * of its buttons into a result event followed by a backward navigation. The localization IDs
 * arrive as a MessageBoxDescription through OnCreate, while the names of the child text controls
 * come through the properties or SetProperty. BindDescription joins the two, and it runs again
 * whenever a name changes after an owner is attached. Button presses reach OnButtonPressed through
 * the delegate registered in OnRegisterDelegates, and IsOwnButton matches them by looking up each
 * configured button name in the owner container.
 */
using System;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI.Behaviors
{
    public class MessageBoxBehavior : SceneBehavior, IControlHandler, IEventHandler, IPropertyProvider
    {
        #region Fields

        /// <summary>
        /// The name of the text control for the header text
        /// </summary>
        protected string _headerTextName;

        /// <summary>
        /// The name of the text control for the body text
        /// </summary>
        protected string _bodyTextName;

        /// <summary>
        /// The names of the text control for the buttons
        /// </summary>
        protected string[] _buttonNames;

        /// <summary>
        /// A description of the localization ids to set the text
        /// </summary>
        protected MessageBoxDescription _description;

        #endregion

        #region Constructors

        /// <summary>
        /// All names and the description start null, so nothing is bound until both a description
        /// and the button names are present.
        /// </summary>
        public MessageBoxBehavior()
        {
            _headerTextName = null;
            _bodyTextName = null;
            _buttonNames = null;
            _description = null;
        }

        #endregion

        #region IControlHandler Members

        /// <summary>
        /// The control callbacks below take no action; this behavior reacts only to creation, name
        /// changes and button press events.
        /// </summary>
        public void OnFocusedChanged(bool oldFocus, bool newFocus)
        {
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
        /// Returns false for every trigger without examining the event or its arguments.
        /// </summary>
        public bool OnTrigger(EventID eventID, ControlTriggerArgs args)
        {
            return false;
        }

        #endregion

        #region IBehavior Members

        public bool OnCreate(object initParams)
        {
            // Any init parameter that is not a MessageBoxDescription, including null, leaves
            // _description null, so BindDescription returns at once. Later name changes will not
            // rebind either, since each change handler checks _description first.
            _description = initParams as MessageBoxDescription;
            BindDescription(_description);
            return false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The name of the text control for the header text
        /// </summary>
        public string HeaderTextName
        {
            get { return _headerTextName; }
            set
            {
                _headerTextName = value;
                // Without an owner there is no container to search for controls, so the name is
                // only stored and binding waits for a later call.
                if (this.Owner != null)
                {
                    OnHeaderTextNameChanged(_headerTextName);
                }
            }
        }

        /// <summary>
        /// The name of the text control for the body text
        /// </summary>
        public string BodyTextName
        {
            get { return _bodyTextName; }
            set
            {
                _bodyTextName = value;
                if (this.Owner != null)
                {
                    OnBodyTextNameChanged(_bodyTextName);
                }
            }
        }

        /// <summary>
        /// The names of the text control for the buttons
        /// </summary>
        public string[] ButtonNames
        {
            get { return _buttonNames; }
            set
            {
                _buttonNames = value;
                if (this.Owner != null)
                {
                    OnButtonNamesChanged(_buttonNames);
                }
            }
        }

        #endregion

        #region Event Handlers

        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Button_Pressed")]
        protected virtual bool OnButtonPressed(EventID eventID, EventComponentArgs args)
        {
            ButtonPressedArgs buttonArgs = args as ButtonPressedArgs;

            // All three checks must hold: the args are ButtonPressedArgs, they name this
            // behavior's owner, and the pressed target is one of the configured buttons. Presses
            // from other containers or from unlisted buttons fall through and return false.
            if (buttonArgs != null && buttonArgs.Owner == this.Owner && IsOwnButton(buttonArgs.Target))
            {
                UIContainer ownerContainer = this.Owner as UIContainer;
                IEventService evService = GameServiceHelper.GetService(typeof(IEventService)) as IEventService;
                // The result carries the owner container as its target plus the pressed button, so
                // handlers of MessageBox_Result can tell which choice was made.
                MessageBoxArgs newArgs = new MessageBoxArgs(ownerContainer, buttonArgs.Target);

                // MessageBox_Result is posted first and Scene_NavigateBackward second, the
                // navigation with null args.
                evService.PostEvent(UILibEvents.MessageBox_Result, this, newArgs);

                // we don't want the scene to stay under the message box
                evService.PostEvent(UILibEvents.Scene_NavigateBackward, this, null);
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// The three change handlers ignore the new name, which is already stored in its field, and
        /// rebind everything from the saved description.
        /// </summary>
        protected virtual void OnHeaderTextNameChanged(string newName)
        {
            if (_description != null)
            {
                BindDescription(_description);
            }
        }

        protected virtual void OnBodyTextNameChanged(string newName)
        {
            if (_description != null)
            {
                BindDescription(_description);
            }
        }

        protected virtual void OnButtonNamesChanged(string[] newNames)
        {
            if (_description != null)
            {
                BindDescription(_description);
            }
        }

        protected override void OnRegisterDelegates()
        {
            // The name passed here matches the handler method's name. The base call adds
            // SceneBehavior's OnInitElement, so the intro animation still plays.
            this.RegisterDelegate("OnButtonPressed", new EventHandlerDelegate(this.OnButtonPressed));
            base.OnRegisterDelegates();
        }

        #region Utility Methods

        protected virtual void BindDescription(MessageBoxDescription boxDesc)
        {
            if (boxDesc == null)
            {
                return;
            }
        
            ILocalizationService locService = GameServiceHelper.GetService(typeof(ILocalizationService)) as ILocalizationService;
            UIContainer ownerContainer = this.Owner as UIContainer;
    
            // Binding needs the localization service, the button names and an owner container.
            // Header and body names alone do not trigger binding while _buttonNames is null.
            if (locService != null && _buttonNames != null && ownerContainer != null)
            {
                // Each button name is paired by index with a text ID, so the counts must match:
                // two IDs against three names throws before any text is set.
                if (boxDesc.ButtonTextIDs.Length != _buttonNames.Length)
                {
                    throw new Exception("_buttonNames.Length != boxDesc.ButtonTextIDs.Length");
                }

                // All strings are looked up before any control is touched, so a lookup that throws
                // leaves every control's text unchanged.
                string headerText = locService.GetStringByID(boxDesc.HeaderTextID);
                string bodyText = locService.GetStringByID(boxDesc.BodyTextID);
                string[] buttonTexts = new string[boxDesc.ButtonTextIDs.Length];

                for(int i = 0; i < buttonTexts.Length; i++)
                {
                    buttonTexts[i] = locService.GetStringByID(boxDesc.ButtonTextIDs[i]);
                }
                
                // set the control text for the header
                SetControlText(ownerContainer, _headerTextName, headerText);
                SetControlText(ownerContainer, _bodyTextName, bodyText);

                for (int i = 0; i < buttonTexts.Length; i++)
                {
                    SetControlText(ownerContainer, _buttonNames[i], buttonTexts[i]);
                }
            }
        }

        protected void SetControlText(UIContainer owner, string controlName, string text)
        {
            // A name with no matching child is skipped silently, so a misspelled name leaves that
            // control's text as it was.
            UIContainer textControl = owner.FindChildByName(controlName);

            if (textControl != null)
            {
                textControl.Text = text;
            }
        }

        protected bool IsOwnButton(UIContainer button)
        {
            UIContainer ownerContainer = this.Owner as UIContainer;

            // Each call looks up every configured name again in the owner, so a button matches
            // only by reference to the child currently found under that name. With no names or no
            // owner, nothing matches.
            if (_buttonNames != null && ownerContainer != null)
            {
                for (int i = 0; i < _buttonNames.Length; i++)
                {
                    // find the corresponding UIContainer object for the button
                    UIContainer buttonObj = ownerContainer.FindChildByName(_buttonNames[i]);

                    if (buttonObj == button)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region IPropertyProvider Members

        public void SetProperty(string propName, object propValue)
        {
            // Each recognized name goes through the matching property setter, so setting a name
            // here also rebinds when an owner is attached. A value of the wrong type fails the
            // cast, and an unknown name throws InvalidOperationException.
            switch (propName)
            {
                case "HeaderTextName":
                    HeaderTextName = (string) propValue;
                    break;
                case "BodyTextName":
                    BodyTextName = (string) propValue;
                    break;
                case "ButtonNames":
                    ButtonNames = (string[]) propValue;
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        public object GetProperty(string propName)
        {
            // Uses the same three names as SetProperty and throws InvalidOperationException for
            // any other name.
            switch (propName)
            {
                case "HeaderTextName":
                    return HeaderTextName;
                case "BodyTextName":
                    return BodyTextName;
                case "ButtonNames":
                    return ButtonNames;
                default:
                    throw new InvalidOperationException();
            }
        }

        #endregion
    }
}
