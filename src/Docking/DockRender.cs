/*
 * Paints the chrome of a docking UI with GDI+: window headings, captions, title-bar buttons,
 * borders, tab strips and single tabs, and measures caption and tab-content sizes. Public
 * IDockControl overloads read the control's status, dock type, caption and font and forward them
 * to virtual overloads that take those values directly, so subclasses can change drawing without a
 * control. Colours come from a ColorTable that is fetched lazily from UserInterfaceManager.Active
 * for the current style and then cached. The constructor subscribes to the manager's static style
 * and system-colour events, which drop that cache, and Dispose unsubscribes. Most brushes and pens
 * come from the protected Get* helpers as new objects and are disposed by the drawing methods
 * after use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms.VisualStyles;

namespace EvroVio.UI.Docking
{
    /// <summary>
    /// The Component base lets the renderer sit on a design surface, and the DesignerCategory value
    /// makes the designer open the class as code rather than as a design view.
    /// </summary>
    [DesignerCategory("Code")]
    public class DockRender : Component, IDockRender
    {
        /// <summary>
        /// Shared by all instances. It is assigned only in CreateVisualStyleRenderers and stays
        /// null when visual styles are off or the theme has no window close button.
        /// </summary>
        private static VisualStyleRenderer _WindowCloseButtonRenderer;
        static DockRender()
        {
        }

        private static void CreateVisualStyleRenderers()
        {
            // Both checks run before construction, because creating a VisualStyleRenderer for an
            // element the current theme does not define raises an exception.
            if (VisualStyleRenderer.IsSupported && VisualStyleRenderer.IsElementDefined(VisualStyleElement.Window.CloseButton.Normal))
            {
                _WindowCloseButtonRenderer = new VisualStyleRenderer(VisualStyleElement.Window.CloseButton.Normal);
            }
        }

        /// <summary>
        /// Holds the style as set, which may be Themed. The Style getter resolves Themed, but the
        /// change handlers and several drawing calls read this raw value.
        /// </summary>
        private RenderStyle _Style;
        /// <summary>
        /// A lazily filled cache of colours for the resolved style. Setting it to null forces the
        /// next ColorTable read to fetch the table again from UserInterfaceManager.Active.
        /// </summary>
        private ColorTable _ColorTable;


        /// <summary>
        /// Themed is the default and means "follow the manager": while the field holds Themed,
        /// reading returns UserInterfaceManager.Active.RenderStyle instead. The setter compares
        /// against the raw field and, on a real change, drops the cached colour table so the next
        /// paint uses the new style's colours.
        /// </summary>
        [Category("Appearance"), RefreshProperties(RefreshProperties.Repaint), Description("Gets or sets the rendering style for this Renderer."), DefaultValue(typeof(RenderStyle), "Themed"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
        public virtual RenderStyle Style
        {
            get
            {
                if (_Style == RenderStyle.Themed)
                {
                    return UserInterfaceManager.Active.RenderStyle;
                }
                return _Style;
            }
            set
            {
                if (_Style != value)
                {
                    _Style = value;
                    _ColorTable = null;
                }
            }
        }

        /// <summary>
        /// Read-only and hidden from the property grid. The table is built on first access from the
        /// resolved Style and reused until a Style assignment, a manager style change or a
        /// system-colour change clears it. The methods here read it once into a local before their
        /// colour lookups.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Gets the color table for this Renderer."), DefaultValue(null), RefreshProperties(RefreshProperties.Repaint), Browsable(false), Category("Appearance")]
        public virtual ColorTable ColorTable
        {
            get
            {
                if (_ColorTable == null)
                {
                    _ColorTable = UserInterfaceManager.Active.GetStyledColorTable(Style);
                }
                return _ColorTable;
            }
        }

        /// <summary>
        /// This parameterless form follows the manager's active style.
        /// </summary>
        public DockRender()
            : this(RenderStyle.Themed)
        { }

        /// <summary>
        /// The manager's events are static, so subscribing ties this instance to them until Dispose
        /// removes the handlers. A renderer that is never disposed stays reachable through those
        /// events.
        /// </summary>
        public DockRender(RenderStyle style)
        {
            _Style = style;
            _ColorTable = null;

            UserInterfaceManager.ActiveRenderStyleChanged +=
                new RenderStyleChangedEventHandler(UserInterfaceManager_RenderStyleChanged);
            UserInterfaceManager.SystemColorsChanged +=
                new EventHandler(UserInterfaceManager_SystemColorsChanged);
        }

        /// <summary>
        /// Removing the handlers with freshly built delegates works because delegate removal
        /// matches on target and method, not on the delegate instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            UserInterfaceManager.ActiveRenderStyleChanged -=
                new RenderStyleChangedEventHandler(UserInterfaceManager_RenderStyleChanged);
            UserInterfaceManager.SystemColorsChanged -=
                new EventHandler(UserInterfaceManager_SystemColorsChanged);
        }

        /// <summary>
        /// Only a renderer that follows the theme drops its cache on a global style change; one set
        /// to a fixed style keeps its colours. The event arguments are not read.
        /// </summary>
        private void OnRenderStyleChanged(RenderStyleChangedEventArgs e)
        {
            if (_Style == RenderStyle.Themed || _Style == RenderStyle.Themed)
            {
                _ColorTable = null;
            }
        }

        private void UserInterfaceManager_RenderStyleChanged(object sender, RenderStyleChangedEventArgs e)
        {
            OnRenderStyleChanged(e);
        }

        /// <summary>
        /// Follows the same rule as OnRenderStyleChanged: only a Themed renderer clears its cached
        /// table on a system-colour change, and the next ColorTable read rebuilds it.
        /// </summary>
        private void UserInterfaceManager_SystemColorsChanged(object sender, EventArgs e)
        {
            if (_Style == RenderStyle.Themed || _Style == RenderStyle.Themed)
            {
                _ColorTable = null;
            }
        }

        #region Implementation of IDockRender
        /// <summary>
        /// This non-virtual entry point forwards the control's status and dock type to the virtual
        /// overload, so overriding that overload also changes drawing done through here.
        /// </summary>
        public void DrawHeadingBackground(Graphics g, IDockControl c, Rectangle headingRect)
        {
            DrawHeadingBackground(g, c.Status, c.DockType, headingRect);
        }

        /// <summary>
        /// Every listed dock type fills the whole heading rectangle with the same brush. An
        /// unlisted dock type leaves the heading unpainted, although the brush is still created and
        /// disposed. GetHeadingBrush as written here always returns a new brush, so the using block
        /// owns it.
        /// </summary>
        public virtual void DrawHeadingBackground(Graphics g, WindowStatus status, DockType dockType, Rectangle headingRect)
        {
            using (Brush b = GetHeadingBrush(headingRect, _Style, status))
            {
                switch (dockType)
                {
                    case DockType.Floating:
                    case DockType.Dockable:
                        g.FillRectangle(b, headingRect);
                        break;
                    case DockType.TabbedDocument:
                        g.FillRectangle(b, headingRect);
                        break;
                    case DockType.AutoHide:
                        g.FillRectangle(b, headingRect);
                        break;
                    case DockType.Hide:
                        g.FillRectangle(b, headingRect);
                        break;
                }
            }
        }

        /// <summary>
        /// Takes the font from the control's underlying instance along with its multiline flag; all
        /// other values pass straight through.
        /// </summary>
        public void DrawCaption(Graphics g, IDockControl c, Rectangle headingRect, Rectangle proposedRectangle, StringFormat stringFormat)
        {
            DrawCaption(g, c.Caption, c.Instance.Font, c.Multiline, c.Status, c.DockType, headingRect, proposedRectangle, stringFormat);
        }

        /// <summary>
        /// Chooses a text colour from the colour table by window status and draws the caption into
        /// proposedRectangle; headingRect is not read. When the table has no text colour, it falls
        /// back to black or white for contrast with the matching tab background. A null or empty
        /// caption draws nothing.
        /// </summary>
        public virtual void DrawCaption(Graphics g, string caption, Font font, bool multiline, WindowStatus status, DockType dockType, Rectangle headingRect, Rectangle proposedRectangle, StringFormat stringFormat)
        {
            Color color;
            Brush brush = null;
            ColorTable colorTable = ColorTable;

            if (!string.IsNullOrEmpty(caption))
            {
                // For single-line captions, line breaks are removed only at the two ends and
                // wrapping is turned off. The NoWrap flag is added to the caller's StringFormat
                // and stays set after this method returns.
                if (!multiline)
                {
                    caption = caption.Trim('\n', '\r');
                    stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
                }

                // Inactive, Selected, Dragging and any other unlisted status fall to the default
                // case and use the unselected colours.
                switch (status)
                {
                    case WindowStatus.HoveredInactive:
                        color = colorTable[SkinColors.FloatingTabHoveredUnselectedText];

                        // An empty text colour means the table defines none. Text is then black on
                        // backgrounds whose HSL lightness is above 0.5 and white otherwise; for
                        // example, a background of (200,200,200) has a lightness of about 0.78, so
                        // the text is black.
                        if (color == Color.Empty)
                        {
                            brush = colorTable[SkinColors.FloatingTabHoveredUnselected].GetBrightness() > 0.5 ?
                                Brushes.Black : Brushes.White;
                        }
                        break;
                    case WindowStatus.Active:
                        color = colorTable[SkinColors.FloatingTabSelectedText];

                        if (color == Color.Empty)
                        {
                            brush = colorTable[SkinColors.FloatingTabSelected].GetBrightness() > 0.5 ?
                                Brushes.Black : Brushes.White;
                        }
                        break;
                    case WindowStatus.HoveredActive:
                        color = colorTable[SkinColors.FloatingTabHoveredSelectedText];

                        if (color == Color.Empty)
                        {
                            brush = colorTable[SkinColors.FloatingTabHoveredSelected].GetBrightness() > 0.5 ?
                                Brushes.Black : Brushes.White;
                        }
                        break;
                    default:
                        color = colorTable[SkinColors.FloatingTabUnselectedText];
                        if (color == Color.Empty)
                        {
                            brush = colorTable[SkinColors.FloatingTabUnselected].GetBrightness() > 0.5 ?
                                Brushes.Black : Brushes.White;
                        }
                        break;
                }
                // Tracks only a brush this method builds itself. The stock Brushes.Black and
                // Brushes.White are shared and must not be disposed, so they are never assigned to
                // this variable.
                Brush created = null;
                if (brush == null)
                {
                    if (color == Color.Empty)
                    {
                        brush = Brushes.Black;
                    }
                    else
                    {
                        // This brush is created here and disposed once the caption is drawn.
                        brush = created = new SolidBrush(color);
                    }
                }

                g.DrawString(caption, font, brush, proposedRectangle, stringFormat);
                if (created != null)
                    created.Dispose();
            }
        }

        /// <summary>
        /// Forwards the control's status and dock type. As the overload below shows, status picks
        /// the base colour and buttonStatus picks the highlight box.
        /// </summary>
        public void DrawButton(Graphics g, IDockControl c, Rectangle buttonRectangle, ButtonType buttonType, WindowStatus buttonStatus)
        {
            DrawButton(g, c.Status, c.DockType, buttonRectangle, buttonType, buttonStatus);
        }

        /// <summary>
        /// Draws in three layers: a base colour chosen by the window status, an optional highlight
        /// box chosen by buttonStatus, and then the glyph. The glyph is drawn by the protected
        /// overload with a pen whose shade contrasts with the base colour. An empty rectangle draws
        /// nothing.
        /// </summary>
        public virtual void DrawButton(Graphics g, WindowStatus status, DockType dockType, Rectangle buttonRectangle, ButtonType buttonType, WindowStatus buttonStatus)
        {
            if (!buttonRectangle.IsEmpty)
            {
                ColorTable colorTable = ColorTable;
                Color color = Color.Empty, color2 = Color.Empty;
                float f = 0f;

                // Selected and Dragging share the hovered-selected colour, and unknown statuses
                // use the unselected one.
                switch (status)
                {
                    case WindowStatus.Inactive:
                        color = colorTable[SkinColors.FloatingTabUnselected];
                        break;
                    case WindowStatus.HoveredInactive:
                        color = colorTable[SkinColors.FloatingTabHoveredUnselected];
                        break;
                    case WindowStatus.Active:
                        color = colorTable[SkinColors.FloatingTabSelected];
                        break;
                    case WindowStatus.HoveredActive:
                    case WindowStatus.Selected:
                    case WindowStatus.Dragging:
                        color = colorTable[SkinColors.FloatingTabHoveredSelected];
                        break;
                    default:
                        color = colorTable[SkinColors.FloatingTabUnselected];
                        break;
                }
                // Gray is used when the table has no entry, so the lightness test below always
                // works on a real colour.
                if (color.IsEmpty)
                {
                    color = Color.Gray;
                }

                // f is the HSL lightness (0 to 1) of the base colour; it decides both the
                // direction of the highlight shift and the shade of the glyph pen. Example:
                // Color.Gray (128,128,128) gives about 0.502, so a hover darkens it by 0.18 to
                // (82,82,82) and the glyph is drawn near-black.
                f = color.GetBrightness();
                switch (buttonStatus)
                {
                    // A hovered button is filled and outlined with the same shifted colour,
                    // lighter on dark bases and darker on light ones, so the outline does not
                    // stand apart from the fill.
                    case WindowStatus.HoveredInactive:
                    case WindowStatus.HoveredActive:
                        if (f > 0.5f)
                        {
                            color2 = GetBrighterColor(color, -0.18f);
                            color = color2;
                        }
                        else
                        {
                            color2 = GetBrighterColor(color, 0.18f);
                            color = color2;
                        }
                        using (SolidBrush b = new SolidBrush(color2))
                        {
                            g.FillRectangle(b, buttonRectangle);

                            using (Pen p = new Pen(color, 1))
                            {
                                g.DrawRectangle(p, buttonRectangle);
                            }
                        }
                        break;
                    // A Selected button shifts by the smaller 0.12 and keeps the unshifted base
                    // colour for its outline, so the box shows a visible border.
                    case WindowStatus.Selected:
                        if (f > 0.5f)
                        {
                            color2 = GetBrighterColor(color, -0.12f);
                        }
                        else
                        {
                            color2 = GetBrighterColor(color, 0.12f);
                        }
                        using (SolidBrush b = new SolidBrush(color2))
                        {
                            g.FillRectangle(b, buttonRectangle);

                            using (Pen p = new Pen(color, 1))
                            {
                                g.DrawRectangle(p, buttonRectangle);
                            }
                        }
                        break;
                    // Inactive and any other button status draw no box, so only the glyph appears.
                    case WindowStatus.Inactive:
                    default:
                        break;
                }

                // Saving the state keeps the antialiasing switched on for the glyph from carrying
                // over to later drawing on the same Graphics; Restore undoes it.
                GraphicsState gs = g.Save();
                // The pen is near-black on light bases and near-white on dark ones. Triangle caps
                // and miter joins shape the ends and corners of stroked glyph lines such as the
                // close cross.
                using (Pen p = (f > 0.5f) ? new Pen(Color.FromArgb(10, 10, 10)) : new Pen(Color.FromArgb(245, 245, 245)))
                {
                    p.Width = 1.7f;
                    p.StartCap = p.EndCap = LineCap.Triangle;
                    p.LineJoin = LineJoin.Miter;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    DrawButton(g, status, dockType, buttonRectangle, buttonType, buttonStatus, p);
                }
                g.Restore(gs);
            }
        }

        /// <summary>
        /// Builds the glyph geometry for each button type from the button rectangle; unlisted types
        /// draw nothing. Note the local naming: x holds the rectangle's top and y its left, so the
        /// drawing calls pass (y, x) as (left, top).
        /// </summary>
        protected virtual void DrawButton(Graphics g, WindowStatus status, DockType dockType, Rectangle buttonRectangle, ButtonType buttonType, WindowStatus buttonStatus, Pen pen)
        {
            int x = buttonRectangle.Top;
            int y = buttonRectangle.Left;
            int bottom = buttonRectangle.Bottom;
            int right = buttonRectangle.Right;

            switch (buttonType)
            {
                // The close cross is inset 4 pixels from the top and left and 3 from the bottom
                // and right, with both diagonals drawn. Example: a 16x16 rectangle at the origin
                // gives lines (4,4)-(13,13) and (4,13)-(13,4).
                case ButtonType.Close:
                case ButtonType.CloseTab: // X
                    y += 4;
                    x += 4;
                    bottom -= 3;
                    right -= 3;

                    g.DrawLine(pen, y, x, right, bottom);
                    g.DrawLine(pen, y, bottom, right, x);
                    break;
                case ButtonType.AutoHide: // Pin
                    // The pin is drawn 1 pixel wide. This changes the pen passed in, which the
                    // public DrawButton created for this call.
                    pen.Width = 1.0f;
                    using (GraphicsPath p = new GraphicsPath())
                    {
                        // Example for a 16x16 button at the origin: parW is 2 and the half width w
                        // is 8, so centerX is 8. The head rectangle then spans left 6 to right 10
                        // and top 3 to bottom 11.
                        int pw = 2;
                        int parW = buttonRectangle.Width / 6;
                        int centerX = 0;
                        int w = right - y;

                        // Halves the width, rounding an odd width down; for non-negative widths
                        // this gives the same result as w / 2 in integer division.
                        w = (w % 2 == 0) ? w / 2 : (w - 1) / 2;
                        centerX = y + w;

                        y = centerX - parW;
                        x = buttonRectangle.Top + pw + 1;
                        right = centerX + parW;
                        bottom = buttonRectangle.Bottom - pw - pw / 2 - 2;

                        p.AddRectangle(new Rectangle(y, x, right - y, bottom - x));

                        // Draw tiny part of pin
                        right--;
                        // Continuing the 16x16 example, this adds a line at x = 9 from y = 4 down
                        // to 11 inside the head.
                        x++;
                        p.AddLine(right, x, right, bottom);

                        // Draw cone part
                        right += 1 + (pw + 1) / 2;
                        // Here (pw + 1) / 2 is 1, so the cross-bar runs from x = 5 to 11 at y =
                        // 11, one pixel beyond the head on each side.
                        y -= (pw + 1) / 2;

                        p.AddLine(y, bottom, right, bottom);

                        // Draw tip
                        y += (right - y) / 2;

                        // The needle drops from the centre of the bar; in the example it runs at x
                        // = 8 from y = 11 down to 14.
                        x = bottom;
                        bottom = bottom + pw + 1;

                        p.AddLine(y, x, y, bottom);

                        // Rotates the pin 90 degrees about the button centre when exactly one of
                        // two things holds: the button is Selected, or the window is auto-hidden.
                        // When both or neither hold, the pin stays upright as built.
                        if (buttonStatus == WindowStatus.Selected && dockType != DockType.AutoHide ||
                            (buttonStatus != WindowStatus.Selected && dockType == DockType.AutoHide))
                        {
                            Matrix m = new Matrix();

                            m.RotateAt(90,
                                new PointF(buttonRectangle.Left + buttonRectangle.Width / 2,
                               buttonRectangle.Top + buttonRectangle.Height / 2));
                            p.Transform(m);
                            m.Dispose();
                        }
                        g.DrawPath(pen, p);
                    }
                    break;
                // Arrow glyphs start as a downward-pointing filled triangle; TabListStack adds a
                // bar above it and the scroll buttons rotate it. Example for 16x16 at the origin:
                // the half width of 8 gives midX = 8 and a top edge at y = 8, then dx becomes 8/2
                // + 1 = 5, so the points are (3,8), (8,11) and (13,8).
                case ButtonType.DockType: // _|_ <> || ...
                case ButtonType.TabList: // v
                case ButtonType.TabListStack:
                case ButtonType.ScrollUp: // <
                case ButtonType.ScrollDown: // >
                    // The triangle is filled, not stroked, so these flat caps affect only the
                    // stroked TabListStack bar, which then ends exactly at its endpoints.
                    pen.StartCap = pen.EndCap = LineCap.Flat;

                    int midX = 0;
                    int dx = right - y;
                    dx = (dx % 2 == 0) ? dx / 2 : (dx - 1) / 2;

                    midX = y + dx;
                    x += dx;

                    dx = (dx % 2 == 0) ? dx / 2 : (dx - 1) / 2;
                    dx++;
                    y = midX - dx;
                    right = midX + dx;
                    bottom = bottom - dx;

                    // The stacked variant moves the triangle down one pixel and draws a bar 4
                    // pixels above its new top edge; in the example the top edge moves to 9 and
                    // the bar sits at y = 5.
                    if (buttonType == ButtonType.TabListStack)
                    {
                        x++;
                        bottom++;
                    }

                    Point[] points = new Point[3];

                    points[0] = new Point(y, x);
                    points[1] = new Point(midX, bottom);
                    points[2] = new Point(right, x);

                    if (buttonType == ButtonType.TabListStack)
                    {
                        int i = x - 4;
                        g.DrawLine(pen, y, i, right, i);
                    }
                    else if (buttonType == ButtonType.ScrollDown)
                    {
                        // ScrollDown turns the triangle -90 degrees about the button centre and
                        // ScrollUp turns it +90. Because screen y points down, +90 is clockwise,
                        // so ScrollUp points left and ScrollDown points right.
                        Matrix m = new Matrix();

                        m.RotateAt(-90,
                            new PointF(buttonRectangle.Left + buttonRectangle.Width / 2,
                                       buttonRectangle.Top + buttonRectangle.Height / 2));
                        m.TransformPoints(points);
                        m.Dispose();
                    }
                    else if (buttonType == ButtonType.ScrollUp)
                    {
                        Matrix m = new Matrix();

                        m.RotateAt(90, new PointF(buttonRectangle.Left + buttonRectangle.Width / 2,
                                       buttonRectangle.Top + buttonRectangle.Height / 2));
                        m.TransformPoints(points);
                        m.Dispose();
                    }
                    // Filling with the pen's brush makes the arrow match the contrasting colour
                    // chosen by the public DrawButton.
                    g.FillPolygon(pen.Brush, points);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike the other IDockControl entry points, this one is virtual; it takes the status and
        /// dock type from the control.
        /// </summary>
        public virtual void DrawBorder(Graphics g, IDockControl c, Rectangle clientRect, Rectangle headingRect, BorderSide borderSide, int borderSize)
        {
            DrawBorder(g, c.Status, c.DockType, clientRect, headingRect, borderSide, borderSize);
        }

        /// <summary>
        /// The border pen's colours follow a selector type derived from the dock type: auto-hide
        /// windows map to AutoHide, tabbed documents to Document, and all others to Dock.
        /// GetBorderPen treats AutoHide like Dock.
        /// </summary>
        public virtual void DrawBorder(Graphics g, WindowStatus status, DockType dockType, Rectangle clientRect, Rectangle headingRect, BorderSide borderSide, int borderSize)
        {
            TabType selectorType = TabType.Dock;

            switch (dockType)
            {
                case DockType.AutoHide:
                    selectorType = TabType.AutoHide;
                    break;
                case DockType.TabbedDocument:
                    selectorType = TabType.Document;
                    break;
            }

            using (Pen p = GetBorderPen(_Style, selectorType, status))
            {
                // GetBorderPen returns a new pen, so its width can be changed here without
                // touching any shared pen.
                p.Width = borderSize;

                int topBorder = clientRect.Top;
                int leftBorder = clientRect.Left;
                int bottomBorder = clientRect.Bottom;
                int rightBorder = clientRect.Right;

                // Thick borders are offset so a centred pen stays inside clientRect. Example:
                // (0,0,100,50) with borderSize 3 gives half = 1, so the lines sit at top y = 1,
                // left x = 1, bottom y = 51 - 3 = 48 and right x = 101 - 3 = 98. With borderSize 1
                // the bottom line sits at 49 and the right at 99.
                if (borderSize > 1)
                {
                    int half = borderSize / 2;

                    topBorder += half;
                    leftBorder += half;
                    bottomBorder += half;
                    rightBorder += half;
                }

                // Every listed dock type draws the sides in the same way: each BorderSide flag set
                // in borderSide adds one edge. An unlisted dock type draws no border.
                switch (dockType)
                {
                    case DockType.Floating:
                        if ((borderSide & BorderSide.Top) == BorderSide.Top)
                        {
                            g.DrawLine(p, clientRect.Left, topBorder, clientRect.Right, topBorder);
                        }
                        if ((borderSide & BorderSide.Left) == BorderSide.Left)
                        {
                            g.DrawLine(p, leftBorder, clientRect.Top, leftBorder, clientRect.Bottom);
                        }
                        if ((borderSide & BorderSide.Bottom) == BorderSide.Bottom)
                        {
                            g.DrawLine(p, clientRect.Left, bottomBorder - borderSize, clientRect.Right, bottomBorder - borderSize);
                        }
                        if ((borderSide & BorderSide.Right) == BorderSide.Right)
                        {
                            g.DrawLine(p, rightBorder - borderSize, clientRect.Top, rightBorder - borderSize, clientRect.Bottom);
                        }
                        break;

                    case DockType.Dockable:
                        if ((borderSide & BorderSide.Top) == BorderSide.Top)
                        {
                            g.DrawLine(p, clientRect.Left, topBorder, clientRect.Right, topBorder);
                        }
                        if ((borderSide & BorderSide.Left) == BorderSide.Left)
                        {
                            g.DrawLine(p, leftBorder, clientRect.Top, leftBorder, clientRect.Bottom);
                        }
                        if ((borderSide & BorderSide.Bottom) == BorderSide.Bottom)
                        {
                            g.DrawLine(p, clientRect.Left, bottomBorder - borderSize, clientRect.Right, bottomBorder - borderSize);
                        }
                        if ((borderSide & BorderSide.Right) == BorderSide.Right)
                        {
                            g.DrawLine(p, rightBorder - borderSize, clientRect.Top, rightBorder - borderSize, clientRect.Bottom);
                        }
                        break;
                    case DockType.TabbedDocument:
                        if ((borderSide & BorderSide.Top) == BorderSide.Top)
                        {
                            g.DrawLine(p, clientRect.Left, topBorder, clientRect.Right, topBorder);
                        }
                        if ((borderSide & BorderSide.Left) == BorderSide.Left)
                        {
                            g.DrawLine(p, leftBorder, clientRect.Top, leftBorder, clientRect.Bottom);
                        }
                        if ((borderSide & BorderSide.Bottom) == BorderSide.Bottom)
                        {
                            g.DrawLine(p, clientRect.Left, bottomBorder - borderSize, clientRect.Right, bottomBorder - borderSize);
                        }
                        if ((borderSide & BorderSide.Right) == BorderSide.Right)
                        {
                            g.DrawLine(p, rightBorder - borderSize, clientRect.Top, rightBorder - borderSize, clientRect.Bottom);
                        }
                        break;
                    case DockType.AutoHide:
                        if ((borderSide & BorderSide.Top) == BorderSide.Top)
                        {
                            g.DrawLine(p, clientRect.Left, topBorder, clientRect.Right, topBorder);
                        }
                        if ((borderSide & BorderSide.Left) == BorderSide.Left)
                        {
                            g.DrawLine(p, leftBorder, clientRect.Top, leftBorder, clientRect.Bottom);
                        }
                        if ((borderSide & BorderSide.Bottom) == BorderSide.Bottom)
                        {
                            g.DrawLine(p, clientRect.Left, bottomBorder - borderSize, clientRect.Right, bottomBorder - borderSize);
                        }
                        if ((borderSide & BorderSide.Right) == BorderSide.Right)
                        {
                            g.DrawLine(p, rightBorder - borderSize, clientRect.Top, rightBorder - borderSize, clientRect.Bottom);
                        }
                        break;
                    case DockType.Hide:
                        if ((borderSide & BorderSide.Top) == BorderSide.Top)
                        {
                            g.DrawLine(p, clientRect.Left, topBorder, clientRect.Right, topBorder);
                        }
                        if ((borderSide & BorderSide.Left) == BorderSide.Left)
                        {
                            g.DrawLine(p, leftBorder, clientRect.Top, leftBorder, clientRect.Bottom);
                        }
                        if ((borderSide & BorderSide.Bottom) == BorderSide.Bottom)
                        {
                            g.DrawLine(p, clientRect.Left, bottomBorder - borderSize, clientRect.Right, bottomBorder - borderSize);
                        }
                        if ((borderSide & BorderSide.Right) == BorderSide.Right)
                        {
                            g.DrawLine(p, rightBorder - borderSize, clientRect.Top, rightBorder - borderSize, clientRect.Bottom);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Round, RoundActive, AutoHide and Dock strips get a shallow band 2 pixels high along the
        /// top of tabsRect, filled with the tab-list brush and outlined with the border pen.
        /// Document strips get only a line along the top, and Button and Square draw nothing.
        /// </summary>
        public virtual void DrawTabListBackground(Graphics g, ITabContainer tabContainer, Rectangle tabsRect, TabType selectorType, WindowStatus status)
        {
            int x1 = tabsRect.Left;
            int y1 = tabsRect.Top;
            int x2 = tabsRect.Right;

            switch (selectorType)
            {
                case TabType.Round:
                case TabType.RoundActive:
                case TabType.AutoHide:
                case TabType.Dock:
                    using (GraphicsPath p = new GraphicsPath())
                    {
                        // The open path runs down the left edge, across at y1 + 2 and back up the
                        // right edge at x2 - 1. FillPath treats it as closed along the top, while
                        // DrawPath strokes only the three drawn segments.
                        p.AddLine(x1, y1, x1, y1 + 2);
                        p.AddLine(x1, y1 + 2, x2 - 1, y1 + 2);
                        p.AddLine(x2 - 1, y1 + 2, x2 - 1, y1);

                        using (Brush b = GetTabListBrush(tabsRect, selectorType, status))
                        {
                            g.FillPath(b, p);
                        }
                        using (Pen pen = GetBorderPen(_Style, selectorType, status))
                        {
                            g.DrawPath(pen, p);
                        }
                    }
                    break;
                case TabType.Document:
                    using (Pen pen = GetBorderPen(_Style, selectorType, status))
                    {
                        g.DrawLine(pen, x1, y1, x2, y1);
                    }
                    break;
                case TabType.Button:
                case TabType.Square:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Takes the outline from GetTabShape, then fills and/or strokes it according to selector
        /// type and status. For Button, Square or other types it returns at once; GetTabShape as
        /// written here returns null for those types.
        /// </summary>
        public virtual void DrawTabBackground(Graphics g, ITab tab, int colPosition, Rectangle tabRect, Rectangle tabsRect, TabType selectorType, WindowStatus status)
        {
            GraphicsPath p = GetTabShape(tab, tabRect, tabsRect, selectorType, status);

            int x = tabRect.Left;
            int y = tabRect.Top;
            int y3 = tabRect.Bottom;

            switch (selectorType)
            {
                case TabType.Round:
                case TabType.RoundActive:
                case TabType.AutoHide:
                case TabType.Dock:
                    // Selected-like statuses (Active, HoveredActive, Selected and Dragging) always
                    // get a filled and outlined tab.
                    switch (status)
                    {
                        case WindowStatus.Active:
                        case WindowStatus.HoveredActive:
                        case WindowStatus.Selected:
                        case WindowStatus.Dragging:
                            using (Brush b = GetTabBrush(tabRect, tabsRect, selectorType, status))
                            {
                                g.FillPath(b, p);
                            }
                            using (Pen pen = GetBorderPen(_Style, selectorType, status))
                            {
                                g.DrawPath(pen, p);
                            }
                            break;
                        default:
                            // Unselected Round and AutoHide tabs are still drawn as full shapes.
                            // Unselected Dock and RoundActive tabs shrink to a vertical separator
                            // at their left edge, inset 3 pixels at top and bottom, which the
                            // first column (colPosition 0) skips. Example: a tab from top 0 to
                            // bottom 20 gets a line from y = 3 to 17.
                            if (selectorType == TabType.Round ||
                                selectorType == TabType.AutoHide)
                            {
                                using (Brush b = GetTabBrush(tabRect, tabsRect, selectorType, status))
                                {
                                    g.FillPath(b, p);
                                }
                                using (Pen pen = GetBorderPen(_Style, selectorType, status))
                                {
                                    g.DrawPath(pen, p);
                                }
                            }
                            else
                            {
                                if (colPosition > 0)
                                {
                                    using (Pen pen = GetBorderPen(_Style, selectorType, status))
                                    {
                                        g.DrawLine(pen, x, y + 3, x, y3 - 3);
                                    }
                                }
                            }
                            break;
                    }
                    break;
                case TabType.Document:
                    using (Brush b = GetTabBrush(tabRect, tabsRect, selectorType, status))
                    {
                        g.FillPath(b, p);
                    }
                    using (Pen pen = GetBorderPen(_Style, selectorType, status))
                    {
                        g.DrawPath(pen, p);
                    }
                    // The clip stays set on g after this method returns, so anything drawn later
                    // with this Graphics is confined to the tab outline until the caller resets
                    // it.
                    using (Region clip = new Region(p))
                        g.Clip = clip;
                    break;
                case TabType.Button:
                case TabType.Square:
                default:
                    return;
            }
            // This line is reached only on the paths that used a shape; the early return above
            // happens for the types that have none.
            p.Dispose();
        }

        /// <summary>
        /// Square and unknown selector types draw nothing. Otherwise the rectangle is inset 3
        /// pixels left and right and 1 pixel top and bottom. Document tabs skip their slanted left
        /// part and use bold text when selected, then the icon and title are laid out left to
        /// right.
        /// </summary>
        public virtual void DrawTabContent(Graphics g, ITab tab, int colPosition, Rectangle tabRect, Rectangle tabsRect, TabType selectorType, WindowStatus status,
            Font textFont, StringFormat stringFormat)
        {
            Font bold = null;
            Image icon = tab.Icon;
            string title = tab.Title;

            switch (selectorType)
            {
                case TabType.Button:
                case TabType.Round:
                case TabType.RoundActive:
                case TabType.AutoHide:
                case TabType.Dock:
                case TabType.Document:
                    break;
                case TabType.Square:
                default:
                    return;
            }
            tabRect.Inflate(-3, -1);
            if (selectorType == TabType.Document)
            {
                // Moves past a strip as wide as the inset tab height, close to the width of the
                // diagonal left edge that GetTabShape gives document tabs.
                tabRect.X += tabRect.Height;
                tabRect.Width -= tabRect.Height;

                if (status == WindowStatus.Active || 
                    status == WindowStatus.HoveredActive ||
                    status == WindowStatus.Selected ||
                    status == WindowStatus.Dragging)
                {
                    // The bold font is created on each call and held in bold so it can be disposed
                    // at the end; the caller's font is left untouched.
                    textFont = bold = new Font(textFont, FontStyle.Bold);
                }
            }

            // The icon keeps its pixel size but is limited to the tab height in both directions
            // and centred vertically; the text starts 2 pixels after it. Example: an inset
            // rectangle 18 pixels high and a 16x16 icon give a 16x16 box at Y + 1 and shift the
            // text 18 pixels right.
            if (icon != null)
            {
                int size = icon.Width;
                int iconHeight = tabRect.Height;

                if (size > iconHeight) size = iconHeight;
                if (iconHeight > icon.Height) iconHeight = icon.Height;

                int top = tabRect.Y + (tabRect.Height - iconHeight) / 2;

                g.DrawImageUnscaledAndClipped(icon, new Rectangle(tabRect.X, top, size, iconHeight));

                tabRect.X += size + 2;
                tabRect.Width -= size + 2;
            }

            if (!string.IsNullOrEmpty(title))
            {
                // Selected-like tabs and all Document tabs use the control text colour, and other
                // unselected tabs use SystemBrushes.ControlDarkDark. Both are stock brushes, so
                // they are not disposed.
                switch (status)
                {
                    case WindowStatus.Active:
                    case WindowStatus.HoveredActive:
                    case WindowStatus.Selected:
                    case WindowStatus.Dragging:
                        g.DrawString(title, textFont, SystemBrushes.ControlText, tabRect, stringFormat);
                        break;
                    case WindowStatus.Inactive:
                    case WindowStatus.HoveredInactive:
                    default:
                        if (selectorType == TabType.Document)
                        {
                            g.DrawString(title, textFont, SystemBrushes.ControlText, tabRect, stringFormat);
                        }
                        else
                        {
                            g.DrawString(title, textFont, SystemBrushes.ControlDarkDark, tabRect, stringFormat);
                        }
                        break;
                }
            }
            if (bold != null)
                bold.Dispose();
        }

        public virtual SizeF MeasureCaption(Graphics g, IDockControl c, Rectangle headingRect, Rectangle proposedRectangle, StringFormat stringFormat)
        {
            // Measures with the control's own font, bounded by the size of proposedRectangle.
            // Unlike DrawCaption, it neither trims line breaks nor adds NoWrap, so the
            // StringFormat passed in decides wrapping.
            return g.MeasureString(c.Caption, c.Instance.Font, proposedRectangle.Size, stringFormat);
        }

        /// <summary>
        /// Adds up the same parts that DrawTabContent lays out: 6 and 2 pixels for the insets, the
        /// tab height for a Document tab, the icon width capped at the tab height plus a 2-pixel
        /// gap, and the title width. Document text is measured in bold whatever the status. Height
        /// is 2 plus the larger of the icon height and the text height. Unlisted selector types
        /// measure 0 by 0.
        /// </summary>
        public virtual SizeF MeasureTabContent(Graphics g, ITab tab, int colPosition, Rectangle tabRect, Rectangle tabsRect, TabType selectorType, WindowStatus status,
            Font textFont, StringFormat stringFormat)
        {
            Image icon = tab.Icon;
            string title = tab.Title;

            float width = 0F, height = 0F;
            switch (selectorType)
            {
                case TabType.Button:
                case TabType.Round:
                case TabType.RoundActive:
                case TabType.AutoHide:
                case TabType.Dock:
                case TabType.Document:
                    width += 6;
                    height += 2;

                    if (selectorType == TabType.Document)
                    {
                        width += tabRect.Height;
                        textFont = new Font(textFont, FontStyle.Bold);
                    }
                    float size = 0F;
                    float iconHeight = 0F;

                    if (icon != null)
                    {
                        size = icon.Width;
                        iconHeight = tabRect.Height;

                        if (size > iconHeight) size = iconHeight;
                        if (iconHeight > icon.Height) iconHeight = icon.Height;

                        width += size + 2;
                    }

                    if (!string.IsNullOrEmpty(title))
                    {
                        // Measuring from a point rather than within a layout size gives the
                        // title's width without any width limit, so it is not wrapped to the tab.
                        SizeF textSize = g.MeasureString(title, textFont, tabRect.Location, stringFormat);

                        width += textSize.Width;

                        if (textSize.Height > iconHeight)
                        {
                            iconHeight = textSize.Height;
                        }
                    }
                    // Disposes only the bold font created above; the caller's font is left alone.
                    if (selectorType == TabType.Document)
                        textFont.Dispose();
                    // Example: a Dock tab 20 pixels high with a 16x16 icon and a title measuring
                    // 50 by 15 gives a width of 6 + 18 + 50 = 74 and a height of 2 + 16 = 18.
                    height += iconHeight;
                    break;
                default:
                    break;
            }

            return new SizeF(width, height);
        }

        #endregion

        /// <summary>
        /// Picks the start and end caption colours for the status; Selected, Dragging and other
        /// statuses use the unselected pair. Two equal non-empty colours give a solid brush, and
        /// two different non-empty colours give a vertical gradient across rect.
        /// </summary>
        protected virtual Brush GetHeadingBrush(Rectangle rect, RenderStyle style, WindowStatus status)
        {
            ColorTable colorTable = ColorTable;
            // If either caption colour is missing, the result is a new brush of the system's grey
            // text colour, which the caller's using block may dispose.
            Brush b = null;

            Color start = Color.Empty, end = Color.Empty;
            switch (status)
            {
                case WindowStatus.Inactive:
                    start = colorTable[SkinColors.CaptionUnselected];
                    end = colorTable[SkinColors.CaptionUnselectedEnd];
                    break;
                case WindowStatus.HoveredInactive:
                    start = colorTable[SkinColors.CaptionHoveredUnselected];
                    end = colorTable[SkinColors.CaptionHoveredUnselectedEnd];
                    break;
                case WindowStatus.Active:
                    start = colorTable[SkinColors.CaptionSelected];
                    end = colorTable[SkinColors.CaptionSelectedEnd];
                    break;
                case WindowStatus.HoveredActive:
                    start = colorTable[SkinColors.CaptionHoveredSelected];
                    end = colorTable[SkinColors.CaptionHoveredSelectedEnd];
                    break;
                default:
                    start = colorTable[SkinColors.CaptionUnselected];
                    end = colorTable[SkinColors.CaptionUnselectedEnd];
                    break;
            }

            if (!start.IsEmpty && start == end)
            {
                b = new SolidBrush(start);
            }
            else if (!start.IsEmpty && !end.IsEmpty)
            {
                // The Blend sets how much of the end colour is mixed in at each point: 30% at the
                // top, 50% at 30% of the height and 100% at the bottom, so the pure start colour
                // never appears.
                b = new LinearGradientBrush(rect, start, end, LinearGradientMode.Vertical);

                Blend be = new Blend(3);
                be.Factors = new float[] { 0.3f, 0.5f, 1.0f };
                be.Positions = new float[] { 0f, 0.3f, 1.0f };
                
                ((LinearGradientBrush)b).Blend = be;
            }

            return b ?? new SolidBrush(SystemColors.GrayText);
        }

        /// <summary>
        /// Uses the Dock colour set.
        /// </summary>
        protected virtual Pen GetBorderPen(RenderStyle style, WindowStatus status)
        {
            return GetBorderPen(style, TabType.Dock, status);
        }

        /// <summary>
        /// Document tabs use the document border colours, and every other selector type, AutoHide
        /// included, uses the dock-tab ones. Statuses without an entry, such as Selected and
        /// Dragging, get a clone of the system GrayText pen. The clone is needed because system
        /// pens are shared and cannot be changed or disposed, while callers here set the width and
        /// dispose the result.
        /// </summary>
        protected virtual Pen GetBorderPen(RenderStyle style, TabType selectorType, WindowStatus status)
        {
            ColorTable colorTable = ColorTable;
            Pen p = null;
            switch (selectorType)
            {
                case TabType.Document:
                    switch (status)
                    {
                        case WindowStatus.Inactive:
                            p = new Pen(colorTable[SkinColors.DocumentTabUnselectedBorder]);
                            break;
                        case WindowStatus.HoveredInactive:
                            p = new Pen(colorTable[SkinColors.DocumentTabHoveredUnselectedBorder]);
                            break;
                        case WindowStatus.Active:
                            p = new Pen(colorTable[SkinColors.DocumentTabSelectedBorder]);
                            break;
                        case WindowStatus.HoveredActive:
                            p = new Pen(colorTable[SkinColors.DocumentTabHoveredSelectedBorder]);
                            break;
                    }
                    break;
                case TabType.Dock:
                default:
                    switch (status)
                    {
                        case WindowStatus.Inactive:
                            p = new Pen(colorTable[SkinColors.DockTabUnselectedBorder]);
                            break;
                        case WindowStatus.HoveredInactive:
                            p = new Pen(colorTable[SkinColors.DockTabHoveredUnselectedBorder]);
                            break;
                        case WindowStatus.Active:
                            p = new Pen(colorTable[SkinColors.DockTabSelectedBorder]);
                            break;
                        case WindowStatus.HoveredActive:
                            p = new Pen(colorTable[SkinColors.DockTabHoveredSelectedBorder]);
                            break;
                    }
                    break;
            }
            return p ?? (Pen)SystemPens.GrayText.Clone();
        }

        /// <summary>
        /// Shifts a colour's HSL lightness by increase (a negative value darkens) and converts the
        /// result back to RGB, keeping hue and saturation. The result is built from red, green and
        /// blue only, so it is opaque.
        /// </summary>
        protected Color GetBrighterColor(Color c, float increase)
        {
            float hue = c.GetHue();
            float sat = c.GetSaturation();
            float lum = c.GetBrightness() + increase;

            double r = 0, g = 0, b = 0;
            double p2, p1;
            double h = hue / 360.0;

            // Zero lightness gives black, and zero saturation gives a grey whose three channels
            // all equal the lightness. Example: Color.Gray with an increase of -0.18 has a
            // lightness of about 0.322, which gives (82,82,82).
            if (lum == 0.0f)
            {
                r = g = b = 0.0;
            }
            else if (sat == 0.0f)
            {
                r = g = b = lum;
            }
            else
            {
                // p2 and p1 are the upper and lower channel bounds. Each channel then samples a
                // piecewise-linear hue ramp at the hue shifted by +1/3 for red, 0 for green and
                // -1/3 for blue, wrapped into 0..1. Example: pure green (hue 120, saturation 1)
                // darkened by 0.18 has a lightness of 0.32, so p2 = 0.64 and p1 = 0; green lands
                // on the flat top and gets 0.64, while red and blue get 0, giving (0,163,0).
                p2 = (lum <= 0.5) ? lum * (1 + sat) : lum + sat - lum * sat;
                p1 = 2.0 * lum - p2;

                double[] p = new double[] { h + 1.0 / 3.0, h, h - 1.0 / 3.0 };
                double[] c2 = new double[3];

                for (int i = 0; i < 3; i++)
                {
                    if (p[i] < 0.0) p[i]++;
                    if (p[i] > 1.0) p[i]--;

                    if (6.0 * p[i] < 1.0)
                    {
                        c2[i] = p1 + (p2 - p1) * p[i] * 6.0;
                    }
                    else if (2.0 * p[i] < 1.0)
                    {
                        c2[i] = p2;
                    }
                    else if (3.0 * p[i] < 2.0)
                    {
                        c2[i] = p1 + (p2 - p1) * (2.0 / 3.0 - p[i]) * 6.0;
                    }
                    else
                    {
                        c2[i] = p1;
                    }
                }
                r = c2[0];
                g = c2[1];
                b = c2[2];
            }
            // Each channel is truncated, not rounded, when it is scaled to 0..255.
            return Color.FromArgb((int)(255 * r), (int)(255 * g), (int)(255 * b));
        }

        /// <summary>
        /// Builds the tab outline as an open polyline whose first and last points lie on the tab's
        /// top edge. Non-document tabs have 6 points: down the left side, a 2-pixel bevel at each
        /// bottom corner, and up the right side. Document tabs have 10 points, or 12 when selected,
        /// with the extra pair one pixel above the top. Unselected tabs start one pixel lower.
        /// Button, Square and other types return null.
        /// </summary>
        protected virtual GraphicsPath GetTabShape(ITab tab, Rectangle tabRect, Rectangle tabsRect, TabType selectorType, WindowStatus status)
        {
            int x = tabRect.Left;
            int y = tabRect.Top;
            int x3 = tabRect.Right;
            int y3 = tabRect.Bottom;
            bool IsSelected = (status == WindowStatus.Active ||
                               status == WindowStatus.HoveredActive ||
                               status == WindowStatus.Selected ||
                               status == WindowStatus.Dragging);
            Point[] p = null;
            int count = 6;
            int index = 0;

            if (selectorType == TabType.Document)
            {
                count = 10;
            }

            // Selected document tabs fill the two outermost slots first, then the shared code
            // below fills the next pair inward, leaving indices 2 to 9 for the body. Unselected
            // tabs use 0 and count - 1, leaving 1 to 8 (or 1 to 4 for non-document tabs), so the
            // array is filled exactly in every case.
            if (selectorType == TabType.Document && IsSelected)
            {
                count += 2;
                p = new Point[count];

                p[index++] = new Point(x, y - 1);
                p[count -= 1] = new Point(x3, y - 1);
            }
            else
            {
                p = new Point[count];
                if (!IsSelected)
                {
                    y++;
                }
            }

            p[index++] = new Point(x, y);
            p[count - 1] = new Point(x3, y);

            switch (selectorType)
            {
                case TabType.Round:
                case TabType.RoundActive:
                case TabType.AutoHide:
                case TabType.Dock:
                    {
                        // Example: an unselected tab (0,0,40,20) gives (0,1), (0,18), (2,20),
                        // (38,20), (40,18), (40,1).
                        p[index++] = new Point(x, y3 - 2);
                        p[index++] = new Point(x + 2, y3);
                        p[index++] = new Point(x3 - 2, y3);
                        p[index++] = new Point(x3, y3 - 2);

                        GraphicsPath gp = new GraphicsPath();
                        gp.AddLines(p);
                        return gp;
                    }
                case TabType.Document:
                    {
                        // h is measured after the one-pixel shift for unselected tabs, so yy
                        // equals the rectangle bottom either way. The outline runs diagonally from
                        // the top-left corner to (x + h, bottom), then steps down over five points
                        // to 3 pixels below the rectangle, runs right, and rises near the right
                        // edge. Example: a selected tab (10,0,60,20) gives (10,-1), (10,0),
                        // (30,20), (31,21), (32,21), (33,22), (34,22), (35,23), (68,23), (70,21),
                        // (70,0), (70,-1).
                        int h = y3 - y;
                        int xx = x + h;
                        int yy = y + h;
                        
                        p[index++] = new Point(xx, yy); // x+h, y+h
                        p[index++] = new Point(xx + 1, yy + 1);
                        p[index++] = new Point(xx + 2, yy + 1);
                        p[index++] = new Point(xx + 3, yy + 2);
                        p[index++] = new Point(xx + 4, yy + 2);
                        p[index++] = new Point(xx + 5, yy + 3);
                        p[index++] = new Point(x3 - 2, yy + 3);
                        p[index++] = new Point(x3, yy + 1);

                        GraphicsPath gp = new GraphicsPath();
                        gp.AddLines(p);
                        return gp;
                    }
                case TabType.Button:
                case TabType.Square:
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Gives the whole tab strip the same colours as a single tab of that selector type,
        /// passing tabsRect as both rectangles.
        /// </summary>
        protected virtual Brush GetTabListBrush(Rectangle tabsRect, TabType selectorType, WindowStatus status)
        {
            return GetTabBrush(tabsRect, tabsRect, selectorType, status);
        }

        /// <summary>
        /// Looks up the fill colour by selector type and status; Button, Square, Round and
        /// RoundActive share the generic tab colours. A missing colour becomes white for
        /// selected-like statuses and light grey for Inactive and HoveredInactive. Any other status
        /// keeps Color.Empty, whose alpha is zero, so the brush paints nothing visible. Each call
        /// returns a new brush for the caller to dispose.
        /// </summary>
        protected virtual Brush GetTabBrush(Rectangle tabRect, Rectangle tabsRect, TabType selectorType, WindowStatus status)
        {
            ColorTable colorTable = ColorTable;
            Color c = Color.Empty;
            switch (selectorType)
            {
                case TabType.Button:
                case TabType.Square:
                case TabType.Round:
                case TabType.RoundActive:
                    switch (status)
                    {
                        case WindowStatus.Active:
                            c = colorTable[SkinColors.TabSelected];
                            break;
                        case WindowStatus.HoveredActive:
                        case WindowStatus.Selected:
                        case WindowStatus.Dragging:
                            c = colorTable[SkinColors.TabHoveredSelected];
                            break;
                        case WindowStatus.Inactive:
                            c = colorTable[SkinColors.TabUnselected];
                            break;
                        case WindowStatus.HoveredInactive:
                            c = colorTable[SkinColors.TabHoveredUnselected];
                            break;
                    }
                    break;
                case TabType.AutoHide:
                    switch (status)
                    {
                        case WindowStatus.Active:
                            c = colorTable[SkinColors.AutoHideTabSelected];
                            break;
                        case WindowStatus.HoveredActive:
                        case WindowStatus.Selected:
                        case WindowStatus.Dragging:
                            c = colorTable[SkinColors.AutoHideTabHoveredSelected];
                            break;
                        case WindowStatus.Inactive:
                            c = colorTable[SkinColors.AutoHideTabUnselected];
                            break;
                        case WindowStatus.HoveredInactive:
                            c = colorTable[SkinColors.AutoHideTabHoveredUnselected];
                            break;
                    }
                    break;
                case TabType.Dock:
                    switch (status)
                    {
                        case WindowStatus.Active:
                            c = colorTable[SkinColors.DockTabSelected];
                            break;
                        case WindowStatus.HoveredActive:
                        case WindowStatus.Selected:
                        case WindowStatus.Dragging:
                            c = colorTable[SkinColors.DockTabHoveredSelected];
                            break;
                        case WindowStatus.Inactive:
                            c = colorTable[SkinColors.DockTabUnselected];
                            break;
                        case WindowStatus.HoveredInactive:
                            c = colorTable[SkinColors.DockTabHoveredUnselected];
                            break;
                    }
                    break;
                case TabType.Document:
                    switch (status)
                    {
                        case WindowStatus.Active:
                            c = colorTable[SkinColors.DocumentTabSelected];
                            break;
                        case WindowStatus.HoveredActive:
                        case WindowStatus.Selected:
                        case WindowStatus.Dragging:
                            c = colorTable[SkinColors.DocumentTabHoveredSelected];
                            break;
                        case WindowStatus.Inactive:
                            c = colorTable[SkinColors.DocumentTabUnselected];
                            break;
                        case WindowStatus.HoveredInactive:
                            c = colorTable[SkinColors.DocumentTabHoveredUnselected];
                            break;
                    }
                    break;
            }

            if (c == Color.Empty)
            {
                switch (status)
                {
                    case WindowStatus.Active:
                    case WindowStatus.HoveredActive:
                    case WindowStatus.Selected:
                    case WindowStatus.Dragging:
                        c = Color.White;
                        break;
                    case WindowStatus.Inactive:
                    case WindowStatus.HoveredInactive:
                        c = Color.LightGray;
                        break;
                }
            }
            return new SolidBrush(c);
        }
    }
}
