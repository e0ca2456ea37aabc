/*
 * Implements a dockable Windows Forms pane. It paints a heading with a caption and three buttons
 * (close, auto-hide and a dock-type menu) and a border, all through a renderer, and it shrinks its
 * DisplayRectangle so child controls sit inside the heading and border. A shared manager, either
 * the one given or DockManager.Active, tracks the active and hovered pane. Focus, mouse and window
 * messages set those slots, and UpdateStatus turns them and the mouse position into the pane
 * status and button statuses that OnPaint draws. Mouse down records the pressed button or arms a
 * drag rectangle, and mouse up acts only on a release over the same button. The control also
 * serves as compact layout content and as its own tab and tab page, mapping those interfaces onto
 * its position, size, title and dock type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using EvroVio.UI.Docking.Layout;

namespace EvroVio.UI.Docking
{
    [Designer(typeof(EvroVio.UI.Design.DockControlDesigner))]
    [ToolboxItem(false)]
    [DesignerCategory("Code")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    public class DockControl : UserControl, IDockControl, ITab, ITabPage, ICompactContent
    {
        #region Private Members

        /// <summary>
        /// Manager given to the constructor or the setter. When it is null, the DockManager
        /// property falls back to DockManager.Active, so every manager call in this class resolves
        /// through that property.
        /// </summary>
        private DockManager _DockManager;

        /// <summary>
        /// Explicit renderer. When null, Render resolves to the parent DockContainerControl's
        /// renderer or to the manager's, checked on every read.
        /// </summary>
        private IDockRender _Render;

        /// <summary>
        /// Sides that carry a border. Together with _BorderSize, _HeadingSize and _ShowHeading it
        /// feeds CalculateExcludeBounds, CalculateMinimumSize and the AdjustRect methods, which is
        /// why each of those setters calls UpdateLayout before repainting.
        /// </summary>
        private BorderSide _BorderSide;
        /// <summary>
        /// Border thickness in pixels, applied on each side enabled in _BorderSide.
        /// </summary>
        private int _BorderSize;
        /// <summary>
        /// Stored heading height. The setter keeps it at 18 or more, and the getter can still raise
        /// it to fit the font.
        /// </summary>
        private int _HeadingSize;
        private bool _ShowHeading;
        /// <summary>
        /// Current dock type. It changes only through the DockType setter, so the manager can
        /// refuse a change and is told about every accepted one.
        /// </summary>
        private DockType _DockType;

        /// <summary>
        /// Pane status that UpdateStatus derives from the manager's active and hovered controls.
        /// Callers can only read it.
        /// </summary>
        private WindowStatus _Status;

        /// <summary>
        /// Only stored and used to trigger a repaint here; the renderer receives this control and
        /// can read it.
        /// </summary>
        private bool _Multiline;
        /// <summary>
        /// Zero means the ButtonSize getter returns the manager's DefaultButtonSize.
        /// </summary>
        private int _ButtonSize;

        /// <summary>
        /// Small rectangle around the point where a left press in the heading began. While it is
        /// non-empty, leaving it starts a drag and releasing inside it ends with a drop call.
        /// Rectangle.Empty means no drag is pending.
        /// </summary>
        private Rectangle _DragRect;

        /// <summary>
        /// When true, InvalidateAsRequired skips Invalidate, so setters and UpdateStatus change
        /// state without repainting.
        /// </summary>
        private bool _SuppressPaint;
        
        /// <summary>
        /// Set by a right press inside the heading. A right release opens the dock type menu only
        /// when this is set and the release is also in the heading.
        /// </summary>
        private bool _HeadButtonDown;
        /// <summary>
        /// Status of the close button as passed to the renderer: Inactive or Active, a hovered
        /// variant, or Selected while it is pressed under the mouse.
        /// </summary>
        private WindowStatus _CloseButtonStatus;
        /// <summary>
        /// OnMouseDown sets at most one of the three button Down flags and clears the other two, so
        /// a release can act on only the button that was pressed.
        /// </summary>
        private bool _CloseButtonDown;
        /// <summary>
        /// Status of the auto-hide button. It follows the same rules as _CloseButtonStatus and is
        /// computed in UpdateStatus.
        /// </summary>
        private WindowStatus _AutoHideButtonStatus;
        private bool _AutoHideButtonDown;
        /// <summary>
        /// Status of the dock-type menu button. It follows the same rules as the other two button
        /// statuses.
        /// </summary>
        private WindowStatus _StatusButtonStatus;
        private bool _StatusButtonDown;

        #endregion

        #region Events & Handlers

        /// <summary>
        /// Public face of the private event below. It is raised from OnDockTypeChanged only after
        /// the field has been changed and the manager has been notified.
        /// </summary>
        [Category("Docking")]
        [Description("Event raised when the value of the DockType property changes.")]
        [Browsable(true)]
        public event DockTypeChangedEventHandler DockTypeChanged
        {
            add { _DockTypeChanged += value; }
            remove { _DockTypeChanged -= value; }
        }
        /// <summary>
        /// Backing event. It is read only in OnDockTypeChanged, which raises it when it is not
        /// null.
        /// </summary>
        private event DockTypeChangedEventHandler _DockTypeChanged;

        #endregion

        #region Public Properties

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DockManager DockManager
        {
            // The fallback is looked up on every read and not captured at construction, so a
            // control built without a manager follows whichever manager is active when each call
            // is made.
            get
            {
                if (_DockManager == null)
                    return DockManager.Active;
                return _DockManager;
            }
            set
            {
                // Only replaces the field. Registration in the manager's Controls list happens in
                // OnHandleCreated, and removal happens in OnHandleDestroyed and Dispose.
                if (value != _DockManager)
                    _DockManager = value;
            }
        }

        [Category("Docking Framework")]
        [Description("Gets or sets the renderer for this docking control.")]
        [Browsable(true)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IDockRender Render
        {
            get
            {
                // Resolution order: explicit renderer, then the parent DockContainerControl's
                // renderer when it is non-null, then the manager's DockRender. Nothing is cached,
                // so a renderer change on the parent or the manager shows on the next paint.
                if (_Render == null)
                {
                    System.Windows.Forms.Control parent = this.Parent;
                    if (parent != null && parent is DockContainerControl)
                    {
                        DockContainerControl dcc = parent as DockContainerControl;
                        if (dcc.Render != null)
                            return dcc.Render;
                    }
                    return DockManager.DockRender;
                }
                return _Render;
            }
            set
            {
                if (value != _Render)
                {
                    _Render = value;
                    // Repaint so the new renderer draws the heading and border right away.
                    InvalidateAsRequired();
                }
            }
        }

        [Category("Appearance")]
        [Description("Gets or sets the border side.")]
        [DefaultValue(typeof(BorderSide), "All")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual BorderSide BorderSide
        {
            // Changing the sides changes DisplayRectangle, so layout runs first to move docked
            // children, then the control is repainted.
            get { return _BorderSide; }
            set
            {
                if (_BorderSide != value)
                {
                    _BorderSide = value;
                    UpdateLayout();
                    InvalidateAsRequired();
                }
            }
        }

        [Category("Appearance")]
        [Description("Gets or sets the border size.")]
        [DefaultValue(1)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual int BorderSize
        {
            // Same pattern as BorderSide: the display rectangle and minimum size depend on the
            // thickness, so layout runs before the repaint.
            get { return _BorderSize; }
            set
            {
                if (_BorderSize != value)
                {
                    _BorderSize = value;
                    UpdateLayout();
                    InvalidateAsRequired();
                }
            }
        }

        [Category("Appearance")]
        [Description("Gets or sets the size of the heading.")]
        [DefaultValue(22)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual int HeadingSize
        {
            // The effective height never falls below the font height plus 2, so the caption fits.
            // For example, a stored 22 with a font height of 25 gives 27. OnFontChanged relayouts
            // for this reason.
            get
            {
                int headingSize = _HeadingSize;

                if (headingSize < Font.Height + 2)
                    headingSize = Font.Height + 2;

                return headingSize;
            }
            set
            {
                // Values below 18 are raised to 18, so after any set the stored height is at least
                // 18.
                if (value < 18)
                    value = 18;

                if (_HeadingSize != value)
                {
                    _HeadingSize = value;
                    UpdateLayout();
                    InvalidateAsRequired();
                }
            }
        }

        [Category("Appearance")]
        [Description("Gets or sets a value indicating whether to show the heading of the control.")]
        [DefaultValue(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual bool ShowHeading
        {
            // Tabbed documents never show a heading, whatever is stored. The stored flag is kept
            // and applies again once the dock type changes away from TabbedDocument.
            get
            {
                if (DockType == DockType.TabbedDocument)
                    return false;

                return _ShowHeading;
            }
            set
            {
                if (_ShowHeading != value)
                {
                    _ShowHeading = value;

                    UpdateLayout();
                    InvalidateAsRequired();
                }
            }
        }

        [Category("Layout")]
        [Description("Gets or sets the dock type.")]
        [DefaultValue(typeof(DockType), "Dockable")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual DockType DockType
        {
            get { return _DockType; }
            // Equal values and values rejected by the manager's CanChangeDockType are ignored. The
            // event args are built before the field changes so they carry the old type. After that
            // the field, the manager notification and the own event follow in that order, so both
            // listeners already see the new DockType.
            set
            {
                if (_DockType != value && DockManager.CanChangeDockType(this, value))
                {
                    DockTypeChangedEventArgs e = new DockTypeChangedEventArgs(this, _DockType, value);

                    _DockType = value;
                    DockManager.NotifyDockTypeChanged(e);
                    OnDockTypeChanged(e);

                    // Hidden and auto-hidden panes become invisible and give up the manager's
                    // active and hovered slots, so no status logic keeps treating them as focused
                    // or under the mouse.
                    if (_DockType == DockType.Hide || _DockType == DockType.AutoHide)
                    {
                        Visible = false;

                        if (DockManager.ActiveControl == this)
                            DockManager.ActiveControl = null;

                        if (DockManager.HoveredControl == this)
                            DockManager.HoveredControl = null;
                    }
                    else
                    {
                        // A floating pane drops its stored compact position, so DockPosition then
                        // reports only what a layout container says.
                        if (_DockType == DockType.Floating)
                            _Position = CompactPosition.None;

                        // Other types are shown again, relaid out for the heading and border that
                        // apply to the new type, and have their status refreshed.
                        Visible = true;
                        UpdateLayout();
                        UpdateStatus();
                    }
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual WindowStatus Status
        {
            // Read-only. Only UpdateStatus writes _Status.
            get { return _Status; }
        }

        [Category("Appearance")]
        [Description("Gets or sets the caption for the docking control.")]
        [Browsable(true)]
        public virtual string Caption
        {
            // Caption is stored as the control's Text. TabTitle falls back to it while no separate
            // tab title is set.
            get { return Text; }
            set
            {
                // Skips the repaint when the text does not change.
                if (Text != value)
                {
                    Text = value;
                    InvalidateAsRequired();
                }
            }
        }

        [Category("Appearance")]
        [Description("Controls whether the text of the control can span on more than one line.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public virtual bool Multiline
        {
            // Setting it only triggers a repaint; any line wrapping is up to the renderer that
            // draws the caption.
            get { return _Multiline; }
            set
            {
                if (_Multiline != value)
                {
                    _Multiline = value;
                    InvalidateAsRequired();
                }
            }
        }

        [Category("Appearance")]
        [Description("Gets or sets the size of buttons placed over the heading of the docking control.")]
        [DefaultValue(14)]
        [Browsable(true)]
        public virtual int ButtonSize
        {
            // Zero defers to the manager's default. GetButtonRectangle and GetCaptionRectangle
            // further replace values of 1 or less, and GetButtonRectangle also clamps the drawn
            // size to 12 through 16.
            get
            {
                if (_ButtonSize == 0)
                    return DockManager.DefaultButtonSize;

                return _ButtonSize;
            }
            set
            {
                // Only repaints. The minimum size that depends on ButtonSize is recomputed on each
                // read of MinimumSize.
                if (_ButtonSize != value)
                {
                    _ButtonSize = value;
                    InvalidateAsRequired();
                }
            }
        }

        #endregion

        #region IDockControl Implementation

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        Control IDockControl.Instance
        {
            // The manager reaches the Control through this property.
            get { return this; }
        }

        #endregion

        #region Control's Hidden Methods & Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private new string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private new BorderStyle BorderStyle
        {
            get { return BorderStyle.None; }
            set { base.BorderStyle = BorderStyle.None; }
        }

        /// <summary>
        /// When no own color is set, the base returns the parent's color; when that matches the
        /// parent or there is no parent, the skin's ControlBack color is used instead. The
        /// constructor sets Color.Empty, so a fresh pane paints in the skin color.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                Color back = base.BackColor;

                if (back.IsEmpty || Parent == null || Parent.BackColor == back)
                    return UserInterfaceManager.Active.DefaultColorTable[SkinColors.ControlBack];

                return back;
            }
            set { base.BackColor = value; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override Padding DefaultMargin
        {
            get { return Padding.Empty; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override Padding DefaultPadding
        {
            // No default padding. AdjustRectNoClient reads Padding, so it moves nothing unless a
            // padding is set explicitly.
            get { return Padding.Empty; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override Size DefaultMinimumSize
        {
            // The designer default tracks the computed minimum, which depends on button size,
            // heading size and borders.
            get { return CalculateMinimumSize(); }
        }

        /// <summary>
        /// The larger of the stored and computed values is taken per dimension. With a button size
        /// of 14, a heading of 22 and a 1 pixel border on all sides, the computed size is 52x24, so
        /// a stored 40x30 yields 52x30.
        /// </summary>
        public override Size MinimumSize
        {
            get
            {
                Size super = base.MinimumSize;
                Size min = CalculateMinimumSize();

                if (super.Width > min.Width)
                    min.Width = super.Width;
                
                if (super.Height > min.Height)
                    min.Height = super.Height;
                
                return min;
            }
            set
            {
                base.MinimumSize = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public override Rectangle DisplayRectangle
        {
            // The base rectangle is inset by CalculateExcludeBounds so docked children avoid the
            // heading and borders. For example, a 200x100 Dockable pane with a heading of 22 and a
            // 1 pixel border on all sides gives (1, 23, 198, 76).
            get
            {
                Rectangle rect = base.DisplayRectangle;
                Padding padding = CalculateExcludeBounds();

                rect.Offset(padding.Left, padding.Top);
                rect.Width -= padding.Horizontal;
                rect.Height -= padding.Vertical;
                
                return rect;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(true)]
        public override bool AllowDrop
        {
            // Overridden only to hide the property from the designer and to state the default that
            // the constructor sets.
            get { return base.AllowDrop; }
            set { base.AllowDrop = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(AnchorStyles.None)]
        public override AnchorStyles Anchor
        {
            // Pass-through. The constructor sets None, and the attributes keep it out of the
            // designer.
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(false)]
        public override bool AutoScroll
        {
            // Pass-through with designer visibility removed. The constructor turns scrolling off.
            get { return base.AutoScroll; }
            set { base.AutoScroll = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(typeof(System.Drawing.Size), "0,0")]
        public new Size AutoScrollMargin { get { return base.AutoScrollMargin; } set { base.AutoScrollMargin = value; } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(typeof(System.Drawing.Size), "0,0")]
        public new Size AutoScrollMinSize { get { return base.AutoScrollMinSize; } set { base.AutoScrollMinSize = value; } }

        protected override CreateParams CreateParams
        {
            // Each XOR runs only after its bit was found set, so it always clears that bit and
            // never sets it.
            get
            {
                // Remove the window border and the client edge from UserControl
                CreateParams cp = base.CreateParams;

                // WS_BORDER
                if ((cp.Style & 0x00800000) == 0x00800000)
                    cp.Style ^= 0x00800000;

                // WS_EX_CLIENTEDGE
                if ((cp.ExStyle & 0x00000200) == 0x00000200)
                    cp.ExStyle ^= 0x00000200;

                return cp;
            }
        }

        #endregion

        #region ICompactContent Implementation

        /// <summary>
        /// Looked up on every read through CompactLayoutUtils. No container reference is kept on
        /// the control.
        /// </summary>
        ICompactContainer ICompactContent.Container
        {
            get { return CompactLayoutUtils.GetContainerForControl(this); }
        }

        CompactPosition ICompactContent.Position
        {
            // The layout position is the same value as the public DockPosition.
            get { return DockPosition; }
        }

        [Category("Layout")]
        [Description("Gets or sets the docking position.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public virtual CompactPosition DockPosition
        {
            // A position reported by the enclosing layout container wins. When the pane is not in
            // one (None), the stored _Position is returned, for example a position set before the
            // pane was placed.
            get 
            { 
                CompactPosition pos = CompactLayoutUtils.GetPositionForContent(this);

                if (pos == CompactPosition.None)
                    return _Position;

                return pos;
            }
            // The comparison is against the stored position, not the effective one. Inside a
            // container the content is removed from the root before it is put at the new position,
            // so it is never placed twice. Outside a container the value is only stored for later.
            set 
            {
                CompactPosition newPosition = value;

                if (_Position != newPosition)
                {
                    ICompactContainer cc = ((ICompactContent)this).Container;

                    if (cc != null)
                    {
                        cc.RootContainer.RemoveContent(this);
                        cc.RootContainer.Put(this, newPosition);
                    }

                    _Position = newPosition;
                }
            }
        }

        /// <summary>
        /// Fallback position used while no container places the pane. It is reset to None when the
        /// pane becomes Floating.
        /// </summary>
        CompactPosition _Position;

        Point ICompactContent.Location
        {
            // Forwards to Control.Location so the compact layout moves the real window.
            get { return Location; }
            set { Location = value; }
        }

        int ICompactContent.Width
        {
            // Forwards to Control.Width.
            get { return Width; }
            set { Width = value; }
        }

        int ICompactContent.Height
        {
            // Forwards to Control.Height.
            get { return Height; }
            set { Height = value; }
        }

        Size ICompactContent.Size
        {
            // Forwards to Control.Size.
            get { return Size; }
            set { Size = value; }
        }

        Size ICompactContent.MinimumSize
        {
            // Reads the overridden MinimumSize, so layout code sees at least the computed heading,
            // button and border size.
            get { return MinimumSize; }
            set { MinimumSize = value; }
        }

        Size ICompactContent.OptimalSize
        {
            // Plain storage for the layout code. The control itself never reads it.
            get { return _OptimalSize; }
            set { _OptimalSize = value; }
        }

        string ICompactContent.Name
        {
            // The layout name and the tab title are the same value, which falls back to Caption.
            get { return TabTitle; }
            set { TabTitle = value; }
        }

        /// <summary>
        /// Backing field for ICompactContent.OptimalSize.
        /// </summary>
        Size _OptimalSize;

        #endregion

        #region ITab Implementation

        ITabContainer ITab.Container
        {
            // A compact container that is also a tab container takes precedence. Otherwise the
            // container last accepted in OnContainerChanged is returned, which may be null.
            get 
            {
                ICompactContainer cc = ((ICompactContent)this).Container;

                if (cc != null && cc is ITabContainer)
                    return (ITabContainer)cc;

                return _TabContainer;
            }
        }

        int ITab.Index
        {
            // Returns -1 when the tab belongs to no container.
            get 
            {
                ITabContainer tc = ((ITab)this).Container;

                if (tc != null)
                    return tc.Tabs.IndexOf(this);

                return -1;
            }
        }

        int ITab.VisibleIndex
        {
            // Index among visible tabs only, or -1 without a container.
            get 
            {
                ITabContainer tc = ((ITab)this).Container;

                if (tc != null)
                    return tc.Tabs.IndexOfVisible(this);

                return -1;
            }
        }

        ITabGroup ITab.Group
        {
            // The pane never belongs to a group. The setter discards the value.
            get { return null; }
            set {  }
        }

        string ITab.Title
        {
            // Maps onto TabTitle, so it falls back to Caption when no title was set.
            get { return TabTitle; }
            set { TabTitle = value; }
        }

        [Category("Appearance")]
        [Description("Gets or sets the tab title for the docking control (the text that appears on the tab this dock control belongs).")]
        [DefaultValue(null)]
        [Browsable(true)]
        public virtual string TabTitle
        {
            // A null title falls back to Caption, so setting null restores the caption as the tab
            // text.
            get 
            {
                if (_TabTitle == null)
                    return Caption;
                return _TabTitle;
            }
            set 
            {
                // Only stores the title. No repaint or container notification is raised from here.
                if (_TabTitle != value)
                {
                    _TabTitle = value;
                }
            }
        }

        string ITab.Description
        {
            // Maps onto the public TabDescription.
            get { return TabDescription; }
            set { TabDescription = value; }
        }

        [DefaultValue(null)]
        public virtual string TabDescription
        {
            // Plain storage with null as the default. The setter triggers no repaint.
            get { return _TabDescription; }
            set
            {
                if (_TabDescription != value)
                {
                    _TabDescription = value;
                }
            }
        }

        Image ITab.Icon
        {
            // Maps onto the public TabIcon.
            get { return TabIcon; }
            set { TabIcon = value; }
        }

        [DefaultValue(null)]
        public Image TabIcon
        {
            // Plain storage. The image is held by reference and is not disposed by this class.
            get { return _TabIcon; }
            set
            {
                if (_TabIcon != value)
                {
                    _TabIcon = value;
                }
            }
        }

        ITabPage ITab.Page
        {
            // The pane is its own page.
            get { return this; }
        }

        bool ITab.Visible
        {
            // Only Hide counts as invisible, so AutoHide and Floating panes still count as visible
            // tabs.
            get
            {
                return 
                    !(DockType == DockType.Hide);
            }
            set
            {
                // Showing turns Hide into Dockable. Hiding applies only to Dockable and
                // TabbedDocument panes, so Floating and AutoHide panes are left unchanged. Both
                // paths go through the DockType setter, where the manager can refuse.
                if (value)
                {
                    if (DockType == DockType.Hide)
                        DockType = DockType.Dockable;
                }
                else
                {
                    if (DockType == DockType.Dockable || DockType == DockType.TabbedDocument)
                        DockType = DockType.Hide;
                }
            }
        }

        void ITab.OnContainerChanged(TabContainerChangedEventArgs e)
        {
            // A new container is adopted only when it already lists this tab. A null notice is
            // adopted only when the current container no longer lists it, so a stale or foreign
            // notice does not detach the tab. For example, after a move from container A into B, B
            // lists the tab and becomes _TabContainer.
            ITabContainer nt = e.Container;

            if ((nt != null && nt.Tabs.Contains(this)) || (nt == null && _TabContainer != null && !_TabContainer.Tabs.Contains(this)))
                _TabContainer = nt;
        }

        string _TabTitle;
        string _TabDescription;
        Image _TabIcon;
        /// <summary>
        /// Fallback tab container, used when the pane is not inside a compact container that is
        /// itself a tab container.
        /// </summary>
        ITabContainer _TabContainer;
        bool _TabVisible;

        #endregion

        #region ITabPage Implementation

        ITab ITabPage.Tab
        {
            // The page is its own tab.
            get { return this; }
        }

        Point ITabPage.Location
        {
            // Forwards to Control.Location.
            get { return Location; }
            set { Location = value; }
        }

        Size ITabPage.Size
        {
            // Forwards to Control.Size.
            get { return Size; }
            set { Size = value; }
        }

        Rectangle ITabPage.DisplayArea
        {
            // This is the whole client area, heading included, unlike DisplayRectangle, which
            // excludes the heading and borders.
            get { return ClientRectangle; }
        }

        bool ITabPage.Selected
        {
            get 
            {
                // Selected requires both the container's SelectedTab to be this pane and the
                // control to be visible.
                ITabContainer container = ((ITab)this).Container;

                if (container != null && container.SelectedTab == this && Visible)
                    return true;

                return false;
            }
            set
            {
                // Selecting makes this the container's selected tab first, then shows it.
                // Deselecting only hides the control and leaves the container's selection
                // unchanged.
                if (value)
                {
                    ITabContainer container = ((ITab)this).Container;

                    if (container != null && container.SelectedTab != this)
                        container.SelectedTab = this;
                }

                Visible = value;
            }
        }

        #endregion

        #region Constructors & Deconstructors

        /// <summary>
        /// Without a manager, every call resolves to DockManager.Active at the time it is made.
        /// </summary>
        public DockControl() : this(null) { }

        /// <summary>
        /// The user paint, full WM_PAINT and double buffer styles route all drawing through OnPaint
        /// without flicker. ResizeRedraw matters because the buttons are laid out from the
        /// heading's right edge.
        /// </summary>
        public DockControl(DockManager manager)
            : base()
        {
            AllowDrop = true;
            Anchor = AnchorStyles.None;
            AutoScroll = false;
            // Empty defers to the BackColor getter, which then returns the skin color.
            BackColor = Color.Empty;
            Cursor = Cursors.Default;

            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            _BorderSide = BorderSide.All;
            _BorderSize = 1;
            _HeadingSize = 22;
            _ShowHeading = true;
            _DockType = DockType.Dockable;
            _Status = WindowStatus.Inactive;
            _Multiline = false;
            // Zero defers to the manager's DefaultButtonSize through ButtonSize.
            _ButtonSize = 0;
            _DragRect = Rectangle.Empty;

            _DockManager = manager;

            _SuppressPaint = false;
            _HeadButtonDown = false;
            _CloseButtonStatus = WindowStatus.Inactive;
            _CloseButtonDown = false;
            _AutoHideButtonStatus = WindowStatus.Inactive;
            _AutoHideButtonDown = false;
            _StatusButtonStatus = WindowStatus.Inactive;
            _StatusButtonDown = false;
            _TabContainer = null;
            _TabTitle = null;
            _TabDescription = null;
            _TabIcon = null;
            // Starts with no stored position, so DockPosition reports whatever a container says.
            _Position = CompactPosition.None;
        }

        protected override void Dispose(bool disposing)
        {
            // The manager is cleaned up only on an explicit dispose, never from the finalizer.
            if (disposing)
            {
                // Clears the manager's active and hovered slots so the manager holds no reference
                // to a disposed pane.
                if (DockManager.ActiveControl == this)
                    DockManager.ActiveControl = null;

                if (DockManager.HoveredControl == this)
                    DockManager.HoveredControl = null;

                // Any exception from detaching the menu handlers is swallowed so the rest of the
                // disposal still runs.
                try
                {
                    DockManager.DockTypeMenu.ItemClicked -= new ToolStripItemClickedEventHandler(menu_ItemClicked);
                    DockManager.DockTypeMenu.Closing -= new ToolStripDropDownClosingEventHandler(menu_Closing);
                    DockManager.DockTypeMenu.Closed -= new ToolStripDropDownClosedEventHandler(menu_Closed);
                }
                catch { }

                // Mirrors the registration made in OnHandleCreated.
                DockManager.Controls.Remove(this);
            }

            base.Dispose(disposing);
        }

        #endregion 

        #region Virtual Methods

        /// <summary>
        /// Runs after the field and the manager are updated, so handlers read the new DockType. An
        /// override must call the base to keep the event firing.
        /// </summary>
        protected virtual void OnDockTypeChanged(DockTypeChangedEventArgs e)
        {
            if (_DockTypeChanged != null)
                _DockTypeChanged(this, e);
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Passes straight through to the base.
            base.SetBoundsCore(x, y, width, height, specified);
        }

        #endregion

        #region OnXXXXX Methods

        /// <summary>
        /// Raises the stored minimum to at least the computed size per dimension, so the base
        /// sizing logic also enforces it, then lays out the children for the heading and border.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            Size size = CalculateMinimumSize();

            if (MinimumSize.Height > size.Height)
                size.Height = MinimumSize.Height;

            if (MinimumSize.Width > size.Width)
                size.Width = MinimumSize.Width;

            MinimumSize = size;

            UpdateLayout();
        }

        /// <summary>
        /// Registers with the manager before the base raises HandleCreated, so HandleCreated
        /// subscribers see the pane already registered. A recreated handle removes it and then adds
        /// it again.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            DockManager.Controls.Add(this);

            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Mirrors Dispose: frees the manager's slots, detaches the shared menu handlers and
        /// unregisters. Unlike Dispose, this runs without a try block.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (DockManager.ActiveControl == this)
                DockManager.ActiveControl = null;

            if (DockManager.HoveredControl == this)
                DockManager.HoveredControl = null;

            DockManager.DockTypeMenu.ItemClicked -= new ToolStripItemClickedEventHandler(menu_ItemClicked);
            DockManager.DockTypeMenu.Closing -= new ToolStripDropDownClosingEventHandler(menu_Closing);
            DockManager.DockTypeMenu.Closed -= new ToolStripDropDownClosedEventHandler(menu_Closed);

            DockManager.Controls.Remove(this);

            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// The heading height follows the font height, so the display rectangle may change.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateLayout();
        }

        /// <summary>
        /// When a child that is not docked gets new bounds, it is pulled inside the top and left
        /// padding through AdjustRectNoClient, and only its location is applied. For example,
        /// Padding.Top 5 and a child at (0, 2) moves the child to (0, 5). Docked children are
        /// placed through DisplayRectangle instead.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            Control affectedControl = e.AffectedControl;

            if (affectedControl != this && affectedControl != null && e.AffectedProperty == "Bounds")
            {
                if (affectedControl.Dock == DockStyle.None)
                {
                    Rectangle realBounds = AdjustRectNoClient(affectedControl.Bounds, 
                        BorderSide.Top | BorderSide.Left);

                    affectedControl.Location = realBounds.Location;
                }
            }

            base.OnLayout(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Hover is tracked in the manager so UpdateStatus can show the hovered state.
            DockManager.HoveredControl = this;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the manager's hovered slot on every leave, without checking which control it
            // holds.
            DockManager.HoveredControl = null;
        }

        /// <summary>
        /// Press handling happens only over a shown heading inset by the borders. A left press on a
        /// button marks that button as the single pressed one and refreshes statuses. A left press
        /// elsewhere in the drag zone arms _DragRect. A right press records whether it fell in the
        /// heading.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            Point pt = e.Location;
            Rectangle rct = Rectangle.Empty;
            Rectangle head = ClientRectangle;

            head.Height = HeadingSize;
            bool showHead = ShowHeading;

            if (!showHead)
                return;

            head = AdjustRectNoBorder(head);

            if (e.Button == MouseButtons.Left)
            {
                // The buttons are tested in the same order as in UpdateStatus: close, auto-hide,
                // then dock type.
                rct = GetButtonRectangle(head, ButtonType.Close, _CloseButtonStatus);

                if (rct.Contains(pt))
                {
                    if (!_CloseButtonDown)
                    {
                        _CloseButtonDown = true;
                        _AutoHideButtonDown = false;
                        _StatusButtonDown = false;
                        UpdateStatus();
                    }
                    return;
                }
                
                rct = GetButtonRectangle(head, ButtonType.AutoHide, _AutoHideButtonStatus);

                if (rct.Contains(pt))
                {
                    if (!_AutoHideButtonDown)
                    {
                        _CloseButtonDown = false;
                        _AutoHideButtonDown = true;
                        _StatusButtonDown = false;
                        UpdateStatus();
                    }
                    return;
                }

                rct = GetButtonRectangle(head, ButtonType.DockType, _StatusButtonStatus);

                if (rct.Contains(pt))
                {
                    if (!_StatusButtonDown)
                    {
                        _CloseButtonDown = false;
                        _AutoHideButtonDown = false;
                        _StatusButtonDown = true;
                        UpdateStatus();
                    }
                    return;
                }

                // A press off the buttons clears any stale pressed flag before the drag check.
                _CloseButtonDown = false;
                _AutoHideButtonDown = false;
                _StatusButtonDown = false;

                // PointInvokesDrag tests the full-width strip at the top, border included, so a
                // press on the border above the caption can also start a drag.
                if (PointInvokesDrag(pt))
                {
                    _DragRect.Location = pt;
                    _DragRect.Size = SystemInformation.DragSize;

                    // A fallback of 3x3 keeps the rectangle non-empty, because an empty _DragRect
                    // means no drag is pending.
                    if (_DragRect.Size == Size.Empty)
                    {
                        _DragRect.Width = 3;
                        _DragRect.Height = 3;
                    }

                    // Centers the rectangle on the press point. A 4x4 DragSize at (100, 10)
                    // becomes (98, 8, 4, 4).
                    _DragRect.Offset(-_DragRect.Width / 2, -_DragRect.Height / 2);

                    return;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                _HeadButtonDown = false;

                if (head.Contains(pt))
                {
                    _HeadButtonDown = true;
                }
            }
        }

        /// <summary>
        /// A button acts only when the release falls in the same button that was pressed, so moving
        /// off before releasing cancels it. The pressed flags are then cleared and statuses
        /// refreshed. A drag rectangle still armed here means the mouse never left it, so the
        /// manager gets a drop call instead of a drag.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            Rectangle clnt = ClientRectangle;
            Rectangle rct = Rectangle.Empty;
            Point pt = e.Location;
            bool showHead = ShowHeading;

            if (!showHead)
                return;

            clnt.Height = HeadingSize;
            clnt = AdjustRectNoBorder(clnt);

            if (e.Button == MouseButtons.Left)
            {
                if (_CloseButtonDown)
                {
                    rct = GetButtonRectangle(clnt, ButtonType.Close, _CloseButtonStatus);

                    if (rct.Contains(pt))
                    {
                        // Closing a pane hides it through the DockType setter, which the manager
                        // can refuse.
                        DockType = DockType.Hide;
                    }
                }
                else if (_AutoHideButtonDown)
                {
                    rct = GetButtonRectangle(clnt, ButtonType.AutoHide, _AutoHideButtonStatus);

                    if (rct.Contains(pt))
                    {
                        // Toggles between AutoHide and Dockable. Any other type goes to AutoHide.
                        if (DockType == DockType.AutoHide)
                            DockType = DockType.Dockable;
                        else
                            DockType = DockType.AutoHide;
                    }
                }
                else if (_StatusButtonDown)
                {
                    rct = GetButtonRectangle(clnt, ButtonType.DockType, _StatusButtonStatus);

                    if (rct.Contains(pt))
                    {
                        // The menu opens at the release point in client coordinates.
                        HandleDockTypeMenu(pt);
                    }
                }

                _CloseButtonDown = false;
                _AutoHideButtonDown = false;
                _StatusButtonDown = false;

                UpdateStatus();

                if (_DragRect != Rectangle.Empty)
                {
                    _DragRect = Rectangle.Empty;
                    // Reported with true, while leaving the rectangle in OnMouseMove reports
                    // false.
                    DockManager.HandleDragDrop(this, true);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (_HeadButtonDown)
                {
                    _HeadButtonDown = false;

                    // The menu opens only when both the right press and the right release fell in
                    // the heading.
                    if (clnt.Contains(pt))
                    {
                        HandleDockTypeMenu(pt);
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        
            // Leaving the armed rectangle hands the pane to the manager's drag handling once and
            // disarms it, so later moves of the same press only refresh statuses.
            if (_DragRect != Rectangle.Empty && !_DragRect.Contains(e.Location))
            {
                DockManager.HandleDragDrop(this, false);
                _DragRect = Rectangle.Empty;
            }
            else
            {
                // Refreshes the button hover states as the mouse moves over the heading.
                UpdateStatus();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Becomes the manager's active pane only while the focus is inside it, and only when
            // it is not already active.
            if (ContainsFocus)
            {
                if (DockManager.ActiveControl != this)
                    DockManager.ActiveControl = this;
            }
        }

        /// <summary>
        /// Focus entering the content (a click into it, where no WM_MOUSEACTIVATE comes, as under
        /// Mono) makes this the active control too.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Unlike OnGotFocus, this sets the slot unconditionally.
            DockManager.ActiveControl = this;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // Gives up the active slot only when the focus has left the whole pane, not just moved
            // between its children.
            if (!ContainsFocus)
            {
                if (DockManager.ActiveControl == this)
                    DockManager.ActiveControl = null;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handles the message first. The code below only adds activation on top of
            // it.
            base.WndProc(ref m);

            // WM_MOUSE_ACTIVATE. Mono sends none: there a press on this control, or in its content
            // (WM_PARENTNOTIFY), stands for it, also when the press activates the form.
            bool contentPressed = m.Msg == Win32.User32.WM_PARENTNOTIFY && (m.WParam.ToInt32() & 0xFFFF) >= Win32.User32.WM_LBUTTONDOWN;
            // In WM_PARENTNOTIFY the low word of WParam names the child's event. Creation and
            // destruction notices lie below WM_LBUTTONDOWN, so the test keeps only mouse-button
            // events in the content.
            if (m.Msg == Win32.User32.WM_MOUSEACTIVATE || m.Msg == Win32.User32.WM_LBUTTONDOWN || contentPressed)
                DockManager.ActiveControl = this;

            // Mono gives the keys to a pressed control only when its form holds them: when they
            // were left in a pane that went to another form or bar, the pressed control takes them.
            if (contentPressed && !FindForm().ContainsFocus)
            {
                // Walks down the child under the mouse to the innermost one and focuses it. For
                // example, pane, then panel, then text box focuses the text box.
                Control pressed = this, child;
                while ((child = pressed.GetChildAtPoint(pressed.PointToClient(MousePosition))) != null)
                    pressed = child;
                pressed.Focus();
            }
        }

        /// <summary>
        /// The heading is the full-width strip at the top, inset by the borders when the thickness
        /// is positive. When it is shown, the background, caption and three buttons are drawn in
        /// that order. The border comes last so it is drawn over the heading edges, and floating
        /// panes get none from here.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            DockType dc    = DockType;
            Graphics g     = e.Graphics;
            IDockRender dr = Render;

            Rectangle clnt = ClientRectangle;
            int headSize   = HeadingSize;

            bool showHead  = ShowHeading;
            Rectangle head = Rectangle.Empty;
            string caption = Caption;
            Rectangle rct  = Rectangle.Empty;
            BorderSide bs  = BorderSide;
            int bordSz     = BorderSize;

            head.Height    = headSize;
            head.Width     = clnt.Width;

            if (bordSz > 0)
                head = AdjustRectNoBorder(head);
            
            if (showHead && !head.IsEmpty)
            {
                dr.DrawHeadingBackground(g, this, head);

                if (!String.IsNullOrEmpty(caption))
                {
                    rct = GetCaptionRectangle(head);

                    // GetCaptionRectangle sets the width to 0 when the buttons leave no room, so
                    // the caption is skipped.
                    if (rct.Height > 0 && rct.Width > 0)
                    {
                        // The caption is vertically centered and trimmed with an ellipsis, and &
                        // prefixes are hidden instead of underlining a letter.
                        StringFormat captionFormat = new StringFormat();

                        captionFormat.LineAlignment = StringAlignment.Center;
                        captionFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
                        captionFormat.Trimming = StringTrimming.EllipsisCharacter;

                        // Right-to-left layout also reverses the text direction to match the
                        // caption rectangle placed after the buttons.
                        if (RightToLeft == RightToLeft.Yes)
                        {
                            captionFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                        }

                        dr.DrawCaption(g, this, head, rct, captionFormat);
                        // Disposed right after drawing because a new StringFormat is built on each
                        // paint.
                        captionFormat.Dispose();
                    }
                }

                rct = GetButtonRectangle(head, ButtonType.Close, _CloseButtonStatus);

                // GetButtonRectangle returns Rectangle.Empty only for a button type outside its
                // three cases, so each of these buttons is drawn.
                if (rct != Rectangle.Empty)
                {
                    dr.DrawButton(g, this, rct, ButtonType.Close, _CloseButtonStatus);
                }

                rct = GetButtonRectangle(head, ButtonType.AutoHide, _AutoHideButtonStatus);

                if (rct != Rectangle.Empty)
                {
                    dr.DrawButton(g, this, rct, ButtonType.AutoHide, _AutoHideButtonStatus);
                }

                rct = GetButtonRectangle(head, ButtonType.DockType, _StatusButtonStatus);

                if (rct != Rectangle.Empty)
                {
                    dr.DrawButton(g, this, rct, ButtonType.DockType, _StatusButtonStatus);
                }
            }

            // Floating panes get no border drawn from here even when BorderSize is positive.
            if (bordSz > 0 && dc != DockType.Floating)
            {
                dr.DrawBorder(g, this, clnt, head, bs, bordSz);
            }
        }

        #endregion

        #region Public Methods

        public Rectangle AdjustRectNoBorder(Rectangle rect)
        {
            // Adjusts for every side enabled in BorderSide, without the AdjustSize shrink.
            return AdjustRectNoBorder(rect, BorderSide.All, AdjustSize.None);
        }

        public Rectangle AdjustRectNoBorder(Rectangle rect, BorderSide borderSide)
        {
            // Limits the adjustment to the given sides, still without the AdjustSize shrink.
            return AdjustRectNoBorder(rect, borderSide, AdjustSize.None);
        }

        /// <summary>
        /// Pulls a rectangle inside the borders enabled both by the argument and by _BorderSide.
        /// Top and left shrink an overflowing size and push the origin past the border, while
        /// bottom and right shrink and then move the rectangle back. For example, with a 200x100
        /// control, a 1 pixel border on all sides and (0, 0, 200, 22), the result is (1, 1, 198,
        /// 22).
        /// </summary>
        public Rectangle AdjustRectNoBorder(Rectangle rect, BorderSide borderSide, AdjustSize adjustSize)
        {
            int sumWidth = 0;
            int sumHeight = 0;
            Point pt = new Point(rect.Left, rect.Top);

            // sumHeight is still 0 here. It grows only when the top border pushes the rectangle
            // down, and the bottom step then subtracts it from the available height.
            if ((borderSide & BorderSide.Top) == BorderSide.Top && (_BorderSide & BorderSide.Top) == BorderSide.Top)
            {
                if (rect.Height + sumHeight + _BorderSize > Height)
                {
                    rect.Height = Height - sumHeight - _BorderSize;
                }
                else if ((adjustSize & AdjustSize.Height) != 0)
                {
                    // With the Height flag set, the border is taken off the height even when
                    // nothing overflows.
                    rect.Height -= _BorderSize;
                }

                if (rect.Top < _BorderSize)
                {
                    pt.Y = _BorderSize;
                    rect.Location = pt;

                    sumHeight += _BorderSize;
                }
            }

            // Same as the top step along the horizontal axis. sumWidth records the left shift for
            // the right-side check.
            if ((borderSide & BorderSide.Left) == BorderSide.Left && (_BorderSide & BorderSide.Left) == BorderSide.Left)
            {
                if (rect.Width + sumWidth + _BorderSize > Width)
                {
                    rect.Width = Width - sumWidth - _BorderSize;
                }
                else if ((adjustSize & AdjustSize.Width) != 0)
                {
                    rect.Width -= _BorderSize;
                }

                if (rect.Left < _BorderSize)
                {
                    pt.X = _BorderSize;
                    rect.Location = pt;
                    
                    sumWidth += _BorderSize;
                }
            }

            // Reuses the height already reduced by the top step, so a rectangle touching both
            // borders loses two border widths in total.
            if ((borderSide & BorderSide.Bottom) == BorderSide.Bottom && (_BorderSide & BorderSide.Bottom) == BorderSide.Bottom)
            {
                if (rect.Height + sumHeight + _BorderSize > Height)
                {
                    rect.Height = Height - sumHeight - _BorderSize;
                }
                else if ((adjustSize & AdjustSize.Height) != 0)
                {
                    rect.Height -= _BorderSize;
                }

                // Bottom and right move the rect back instead of shrinking it. Example: Height
                // 100, BorderSize 1, rect Y 80 Height 25 gives Bottom 105; pt.Y += 99 - 105, so Y
                // becomes 74 and Bottom 99.
                if (rect.Bottom > Height - _BorderSize)
                {
                    pt.Y += (Height - _BorderSize) - rect.Bottom;
                    rect.Location = pt;
                }
            }

            // Mirrors the bottom step horizontally. In the worked example, width 199 plus offset 1
            // plus border 1 exceeds 200, so the width becomes 198, and the right edge of 199 then
            // fits.
            if ((borderSide & BorderSide.Right) == BorderSide.Right && (_BorderSide & BorderSide.Right) == BorderSide.Right)
            {
                if (rect.Width + sumWidth + _BorderSize > Width)
                {
                    rect.Width = Width - sumWidth - _BorderSize;
                }
                else if ((adjustSize & AdjustSize.Width) != 0)
                {
                    rect.Width -= _BorderSize;
                }

                if (rect.Right > Width - _BorderSize)
                {
                    pt.X += (Width - _BorderSize) - rect.Right;
                    rect.Location = pt;
                }
            }

            return rect;
        }

        public Rectangle AdjustRectNoClient(Rectangle rect)
        {
            // Adjusts for every side enabled in BorderSide, using the padding widths.
            return AdjustRectNoClient(rect, BorderSide.All, AdjustSize.None);
        }

        public Rectangle AdjustRectNoClient(Rectangle rect, BorderSide borderSide)
        {
            // Limits the adjustment to the given sides, using the padding widths.
            return AdjustRectNoClient(rect, borderSide, AdjustSize.None);
        }

        /// <summary>
        /// Same walk as AdjustRectNoBorder, but each side uses the control's Padding instead of the
        /// border thickness. Only sides also enabled in _BorderSide count. OnLayout uses it with
        /// Top and Left to keep undocked children out of the top and left padding.
        /// </summary>
        public Rectangle AdjustRectNoClient(Rectangle rect, BorderSide borderSide, AdjustSize adjustSize)
        {
            int sumWidth = 0;
            int sumHeight = 0;
            Padding padding = Padding;
            Point pt = new Point(rect.Left, rect.Top);

            if ((borderSide & BorderSide.Top) == BorderSide.Top && (_BorderSide & BorderSide.Top) == BorderSide.Top)
            {
                if (rect.Height + sumHeight + padding.Top > Height)
                {
                    rect.Height = Height - sumHeight - padding.Top;
                }
                else if ((adjustSize & AdjustSize.Height) != 0)
                {
                    rect.Height -= padding.Top;
                }

                // A rectangle starting above the top padding is moved down to it, and the shift is
                // recorded in sumHeight.
                if (rect.Top < padding.Top)
                {
                    pt.Y = padding.Top;
                    rect.Location = pt;

                    sumHeight += padding.Top;
                }
            }

            if ((borderSide & BorderSide.Left) == BorderSide.Left && (_BorderSide & BorderSide.Left) == BorderSide.Left)
            {
                if (rect.Width + sumWidth + padding.Left > Width)
                {
                    rect.Width = Width - sumWidth - padding.Left;
                }
                else if ((adjustSize & AdjustSize.Width) != 0)
                {
                    rect.Width -= padding.Left;
                }

                // A rectangle starting left of the left padding is moved right to it, and the
                // shift is recorded in sumWidth.
                if (rect.Left < padding.Left)
                {
                    pt.X = padding.Left;
                    rect.Location = pt;

                    sumWidth += padding.Left;
                }
            }

            if ((borderSide & BorderSide.Bottom) == BorderSide.Bottom && (_BorderSide & BorderSide.Bottom) == BorderSide.Bottom)
            {
                if (rect.Height + sumHeight + padding.Bottom > Height)
                {
                    rect.Height = Height - sumHeight - padding.Bottom;
                }
                else if ((adjustSize & AdjustSize.Height) != 0)
                {
                    rect.Height -= padding.Bottom;
                }

                if (rect.Bottom > Height - padding.Bottom)
                {
                    pt.Y -= (Height - padding.Bottom) - rect.Bottom;
                    rect.Location = pt;
                }
            }

            if ((borderSide & BorderSide.Right) == BorderSide.Right && (_BorderSide & BorderSide.Right) == BorderSide.Right)
            {
                if (rect.Width + sumWidth + padding.Right > Width)
                {
                    rect.Width = Width - sumWidth - padding.Right;
                }
                else if ((adjustSize & AdjustSize.Width) != 0)
                {
                    rect.Width -= padding.Right;
                }

                if (rect.Right > Width - padding.Right)
                {
                    pt.X -= (Width - padding.Right) - rect.Right;
                    rect.Location = pt;
                }
            }

            return rect;
        }

        /// <summary>
        /// Does nothing without a live handle, because it converts coordinates and can invalidate.
        /// First it sets the pane status from the manager's active and hovered slots. Then it finds
        /// the first button under the mouse, in the order close, auto-hide, dock type, and updates
        /// that button's status.
        /// </summary>
        public void UpdateStatus()
        {
            // I update the _Status member variable here
            if (IsDisposed || Disposing || !IsHandleCreated)
                return;

            WindowStatus status = _Status;
            bool dirty = false;
            bool hovered = false;
            bool activated = false;

            Rectangle screen = RectangleToScreen(ClientRectangle);

            if (DockManager.HoveredControl == this)
                hovered = true;
            if (DockManager.ActiveControl == this)
                activated = true;

            // Hover counts only while some form of the application is active, so a pane under the
            // mouse of an inactive application shows as not hovered.
            if (activated)
            {
                if (hovered && Form.ActiveForm != null)     // my client window is mouse hovered
                    status = WindowStatus.HoveredActive;
                else
                    status = WindowStatus.Active;
            }
            else if (hovered && Form.ActiveForm != null)
            {
                status = WindowStatus.HoveredInactive;
            }
            else
            {
                status = WindowStatus.Inactive;
            }

            if (_Status != status)
            {
                _Status = status;
                dirty = true;

                // Floating and auto-hidden panes live in a float form, which is told to refresh
                // its own status when the pane status changes.
                if (DockType == DockType.Floating || DockType == DockType.AutoHide)
                {
                    IFloatForm ff = FindForm() as IFloatForm;

                    if (ff != null)
                        ff.UpdateStatus();
                }
            }

            Rectangle clnt = Rectangle.Empty;
            Rectangle rect = Rectangle.Empty;
            // The mouse is taken in client coordinates to match the button rectangles.
            Point mouse = PointToClient(Control.MousePosition); ;

            clnt.Height    = HeadingSize;
            clnt.Width     = Width;
            clnt           = AdjustRectNoBorder(clnt);

            // The button base status drops the hover part. For example, HoveredActive becomes
            // Active and HoveredInactive becomes Inactive.
            if (status == WindowStatus.Inactive || status == WindowStatus.HoveredInactive)
                status = WindowStatus.Inactive;
            else
                status = WindowStatus.Active;

            rect           = GetButtonRectangle(clnt, ButtonType.Close, status);

            // The hovered button gets the hovered variant, or Selected while it is also pressed.
            // The other two buttons take the base status, then the method returns.
            if (rect.Contains(mouse))
            {
                if (status == WindowStatus.Inactive)
                {
                    status = WindowStatus.HoveredInactive;
                    _AutoHideButtonStatus = WindowStatus.Inactive;
                    _StatusButtonStatus = WindowStatus.Inactive;
                }
                else if (status == WindowStatus.Active)
                {
                    status = WindowStatus.HoveredActive;
                    _AutoHideButtonStatus = WindowStatus.Active;
                    _StatusButtonStatus = WindowStatus.Active;
                }

                if (_CloseButtonDown)
                {
                    status = WindowStatus.Selected;
                }

                if (_CloseButtonStatus != status)
                {
                    _CloseButtonStatus = status;
                    InvalidateAsRequired();
                }

                return;
            }

            // Same rules for the auto-hide button, reached only when the mouse is not over the
            // close button.
            rect           = GetButtonRectangle(clnt, ButtonType.AutoHide, status);

            if (rect.Contains(mouse))
            {
                if (status == WindowStatus.Inactive)
                {
                    status = WindowStatus.HoveredInactive;
                    _CloseButtonStatus = WindowStatus.Inactive;
                    _StatusButtonStatus = WindowStatus.Inactive;
                }
                else if (status == WindowStatus.Active)
                {
                    status = WindowStatus.HoveredActive;
                    _CloseButtonStatus = WindowStatus.Active;
                    _StatusButtonStatus = WindowStatus.Active;
                }

                if (_AutoHideButtonDown)
                {
                    status = WindowStatus.Selected;
                }

                if (_AutoHideButtonStatus != status)
                {
                    _AutoHideButtonStatus = status;
                    InvalidateAsRequired();
                }

                return;
            }

            // Same rules for the dock type button, the last one tested.
            rect = GetButtonRectangle(clnt, ButtonType.DockType, status);

            if (rect.Contains(mouse))
            {
                if (status == WindowStatus.Inactive)
                {
                    status = WindowStatus.HoveredInactive;
                    _CloseButtonStatus = WindowStatus.Inactive;
                    _AutoHideButtonStatus = WindowStatus.Inactive;
                }
                else if (status == WindowStatus.Active)
                {
                    status = WindowStatus.HoveredActive;
                    _CloseButtonStatus = WindowStatus.Active;
                    _AutoHideButtonStatus = WindowStatus.Active;
                }

                if (_StatusButtonDown)
                {
                    status = WindowStatus.Selected;
                }

                if (_StatusButtonStatus != status)
                {
                    _StatusButtonStatus = status;
                    InvalidateAsRequired();
                }

                return;
            }

            // With the mouse over no button, all three return to the base status, and any change
            // triggers a repaint.
            if (_CloseButtonStatus != status || _AutoHideButtonStatus != status || _StatusButtonStatus != status)
            {
                 _CloseButtonStatus = status;
                 _AutoHideButtonStatus = status;
                 _StatusButtonStatus = status;
                dirty = true;
            }

            if (dirty)
                InvalidateAsRequired();
        }

        #endregion

        #region Protected Virtual Methods

        protected virtual void UpdateLayout()
        {
            // Passing DisplayRectangle as the affected property makes the layout engine place
            // docked children in the newly derived display area.
            PerformLayout(this, "DisplayRectangle");
        }

        /// <summary>
        /// Computes the space that the heading and borders take from each side. Floating panes add
        /// one pixel to each border. The four listed types get padding, while TabbedDocument falls
        /// through with Padding.Empty, so its children fill the client area. For example, a
        /// Floating pane with a heading of 22 and a 1 pixel border gives Top 24, Left 2, Bottom 2
        /// and Right 2.
        /// </summary>
        protected virtual Padding CalculateExcludeBounds()
        {
            int headSize = HeadingSize;
            bool showHead = ShowHeading;
            int bordSize = BorderSize;

            // A hidden heading takes no space, so only the borders remain.
            if (!showHead)
                headSize = 0;
            if (DockType == DockType.Floating)
                bordSize++;

            Padding padding = Padding.Empty;
            int sumWidth = 0;
            int sumHeight = 0;

            switch (_DockType)
            {
                case DockType.Floating:
                case DockType.Dockable:
                case DockType.AutoHide:
                case DockType.Hide:

                    padding.Top += headSize;
                    sumHeight += padding.Top;

                    if ((_BorderSide & BorderSide.Top) == BorderSide.Top)
                    {
                        padding.Top += bordSize;
                        sumHeight += bordSize;
                    }

                    if ((_BorderSide & BorderSide.Left) == BorderSide.Left)
                    {
                        padding.Left += bordSize;
                        sumWidth += bordSize;
                    }

                    if ((_BorderSide & BorderSide.Bottom) == BorderSide.Bottom)
                    {
                        padding.Bottom += bordSize;
                        sumHeight += bordSize;
                    }

                    if ((_BorderSide & BorderSide.Right) == BorderSide.Right)
                    {
                        padding.Right += bordSize;
                        sumWidth += bordSize;
                    }

                    break;
            }

            return padding;
        }

        /// <summary>
        /// The drag zone is the full-width top strip of HeadingSize, border included, and nothing
        /// when the heading is hidden. Overrides can widen or narrow the zone because OnMouseDown
        /// asks this method.
        /// </summary>
        public virtual bool PointInvokesDrag(Point pt)
        {
            bool showHead = ShowHeading;

            if (!showHead)
                return false;

            Rectangle rect = new Rectangle(0, 0, Width, HeadingSize);

            return rect.Contains(pt);
        }

        /// <summary>
        /// Public form that derives the heading rectangle inset by the borders, the same way
        /// OnPaint does.
        /// </summary>
        public Rectangle GetCaptionRectangle()
        {
            Rectangle rect = new Rectangle(0, 0, Width, HeadingSize);
            rect = AdjustRectNoBorder(rect);

            return GetCaptionRectangle(rect);
        }

        /// <summary>
        /// Reserves 3 times the button size plus 10 pixels on the button side and 2 more pixels,
        /// placed on the left in right-to-left layout. For example, a heading of (1, 1, 198, 22)
        /// with a button size of 14 gives (3, 1, 146, 22). Unlike GetButtonRectangle, it does not
        /// clamp the button size to 12 through 16.
        /// </summary>
        protected virtual Rectangle GetCaptionRectangle(Rectangle headingRectangle)
        {
            bool showHead = ShowHeading;

            if (!showHead)
                return Rectangle.Empty;

            Rectangle rect = headingRectangle;
            int buttSize = ButtonSize;

            if (buttSize <= 1)
            {
                buttSize = headingRectangle.Height - 3;
            }

            if (RightToLeft == RightToLeft.Yes)
            {
                rect.X += buttSize * 3 + 10;
            }
            else
            {
                rect.X += 2;                       // Space for button's shadows
            }

            rect.Width -= (buttSize * 3 + 10) + 2;

            // A non-positive size becomes width 0, which OnPaint treats as no room for a caption.
            if (rect.Width <= 0 || rect.Height <= 0)
                rect.Width = 0;

            return rect;
        }

        /// <summary>
        /// The button size falls back to the heading height minus 3 when it is 1 or less or too
        /// large. It is then clamped to 12 through 16, and the top moves by half the change to stay
        /// centered. Buttons are laid out from the outer edge with 2 pixel gaps. For example, a
        /// heading of (1, 1, 198, 22) and size 14 give close (181, 4, 15, 14), auto-hide (165, 4,
        /// 14, 14) and dock type (149, 4, 14, 14).
        /// </summary>
        protected virtual Rectangle GetButtonRectangle(Rectangle headingRectangle, ButtonType buttonType, WindowStatus buttonStatus)
        {
            Rectangle rect = Rectangle.Empty;
            int buttSize = ButtonSize;

            if (buttSize <= 1 || buttSize > headingRectangle.Height - 3)
            {
                buttSize = headingRectangle.Height - 3;
            }

            // Vertically centered in the heading, one pixel higher. In the example, 1 + (22 - 14)
            // / 2 - 1 gives 4.
            int buttTop = (headingRectangle.Y + (headingRectangle.Height - buttSize) / 2) - 1;

            if (buttSize > 16)
            {
                buttTop += (buttSize - 16) / 2;
                buttSize = 16;
            }
            else if (buttSize < 12)
            {
                buttTop += (buttSize - 12) / 2;
                buttSize = 12;
            }

            switch (buttonType)
            {
                case ButtonType.Close:

                    if (RightToLeft == RightToLeft.Yes)
                    {
                        rect.X = headingRectangle.Left + 4;
                    }
                    else
                    {
                        rect.X = headingRectangle.Right - 4 - buttSize;
                    }

                    rect.Y = buttTop;
                    // The close button is one pixel wider than the other two buttons.
                    rect.Width = buttSize + 1;
                    rect.Height = buttSize;

                    break;
                case ButtonType.AutoHide:

                    if (RightToLeft == RightToLeft.Yes)
                    {
                        rect.X = headingRectangle.Left + 6 + buttSize;
                    }
                    else
                    {
                        rect.X = headingRectangle.Right - 6 - buttSize * 2;
                    }

                    rect.Y = buttTop;
                    rect.Width = buttSize;
                    rect.Height = buttSize;

                    break;
                case ButtonType.DockType:

                    if (RightToLeft == RightToLeft.Yes)
                    {
                        rect.X = headingRectangle.Left + 8 + buttSize * 2;
                    }
                    else
                    {
                        rect.X = headingRectangle.Right - 8 - buttSize * 3;
                    }

                    rect.Y = buttTop;
                    rect.Width = buttSize;
                    rect.Height = buttSize;

                    break;
            }

            return rect;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The width holds three buttons, each ButtonSize plus 2, plus 2 pixels. The height holds
        /// the heading, and each enabled border adds its thickness. With a button size of 14, a
        /// heading of 22 and a 1 pixel border on all sides, the result is 52x24. ButtonSize is used
        /// as returned, without the clamping in GetButtonRectangle.
        /// </summary>
        private Size CalculateMinimumSize()
        {
            Size min = new Size((ButtonSize + 2) * 3 + 2, HeadingSize);
          
            if ((_BorderSide & BorderSide.Top) == BorderSide.Top)
                min.Height += _BorderSize;

            if ((_BorderSide & BorderSide.Bottom) == BorderSide.Bottom)
                min.Height += _BorderSize;
            
            if ((_BorderSide & BorderSide.Left) == BorderSide.Left)
                min.Width += _BorderSize;
            
            if ((_BorderSide & BorderSide.Right) == BorderSide.Right)
                min.Width += _BorderSize;

            return min;
        }

        /// <summary>
        /// The single point where repaints are requested, so _SuppressPaint can mute all of them.
        /// </summary>
        private void InvalidateAsRequired()
        {
            if (!_SuppressPaint)
                Invalidate();
        }

        /// <summary>
        /// The menu is shared through the manager. The item whose Tag or Text, with spaces removed,
        /// equals the current DockType name is checked, and the rest are unchecked, so "Auto Hide"
        /// matches AutoHide. The menu opens only when some item matches. Handlers are attached for
        /// each showing, and menu_ItemClicked or menu_Closed detaches them again.
        /// </summary>
        private void HandleDockTypeMenu(Point mousePosition)
        {
            ContextMenuStrip menu = DockManager.DockTypeMenu;

            if (menu != null)
            {
                ToolStripMenuItem checkedItem = null;
                
                foreach (ToolStripMenuItem item in menu.Items)
                {
                    if ((item.Tag != null && item.Tag.ToString().Replace(" ", "") == DockType.ToString()) ||
                        (item.Text.Replace(" ", "") == DockType.ToString()))
                    {
                        item.Checked = true;
                        checkedItem = item;
                    }
                    else
                    {
                        item.Checked = false;
                    }
                }

                // Subscribing just before Show keeps these handlers attached only while this
                // pane's menu is open.
                if (checkedItem != null)
                {
                    menu.ItemClicked += new ToolStripItemClickedEventHandler(menu_ItemClicked);
                    menu.Closing += new ToolStripDropDownClosingEventHandler(menu_Closing);
                    menu.Closed += new ToolStripDropDownClosedEventHandler(menu_Closed);
                    menu.Show(this, mousePosition);
                }
            }
        }

        /// <summary>
        /// Acts only for the manager's menu. It parses the clicked item's Text, or its Tag if that
        /// fails, into a DockType and applies it through the setter. Any failure leaves the dock
        /// type unchanged. It then detaches all three handlers, so this pane stops reacting when
        /// the shared menu is opened for another pane.
        /// </summary>
        void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (sender is ContextMenuStrip)
            {
                ContextMenuStrip menu = sender as ContextMenuStrip;

                if (sender != null && sender == DockManager.DockTypeMenu)
                {
                    try
                    {
                        DockType dockType = DockType;

                        try { dockType = (DockType)Enum.Parse(typeof(DockType), e.ClickedItem.Text.Replace(" ", "")); }
                        catch { dockType = (DockType)Enum.Parse(typeof(DockType), e.ClickedItem.Tag.ToString().Replace(" ", "")); }

                        DockType = dockType;
                    }
                    catch { }
                }

                menu.ItemClicked -= new ToolStripItemClickedEventHandler(menu_ItemClicked);
                menu.Closing -= new ToolStripDropDownClosingEventHandler(menu_Closing);
                menu.Closed -= new ToolStripDropDownClosedEventHandler(menu_Closed);
            }
        }

        /// <summary>
        /// A close for a clicked item that comes before ItemClicked, or without it (Mono's Enter
        /// key), takes the item still selected. Under X the window manager's activation of this
        /// control's form can reach it only after the click that opened the menu: after a focus
        /// change to that form the menu is opened again where it was, as it stays open on Windows,
        /// where the activation comes first (Mono takes the keys from a menu whose close is
        /// cancelled).
        /// </summary>
        void menu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Re-showing is posted with BeginInvoke so it runs after the close completes,
            // including menu_Closed detaching the handlers that HandleDockTypeMenu adds again.
            // menu.Location is in screen coordinates and is converted because the menu is shown
            // relative to this control. Applying the selected item here detaches the handlers, so
            // a later ItemClicked for the same click does not apply it twice.
            ContextMenuStrip menu = (ContextMenuStrip)sender;

            if (e.CloseReason == ToolStripDropDownCloseReason.AppFocusChange && Form.ActiveForm == FindForm())
            {
                Point location = PointToClient(menu.Location);
                BeginInvoke(new MethodInvoker(delegate { HandleDockTypeMenu(location); }));
            }
            else if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                foreach (ToolStripItem item in menu.Items)
                    if (item.Selected)
                        menu_ItemClicked(sender, new ToolStripItemClickedEventArgs(item));
        }

        void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Any close detaches all three handlers, so a menu dismissed without a choice leaves
            // nothing subscribed.
            if (sender is ContextMenuStrip)
            {
                ContextMenuStrip menu = sender as ContextMenuStrip;

                menu.ItemClicked -= new ToolStripItemClickedEventHandler(menu_ItemClicked);
                menu.Closing -= new ToolStripDropDownClosingEventHandler(menu_Closing);
                menu.Closed -= new ToolStripDropDownClosedEventHandler(menu_Closed);
            }
        }

        void ICompactContent.SuspendLayout()
        {
            // Lets the compact layout batch moves and resizes of this pane through Control's
            // layout suspension.
            SuspendLayout();
        }

        void ICompactContent.ResumeLayout()
        {
            // Resumes layout with the default of the base Control.
            ResumeLayout();
        }

        void ICompactContent.ResumeLayout(bool b)
        {
            // Resumes layout and passes the flag through to the base Control.
            ResumeLayout(b);
        }


        #endregion
    }
}
