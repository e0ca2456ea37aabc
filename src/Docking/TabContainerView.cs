using System;
using System.Drawing;
using System.Windows.Forms;

using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Security.Permissions;

namespace EvroVio.UI.Docking
{
    #region TabContainerView

    /// <summary>
    /// Defines the default tab browser control
    /// </summary>
    /// <remarks>
    /// <para>
    /// Acts as both a tab view and a tab contaner control hosting a number of tabs
    /// </para>
    /// </remarks>
    [DesignerCategory("Code")]
    public class TabContainerView
        : ContainerControl, ITabContainer
    {
        #region Fields

        private ITabContainer _TabContainer;
        private TabType _TabType;
        private Boolean _ShowBorder;
        private Boolean _IsOverlapping;

        private IDockRender _Render;

        /// <summary>
        /// Holds the memory of the tab that the mouse has clicked on, if any
        /// </summary>
        private ITab _MouseDownTab;
        /// <summary>
        /// Holds the memory of the tab that the mouse is currently over, if any
        /// </summary>
        private ITab _MouseOverTab;
        /// <summary>
        /// Rectangle to track location of mouse, Rectangle.Empty means inAction = false
        /// </summary>
        private Rectangle _DragRect;
        /// <summary>
        /// Previous tab that mouse has been moved over
        /// </summary>
        private ITab _MovedTab;
        /// <summary>
        /// Store the visible regions of each visible tab, this allows us for approximate hit-testing
        /// </summary>
        private Dictionary<ITab, Region> _TabRegions;

        private Boolean _ShowScroll;
        private Int32 _TabOffset;

        private WindowStatus _CloseButtonStatus;
        private Boolean _CloseButtonDown;

        private WindowStatus _TabListButtonStatus;
        private Boolean _StatusButtonDown;

        private WindowStatus _ScrollDownButtonStatus;
        private Boolean _ScrollDownButtonDown;

        private WindowStatus _ScrollUpButtonStatus;
        private bool _ScrollUpButtonDown;

        #endregion Fields

        #region Events

        /// <summary>
        /// The event occurs when the selection has changed on the collection
        /// </summary>
        public event TabSelectionChangedEventHandler SelectionChanged {
            add { _SelectionChanged += value; }
            remove { _SelectionChanged -= value; }
        }
        private event TabSelectionChangedEventHandler _SelectionChanged;

        /// <summary>
        /// The event occurs when the collection contes have changed
        /// </summary>
        public event TabListChangedEventHandler ListChanged {
            add { _ListChanged += value; }
            remove { _ListChanged -= value; }
        }
        private event TabListChangedEventHandler _ListChanged;

        /// <summary>
        /// Occurs prior to a tab closing
        /// </summary>
        public event TabClosingEventHandler TabClosing {
            add { _TabClosing += value; }
            remove { _TabClosing -= value; }
        }
        private event TabClosingEventHandler _TabClosing;

        /// <summary>
        /// Occurs after a tab has been closed
        /// </summary>
        public event TabClosedEventHandler TabClosed {
            add { _TabClosed += value; }
            remove { _TabClosed -= value; }
        }
        private event TabClosedEventHandler _TabClosed;

        #endregion Events

        #region  Public

        /// <summary>
        /// Gets/sets the tab type for this tab container
        /// </summary>
        public TabType TabType {
            get { return _TabType; }
            set {
                if (_TabType != value) {
                    _TabType = value;
                    InvalidateAsRequired();
                }
            }
        }

        /// <summary>
        /// Gets/sets whether to display a border around this control, or not
        /// </summary>
        /// <remarks>
        /// <para>If the control is hosted in a DockContainerControl then you don't need a border, since the DCC does it for you</para>
        /// </remarks>
        public Boolean ShowBorder {
            get { return _ShowBorder; }
            set {
                if (_ShowBorder != value) {
                    _ShowBorder = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets whether to overlap tab headings and place overlapped tabs in order
        /// </summary>
        public Boolean IsOverlapping {
            get { return _IsOverlapping; }
            set {
                if (_IsOverlapping != value) {
                    _IsOverlapping = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets the renderer for this docking container control
        /// </summary>
        /// <remarks>
        /// <para>
        /// Inherits the render from the parent DockContainerControl, if the renderer
        /// remains unassigned.  Returns a default renderer if no parent is available
        /// </para>
        /// </remarks>
        [DefaultValue(null)]
        [Category("Docking Framework"), Description("Gets or sets the renderer for this docking container control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
        public IDockRender Render {
            // Resolution order: an assigned renderer, then the parent DockContainerControl's
            // renderer, then DockManager.DefaultDockRender. Setting null restores the inherited
            // lookup.
            get {
                // if the renderer is null then check for GetParent() as
                // a first option, DockContainerControl will render this tab container and pass it's 
                // render down to us, if it is not null simply use that
                if (_Render == null) {
                    Control parent = this.Parent;
                    if (parent != null) {
                        if (parent is DockContainerControl) {
                            DockContainerControl dcc = parent as DockContainerControl;
                            if (dcc.Render != null)
                                return dcc.Render;
                        }
                    }
                    return DockManager.DefaultDockRender;
                }
                else
                    return _Render;
            }
            set {
                if (value != _Render) {
                    _Render = value;
                    InvalidateAsRequired();
                }
            }
        }

        /// <summary>
        /// Gets the default size of the control
        /// </summary>
        protected override Size DefaultSize {
            get { return new Size(300, 300); }
        }

        /// <summary>
        /// Gets the client area that is to be used as layout, this is
        /// the area of the control not including scroll bars, AutoHide tabs,
        /// etc
        /// </summary>
        public override Rectangle DisplayRectangle {
            // Only the Top area reserves space: a 19 px strip across the full width. With
            // ShowBorder, the empty left, bottom and right areas each take 1 px. Example: 300x300
            // gives (1, 19, 298, 280) with the border and (0, 19, 300, 281) without.
            get {
                // get the client area
                Rectangle display = base.DisplayRectangle;

                //then chop off the areas reserved for AutoHideStripControl's
                Rectangle topTabs = GetButtonArea(AutoHideArea.Top);
                Rectangle leftTabs = GetButtonArea(AutoHideArea.Left);
                Rectangle bottomTabs = GetButtonArea(AutoHideArea.Bottom);
                Rectangle rightTabs = GetButtonArea(AutoHideArea.Right);

                // manual border at left Alternate Layout
                if (_ShowBorder) {
                    if (leftTabs == Rectangle.Empty)
                        leftTabs.Width += 1;
                    if (bottomTabs == Rectangle.Empty)
                        bottomTabs.Height += 1;
                    if (rightTabs == Rectangle.Empty)
                        rightTabs.Width += 1;
                }

                return new Rectangle(display.Left + leftTabs.Width, display.Top + topTabs.Height, display.Width - leftTabs.Width - rightTabs.Width, display.Height - topTabs.Height - bottomTabs.Height);
            }
        }

        /// <summary>
        /// Raises the SelectionChanged event for this control
        /// </summary>
        protected virtual void OnSelectionChanged(TabSelectionChangedEventArgs e) {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a NullReferenceException. The same pattern is used by the
            // other On methods.
            TabSelectionChangedEventHandler handler = _SelectionChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises the ListChanged event for this control
        /// </summary>
        protected virtual void OnListChanged(TabListChangedEventArgs e) {
            TabListChangedEventHandler handler = _ListChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Returns the number of tabs in the collection
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property returns the total number of tabs in the collection
        /// the tabs may be visible or hidden. You can use VisibleTabCount to
        /// retreive the number of tabs flagged as visible
        /// </para>
        /// </remarks>
        public virtual Int32 TabCount {
            get { return _TabContainer.TabCount; }
        }

        /// <summary>
        /// Returns the number of visible tabs in the collection
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property can be called to get the number of visible tabs. This involves iterating the collection
        /// each time so do not go mad.
        /// </para>
        /// </remarks>
        public virtual Int32 VisibleTabCount {
            get { return _TabContainer.VisibleTabCount; }
        }

        /// <summary>
        /// Returns the internal collection of tabs
        /// </summary>
        public virtual ITabCollection Tabs {
            get { return _TabContainer.Tabs; }
        }

        /// <summary>
        /// Gets/sets the selected tab
        /// </summary>
        public virtual ITab SelectedTab {
            get { return _TabContainer.SelectedTab; }
            set { _TabContainer.SelectedTab = value; }
        }

        public virtual ITab GetFirstVisibleTab() {
            return _TabContainer.GetFirstVisibleTab();
        }

        public virtual ITab GetLastVisibleTab() {
            return _TabContainer.GetLastVisibleTab();
        }

        public virtual ITabCollection GetAllVisibleTabs() {
            return _TabContainer.GetAllVisibleTabs();
        }

        public virtual void SelectNearestTab(ITab tab) {
            _TabContainer.SelectNearestTab(tab);
        }

        /// <summary>
        /// Moves the specified tab to a new index
        /// </summary>
        /// <param name="tab">The tab to move</param>
        /// <param name="newIndex">the new index of the tab</param>
        /// <remarks>
        /// <para>The new index is the index of the destination slot, not the index of an existing tab. This means it
        /// inserts BEFORE this tab (but after the previous tab)
        /// </para>
        /// </remarks>
        public virtual Boolean MoveTab(ITab tab, Int32 newIndex) {
            return _TabContainer.MoveTab(tab, newIndex);
        }

        public virtual void AddTab(ITab tab) {
            _TabContainer.AddTab(tab);
        }

        public virtual void InsertTab(ITab tab, Int32 index) {
            _TabContainer.InsertTab(tab, index);
        }

        public virtual Boolean RemoveTab(ITab tab) {
            return _TabContainer.RemoveTab(tab);
        }

        #endregion Public

        #region Internal

        /// <summary>
        /// Raises the TabClosing event
        /// </summary>
        protected virtual void OnTabClosing(TabClosingEventArgs e) {
            TabClosingEventHandler handler = _TabClosing;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises the TabClosed event
        /// </summary>
        protected virtual void OnTabClosed(TabClosedEventArgs e) {
            TabClosedEventHandler handler = _TabClosed;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// A designer-created instance gets its own TabContainer. The internal constructor lets an
        /// existing container be shared instead.
        /// </summary>
        public TabContainerView()
            : this(null) {
        }

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        internal TabContainerView(ITabContainer tabContainer) {
            // setup various style flags for the control
            AllowDrop = true;
            BackColor = SystemColors.Control;
            MinimumSize = new Size(65, 45);

            // UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer together paint off-screen
            // without a separate background erase. ResizeRedraw repaints the whole control on
            // every resize.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            if (tabContainer == null) {
                tabContainer = new TabContainer();
            }

            _TabContainer = tabContainer;
            _TabType = TabType.Document;
            _IsOverlapping = false;

            _Render = null;

            _MouseDownTab = null;
            _MouseOverTab = null;
            _DragRect = Rectangle.Empty;
            _MovedTab = null;
            _TabRegions = new Dictionary<ITab, Region>();

            _ShowScroll = false;
            _TabOffset = 0;

            _CloseButtonStatus = WindowStatus.Inactive;
            _CloseButtonDown = false;

            _TabListButtonStatus = WindowStatus.Inactive;
            _StatusButtonDown = false;

            _ScrollDownButtonStatus = WindowStatus.Inactive;
            _ScrollDownButtonDown = false;

            _ScrollUpButtonStatus = WindowStatus.Inactive;
            _ScrollUpButtonDown = false;

            // attach events to the collection
            _TabContainer.SelectionChanged += _TabContainer_SelectionChanged;
            // All tab state lives in the container, and the view only reacts to its events. That
            // keeps scrolling, repaint and the hosted page in step with changes made through
            // either object.
            _TabContainer.ListChanged += _TabContainer_ListChanged;
        }

        /// <summary>
        /// Opportunity to hook into the LayoutEvent and re-layout our contained control
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e) {
            base.OnLayout(e);

            Control affectedControl = e.AffectedControl;
            String property = e.AffectedProperty;

            //the bounds usually end up being affected, whe the control goes into auto-hide or gets docked somewhere, so
            //just check now and then
            if ((e.AffectedComponent == this || e.AffectedComponent == null) && property == "Bounds") {
                // Only this control's own Bounds changes redo scrolling and page placement; layout
                // passes for children are ignored.
                UpdateScrollStatus();
                UpdateSelectionStatus(null);
            }
        }

        /// <summary>
        /// Hooks into the OnVisibleChanged event and layouts out the tabs, repaints, etc
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);

            //hey, we're getting visible after being invisible so lay ourself out and repaint
            if (Visible) {
                UpdateSelectionStatus(null);
            }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
        }

        /// <summary>
        /// The focus given to the view itself, as Mono gives it when the form is activated again
        /// after a click into a page, goes on to the selected page.
        /// </summary>
        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);
            if (SelectedTab != null && SelectedTab.Page is Control)
                ((Control)SelectedTab.Page).Focus();
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                Point pt = e.Location;
                Rectangle headingRect = GetButtonArea(AutoHideArea.Top);
                Rectangle buttonRect = Rectangle.Empty;

                // Presses outside the 19 px heading are passed straight to the base class.
                if (headingRect.Contains(pt)) {
                    // Check first for the window buttons
                    buttonRect = GetButtonRectangle(headingRect, ButtonType.CloseTab, _CloseButtonStatus);
                    if (buttonRect.Contains(pt)) {
                        if (!_CloseButtonDown) {
                            _CloseButtonDown = true;
                            _StatusButtonDown = false;
                            _ScrollDownButtonDown = false;
                            _ScrollUpButtonDown = false;
                            UpdateStatus();
                        }
                        // Capture ensures MouseUp arrives even if the button is released outside
                        // the control. The action only fires when the release is inside the same
                        // button.
                        this.Capture = true;
                        return;
                    }
                    buttonRect = GetButtonRectangle(headingRect, ButtonType.TabList, _TabListButtonStatus);
                    if (buttonRect.Contains(pt)) {
                        if (!_StatusButtonDown) {
                            _CloseButtonDown = false;
                            _StatusButtonDown = true;
                            _ScrollDownButtonDown = false;
                            _ScrollUpButtonDown = false;
                            UpdateStatus();
                        }
                        this.Capture = true;
                        return;
                    }
                    buttonRect = GetButtonRectangle(headingRect, ButtonType.ScrollDown, _ScrollDownButtonStatus);
                    if (buttonRect.Contains(pt)) {
                        if (!_ScrollDownButtonDown) {
                            _CloseButtonDown = false;
                            _StatusButtonDown = false;
                            _ScrollDownButtonDown = true;
                            _ScrollUpButtonDown = false;
                            UpdateStatus();
                        }
                        this.Capture = true;
                        return;
                    }
                    buttonRect = GetButtonRectangle(headingRect, ButtonType.ScrollUp, _ScrollUpButtonStatus);
                    if (buttonRect.Contains(pt)) {
                        if (!_ScrollUpButtonDown) {
                            _CloseButtonDown = false;
                            _StatusButtonDown = false;
                            _ScrollDownButtonDown = false;
                            _ScrollUpButtonDown = true;
                            UpdateStatus();
                        }
                        this.Capture = true;
                        return;
                    }

                    // None of the buttons was selected
                    _CloseButtonDown = false;
                    _StatusButtonDown = false;
                    _ScrollDownButtonDown = false;
                    _ScrollUpButtonDown = false;

                    ITab downTab = GetTabAtPoint(pt);
                    if (downTab != null) {
                        // The drag threshold is a SystemInformation.DragSize box centred on the
                        // press point. Example: a 4x4 size at (100,10) gives (98,8,4,4). A zero
                        // size falls back to 3x3, giving (99,9,3,3).
                        _DragRect.Location = pt;
                        _DragRect.Size = SystemInformation.DragSize;
                        if (_DragRect.Size == Size.Empty) {
                            _DragRect.Width = 3;
                            _DragRect.Height = 3;
                        }
                        _DragRect.Offset(-_DragRect.Width / 2, -_DragRect.Height / 2);

                        _MouseDownTab = downTab;
                        if (this.SelectedTab != downTab)
                            this.SelectedTab = downTab;
                        else
                            this.Invalidate(); // full repaint required to get this control to look like it was selected
                        // The focus goes into the clicked tab's page (not the one shown at the
                        // press), which makes its pane the active one.
                        if (downTab.Page is Control)
                            ((Control)downTab.Page).Select();
                        this.Capture = true;
                    }
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            Point pt = e.Location;
            Rectangle headingRect = GetButtonArea(AutoHideArea.Top);
            Rectangle buttonRect = Rectangle.Empty;

            if (e.Button == MouseButtons.Left) {
                if (_MouseDownTab != null) {
                    _MouseDownTab = null;
                    Invalidate();
                }

                #region Close pressed
                if (_CloseButtonDown) {
                    buttonRect = GetButtonRectangle(headingRect, ButtonType.CloseTab, _CloseButtonStatus);

                    // Close acts on the selected tab, not the tab under the pointer. A handler can
                    // veto it through Cancel.
                    if (buttonRect.Contains(pt)) {
                        ITab currentTab = this.SelectedTab;
                        if (currentTab != null) {
                            TabClosingEventArgs arg = new TabClosingEventArgs(currentTab);
                            OnTabClosing(arg);

                            if (!arg.Cancel) {
                                // do not actually remove the tab, TabContainer should do that when a tab is closed
                                currentTab.Visible = false;
                                // TabClosed is raised only after the tab is hidden and
                                // SelectNearestTab has run.
                                SelectNearestTab(currentTab); // make selected tab an appropriate nearest tab
                                OnTabClosed(new TabClosedEventArgs(currentTab));
                            }
                        }
                    }
                }
                #endregion Close pressed

                    #region Status pressed
                else if (_StatusButtonDown) {
                    buttonRect = GetButtonRectangle(headingRect, ButtonType.TabList, _TabListButtonStatus);

                    if (buttonRect.Contains(pt)) {
                        // The menu lists visible tabs only, tagging each item with its tab for
                        // tabMenu_ItemClicked. The handlers are detached again in tabMenu_Closed.
                        ContextMenuStrip tabMenu = new ContextMenuStrip();

                        tabMenu.ItemClicked += tabMenu_ItemClicked;
                        tabMenu.Closing += tabMenu_Closing;
                        tabMenu.Closed += tabMenu_Closed;

                        foreach (ITab tab in this.Tabs) {
                            if (tab.Visible) {
                                ToolStripItem item = tabMenu.Items.Add(tab.Title, tab.Icon);
                                item.Tag = tab;
                            }
                        }

                        tabMenu.Show(this.PointToScreen(pt));
                    }
                }
                #endregion Status pressed

                    #region ScrollDown
                else if (_ScrollDownButtonDown) {
                    buttonRect = GetButtonRectangle(headingRect, ButtonType.ScrollDown, _ScrollDownButtonStatus);
                    // ScrollDown moves the row 10 px left and ScrollUp 10 px right.
                    if (buttonRect.Contains(pt))
                        _TabOffset -= 10;
                }
                #endregion Scroll Down

                    #region ScrollUp
                else if (_ScrollUpButtonDown) {
                    buttonRect = GetButtonRectangle(headingRect, ButtonType.ScrollUp, _ScrollUpButtonStatus);
                    if (buttonRect.Contains(pt))
                        _TabOffset += 10;
                }
                #endregion Scroll Up

                // update the button states
                _CloseButtonDown = false;
                // Button flags are cleared before UpdateScrollStatus and UpdateStatus. That way
                // the pressed look is dropped, and the selected tab's margins are reapplied to the
                // new offset, which can undo part of a scroll step.
                _StatusButtonDown = false;
                _ScrollDownButtonDown = false;
                _ScrollUpButtonDown = false;
                UpdateScrollStatus();
                UpdateStatus();

                //reset the drag rect
                if (_DragRect != Rectangle.Empty)
                    _DragRect = Rectangle.Empty;
                    
                this.Capture = false;
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// The first condition starts a drag when the pointer leaves the drag rectangle. The second
        /// continues it on every later move, because _DragRect is cleared once dragging starts.
        /// Either way the hover update is skipped while dragging.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            // see if we need to start a drag-operation with the pages around
            // different panes
            if ((_DragRect != Rectangle.Empty && !_DragRect.Contains(e.Location)) ||
                (_DragRect == Rectangle.Empty && _MouseDownTab != null)
            ) {
                this.Capture = true;
                DragTab(_MouseDownTab, e.Location);
                _DragRect = Rectangle.Empty;
                return;
            }

            ITab tab = GetTabAtPoint(e.Location);
            if (_MouseOverTab != tab)
                _MouseOverTab = tab;

            UpdateStatus();
        }

        protected override void OnMouseLeave(EventArgs e) {
            _MouseOverTab = null;
            UpdateStatus();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Begin the wacky operation where we reorder the tab being dragged, etc
        /// </summary>
        /// <param name="tab">Tab to drag</param>
        /// <param name="mousePosition">mouse position</param>
        private void DragTab(ITab tab, Point mousePosition) {
            // Reorders only while the pointer is inside the top strip. Uses approximate
            // hit-testing, so tabs that have no stored region still count as targets.
            Rectangle tabsRect = GetButtonArea(AutoHideArea.Top);
            if (_TabContainer.TabCount > 0 && tabsRect.Contains(mousePosition)) {
                ITab destinationTab = null;
                Rectangle rect = Rectangle.Empty;

                GetTabInfo(mousePosition, true, ref destinationTab, ref rect);
                if (destinationTab != null && destinationTab != tab) {
                    // apply source tab, destination tab swapping automatically
                    bool proceed = true;
                    // Right after a swap the pointer is still over the tab it just passed. The
                    // move back is only made once the pointer crosses half that tab's width in the
                    // direction of travel, which stops the two tabs swapping on every mouse move.
                    // Example: target Left 100, Width 80 — moving forward needs X > 140, moving
                    // backward needs X < 140.
                    if (destinationTab == _MovedTab) {
                        int mX = mousePosition.X;
                        int hX = mX - rect.Left;
                        int sX = rect.Right - mX;
                        if (tab.Index < destinationTab.Index) {
                            // moving forward
                            proceed = hX > rect.Width / 2;
                        } else {
                            // moving backward
                            proceed = sX > rect.Width / 2;
                        }
                    }
                    // _MovedTab remembers the last swap target for the half-width test above.
                    if (proceed) {
                        _TabContainer.MoveTab(tab, destinationTab.Index);
                        _MovedTab = destinationTab;
                    }
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            // just delegate to the appropriate methods
            Graphics g = e.Graphics;
            GraphicsState state = g.Save();
            Rectangle tabsRect = GetButtonArea(AutoHideArea.Top);

            // delegate the paint to an overridable local method
            if (tabsRect.Width > 0 && tabsRect.Height > 0) {
                DrawTabBar(g, tabsRect, tabsRect, AutoHideArea.Top, _TabContainer);
            }

            //draw the border
            if (_ShowBorder) {
                IDockRender render = this.Render;
                Rectangle rect = this.ClientRectangle;
                // The border starts under the tab strip and leaves out the top side, which the
                // strip covers. Example: client 300x300 gives (0, 19, 300, 281).
                rect.Y += tabsRect.Bottom;
                rect.Height -= tabsRect.Bottom;
                render.DrawBorder(g, GetTabStatus(SelectedTab), DockType.TabbedDocument, rect, Rectangle.Empty, BorderSide.Bottom | BorderSide.Left | BorderSide.Right, 1);
            }

            g.Restore(state);
        }

        /// <summary>
        /// Draws the tab bar for the specified position
        /// </summary>
        /// <param name="g">The context to draw in</param>
        /// <param name="drawRect">context draw area, may be different from barArea due to overlapping</param>
        /// <param name="barArea">The area that we consider ourselves to be drawing</param>
        /// <param name="position">The position</param>
        /// <param name="c">The tab contianer we are drawing tabs for</param>
        protected virtual void DrawTabBar(Graphics g, Rectangle drawArea, Rectangle barArea, AutoHideArea position, ITabContainer tabContainer) {
            GraphicsState state = null;

            //painting the tabs
            state = g.Save();
            // Each part is drawn between Save and Restore. The tab list leaves the clip excluded
            // and the transform shifted by _TabOffset, which would otherwise hide and displace the
            // buttons.
            DrawTabList(g, drawArea, barArea, position, tabContainer);
            g.Restore(state);

            //painting the status buttons
            state = g.Save();
            DrawControlBar(g, drawArea, barArea, position, tabContainer);
            g.Restore(state);
        }

        /// <summary>
        /// Draws the tab list
        /// </summary>
        /// <param name="g">The graphics context to draw in</param>
        /// <param name="drawArea">The context draw area may be different from barArea due to overlapping</param>
        /// <param name="barArea">The area this control thinks it's painting in</param>
        /// <param name="position">The position of the items we are drawing</param>
        /// <param name="c">The tab container that holds tabs we draw</param>
        protected void DrawTabList(Graphics g, Rectangle drawArea, Rectangle barArea, AutoHideArea position, ITabContainer tabContainer) {
            if (tabContainer != null && tabContainer.TabCount > 0) {
                Rectangle tabDisplay = drawArea;
                Rectangle controlArea = GetButtonRectangle(drawArea, ButtonType.ScrollUp, _ScrollUpButtonStatus);
                // tabDisplay is the button block: from ScrollUp's left edge to the right edge of
                // the strip. Width is computed from the old Right before X moves. Example: on a
                // 300 px strip it becomes X 234, width 66.
                tabDisplay.Width = tabDisplay.Right - controlArea.Left; // chop off the controls
                tabDisplay.X = controlArea.Left;

                ITabCollection visibleTabs = tabContainer.GetAllVisibleTabs();
                // For the 19 px strip the tabs are drawn in Y 5, height 13. After the one-pixel
                // trim below they are height 12, giving an overlap of 12 - 5 = 7.
                drawArea.Y += 5;
                drawArea.Height -= 6;

                if (visibleTabs != null && visibleTabs.Count > 0) {
                    IDockRender render = this.Render;
                    Matrix tabTransform = GetTabBackgroundTransform(position, drawArea);

                    //used to pass tab rectangles around calls
                    Rectangle rect = drawArea;
                    Rectangle d = Rectangle.Empty;
                    ITab selTab = this.SelectedTab;
                    Rectangle currentRect = Rectangle.Empty;

                    // stupid GDI+ graphics memory management strikes again
                    // just draw all the tabs without the selected tab
                    // then draw the selected tab so it appears on top
                    GraphicsContainer container = null; //don't declare this within the loop - it's sucky on the GC
                    GraphicsContainer container2 = null;

                    Int32 tabCount = visibleTabs.Count;
                    Font font = this.Font;

                    StringFormat format = new StringFormat();
                    format.FormatFlags = StringFormatFlags.NoWrap;
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
                    format.Trimming = StringTrimming.EllipsisCharacter;

                    if (this.RightToLeft == RightToLeft.Yes)
                        format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

                    #region Draw Selected tab Background
                    //now draw the background of the selected tab first - this sets it off nicely from the other dudes
                    WindowStatus tabStatus = GetTabStatus(selTab);
                    container2 = g.BeginContainer();
                    {
                        //set transform and draw the current tab
                        g.Transform = tabTransform;

                        //draw everything as required
                        render.DrawTabListBackground(g, tabContainer, rect, this._TabType, tabStatus);

                        g.ResetTransform();
                    }
                    g.EndContainer(container2);
                    #endregion

                    // Each tab's clip below leaves out the button block, given here in the scrolled
                    // coordinates, so scrolled tabs do not paint under the buttons. The paint clip
                    // is dropped first: libgdiplus would move it (and an exclusion made before the
                    // container) by the scroll offset, cutting the tabs short of the buttons.
                    Rectangle buttons = tabDisplay;
                    buttons.X -= _TabOffset;
                    g.ResetClip();
                    g.TranslateTransform(_TabOffset, 0);

                    //now iterate tabs once more and draw the background just for them
                    container = g.BeginContainer();

                    #region Fix max width
                    // reduce the tab area width so we can fit
                    rect.Width -= 1;
                    rect.Height -= 1;

                    //these tiny drawing pixel errors are slowly driving me mad, but it's really close!
                    d.Location = rect.Location;
                    d.X += 2;
                    d.Width = 200;
                    d.Height = rect.Height; // won't change
                    #endregion

                    // Draw selected tab last so that it appears atop the other tabs.
                    for (Int32 i = 0; i < tabCount || selTab != null; ++i) {
                        // build the rectangle for the new tab we are about to draw
                        ITab currentTab;
                        // The loop runs one pass past the visible tabs while selTab is set. On the
                        // normal pass the selected tab only has its rectangle saved in
                        // currentRect. On the extra pass it is drawn from that rectangle, and
                        // selTab is cleared so the loop stops. Because it is painted last, the
                        // selected tab sits on top of any overlapping neighbours.
                        if (i < tabCount) {
                            currentTab = visibleTabs[i];
                            
                            // calculate the width of each tab based on text width * 2
                            // width must be calculated each time in case the text has changed,
                            // (or the icons placed in the tabs)
                            d.Width = render.MeasureTabContent(g, currentTab, i, rect, rect, this._TabType, WindowStatus.Inactive, font, format).ToSize().Width + 1; //add one to get rid of it!!

                            //this is a another really bad way of optimizing the drawing so it doesn't approach O(n^2)
                            if (d.Left + _TabOffset >= tabDisplay.Left) {
                                // Once a tab's scrolled left edge reaches the button block, every
                                // later tab would be hidden. Setting i to tabCount skips them, but
                                // the extra pass for the selected tab still runs.
                                i = tabCount;
                                continue;
                            }
                        } else {
                            currentTab = selTab;
                            d = currentRect; // yes .NET being .NET it actually clones this :)
                            selTab = null;
                        }

                        if (currentTab != selTab) {
                            // apply overlapping if selected
                            int overlapAmount = 0;
                            // Each tab after the first is pulled left by its height minus 5. The
                            // clip then starts after the pulled-in part, so the previous tab's
                            // visible right edge is not painted over. The selected tab keeps its
                            // full clip, and its pull was made on the normal pass.
                            if (_IsOverlapping && i > 0 && i < tabCount) {
                                overlapAmount = d.Height - 5;
                                d.X -= overlapAmount;

                                // remove overlapping from selected tab
                                if (currentTab == tabContainer.SelectedTab)
                                    overlapAmount = 0;
                            }

                            // reduce the size of the clip area so we can only draw within these bounds, slightly larger than our tab (GDI+ can be a bit slack sometimes)
                            using (Region clip = new Region(new Rectangle(d.X + overlapAmount + 1, d.Y - 2, d.Width - overlapAmount + 1, d.Height + 4)))
                                g.Clip = clip;
                            g.ExcludeClip(buttons);
                            container2 = g.BeginContainer();
                            {
                                tabStatus = GetTabStatus(currentTab);
                                // Own container for the mirrored background: ending it restores
                                // transform and clip (Mono's ResetTransform after a mirror empties
                                // the clip, and the title then draws nothing). The mirror is
                                // multiplied in: libgdiplus would drop the scroll offset if it
                                // were assigned; GDI+ composes it either way.
                                GraphicsContainer background = g.BeginContainer();
                                g.MultiplyTransform(tabTransform);

                                //make sure you match this up with the call in MeasureIconRectangle()
                                render.DrawTabBackground(g, currentTab, i, d, rect, this._TabType, tabStatus);
                                g.EndContainer(background);
                                render.DrawTabContent(g, currentTab, i, d, rect, this._TabType, tabStatus, font, format);

                                // store the visible region for this tab so we can do approximate hit-testing later if need be
                                if (!g.Clip.IsInfinite(g)) {
                                    // Graphics.Clip returns a new Region, so the stored entry is
                                    // not altered by later clip changes. Each repaint replaces a
                                    // tab's entry, and tabs not painted yet have none.
                                    Region visibleRegion = g.Clip, replaced;
                                    if (_TabRegions.TryGetValue(currentTab, out replaced))
                                        replaced.Dispose();
                                    _TabRegions[currentTab] = visibleRegion;
                                }
                            }
                            g.EndContainer(container2);
                        }
                        else {
                            // The selected tab is pulled left as hit-testing does, and so are
                            // the tabs after it.
                            if (_IsOverlapping && i > 0)
                                d.X -= d.Height - 5;
                            currentRect = d;
                        }

                        // The next tab starts at this tab's measured right edge; overlap is then
                        // subtracted from that start.
                        d.X += d.Width;
                    }

                    g.EndContainer(container);
                    format.Dispose();
                    tabTransform.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws the control bar at the tab bar control positions (tabs, scrollbars, toggle options, etc)
        /// </summary>
        /// <param name="g">The context to draw in</param>
        /// <param name="drawRect">Draw area</param>
        /// <param name="barArea">The area that the bar thinks it's drawing in</param>
        /// <param name="position">The position of the bar we are drawing in</param>
        /// <param name="tabContainer">The tab container we hosting these tabs</param>
        protected virtual void DrawControlBar(Graphics g, Rectangle drawArea, Rectangle barArea, AutoHideArea position, ITabContainer tabContainer) {
            IDockRender render = this.Render;
            Rectangle buttonRect = drawArea;
            Rectangle r = Rectangle.Empty;

            r = GetButtonRectangle(buttonRect, ButtonType.CloseTab, _CloseButtonStatus);
            if (r != Rectangle.Empty)
                render.DrawButton(g, WindowStatus.Inactive, DockType.TabbedDocument, r, ButtonType.CloseTab, _CloseButtonStatus);

            r = GetButtonRectangle(buttonRect, ButtonType.TabList, _TabListButtonStatus);
            if (r != Rectangle.Empty) {
                // While the row overflows, the tab list button is drawn as the TabListStack
                // variant.
                if (_ShowScroll)
                    render.DrawButton(g, WindowStatus.Inactive, DockType.TabbedDocument, r, ButtonType.TabListStack, _TabListButtonStatus);
                else
                    render.DrawButton(g, WindowStatus.Inactive, DockType.TabbedDocument, r, ButtonType.TabList, _TabListButtonStatus);
            }

            r = GetButtonRectangle(buttonRect, ButtonType.ScrollDown, _ScrollDownButtonStatus);
            if (r != Rectangle.Empty)
                render.DrawButton(g, WindowStatus.Inactive, DockType.TabbedDocument, r, ButtonType.ScrollDown, _ScrollDownButtonStatus);

            r = GetButtonRectangle(buttonRect, ButtonType.ScrollUp, _ScrollUpButtonStatus);
            if (r != Rectangle.Empty)
                render.DrawButton(g, WindowStatus.Inactive, DockType.TabbedDocument, r, ButtonType.ScrollUp, _ScrollUpButtonStatus);
        }

        /// <summary>
        /// Returns a transform matrix for the tab background calculation
        /// </summary>
        protected Matrix GetTabBackgroundTransform(AutoHideArea position, Rectangle tabsRect) {
            // Only Top and Right build a mirror transform. Any other position returns the
            // identity.
            Matrix matrix = new Matrix();

            //we only accomodate one panel, only a top stack like other IDE's
            int a, capLen, h;
            switch (position) {
                case AutoHideArea.Top:
                    a = tabsRect.Top + tabsRect.Height / 2;
                    // capLen restores the pixel lost in Height / 2 for odd heights; without it the
                    // flip would be off by one.
                    capLen = tabsRect.Height % 2;

                    // Matrix.Multiply prepends by default, so a point is translated by -a-capLen,
                    // flipped, then translated by a. The result is y' = 2a + capLen - y, which
                    // swaps the rectangle's top and bottom edges. Example: top 5, height 13 gives
                    // a = 11, capLen = 1, so y 5 maps to 18 and 18 maps to 5.
                    matrix.Multiply(new Matrix(1, 0, 0, 1, 0, a));
                    matrix.Multiply(new Matrix(1, 0, 0, -1, 0, 0));
                    matrix.Multiply(new Matrix(1, 0, 0, 1, 0, -a - capLen));
                    break;
                case AutoHideArea.Right:
                    h = tabsRect.Top + tabsRect.Height / 2;
                    capLen = tabsRect.Height % 2;

                    matrix.Multiply(new Matrix(1, 0, 0, 1, 0, h));
                    matrix.Multiply(new Matrix(1, 0, 0, -1, 0, 0));
                    matrix.Multiply(new Matrix(1, 0, 0, 1, 0, -h - capLen));
                    break;
            }

            return matrix;
        }

        /// <summary>
        /// A pressed tab outranks selection and hover. It reports Dragging once the drag threshold
        /// is passed (_DragRect empty) and Selected before that.
        /// </summary>
        private WindowStatus GetTabStatus(ITab tab) {
            if (tab != null) {
                if (tab == _MouseDownTab) {
                    if (_DragRect == Rectangle.Empty)
                        return WindowStatus.Dragging;
                    return WindowStatus.Selected;
                } else if (tab == this.SelectedTab) {
                    if (tab == _MouseOverTab)
                        return WindowStatus.HoveredActive;
                    return WindowStatus.Active;
                } else if (tab == _MouseOverTab)
                    return WindowStatus.HoveredInactive;
            }

            return WindowStatus.Inactive;
        }

        private ITab GetTabAtPoint(Point pt) {
            return GetTabAtPoint(pt, false);
        }

        private ITab GetTabAtPoint(Point pt, Boolean approximate) {
            ITab tab = null;
            Rectangle d = Rectangle.Empty;

            GetTabInfo(pt, approximate, ref tab, ref d);

            return tab;
        }

        private Rectangle GetTabRect(ITab tab) {
            Rectangle rect = Rectangle.Empty;

            GetTabInfo(Point.Empty, true, ref tab, ref rect);

            return rect;
        }

        /// <summary>
        /// Returns the specified tab at the specified position
        /// </summary>
        /// <param name="pt">The coordinates to hit-test</param>
        /// <param name="approximate">If true then only hit-test against the rectangle area of the strip and not any linked controls around it</param>
        /// <param name="tabRet">The tab to return, or null if it doesn't exist</param>
        /// <param name="tabRect">The rect to return, or empty if the tab doesn't exist</param>
        private void GetTabInfo(Point pt, Boolean approximate, ref ITab tabRet, ref Rectangle tabRect) {
            AutoHideArea position = AutoHideArea.None;
            Rectangle tabsRect = GetButtonArea(AutoHideArea.Top);

            // are we scrolling or are we no where near the right bits?
            if (!tabsRect.Contains(pt)) {
                // Only the Top area is non-empty, so a point outside it ends with an empty
                // rectangle. Deflating that leaves a negative height, and the method returns
                // without a hit.
                if (!(tabsRect = GetButtonArea(AutoHideArea.Left)).Contains(pt)) {
                    if (!(tabsRect = GetButtonArea(AutoHideArea.Bottom)).Contains(pt)) {
                        if (!(tabsRect = GetButtonArea(AutoHideArea.Right)).Contains(pt))
                            tabsRect = Rectangle.Empty;
                    }
                }
            }

            Rectangle tabDisplay = tabsRect;
            Rectangle controlArea = GetButtonRectangle(tabsRect, ButtonType.ScrollUp, _ScrollUpButtonStatus);
            tabDisplay.Width = tabDisplay.Right - controlArea.Left; // chop off the controls
            tabDisplay.X = controlArea.Left;


            //deflate some to account for the margins being drawn
            tabsRect.Y += 5;
            // Hit-testing deflates the strip by 5 and 6 px, as DrawTabList does, so the tabs are
            // laid out as drawn: on the 19 px strip Y 5, height 13, overlap 12 - 5 = 7.
            tabsRect.Height -= 6;
            if (tabsRect.Width > 0 && tabsRect.Height > 0) {
                // A non-null tabRet on entry switches to lookup mode: the loop only fills tabRect
                // for that tab and ignores pt. Otherwise pt must lie in the strip but outside the
                // button block. && binds tighter than ||, so the point tests apply only in
                // hit-test mode.
                if (tabRet != null || tabsRect.Contains(pt) && !tabDisplay.Contains(pt)) {
                    IDockRender render = this.Render;
                    Graphics g = this.CreateGraphics();
                    // position is still AutoHideArea.None here, so GetTabBackgroundTransform
                    // returns the identity matrix for hit-testing.
                    Matrix tabTransform = GetTabBackgroundTransform(position, tabsRect);

                    //used to pass tab rectangles around calls
                    ITabCollection visibleTabs = this._TabContainer.GetAllVisibleTabs();
                    ITab selTab = null;
                    Rectangle rect = tabsRect;
                    Rectangle d = Rectangle.Empty;
                    Rectangle currentRect = Rectangle.Empty;

                    GraphicsContainer container = null; //don't declare this within the loop - it's sucky on the GC
                    GraphicsContainer container2 = null;

                    Int32 tabCount = visibleTabs.Count;
                    Font font = this.Font;

                    StringFormat format = new StringFormat();
                    format.FormatFlags = StringFormatFlags.NoWrap;
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
                    format.Trimming = StringTrimming.EllipsisCharacter;

                    if (this.RightToLeft == RightToLeft.Yes)
                        format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    
                    // now iterate tabs once more and set clipping and transforms to draw the background just for them
                    g.ExcludeClip(tabDisplay);
                    g.TranslateTransform(_TabOffset, 0); // move the tab area left or right and everything is good
                    container = g.BeginContainer();

                    // reduce the tab area width so we can fit
                    rect.Width -= 1;
                    rect.Height -= 1;
                    // The offset is folded into the rectangles here, so tabRect comes back in
                    // control coordinates, already scrolled.
                    rect.X += _TabOffset;

                    d.Location = rect.Location;
                    d.X += 2;
                    d.Width = 200;
                    d.Height = rect.Height;

                    for (Int32 i = 0; i < tabCount; ++i) {
                        ITab tab = visibleTabs[i];
                        d.Width = render.MeasureTabContent(g, tab, i, rect, rect, this._TabType, WindowStatus.Inactive, font, format).ToSize().Width + 1; //add one to get rid of it!!

                        int overlapAmount = 0;
                        if (_IsOverlapping && i > 0) {
                            overlapAmount = d.Height - 5;
                            d.X -= overlapAmount;

                            // remove overlapping from selected tab
                            if (tab == _TabContainer.SelectedTab)
                                overlapAmount = 0;
                        }

                        // reduce the size of the clip area so we can only draw within these bounds, slightly larger than our tab (GDI+ can be a bit slack sometimes)
                        currentRect = new Rectangle(d.X + overlapAmount - 1, d.Y - 2, d.Width - overlapAmount + 1, d.Height + 4);
                        container2 = g.BeginContainer();
                        g.Transform = tabTransform;
                        
                        // check to see if we are after a tab, or a hit-test
                        if (tabRet != null) {
                            if (tabRet == tab)
                                tabRect = currentRect;
                        }
                        else if (currentRect.Contains(pt)) {
                            Region visibleRegion = null;

                            // attempt to load the region of this tab, if it doesn't exist then ignore it - it means the user hasn't painted that tab since we started the application
                            // if approximate is true then we ignore this check too
                            if (approximate || !_TabRegions.TryGetValue(tab, out visibleRegion) || visibleRegion.IsVisible(new Point(pt.X - _TabOffset, pt.Y), g))  {
                                selTab = tab;
                                tabRect = currentRect;
                                // Later tabs overwrite earlier hits, so where tabs overlap the
                                // right-hand one wins. The selected tab ends the search at once
                                // because it is painted on top.
                                if (tab == _TabContainer.SelectedTab)
                                    break;
                            }
                        }

                        g.EndContainer(container2);

                        d.X += d.Width;
                    }

                    g.EndContainer(container);
                    g.Dispose();
                    format.Dispose();
                    tabTransform.Dispose();

                    // return the tab that was hit, if any
                    if (tabRet == null && selTab != null) {
                        tabRet = selTab;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the area reserved for buttons and controls at the specified position
        /// </summary>
        /// <param name="position">The position to return the area for</param>
        protected virtual Rectangle GetButtonArea(AutoHideArea position) {
            // first get the usable area of the tab control
            switch (position) {
                case AutoHideArea.Top:
                    // Tabs and buttons share one 19 px strip at the top. Every other position
                    // reports an empty area.
                    return new Rectangle(0, 0, this.Width, 19);
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Returns the area reserved for controls in the tab container area
        /// </summary>
        /// <param name="position">The position of the tab container</param>
        protected virtual Rectangle GetControlArea(AutoHideArea position) {
            Rectangle rect = GetButtonArea(position);
            Rectangle buttonRect; //must keep track of this

            switch (position) {
                case AutoHideArea.Top:
                    buttonRect = GetButtonRectangle(rect, ButtonType.ScrollUp, _ScrollUpButtonStatus);
                    // The control area runs from ScrollUp's left edge to the right edge. Example:
                    // 300 px wide gives X 234, width 66.
                    rect.Width = rect.Right - buttonRect.Left;
                    rect.X = buttonRect.Left;

                    return rect;
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Returns the area reserved for the tabs at the specified position
        /// </summary>
        /// <param name="position">The position of the tab container</param>
        protected virtual Rectangle GetTabArea(AutoHideArea position) {
            Rectangle rect = GetButtonArea(position);
            Rectangle controlRect = GetControlArea(position);

            switch (position) {
                case AutoHideArea.Top:
                    // The tab area is whatever is left of the button block. Example: 300 px wide
                    // gives width 234.
                    return new Rectangle(rect.X, rect.Y, rect.Width - controlRect.Width, rect.Height);
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Returns the rectangle for the specified button over a heading rectangle
        /// </summary>
        protected virtual Rectangle GetButtonRectangle(Rectangle headingRectangle, ButtonType buttonType, WindowStatus buttonStatus) {
            Rectangle buttonRect = Rectangle.Empty;
            Int32 buttonSize = 14;
            // The 14 px button is capped at the heading height minus 3, then forced into 12..16
            // px. Example: a 19 px heading keeps 14 and imageHeight = (19 - 14) / 2 - 1 = 1. A 12
            // px heading first gives 9, then 12, with imageHeight moved by (9 - 12) / 2 = -1
            // (integer division truncates toward zero).
            buttonSize = ((buttonSize <= 1) || (buttonSize > headingRectangle.Height - 3)) ? headingRectangle.Height - 3 : buttonSize;
            Int32 imageHeight = headingRectangle.Y + (headingRectangle.Height - buttonSize) / 2 - 1;
            if (buttonSize > 16) {
                imageHeight += (buttonSize - 16) / 2;
                buttonSize = 16;
            }
            else if (buttonSize < 12) {
                imageHeight += (buttonSize - 12) / 2;
                buttonSize = 12;
            }

            // In left-to-right layout on a 300 px heading the buttons sit at Close 282 (15 wide),
            // TabList 266, ScrollDown 250 and ScrollUp 234, each 14 wide with 2 px gaps. ScrollUp
            // is the leftmost, so its Left is used everywhere as the start of the button block.
            // With RightToLeft the block mirrors to 4, 20, 36 and 52 from the left edge.
            switch (buttonType) {
                case ButtonType.CloseTab:
                    if (this.RightToLeft == RightToLeft.Yes)
                        buttonRect.X = headingRectangle.Left + 4;
                    else
                        buttonRect.X = headingRectangle.Right - 4 - buttonSize;
                    buttonRect.Y = imageHeight;
                    buttonRect.Width = buttonSize + 1;
                    buttonRect.Height = buttonSize;
                    break;
                case ButtonType.TabList:
                    if (this.RightToLeft == RightToLeft.Yes)
                        buttonRect.X = headingRectangle.Left + 6 + buttonSize;
                    else
                        buttonRect.X = headingRectangle.Right - 6 - buttonSize * 2;
                    buttonRect.Y = imageHeight;
                    buttonRect.Width = buttonSize;
                    buttonRect.Height = buttonSize;
                    break;
                case ButtonType.ScrollDown:
                    if (this.RightToLeft == RightToLeft.Yes)
                        buttonRect.X = headingRectangle.Left + 8 + buttonSize * 2;
                    else
                        buttonRect.X = headingRectangle.Right - 8 - buttonSize * 3;
                    buttonRect.Y = imageHeight;
                    buttonRect.Width = buttonSize;
                    buttonRect.Height = buttonSize;
                    break;
                case ButtonType.ScrollUp:
                    if (this.RightToLeft == RightToLeft.Yes)
                        buttonRect.X = headingRectangle.Left + 10 + buttonSize * 3;
                    else
                        buttonRect.X = headingRectangle.Right - 10 - buttonSize * 4;
                    buttonRect.Y = imageHeight;
                    buttonRect.Width = buttonSize;
                    buttonRect.Height = buttonSize;
                    break;
            }
            return buttonRect;
        }

        /// <summary>
        /// Returns the next tab rectangle based on the current rectangle and tabs rectangle
        /// </summary>
        /// <param name="tab">The tab to compute the next rectangle for, just incase we wnat to do something smart with it</param>
        /// <param name="rect">The current tab rectangle just computed</param>
        /// <param name="tabsRect">The drawing area that all the tabs are being painted into</param>
        protected virtual void GetNextTabRect(ITab tab, ITabContainer c, ref Rectangle rect, Rectangle tabsRect) {
            rect.X += rect.Width;
            rect.Y = tabsRect.Top + 2;
            rect.Height = tabsRect.Height - 2;

            // A zero width means the first tab: the strip is divided evenly among visible tabs, so
            // 300 px with 3 tabs gives 100 each. No visible tabs throws DivideByZeroException. The
            // last visible tab is stretched to the strip's right edge.
            if (rect.Width == 0) {
                rect.Width = tabsRect.Width / c.VisibleTabCount;
            } else if (tab == c.GetLastVisibleTab())
                rect.Width += tabsRect.Right - rect.Right;
        }

        private void tabMenu_ItemClicked(Object sender, ToolStripItemClickedEventArgs e) {
            // Items without an ITab tag are ignored.
            if (e.ClickedItem.Tag is ITab)
                SelectedTab = (ITab)e.ClickedItem.Tag;
        }

        /// <summary>
        /// A close for a clicked item that comes without ItemClicked (Mono's Enter key) takes the
        /// item still selected.
        /// </summary>
        private void tabMenu_Closing(Object sender, ToolStripDropDownClosingEventArgs e) {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                foreach (ToolStripItem item in ((ContextMenuStrip)sender).Items)
                    if (item.Selected)
                        tabMenu_ItemClicked(sender, new ToolStripItemClickedEventArgs(item));
        }

        private void tabMenu_Closed(Object sender, ToolStripDropDownClosedEventArgs e) {
            if (sender is ContextMenuStrip) {
                ContextMenuStrip ctMenu = (sender as ContextMenuStrip);
                ctMenu.ItemClicked -= tabMenu_ItemClicked;
                ctMenu.Closing -= tabMenu_Closing;
                ctMenu.Closed -= tabMenu_Closed;
                // Let go once the close has finished.
                BeginInvoke(new MethodInvoker(ctMenu.Dispose));

                // make sure the correct button state is set (may have clicked the TabList and the mouse is now somewhere else meaning the hover state needs reset
                UpdateStatus();
            }

        }

        /// <summary>
        /// Hover and press state for the four heading buttons. The guard stops RectangleToScreen
        /// and PointToClient from forcing a handle on a control that has none or is being disposed.
        /// </summary>
        private void UpdateStatus() {
            // can't do anything if not witting a window as we might be painting, etc.
            if (IsDisposed || Disposing || !IsHandleCreated)
                return;

            // first of all, make sure we're not trying to go active if the parent form isn't active (then the whole application might go active again, even if it's in the background)
            WindowStatus status = WindowStatus.Inactive;
            Boolean changed = false;
            Boolean isActive = false;
            Boolean hot = false;
            Rectangle screen = RectangleToScreen(ClientRectangle);
            
            if (hot) {
                if (isActive && Form.ActiveForm != null)
                    status = WindowStatus.HoveredActive;
                else
                    status = WindowStatus.Active;
                if (!ContainsFocus)
                    Focus();
            }
            else if (isActive && Form.ActiveForm != null)
                status = WindowStatus.HoveredInactive;
            else
                status = WindowStatus.Inactive;

            changed = true;

            //are we over a specific window button?
            Rectangle tabsRect = GetButtonArea(AutoHideArea.Top);
            Rectangle statusButtonRect = Rectangle.Empty;
            // This is the cursor in client coordinates, the same space as tabsRect.
            Point screenPt = this.PointToClient(Control.MousePosition);

            // we only want to do hot-tracking if the window is active
            if (status == WindowStatus.Inactive || status == WindowStatus.HoveredInactive)
                status = WindowStatus.Inactive;
            else
                status = WindowStatus.Active;

            //Close button hovered?
            statusButtonRect = GetButtonRectangle(tabsRect, ButtonType.CloseTab, status);
            // The hovered button gets a Hovered state and the other three go back to the base
            // state. A button that is also held down shows Selected. Only one button can contain
            // the point, so each branch returns.
            if (statusButtonRect.Contains(screenPt)) {
                if (status == WindowStatus.Inactive) {
                    status = WindowStatus.HoveredInactive;
                    _TabListButtonStatus = WindowStatus.Inactive;
                    _ScrollDownButtonStatus = WindowStatus.Inactive;
                    _ScrollUpButtonStatus = WindowStatus.Inactive;
                }
                else if (status == WindowStatus.Active) {
                    status = WindowStatus.HoveredActive;
                    _TabListButtonStatus = WindowStatus.Active;
                    _ScrollDownButtonStatus = WindowStatus.Active;
                    _ScrollUpButtonStatus = WindowStatus.Active;
                }
                if (_CloseButtonDown)
                    status = WindowStatus.Selected;

                if (_CloseButtonStatus != status) {
                    _CloseButtonStatus = status;
                    InvalidateAsRequired();
                }
                return; // no need to test any other buttons because hovering over two buttons at once is impossible!
            }

            //TabList button hovered ?
            statusButtonRect = GetButtonRectangle(tabsRect, ButtonType.TabList, status);
            if (statusButtonRect.Contains(screenPt)) {
                if (status == WindowStatus.Inactive) {
                    status = WindowStatus.HoveredInactive;
                    _CloseButtonStatus = WindowStatus.Inactive;
                    _ScrollDownButtonStatus = WindowStatus.Inactive;
                    _ScrollUpButtonStatus = WindowStatus.Inactive;
                }
                else if (status == WindowStatus.Active) {
                    status = WindowStatus.HoveredActive;
                    _CloseButtonStatus = WindowStatus.Active;
                    _ScrollDownButtonStatus = WindowStatus.Active;
                    _ScrollUpButtonStatus = WindowStatus.Active;
                }
                if (_StatusButtonDown)
                    status = WindowStatus.Selected;

                if (_TabListButtonStatus != status) {
                    _TabListButtonStatus = status;
                    InvalidateAsRequired();
                }
                return;
            }

            //ScrollDown button hovered
            statusButtonRect = GetButtonRectangle(tabsRect, ButtonType.ScrollDown, status);
            if (statusButtonRect.Contains(screenPt)) {
                if (status == WindowStatus.Inactive) {
                    status = WindowStatus.HoveredInactive;
                    _CloseButtonStatus = WindowStatus.Inactive;
                    _TabListButtonStatus = WindowStatus.Inactive;
                    _ScrollUpButtonStatus = WindowStatus.Inactive;
                }
                else if (status == WindowStatus.Active) {
                    status = WindowStatus.HoveredActive;
                    _CloseButtonStatus = WindowStatus.Active;
                    _TabListButtonStatus = WindowStatus.Active;
                    _ScrollUpButtonStatus = WindowStatus.Active;
                }
                if (_ScrollDownButtonDown)
                    status = WindowStatus.Selected;

                if (_ScrollDownButtonStatus != status) {
                    _ScrollDownButtonStatus = status;
                    InvalidateAsRequired();
                }
                return;
            }

            //Scroll up hovered
            statusButtonRect = GetButtonRectangle(tabsRect, ButtonType.ScrollUp, status);
            if (statusButtonRect.Contains(screenPt)) {
                if (status == WindowStatus.Inactive) {
                    status = WindowStatus.HoveredInactive;
                    _CloseButtonStatus = WindowStatus.Inactive;
                    _TabListButtonStatus = WindowStatus.Inactive;
                    _ScrollDownButtonStatus = WindowStatus.Inactive;
                }
                else if (status == WindowStatus.Active) {
                    status = WindowStatus.HoveredActive;
                    _CloseButtonStatus = WindowStatus.Active;
                    _TabListButtonStatus = WindowStatus.Active;
                    _ScrollDownButtonStatus = WindowStatus.Active;
                }
                if (_ScrollUpButtonDown)
                    status = WindowStatus.Selected;

                if (_ScrollUpButtonStatus != status) {
                    _ScrollUpButtonStatus = status;
                    InvalidateAsRequired();
                }
                return;
            }

            // With no button hovered, all four are reset to the same base state.
            if (_CloseButtonStatus != status || _TabListButtonStatus != status || _ScrollDownButtonStatus != status || _ScrollUpButtonStatus != status) {
                _CloseButtonStatus = status;
                _TabListButtonStatus = status;
                _ScrollDownButtonStatus = status;
                _ScrollUpButtonStatus = status;
                changed = true;
            }

            if (changed)
                InvalidateAsRequired();
        }

        #region Handling

        /// <summary>
        /// Recalculates whether or not the scroll bar needs to be displayed
        /// </summary>
        private void UpdateScrollStatus() {
            Rectangle tabRect = GetTabRect(SelectedTab);
            if (!tabRect.IsEmpty) {
                AutoHideArea position = AutoHideArea.Top;
                Rectangle tabArea = GetTabArea(position);

                switch (position) {
                    case AutoHideArea.Top:
                        // we want to compare the position that the tabs are being displayed, versus the full area that
                        // they COULD be displayed, if there were no controls around - this will give the maximum scroll positions
                        Int32 overrunLeft = tabRect.Left - tabArea.Left; // positive overrun if the tab is off to the right - negative if the tab is off to the left
                        Int32 overrunRight = tabArea.Right - tabRect.Right;
                        
                        // A selected tab too far left is pulled right until it starts 2 px inside
                        // the tab area. Example: overrunLeft -30 adds 32 to _TabOffset.
                        if (overrunLeft < 2) // keep this offset by 2 px on the left hand side - 1 px looked too extreme
                            _TabOffset -= overrunLeft - 2;
                        else if (overrunRight < 1) {
                            // Shifts the tabs left by the overshoot plus 1 px, but never by more
                            // than the room left of the 2 px margin. Example: overrunLeft 50,
                            // overrunRight -20 gives -min(48, 21) = -21, so the offset drops by 21
                            // and the tab's right edge lands 1 px inside the tab area.
                            overrunRight = -Math.Min(overrunLeft - 2, -(overrunRight - 1)); // this is crazy, what's left over that's not covered by the LHS gets covered by this :)
                            _TabOffset += overrunRight;
                        }

                        // draw the scroll position if we are going to fall off outside the control
                        Rectangle firstVisTabRect = GetTabRect(GetFirstVisibleTab());
                        // GetTabRect rereads positions with the offset just changed, so these
                        // checks see the corrected layout.
                        Rectangle lastVisTabRect = GetTabRect(GetLastVisibleTab());
                        if (!firstVisTabRect.IsEmpty && !lastVisTabRect.IsEmpty) {
                            Int32 first = firstVisTabRect.Left - tabArea.Left ;
                            Int32 last = tabArea.Right - lastVisTabRect.Right;

                            // _ShowScroll is decided before the gap correction below, from the
                            // first tab's 2 px margin and the last tab's 1 px margin.
                            if (first < 2 || last < 1)
                                _ShowScroll = true;
                            else
                                _ShowScroll = false;

                            // A gap left of the first tab pulls the whole row left. Example: first
                            // = 10 takes 8 off _TabOffset.
                            if (first > 2) {
                                _TabOffset -= first - 2;
                            } else if (last > 1) {
                                // A gap right of the last tab shifts the row right, but only by as
                                // much as is hidden on the left. Example: first -40, last 10 gives
                                // min(42, 9) = 9.
                                last = Math.Min(-(first - 2), last - 1);
                                _TabOffset += last;
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Brings the specified tab to front on the autohidestrip
        /// </summary>
        /// <param name="oldSel">the old selected window (or null if brought in through scrolling we need to hide - if you add a scroll bar you should record the old</param>
        private void UpdateSelectionStatus(ITab oldSel) {
            // The container has hidden the old page; one whose tab has left it is let go too.
            if (oldSel != null && oldSel.Page is Control && ((Control)oldSel.Page).Parent == this && oldSel.Container != _TabContainer) {
                this.Controls.Remove((Control)oldSel.Page);
            }
            if (this.SelectedTab != null) {
                ITabPage page = this.SelectedTab.Page;
                if (page != null) {
                    // The selected page is sized to DisplayRectangle and parented to this control.
                    // This runs again on layout and visibility changes, so the page follows
                    // resizes.
                    Rectangle rect = this.DisplayRectangle;
                    page.Location = rect.Location;
                    page.Size = rect.Size;

                    if (page is Control) {
                        // Docked to fill, so no layout pass (Mono's anchoring among them) moves it.
                        ((Control)page).Dock = DockStyle.Fill;
                        this.Controls.Add((Control)page);
                    }
                }
            }
        }

        #endregion Handling

        private void InvalidateAsRequired() {
            Invalidate();
        }

        private void _TabContainer_SelectionChanged(object sender, TabSelectionChangedEventArgs e) {
            // Scrolling is recomputed before the repaint and before the page swap, so the newly
            // selected tab is brought into view first.
            UpdateScrollStatus(); // update the scrolling if it's still required
            Invalidate();
            UpdateSelectionStatus(e.OldSelection); // update the controls, brings in new tab contents and hides the old one
            OnSelectionChanged(e);
        }

        private void _TabContainer_ListChanged(object sender, TabListChangedEventArgs e) {
            UpdateScrollStatus();
            Invalidate();
            OnListChanged(e);
        }

        #endregion Internal
    }

    #endregion TabContainerView
    
}
