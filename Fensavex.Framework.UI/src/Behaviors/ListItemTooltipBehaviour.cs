/*
 * Sets the text of a named tooltip element in the owning list's scene to a localized string picked
 * by the item index carried in a list-item tooltip event. The constructor subscribes OnShowTooltip
 * to that event, and FensavexDispose removes the subscription before the base cleanup runs. The
 * tooltip element name and the array of string IDs arrive through SetProperty. The window index
 * getters forward to the first entry of Components that implements IListHandler, and the other
 * list callbacks do nothing.
 */
using System;
using System.Collections;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using GarageGames.Torque.Core;

namespace Fensavex.Framework.UI.Behaviors
{
    public class ListItemTooltipBehaviour : CodeBehindComponent, IListHandler, IPropertyProvider
    {
        /// <summary>
        /// Localization string IDs, one per list item; the event's Selection indexes into this
        /// array.
        /// </summary>
        private string[] _tooltipDataSource;
        /// <summary>
        /// Child name looked up with FindChildByName in the list's parent scene to find the element
        /// whose Text is set.
        /// </summary>
        private string   _tooltipPath;

        public string[] TooltipDataSource
        { 
            get { return _tooltipDataSource; } 
            set { _tooltipDataSource = value; } 
        }

        public string TooltipPath
        {
            get { return _tooltipPath; }
            set { _tooltipPath = value; }
        }

        /// <summary>
        /// Acts only when the owner is a focused UIList that is also the event's target, and only
        /// when both the localization and scene manager services are found. A selection outside the
        /// ID array leaves the tooltip text unchanged: with three IDs, selection 2 uses the third
        /// ID, while selection 3 or -1 does nothing.
        /// </summary>
        protected void OnShowTooltip(EventID eventID, object Sender, EventComponentArgs args)
        {
            var tooltipArgs = args as ShowListItemTooltipArgs;
            var list = Owner as UIList;
            var owner = Owner as UIContainer;

            // list and owner are the same Owner cast two ways, so this compares the event target
            // with the list itself.
            if (list != null && list.Focused && owner == tooltipArgs.Target)
            {
                var localizationSvc = GameServiceHelper.GetService(typeof(ILocalizationService)) as ILocalizationService;
                var sceneManager = GameServiceHelper.GetService(typeof(ISceneManager)) as ISceneManager;

                if (localizationSvc != null && sceneManager != null)
                {
                    // The tooltip is searched only in the list's direct parent, which is expected
                    // to be the scene.
                    UIScene scene = list.Parent as UIScene;
                    UIContainer tooltip = scene.FindChildByName(_tooltipPath);

                    if (tooltip != null && tooltipArgs.Selection >= 0 && tooltipArgs.Selection < _tooltipDataSource.Length)
                    {
                        tooltip.Text = localizationSvc.GetStringByID(_tooltipDataSource[tooltipArgs.Selection]);
                    }
                }
            }
        }

        /// <summary>
        /// The subscription lives as long as this component; FensavexDispose must run to remove it.
        /// </summary>
        public ListItemTooltipBehaviour()
            : base()
        {
            _tooltipDataSource = null;
            _tooltipPath = null;

            var eventService = GameServiceHelper.GetService(typeof(IEventService)) as IEventService;
            eventService.Subscribe(UILibEvents.ListItem_ShowTooltip,
                this, new EventDelegate(OnShowTooltip));
        }

        /// <summary>
        /// Removes the tooltip subscription first; the base call then unsubscribes this object from
        /// every event and clears its event helper categories.
        /// </summary>
        public override void FensavexDispose()
        {
            var eventService = GameServiceHelper.GetService(typeof(IEventService)) as IEventService;
            eventService.Unsubscribe(UILibEvents.ListItem_ShowTooltip, this);

            base.FensavexDispose();
        }

        #region IDataSourceListProvider Members

        public void OnItemSelectionChanged(string newItemName, string oldItemName, ListItemSelectionDirection direction)
        {
        }

        #endregion IDataSourceListProvider Members

        #region IXmlListProvider Members

        public void OnItemNamesChanged(string[] newItemNames)
        {
        }

        public void OnScrollerNameChanged(string newName)
        {
        }

        public void OnArrowDownNameChanged(string newName)
        {
        }

        public void OnArrowUpNameChanged(string newName)
        {
        }

        public void OnListTypeChanged(UIListType newListType)
        {
        }

        #endregion IXmlListProvider Members

        #region IListHandler Members

        public System.Collections.ArrayList DataSource { get; set; }

        /// <summary>
        /// Returns -1 when no component in Components implements IListHandler.
        /// </summary>
        public int WindowIndexStart
        {
            get
            {
                foreach (var component in Components)
                {
                    IListHandler listProvider = component as IListHandler;
                    if (listProvider != null)
                    {
                        return listProvider.WindowIndexStart;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Same lookup as WindowIndexStart: the first IListHandler component decides, and -1 means
        /// none was found.
        /// </summary>
        public int WindowIndexEnd
        {
            get
            {
                foreach (var component in Components)
                {
                    IListHandler listProvider = component as IListHandler;
                    if (listProvider != null)
                    {
                        return listProvider.WindowIndexEnd;
                    }
                }

                return -1;
            }
        }

        public int CurrentSelection { get; set; }

        public bool Reverse { get; set; }

        public string ScrollerName { get; set; }

        /// <summary>
        /// Returns 0 for any page number.
        /// </summary>
        public int OnPageChanged(int newPageNumber)
        {
            return 0;
        }

        public void OnResetValue(int newValue)
        {
        }

        #endregion IListHandler Members

        #region IPropertyProvider Members

        /// <summary>
        /// Only four names are accepted and any other throws InvalidOperationException. Values are
        /// cast directly, so a value of the wrong type throws InvalidCastException; for example,
        /// "CurrentSelection" needs a boxed int such as 3.
        /// </summary>
        public void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "TooltipDataSource":
                    TooltipDataSource = (string[])propValue;
                    break;
                case "TooltipPath":
                    TooltipPath = (string)propValue;
                    break;
                case "DataSource":
                    DataSource = (ArrayList)propValue;
                    break;

                case "CurrentSelection":
                    CurrentSelection = (int)propValue;
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Accepts the same four names as SetProperty, throws on any other, and returns
        /// CurrentSelection boxed.
        /// </summary>
        public object GetProperty(string propName)
        {
            switch (propName)
            {
                case "TooltipDataSource":
                    return TooltipDataSource;
                case "TooltipPath":
                    return TooltipPath;
                case "DataSource":
                    return DataSource;

                case "CurrentSelection":
                    return CurrentSelection;

                default:
                    throw new InvalidOperationException();
            }
        }

        #endregion IPropertyProvider Members
    }
}
