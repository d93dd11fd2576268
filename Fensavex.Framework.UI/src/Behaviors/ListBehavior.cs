/*
 * Drives a UIList's selection over a data source, keeping a fixed-size window of visual item
 * elements mapped onto a slice of the data and animating the items, the up and down arrows and an
 * optional scroller to match. Changes to the data source, the selection or the item names, whether
 * made directly, through SetProperty or through the list handler callbacks, end in the
 * CurrentSelection setter and UpdateDataView, which share the SelectionContext's selection and
 * window indices. The selection is clamped by NormalizeSelection, the window is slid so it
 * contains the selection, each visible item is refilled and its state animation played, and events
 * are posted for selection changes and tooltips. Most work is skipped while Owner is null, so
 * OnCreate replays the item names and data source when a data source was set before the behavior
 * was attached.
 */
using System;
using System.Collections;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.Text;
using GarageGames.Torque.SceneGraph;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;

namespace Fensavex.Framework.UI.Behaviors
{
  public class ListBehavior : CodeBehindComponent, IControlHandler, IListHandler, IPropertyProvider
  {
    #region Fields
    /// <summary>
    /// Items shown by the list; when null, the selection is bounded by the number of visual items
    /// instead, and every visual item stays renderable.
    /// </summary>
    private ArrayList _dataSource;

    /// <summary>
    /// View model of the data source.
    /// </summary>
    private SelectionContext _selectionContext;

    /// <summary>
    /// Windows items.
    /// </summary>
    private string[] _visualItems;

    /// <summary>
    /// When true, applying a data source or running OnCreate puts the selection on the last data
    /// item instead of the first.
    /// </summary>
    private bool _reverse;

    /// <summary>
    /// Name of the associated scroller (if any).
    /// </summary>
    private string _scrollerName;
    #endregion // Fields
    
    #region Constructors
    public ListBehavior()
      : base()
    {
      _dataSource = null;
      // The context starts with selection and window at -1, meaning neither is set until a data
      // source or selection is applied.
      _selectionContext = new SelectionContext();
      _visualItems = null;
      _reverse = false;
      _scrollerName = null;
    }
    #endregion //Constructors 

    #region IListHandler Members
    /// <summary>
    /// Clamps a requested page to the last page, where a page holds as many data items as there are
    /// visual items. Example: 10 data items and 4 visual items give 2 full pages plus 1 partial, so
    /// 3 pages, and a request for page 5 returns 2. With no data or no visual items totalPages is
    /// 0, so any request of 0 or more returns -1; a negative request is returned unchanged.
    /// </summary>
    public int OnPageChanged(int newPageNumber)
    {
      int totalPages = 0;
      if( _dataSource != null && _visualItems != null && _visualItems.Length > 0 )
      {
        totalPages = (_dataSource.Count / _visualItems.Length) + ((_dataSource.Count % _visualItems.Length) > 0 ? 1 : 0);
      }
        
      if( totalPages <= newPageNumber ) // chack upper bound of page number
        return totalPages - 1;
      else
        return newPageNumber;
    }
    #endregion //IListHandler Members

    #region IListHandler Members
    /// <summary>
    /// The item names are ignored; only the direction matters, stepping the selection by one and
    /// redrawing the arrows with that direction's pressed state.
    /// </summary>
    public void OnItemSelectionChanged(string newItemName, string oldItemName, ListItemSelectionDirection direction)
    {
      if( Owner != null )
      {
        // Goes through the CurrentSelection setter, which clamps, redraws and sets the arrows for
        // no direction; the next call then replaces those arrow states with the ones for this
        // direction.
        UpdateSelectionIndex(direction);
        UpdateArrows(direction);
      }
    }

    public void OnItemNamesChanged(string[] newItemNames)
    {
        _visualItems = newItemNames;
        // The window was sized for the old names, so it is rebuilt from the selection.
        _selectionContext.WindowIndexStart = -1;
        _selectionContext.WindowIndexEnd = -1;

        if (Owner != null)
        {
            // Forced, because the visual elements themselves changed and every slot has to be
            // remapped from the data.
            UpdateDataView(true);
            UpdateArrows(ListItemSelectionDirection.None);
        }
    }

    /// <summary>
    /// newValue is not read; the current selection is kept and only the view and arrows are redrawn
    /// from it.
    /// </summary>
    public void OnResetValue(int newValue)
    {

        if (Owner != null)
        {
            UpdateDataView(true);
            UpdateArrows(ListItemSelectionDirection.None);
        }
    }

    public void OnScrollerNameChanged(string newName)
    {
      ScrollerName = newName;
    }

    /// <summary>
    /// Nothing is stored here: UpdateArrows reads the arrow names from the owning UIList each time
    /// it runs.
    /// </summary>
    public void OnArrowDownNameChanged(string newName)
    {
    }

    public void OnArrowUpNameChanged(string newName)
    {
    }

    public void OnListTypeChanged(UIListType newListType)
    {
    }
    #endregion //IListHandler Members
  
    #region IControlHandler Members
    /// <summary>
    /// Losing focus clears Focused on every visual item that can be found; gaining focus forces a
    /// redraw, which sets Focused on the selected item from the owning control's focus.
    /// </summary>
    public void OnFocusedChanged(bool oldFocus, bool newFocus)
    {
      if(newFocus == false)
      {
        if( _visualItems != null )
        {
          for( int i = 0; i < _visualItems.Length; i++ )
          {
            UIListItem listItem = GetListPart(_visualItems[i]) as UIListItem;
            if( listItem != null )
            {
              listItem.Focused = false;
            }
          }
        }
      }
      else
      {
        UpdateDataView(true);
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

    public bool OnTrigger(EventID eventID, ControlTriggerArgs args)
    {
        return false;
    }

    /// <summary>
    /// Runs only when a data source is already set, and treats Owner as a UIList. Item names are
    /// re-applied when the list holds a different array object than the cached one, then the
    /// selection is placed at the start or end and OnDataSourceChanged resets the window and
    /// redraws.
    /// </summary>
    public bool OnCreate(object initParams)
    {
        if (DataSource != null)
        {
            UIList uiList = Owner as UIList;
            if (_visualItems != uiList.ItemNames)
                OnItemNamesChanged(uiList.ItemNames);
            CurrentSelection = Reverse ? DataSource.Count - 1 : 0;
            OnDataSourceChanged();
        }

        return false;
    }
    #endregion //IControlHandler Members

    #region Behavior Properties declaration
    /// <summary>
    /// A plain setter: the scroller is looked up by this name and only moves on the next selection
    /// change.
    /// </summary>
    public string ScrollerName
    {
      get
      {
        return _scrollerName;
      }
      set
      {
        _scrollerName = value;
      }
    }

    /// <summary>
    /// A plain setter; read only when the data source is applied or OnCreate runs.
    /// </summary>
    public bool Reverse
    {
      get
      {
        return _reverse;
      }
      set
      {
        _reverse = value;
      }
    }

    /// <summary>
    /// Gets or sets the data source for this list.
    /// </summary>
    public ArrayList DataSource
    {
      get
      {
        return _dataSource;
      }
      set
      {
        // Before an owner is attached the data is only stored; OnDataSourceChanged does nothing
        // until Owner is set.
        _dataSource = value;
        OnDataSourceChanged();
      }
    }
    /// <summary>
    /// Returns current selection index
    /// </summary>
    public int CurrentSelection
    {
      get
      {
        return _selectionContext.CurrentSelection;
      }
      set
      {
        // The selection is clamped by NormalizeSelection before comparing, so the event fires only
        // when the clamped value differs. Example: with 5 items and 4 selected, setting 7 stores 4
        // again and posts no event, yet the view, scroller and arrows are still redrawn.
        long oldSelection = _selectionContext.CurrentSelection;
        _selectionContext.CurrentSelection = value;
        NormalizeSelection();
        if (oldSelection != _selectionContext.CurrentSelection)
        {
            // post a SelectionChanged message
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(Owner as UIContainer,
                                                                           _selectionContext.CurrentSelection,
                                                                           oldSelection);
            // The List_SelectionChanged event is posted before the view is redrawn.
            IEventService eventService = GameServices<IEventService>.GetService();
            eventService.PostEvent(UILibEvents.List_SelectionChanged, this, args);
        }

        UpdateDataView(true);
        // The scroller is moved from the fraction of the old selection to that of the new one.
        UpdateScrollerPosition((int)oldSelection, _selectionContext.CurrentSelection);
        UpdateArrows(ListItemSelectionDirection.None);
      }
    }

    /// <summary>
    /// Returns window start index
    /// </summary>
    public int WindowIndexStart
    {
      get
      {
        return _selectionContext.WindowIndexStart;
      }
    }

    /// <summary>
    /// Returns window end index
    /// </summary>
    public int WindowIndexEnd
    {
      get
      {
        return _selectionContext.WindowIndexEnd;
      }
    }
    #endregion //Behavior Properties

    #region Behavior Methods and Properties
    /// <summary>
    /// Hook for filling one visual item from one data item; the default shows the item's ToString
    /// text. It is called only for window indices that lie inside the data source.
    /// </summary>
    protected virtual void MapDataItemToVisualItem(UIListItem listItem, object dataItem)
    {
      listItem.Text = dataItem.ToString();
    }

    /// <summary>
    /// Updates list view.
    /// </summary>
    /// <param name="forceUpdate">If true, the method updates every item in the current list window. If false, it updates only those items whoose state has changed.</param>
    protected void UpdateDataView(bool forceUpdate)
    {
      // Runs when the selection is 0 or more, or when forced. The window is an inclusive range of
      // data indices as long as the number of visual items. Example with 4 visual items and window
      // 0..3: moving the selection to 4 slides the window to 1..4, and moving it back to 0 slides
      // it to 0..3.
      if (_selectionContext.IsSelectionValid || forceUpdate)
      {
        UIControl control = Owner as UIControl;

        int visualItemsCount = (_visualItems != null ? _visualItems.Length : 0);

        // adjust window's borders according to the current selection
        if (_selectionContext.IsWindowValid == false)
        {
          // An unset window is rebuilt starting at the selection, or at 0 with no selection, and
          // rebuilding forces every slot's state to be replayed.
          _selectionContext.WindowIndexStart = (_selectionContext.CurrentSelection >= 0 ? _selectionContext.CurrentSelection : 0);
          _selectionContext.WindowIndexEnd = _selectionContext.WindowIndexStart + (visualItemsCount - 1);
          forceUpdate = true;
        }
        else if (_selectionContext.IsSelectionOutsideFromLeft)
        {
          _selectionContext.WindowIndexStart = _selectionContext.CurrentSelection;
          _selectionContext.WindowIndexEnd = _selectionContext.WindowIndexStart + (visualItemsCount - 1 );
        }
        else if (_selectionContext.IsSelectionOutsideFromRight)
        {
          _selectionContext.WindowIndexEnd = _selectionContext.CurrentSelection;
          _selectionContext.WindowIndexStart = _selectionContext.WindowIndexEnd - (visualItemsCount - 1);
        }

        // Sliding right sets start to selection minus (count - 1), which can drop below 0; start
        // is clamped to 0 and an end below 0 is reset to the last visual slot.
        if (_selectionContext.WindowIndexStart < 0)
          _selectionContext.WindowIndexStart = 0;
        
        if( _selectionContext.WindowIndexEnd < 0 )
          _selectionContext.WindowIndexEnd = visualItemsCount - 1;

        // visIndex pairs the k-th visual item name with the k-th data index of the window.
        int visIndex = 0;
        for (int iDataIndex = _selectionContext.WindowIndexStart ; iDataIndex <= _selectionContext.WindowIndexEnd; iDataIndex++ )
        {
          UIListItem listItem = GetListPart(_visualItems[visIndex]) as UIListItem;
          // True only when the data source has items and this index is below its count.
          bool dataItemExist = _dataSource != null && _dataSource.Count > 0 ? iDataIndex < _dataSource.Count : false;

          if( listItem != null )
          {
            if(dataItemExist)
            {
              MapDataItemToVisualItem(listItem, _dataSource[iDataIndex]);
            }

            bool isSelected = _selectionContext.CurrentSelection == iDataIndex;
            string visualState = null;
            // Without forcing, a state animation is chosen only when the item's selected flag
            // changes; otherwise visualState stays null and nothing is played.
            if (forceUpdate || isSelected != listItem.IsSelected)
            {
              if (isSelected)
              {
                visualState = listItem.Enabled ?
                    ItemSelectedEnabled : ItemSelectedDisabled;
              }
              else
              {
                visualState = listItem.Enabled ?
                    ItemNormalEnabled : ItemNormalDisabled;
              }
              
              //if view the datasorce, then items wihout data source must be unvisible
              listItem.Renderable = (_dataSource != null? dataItemExist: true);
              
            }

            if( visualState != null && listItem.Renderable )
            {
              listItem.PlayAnimation(visualState, true);
            }
             
            // Stored after playing so the next unforced pass can detect a change; only the
            // selected item is focused, and only while the owning control is.
            listItem.IsSelected = isSelected;
            listItem.Focused = (isSelected && control.Focused);
          }
          visIndex++;
        }//eof for

        //Notification about post of selection change
        IEventService eventService = GameServices<IEventService>.GetService();
        // Posted on every pass that gets past the guard, forced or not, with the current selection
        // index.
        eventService.PostEvent(UILibEvents.ListItem_ShowTooltip, this, 
          new ShowListItemTooltipArgs(Owner as UIContainer, _selectionContext.CurrentSelection));

      }
    }
    /// <summary>
    /// Resetting the window to -1 after the selection is set forces the next view update to rebuild
    /// the window from the selection. With no data source the selection starts at the first item.
    /// </summary>
    protected void OnDataSourceChanged()
    {
      if (Owner != null)
      {
          CurrentSelection = (Reverse && DataSource != null) ? DataSource.Count - 1 : 0;
          _selectionContext.WindowIndexStart = -1;
          _selectionContext.WindowIndexEnd = -1;
          UpdateDataView(true);
          UpdateArrows(ListItemSelectionDirection.None);
      }
    }
    /// <summary>
    /// Finds the position of a named visual item by exact string match through
    /// ArrayHelper.FindIndex; returns -1 when no item names are set.
    /// </summary>
    protected int GetVisualItemIndex(string itemName)
    {
      FindVisualItemByNameCondition cond = new FindVisualItemByNameCondition(itemName);

      if( _visualItems == null )
        return -1;

      return ArrayHelper.FindIndex<string>(_visualItems, cond.Predicate);
    }

    /// <summary>
    /// Updates selection index.
    /// </summary>
    /// <param name="direction">Selection direction. Pass <c>ListItemSelectionDirection.Down</c> or <c>ListItemSelectionDirection.Right</c>
    /// to increase current selected index; any other value decreases it. The index is kept within the data source bounds.</param>
    protected void UpdateSelectionIndex(ListItemSelectionDirection direction)
    {
      if (ListItemSelectionDirection.Down == direction || ListItemSelectionDirection.Right == direction )
      {
          CurrentSelection++;
      }
      else
      {
          CurrentSelection--;
      }
    }

    /// <summary>
    /// Clamps the selection into 0 to count - 1, using the data count, or the visual item count
    /// when there is no data source. With an empty data source the result is -1, which makes the
    /// selection invalid and makes UpdateDataView skip unforced redraws.
    /// </summary>
    protected void NormalizeSelection()
    {
      _selectionContext.CurrentSelection = (_selectionContext.CurrentSelection < 0 ? 0 : _selectionContext.CurrentSelection);

      if( _dataSource != null )
      {
        _selectionContext.CurrentSelection = (_selectionContext.CurrentSelection >= _dataSource.Count ? _dataSource.Count - 1 : _selectionContext.CurrentSelection);
      }
      else if( _visualItems != null )
      {
        _selectionContext.CurrentSelection = (_selectionContext.CurrentSelection >= _visualItems.Length ? _visualItems.Length - 1 : _selectionContext.CurrentSelection);
      }
    }

    /// <summary>
    /// hasPrev is true when the window starts after index 0, and hasNext when it ends before the
    /// last data item; with no data source hasNext is false. The up arrow's enabled state follows
    /// hasNext and the down arrow's follows hasPrev; Left or Down plays the up arrow's selected
    /// state, Right or Up the down arrow's, and no direction plays both normal. Example: 10 items
    /// and window 2..5 enable both arrows. A plain Exception is thrown when Owner is not a UIList.
    /// </summary>
    protected void UpdateArrows(ListItemSelectionDirection direction)
    {
      if( _visualItems != null && Owner != null )
      {
        UIList uiList = Owner as UIList;
        if (uiList == null )
        {
          throw new Exception();
        }

        int windowStartIndex = _selectionContext.WindowIndexStart;
        int windowEndIndex = _selectionContext.WindowIndexEnd;

        bool hasPrev = (windowStartIndex > 0);
        bool hasNext = (_dataSource != null && windowEndIndex < (_dataSource.Count - 1));

        string upArrowVisState = null;
        string downArrowVisState = null;

        if( ListItemSelectionDirection.Left == direction || ListItemSelectionDirection.Down == direction  )
        {
          upArrowVisState = (hasNext ? ArrowUpSelectedEnabled : ArrowUpSelectedDisabled);
          downArrowVisState = (hasPrev ? ArrowDownNormalEnabled : ArrowDownNormalDisabled);
        }
        else if (ListItemSelectionDirection.Right == direction || ListItemSelectionDirection.Up == direction)
        {
          upArrowVisState = (hasNext ? ArrowUpNormalEnabled : ArrowUpNormalDisabled);
          downArrowVisState = (hasPrev ? ArrowDownSelectedEnabled : ArrowDownSelectedDisabled);
        }
        else
        {
          upArrowVisState = (hasNext ? ArrowUpNormalEnabled : ArrowUpNormalDisabled);
          downArrowVisState = (hasPrev ? ArrowDownNormalEnabled : ArrowDownNormalDisabled);
        }


        // Each arrow is animated only when the UIList names it and a child with that name is
        // found.
        if (upArrowVisState != null && uiList.ArrowUpName != null )
        {
          UIElement arrow = GetListPart(uiList.ArrowUpName);
          if (arrow != null)
          {
            arrow.PlayAnimation(upArrowVisState, true);
          }
        }

        if (downArrowVisState != null && uiList.ArrowDownName != null )
        {
          UIElement arrow = GetListPart(uiList.ArrowDownName);
          if (arrow != null)
          {
            arrow.PlayAnimation(downArrowVisState, true);
          }
        }
      }
    }

    /// <summary>
    /// Looks up a named child of the owning UIList; null when no such child exists or it is not a
    /// UIElement, and an Exception when Owner is not a UIList.
    /// </summary>
    protected UIElement GetListPart(string partName)
    {
      UIList uiList = Owner as UIList;
      if (uiList == null )
      {
        throw new Exception();
      }

      return uiList.FindChildByName(partName) as UIElement;
    }

    /// <summary>
    /// Converts both selections to fractions of the data range, then to scroller frames; nothing
    /// happens when the owner has no child named ScrollerName.
    /// </summary>
    protected void UpdateScrollerPosition(int prevSelection, int currSelection)
    {
      if( Owner != null )
      {
        UIElement ownerElement = Owner as UIElement;
        if(ownerElement != null)
        {
          UIElement scrollerElement = ownerElement.FindChildByName(ScrollerName) as UIElement;
          if( scrollerElement != null )
          {
            double currentPercents = SelectionToPercents(currSelection);
            double prevPercents = SelectionToPercents(prevSelection);
            
            UpdateScrollerState(currentPercents, prevPercents);
          }
        }
      }
    }
    
    /// <summary>
    /// Names passed to PlayAnimation for the states of list items and arrows.
    /// </summary>
    const string ItemSelectedEnabled = "ItemSelectedEnabled";
    const string ItemSelectedDisabled = "ItemSelectedDisabled";
    const string ItemNormalEnabled = "ItemNormalEnabled";
    const string ItemNormalDisabled = "ItemNormalDisabled";
    const string ScrollerSelectedEnabled = "ScrollerSelectedEnabled";
    const string ScrollerSelectedDisabled = "ScrollerSelectedDisabled";
    const string ScrollerNormalEnabled = "ScrollerNormalEnabled";
    const string ScrollerNormalDisabled = "ScrollerNormalDisabled";
    const string ArrowUpSelectedEnabled = "ArrowUpSelectedEnabled";
    const string ArrowUpSelectedDisabled = "ArrowUpSelectedDisabled";
    const string ArrowUpNormalEnabled = "ArrowUpNormalEnabled";
    const string ArrowUpNormalDisabled = "ArrowUpNormalDisabled";
    const string ArrowDownSelectedEnabled = "ArrowDownSelectedEnabled";
    const string ArrowDownSelectedDisabled = "ArrowDownSelectedDisabled";
    const string ArrowDownNormalEnabled = "ArrowDownNormalEnabled";
    const string ArrowDownNormalDisabled = "ArrowDownNormalDisabled";

    /// <summary>
    /// Only the current frame is played; the previous frame is used only to check that both map
    /// onto the timeline. Keyframes are cloned once, tracked by KeyframesCloned, before the first
    /// play. Example: 5 items and selection 2 give 0.5, and a 9-frame timeline gives round(0.5 * 8)
    /// = frame 4.
    /// </summary>
    private void UpdateScrollerState(double currPercents, double prevPercents)
    {
      int currentFrame = PercentsToFrameIndex(currPercents);
      int prevFrame = PercentsToFrameIndex(prevPercents);
      
      if( currentFrame >= 0 && prevFrame >= 0 )
      {
        UIContainer ownerElement = Owner as UIContainer;
        UIContainer scrollerElement = ownerElement.FindChildByName(ScrollerName);

        if( scrollerElement.Timeline.KeyframesCloned == false )
          scrollerElement.Timeline.CloneKeyframes();
        
        scrollerElement.PlayAnimation(currentFrame, false);
      }
    }

    /// <summary>
    /// Gives the selection's place from the first item (0.0) to the last (1.0). For example,
    /// selection 9 of 10 gives 1.0; a single item or no data source gives 0.0.
    /// </summary>
    private double SelectionToPercents(int selection)
    {
      return (DataSource != null && DataSource.Count > 1) ? (double)selection / (double)(DataSource.Count - 1) : 0.0;
    }

    /// <summary>
    /// Maps a fraction onto frames 0 to N-1, as the progress bar does. For example, 0.9 with 3
    /// frames gives frame 2.
    /// </summary>
    private int PercentsToFrameIndex(double percents)
    {
      // The scroller is looked up again on each call; -1, returned when it has no timeline or no
      // frames, makes UpdateScrollerState leave it alone.
      UIContainer ownerElement = Owner as UIContainer;
      Fensavex.Framework.Animation.AnimationTimeline timeline =
          ownerElement.FindChildByName(ScrollerName).Timeline;
      if( timeline != null )
      {
        if( timeline.Frames != null && timeline.Frames.Length > 0 )
        {
          return (int)Math.Round(percents * (timeline.Frames.Length - 1));
        }
      }
      
      return -1;
    }

    #endregion //Behavior Methods and Properties

  #region Helper Classes
  /// <summary>
  /// Holds a name so its Predicate can be passed to ArrayHelper.FindIndex as a case-sensitive,
  /// ordinal string match.
  /// </summary>
  private class FindVisualItemByNameCondition
  {
    public FindVisualItemByNameCondition(string itemName)
    {
      _itemName = itemName;
    }

    public bool Predicate(string itemName)
    {
      return _itemName == itemName;
    }

    string _itemName;
  }

  /// <summary>
  /// Holds the selection and the inclusive window range, with -1 meaning unset; the properties
  /// store values without checks, and ListBehavior keeps them consistent.
  /// </summary>
  private class SelectionContext
  {
    public SelectionContext()
    {
      _windowIndexStart = -1;
      _windowIndexEnd = -1;
      _currentSelection = -1;
    }

    public int WindowIndexStart
    {
      get
      {
        return _windowIndexStart;
      }

      set
      {
        _windowIndexStart = value;
      }
    }
    public int WindowIndexEnd
    {
      get
      {
        return _windowIndexEnd;
      }

      set
      {
        _windowIndexEnd = value;
      }
    }
    public int CurrentSelection
    {
      get
      {
        return _currentSelection;
      }

      set
      {
        _currentSelection = value;
      }
    }

    /// <summary>
    /// Inclusive at both ends of the window.
    /// </summary>
    public bool IsSelectionInsideWindow
    {
      get
      {
        return ( CurrentSelection >= WindowIndexStart && CurrentSelection <= WindowIndexEnd);
      }
    }

    public bool IsSelectionOutsideFromLeft
    {
      get
      {
        return (CurrentSelection < WindowIndexStart );
      }
    }

    public bool IsSelectionOutsideFromRight
    {
      get
      {
        return (CurrentSelection > WindowIndexEnd);
      }
    }

    /// <summary>
    /// A selection of -1 is invalid, as set by the constructor or by NormalizeSelection on an empty
    /// data source.
    /// </summary>
    public bool IsSelectionValid
    {
      get
      {
        return (CurrentSelection >= 0);
      }
    }

    public bool IsWindowValid
    {
      get
      {
        return (WindowIndexStart >= 0 && WindowIndexEnd >= 0);
      }
    }

    private int _windowIndexStart;
    private int _windowIndexEnd;
    private int _currentSelection;
  }
  #endregion //Helper Classes
    #region IPropertyProvider Properties and Methods declaration
    /// <summary>
    /// String-keyed access that goes through the property setters, so the same redraw and event
    /// logic runs. The value must box the exact type (an ArrayList or an int) or the cast throws
    /// InvalidCastException; unknown names throw InvalidOperationException.
    /// </summary>
    public virtual void SetProperty(string propName, object propValue)
    {
      switch( propName )
      {
        case "DataSource":
        {
          DataSource = (ArrayList) propValue;
          break;
        }
        
        case "CurrentSelection":
        {
          CurrentSelection = (int) propValue;
          break;
        }
    
        default:
        {
          throw new InvalidOperationException();
        }
      }
    }


    /// <summary>
    /// Returns the current values by name; CurrentSelection comes back as a boxed int, and unknown
    /// names throw InvalidOperationException.
    /// </summary>
    public virtual object GetProperty(string propName)
    {
      switch( propName )
      {
        case "DataSource":
        {
          return DataSource;
        }
        
        case "CurrentSelection":
        {
          return CurrentSelection;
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
