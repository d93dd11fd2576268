/*
 * Declares the callbacks a list behavior gets when its item names, scroller, arrows, layout or
 * selection change. It also exposes the data source, the visible window bounds and the current
 * selection. ListItemSelectionDirection records which way a selection moved.
 */
using System.Collections;
using Fensavex.Framework.UI.Elements;

namespace Fensavex.Framework.UI.Behaviors
{
    public interface IListHandler
    {
        void OnItemNamesChanged(string[] newItemNames);
        void OnScrollerNameChanged(string newName);
        void OnArrowDownNameChanged(string newName);
        void OnArrowUpNameChanged(string newName);
        void OnListTypeChanged(UIListType newListType);
        void OnItemSelectionChanged(string newItemName, string oldItemName, ListItemSelectionDirection direction);
        /// <summary>
        /// Unlike the other callbacks, a page change returns an int.
        /// </summary>
        int OnPageChanged(int newPageNumber);
        void OnResetValue(int newValue);

        ArrayList DataSource { get; set; }
        int WindowIndexStart { get; }
        int WindowIndexEnd { get; }
        int CurrentSelection { get; set; }
        bool Reverse { get; set; }
    }

    public enum ListItemSelectionDirection
    {
        None,
        Left,
        Right,
        Up,
        Down
    }
}
