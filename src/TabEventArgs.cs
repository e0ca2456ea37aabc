using System;
using System.ComponentModel;

namespace EvroVio.UI
{
	#region TabContainerChangedEventArgs class
	/// <summary>
	/// Class used to group various properties of a TabContainerChangedEventArgs instance.
	/// </summary>
	public class TabContainerChangedEventArgs : EventArgs
	{
		ITabContainer _Container;

		/// <summary>
		/// Returns this container
		/// </summary>
		public ITabContainer Container { get { return _Container; } }

		/// <summary>
		/// Creates a new instance of the TabContainerChangedEventArgs class.
		/// </summary>
		public TabContainerChangedEventArgs(ITabContainer container)
		{
			_Container = container;
		}
	}
	#endregion

	#region TabSelectionChangedEventArgs class
	/// <summary>
	/// Class used to group various properties of a TabSelectionChangedEventArgs class
	/// </summary>
	public class TabSelectionChangedEventArgs : EventArgs
	{
		ITab _OldSelection;

		/// <summary>
		/// Returns the previously selection tab (if any)
		/// </summary>
		public ITab OldSelection { get { return _OldSelection; } }

		/// <summary>
		/// Creates a new instance of TabSelectionChangedEventArgs.
		/// </summary>
		public TabSelectionChangedEventArgs(ITab oldSelection)
		{
			_OldSelection = oldSelection;
		}
	}
	#endregion

	#region TabListChangedEventArgs class
	/// <summary>
	/// Class used to group various properties of a TabListChangedEventArgs instance.
	/// </summary>
	public class TabListChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Lets listeners skip work the change does not need, e.g. a selection change does not
		/// relayout the tabs themselves.
		/// </summary>
		TabListChangedReason _Reason;
		ITab _Tab;
		/// <summary>
		/// Position of the added or removed tab, or -1 when the reason has no position.
		/// </summary>
		int _Index;

		/// <summary>
		/// Returns the reason for the event firing.
		/// </summary>
		/// <remarks>
		/// A listener may react differently depending on the reason for the
		/// event (ie. some events may invalidate the layout/rendering, while others do not.
		/// 
		/// For example, let's say that the user changes the selected tab.  This will cause
		/// a repaint/relayout of the content and the panel, but does *not* require a repaint/relayout
		/// of the tabs (since the tab at the index has not changed, just the currently selected tab).
		/// </remarks>
		public TabListChangedReason Reason { get { return _Reason; } }

		/// <summary>
		/// Returns the tab associated with this event.
		/// </summary>
		/// <remarks>
		/// Useful for ReasonType.SelectionChanged event, allowing listeners to determine
		/// what the tab is they did or did not receive (ie. tab added or removed).
		/// </remarks>
		public ITab Tab { get { return _Tab; } }

		/// <summary>
		/// Returns the index of the tab being added or removed (or -1 if not relevant).
		/// </summary>
		public int Index { get { return _Index; } }

		/// <summary>
		/// Creates a new instance of the TabListChangedEventArgs class.
		/// </summary>
		public TabListChangedEventArgs(TabListChangedReason reason, ITab tab, int index)
		{
			_Reason = reason;
			_Tab = tab;
			_Index = index;
		}
	}
	#endregion

	#region TabClosingEventArgs class
	/// <summary>
	/// Class used to group various properties of a TabClosingEventArgs instance.
	/// </summary>
	public class TabClosingEventArgs : EventArgs
	{
		ITab _Tab;
		/// <summary>
		/// Starts false; a handler sets it to keep the tab open.
		/// </summary>
		bool _Cancel;

		/// <summary>
		/// Returns the tab firing the event.
		/// </summary>
		public ITab Tab { get { return _Tab; } }

		/// <summary>
		/// Get or set whether the event should be cancelled.
		/// </summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}

		/// <summary>
		/// Creates a new instance of the TabClosingEventArgs class.
		/// </summary>
		public TabClosingEventArgs(ITab tab)
		{
			_Tab = tab;
			_Cancel = false;
		}
	}
	#endregion

	#region TabClosedEventArgs class
	/// <summary>
	/// Class used to group various properties of a TabClosedEventArgs instance.
	/// </summary>
	public class TabClosedEventArgs : EventArgs
	{
		ITab _Tab;

		/// <summary>
		/// Returns the tab firing the event.
		/// </summary>
		public ITab Tab { get { return _Tab; } }

		/// <summary>
		/// Creates a new instance of the TabClosedEventArgs class.
		/// </summary>
		public TabClosedEventArgs(ITab tab)
		{
			_Tab = tab;
		}
	}
	#endregion
}
