using System;


using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using EvroVio.Collections;

namespace EvroVio.UI.Docking {
	/// <summary>
	/// An implementation of <see cref="ITabContainer"/>.
	/// </summary>
	[DesignerCategory("Code")]
	public class TabContainer : ITabContainer {
		/// <summary>
		/// Whether or not to display the tab history in the component's menu.
		/// </summary>
		private bool _UseTabHistory;

		/// <summary>
		/// The internal storage for the <see cref="Tabs"/> property.
		/// </summary>
		private List<ITab> _Contents;

		/// <summary>
		/// The storage for a read-only wrapper around <see cref="_Contents"/>.
		/// </summary>
		private TabCollection _ReadContents;

		/// <summary>
		/// Backing storage for the <see cref="SelectedTab"/> property.
		/// </summary>
		private ITab _SelectedTab;

		/// <summary>
		/// Backing storage for the <see cref="LastSelectedTab"/> property.
		/// </summary>
		private ITab _LastContent;

		

		/// <summary>
		/// The internal event handler for the <see cref="SelectionChanged"/> event.
		/// </summary>
		private event TabSelectionChangedEventHandler _SelectionChanged;

		/// <summary>
		/// The internal event handler for the <see cref="ListChanged"/> event.
		/// </summary>
		private event TabListChangedEventHandler _ListChanged;

		/// <summary>
		/// Triggered when the the <see cref="SelectedTab"/> property changes.
		/// </summary>
		public event TabSelectionChangedEventHandler SelectionChanged {
			add {
				_SelectionChanged += value;
			}
			remove {
				_SelectionChanged -= value;
			}
		}

		/// <summary>
		/// Triggered when the <see cref="Tabs"/> property's collection changes.
		/// </summary>
		public event TabListChangedEventHandler ListChanged {
			add {
				_ListChanged += value;
			}
			remove {
				_ListChanged -= value;
			}
		}

		/// <summary>
		/// Whether or not to display the tab history in the UI.
		/// </summary>
		public bool UseTabHistory {
			get {
				return _UseTabHistory;
			}
			set {
				_UseTabHistory = value;
			}
		}

		/// <summary>
		/// The total number of tabs in the container.
		/// </summary>
		public int TabCount {
			get {
				return _Contents.Count;
			}
		}

		/// <summary>
		/// The number of visible tabs in the container.
		/// </summary>
		public int VisibleTabCount {
			get {
				// Builds a fresh list on every call, so the cost grows with the number of tabs.
				return GetAllVisibleTabs().Count;
			}
		}

		/// <summary>
		/// A collection of tabs in the container.
		/// </summary>
		public ITabCollection Tabs {
			get {
				return _ReadContents;
			}
		}

		/// <summary>
		/// The selected tab.
		/// </summary>
		/// <remarks>
		/// If the <see cref="TabCount"/> is greater than <c>0</c>, this property
		/// will return a non-null value.
		/// </remarks>
		public ITab SelectedTab {
			get {
				return _SelectedTab;
			}
			set {
				if(_SelectedTab != value) {
					// Only null or a tab already in the container is accepted; any other value is
					// ignored without an error.
					if(value == null || _Contents.Contains(value)) {
						ITab oldContent = _SelectedTab;
						// The field is set before either page is touched, so a page whose Selected
						// setter writes back to SelectedTab finds the value unchanged and returns
						// at once.
						_SelectedTab = value;
						_LastContent = oldContent;

						// update both tab's pages TO AVOID recursion

						if(oldContent != null) {
							ITabPage page = oldContent.Page;
							if(page != null) {
								page.Selected = false;
							}
						}

						// Handlers run after the old page is deselected but before the new page is
						// selected, and SelectedTab already returns the new tab.
						OnSelectionChanged(new TabSelectionChangedEventArgs(oldContent));

						if(SelectedTab != null) {
							ITabPage page = SelectedTab.Page;
							if(page != null) {
								page.Selected = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The last selected tab.
		/// </summary>
		public ITab LastSelectedTab {
			get {
				return _LastContent;
			}
		}

		/// <summary>
		/// Returns the tab at the specified index.
		/// </summary>
		public ITab this[int index] {
			get {
				return _ReadContents[index];
			}
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="TabContainer"/> class.
		/// </summary>
		public TabContainer() {
			_UseTabHistory = true;

			_Contents = new List<ITab>();
			// ReadOnlyCollection wraps the list rather than copying it, so Tabs always reflects
			// later changes to _Contents.
			_ReadContents = new TabCollection(_Contents);
			_SelectedTab = null;
			_LastContent = null;
		}

		/// <summary>
		/// Returns a boolean value indicating whether the <see cref="TabContainer"/> contains the specified tab.
		/// </summary>
		/// <param name="tab">The tab to check for.</param>
		/// <returns>A boolean value indicating whether the <see cref="TabContainer"/> contains the specified tab.</returns>
		public bool ContainsTab(ITab tab) {
			return _Contents.Contains(tab);
		}

		/// <summary>
		/// Returns the index of the specified tab.
		/// </summary>
		/// <param name="tab">The tab to search for.</param>
		/// <returns>The specified tab's index, or <c>-1</c> if the tab was not found.</returns>
		public int IndexOfTab(ITab tab) {
			return _Contents.IndexOf(tab);
		}

		/// <summary>
		/// Returns the first visible tab, or null if no visible tab was found.
		/// </summary>
		/// <returns>The first visible tab, or null if no visible tab was found.</returns>
		public ITab GetFirstVisibleTab() {
			for(int i = TabCount, j = 0; j < i; j++) {
				ITab tab = _Contents[j];
				if(tab.Visible) {
					return tab;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the last visible tab, or null if no visible tab was found.
		/// </summary>
		/// <returns>The last visible tab, or null if no visible tab was found.</returns>
		public ITab GetLastVisibleTab() {
			for(int i = TabCount - 1; i > -1; i--) {
				ITab tab = _Contents[i];
				if(tab.Visible) {
					return tab;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a collection of all visible tabs.
		/// </summary>
		public ITabCollection GetAllVisibleTabs() {
			int c = TabCount;
			List<ITab> visibleTabs = new List<ITab>(c);
			for(int i = 0; i < c; i++) {
				ITab tab = _Contents[i];
				if(tab.Visible) {
					visibleTabs.Add(tab);
				}
			}
			return new TabCollection(visibleTabs);
		}

		/// <summary>
		/// Selects the nearest <see cref="ITab"/> near the specified tab.
		/// </summary>
		/// <param name="tab">The tab to find the closest content to.</param>
		public void SelectNearestTab(ITab tab) {
			// With no tab given, the last selected tab is preferred if it is still visible.
			if(tab == null && _LastContent != null && _LastContent.Visible) {
				SelectedTab = _LastContent;
				return;
			}

			SelectedTab = GetNearestTab(tab);
		}

		/// <summary>
		/// Returns the <see cref="ITab"/> closest to the specified <see cref="ITab"/>.
		/// </summary>
		/// <param name="tab">The content to find the closest content to.</param>
		/// <returns>An <see cref="ITab"/>, or undefined.</returns>
		protected ITab GetNearestTab(ITab tab) {
			return GetNearestTabAtIndex(_Contents.IndexOf(tab));
		}

		/// <summary>
		/// Returns the <see cref="ITab"/> closest to the <see cref="ITab"/>
		/// at the specified index.
		/// </summary>
		/// <param name="index">The index of the content to find the closest
		/// content to.</param>
		/// <returns>An <see cref="ITab"/>, or undefined.</returns>
		protected ITab GetNearestTabAtIndex(int index) {
			int c = TabCount;

			// A negative index counts back from the end: with 5 tabs, -1 becomes 4. IndexOf
			// returning -1 for an unknown tab therefore starts the search from the last tab.
			if(index < 0) {
				if(index <= -c) {
					index = 1;
				} else {
					index = c + index;
				}
			}

			int j = index;
			ITab nearest = null;

			//Try to get the tab before the current tab
			while((j = j - 1) > -1) {
				ITab tab = _Contents[j];

				if(tab.Visible) {
					nearest = tab;
					break;
				}
			}

			//Failed, get the tab after the current tab
			if(nearest == null) {
				// Returns null when no other tab is visible.
				while((index = index + 1) < c) {
					ITab tab = _Contents[index];

					if(tab.Visible) {
						nearest = tab;
						break;
					}
				}
			}

			return nearest;
		}

		/// <summary>
		/// Moves the specified <see cref="ITab"/> in the collection.
		/// </summary>
		/// <param name="tab">The tab to move.</param>
		/// <param name="newIndex">The new index of the tab.</param>
		/// <returns>A value indicating whether the tab was moved.</returns>
		public bool MoveTab(ITab tab, int newIndex) {
			//Adjust the range
			if(newIndex >= _Contents.Count) {
				// Too-large indexes go to the last slot: with 3 tabs, 7 becomes 2.
				newIndex = _Contents.Count - 1;
			} else if(newIndex < 0) {
				// A negative index counts from the end: with 3 tabs, -1 becomes 2.
				newIndex = _Contents.Count + newIndex;
			}

			int oldIndex = _Contents.IndexOf(tab);
			if(oldIndex > -1 && oldIndex != newIndex) {
				// The tab is removed before it is inserted, so newIndex is its position in the
				// list after the move.
				_Contents.RemoveAt(oldIndex);
				_Contents.Insert(newIndex, tab);

				// The event carries the old index; the new one can be read from the list.
				OnListChanged(new TabListChangedEventArgs(TabListChangedReason.TabMoved, tab, oldIndex));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adds the specified <see cref="ITab"/> to the end of the collection.
		/// </summary>
		/// <param name="tab">The tab to add.</param>
		public void AddTab(ITab tab) {
			// A tab is never stored twice; adding one already present moves it to the end instead.
			int index = _Contents.IndexOf(tab);
			if(index < 0) {
				_Contents.Add(tab);

				OnListChanged(new TabListChangedEventArgs(TabListChangedReason.TabAdded, tab, -1));
				tab.OnContainerChanged(new TabContainerChangedEventArgs(this));

				// The first tab added becomes selected, which keeps SelectedTab non-null while
				// tabs exist.
				if(_Contents.Count == 1) {
					SelectedTab = tab;
				}
			} else {
				// Count is clamped by MoveTab to the last index.
				MoveTab(tab, _Contents.Count);
			}
		}

		/// <summary>
		/// Inserts the specified <see cref="ITab"/> at the specified index.
		/// </summary>
		/// <param name="tab">The tab to insert.</param>
		/// <param name="index">The index to insert the tab at.</param>
		public void InsertTab(ITab tab, int index) {
			int oldIndex = _Contents.IndexOf(tab);
			if(oldIndex < 0) {
				// An index at or past the end goes through AddTab, so the add event and the
				// first-tab selection come from there.
				if(index >= _Contents.Count) {
					AddTab(tab);
				} else {
					_Contents.Insert(index, tab);

					OnListChanged(new TabListChangedEventArgs(TabListChangedReason.TabAdded, tab, -1));
					tab.OnContainerChanged(new TabContainerChangedEventArgs(this));
				}
			} else if(oldIndex != index) {
				// A tab already present is moved instead of inserted a second time.
				MoveTab(tab, index);
			}
		}

		/// <summary>
		/// Removes the specified <see cref="ITab"/> from the collection.
		/// </summary>
		/// <param name="tab">The tab to remove.</param>
		/// <returns>The value <see langword="true"/> if the tab was removed; otherwise
		/// <see langword="false"/>.</returns>
		public bool RemoveTab(ITab tab) {
			int index = _Contents.IndexOf(tab);
			if(index > -1) {
				//Only update the content if the 
				//item is focused to prevent flickering
				if(tab == SelectedTab) {
					// The nearest tab is found before removal, because the index refers to the
					// list as it stands now.
					ITab nearest = GetNearestTabAtIndex(index);

					//Remove before updating the selection
					_Contents.RemoveAt(index);
					OnListChanged(new TabListChangedEventArgs(TabListChangedReason.TabRemoved, tab, index));
					tab.OnContainerChanged(new TabContainerChangedEventArgs(null));

					// Selection changes only after the tab is gone, so handlers see the final
					// list; this is null if no other tab is visible.
					SelectedTab = nearest;
				} else {
					// A tab that is not selected leaves the selection as it is.
					_Contents.RemoveAt(index);
					OnListChanged(new TabListChangedEventArgs(TabListChangedReason.TabRemoved, tab, index));
					tab.OnContainerChanged(new TabContainerChangedEventArgs(null));
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves the specified <see cref="ITab"/> within the visible tabs to the specified visible index.
		/// </summary>
		/// <param name="tab">The tab to move.</param>
		/// <param name="newIndex">The new index within the visible tabs.</param>
		/// <returns>A value indicating whether the tab was moved.</returns>
		/// <remarks>
		/// <para>This method will modify the index of the tab across all visible tabs. For instance,
		/// if you have three tabs within the collection with visible tab index <c>1</c> (4, 5, and 2) and
		/// you're trying to move tab 2 to visible index <c>0</c> (second from the left), it'll place tab 2 at the index
		/// of tab 4.</para>
		/// <para>This method will do absolutely nothing if the tab is invisible.</para>
		/// </remarks>
		public bool MoveTabVisible(ITab tab, int newIndex) {
			//Span the container
			int index = -1; //outer index
			int c = TabCount;
			// c2 counts the visible tabs seen so far, so at the visible tab with the requested
			// visible index, newIndex takes the matching position in the full list.
			for(int i = 0, c2 = -1, visibleIndex = newIndex; i < c; i++) {
				ITab tab2 = _Contents[i];

				if(tab2.Visible) {
					c2++;
				}

				if(tab2 == tab) {
					index = i;
				}

				if(tab2.Visible && c2 == visibleIndex) {
					newIndex = i;
				}
			}

			// Returns false when the tab is not in the container or is already at the target.
			if(index > -1 && index != newIndex && newIndex < _Contents.Count) {
				_Contents.RemoveAt(index);
				_Contents.Insert(newIndex, tab);

				OnListChanged(new TabListChangedEventArgs(TabListChangedReason.TabMoved, tab, index));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Raises the <see cref="TabContainer.SelectionChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="TabSelectionChangedEventArgs"/> to be passed to the event.</param>
		protected virtual void OnSelectionChanged(TabSelectionChangedEventArgs e) {
			// The delegate is copied first so that a handler removed between the null check and
			// the call cannot make the call fail.
			TabSelectionChangedEventHandler handler = _SelectionChanged;
			if(handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="TabContainer.ListChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="TabListChangedEventArgs"/> to be passed to the event.</param>
		protected virtual void OnListChanged(TabListChangedEventArgs e) {
			// Copied for the same reason as in OnSelectionChanged.
			TabListChangedEventHandler handler = _ListChanged;
			if(handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// An implementation of <see cref="ITabCollection"/> that wraps an <see cref="IList{T}"/>.
		/// </summary>
		protected class TabCollection : ReadOnlyCollection<ITab>, ITabCollection {
			/// <summary>
			/// Initialises a new instance of the <see cref="TabContainer.TabCollection"/> class.
			/// </summary>
			/// <param name="list">The <see cref="IList{T}"/> of <see cref="ITab"/>s to wrap.</param>
			public TabCollection(IList<ITab> list) : base(list) { }

			/// <summary>
			/// Returns -1 for a hidden tab.
			/// </summary>
			public int IndexOfVisible(ITab tab) {
				if(tab.Visible) {
					var list = Items; //Create a local reference to the list in ReadOnlyCollection<ITab>
					int c = list.IndexOf(tab);
					int max = c;

					if(c > 0) { //We don't have to loop through anything if it's the first index
						// Hidden tabs before this one are subtracted: for [hidden, B, C], C at
						// index 2 has visible index 1.
						for(int i = 0; i < max; i++) {
							if(!list[i].Visible) {
								c--;
							}
						}
					}

					return c;
				}
				return -1;
			}

			/// <summary>
			/// Explicit implementation so the project's IReadOnlyList indexer uses the same storage
			/// as the base indexer.
			/// </summary>
			ITab EvroVio.Collections.IReadOnlyList<ITab>.this[int index] {
				get { return base[index]; }
			}
		}
	}
}
