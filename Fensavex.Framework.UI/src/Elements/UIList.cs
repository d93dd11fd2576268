/*
 * Configures a list element whose list behaviour lives in an attached IListHandler component. Each
 * setter stores its value and forwards it to the first handler found among the element's
 * components. Selection and window indices are not stored here; they are read from or written to
 * that handler, with -1 returned when none is attached. Focus changes reach the handler through
 * OnItemSelectionChanged, which turns the navigation context into a direction. SetProperty and
 * GetProperty map string names onto these members and pass unknown names to the base element.
 */
using System.Collections;
using Fensavex.Framework.UI.Behaviors;
using Fensavex.Framework.UI.Base;
using GarageGames.Torque.Core;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;

namespace Fensavex.Framework.UI.Elements
{
	public class UIList : UIElement
	{
		/// <summary>
		/// These values are kept even when no handler is attached, so the getters return the last
		/// value set rather than asking the handler.
		/// </summary>
		string[] _itemNames;
		string _scrollerName;
		string _arrowUpName;
		string _arrowDownName;
		UIListType _listType;
		bool _reverse;

		public UIList() : base()
		{
			_itemNames = null;
			_scrollerName = null;
			_arrowDownName = null;
			_arrowUpName = null;
			_listType = UIListType.Vertical;
			_reverse = false;
		}

		/// <summary>
		/// Only the first IListHandler component receives the list; with no handler attached the
		/// call does nothing.
		/// </summary>
		public void SetDataSource(ArrayList dataSource) 
		{
			foreach (TorqueComponent component in Components)
			{
				IListHandler handler = component as IListHandler;
				if (handler != null)
				{
					handler.DataSource = dataSource;
					break;
				}
			}
		}

		/// <summary>
		/// The selection is set through the handler first, so by the time OnResetValue runs the new
		/// selection is already in place.
		/// </summary>
		public void Reset(int value)
		{
			CurrentSelection = value;

			foreach (TorqueComponent component in Components)
			{
				IListHandler handler = component as IListHandler;
				if (handler != null)
				{
					handler.OnResetValue(value);
					break;
				}
			}
		}

		public string[] ItemNames
		{
			get
			{
				return _itemNames;
			}
			set
			{
				_itemNames = value;
				foreach (TorqueComponent component in Components)
				{
					IListHandler upDownHandler = component as IListHandler;
					if (upDownHandler != null)
					{
						upDownHandler.OnItemNamesChanged(_itemNames);
						break;
					}
				}
			}
		}

		public string ScrollerName
		{
			get 
			{
				return _scrollerName;
			}
			set 
			{
				_scrollerName = value;
				foreach (TorqueComponent component in Components)
				{
					IListHandler upDownHandler = component as IListHandler;
					if (upDownHandler != null)
					{
						upDownHandler.OnScrollerNameChanged(_scrollerName);
						break;
					}
				}
			}
		}

		public string ArrowUpName
		{
			get 
			{
				return _arrowUpName;
			}
			set
			{
				_arrowUpName = value;
				foreach (TorqueComponent component in Components)
				{
					IListHandler upDownHandler = component as IListHandler;
					if (upDownHandler != null)
					{
						upDownHandler.OnArrowUpNameChanged(_arrowUpName);
						break;
					}
				}
			}
		}

		public string ArrowDownName
		{
			get 
			{
				return _arrowDownName;
			}
			set
			{
				_arrowDownName = value;
				foreach (TorqueComponent component in Components)
				{
					IListHandler upDownHandler = component as IListHandler;
					if (upDownHandler != null)
					{
						upDownHandler.OnArrowDownNameChanged(_arrowDownName);
						break;
					}
				}
			}
		}

		public UIListType ListType
		{
			get 
			{
				return _listType;
			}
			set 
			{
				_listType = value;
				foreach (TorqueComponent component in Components)
				{
					IListHandler upDownHandler = component as IListHandler;
					if (upDownHandler != null)
					{
						upDownHandler.OnListTypeChanged(_listType);
						break;
					}
				}
			}
		}

		public bool Reverse
		{
			get
			{
				return _reverse;
			}
			// This loop has no break, unlike the other setters, so every IListHandler component
			// receives the flag, not just the first.
			set 
			{
				_reverse = value;
				foreach (TorqueComponent component in Components)
				{
					IListHandler upDownHandler = component as IListHandler;
					if (upDownHandler != null)
					{
						upDownHandler.Reverse = value;
					}
				}
			}
		}

		public int CurrentSelection
		{
			// -1 means no IListHandler component is attached.
			get
			{
				foreach (TorqueComponent component in Components)
				{
					IListHandler handler = component as IListHandler;
					if (handler != null)
					{
						return handler.CurrentSelection;
					}
				}
				return -1;
			}
			set
			{
				foreach (TorqueComponent component in Components)
				{
					IListHandler handler = component as IListHandler;
					if (handler != null)
					{
						handler.CurrentSelection = value;
						break;
					}
				}
			}
		}

		// enables list box scrolling
		public int WindowIndexStart
		{
			// Like WindowIndexEnd below, this returns the handler's value, or -1 when no handler
			// is attached.
			get
			{
				foreach (TorqueComponent component in Components)
				{
					IListHandler handler = component as IListHandler;
					if (handler != null)
					{
						return handler.WindowIndexStart;
					}
				}
				return -1;
			}
		}

		public int WindowIndexEnd
		{
			get
			{
				foreach (TorqueComponent component in Components)
				{
					IListHandler handler = component as IListHandler;
					if (handler != null)
					{
						return handler.WindowIndexEnd;
					}
				}
				return -1;
			}
		}

		public void OnItemSelectionChanged(
			UIListItem newItem, 
			UIListItem prevItem,
			ChangeFocusContext changeContext)
		{
			// Only item names are passed on, with null standing for a missing item.
			ListItemSelectionDirection direction = GetDirection(newItem, prevItem, changeContext);
			foreach (TorqueComponent component in Components)
			{
				IListHandler handler = component as IListHandler;
				if (handler != null)
				{
					handler.OnItemSelectionChanged(
						newItem != null ? newItem.Name : null,
						prevItem != null ? prevItem.Name : null,
						direction
					);
					break;
				}
			}
		}

		ListItemSelectionDirection GetDirection(UIListItem newItem, UIListItem prevItem, ChangeFocusContext changeContext)
		{
			// Horizontal lists map NavLeft to Left and any other context to Right; vertical lists
			// map NavDown to Down and any other context to Up. For example, NavUp on a vertical
			// list gives Up, and NavDown on a horizontal list gives Right.
			ListItemSelectionDirection dir = ListItemSelectionDirection.Down;

			if (UIListType.Horizontal == _listType)
				dir = (changeContext == ChangeFocusContext.NavLeft)
					? ListItemSelectionDirection.Left
					: ListItemSelectionDirection.Right;
			else
				dir = (changeContext == ChangeFocusContext.NavDown)
					? ListItemSelectionDirection.Down
					: ListItemSelectionDirection.Up;

			// If either item is null, such as on a first selection with no previous item, the
			// result is None whatever the context.
			if ((null == prevItem) || (null == newItem))
				return ListItemSelectionDirection.None;

			return dir;
		}

		public override void SetProperty(string propName, object propValue)
		{
			// A value of the wrong type for a known name throws InvalidCastException from the
			// cast. Reverse is not among these names, so it falls through to the base element.
			switch(propName)
			{
				case "ItemNames":
					this.ItemNames = (string[])propValue;
				break;
				case "ScrollerName":
					this.ScrollerName = (string)propValue;
				break;
				case "ArrowUpName":
					this.ArrowUpName = (string)propValue;
				break;
				case "ArrowDownName":
					this.ArrowDownName = (string)propValue;
				break;
				case "ListType":
					this.ListType = (UIListType)propValue;
				break;
				case "CurrentSelection":
					this.CurrentSelection = (int)propValue;
				break;
				default:
					base.SetProperty(propName, propValue);
				break;
			}
		}

		/// <summary>
		/// CurrentSelection is read live from the handler and comes back boxed, so it is -1 when no
		/// handler is attached.
		/// </summary>
		public override object GetProperty(string propName)
		{
			switch(propName)
			{
				case "ItemNames":
					return this.ItemNames;
				case "ScrollerName":
					return this.ScrollerName;
				case "ArrowUpName":
					return this.ArrowUpName;
				case "ArrowDownName":
					return this.ArrowDownName;
				case "ListType":
					return this.ListType;
				case "CurrentSelection":
					return this.CurrentSelection;
				default:
					return base.GetProperty(propName);
			}
		}
	}
}
