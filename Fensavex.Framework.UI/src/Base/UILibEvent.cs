using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Microsoft.Xna.Framework;

using Fensavex.Framework.UI.Elements;

namespace Fensavex.Framework.UI.Base
{
    /// <summary>
    /// These are the events that make the UI framework go.
    /// </summary>
    [EventID]
    public class UILibEvents
    {
        /// <summary>
        /// Container_Initialize - a container is about to be loaded but before it is shown
        /// </summary>
        public static EventID Container_Initialize;

        /// <summary>
        /// Container_NeedReinit - a container is about to be loaded but before it is shown
        /// BUT it could be any times a container is about to be loaded.
        /// </summary>
        public static EventID Container_NeedReinit;

        /// <summary>
        /// Control_UpdateFocus - gives the focus to the component that needs it
        /// </summary>
        public static EventID Control_UpdateFocus;

        /// <summary>
        /// Scene_NavigateForward - sent to indicate a push our new controller/scene
        /// </summary>
        public static EventID Scene_NavigateForward;

        /// <summary>
        /// Scene_NavigateBackward - sent to indicate a pop our new controller/scene
        /// </summary>
        public static EventID Scene_NavigateBackward;

        /// <summary>
        /// Scene_LoadReady - sent to indicate a push of the new transition
        /// </summary>
        public static EventID Scene_LoadReady;

        /// <summary>
        /// Scene_TransitionForward - sent to indicate we should start a push transition animation
        /// </summary>
        public static EventID Scene_ForwardTransitionStarted;
        public static EventID Scene_ForwardTransitionReady;

        /// <summary>
        /// Scene_TransitionBackward - sent to indicate we should start a back transition animation
        /// </summary>
        public static EventID Scene_BackTransitionStarted;
        public static EventID Scene_BackTransitionReady;

        public static EventID Scene_TransitionStarted;
        /// <summary>
        /// ListItem_Pressed - whether a button has been pressed
        /// </summary>
        public static EventID ListItem_Pressed;

        /// <summary>
        /// Whether a listitem has been focused upon
        /// </summary>
        public static EventID ListItem_FocusedChanged;

        /// <summary>
        /// If hovering over a list item for a few seconds, we should show its tooltip
        /// </summary>
        public static EventID ListItem_ShowTooltip;

        /// <summary>
        /// Button_Pressed - whether a button has been pressed
        /// </summary>
        public static EventID Button_Pressed;

        /// <summary>
        /// Whether a button has beenn focused upon;
        /// </summary>
        public static EventID Button_FocusedChanged;

        /// <summary>
        /// List_SelectionChanged - sent when the list selection has changed by user
        /// </summary>
        public static EventID List_SelectionChanged;

        /// <summary>
        /// Slider_SelectionChanged - sent when the slider selection has changed by user
        /// </summary>
        public static EventID Slider_SelectionChanged;

        /// <summary>
        /// Sent when the slider focus has changed
        /// </summary>
        public static EventID Slider_FocusedChanged;

        /// <summary>
        /// MessageBox_Result - informs the container that owns a message box that the button has been selected.
        /// </summary>
        public static EventID MessageBox_Result;

        /// <summary>
        /// Container_EndOfAnimation - sended in 1/2 of the container animations to indicate the intro animation is finished.
        /// </summary>
        public static EventID Container_EndOfAnimation;
    }

    /// <summary>
    /// TargetedEventArgs - Container to designate to the event sink which container receives the event
    /// </summary>
    public class UITargetEventArgs : EventComponentArgs
    {
        /// <summary>
        /// The container the event is meant for; listeners compare it with their own owner.
        /// </summary>
        UIContainer _target;

        public UITargetEventArgs(UIContainer target)
        {
            _target = target;
        }

        /// <summary>
        /// Target - The UIContainer that is being called
        /// </summary>
        public UIContainer Target
        {
            get { return _target; }
        }
    }

    /// <summary>
    /// SceneNavigateForward - 
    /// </summary>
    public class SceneNavigateForwardEventArgs : EventComponentArgs
    {
        string _nextScenePath;
        bool _stayVisible;
        object _initParams;

        /// <summary>
        /// False unless set through the four-argument constructor.
        /// </summary>
        bool _clearAll;

        public SceneNavigateForwardEventArgs(string nextScene, bool stayVisible, object initParams)
        {
            _nextScenePath = nextScene;
            _stayVisible = stayVisible;
            _initParams = initParams;
            _clearAll = false;
        }

        public SceneNavigateForwardEventArgs(string nextScene, bool stayVisible, object initParams, bool clearAll)
        {
            _nextScenePath = nextScene;
            _stayVisible = stayVisible;
            _initParams = initParams;
            _clearAll = clearAll;
        }

        public string NextScene
        {
            get { return _nextScenePath; }
        }

        public bool StayVisible
        {
            get { return _stayVisible; }
        }

        public object InitParams
        {
            get { return _initParams; }
        }

        public bool ClearAll
        {
            get { return _clearAll; }
        }
    }

    public class SceneNavigateBackEventArgs : EventComponentArgs
    {
        ulong _backSceneID;
        
        /// <summary>
        /// This value has not been implemented in the SceneController yet.  The idea
        /// is this allows jump back in the stack any number of scenes we want and one
        /// scene push can discard everything.  Sort of a "navigate to"
        /// </summary>
        bool _discardScenesInBetween;

        public SceneNavigateBackEventArgs(ulong backSceneID, bool discardScenesInBetween)
        {
            _backSceneID = backSceneID;
            _discardScenesInBetween = discardScenesInBetween;
        }

        /// <summary>
        /// Same as above, always discarding the scenes in between.
        /// </summary>
        public SceneNavigateBackEventArgs(ulong backSceneID)
        {
            // Discarding intermediate scenes is the default for this form.
            _backSceneID = backSceneID;
            _discardScenesInBetween = true;
        }

        public ulong BackSceneID
        {
            get { return _backSceneID; }
        }

        public bool DiscardScenesInBetween
        {
            get { return _discardScenesInBetween; }
        }
    }

    public class ListItemPressedArgs : EventComponentArgs
    {
        /// <summary>
        /// The item under the focus
        /// </summary>
        UIListItem _listItem;

        /// <summary>
        /// The ilst for the item
        /// </summary>
        UIList _list;

        /// <summary>
        /// The data context for the list item
        /// </summary>
        object _context;

        public ListItemPressedArgs(UIListItem sourceItem, UIList parent, object context)
        {
            _listItem = sourceItem;
            _list = parent;
            _context = context;
        }

        /// <summary>
        /// The item under the focus
        /// </summary>
        public UIListItem SourceItem
        {
            get { return _listItem; }
        }

        /// <summary>
        /// The ilst for the item
        /// </summary>
        public UIList List
        {
            get { return _list; }
        }

        /// <summary>
        /// The data context for the list item
        /// </summary>
        public object Context
        {
            get { return _context; }
        }
    }

    public class ButtonPressedArgs : UITargetEventArgs
    {
        UIContainer _owner;
        PlayerIndex _playerIndex;

        public ButtonPressedArgs(UIContainer owner, UIContainer target, PlayerIndex playerIndex) : base(target)
        {
            _owner = owner;
            _playerIndex = playerIndex;
        }

        public UIContainer Owner
        {
            get { return _owner; }
        }

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }
    }

    public class MessageBoxArgs : UITargetEventArgs
    {
        private UIContainer _buttonPressed;

        public MessageBoxArgs(UIContainer owner, UIContainer button) : base(owner)
        {
            _buttonPressed = button;
        }

        public UIContainer ButtonPressed
        {
            get { return _buttonPressed; }
        }
    }

    public class ControlTriggerArgs : UITargetEventArgs
    {
        EventID _eventID;
        InputActionID _actionID;
        PlayerIndex _playerIndex;

        public ControlTriggerArgs(UIContainer target, EventID eventID, InputActionID actionID, PlayerIndex playerIndex) : base(target)
        {
            _eventID = eventID;
            _actionID = actionID;
            _playerIndex = playerIndex;
        }

        public EventID TriggerEventID
        {
            get { return _eventID; }
        }

        public InputActionID ActionID
        {
            get { return _actionID; }
        }

        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }
    }

    

    public class SelectionChangedEventArgs : UITargetEventArgs
    {
        private long _currentSelection;
        private long _prevSelection;

        /// <summary>
        /// Selections are indices held as long; the previous value lets listeners see both ends of
        /// the change.
        /// </summary>
        public SelectionChangedEventArgs(UIContainer target, long currentSelection, long prevSelection) : base(target)
        {
            _currentSelection = currentSelection;
            _prevSelection = prevSelection;
        }

        public long CurrentSelection
        {
            get { return _currentSelection; }
        }

        public long PrevSelection
        {
            get { return _prevSelection; }
        }
    }

    public class FocusedChangedEventArgs : UITargetEventArgs
    {
        bool focused;

        public FocusedChangedEventArgs(UIContainer target, bool focused) : base(target)
        {
            this.focused = focused;
        }

        public bool Focused
        {
            get { return focused; }
        }
    }

    public class ShowListItemTooltipArgs : UITargetEventArgs
    {
        int _selection;

        public ShowListItemTooltipArgs(UIContainer target, int selection) : base(target)
        {
            _selection = selection;
        }

        public int Selection
        {
            get{ return _selection; }
        }
    }
    

    public class SceneTransitionEventArgs : EventComponentArgs
    {
        private string _frameName;

        public SceneTransitionEventArgs(string frameName)
        {
            _frameName = frameName;
        }

        public string TriggerFrameName
        {
            get { return _frameName; }
        }
    }
};
