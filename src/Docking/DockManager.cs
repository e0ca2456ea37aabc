using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using EvroVio.UI.Docking.Layout;
using EvroVio.UI.Win32;

namespace EvroVio.UI.Docking
{
	/// <summary>
	/// Represents a manager of the docking behavior for a form.
	/// </summary>
	[DesignerCategory("Code")]
	public class DockManager : Component, IMessageFilterTarget, IMessageFilter
	{
		#region Multi-Singleton
		static IList<DockManager> _Managers;

		/// <summary>
		/// Gets the list of DockManagers.
		/// </summary>
        public static IList<DockManager> Managers
		{
			get
			{
				if (_Managers == null)
					_Managers = new List<DockManager>();

				return _Managers;
			}
		}
		#endregion

		#region Global Singleton
		static Base.NotifyList<IDockControl> _Controls = new Base.NotifyList<IDockControl>();

		/// <summary>
		/// Gets the cached collection of controls for all DockManagers.
		/// </summary>
        public static IList<IDockControl> Controls
		{
			get { return _Controls; }
		}

		// Supports maintaining state information during CompactPosition state transitions
		static Dictionary<ICompactContent, CompactDisplaceBackup> _CompactContainers = new Dictionary<ICompactContent, CompactDisplaceBackup>();

        /// <summary>
        /// Gets the last CompactContainer that housed the specified content while in compact layout.
        /// </summary>
        /// <param name="content">The content to search.</param>
		public static ICompactContainer GetLastContainerForContent(ICompactContent content)
		{
			if (_CompactContainers.ContainsKey(content))
			{
				CompactDisplaceBackup cdb = _CompactContainers[content];
				if (cdb != null)
					return cdb.Container;
			}
			return null;
        }
        #endregion

		#region Properties

		static DockManager _Active = null;
		static DockManager _Default = null;
        static IDockRender _DefaultDockRender = null;
        static ContextMenuStrip _DefaultDockTypeMenu = null;

		Form _LinkedForm = null;
		DefaultDockSelectorHandler _SelectorHandler = null;
		DockContainerControl _DockContainerControl = null;
		IDockRender _Render = null;
		IDockControl _ActiveControl = null;
		IDockControl _HoveredControl = null;
		DockMainContainerControl _HoveredContainer = null;
		ContextMenuStrip _DockTypeMenu = null;
		FloatFormFactory _FormFactory = null;
		HotTrackStyle _TrackStyle = HotTrackStyle.Default;
		ControlDragger _Dragger = null;
		ICompactContainer _DropContainer = null;
		MessageFilter _MouseFilter = null;
		int _SplitterSize = 0;
		int _ButtonSize = 0;

		/// <summary>
		/// Gets the name of this DockManager.
		/// </summary>
		[RefreshProperties(RefreshProperties.None)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Name
		{
			// Reports the component's ToString text; assigned names are thrown away.
			get { return base.ToString(); }
			set { }
		}

		/// <summary>
		/// Gets or sets whether this DockManager is the active DockManager.
		/// </summary>
		/// <remarks>
		/// Setting this property to true will also set the active DockManager.
		/// </remarks>
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Gets or sets whether this DockManager is the active DockManager.")]
		public bool IsActive
		{
			get { return Active == this; }
			set
			{
				// Setting false does nothing; a manager stops being active only when another one
				// is made active.
				if (value)
				{
					if (Active != null)
					{
						Active.IsActive = false;
					}
					Active = this;
				}
			}
		}

		/// <summary>
		/// Gets or sets the DockManager that is active for docking controls.
		/// </summary>
		public static DockManager Active
		{
			get
			{
				// Falls back to Default on first read, which creates a manager with no linked
				// form.
				if (_Active == null)
					_Active = Default;

				return _Active;
			}
			set
			{
				if (_Active != value)
				{
					_Active = value;
				}
			}
		}


		/// <summary>
		/// Gets or sets the default DockManager.
		/// </summary>
		public static DockManager Default
		{
			get
			{
				if (_Default == null)
					_Default = new DockManager(null);

				return _Default;
			}
			set
			{
				if (_Default != value)
				{
					_Default = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the DockContainerControl attached to this DockManager.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("Gets or sets the DockContainerControl attached to this DockManager.")]
		public DockContainerControl DockContainerControl
		{
			get { return _DockContainerControl; }
			set
			{
				if (_DockContainerControl != value)
				{
					_DockContainerControl = value;
				}
			}
		}

        /// <summary>
        /// Gets or sets the IDockRender used to render docking controls.
        /// </summary>
		[DefaultValue(null)]
        public IDockRender DockRender
        {
            get 
			{
				if (_Render == null)
					return DefaultDockRender;

				return _Render; 
			}
            set
            {
                if (_Render != value)
                {
					if (_Render != null)
						_Render = null;

                    _Render = value;
                }
            }
        }

		/// <summary>
		/// Gets or sets the default DockRender.
		/// </summary>
		public static IDockRender DefaultDockRender
		{
			get
			{
				if (_DefaultDockRender == null)
					_DefaultDockRender = new DockRender();

				return _DefaultDockRender;
			}
			set
			{
				// A null value is ignored, so the default renderer can never be cleared.
				if(value != null && value != _DefaultDockRender)
				{
					if (_DefaultDockRender != null)
						_DefaultDockRender = null;

					_DefaultDockRender = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the active docking control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
        public IDockControl ActiveControl
		{
			get { return _ActiveControl; }
            set { SetActiveControl(value); }
        }

        /// <summary>
        /// Gets or sets the docking control that the mouse is actively hovering over.
        /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
        public IDockControl HoveredControl
		{
			get { return _HoveredControl; }
            set { SetHoveredControl(value); }
		}

        /// <summary>
        /// Gets or sets the ContextMenuStrip used when the default border buttons are pressed over a docking control.
        /// </summary>
		public ContextMenuStrip DockTypeMenu
		{
			get
			{
				if (_DockTypeMenu == null)
					_DockTypeMenu = DefaultDockTypeMenu;

				return _DockTypeMenu;
			}
			set
			{
				if (_DockTypeMenu != value)
				{
					_DockTypeMenu = value;
				}
			}
		}

        /// <summary>
        /// Gets or sets the default ContextMenuStrip used when the default border buttons are pressed over a docking control.
        /// </summary>
		public static ContextMenuStrip DefaultDockTypeMenu
		{
			get
			{
				if (_DefaultDockTypeMenu == null)
				{
					_DefaultDockTypeMenu = new ContextMenuStrip();
					_DefaultDockTypeMenu.Items.Add("Floating");
					_DefaultDockTypeMenu.Items.Add("Dockable");
					_DefaultDockTypeMenu.Items.Add("Tabbed Document");
					_DefaultDockTypeMenu.Items.Add("Auto Hide");
					_DefaultDockTypeMenu.Items.Add("Hide");
				}
				return _DefaultDockTypeMenu;
			}
			set
			{
				if (_DefaultDockTypeMenu != value)
				{
					_DefaultDockTypeMenu = value;
				}
			}
		}

        /// <summary>
        /// Gets or sets the factory for generating floating forms.
        /// </summary>
		public FloatFormFactory FormFactory
		{
			get
			{
				if (_FormFactory == null)
					_FormFactory = new FloatFormFactory();

				return _FormFactory;
			}
			set
			{
				if (_FormFactory != value)
				{
					_FormFactory = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the default track style when drag/dropping docking controls.
		/// </summary>
		[DefaultValue(typeof(HotTrackStyle), "Default")]
		[Browsable(true)]
		[Category("Appearance")]
		[Description("Gets or sets the default track style when drag/dropping docking controls.")]
		public HotTrackStyle TrackStyle
		{
			get { return _TrackStyle; }
			set { _TrackStyle = value; }
		}


		/// <summary>
		/// Gets or sets the default size for splitter controls used by DockContainer.
		/// </summary>
		[DefaultValue(4)]
		[Browsable(true)]
		[Category("Appearance")]
		[Description("Gets or sets the default size for splitter controls used by DockContainer.")]
		public int DefaultSplitterSize
		{
			get
			{
				// Zero or negative sizes read as 4, so the setter cannot store a usable value
				// below 1.
				if (_SplitterSize <= 0)
					_SplitterSize = 4;

				return _SplitterSize;
			}
			set
			{
				if (_SplitterSize != value)
				{
					_SplitterSize = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the default size for buttons placed over the heading of the docking control.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(14)]
		[Browsable(true)]
		[Category("Appearance")]
		[Description("Gets or sets the default size for buttons placed over the heading of the docking control.")]
		public int DefaultButtonSize
		{
			get
			{
				// Only zero reads as 14; negative sizes are returned as stored.
				if (_ButtonSize == 0)
					_ButtonSize = 14;

				return _ButtonSize;
			}
			set
			{
				if (_ButtonSize != value)
				{
					_ButtonSize = value;
				}
			}
		}
		#endregion

		#region Events
		event EventHandler _ActiveControlChanged;

        /// <summary>
        /// Occurs when the active docking control changes.
        /// </summary>
		[Browsable(true)]
		[Category("Behavior")]
		[Description("Occurs when the active docking control changes.")]
		public event EventHandler ActiveControlChanged
		{
			add { _ActiveControlChanged += value; }
			remove { _ActiveControlChanged -= value; }
		}

        event EventHandler _HoveredControlChanged;
		#endregion

		/// <summary>
		///  Creates an instance of the DockManager component class.
		/// </summary>
		public DockManager() : this(null)
		{
		}

		/// <summary>
		/// Initializes an instance of the DockManager component class using the specified Form.
		/// </summary>
		/// <param name="linkedForm">The System.Windows.Form control to use for setting a parent object.</param>
		DockManager(Form linkedForm)
		{
			Managers.Add(this);
			_LinkedForm = linkedForm;
			_TrackStyle = HotTrackStyle.Default;
			// The filter watches WM_MOUSEMOVE and WM_MOUSEACTIVATE and is given this manager as its
			// target; only WM_MOUSEMOVE is acted on in PreFilterMessage, which always returns
			// false so every message still reaches its window.
			_MouseFilter = new MessageFilter(new int[] { User32.WM_MOUSEMOVE, User32.WM_MOUSEACTIVATE }, this, true);

            if (_LinkedForm != null)
			{
				var comp = (IComponent)_LinkedForm;
				// In design mode the manager is added to the form's design container so the
				// designer tracks it.
				if (comp.Site.DesignMode)
					comp.Site.Container.Add(this);
			}
		}

		/// <summary>
		/// Returns whether the docking control's docking type can be changed to the specified dockType.
		/// </summary>
		public virtual bool CanChangeDockType(IDockControl control, DockType dockType)
		{
			switch (dockType)
			{
				case DockType.AutoHide:
					// Auto-hide needs a docked control that sits directly in a
					// DockContainerControl inside a container and not in a float form, because the
					// strips belong to that root.
					if ((control.DockType == DockType.Floating)
						|| (((ICompactContent)control).Container == null)
						|| !(control is Control)
						|| !(((Control)control).Parent is DockContainerControl)
						|| FormFactory.ContainsForm(((Control)control).FindForm()))
						return false;
					break;
				// Tabbed documents are only supported for controls placed directly in the main
				// container, since they move into its TabView, and for closed documents, which stay
				// in its tab container.
				case DockType.TabbedDocument:
					if (!(control is Control)
					|| (!(((Control)control).Parent is DockMainContainerControl)
					&& !(control.DockType == DockType.Hide && ((ITab)control).Container is TabContainer)))
						return false;
					break;
			}
			return true;
		}

		/// <summary>
		/// Notifies the docking manager that a particular control has changed its dock type.
		/// </summary>
		public virtual void NotifyDockTypeChanged(DockTypeChangedEventArgs e)
		{
			IDockControl c = e.DockControl;
			if (c != null && c.DockManager == this)
			{
				switch (e.NewDockType)
				{
					case DockType.Floating:
						Control ctl = null;
						Form parent = null;
						Point loc = Point.Empty;
						if (c is Control)
						{
							ctl = (Control)c;
							parent = ctl.FindForm();
							if (ctl.Parent != null)
								loc = ctl.Parent.PointToScreen(c.Location);
						}

						var ctl2 = c as ITab;
						if (ctl2 != null && ctl2.Container != null)
							ctl2.Container.RemoveTab(ctl2);

						// QueryForm may return null, in which case the control is taken out of its
						// tab container but put in no window.
						var frm = FormFactory.QueryForm();
						if (frm != null)
						{
							frm.Controls.Clear();
							// A control moving out of another floating form is not made owned by
							// it, so that form can later be released without taking this one
							// along.
							if (parent != null && !FormFactory.ContainsForm(parent))
								frm.Owner = parent;
							frm.ClientSize = new Size(c.Width, c.Height);
							frm.DesktopLocation = loc;
							if (frm is IFloatForm)
								((IFloatForm)frm).DockType = DockType.Floating;

							if (ctl != null)
							{
								frm.Controls.Add(ctl);
								ctl.Dock = DockStyle.Fill;
								ctl.Visible = true;
								frm.Visible = true;
								// Brings the new float window to the top of the Z-order without
								// activating, moving or resizing it.
								User32.SetWindowPos(frm.Handle, IntPtr.Zero, 0, 0, 0, 0, User32.SWP_NOACTIVATE | User32.SWP_NOMOVE |
													User32.SWP_NOSIZE);
							}
						}
						break;
					case DockType.Dockable:
						switch (e.OldDockType)
						{
							case DockType.Hide:
								// A pane hidden while Floating or Auto Hide lost its form or bar
								// tab, one hidden in a float window lost its place when the window
								// was released, and a closed document is still in its view's tab
								// container: each comes back as an auto-hidden pane or an open
								// document does.
								if (_CompactContainers.ContainsKey(c) && ((Control)_CompactContainers[c].Container).FindForm() == null)
									_CompactContainers.Remove(c);
								if (!_CompactContainers.ContainsKey(c) && c.Instance.Parent != null && !(((ITab)c).Container is TabContainer))
									break;
								goto case DockType.AutoHide;
							case DockType.AutoHide:
							case DockType.TabbedDocument:
								var ctl1 = c as ITab;
								if (ctl1 != null && ctl1.Container != null)
									ctl1.Container.RemoveTab(ctl1);

								// Content that was auto-hidden goes back into the container and
								// position saved when it left, and the backup is dropped so it is
								// used only once.
								if (_CompactContainers.ContainsKey(c))
								{
									var cdb_tr = _CompactContainers[c];
									if (cdb_tr.Container != null)
										cdb_tr.Container.Put(c, cdb_tr.Position);

									_CompactContainers.Remove(c);
									// This runs even when the saved container is null, so a backup
									// with no container throws here.
									cdb_tr.Container.PerformLayout(null, null);
								}
								else
								{
									// With no backup, going through Floating first gives the
									// control its own floating form, and the second assignment
									// then wraps it for docking inside that form.
									c.DockType = DockType.Floating;
									c.DockType = DockType.Dockable;
								}
								break;
							case DockType.Floating:
								if (c is Control)
								{
									var frm_tr = ((Control)c).FindForm();
									if (frm_tr != null && FormFactory.ContainsForm(frm_tr))
									{
										// The floating form is reused: its content is replaced by
										// a fresh DockContainerControl holding the control, and
										// that container reports back through ContentChanged so
										// the form can be released once it empties.
										frm_tr.FormBorderStyle = FormBorderStyle.SizableToolWindow;
										frm_tr.Controls.Clear();
										var cc_tr = new DockContainerControl();
										((ICompactContainer)cc_tr).ContentChanged += DockManager_ContentChanged;
										cc_tr.Dock = DockStyle.Fill;
										cc_tr.Controls.Add((Control)c);
										frm_tr.Controls.Add(cc_tr);

										if (frm_tr is IFloatForm)
											((IFloatForm)frm_tr).DockType = DockType.Dockable;
									}
								}
								break;
						}
						break;
					case DockType.Hide:
						switch (e.OldDockType)
						{
							case DockType.Floating:
								var frm_tr = ((Control)c).FindForm();
								if (frm_tr != null)
								{
									frm_tr.Hide();
									frm_tr.Controls.Clear();
									FormFactory.ReleaseForm(frm_tr);
								}
								break;
							case DockType.AutoHide:
								var autoHideTab = c as ITab;
								if (autoHideTab != null && autoHideTab.Container != null)
									autoHideTab.Container.RemoveTab(autoHideTab);
								break;
							default://Both Dockable and Tabbed Document
								// A docked pane keeps its place, to come back to it when made
								// Dockable again.
								if (e.OldDockType == DockType.Dockable && c.Instance.Parent is DockContainerControl)
									_CompactContainers[c] = new CompactDisplaceBackup((ICompactContainer)c.Instance.Parent, c.Position);
								var ctl_tr = c as ITab;
								if (ctl_tr != null && ctl_tr.Container != null)
								{
									// Only when the hidden control is the selected tab is a
									// neighbouring tab selected; the method then returns at once,
									// skipping the rest of the switch.
									ctl_tr = ctl_tr.Container.SelectedTab;
									if (ctl_tr == c)
									{
										ctl_tr.Container.SelectNearestTab(ctl_tr);
										return;
									}
								}
								break;
						}
						break;
					case DockType.AutoHide:
						if (c is Control && ((Control)c).Parent is DockContainerControl &&
							!FormFactory.ContainsForm(((Control)c).FindForm()))
						{
							var ic = (ICompactContent)c;
							var cc = ic.Container;
							if (cc != null)
							{
								ICompactContainer root = ((Control)c).Parent as DockContainerControl;
								var origRoot = (DockContainerControl)((Control)c).Parent;
								// The content must sit in a nested container, not directly in the
								// root, before it can be moved to an auto-hide strip; otherwise
								// nothing changes.
								cc = cc.Container;
								if (cc != null)
								{
									// Remember the root container and the current position so a
									// later switch back to Dockable can put the content where it
									// was; the backup is keyed by the content and is overwritten
									// on each auto-hide.
									_CompactContainers[c] = new CompactDisplaceBackup(root, c.Position);
									
									int left = ic.Location.X;
									int right = left + ic.Width;
									int top = ic.Location.Y;
									int bottom = top + ic.Height;
									// True when the width exceeds one and a half times the height,
									// since Width - Height > Width / 2 reduces to that; for
									// example 300 by 150 gives 150 > 150, false, while 310 by 150
									// gives 160 > 155, true.
									bool isWider = (ic.Width - ic.Height) > (ic.Width / 2);
									int rootLeft = root.Location.X;
									int rootRight = rootLeft + root.Width;
									int rootTop = root.Location.Y;
									int rootBottom = rootTop + root.Height;

									// Each offset is the distance from one edge of the content to
									// the matching edge of the root container; the content goes to
									// the auto-hide strip on the side it sits closest to, with
									// wide content leaning towards top or bottom.
									int leftOffset = Math.Abs(rootLeft - left);
									int rightOffset = Math.Abs(rootRight - right);
									int topOffset = Math.Abs(rootTop - top);
									int bottomOffset = Math.Abs(rootBottom - bottom);

									ITabContainer target = null;
									// When the content is nearer the right edge, right is the
									// starting choice; bottom wins if it is nearer than top and
									// nearer than right, or the content is wide, otherwise top
									// wins if it beats right or the content is wide.
									if(leftOffset > rightOffset)
									{
										target = origRoot.AutoHideRight;
										if((topOffset > bottomOffset) && ((rightOffset > bottomOffset) || isWider))
											target = origRoot.AutoHideBottom;
										else if((rightOffset > topOffset) || isWider)
											target = origRoot.AutoHideTop;
									}
									else
									{
										target = origRoot.AutoHideLeft;
										if((topOffset > bottomOffset) && ((leftOffset > bottomOffset) || isWider))
											target = origRoot.AutoHideBottom;
										else if((leftOffset > topOffset) || isWider)
											target = origRoot.AutoHideTop;
									}

									if(target != null)
									{
										target.AddTab((ITab)c);
										// The tab is added to the strip before the content leaves
										// the root, so the content always has a home while it
										// moves.
										root.RemoveContent(ic);
									}
								}
							}
						}
						break;
					case DockType.TabbedDocument:
						if (c is Control && ((Control)c).Parent is DockMainContainerControl)
						{
							var main = (DockMainContainerControl)((Control)c).Parent as DockMainContainerControl;
							var ic = (ICompactContainer)main;
							ic.RemoveContent((ICompactContent)c);
							main.TabView.AddTab((ITab)c);
						}
						// A closed document comes back as the selected tab of its view.
						else if (((ITab)c).Container != null)
							((ITab)c).Container.SelectedTab = (ITab)c;
						break;
				}
			}
		}

		/// <summary>
		/// Raises the ActiveControlChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnActiveControlChanged(EventArgs e)
		{
			var hdlr = _ActiveControlChanged;
			if (hdlr != null)
				hdlr(this, e);
		}

		/// <summary>
		/// Internal setter for the ActiveControl property.
		/// </summary>
		/// <param name="control">The new ActiveControl.</param>
		internal void SetActiveControl(IDockControl control)
		{
			if (control != _ActiveControl)
			{
				var temp = _ActiveControl;
				_ActiveControl = control;
				if (temp != null)
					temp.UpdateStatus();
				if (_ActiveControl != null)
					_ActiveControl.UpdateStatus();

				OnActiveControlChanged(new EventArgs());
			}
		}

		internal void SetHoveredControl(IDockControl control)
		{
			if (control == _HoveredControl)
				return;

			var temp = _HoveredControl;
			_HoveredControl = control;
			if (temp != null)
				temp.UpdateStatus();
			if (_HoveredControl != null)
				_HoveredControl.UpdateStatus();

            // During a drag, a new hover target redraws the guides so they follow the mouse.
            if (_Dragger != null && _Dragger.IsDragging)
                ShowSelector();
		}

		internal void SetHoveredContainer(DockMainContainerControl container)
		{
			if (container == _HoveredContainer)
				return;

			_HoveredContainer = container;

			if(_Dragger != null && _Dragger.IsDragging)
				ShowSelector();
		}

		/// <summary>
		/// Only dockable and floating controls start a drag; a floating control drags its whole
		/// form. The Dropped and Canceled handlers are attached once, when the dragger is first
		/// created.
		/// </summary>
		internal void HandleDragDrop(IDockControl control, bool release)
		{
			if (control != null)
			{
				if (!release)
				{
					switch (control.DockType)
					{
						case DockType.Dockable:
						case DockType.Floating:
							if (_Dragger == null)
							{
								_Dragger = new ControlDragger();
								_Dragger.Dropped += _Dragger_Dropped;
								_Dragger.Canceled += _Dragger_Canceled;
							}
							_Dragger.TrackStyle = TrackStyle;
							if (control.DockType == DockType.Floating)
							{
								_Dragger.Control = control.Instance.FindForm();
							}
							else if (control.DockType == DockType.Dockable)
							{
								_Dragger.Control = control.Instance;
							}
							_Dragger.BeginDrag();
							ShowSelector();
							break;
					}
				}
				else
				{
					if (_Dragger != null)
						_Dragger.Control = null;
				}
			}
		}

		void _Dragger_Canceled(object sender, EventArgs e)
		{
            HideSelector();
		}

		void _Dragger_Dropped(object sender, DragEventArgs e)
		{
            HideSelector();
			if (_SelectorHandler != null && _SelectorHandler.SelectorArea != DockSelectorArea.None)
			{
				if (_Dragger.Control is ICompactContent)
				{
					var hover = _HoveredControl as ICompactContent;
					var tab = _HoveredControl as ITab;
					var fixControl = _Dragger.Control as ICompactContent;
					var hoverContainer = _HoveredContainer;

					var cPos = CompactPosition.None;
					ICompactContainer target = null;

					var area = _SelectorHandler.SelectorArea;
					if (hover != null)
					{
						// Dropping onto itself is allowed only when its tab container holds other
						// visible tabs and the drop is to a side, so dropping a lone tab in the
						// centre does nothing.
						if ((hover != fixControl) || ((tab.Container != null) && (tab.Container.VisibleTabCount > 1) && (area != DockSelectorArea.Center)))
						{
							switch (area)
							{
								case DockSelectorArea.Left:
									cPos = hover.Position.ToLeft();
									target = hover.Container;
									break;
								case DockSelectorArea.Right:
									cPos = hover.Position.ToRight();
									target = hover.Container;
									break;
								case DockSelectorArea.Top:
									cPos = hover.Position.ToTop();
									target = hover.Container;
									break;
								case DockSelectorArea.Bottom:
									cPos = hover.Position.ToBottom();
									target = hover.Container;
									break;
								case DockSelectorArea.Center:
									cPos = hover.Position;
									target = hover.Container;
									break;
							}
						}
					}

					// The far guides beat any side chosen above and place the dragged control at
					// an edge of the hovered main container.
					switch (_SelectorHandler.SelectorArea)
					{
						case DockSelectorArea.FarLeft:
							cPos = CompactPosition.Left;
							target = hoverContainer;
							break;
						case DockSelectorArea.FarRight:
							cPos = CompactPosition.Right;
							target = hoverContainer;
							break;
						case DockSelectorArea.FarTop:
							cPos = CompactPosition.Top;
							target = hoverContainer;
							break;
						case DockSelectorArea.FarBottom:
							cPos = CompactPosition.Bottom;
							target = hoverContainer;
							break;
					}

					if ((cPos != CompactPosition.None) && (target != null))
					{
						ICompactContainer root = target.RootContainer;
						// While the content moves, _DropContainer marks the drop target so
						// ContentChanged does not release the floating form the drop is landing
						// in.
						_DropContainer = target;

						// The control leaves the root of the target container first; Put or
						// PutLeft and the like then add it back at the new spot.
						root.RemoveContent(fixControl);
						if (target == hoverContainer)
						{
							if (cPos == CompactPosition.Left)
								hoverContainer.PutLeft(fixControl);
							else if (cPos == CompactPosition.Right)
								hoverContainer.PutRight(fixControl);
							else if (cPos == CompactPosition.Top)
								hoverContainer.PutTop(fixControl);
							else if (cPos == CompactPosition.Bottom)
								hoverContainer.PutBottom(fixControl);
						}
						else
						{
							root.Put(fixControl, cPos);
						}

						_DropContainer = null;
					}
				}
			}
			// Ends the drag by clearing the dragged control, whether or not anything moved.
			if (_Dragger.Control is IDockControl)
				HandleDragDrop(_Dragger.Control as IDockControl, true);
		}

		void DockManager_ContentChanged(object sender, ContentEventArgs e)
		{
			if (sender is DockContainerControl)
			{
				var sndr = (DockContainerControl)sender;
				if (((ICompactContainer)sndr).IsEmpty(false))
				{
					// An emptied container releases its float form unless the drop in progress is
					// landing in the same root.
					if ((_DropContainer == null) || (_DropContainer.RootContainer != ((ICompactContainer)sndr).RootContainer)) // If DropContainer is, we'll display the floating form again.
					{
						var frm = sndr.FindForm();
						if (frm != null && FormFactory.ContainsForm(frm))
						{
#if WIN32API
							// Mono would leave the window of a form whose owner is cleared in a
							// hidden parent for good; the next use sets the owner again.
							frm.Owner = null;
#endif
							frm.Hide();
							frm.Controls.Clear();
							FormFactory.ReleaseForm(frm);
						}
					}
				}
			}
		}


		/// <summary>
		/// Causes the DockManager to display the undock selector, if the undock selector can be displayed.
		/// </summary>
		protected void ShowSelector()
		{
			// Guides are shown only while a docked control is dragged; a dragged float window has
			// no selector.
			if(_Dragger == null || !(_Dragger.Control is IDockControl))
				return;

			if (((IDockControl)_Dragger.Control).DockType == DockType.Floating)
				return;

			if (_SelectorHandler == null)
				_SelectorHandler = new DefaultDockSelectorHandler();

			// The area is reset on each call so a stale guide cannot be applied at drop.
			_SelectorHandler.SelectorArea = DockSelectorArea.None;
			var boundsArea = Rectangle.Empty;

			if (_HoveredContainer != null)
			{
				var main = (Control)_HoveredContainer;
				var frm = (Form)main.FindForm();
				var frmArea = frm.RectangleToScreen(frm.ClientRectangle);
				boundsArea = main.RectangleToScreen(main.ClientRectangle);
				// Far guides cover the part of the main container visible inside its form's client
				// area.
				frmArea.Intersect(boundsArea);
				_SelectorHandler.DisplayFar(frmArea);
			}
			else
			{
				_SelectorHandler.HideFar();
			}

			var tab = _HoveredControl as ITab;
			// Only display the selector if the dock control isn't the last tab control (if it is the last one,
			// we don't want to redock, we 'd rather see the floating form).
			if (_HoveredControl != null &&
				((_HoveredControl != _Dragger.Control) ||
				((tab.Container != null) && (tab.Container.VisibleTabCount > 1))))
			{
				if (_HoveredControl.DockType != DockType.Floating)
				{
					var ctl = _HoveredControl.Instance;
					var frm = (Form)ctl.FindForm();
					var ctlArea = ctl.RectangleToScreen(ctl.ClientRectangle);
					var frmArea = frm.RectangleToScreen(frm.ClientRectangle);
					frmArea.Intersect(ctlArea);
					if (_HoveredContainer != null)
						frmArea.Intersect(boundsArea);
					_SelectorHandler.Display(frmArea);
					return;
				}
			}
			_SelectorHandler.Hide();
		}

		/// <summary>
		/// Causes the dock manager to hide the undock selector, if the undock selector is visible.
		/// </summary>
		protected void HideSelector()
		{
			if (_SelectorHandler != null)
			{
				if (_SelectorHandler.Visible)
					_SelectorHandler.Hide();
				if (_SelectorHandler.VisibleFar)
					_SelectorHandler.HideFar();
			}
		}

		/// <summary>
		/// Releases all resources used by the System.Component.
		/// </summary>
		/// <param name="disposing"> Determines whether the ressources attach to the underlying bobject should be released too.</param>
		/// <remarks>
		/// Set disposing to true is you can call the Dispose method on each managed object referenced by this component.
		/// </remarks>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_LinkedForm = null;
			}
			base.Dispose(disposing);
		}

		#region IMessageFilter Members

		/// <summary>
		/// Returns whether the message given should be filtered by this dock manager.
		/// </summary>
		/// <param name="m">The message to evaluate.</param>
		/// <returns>true if the event is to be filtered, otherwise false to allow the framework to process the event.</returns>
		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			if (m.Msg == User32.WM_MOUSEMOVE)
			{
				Control ctl = null;
				IDockControl dockCtl = null;
				DockMainContainerControl mainCtl = null;

				POINT pt = new POINT();
				pt.x = Control.MousePosition.X;
				pt.y = Control.MousePosition.Y;
				IntPtr h = User32.WindowFromPoint(pt);
				if (h != IntPtr.Zero)
					ctl = Control.FromHandle(h);

				// Walks up from the window under the cursor to the first Form, taking the nearest
				// dock control and main container on the way.
				while (ctl != null && !(ctl is Form))
				{
					if (dockCtl == null && ctl is IDockControl)
						dockCtl = ctl as IDockControl;
					else if (mainCtl == null && ctl is DockMainContainerControl)
						mainCtl = ctl as DockMainContainerControl;

					if ((dockCtl != null) && (mainCtl != null))
						break;

					ctl = ctl.Parent;
				}

				if (_HoveredContainer == null)
				{
					// Check for new
					if (mainCtl != null)
					{
						var area = mainCtl.ClientRectangle;
						if (area.Contains(mainCtl.PointToClient(Control.MousePosition)) && IsValidCapture(mainCtl))
							SetHoveredContainer(mainCtl);
					}
				}
				else
				{
					// Check for clear
					var area = _HoveredContainer.ClientRectangle;
					// Hover is cleared only when the mouse leaves and capture allows it, so a
					// control keeping mouse capture stays hovered.
					if (_HoveredContainer.IsDisposed || !area.Contains(_HoveredContainer.PointToClient(Control.MousePosition)) && IsValidCapture(_HoveredContainer))
						SetHoveredContainer(null);
				}

				if (_HoveredControl == null)
				{
					// Check for new
					if (dockCtl != null)
					{
						var area = dockCtl.Instance.ClientRectangle;
						if (area.Contains(dockCtl.Instance.PointToClient(Control.MousePosition)) && IsValidCapture(dockCtl.Instance))
							SetHoveredControl(dockCtl);
					}
				}
				else
				{
					// Check for clear
					var area = _HoveredControl.Instance.ClientRectangle;
					if (_HoveredControl.Instance.IsDisposed || !area.Contains(_HoveredControl.Instance.PointToClient(Control.MousePosition)) && IsValidCapture(_HoveredControl.Instance))
						SetHoveredControl(null);
				}
			}
			return false;
		}

		/// <summary>
		/// With no capture the hover change is allowed; with capture it is allowed only when
		/// capture is held by a dragger window in a different form than the control, as during a
		/// drag.
		/// </summary>
		bool IsValidCapture(Control c)
		{
			IntPtr captureHandle = User32.GetCapture();
			if (captureHandle == IntPtr.Zero)
				return true;

			Control capture = Control.FromHandle(captureHandle);
			if (capture != null)
			{
				Form frmCapture = capture.FindForm();
				if ((frmCapture != c.FindForm()) && frmCapture is ControlDragger.DraggerForm)
					return true;
			}
			return false;
		}
		#endregion

		#region Subclasses
		/// <summary>
		/// Holds the container and position of content before it was moved to an auto-hide strip,
		/// for restoring later.
		/// </summary>
		class CompactDisplaceBackup
		{
			private ICompactContainer _Container;
			private CompactPosition _Position;

			public ICompactContainer Container
			{
				get { return _Container; }
			}

			public CompactPosition Position
			{
				get { return _Position; }
			}

			public CompactDisplaceBackup(ICompactContainer container, CompactPosition position)
			{
				_Container = container;
				_Position = position;
			}
		} 
		#endregion
	}
}
