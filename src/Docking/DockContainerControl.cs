/*
 * Hosts docked controls in a tree of split DockCompactContainer nodes and paints a tab strip for
 * every leaf that holds more than one visible tab, plus up to four auto-hide bars drawn in a
 * non-client border. A left press on a strip tab records a small drag box and selects the tab.
 * Moving out of that box starts DragTab, which either reorders tabs inside a strip or passes the
 * control to DockManager.HandleDragDrop. OLE drag events insert the dragged control into the strip
 * under the pointer as a placeholder, tracked by three fields, and a drop removes it from its
 * first container. The auto-hide side works through window messages: WM_NCCALCSIZE shrinks the
 * client area by GetAutoHidePadding, WM_NCPAINT draws the bars, and two timers show a hovered
 * tab's page in a pooled form and hide it again.
 */
namespace EvroVio.UI.Docking {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using EvroVio.UI.Design;
    using EvroVio.UI.Docking.Layout;
    using EvroVio.UI.Win32;

    [Designer(typeof(DockContainerDesigner))]
    [ToolboxItem(true)]
    [DesignerCategory("Code")]
    public class DockContainerControl : CompactContainerControl {
        /// <summary>
        /// Explicit manager; while null the DockManager property falls back to DockManager.Active.
        /// </summary>
        private DockManager _DockManager;

        /// <summary>
        /// Explicit renderer; while null the Render property uses the effective manager's
        /// DockRender.
        /// </summary>
        private IDockRender _Render;

        /// <summary>
        /// Tab pressed in OnMouseDown, or set by OnDragOver when a drag begins over the control's
        /// own container. If this is non-null while _DragRect is empty, a drag is in progress:
        /// OnMouseMove keeps calling DragTab and OnPaint draws the selected tab as Dragging.
        /// </summary>
        private ITab _MouseDownTab;
        /// <summary>
        /// Box centred on the press point; leaving it starts the drag. It is Rectangle.Empty once
        /// the drag has begun or the button is released.
        /// </summary>
        private Rectangle _DragRect;

        /// <summary>
        /// Container into which OnDragOver last inserted the dragged control as a placeholder.
        /// </summary>
        private DockCompactContainer _DragContainer;
        /// <summary>
        /// Container that held the dragged control before the first placeholder insertion.
        /// OnDragOver never removes the control from it; OnDragDrop does, once the drop lands
        /// elsewhere.
        /// </summary>
        private DockCompactContainer _OriginalContainer;
        /// <summary>
        /// The control currently inserted as a placeholder; it is paired with _DragContainer.
        /// </summary>
        private IDockControl _DragControl;

        /// <summary>
        /// Per-tab region each strip tab was painted within, filled by OnPaint. OnMouseDown ignores
        /// a press inside a tab's rectangle but outside this region. Entries are dropped when the
        /// content changes.
        /// </summary>
        private Dictionary<ITab, Region> _TabRegions;

        /// <summary>
        /// The four auto-hide bars are created once in the constructor and are only read
        /// afterwards. A bar takes up border space only while it has visible tabs (see
        /// GetAutoHidePadding).
        /// </summary>
        private TabContainer _AutoHideTop;
        private TabContainer _AutoHideLeft;
        private TabContainer _AutoHideBottom;
        private TabContainer _AutoHideRight;

        /// <summary>
        /// Like _TabRegions, but for auto-hide tabs. It is filled by DrawAutoHideBar in strip
        /// coordinates and read back by GetAutoHideTabAtPoint in the same coordinates.
        /// </summary>
        private Dictionary<ITab, Region> _AutoHideRegions;

        /// <summary>
        /// Restarted by OnMouseMove whenever the pointer moves more than the system hover size. It
        /// fires only after the pointer has rested, and then shows or hides an auto-hide page.
        /// </summary>
        private Timer _HoverTimer;
        /// <summary>
        /// Pointer position of the previous move; Point.Empty means no move has been seen yet.
        /// </summary>
        private Point _HoverSpot;
        private ITab _MouseTab;
        /// <summary>
        /// Auto-hide tab whose page is currently shown, or null. HideAutoHideTab leaves it set, so
        /// its callers clear it themselves.
        /// </summary>
        private ITab _HoverTab;

        /// <summary>
        /// Form from DockManager.FormFactory that hosts the hovered page; it is null when nothing
        /// is shown.
        /// </summary>
        private Form _HoverForm;
        /// <summary>
        /// Polls every 1800 ms after a page is shown, and hides the page once the pointer has left
        /// both the bar tab and the page area.
        /// </summary>
        private Timer _HideTimer;

        /// <summary>
        /// When nothing is assigned, the getter returns DockManager.Active. An unassigned control
        /// therefore follows whichever manager is active at the time of each call. The setter
        /// ignores an equal value.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DockManager DockManager {
            get {
                if (_DockManager == null) {
                    return DockManager.Active;
                }
                return _DockManager;
            }
            set {
                if (value != _DockManager) {
                    _DockManager = value;
                }
            }
        }

        /// <summary>
        /// The getter falls back to the effective manager's DockRender. Assigning a different
        /// DockManager therefore also changes the renderer, unless one is set here.
        /// </summary>
        [Description("Gets or sets the rendering object for this docking container control.")]
        [Category("Docking Framework")]
        [DefaultValue(null)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IDockRender Render {
            get {
                if (_Render == null) {
                    return DockManager.DockRender;
                }
                return _Render;
            }
            set {
                if (value != _Render) {
                    _Render = value;
                }
            }
        }

        /// <summary>
        /// An alias for the ICompactContainer Margin that the base layout uses as the gap between
        /// split panels. The constructor initialises it from DockManager.DefaultSplitterSize.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DefaultValue(4)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public int SplitterSize {
            get {
                return ((ICompactContainer)this).Margin;
            }
            set {
                ((ICompactContainer)this).Margin = value;
            }
        }

        /// <summary>
        /// A read-only view of the top bar. Adding tabs to it makes the top border appear, because
        /// the list change forces a frame recalculation.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITabContainer AutoHideTop {
            get {
                return _AutoHideTop;
            }
        }

        /// <summary>
        /// A read-only view of the left bar. Its tabs are drawn rotated down the left border.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITabContainer AutoHideLeft {
            get {
                return _AutoHideLeft;
            }
        }

        /// <summary>
        /// A read-only view of the bottom bar. Its tab backgrounds are drawn flipped vertically by
        /// DrawAutoHideBar.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITabContainer AutoHideBottom {
            get {
                return _AutoHideBottom;
            }
        }

        /// <summary>
        /// A read-only view of the right bar. It uses the same rotation as the left bar.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITabContainer AutoHideRight {
            get {
                return _AutoHideRight;
            }
        }

        /// <summary>
        /// Used only when no layout sizes the control. The constructor sets Dock to Fill, so a
        /// parent normally overrides this size.
        /// </summary>
        protected override Size DefaultSize {
            get {
                return new Size(300, 300);
            }
        }

        public DockContainerControl() {
            // Without AllowDrop the OnDragOver, OnDragLeave and OnDragDrop handlers below are
            // never raised.
            AllowDrop = true;
            Dock = DockStyle.Fill;
            // With these styles all painting goes through OnPaint into a double buffer, and a
            // resize repaints the whole control so the strips follow the new panel bounds.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            _DockManager = null;
            _Render = null;
            SplitterSize = DockManager.DefaultSplitterSize;

            _MouseDownTab = null;
            _DragRect = Rectangle.Empty;

            _DragContainer = null;
            _DragControl = null;

            _TabRegions = new Dictionary<ITab, Region>();

            _AutoHideTop = new TabContainer();
            _AutoHideLeft = new TabContainer();
            _AutoHideBottom = new TabContainer();
            _AutoHideRight = new TabContainer();

            _AutoHideRegions = new Dictionary<ITab, Region>();

            _HoverTimer = new Timer();
            _HoverSpot = Point.Empty;

            _HideTimer = new Timer();

            // All four bars route to OnAutoHideListChanged, so a change on any side recalculates
            // the frame.
            _AutoHideTop.ListChanged += new TabListChangedEventHandler(_AutoHideTop_ListChanged);
            _AutoHideLeft.ListChanged += new TabListChangedEventHandler(_AutoHideLeft_ListChanged);
            _AutoHideBottom.ListChanged += new TabListChangedEventHandler(_AutoHideBottom_ListChanged);
            _AutoHideRight.ListChanged += new TabListChangedEventHandler(_AutoHideRight_ListChanged);

            // The system hover time makes auto-hide pages appear after the same delay as tooltips.
            _HoverTimer.Interval = SystemInformation.MouseHoverTime;
            _HoverTimer.Tick += new EventHandler(_HoverTimer_Tick);

            _HideTimer.Interval = 1800;
            _HideTimer.Tick += new EventHandler(_HideTimer_Tick);
        }

        protected override void Dispose(bool disposing) {
            // The timers would otherwise go on ticking on a disposed container.
            if (disposing) {
                _HoverTimer.Dispose();
                _HideTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Child controls added through this collection are registered as dock controls, and their
        /// DockType is promoted from None to Dockable.
        /// </summary>
        protected override ControlCollection CreateControlsInstance() {
            return new DockControlCollection(this);
        }

        /// <summary>
        /// The base layout builds its tree from these nodes. The casts to DockCompactContainer
        /// throughout this class rely on every node being of this type.
        /// </summary>
        protected override CompactContainer CreateCompactContainerInstance() {
            return new DockCompactContainer();
        }

        /// <summary>
        /// Only these four reasons are handled here; every other reason is left to the base class.
        /// </summary>
        protected override void OnContainerContentChanged(ContentEventArgs e) {
            base.OnContainerContentChanged(e);

            switch (e.Reason) {
                case ContentChangedReason.ContentReplaced:
                case ContentChangedReason.ContentReplacedExplicit:
                case ContentChangedReason.ContentAdded:
                case ContentChangedReason.ContentRemoved:
                    // The cached hit region belongs to the old layout, so it is removed. Otherwise
                    // a press could be rejected against a stale shape until the next paint
                    // replaces the entry.
                    ICompactContent content = e.Content;
                    if (content != null) {
                        if (content is ITab) {
                            _TabRegions.Remove((ITab)content);
                        }
                    }
                    InvalidateContainer(e.FiringContainer);
                    break;
            }
        }

        /// <summary>
        /// Reacts to a change on any auto-hide bar. If the removed tab is the one currently shown,
        /// its form is hidden and hovering stops, so no page stays on screen for a tab that has
        /// left the bar.
        /// </summary>
        protected virtual void OnAutoHideListChanged(TabListChangedEventArgs e) {
            if (e.Reason == TabListChangedReason.TabRemoved) {
                if (e.Tab == _HoverTab) {
                    if (_HoverTab != null) {
                        HideAutoHideTab();
                        _HoverTab = null;
                        _HoverTimer.Stop();
                    }
                }
            }

            // SWP_FRAMECHANGED without moving or resizing makes Windows send WM_NCCALCSIZE again.
            // The border padding is then recomputed for bars that have just gained their first tab
            // or lost their last one.
            const uint flags = User32.SWP_FRAMECHANGED | User32.SWP_NOMOVE | User32.SWP_NOSIZE | User32.SWP_NOZORDER;
            User32.SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0, flags);
        }

        protected override void OnSplitterMoved(SplitterEventArgs e) {
            // Panel bounds have changed, so every strip rectangle changes too; the repaint is
            // requested before the base notifies listeners.
            Invalidate();

            base.OnSplitterMoved(e);
        }

        /// <summary>
        /// Only leaf containers with content and more than one visible tab have a strip, which
        /// matches what OnPaint draws. Tab rectangles are rebuilt with GetNextTabRect from a
        /// zero-width rectangle at the strip's origin, so the hit test repeats the paint layout.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left) {
                Point pt = e.Location;

                DockCompactContainer container = (DockCompactContainer)((ICompactContainer)this).GetContainerAtPoint(pt);
                if (container != null && container.Content != null) {
                    Rectangle buttonArea = container.GetButtonArea();

                    if (buttonArea.Contains(pt)) {
                        ITabCollection tabs = container.GetAllVisibleTabs();
                        int tabCount = tabs.Count;

                        if (tabCount > 1) {
                            Rectangle tabRect = new Rectangle(buttonArea.Location, Size.Empty);
                            for (int i = 0; i < tabCount; i++) {
                                ITab content = tabs[i];
                                GetNextTabRect(content, container, ref tabRect, buttonArea);

                                if (tabRect.Contains(pt)) {
                                    Region region = null;
                                    // A press inside the tab's rectangle but outside the region it
                                    // was last painted in ends the search, and the tab is not
                                    // selected.
                                    if (_TabRegions.TryGetValue(content, out region)) {
                                        if (!region.IsVisible(pt)) {
                                            break;
                                        }
                                    }

                                    // Centres the drag box on the press. For example, a 4x4
                                    // DragSize at (100,50) gives (98,48,4,4). If the system
                                    // reports an empty size, a 3x3 box is used, giving
                                    // (99,49,3,3).
                                    _DragRect.Location = pt;
                                    _DragRect.Size = SystemInformation.DragSize;
                                    if (_DragRect.Size == Size.Empty) {
                                        _DragRect.Width = 3;
                                        _DragRect.Height = 3;
                                    }
                                    _DragRect.Offset(-_DragRect.Width / 2, -_DragRect.Height / 2);
                                    _MouseDownTab = content;

                                    // The pressed tab becomes the container's displayed content
                                    // when it is not already.
                                    if (content != container.Content && content is ICompactContent) {
                                        container.Content = (ICompactContent)content;
                                    }

                                    if (content is Control) {
                                        ((Control)content).Focus();
                                    }

                                    // A tab that is not a dock control leaves the loop after
                                    // focus; a dock control also becomes the manager's active
                                    // control.
                                    if (!(content is IDockControl)) {
                                        break;
                                    }
                                    DockManager.ActiveControl = (IDockControl)content;

                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends any press or drag. Releasing capture undoes the Capture that OnMouseMove took when
        /// the drag started.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Left) {
                if (_MouseDownTab != null) {
                    _MouseDownTab = null;
                }

                if (_DragRect != Rectangle.Empty) {
                    _DragRect = Rectangle.Empty;
                }

                Capture = false;
            }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Only a change to this control's own Bounds hides the shown auto-hide page, because the
        /// page's form is positioned from the old client area. _HoverTab is not cleared here.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e) {
            base.OnLayout(e);

            Control affectedControl = e.AffectedControl;
            string affectedProperty = e.AffectedProperty;

            if ((e.AffectedComponent == this) && (affectedProperty == "Bounds")) {
                HideAutoHideTab();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            // The drag starts when the pointer leaves the drag box, or continues when the box is
            // already empty and a tab is still pressed. Each later move calls DragTab again.
            // Clearing the box makes OnPaint show the Dragging status.
            if ((_DragRect != Rectangle.Empty && !_DragRect.Contains(e.Location)) || (_DragRect == Rectangle.Empty && _MouseDownTab != null)) {
                Capture = true;
                DragTab(_MouseDownTab, e.Location);
                _DragRect = Rectangle.Empty;
            } else if (SplitContainer == null) {
                Point pt = e.Location;

                // While a page is shown, moving onto another bar tab swaps pages at once instead
                // of waiting for the hover delay.
                if (_HoverTab != null) {
                    ITab tab = GetAutoHideTabAtPoint(pt);
                    if (tab != null) {
                        if (tab != _HoverTab) {
                            HideAutoHideTab();

                            _HoverTab = tab;

                            ShowAutoHideTab();
                        }
                    }
                } else {
                    // The timer is restarted only when the pointer moves beyond the hover size
                    // from the previous move. For example, with a 4x4 size and a previous spot of
                    // (10,10), a move to (13,12) keeps the timer running, but a move to (16,10)
                    // restarts it. The spot is updated on every move, so slow creeping never
                    // restarts the timer.
                    Size dragSize = SystemInformation.MouseHoverSize;
                    int deltaX = Math.Abs(pt.X - _HoverSpot.X);
                    int deltaY = Math.Abs(pt.Y - _HoverSpot.Y);
                    if (_HoverSpot == Point.Empty || deltaX > dragSize.Width || deltaY > dragSize.Height) {
                        _HoverTimer.Stop();
                        _HoverTimer.Start();
                    }
                }
                _HoverSpot = pt;
            }
        }

        /// <summary>
        /// Only data that can be read as a Control and is an IDockControl is handled. Any other
        /// drag leaves the placeholder state untouched.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent) {
            base.OnDragOver(drgevent);

            object data = drgevent.Data.GetData(typeof(Control));
            if (data != null) {
                if (data is IDockControl) {
                    IDockControl dockControl = (IDockControl)data;
                    ITab tab = dockControl;
                    if (dockControl != null && tab != null) {
                        Point pt = PointToClient(new Point(drgevent.X, drgevent.Y));
                        DockCompactContainer container = (DockCompactContainer)((ICompactContainer)this).GetContainerAtPoint(pt);

                        if (container != null && container.Content != null) {
                            // On the first DragOver over the control's own container, nothing has
                            // been recorded yet. The drag is handed back to the manager, and the
                            // control is marked as pressed so the mouse path continues through
                            // DragTab.
                            if (_OriginalContainer == null && container == tab.Container) {
                                DockManager.HandleDragDrop(dockControl, true);
                                _MouseDownTab = dockControl;
                                DragTab(dockControl, pt);
                            } else {
                                // Computes the insertion index from the strip. Over a tab's left
                                // half the index is i; over its right half it is i+1, unless that
                                // tab is the dragged control itself. For example, a tab at X=100
                                // with width 80 has its centre at 140, so a pointer at X=150 over
                                // tab 2 gives index 3.
                                Rectangle buttonArea = container.GetButtonArea();
                                int index = -1;

                                if (buttonArea.Contains(pt)) {
                                    ITabCollection tabs = container.GetAllVisibleTabs();
                                    int tabCount = tabs.Count;

                                    if (tabCount > 1) {
                                        Rectangle tabRect = new Rectangle(buttonArea.Location, Size.Empty);
                                        for (int i = 0; i < tabCount; i++) {
                                            ITab c = tabs[i];

                                            GetNextTabRect(c, container, ref tabRect, buttonArea);

                                            if (tabRect.Contains(pt)) {
                                                int center = tabRect.X + tabRect.Width / 2;

                                                if (c != dockControl && pt.X > center) {
                                                    index = i + 1;
                                                } else {
                                                    index = i;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }

                                // The placeholder is removed from the previous foreign container
                                // before a new one is inserted, so it sits in at most one
                                // container besides the original.
                                if (_DragContainer != null && _DragContainer != _OriginalContainer) {
                                    _DragContainer.RemoveTab(_DragControl);
                                    InvalidateContainer(_DragContainer);
                                }

                                if (index > -1) {
                                    // The original container is captured on the first insertion
                                    // only, so later moves do not overwrite where the control came
                                    // from.
                                    if (_OriginalContainer == null) {
                                        _OriginalContainer = (DockCompactContainer)((ICompactContent)dockControl).Container;
                                    }
                                    // The control is re-inserted only on the first insertion, when
                                    // the index is past the end, or when another tab holds that
                                    // slot. This avoids churn while the pointer stays over the
                                    // same spot.
                                    if (_DragContainer == null || index >= container.TabCount || container.Tabs[index] != dockControl) {
                                        container.InsertTab(dockControl, index);
                                        InvalidateContainer(container);
                                    }
                                    _DragContainer = container;
                                    _DragControl = dockControl;
                                } else {
                                    _DragControl = null;
                                    _OriginalContainer = null;
                                    _DragContainer = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the drag leaves the control, the temporary placeholder is undone and the original
        /// container keeps the control.
        /// </summary>
        protected override void OnDragLeave(EventArgs e) {
            base.OnDragLeave(e);

            if (_DragContainer != null && _DragContainer != _OriginalContainer) {
                _DragContainer.RemoveTab(_DragControl);
                InvalidateContainer(_DragContainer);
            }

            _DragControl = null;
            _OriginalContainer = null;
            _DragContainer = null;
        }

        /// <summary>
        /// Commits the drag. If the drop landed in a different container, the control is removed
        /// from its original container and made visible. A drop back into the original only clears
        /// the state.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent) {
            base.OnDragDrop(drgevent);

            if (_DragContainer != null && _DragControl != null) {
                if (_OriginalContainer != null && _DragContainer != _OriginalContainer) {
                    _OriginalContainer.RemoveTab(_DragControl);
                    _DragControl.Visible = true;
                }
                _DragControl = null;
                _OriginalContainer = null;
                _DragContainer = null;
            }
        }

        /// <summary>
        /// Reorders tabs while the pointer is over a strip with more than one tab, using MoveTab to
        /// the index of the tab under the pointer. Staying over its own tab, or a refused move,
        /// still returns without a drag-out. Only a pointer outside every strip hands the control
        /// to the manager's drag handling.
        /// </summary>
        private void DragTab(ITab tab, Point mousePosition) {
            DockCompactContainer container = (DockCompactContainer)((ICompactContainer)this).GetContainerAtPoint(mousePosition);

            if (tab != null) {
                if (container != null) {
                    Rectangle buttonArea = container.GetButtonArea();

                    if (container.TabCount > 1 && buttonArea.Contains(mousePosition)) {
                        ITabCollection tabs = container.GetAllVisibleTabs();
                        int tabCount = tabs.Count;

                        if (tabCount > 1) {
                            Rectangle tabRect = new Rectangle(buttonArea.Location, Size.Empty);
                            for (int i = 0; i < tabCount; i++) {
                                ITab content = tabs[i];
                                GetNextTabRect(content, container, ref tabRect, buttonArea);

                                if (tabRect.Contains(mousePosition)) {
                                    if (tab == content || !container.MoveTab(tab, content.Index)) {
                                        break;
                                    }
                                    InvalidateContainer(container);
                                    return;
                                }
                            }
                        }
                        return;
                    }
                }
                // The local press state is cleared before the manager takes over, so later moves
                // do not call DragTab again.
                if (tab is IDockControl) {
                    if (_MouseDownTab != null) {
                        _MouseDownTab = null;
                    }

                    if (_DragRect != Rectangle.Empty) {
                        _DragRect = Rectangle.Empty;
                    }
                    DockManager.HandleDragDrop((IDockControl)tab, false);
                }
            }
        }

        /// <summary>
        /// For each leaf container with more than one visible tab, this paints the strip
        /// background, then the unselected tabs as Inactive, then the selected tab last. Drawing it
        /// last lets it overlap its neighbours. Each painted tab's clipped area is stored for the
        /// press hit test.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            GraphicsState state = g.Save();
            IDockRender render = Render;

            StringFormat format = new StringFormat();
            format.FormatFlags = StringFormatFlags.NoWrap;
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;
            format.HotkeyPrefix = HotkeyPrefix.Hide;
            format.Trimming = StringTrimming.EllipsisCharacter;

            // Leaves come in depth-first order, first panel before second, so the paint order
            // follows the split tree.
            IList<DockCompactContainer> containers = GetAllDockContainers();
            if (containers.Count > 0) {
                for (int i = 0, count = containers.Count; i < count; i++) {
                    DockCompactContainer container = containers[i];
                    ITabCollection t = container.GetAllVisibleTabs();
                    int tabCount = t.Count;

                    if (tabCount > 1) {
                        Rectangle buttonArea = container.GetButtonArea();
                        Rectangle tabRect = Rectangle.Empty;

                        // Status is Active when the container has a selected tab. If that tab is
                        // the pressed one, the status is Selected before the drag starts and
                        // Dragging after. The strip background and the selected tab share this
                        // status.
                        WindowStatus status = WindowStatus.Inactive;
                        ITab selected = null;
                        int selectedIndex = -1;
                        Rectangle selectedBounds = Rectangle.Empty;

                        Region clipArea = new Region(buttonArea);

                        if (container.SelectedTab != null) {
                            status = WindowStatus.Active;
                            if (container.SelectedTab == _MouseDownTab) {
                                if (_DragRect == Rectangle.Empty) {
                                    status = WindowStatus.Dragging;
                                } else {
                                    status = WindowStatus.Selected;
                                }
                            }
                        }

                        GraphicsContainer containerState = g.BeginContainer();

                        render.DrawTabListBackground(g, container, buttonArea, TabType.Dock, status);

                        // Tab drawing is clipped to the strip. The strip then shrinks by one pixel
                        // so the right and bottom edges of the last tab fall inside the clip.
                        g.Clip = clipArea;
                        buttonArea.Width -= 1;
                        buttonArea.Height -= 1;
                        tabRect.Location = buttonArea.Location;

                        for (int j = 0, tabCount2 = t.Count; j < tabCount2; j++) {
                            ITab tabContent = t[j];
                            GetNextTabRect(tabContent, container, ref tabRect, buttonArea);

                            // The displayed content counts as selected and is only recorded here;
                            // it is drawn after the loop so it ends up on top.
                            if (tabContent == container.Content) {
                                selectedBounds = tabRect;
                                selected = tabContent;
                                selectedIndex = j;
                            } else {
                                GraphicsContainer singleContainer = g.BeginContainer();

                                render.DrawTabBackground(g, tabContent, j, tabRect, buttonArea, TabType.Dock, WindowStatus.Inactive);
                                render.DrawTabContent(g, tabContent, j, tabRect, buttonArea, TabType.Dock, WindowStatus.Inactive, Font, format);

                                // The Clip getter returns a new Region, so intersecting it leaves
                                // the graphics clip unchanged. A region is stored only when the
                                // reported clip is finite; otherwise the press test relies on the
                                // rectangle alone.
                                if (!g.Clip.IsInfinite(g)) {
                                    Region tabRegion = g.Clip;
                                    tabRegion.Intersect(tabRect);
                                    _TabRegions[tabContent] = tabRegion;
                                }

                                g.EndContainer(singleContainer);
                            }
                        }

                        if (selected != null) {
                            GraphicsContainer singleContainer = g.BeginContainer();

                            render.DrawTabBackground(g, selected, selectedIndex, selectedBounds, buttonArea, TabType.Dock, status);
                            render.DrawTabContent(g, selected, selectedIndex, selectedBounds, buttonArea, TabType.Dock, status, Font, format);

                            if (!g.Clip.IsInfinite(g)) {
                                Region tabRegion = g.Clip;
                                tabRegion.Intersect(selectedBounds);
                                _TabRegions[selected] = tabRegion;
                            }

                            g.EndContainer(singleContainer);
                        }

                        g.EndContainer(containerState);
                    }
                }
            }

            g.Restore(state);
        }

        protected override void WndProc(ref Message m) {
            switch (m.Msg) {
                // The default frame is painted first so the bars are drawn over it, and a zero
                // result reports the message as handled.
                case User32.WM_NCPAINT:
                    base.WndProc(ref m);
                    DrawAutoHideBars(m.WParam);
                    m.Result = IntPtr.Zero;
                    break;

                // For WParam 0, LParam points to the proposed window rectangle. Shrinking it by
                // the padding makes that rectangle the client area. For example, a left padding of
                // 22 on a window spanning 0 to 300 moves the client's left edge to 22.
                case User32.WM_NCCALCSIZE:
                    if (m.WParam == IntPtr.Zero) {
                        RECT rect = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT));

                        Padding p = GetAutoHidePadding();

                        rect.top += p.Top;
                        rect.left += p.Left;
                        rect.bottom -= p.Bottom;
                        rect.right -= p.Right;

                        Marshal.StructureToPtr(rect, m.LParam, false);

                        m.Result = IntPtr.Zero;
                    } else if (m.WParam == new IntPtr(1)) {
                        NCCALCSIZE_PARAMS ncp = (NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NCCALCSIZE_PARAMS));

                        Padding p = GetAutoHidePadding();

                        ncp.rgrc1.top += p.Top;
                        ncp.rgrc1.left += p.Left;
                        ncp.rgrc1.bottom -= p.Bottom;
                        ncp.rgrc1.right -= p.Right;

                        Marshal.StructureToPtr(ncp, m.LParam, false);

                        m.Result = IntPtr.Zero;
                    }
                    base.WndProc(ref m);
                    break;

                // Reporting HTCLIENT (1) everywhere makes moves over the bars arrive as client
                // mouse messages whose coordinates lie outside the client rectangle, which is the
                // input GetAutoHideTabAtPoint expects.
                case User32.WM_NCHITTEST:
                    base.WndProc(ref m);

                    m.Result = new IntPtr(1);
                    break;

                // Where moves over the bar strips still arrive as non-client moves (Mono does
                // not turn them into client moves), they go to OnMouseMove in client coordinates.
                case User32.WM_NCMOUSEMOVE:
                    base.WndProc(ref m);
                    Point ncPoint = PointToClient(Control.MousePosition);
                    OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, ncPoint.X, ncPoint.Y, 0));
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Finds the auto-hide tab under a client-coordinate point that lies in the border. Adding
        /// left and top converts it to window coordinates. Each bar leaves out the corners and a
        /// 2-pixel gap beside the client area. For example, with top=22, left=0 and a width of 300,
        /// the point (50,-10) tests (50,12) against (0,0,300,20) and hits the top bar.
        /// </summary>
        private ITab GetAutoHideTabAtPoint(Point pt) {
            Padding p = GetAutoHidePadding();
            Rectangle clientRect = User32.GetClientRect(Handle).ToRectangle();
            if (p != Padding.Empty) {
                if (!clientRect.Contains(pt)) {
                    ITabContainer container = null;
                    Rectangle barRect = Rectangle.Empty;

                    int deltaX = pt.X;
                    int deltaY = pt.Y;
                    int top = p.Top;
                    int left = p.Left;
                    int bottom = p.Bottom;
                    int right = p.Right;
                    int windowWidth = clientRect.Width + left + right;
                    int windowHeight = clientRect.Height + top + bottom;

                    if (container == null && top > 0 && deltaY < clientRect.Top) {
                        // autoHideBarTopRect is in window coordinates
                        Rectangle autoHideBarTopRect = new Rectangle(0, 0, windowWidth, top);
                        autoHideBarTopRect.X += left;
                        autoHideBarTopRect.Width -= left + right;
                        autoHideBarTopRect.Height -= 2;
                        if (autoHideBarTopRect.Width > 0 && autoHideBarTopRect.Height > 0 && autoHideBarTopRect.Contains(left + deltaX, top + deltaY)) {
                            container = _AutoHideTop;
                            barRect = autoHideBarTopRect;
                            pt.Offset(left, top);
                        }
                    }

                    // The left bar uses the same matrix as DrawAutoHideBars, which maps a
                    // horizontal strip onto the bar running downward. Inverting it brings the
                    // pointer back into strip coordinates, where tabs are measured left to right.
                    if (container == null && left > 0 && deltaX < clientRect.Left) {
                        // autoHideBarLeftRect is in window coordinates
                        Rectangle autoHideBarLeftRect = new Rectangle(0, 0, left, windowHeight);
                        autoHideBarLeftRect.Y += top;
                        autoHideBarLeftRect.Width -= 2;
                        autoHideBarLeftRect.Height -= top + bottom;
                        if (autoHideBarLeftRect.Width > 0 && autoHideBarLeftRect.Height > 0 && autoHideBarLeftRect.Contains(left + deltaX, top + deltaY)) {
                            Rectangle barTranslatedRect = new Rectangle(top, 0, autoHideBarLeftRect.Height, autoHideBarLeftRect.Width);
                            Point[] origin = new Point[3] {
                                new Point(autoHideBarLeftRect.Right, autoHideBarLeftRect.Top),
                                new Point(autoHideBarLeftRect.Right, autoHideBarLeftRect.Bottom),
                                autoHideBarLeftRect.Location
                            };

                            container = _AutoHideLeft;
                            barRect = barTranslatedRect;
                            pt.Offset(left, top);

                            Matrix m = new Matrix(barTranslatedRect, origin);
                            Point[] pts = new Point[1] { pt };
                            m.Invert();
                            m.TransformPoints(pts);
                            pt = pts[0];
                        }
                    }

                    // The bottom bar is tested relative to clientRect.Bottom. For example, with a
                    // client height of 200, the point (40,210) tests y=10 against a rectangle
                    // starting at y=2 that is 20 pixels high.
                    if (container == null && bottom > 0 && deltaY > clientRect.Bottom) {
                        // autoHideBarBottomRect is in window coordinates
                        Rectangle autoHideBarBottomRect = new Rectangle(0, 0, windowWidth, bottom);
                        autoHideBarBottomRect.X += left;
                        autoHideBarBottomRect.Y += 2;
                        autoHideBarBottomRect.Width -= left + right;
                        autoHideBarBottomRect.Height -= 2;
                        if (autoHideBarBottomRect.Width > 0 && autoHideBarBottomRect.Height > 0 && autoHideBarBottomRect.Contains(left + deltaX, deltaY - clientRect.Bottom)) {
                            Rectangle translatedRect = new Rectangle(left, 0, autoHideBarBottomRect.Width, autoHideBarBottomRect.Height);
                            Point[] origin = new Point[3] {
                                autoHideBarBottomRect.Location,
                                new Point(autoHideBarBottomRect.Right, autoHideBarBottomRect.Top),
                                new Point(autoHideBarBottomRect.Left, autoHideBarBottomRect.Bottom)
                            };

                            container = _AutoHideBottom;
                            barRect = translatedRect;
                            pt.Offset(left, -clientRect.Bottom);

                            Matrix m = new Matrix(translatedRect, origin);
                            Point[] pts = new Point[1] { pt };
                            m.Invert();
                            m.TransformPoints(pts);
                            pt = pts[0];
                        }
                    }

                    if (container == null && right > 0 && deltaX > clientRect.Right) {
                        // autoHideBarRightRect is in window coordinates
                        Rectangle autoHideBarRightRect = new Rectangle(0, 0, right, windowHeight);
                        autoHideBarRightRect.X += 2;
                        autoHideBarRightRect.Y += top;
                        autoHideBarRightRect.Width -= 2;
                        autoHideBarRightRect.Height -= top + bottom;
                        if (autoHideBarRightRect.Width > 0 && autoHideBarRightRect.Height > 0 && autoHideBarRightRect.Contains(deltaX - clientRect.Right, top + deltaY)) {
                            Rectangle barTranslatedRect = new Rectangle(top, 0, autoHideBarRightRect.Height, autoHideBarRightRect.Width);
                            Point[] origin = new Point[3] {
                                new Point(autoHideBarRightRect.Right, autoHideBarRightRect.Top),
                                new Point(autoHideBarRightRect.Right, autoHideBarRightRect.Bottom),
                                autoHideBarRightRect.Location
                            };

                            container = _AutoHideRight;
                            barRect = barTranslatedRect;
                            pt.Offset(-clientRect.Right, top);

                            Matrix m = new Matrix(barTranslatedRect, origin);
                            Point[] pts = new Point[1] { pt };
                            m.Invert();
                            m.TransformPoints(pts);
                            pt = pts[0];
                        }
                    }

                    // Tab widths are measured exactly as DrawAutoHideBar measures them (text width
                    // + 1, starting at the strip origin, with the strip shrunk by one pixel), so
                    // the hit test matches the painted tabs. The initial width of 200 is replaced
                    // by the first measurement.
                    if (container != null) {
                        IDockRender render = Render;
                        Graphics g = CreateGraphics();
                        ITabCollection tabs = container.GetAllVisibleTabs();
                        Rectangle tabRect = Rectangle.Empty;
                        int tabCount = tabs.Count;
                        Font font = Font;
                        StringFormat format = new StringFormat();

                        format.FormatFlags = StringFormatFlags.NoWrap;
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;
                        format.HotkeyPrefix = HotkeyPrefix.Hide;
                        format.Trimming = StringTrimming.EllipsisCharacter;
                        if (RightToLeft == RightToLeft.Yes) {
                            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                        }

                        barRect.Width -= 1;
                        barRect.Height -= 1;
                        tabRect.Location = barRect.Location;
                        tabRect.Width = 200;
                        tabRect.Height = barRect.Height;

                        for (int i = 0; i < tabCount; i++) {
                            ITab tab = tabs[i];

                            tabRect.Width = render.MeasureTabContent(g, tab, i, barRect, barRect, TabType.AutoHide, WindowStatus.Inactive, font, format).ToSize().Width + 1;

                            if (tabRect.Contains(pt)) {
                                Region region = null;
                                // A point inside a tab's rectangle but outside its painted region
                                // ends the search, and null is returned.
                                if (_AutoHideRegions.TryGetValue(tab, out region)) {
                                    if (!region.IsVisible(pt)) {
                                        break;
                                    }
                                }

                                g.Dispose();
                                return tab;
                            }
                            tabRect.X += tabRect.Width;
                        }
                        g.Dispose();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Paints the four bars straight onto the window DC, taking the window size as the client
        /// size plus the padding. Each bar is first drawn off-screen in a BufferedGraphics, cleared
        /// to BackColor, then copied to the window. Corners and the 2-pixel gap beside the client
        /// area stay background colour.
        /// </summary>
        private void DrawAutoHideBars(IntPtr hrgn) {
            Padding p = GetAutoHidePadding();

            if (p != Padding.Empty) {
                Rectangle clientRect = User32.GetClientRect(Handle).ToRectangle();
                int top = p.Top;
                int left = p.Left;
                int bottom = p.Bottom;
                int right = p.Right;
                int windowWidth = clientRect.Width + left + right;
                int windowHeight = clientRect.Height + top + bottom;
                Rectangle topRect = new Rectangle(0, 0, windowWidth, top);
                Rectangle leftRect = new Rectangle(0, 0, left, windowHeight);
                Rectangle bottomRect = new Rectangle(0, windowHeight - bottom, windowWidth, bottom);
                Rectangle rightRect = new Rectangle(windowWidth - right, 0, right, windowHeight);
                IntPtr dc = User32.GetWindowDC(Handle);
                Graphics dcGraphics = Graphics.FromHdc(dc);
                BufferedGraphicsContext bufferedGraphicsContext = BufferedGraphicsManager.Current;

                if (top > 0) {
                    // Real rects (bounds) in real scale
                    BufferedGraphics bufferedGraphics = bufferedGraphicsContext.Allocate(dcGraphics, topRect);
                    Graphics g = bufferedGraphics.Graphics;
                    GraphicsState state = g.Save();

                    // The bar rectangle is rebased to the origin before drawing, and then inset to
                    // leave out the corners and the gap next to the client area.
                    topRect = new Rectangle(Point.Empty, topRect.Size);
                    g.Clear(BackColor);

                    topRect.X += left;
                    topRect.Width -= left + right;
                    topRect.Height -= 2;
                    if (topRect.Width > 0 && topRect.Height > 0) {
                        g.Clip = new Region(topRect);

                        // Translated rects (bounds) in translated scale
                        DrawAutoHideBar(g, topRect, topRect, AutoHideArea.Top, _AutoHideTop);
                    }

                    g.Restore(state);

                    bufferedGraphics.Render();

                    g.Dispose();
                    bufferedGraphics.Dispose();
                }

                if (left > 0) {
                    // Real rects (bounds) in real scale
                    BufferedGraphics bufferedGraphics = bufferedGraphicsContext.Allocate(dcGraphics, leftRect);
                    Graphics g = bufferedGraphics.Graphics;
                    GraphicsState state = g.Save();

                    leftRect = new Rectangle(Point.Empty, leftRect.Size);
                    g.Clear(BackColor);

                    // The left bar is drawn through a matrix that maps a horizontal strip
                    // rectangle onto the bar, so tabs laid out left to right run down the border.
                    leftRect.Y += top;
                    leftRect.Width -= 2;
                    leftRect.Height -= top + bottom;
                    if (leftRect.Width > 0 && leftRect.Height > 0) {
                        Rectangle translatedRect = new Rectangle(top, 0, leftRect.Height, leftRect.Width);
                        Point[] origin = new Point[3] {
                            new Point(leftRect.Right, leftRect.Top),
                            new Point(leftRect.Right, leftRect.Bottom),
                            leftRect.Location
                        };

                        g.Transform = new Matrix(translatedRect, origin);
                        g.Clip = new Region(translatedRect);

                        // Translated rects (bounds) in translated scale
                        DrawAutoHideBar(g, translatedRect, leftRect, AutoHideArea.Left, _AutoHideLeft);
                    }

                    g.Restore(state);

                    bufferedGraphics.Render();

                    g.Dispose();

                    bufferedGraphics.Dispose();
                }

                if (bottom > 0) {
                    // Real rects (bounds) in real scale
                    BufferedGraphics bufferedGraphics = bufferedGraphicsContext.Allocate(dcGraphics, bottomRect);
                    Graphics g = bufferedGraphics.Graphics;
                    GraphicsState state = g.Save();

                    bottomRect = new Rectangle(Point.Empty, bottomRect.Size);
                    g.Clear(BackColor);

                    // The bottom bar's matrix only shifts the strip onto the bar rectangle; the
                    // vertical flip happens later in DrawAutoHideBar.
                    bottomRect.X += left;
                    bottomRect.Y += 2;
                    bottomRect.Width -= left + right;
                    bottomRect.Height -= 2;

                    if (bottomRect.Width > 0 && bottomRect.Height > 0) {
                        Rectangle translatedRect = new Rectangle(left, 0, bottomRect.Width, bottomRect.Height);
                        Point[] origin = new Point[3] {
                            bottomRect.Location,
                            new Point(bottomRect.Right, bottomRect.Top),
                            new Point(bottomRect.Left, bottomRect.Bottom)
                        };

                        g.Transform = new Matrix(translatedRect, origin);
                        g.Clip = new Region(translatedRect);

                        // Translated rects (bounds) in translated scale
                        DrawAutoHideBar(g, translatedRect, bottomRect, AutoHideArea.Bottom, _AutoHideBottom);
                    }

                    g.Restore(state);

                    bufferedGraphics.Render();

                    g.Dispose();
                    bufferedGraphics.Dispose();
                }

                if (right > 0) {
                    // Real rects (bounds) in real scale
                    BufferedGraphics bufferedGraphics = bufferedGraphicsContext.Allocate(dcGraphics, rightRect);
                    Graphics g = bufferedGraphics.Graphics;
                    GraphicsState state = g.Save();

                    rightRect = new Rectangle(Point.Empty, rightRect.Size);
                    g.Clear(BackColor);

                    // The right bar uses the same corner mapping as the left bar, so its tabs also
                    // run top to bottom.
                    rightRect.X += 2;
                    rightRect.Y += top;
                    rightRect.Width -= 2;
                    rightRect.Height -= top + bottom;
                    if (rightRect.Width > 0 && rightRect.Height > 0) {
                        Rectangle translatedRect = new Rectangle(top, 0, rightRect.Height, rightRect.Width);
                        Point[] origin = new Point[3] {
                            new Point(rightRect.Right, rightRect.Top),
                            new Point(rightRect.Right, rightRect.Bottom),
                            rightRect.Location
                        };

                        g.Transform = new Matrix(translatedRect, origin);
                        g.Clip = new Region(translatedRect);

                        // Translated rects (bounds) in translated scale
                        DrawAutoHideBar(g, translatedRect, rightRect, AutoHideArea.Right, _AutoHideRight);
                    }

                    g.Restore(state);

                    bufferedGraphics.Render();

                    g.Dispose();
                    bufferedGraphics.Dispose();
                }

                // The DC came from GetWindowDC, so it must be released with ReleaseDC after its
                // Graphics is disposed.
                dcGraphics.Dispose();
                User32.ReleaseDC(Handle, dc);
            }
        }

        /// <summary>
        /// Lays the bar's visible tabs left to right in strip coordinates, each as wide as its
        /// measured text plus one pixel. Regions are recorded in those same coordinates for the
        /// hover hit test.
        /// </summary>
        protected virtual void DrawAutoHideBar(Graphics g, Rectangle drawArea, Rectangle barArea, AutoHideArea position, ITabContainer tabContainer) {
            if (tabContainer != null && tabContainer.TabCount > 0) {
                ITabCollection tabs = tabContainer.GetAllVisibleTabs();
                if (tabs != null && tabs.Count > 0) {
                    Matrix m = new Matrix();
                    switch (position) {
                        // For the Left and Bottom bars, the matrix flips y around the middle of
                        // drawArea, mapping y to 2*Top + Height - y. For example, Top=0 and
                        // Height=20 give moveY=10 and y becoming 20-y. With Height 21, the odd
                        // pixel makes it 21-y.
                        case AutoHideArea.Left:
                            int moveY = drawArea.Top + drawArea.Height / 2;
                            int oddY = drawArea.Height % 2;
                            m.Multiply(new Matrix(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, moveY));
                            m.Multiply(new Matrix(1.0f, 0.0f, 0.0f, -1.0f, 0.0f, 0.0f));
                            m.Multiply(new Matrix(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, -moveY - oddY));
                            break;

                        case AutoHideArea.Bottom:
                            int bottomMoveY = drawArea.Top + drawArea.Height / 2;
                            int bottomOddY = drawArea.Height % 2;
                            m.Multiply(new Matrix(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, bottomMoveY));
                            m.Multiply(new Matrix(1.0f, 0.0f, 0.0f, -1.0f, 0.0f, 0.0f));
                            m.Multiply(new Matrix(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, -bottomMoveY - bottomOddY));
                            break;

                        default:
                            break;
                    }

                    GraphicsState state = null;
                    IDockRender render = Render;
                    Rectangle single = drawArea;
                    Rectangle rect = Rectangle.Empty;
                    GraphicsContainer singleContainer = null;

                    Font font = Font;
                    StringFormat format = new StringFormat();

                    format.FormatFlags = StringFormatFlags.NoWrap;
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    format.HotkeyPrefix = HotkeyPrefix.Hide;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    if (RightToLeft == RightToLeft.Yes) {
                        format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    }

                    single.Width -= 1;
                    single.Height -= 1;
                    rect.Location = single.Location;
                    rect.Width = 200;
                    rect.Height = single.Height;

                    for (int i = 0, count = tabs.Count; i < count; i++) {
                        ITab tab = tabs[i];

                        // Each tab is drawn in its own container, so clip and transform changes
                        // made by the renderer do not leak to the next tab.
                        singleContainer = g.BeginContainer();
                        // A no-op in GDI+; Mono's libgdiplus applies the side bars' clip unrotated
                        // inside a new container until its clip or transform is set.
                        g.ResetClip();

                        rect.Width = render.MeasureTabContent(g, tab, i, single, single, TabType.AutoHide, WindowStatus.Inactive, font, format).ToSize().Width + 1;

                        // The flip is applied only around the background, so the tab's text from
                        // DrawTabContent is not mirrored.
                        state = g.Save();
                        g.Transform = m;
                        render.DrawTabBackground(g, tab, i, rect, single, TabType.AutoHide, WindowStatus.Inactive);
                        g.Restore(state);

                        render.DrawTabContent(g, tab, i, rect, single, TabType.AutoHide, WindowStatus.Inactive, font, format);

                        // As in OnPaint, the clip copy intersected with the tab rectangle becomes
                        // the tab's hit region, but only when the reported clip is finite.
                        if (!g.Clip.IsInfinite(g)) {
                            Region region = g.Clip;
                            region.Intersect(rect);
                            _AutoHideRegions[tab] = region;
                        }

                        g.EndContainer(singleContainer);

                        rect.X += rect.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Gives 22 pixels of border to each side whose bar has at least one visible tab, and 0
        /// otherwise. For example, tabs only on the left and bottom give Left=22 and Bottom=22.
        /// WM_NCCALCSIZE, WM_NCPAINT and the hit test all read this value.
        /// </summary>
        protected virtual Padding GetAutoHidePadding() {
            Padding p = new Padding();
            if (_AutoHideTop.VisibleTabCount > 0) {
                p.Top = 22;
            }
            if (_AutoHideLeft.VisibleTabCount > 0) {
                p.Left = 22;
            }
            if (_AutoHideBottom.VisibleTabCount > 0) {
                p.Bottom = 22;
            }
            if (_AutoHideRight.VisibleTabCount > 0) {
                p.Right = 22;
            }
            return p;
        }

        /// <summary>
        /// Shows the hovered tab's page in a form, reusing _HoverForm or asking the FormFactory for
        /// one. Anything else the form holds is cleared. The form is sized to
        /// GetAutoHideTabFormArea, owned by this control's form, and raised without activation. The
        /// hide timer starts even when no form was obtained.
        /// </summary>
        protected virtual void ShowAutoHideTab() {
            ITab tab = _HoverTab;
            if (tab != null) {
                ITabPage page = tab.Page;
                Form form = null;
                Rectangle placeholder;
                Point location;
                Screen currentScreen;

                if (page != null && page is Control) {
                    form = _HoverForm;
                    if (form == null) {
                        form = DockManager.FormFactory.QueryForm();
                    }

                    if (form != null) {
                        // The form is emptied unless its only child is already this page, so one
                        // form never hosts two pages.
                        if (form.Controls.Count != 1 || form.Controls[0] != page) {
                            form.Controls.Clear();
                        }

                        ITabContainer originalOwner = tab.Container;
                        placeholder = GetAutoHideTabFormArea(tab);
                        location = PointToScreen(placeholder.Location);

                        form.Owner = FindForm();
                        form.ClientSize = placeholder.Size;
                        // The form cannot grow past this control's client area.
                        form.MaximumSize = ClientRectangle.Size;

                        // The screen point is taken relative to the working area, because that is
                        // what DesktopLocation expects.
                        currentScreen = Screen.FromPoint(location);
                        Point workingArea = currentScreen.WorkingArea.Location;
                        form.DesktopLocation = new Point(location.X - workingArea.X, location.Y - workingArea.Y);

                        ((Control)page).Dock = DockStyle.Fill;
                        ((Control)page).Visible = true;

                        if (form.Controls.Count != 1 || form.Controls[0] != page) {
                            form.Controls.Add((Control)page);
                        }

                        if (form is IFloatForm) {
                            ((IFloatForm)form).DockType = DockType.AutoHide;
                        }
                        form.Visible = true;

                        _HoverForm = form;

                        // SWP_NOACTIVATE puts the form above other windows without taking focus
                        // from the window the user is working in.
                        const uint flags = User32.SWP_NOACTIVATE | User32.SWP_NOMOVE | User32.SWP_NOSIZE;
                        User32.SetWindowPos(form.Handle, new IntPtr(User32.HWND_TOP), 0, 0, 0, 0, flags);
                    }
                    _HideTimer.Stop();
                    _HideTimer.Start();
                }
            }
        }

        /// <summary>
        /// Hides and returns the page's form only when the page is currently hosted in _HoverForm.
        /// _HoverForm is cleared in every case, while _HoverTab is left to the caller.
        /// </summary>
        protected virtual void HideAutoHideTab() {
            ITab tab = _HoverTab;

            if (tab != null) {
                ITabPage page = tab.Page;
                if (page != null) {
                    if (page is Control) {
                        Form containingForm = ((Control)page).FindForm();
                        if (containingForm != null) {
                            if (_HoverForm != null) {
                                if (containingForm == _HoverForm) {
                                    containingForm.Hide();
                                    containingForm.Controls.Clear();
                                    DockManager.FormFactory.ReleaseForm(containingForm);
                                }
                            }
                        }
                    }
                }
            }

            _HoverForm = null;
        }

        /// <summary>
        /// Advances the tab rectangle by its previous width. The first call, with width 0, gives
        /// each tab an equal share, and the last visible tab stretches to the strip's right edge to
        /// absorb the integer remainder. For example, a strip 301 wide with 3 tabs gives widths
        /// 100, 100 and 101. The top 2 pixels of the strip stay free.
        /// </summary>
        protected virtual void GetNextTabRect(ITab tab, ITabContainer c, ref Rectangle rect, Rectangle tabsRect) {
            rect.X += rect.Width;
            rect.Y = tabsRect.Top + 2;
            rect.Height = tabsRect.Height - 2;
            if (rect.Width == 0) {
                rect.Width = tabsRect.Width / c.VisibleTabCount;
            } else if (tab == c.GetLastVisibleTab()) {
                rect.Width += tabsRect.Right - rect.Right;
            }
        }

        /// <summary>
        /// Repaints the whole control; the container argument does not narrow the area.
        /// </summary>
        protected void InvalidateContainer(ICompactContainer container) {
            Invalidate();
        }

        protected IList<DockCompactContainer> GetAllDockContainers() {
            IList<DockCompactContainer> list = new List<DockCompactContainer>();
            GetAllDockContainers(list, (DockCompactContainer)InternalContainer);
            return list;
        }

        /// <summary>
        /// A container with content is a leaf and is collected. A container without content is a
        /// split node, and its panels are searched recursively, first panel before second.
        /// </summary>
        private void GetAllDockContainers(IList<DockCompactContainer> list, DockCompactContainer container) {
            if (list != null && container != null) {
                if (container.Content != null) {
                    list.Add(container);
                } else {
                    if (container.FirstPanel != null && container.FirstPanel is DockCompactContainer) {
                        GetAllDockContainers(list, (DockCompactContainer)container.FirstPanel);
                    }

                    if (container.SecondPanel != null && container.SecondPanel is DockCompactContainer) {
                        GetAllDockContainers(list, (DockCompactContainer)container.SecondPanel);
                    }
                }
            }
        }

        /// <summary>
        /// Sizes the page area from the page, or from the shown form's outer size if one is up.
        /// Along the bar's axis, at least 60 pixels of client stay uncovered. For example, a
        /// 400x300 client and a bottom tab 280 high give (0,60,400,240). A tab in no bar gets
        /// Rectangle.Empty.
        /// </summary>
        private Rectangle GetAutoHideTabFormArea(ITab tab) {
            Rectangle rect = Rectangle.Empty;

            if (tab != null) {
                ITabPage page = tab.Page;

                if (page != null) {
                    int width = page.Size.Width;
                    int height = page.Size.Height;

                    if (_HoverForm != null) {
                        width = _HoverForm.Width;
                        height = _HoverForm.Height;
                    }

                    var originalOwner = tab.Container;

                    Rectangle clientRect = ClientRectangle;

                    if ((originalOwner == _AutoHideTop) || (originalOwner == _AutoHideBottom)) {
                        if (height + 60 >= clientRect.Height) {
                            height = clientRect.Height - 60;
                        }
                    }

                    if ((originalOwner == _AutoHideLeft) || (originalOwner == _AutoHideRight)) {
                        if (width + 60 >= clientRect.Width) {
                            width = clientRect.Width - 60;
                        }
                    }

                    if (originalOwner == _AutoHideTop) {
                        rect = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, height);
                    } else if (originalOwner == _AutoHideLeft) {
                        rect = new Rectangle(clientRect.Left, clientRect.Top, width, clientRect.Height);
                    } else if (originalOwner == _AutoHideBottom) {
                        rect = new Rectangle(clientRect.Left, clientRect.Bottom - height, clientRect.Width, height);
                    } else if (originalOwner == _AutoHideRight) {
                        rect = new Rectangle(clientRect.Right - width, clientRect.Top, width, clientRect.Height);
                    }
                }
            }
            return rect;
        }

        /// <summary>
        /// All four handlers forward to the same virtual method, so an override sees changes from
        /// every bar.
        /// </summary>
        private void _AutoHideTop_ListChanged(object sender, TabListChangedEventArgs e) {
            OnAutoHideListChanged(e);
        }

        private void _AutoHideLeft_ListChanged(object sender, TabListChangedEventArgs e) {
            OnAutoHideListChanged(e);
        }

        private void _AutoHideBottom_ListChanged(object sender, TabListChangedEventArgs e) {
            OnAutoHideListChanged(e);
        }

        private void _AutoHideRight_ListChanged(object sender, TabListChangedEventArgs e) {
            OnAutoHideListChanged(e);
        }

        /// <summary>
        /// Over a different bar tab, the page is swapped and the hover timer stops, leaving the
        /// hide timer in charge. Over no tab, a shown page is hidden when its page is null, or when
        /// the pointer is outside the page area and the form does not hold focus.
        /// </summary>
        private void _HoverTimer_Tick(object sender, EventArgs e) {
            Point pt = PointToClient(Control.MousePosition);
            ITab tab = GetAutoHideTabAtPoint(pt);
            if (tab == null) {
                if (_HoverTab != null) {
                    ITabPage page = _HoverTab.Page;

                    if (page == null || !GetAutoHideTabFormArea(_HoverTab).Contains(pt) && !_HoverForm.ContainsFocus) {
                        HideAutoHideTab();
                        _HoverTab = null;
                        _HoverTimer.Stop();
                    }
                }
            } else {
                if (_HoverTab != tab) {
                    HideAutoHideTab();
                    _HoverTab = tab;
                    ShowAutoHideTab();
                    _HoverTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Keeps the page open while the pointer is on a bar tab, inside the page area, or while
        /// the page is the manager's active control. Otherwise the page is hidden and the timer
        /// stops until the next ShowAutoHideTab.
        /// </summary>
        private void _HideTimer_Tick(object sender, EventArgs e) {
            Point pt = PointToClient(Control.MousePosition);
            ITab tab = GetAutoHideTabAtPoint(pt);
            if (tab == null) {
                if (_HoverTab != null) {
                    ITabPage page = _HoverTab.Page;

                    if (page == null || !GetAutoHideTabFormArea(_HoverTab).Contains(pt) && page != DockManager.ActiveControl) {
                        HideAutoHideTab();
                        _HoverTab = null;
                        _HideTimer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a private list of the dock controls among the children alongside the base
        /// collection. Both methods call the base first and then update the list.
        /// </summary>
        protected class DockControlCollection : CompactControlCollection {
            private List<IDockControl> _DockControls;

            public DockControlCollection(DockContainerControl owner)
                : base(owner) {
                _DockControls = new List<IDockControl>();
            }

            public override void Add(Control value) {
                base.Add(value);

                if (value is IDockControl) {
                    IDockControl dockControl = (IDockControl)value;
                    // A dock control added with no dock type becomes Dockable; any type already
                    // set is kept.
                    if (dockControl.DockType == DockType.None) {
                        dockControl.DockType = DockType.Dockable;
                    }

                    _DockControls.Add(dockControl);
                }
            }

            public override void Remove(Control value) {
                base.Remove(value);

                if (value is IDockControl) {
                    IDockControl dockControl = (IDockControl)value;
                    _DockControls.Remove(dockControl);
                }
            }
        }
    }
}
