/*
 * Joins a compact layout container with a tab list so that several contents can share one slot and
 * be shown one at a time. The container's Content and the inner TabContainer's selected tab are
 * kept in step in both directions. Selecting a tab sets Content, and content added, replaced or
 * removed through this container edits the tab list. When two or more tabs are visible, a 23-pixel
 * button strip is taken from the bottom of the content area and added to the minimum and optimal
 * sizes, so layout is redone whenever the visible tab count moves between one and two. Tab events
 * from the inner list are passed on to this container's own subscribers.
 */
using System.Drawing;
using EvroVio.UI.Docking.Layout;

// Compact Container that contains a TabContainer and ties layout together



namespace EvroVio.UI.Docking
{
	public class DockCompactContainer : CompactContainer, ITabContainer
	{
		// encapsulated layout container
		private bool			_IsMultiContent = true;
		/// <summary>
		/// Owns the tab list. Its SelectionChanged and ListChanged handlers are bound to whichever
		/// container holds it; CreateInternalContainer moves it and rebinds them.
		/// </summary>
		private TabContainer	_TabContainer = null;
		/// <summary>
		/// Set while OnContentChanged edits the tab list, so the ListChanged handler skips its own
		/// layout pass and each edit is laid out once.
		/// </summary>
		private bool			_ContentChange = false;

		// events
		private event TabSelectionChangedEventHandler	_SelectionChanged;
		private event TabListChangedEventHandler		_ListChanged;

		public event TabSelectionChangedEventHandler SelectionChanged
		{
			add { _SelectionChanged += value; }
			remove { _SelectionChanged -= value; }
		}

		public event TabListChangedEventHandler ListChanged
		{
			add { _ListChanged += value; }
			remove { _ListChanged -= value; }
		}

		public int TabCount
		{
			get { return _TabContainer.TabCount; }
		}

		public int VisibleTabCount
		{
			get 
			{ 
				// In single-content mode the tab list is ignored, and the count is 1 or 0
				// depending on whether Content is set.
				if (_IsMultiContent)
				{
					return this.GetAllVisibleTabs().Count;
				}
				else if (this.Content != null)
				{
					return 1;
				}
				return 0; 
			}
		}

		public ITabCollection Tabs
		{
			get { return _TabContainer.Tabs; }
		}

		public ITab SelectedTab
		{
			get { return _TabContainer.SelectedTab; }
			set { _TabContainer.SelectedTab = value; }
		}

		public override Size MinimumSize
		{
			get 
			{
				Size min = base.MinimumSize;
				// The strip is needed only when the first and last visible tabs differ, that is,
				// when at least two tabs are visible. A lone tab fills the whole area.
				if (_IsMultiContent && (this.GetFirstVisibleTab() != this.GetLastVisibleTab()))
				{
					Rectangle buttonArea = this.GetButtonArea();
					min.Height += buttonArea.Height;
				}
				return min;
			}			
			set { base.MinimumSize = value;}
		
		}

		public override Size OptimalSize
		{
			get 
			{
				Size min = base.OptimalSize;
				if (_IsMultiContent && (this.GetFirstVisibleTab() != this.GetLastVisibleTab()))
				{
					Rectangle buttonArea = this.GetButtonArea();
					min.Height += buttonArea.Height;
				}
				return min;
			}			
			set { base.OptimalSize = value;}
		
		}

		public DockCompactContainer() : this(null)
		{
		}

		protected DockCompactContainer(ICompactContainer container) : base(container)
		{
			_TabContainer = new TabContainer();
			_TabContainer.SelectionChanged += new TabSelectionChangedEventHandler(this._TabContainer_SelectionChanged); 
			_TabContainer.ListChanged += new TabListChangedEventHandler(this._TabContainer_ListChanged);
		}

		protected override CompactContainer CreateInternalContainer()
		{
			// The new inner container is built around a fresh TabContainer, and then the two lists
			// are swapped. The inner container takes over the existing tabs, and this one is left
			// with the empty list. Handlers are detached and attached again so that each list
			// reports to its new owner. Removing a newly created delegate works because delegates
			// compare by target and method.
			DockCompactContainer container = new DockCompactContainer(this);
			_TabContainer.SelectionChanged -= new TabSelectionChangedEventHandler(this._TabContainer_SelectionChanged); 
			_TabContainer.ListChanged -= new TabListChangedEventHandler(this._TabContainer_ListChanged);
			TabContainer temp = _TabContainer;
			container._TabContainer.SelectionChanged -= new TabSelectionChangedEventHandler(container._TabContainer_SelectionChanged); 
			container._TabContainer.ListChanged -= new TabListChangedEventHandler(container._TabContainer_ListChanged);
			this._TabContainer = container._TabContainer;
			_TabContainer.SelectionChanged += new TabSelectionChangedEventHandler(this._TabContainer_SelectionChanged); 
			_TabContainer.ListChanged += new TabListChangedEventHandler(this._TabContainer_ListChanged);
			// The inner container also inherits the multi-content mode.
			container._IsMultiContent = _IsMultiContent;
			container._TabContainer = temp;
			container._TabContainer.SelectionChanged += new TabSelectionChangedEventHandler(container._TabContainer_SelectionChanged); 
			container._TabContainer.ListChanged += new TabListChangedEventHandler(container._TabContainer_ListChanged);
			return container;
		}
		
		public override bool IsEmpty(bool strict)
		{
			// A strict check also treats the container as non-empty while its list holds any tab,
			// hidden ones included, even when the base finds nothing.
			bool isEmpty = base.IsEmpty(strict);
			if (isEmpty)
			{
				if (strict)
				{
					if (_TabContainer.TabCount > 0)
					{
						isEmpty = false;
					}
				}
			}
			return isEmpty;
		}

		public override bool ContainsContent(ICompactContent content)
		{
			// The current Content is left to the base class. Any other tab in the list belongs to
			// this container.
			if ((content != this.Content) && (content is ITab) && _TabContainer.ContainsTab((ITab)content))
			{
				return true;
			}
			return base.ContainsContent(content);
		}

		public override ICompactContainer GetContainer(ICompactContent content)
		{
			if ((content != this.Content) && (content is ITab) && _TabContainer.ContainsTab((ITab)content))
			{
				return this;
			}
			return base.GetContainer(content);
		}
		
		public override bool RemoveContent(ICompactContent content)
		{
			if ((content != this.Content) && (content is ITab) && _TabContainer.ContainsTab((ITab)content))
			{
				bool change = _TabContainer.RemoveTab((ITab)content);
				if (change)
				{
					OnContentChanged(new ContentEventArgs(ContentChangedReason.ContentRemoved, this, content, null));
				}
				return change;
			}
			return base.RemoveContent(content);			
		}

		public override bool ReplaceContent(ICompactContent content, ICompactContent newContent)
		{
			// Keeps the old tab's position. Example: with tabs [A, B, C], replace C (index 2) by A
			// (index 0). Removing C gives [A, B], and removing A gives [B]. The index drops to 1
			// because A stood before it, and A is inserted at 1, giving [B, A].
			int insertIndex = -1;
			if ((content != this.Content) && (content is ITab))
			{
				if ((insertIndex = _TabContainer.IndexOfTab((ITab)content)) > -1)
				{
					_TabContainer.RemoveTab((ITab)content);
					if ((newContent != null) && (newContent is ITab))
					{
						int newIndex = _TabContainer.IndexOfTab((ITab)newContent);
						if (newIndex > -1)
						{
							_TabContainer.RemoveTab((ITab)newContent);
							if (newIndex < insertIndex)
							{
								insertIndex--;
							}
						}
						_TabContainer.InsertTab((ITab)newContent, insertIndex);
						OnContentChanged(new ContentEventArgs(ContentChangedReason.ContentReplacedExplicit, this, content, newContent));
						return true;
					}
					// When the replacement is not a tab, only the removal is done. It is reported
					// as a removal, and the call returns false.
					OnContentChanged(new ContentEventArgs(ContentChangedReason.ContentRemoved, this, content, null));
					return false;
				}
			}
			return base.ReplaceContent(content, newContent);
		}

		protected override void OnContentChanged(ContentEventArgs e)
		{
			// Only events fired by this container touch its tab list. Others pass straight to the
			// base.
			if (e.FiringContainer == this)
			{
				_ContentChange = true;
				ICompactContent content = e.Content;
				ICompactContent newContent = e.NewContent;
				switch (e.Reason)
				{
					case ContentChangedReason.ContentReplaced:
					case ContentChangedReason.ContentAdded:
						if ((newContent != content) && (newContent != null) && (newContent is ITab))
						{
							if (!_TabContainer.ContainsTab((ITab)newContent))
							{
								_TabContainer.AddTab((ITab)newContent);
							}
							if (newContent == this.Content)
							{
								_TabContainer.SelectedTab = (ITab)newContent;
							}
							// A newly visible tab that makes the visible count exactly 2 brings in
							// the button strip, so layout is redone.
							if (((ITab)newContent).Visible && (_TabContainer.VisibleTabCount == 2))
							{
								this.PerformLayout(null, null);
							}
						}
						break;
					case ContentChangedReason.ContentReplacedExplicit:
						int insertIndex = -1;
						if ((newContent != content) && (content != null) && (content is ITab))
						{
							if ((insertIndex = _TabContainer.IndexOfTab((ITab)content)) > -1)
							{
								bool selectIndex = false;
								// Content is read before the old tab is removed, because any
								// selection change raised by the removal would reset Content
								// through the SelectionChanged handler.
								if (newContent == this.Content)
								{
									selectIndex = true;
								}
								_TabContainer.RemoveTab((ITab)content);
								if ((newContent != null) && (newContent is ITab))
								{
									int newIndex = _TabContainer.IndexOfTab((ITab)newContent);
									if (newIndex > -1)
									{
										_TabContainer.RemoveTab((ITab)newContent);
										if (newIndex < insertIndex)
										{
											insertIndex--;
										}
									}
									_TabContainer.InsertTab((ITab)newContent, insertIndex);
									if (selectIndex)
									{
										_TabContainer.SelectedTab = (ITab)newContent;
									}
								}
							}
						}
						break;
					case ContentChangedReason.ContentRemoved:
						if ((content != null) && (content is ITab))
						{
							_TabContainer.RemoveTab((ITab)content);
							// Dropping to one visible tab removes the button strip, so layout is
							// redone.
							if (((ITab)content).Visible && (_TabContainer.VisibleTabCount == 1))
							{
								this.PerformLayout(null, null);
							}
						}
						break;
				}
				_ContentChange = false;
			}
			base.OnContentChanged(e);
		}

		protected override Rectangle GetContentArea()
		{
			Rectangle contentArea = base.GetContentArea();
			// An empty base area stays empty. Otherwise its height loses the strip's height, so
			// 200 becomes 177.
			if ((contentArea != Rectangle.Empty) && _IsMultiContent && (this.GetFirstVisibleTab() != this.GetLastVisibleTab()))
			{
				Rectangle buttonArea = this.GetButtonArea();
				contentArea.Height -= buttonArea.Height;
			}
			return contentArea;
		}

		public virtual Rectangle GetButtonArea()
		{
			// Reads the base area, not this class's reduced one, and keeps its bottom 23 pixels. A
			// base area at Y 0 with height 200 gives Y 177 and height 23.
			Rectangle contentArea = base.GetContentArea();
			if (contentArea != Rectangle.Empty)
			{
				int oldHeight = contentArea.Height;
				int height = oldHeight - 23;
				contentArea.Height = 23;
				contentArea.Y += height;
			}
			return contentArea;
		}

		protected virtual void OnSelectionChanged(TabSelectionChangedEventArgs e)
		{
			// Copying the delegate to a local keeps the null check and the call on the same set of
			// handlers.
			TabSelectionChangedEventHandler handler = _SelectionChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnListChanged(TabListChangedEventArgs e)
		{
			TabListChangedEventHandler handler = _ListChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public ITab GetFirstVisibleTab()
		{
			return _TabContainer.GetFirstVisibleTab();
		}

		public ITab GetLastVisibleTab()
		{
			return _TabContainer.GetLastVisibleTab();
		}

		public ITabCollection GetAllVisibleTabs()
		{
			return _TabContainer.GetAllVisibleTabs();
		}

		public void SelectNearestTab(ITab tab)
		{
			_TabContainer.SelectNearestTab(tab);
		}

		public bool MoveTab(ITab tab, int newIndex)
		{
			return _TabContainer.MoveTab(tab, newIndex);
		}

		public void AddTab(ITab tab)
		{
			_TabContainer.AddTab(tab);
		}

		public void InsertTab(ITab tab, int index)
		{
			_TabContainer.InsertTab(tab, index);
		}

		public bool RemoveTab(ITab tab)
		{
			return _TabContainer.RemoveTab(tab);
		}

		public bool MoveTabVisible(ITab tab, int newIndex)
		{
			return _TabContainer.MoveTabVisible(tab, newIndex);
		}

		private void _TabContainer_SelectionChanged(object sender, TabSelectionChangedEventArgs e)
		{
			ITab newTab = _TabContainer.SelectedTab;
			// Only a null selection, or a tab that is also compact content, becomes Content.
			// Comparing first avoids setting Content again to the same value, and the event is
			// passed on in every case.
			if ((newTab == null) || (newTab is ICompactContent))
			{
				if (newTab != this.Content)
				{
					this.Content = (ICompactContent)newTab;
				}
			}
			OnSelectionChanged(e);
		}

		private void _TabContainer_ListChanged(object sender, TabListChangedEventArgs e)
		{
			// While OnContentChanged is editing the list, it handles layout itself. So only edits
			// made directly on the tab list trigger the 2-tab and 1-tab layout passes here.
			if (!_ContentChange)
			{
				switch (e.Reason)
				{
					case TabListChangedReason.TabAdded:
						if ((e.Tab.Visible && (_TabContainer.VisibleTabCount == 2)))
						{
							this.PerformLayout(null, null);
						}
						break;
					case TabListChangedReason.TabRemoved:
						if (e.Tab.Visible && (_TabContainer.VisibleTabCount == 1))
						{
							this.PerformLayout(null, null);
						}
						break;
				}
			}
			OnListChanged(e);
		}
	}
}
