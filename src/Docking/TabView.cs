/*
 * Simple ITab implementation holding a tab's title, description, icon and visibility, with a page
 * that wraps one WinForms control. A tab learns its container only through OnContainerChanged. Its
 * index and the page's selection state are read back from that container.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvroVio.UI.Docking
{
	public class TabView : ITab
	{
		private ITabContainer	_TabContainer = null;
		private ITabGroup		_TabGroup = null;
		private string			_TabTitle = null;
		private string			_TabDescription = null;
		private Image			_TabIcon = null;
		private bool			_TabVisible = false;
		private ITabPage			_TabPage = null;

		public ITabContainer Container
		{
			get { return _TabContainer; }
		}
		
		public int Index
		{
			get 
			{ 
				// Index and VisibleIndex are -1 while the tab has no container.
				if (_TabContainer != null)
				{
					return _TabContainer.Tabs.IndexOf(this);
				}
				return -1;
			}
		}

		public int VisibleIndex
		{
			get 
			{ 
				if (_TabContainer != null)
				{
					return _TabContainer.Tabs.IndexOfVisible(this);
				}
				return -1;
			}
		}

		public ITabGroup Group
		{
			get { return _TabGroup; }
			set 
			{ 
				if (_TabGroup != value)
				{
					_TabGroup = value; 
				}
			}
		}

		public string Title
		{
			get { return _TabTitle; }
			set 
			{ 
				if (_TabTitle != value)
				{
					_TabTitle = value;
				}
			}
		}

		public string Description
		{
			get { return _TabDescription; }
			set 
			{
				if (_TabDescription != value)
				{
					_TabDescription = value;
				}
			}
		}

		public Image Icon
		{
			get { return _TabIcon; }
			set 
			{ 
				if (_TabIcon != value)
				{
					_TabIcon = value;
				}
			}
		}

		public ITabPage Page
		{
			get { return _TabPage; }
		}

		public bool Visible
		{
			get { return _TabVisible; }
			set 
			{ 
				if (_TabVisible != value)
				{
					_TabVisible = value;
				}
			}
		}

		public TabView()
			: this(null, null, null, null)
		{
		}

		public TabView(Control c)
			: this(null, null, null, c)
		{
		}

		public TabView(string title)
			: this(title, null, null, null)
		{
		}

		public TabView(string title, Control c)
			: this(title, null, null, c)
		{
		}

		public TabView(string title, string description)
			: this(title, description, null, null)
		{
		}

		public TabView(string title, string description, Control c)
			: this(title, description, null, c)
		{
		}

		public TabView(string title, string description, Image icon)
			: this(title, description, icon, null)
		{
		}

		public TabView(string title, string description, Image icon, Control c)
		{
			_TabContainer = null;
			_TabTitle = title;
			_TabDescription = description;
			_TabIcon = icon;
			// New tabs start visible.
			_TabVisible = true;
			_TabPage = new TabPageWrapper(this, c);
		}

		public void OnContainerChanged(TabContainerChangedEventArgs e)
		{
			ITabContainer container = e.Container;
			// A new container is accepted only if it already lists this tab. A null one clears the
			// link only if the current container no longer lists it, so an event that arrives out
			// of step leaves the link unchanged.
			if (((container != null) && container.Tabs.Contains(this)) || ((container == null) && (_TabContainer != null) && !_TabContainer.Tabs.Contains(this)))
			{
				_TabContainer = container;
			}
		}

		public void SetControl(Control c)
		{
			// Builds a new page around the control rather than changing the current one.
			_TabPage = new TabPageWrapper(this, c);
		}

		/// <summary>
		/// Control that hosts the tab's content, with the wrapped control docked to fill it.
		/// </summary>
		protected class TabPageWrapper : Control, ITabPage
		{
			private ITab		_Tab = null;
			private Control		_Control = null;

			public ITab Tab
			{
				get { return _Tab; }
			}

			Point ITabPage.Location
			{
				get { return Location; }
				set { Location = value; }
			}

			Size ITabPage.Size
			{
				get { return Size; }
				set { Size = value; }
			}

			public Rectangle DisplayArea
			{
				get { return ClientRectangle; }
			}

			public bool Selected
			{
				get 
				{					
					if (_Tab != null)
					{
						ITabContainer container = _Tab.Container;
						// Counts as selected only when the container's selected tab is this page's
						// tab and the page itself is shown.
						if (((container != null) && (container.SelectedTab == _Tab)) && Visible)
						{
							return true;
						}
					}
					return false;
				}
				set 
				{
					// Setting true first makes the tab the container's selection and then shows
					// the page. Setting false only hides the page and leaves the container's
					// selection alone.
					if (value && (_Tab != null))
					{
						ITabContainer container = _Tab.Container;
						if ((container != null) && (container.SelectedTab != _Tab))
						{
							container.SelectedTab = _Tab;
						}
					}
					Visible = value;
				}
			}

			public TabPageWrapper(ITab tab)
				: this(tab, null)
			{
			}

			public TabPageWrapper(ITab tab, Control c)
			{
				_Tab = tab;
				_Control = c;
				if (_Control != null)
				{
					_Control.Dock = DockStyle.Fill;
					Controls.Add(_Control);
				}
			}
		}
	}
}
