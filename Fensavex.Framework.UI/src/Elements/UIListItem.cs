/*
 * Provides a list entry that reports each focus gain to its parent UIList. Focus moves requested
 * through TryChangeFocus never hand focus to a control that is not renderable. IsSelected is a
 * stored flag exposed through the property serializer.
 */
using Fensavex.Framework.UI.Base;

namespace Fensavex.Framework.UI.Elements
{
    /// <summary>
    /// An item class for use in a UIList
    /// </summary>
    public class UIListItem : UIElement
    {
        public UIListItem()
        {
            _isSelected = false;
        }

        /// <summary>
        /// On gaining focus, the parent list is told which item now has focus and which control
        /// focus came from. The source is null when it is not a UIListItem. The list is told before
        /// the base focus handling runs.
        /// </summary>
        public override bool OnFocusChanged(UIControl focusChanger, bool newFocus, ChangeFocusContext changeContext)
        {
            if (newFocus)
            {
                UIList list = Parent as UIList;
                if (list != null)
                {
                    list.OnItemSelectionChanged(this, focusChanger as UIListItem, changeContext);
                }
            }
            return base.OnFocusChanged(focusChanger, newFocus, changeContext);
        }

        /// <summary>
        /// This is a plain flag; the focus code in this class does not set it.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        /// <summary>
        /// With a renderable target, this item loses focus first and the target then gains it, with
        /// this item as the changer. With a hidden target, the item loses and regains its own
        /// focus, so the parent list receives a selection change from this item to itself. True is
        /// returned in both cases; false is returned only when input is not allowed or there is no
        /// target.
        /// </summary>
        protected override bool TryChangeFocus(UIControl nextControl, ChangeFocusContext changeContext)
        {
            if (CanProcessInput() && nextControl != null)
            {
                if (nextControl.Renderable)
                {
                    OnFocusChanged(nextControl, false, changeContext);
                    nextControl.OnFocusChanged(this, true, changeContext);
                }
                else
                {
                    OnFocusChanged(this, false, changeContext);
                    OnFocusChanged(this, true, changeContext);
                }
                return true;
            }
            return false;
        }

        #region Properties

        /// <summary>
        /// IsSelected must be a boxed bool; other names go to the base class.
        /// </summary>
        public override void SetProperty(string propName, object propValue)
        {
            if (propName == "IsSelected")
            {
                this.IsSelected = (bool)propValue;
            }
            else
            {
                base.SetProperty(propName, propValue);
            }
        }

        public override object GetProperty(string propName)
        {
            object propValue = null;
            if (propName == "IsSelected")
            {
                propValue = this.IsSelected;
            }
            else
            {
                propValue = base.GetProperty(propName);
            }

            return propValue;
        }

        #endregion

        private bool _isSelected;        
    }
}
