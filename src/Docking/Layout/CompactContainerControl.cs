/*
 * Hosts a tree of ICompactContainer split panels inside a WinForms container control and lets the
 * user drag the splitter bars between them. Each ICompactContainer and ICompactContent member is
 * forwarded to an inner container made by CreateCompactContainerInstance. That container's content
 * and margin events are raised again with this control as sender. The Controls collection is
 * replaced, so adding or removing a child control also puts it into or takes it out of the tree. A
 * drag runs SplitStart on a left mouse down over a splitter, SplitMove on each mouse move while
 * _SplitContainer is set, and SplitEnd on mouse up, Escape or a cancelled SplitterMoving event;
 * only SplitEnd with applyTransform true resizes panels and raises SplitterMoved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Layout;
using EvroVio.UI.Win32;

namespace EvroVio.UI.Docking.Layout
{
    /// <summary>
    /// Layout geometry lives in the inner container; this control keeps only the drag state and
    /// keeps its child Control list in step with the tree.
    /// </summary>
    [ToolboxItem(false)]
    [DesignerCategory("Code")]
    public class CompactContainerControl : ContainerControl, ICompactContainer, ICompactContent, IMessageFilterTarget, IMessageFilter
    {
        #region Constructors

        public CompactContainerControl()
        {
            // The inner container comes from a virtual factory, so a subclass can supply a
            // different CompactContainer; every forwarded interface member below relies on this
            // field being non-null.
            _CompactContainer = CreateCompactContainerInstance();
            _SplitContainer = null;
            // The filter starts inactive here; SplitStart switches it on for the length of a drag
            // and SplitEnd switches it off.
            _KeyMsgFilter = new MessageFilter(User32.WM_KEYDOWN, this);

            // These subscriptions are how the inner container's changes reach this control:
            // content changes keep the Controls list and visibility in step, and margin changes
            // trigger a repaint.
            _CompactContainer.ContentChanged += this._CompactContainer_ContentChanged;
            _CompactContainer.MarginChanged += this._CompactContainer_MarginChanged;
        }

        void _CompactContainer_ContentChanged(object sender, ContentEventArgs e)
        {
            OnContainerContentChanged(e);
        }

        void _CompactContainer_MarginChanged(object sender, EventArgs e)
        {
            // The margin is the thickness of each splitter bar in GetSplitterRect, so a margin
            // change moves splitter edges and the surface is repainted before listeners hear of
            // it.
            Invalidate();
            OnContainerMarginChanged(e);
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Root of the layout tree; every ICompactContainer and ICompactContent call on this
        /// control that is not about Size or Name is forwarded to it.
        /// </summary>
        private ICompactContainer _CompactContainer;
        /// <summary>
        /// Container whose splitter is being dragged; SplitStart sets it and SplitEnd clears it,
        /// and the mouse and capture handlers treat a non-null value as a drag in progress.
        /// </summary>
        private ICompactContainer _SplitContainer;
        /// <summary>
        /// Overlay window marking the prospective splitter position; SplitMove creates it on first
        /// use and SplitEnd closes it and drops the reference.
        /// </summary>
        private SplitterForm _SplitterForm;
        /// <summary>
        /// Last clamped splitter position in client coordinates, written by SplitMove;
        /// SplitEnd(bool) applies this value on mouse up.
        /// </summary>
        private Point _SplitterLocation;
        /// <summary>
        /// Distance from the grab point to the splitter's leading edge, stored negated so adding it
        /// to a mouse point gives the bar's edge rather than the cursor position.
        /// </summary>
        private Point _SplitOffset;
        /// <summary>
        /// Range the splitter's leading edge may occupy so that both panels keep at least their
        /// minimum sizes; set in SplitStart and reset to empty in SplitEnd.
        /// </summary>
        private Rectangle _MaxSplitArea;
        /// <summary>
        /// Active only during a drag, so key presses during the drag can be routed through
        /// PreFilterMessage.
        /// </summary>
        private MessageFilter _KeyMsgFilter;

        #endregion

        #region Event Handling

        /// <summary>
        /// Private backing delegates; the public and explicit interface events only add and remove
        /// handlers here, and the On... methods invoke them.
        /// </summary>
        private event SplitterCancelEventHandler _SplitterMoving;
        private event SplitterEventHandler _SplitterMoved;
        private event ContentEventHandler _ContentChanged;
        private event EventHandler _MarginChanged;

        /// <summary>
        /// Occurs when a splitter control is in the process of moving. Allows the caller to cancel the move. 
        /// </summary>
        public event SplitterCancelEventHandler SplitterMoving
        {
            add { this._SplitterMoving += value; }
            remove { this._SplitterMoving -= value; }
        }

        /// <summary>
        /// Occurs after a splitter control has moved. Allows the caller to tell if the result of the split. 
        /// </summary>
        public event SplitterEventHandler SplitterMoved
        {
            add { this._SplitterMoved += value; }
            remove { this._SplitterMoved -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gives subclasses direct access to the inner tree without going through the explicit
        /// interface casts.
        /// </summary>
        protected ICompactContainer InternalContainer => this._CompactContainer;

        protected ICompactContainer SplitContainer => this._SplitContainer;

        /// <summary>
        /// Layout passes are handled by CompactLayoutEngine.Default instead of the default WinForms
        /// engine.
        /// </summary>
        public override LayoutEngine LayoutEngine => CompactLayoutEngine.Default;

        public override Size MinimumSize
        {
            // The getter reports the inner container's minimum size, while the setter only updates
            // the Control base value.
            get { return ((ICompactContent)this).MinimumSize; }
            set { base.MinimumSize = value; }
        }

        #endregion

        #region ICompactContainer members

        /// <summary>
        /// Separate from the inner container's own events: handlers added here are invoked by
        /// OnContainerContentChanged with this control as sender, after the Controls list has been
        /// updated.
        /// </summary>
        event ContentEventHandler ICompactContainer.ContentChanged
        {
            add { this._ContentChanged += value; }
            remove { this._ContentChanged -= value; }
        }

        event EventHandler ICompactContainer.MarginChanged
        {
            add { this._MarginChanged += value; }
            remove { this._MarginChanged -= value; }
        }

        /// <summary>
        /// Every member from here to ReplaceContent forwards to the inner container unchanged, so
        /// this control behaves as the root of the tree it wraps.
        /// </summary>
        ICompactContainer ICompactContainer.RootContainer
        {
            get { return this._CompactContainer.RootContainer; }
        }

        ICompactContainer ICompactContent.Container
        {
            get { return this._CompactContainer.Container; }
        }

        CompactPosition ICompactContent.Position
        {
            get { return this._CompactContainer.Position; }
        }

        LayoutDirection ICompactContainer.Direction
        {
            get { return this._CompactContainer.Direction; }
        }

        ICompactContainer ICompactContainer.FirstPanel
        {
            get { return this._CompactContainer.FirstPanel; }
        }

        ICompactContainer ICompactContainer.SecondPanel
        {
            get { return this._CompactContainer.SecondPanel; }
        }

        Point ICompactContent.Location
        {
            get { return this._CompactContainer.Location; }
            set { this._CompactContainer.Location = value; }
        }

        int ICompactContent.Width
        {
            get { return this._CompactContainer.Width; }
            set { this._CompactContainer.Width = value; }
        }

        int ICompactContent.Height
        {
            get { return this._CompactContainer.Height; }
            set { this._CompactContainer.Height = value; }
        }

        Size ICompactContent.MinimumSize
        {
            get { return this._CompactContainer.MinimumSize; }
            set { this._CompactContainer.MinimumSize = value; }
        }

        Size ICompactContent.OptimalSize
        {
            get { return this._CompactContainer.OptimalSize; }
            set { this._CompactContainer.OptimalSize = value; }
        }

        int ICompactContainer.Margin
        {
            get { return this._CompactContainer.Margin; }
            set { this._CompactContainer.Margin = value; }
        }

        ICompactContent ICompactContainer.Content
        {
            get { return this._CompactContainer.Content; }
            set { this._CompactContainer.Content = value; }
        }

        bool ICompactContainer.IsEmpty(bool strict)
        {
            return this._CompactContainer.IsEmpty(strict);
        }

        bool ICompactContainer.ContainsPoint(Point pt)
        {
            return this._CompactContainer.ContainsPoint(pt);
        }

        bool ICompactContainer.ContainsContent(ICompactContent content)
        {
            return this._CompactContainer.ContainsContent(content);
        }

        ICompactContainer ICompactContainer.GetContainer(ICompactContent content)
        {
            return this._CompactContainer.GetContainer(content);
        }

        ICompactContainer ICompactContainer.GetContainerAtPoint(Point pt)
        {
            return this._CompactContainer.GetContainerAtPoint(pt);
        }

        void ICompactContent.SuspendLayout()
        {
            this._CompactContainer.SuspendLayout();
        }

        void ICompactContent.ResumeLayout()
        {
            ((ICompactContent)this._CompactContainer).ResumeLayout();
        }

        void ICompactContent.ResumeLayout(bool performLayout)
        {
            ((ICompactContent)this._CompactContainer).ResumeLayout(performLayout);
        }

        void ICompactContainer.PerformLayout(ICompactContainer container, string propertyName)
        {
            this._CompactContainer.PerformLayout(container, propertyName);
        }

        ICompactContainer ICompactContainer.Put(ICompactContent content, CompactPosition position)
        {
            return this._CompactContainer.Put(content, position);
        }

        void ICompactContainer.NotifyContentChanged(ContentEventArgs e)
        {
            this._CompactContainer.NotifyContentChanged(e);
        }

        bool ICompactContainer.RemoveContent(ICompactContent content)
        {
            return this._CompactContainer.RemoveContent(content);
        }

        bool ICompactContainer.ReplaceContent(ICompactContent content, ICompactContent newContent)
        {
            return this._CompactContainer.ReplaceContent(content, newContent);
        }

        #endregion

        #region N-Win Members Eg: Size, Name ....

        /// <summary>
        /// Unlike the layout members above, Size and Name map to the Control itself, not to the
        /// inner container.
        /// </summary>
        Size ICompactContent.Size
        {
            get { return this.Size; }
            set { this.Size = value; }
        }

        string ICompactContent.Name
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        #endregion

        #region IMessageFilter Members

        /// <summary>
        /// The key message is handed to the control's own key processing, which is how an Escape
        /// press can reach OnKeyDown and cancel a drag.
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            return this.ProcessKeyMessage(ref m);
        }
        #endregion

        #region Methods

        #region Overridden Methods

        protected override void OnCreateControl()
        {
            // Fitting the tree before the base call means the inner container already matches the
            // display rectangle when the control is first created.
            this.AdjustContainerSize();
            base.OnCreateControl();
        }

        protected override ControlCollection CreateControlsInstance()
        {
            // Replacing the collection makes Controls.Add and Controls.Remove also place content
            // into and take it out of the layout tree.
            return new CompactControlCollection(this);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            Control affectedControl = e.AffectedControl;
            string affectedProperty = e.AffectedProperty;

            // Only a change to this control's own bounds refits the tree to the new display
            // rectangle; layout passes for other reasons go straight to the base handler.
            if (e.AffectedComponent == this)
            {
                if (affectedProperty == "Bounds")
                    this.AdjustContainerSize();
            }
            else
            {
                ICompactContainer container = (ICompactContainer)this;
                ICompactContent content = affectedControl as ICompactContent;
                if (affectedProperty == "Bounds" && affectedControl != null && container.ContainsContent(content))
                {
                    ICompactContainer fcontainer = container.GetContainer(content);
                }
            }

            base.OnLayout(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            // While a drag is running, lost capture is taken back so the mouse move and mouse up
            // messages that finish the drag keep arriving here.
            if (!base.Capture)
            {
                if (this._SplitContainer != null)
                    base.Capture = true;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // A new drag starts only when none is running and the press lands inside the
                // splitter rectangle of the innermost container under the cursor.
                if (this._SplitContainer == null)
                {
                    ICompactContainer pcontainer = ((ICompactContainer)this).GetContainerAtPoint(e.Location);
                    if (pcontainer != null)
                    {
                        if (GetSplitterRect(pcontainer).Contains(e.Location))
                        {
                            SplitStart(e.Location);
                        }
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                if (this._SplitContainer != null)
                {
                    // Applies the drag using the last position SplitMove recorded, not the
                    // mouse-up point.
                    SplitEnd(true);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // With no drag running, mouse moves only update the cursor; the split cursor shows
            // only when no button is held and the pointer is over a splitter bar.
            if (this._SplitContainer == null)
            {
                // Change cursor ..
                ICompactContainer pcontainer = ((ICompactContainer)this).GetContainerAtPoint(e.Location);
                if (pcontainer != null && e.Button == MouseButtons.None)
                {
                    if (GetSplitterRect(pcontainer).Contains(e.Location))
                    {
                        // A horizontal container lays its panels side by side, so its bar is
                        // vertical and takes the VSplit cursor; a vertical container gets HSplit.
                        if (pcontainer.Direction == LayoutDirection.Horizontal)
                        {
                            if (this.Cursor != Cursors.VSplit)
                                this.Cursor = Cursors.VSplit;
                        }
                        else if (pcontainer.Direction == LayoutDirection.Vertical)
                        {
                            if (this.Cursor != Cursors.HSplit)
                                this.Cursor = Cursors.HSplit;
                        }

                        return;
                    }
                }

                // Any point off a splitter, or any move with a button held, resets to the default
                // cursor.
                this.Cursor = Cursors.Default;
                return;
            }
            else
            {
                // During a drag every move repositions the overlay; capture is kept, so this runs
                // even when the pointer leaves a panel.
                SplitMove(e.Location);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                // Escape ends the drag without resizing anything; SplitEnd does nothing beyond
                // deactivating the filter if no drag is running.
                SplitEnd(Point.Empty, false);
            }
        }

        #endregion

        #region New-Win Methods

        /// <summary>
        /// Override point for subclasses that need a different inner container; it is called from
        /// the constructor.
        /// </summary>
        protected virtual CompactContainer CreateCompactContainerInstance()
        {
            return new CompactContainer();
        }

        protected virtual void OnContainerContentChanged(ContentEventArgs e)
        {
            ICompactContent content = e.Content;
            ICompactContent newContent = e.NewContent;
            ContentChangedReason reason = e.Reason;

            switch (reason)
            {
                case ContentChangedReason.ContentReplaced:
                case ContentChangedReason.ContentReplacedExplicit:
                case ContentChangedReason.ContentAdded:
                case ContentChangedReason.ContentRemoved:
                    // For every listed reason except ContentAdded, the old content's control
                    // leaves the view: a plain replacement only hides it and keeps it in Controls,
                    // while explicit replacement and removal take it out of Controls, which
                    // through CompactControlCollection.Remove also calls RemoveContent.
                    if (reason != ContentChangedReason.ContentAdded && content != null && content is Control)
                    {
                        if (reason != ContentChangedReason.ContentReplaced)
                            this.Controls.Remove((Control)content);
                        else
                            ((Control)content).Visible = false;
                    }
                    if (newContent != null && newContent is Control)
                    {
                        // Adding goes through CompactControlCollection.Add; when the container
                        // already reports holding the content, no second Put is made.
                        if (this.Controls.Contains((Control)newContent) == false)
                            this.Controls.Add((Control)newContent);
                        // New content is shown only if it is now the firing container's current
                        // content, so other content placed in the same container stays hidden.
                        if (e.FiringContainer.Content == newContent)
                            ((Control)newContent).Visible = true;
                        else
                            ((Control)newContent).Visible = false;
                    }
                    break;
            }

            // Listeners run after the Controls list and visibility have been brought in line with
            // the tree, whatever the reason was.
            ContentEventHandler handler = this._ContentChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnContainerMarginChanged(EventArgs e)
        {
            // Copying the delegate to a local before the null check means a handler removed in
            // between cannot cause a null invocation.
            EventHandler handler = this._MarginChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnSplitterMoving(SplitterCancelEventArgs e)
        {
            SplitterCancelEventHandler handler = this._SplitterMoving;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnSplitterMoved(SplitterEventArgs e)
        {
            SplitterEventHandler handler = this._SplitterMoved;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void AdjustContainerSize()
        {
            Form frm = this.FindForm();
            // Fitting is skipped while there is no parent form, or it is minimized or hidden,
            // because the display rectangle would then not reflect a usable size; OnLayout calls
            // this again on the next bounds change.
            if (frm == null || frm.WindowState == FormWindowState.Minimized || !frm.Visible)
                return;

            // Drawing is suppressed so the three property sets below and the layout they trigger
            // show as one update instead of intermediate states.
            Utils.SuppressDrawing(this);

            // Suspending the inner container's layout makes the location, width and height changes
            // lead to a single layout pass when ResumeLayout(true) is called.
            this._CompactContainer.SuspendLayout();
            Rectangle r = this.DisplayRectangle;
            this._CompactContainer.Location = r.Location;
            this._CompactContainer.Width = r.Width;
            this._CompactContainer.Height = r.Height;
            ((ICompactContent)this._CompactContainer).ResumeLayout(true);

            Utils.ResumeDrawing(this);
        }

        private void SplitStart(Point pt)
        {
            // The drag target is the innermost container under the press point, matching the test
            // OnMouseDown used before calling this.
            _SplitContainer = ((ICompactContainer)this).GetContainerAtPoint(pt);
            _SplitOffset = Point.Empty;
            _MaxSplitArea = Rectangle.Empty;
            if (_SplitContainer != null)
            {
                if (_SplitContainer.FirstPanel != null && _SplitContainer.SecondPanel != null)
                {
                    Rectangle rsplit = GetSplitterRect(_SplitContainer);

                    if (_SplitContainer.Direction == LayoutDirection.Horizontal)
                    {
                        // Example: a press at X 105 on a bar whose left edge is at 100 gives an
                        // offset of -5, so later mouse points are shifted back onto the bar's edge
                        // and the bar does not jump to the cursor.
                        _SplitOffset = new Point(-(pt.X - rsplit.X), 0);
                    }
                    else if (_SplitContainer.Direction == LayoutDirection.Vertical)
                    {
                        _SplitOffset = new Point(0, -(pt.Y - rsplit.Y));
                    }

                    Size minFirstSize = _SplitContainer.FirstPanel.MinimumSize;
                    Size minSecondSize = _SplitContainer.SecondPanel.MinimumSize;

                    // The lowest edge position leaves the first panel its minimum size; both axes
                    // are filled in, but SplitMove overwrites the cross-axis coordinate, so only
                    // the split axis matters.
                    _MaxSplitArea.X = _SplitContainer.Location.X + minFirstSize.Width;
                    _MaxSplitArea.Y = _SplitContainer.Location.Y + minFirstSize.Height;

                    // Example: container X 0, width 300, bar width 4, second panel minimum 60,
                    // first panel minimum 50 gives X 50 and width 186, so the edge may range from
                    // 50 to 236 and the second panel keeps at least 60.
                    _MaxSplitArea.Width = ((_SplitContainer.Location.X + _SplitContainer.Width) - rsplit.Width - minSecondSize.Width) - _MaxSplitArea.X;
                    _MaxSplitArea.Height = ((_SplitContainer.Location.Y + _SplitContainer.Height) - rsplit.Height - minSecondSize.Height) - _MaxSplitArea.Y;

                    _KeyMsgFilter.Active = true;

                    // The overlay is shown at once at the press point instead of waiting for the
                    // first mouse move.
                    SplitMove(pt);
                }
            }
        }

        private void SplitEnd(bool applyTransform)
        {
            // Used on mouse up; the point is the clamped position last stored by SplitMove.
            SplitEnd(_SplitterLocation, applyTransform);
        }

        private void SplitEnd(Point pt, bool applyTransform)
        {
            // The filter is turned off even when no drag is running, so Escape or a repeated call
            // never leaves it active.
            _KeyMsgFilter.Active = false;

            if (_SplitContainer != null)
            {
                // The overlay is only closed here if visible; the reference is dropped along with
                // it so the next drag creates a new form.
                if (_SplitterForm != null && _SplitterForm.Visible)
                {
                    _SplitterForm.Hide();
                    _SplitterForm.Close();
                    _SplitterForm = null;
                }

                if (applyTransform)
                {
                    Utils.SuppressDrawing(this);

                    // The point is clamped again because SplitEnd can be called with a point that
                    // did not pass through SplitMove.
                    if (pt.X < _MaxSplitArea.Left)
                        pt.X = _MaxSplitArea.Left;
                    else if (pt.X > _MaxSplitArea.Right)
                        pt.X = _MaxSplitArea.Right;
                    if (pt.Y < _MaxSplitArea.Top)
                        pt.Y = _MaxSplitArea.Top;
                    else if (pt.Y > _MaxSplitArea.Bottom)
                        pt.Y = _MaxSplitArea.Bottom;

                    if (_SplitContainer.Direction == LayoutDirection.Horizontal)
                    {
                        // Positive offset means the bar moved towards the first panel. Example:
                        // container X 0, first panel width 150 and an edge at 120 give offset 30,
                        // so the first panel shrinks to 120 and the second panel grows by 30 and
                        // moves 30 left.
                        int offset = (_SplitContainer.Location.X + _SplitContainer.FirstPanel.Width) - pt.X;

                        // A zero offset leaves the layout untouched and raises no SplitterMoved
                        // event.
                        if (offset != 0)
                        {
                            _SplitContainer.FirstPanel.SuspendLayout();
                            _SplitContainer.SecondPanel.SuspendLayout();

                            List<ICompactContainer> containersFirst = new List<ICompactContainer>();
                            // Collects the nested containers inside the first panel whose width
                            // must shrink along with it; iterating from the end resizes the
                            // containers added last before those added ahead of them.
                            GetContainersFirst(ref containersFirst, _SplitContainer.FirstPanel, _SplitContainer.Direction);
                            int i = containersFirst.Count;
                            while (--i > -1)
                            {
                                ICompactContainer cc = containersFirst[i];
                                cc.SuspendLayout();
                                // Content's OptimalSize is adjusted by the same amount so the
                                // content's preferred size follows the new split.
                                cc.Width -= offset;

                                if (cc.Content != null)
                                {
                                    Size size = cc.Content.OptimalSize;
                                    size.Width -= offset;
                                    cc.Content.OptimalSize = size;
                                }

                                ((ICompactContent)cc).ResumeLayout(false);
                            }

                            List<ICompactContainer> containersSecond = new List<ICompactContainer>();
                            // The second panel's nested containers are collected with the mirrored
                            // walk and grow by the same offset the first side lost.
                            GetContainersSecond(ref containersSecond, _SplitContainer.SecondPanel, _SplitContainer.Direction);
                            i = containersSecond.Count;
                            while (--i > -1)
                            {
                                ICompactContainer cc = containersSecond[i];
                                cc.SuspendLayout();
                                cc.Width += offset;

                                if (cc.Content != null)
                                {
                                    Size size = cc.Content.OptimalSize;
                                    size.Width += offset;
                                    cc.Content.OptimalSize = size;
                                }

                                ((ICompactContent)cc).ResumeLayout(false);
                            }

                            // The two panels are resized last; their ResumeLayout(true) calls are
                            // the first to request a layout pass, since every nested resume used
                            // false.
                            _SplitContainer.FirstPanel.Width -= offset;
                            _SplitContainer.SecondPanel.Width += offset;
                            // The second panel moves by the offset on the split axis and stays
                            // aligned with the container on the other axis.
                            _SplitContainer.SecondPanel.Location = new Point(_SplitContainer.SecondPanel.Location.X - offset, _SplitContainer.Location.Y);
                           
                            ((ICompactContent)_SplitContainer.FirstPanel).ResumeLayout(true);
                            ((ICompactContent)_SplitContainer.SecondPanel).ResumeLayout(true);

                            // The event carries the applied point and the splitter rectangle
                            // recomputed after the resize.
                            Rectangle orskt = GetSplitterRect(_SplitContainer);
                            SplitterEventArgs e = new SplitterEventArgs(pt.X, pt.Y, orskt.X, orskt.Y);

                            OnSplitterMoved(e);
                        }
                    }
                    else if (_SplitContainer.Direction == LayoutDirection.Vertical)
                    {
                        // Same arithmetic as the horizontal branch on the Y axis: a positive
                        // offset shrinks the first panel's height and grows the second panel's.
                        int offset = (_SplitContainer.Location.Y + _SplitContainer.FirstPanel.Height) - pt.Y;

                        if (offset != 0)
                        {
                            _SplitContainer.FirstPanel.SuspendLayout();
                            _SplitContainer.SecondPanel.SuspendLayout();

                            List<ICompactContainer> containersFirst = new List<ICompactContainer>();
                            GetContainersFirst(ref containersFirst, _SplitContainer.FirstPanel, _SplitContainer.Direction);
                            int i = containersFirst.Count;
                            while (--i > -1)
                            {
                                ICompactContainer cc = containersFirst[i];
                                cc.SuspendLayout();
                                cc.Height -= offset;

                                if (cc.Content != null)
                                {
                                    Size size = cc.Content.OptimalSize;
                                    size.Height -= offset;
                                    cc.Content.OptimalSize = size;
                                }

                                ((ICompactContent)cc).ResumeLayout(false);
                            }

                            List<ICompactContainer> containersSecond = new List<ICompactContainer>();
                            GetContainersSecond(ref containersSecond, _SplitContainer.SecondPanel, _SplitContainer.Direction);

                            i = containersSecond.Count;
                            while (--i > -1)
                            {
                                ICompactContainer cc = containersSecond[i];
                                cc.SuspendLayout();
                                cc.Height += offset;

                                if (cc.Content != null)
                                {
                                    Size size = cc.Content.OptimalSize;
                                    size.Height += offset;
                                    cc.Content.OptimalSize = size;
                                }

                                ((ICompactContent)cc).ResumeLayout(false);
                            }

                            _SplitContainer.FirstPanel.Height -= offset;
                            _SplitContainer.SecondPanel.Height += offset;
                            // The second panel moves up or down by the offset and keeps the
                            // container's X.
                            _SplitContainer.SecondPanel.Location = new Point(_SplitContainer.Location.X, _SplitContainer.SecondPanel.Location.Y - offset);

                            ((ICompactContent)_SplitContainer.FirstPanel).ResumeLayout(true);
                            ((ICompactContent)_SplitContainer.SecondPanel).ResumeLayout(true);

                            Rectangle orskt = GetSplitterRect(_SplitContainer);
                            SplitterEventArgs e = new SplitterEventArgs(pt.X, pt.Y, orskt.X, orskt.Y);

                            OnSplitterMoved(e);
                        }
                    }

                    Utils.ResumeDrawing(this);
                }

                // Clearing the drag fields here ends the drag for the mouse handlers; a cancelled
                // drag reaches this too, without resizing anything.
                _MaxSplitArea = Rectangle.Empty;
                _SplitOffset = Point.Empty;
                _SplitContainer = null;
            }
        }

        private void SplitMove(Point pt)
        {
            if (_SplitContainer != null)
            {
                // The overlay takes the size of the splitter's current rectangle, which does not
                // change during the drag.
                Rectangle bounds = GetSplitterRect(_SplitContainer);

                Point spt = pt;
                // Applying the grab offset turns the cursor point into the bar's leading edge.
                spt.Offset(_SplitOffset);

                // Snap to nearest ..
                if (ModifierKeys == Keys.Control)
                {
                    // Snapping happens only while Control alone is held; the threshold is the
                    // margin plus 10, and a candidate is used only if one is found closer than
                    // that.
                    int mindist = _SplitContainer.Margin + 10;
                    Point nspt = spt;
                    SnapNearestSplitter(_SplitContainer.RootContainer, spt, ref nspt, ref mindist, mindist);
                    if (mindist < _SplitContainer.Margin + 10)
                        spt = nspt;
                }

                // Clamping after snapping keeps a snapped position within the minimum panel sizes
                // as well.
                if (spt.X < _MaxSplitArea.Left)
                    spt.X = _MaxSplitArea.Left;
                else if (spt.X > _MaxSplitArea.Right)
                    spt.X = _MaxSplitArea.Right;
                if (spt.Y < _MaxSplitArea.Top)
                    spt.Y = _MaxSplitArea.Top;
                else if (spt.Y > _MaxSplitArea.Bottom)
                    spt.Y = _MaxSplitArea.Bottom;

                // The cross-axis coordinate is pinned to the container's location so the overlay
                // spans the container along the bar.
                if (_SplitContainer.Direction == LayoutDirection.Horizontal)
                {
                    Point prc = _SplitContainer.Location;
                    spt.Y = prc.Y;
                }
                else if (_SplitContainer.Direction == LayoutDirection.Vertical)
                {
                    spt.X = _SplitContainer.Location.X;
                }

                _SplitterLocation = spt;
                if (_SplitterForm == null)
                    _SplitterForm = new SplitterForm();
                // The overlay is a separate top-level form, so the client point is converted to
                // screen coordinates.
                _SplitterForm.DesktopLocation = this.PointToScreen(_SplitterLocation);

                _SplitterForm.Size = bounds.Size;
                if (!_SplitterForm.Visible)
                {
                    _SplitterForm.Show();
                }

                // Listeners get the raw mouse point and the splitter's current rectangle position,
                // not the clamped target.
                SplitterCancelEventArgs e = new SplitterCancelEventArgs(pt.X, pt.Y, bounds.X, bounds.Y);

                OnSplitterMoving(e);

                // Cancelling ends the drag with no resize, which also hides the overlay and clears
                // the drag state.
                if (e.Cancel)
                {
                    SplitEnd(Point.Empty, false);
                }
            }
        }

        /// <summary>
        /// Walks the whole tree from the root, so any splitter of the same direction can attract
        /// the dragged one, including the dragged container's own current position.
        /// </summary>
        private void SnapNearestSplitter(ICompactContainer cc, Point spt, ref Point nspt, ref int mindist, int dist)
        {
            if (cc != null)
            {
                if (_SplitContainer.Direction == cc.Direction)
                {
                    Rectangle brect = GetSplitterRect(cc);

                    if (_SplitContainer.Direction == LayoutDirection.Horizontal)
                    {
                        // Example with dist 14 and margin 4: a bar at 200..204 gives a band of
                        // 186..218 centred at 202; a divider at 195..199 is centred at 197,
                        // distance 5, so nspt.X becomes 200 and mindist drops to 5.
                        int bandStart = brect.Left - dist;
                        int bandEnd = brect.Right + dist;
                        int dividerStart = spt.X;
                        int dividerEnd = spt.X + _SplitContainer.Margin;

                        // Counts as overlap if either end of the divider lies in the band or the
                        // divider covers the band entirely.
                        if ((dividerStart >= bandStart && dividerStart <= bandEnd) ||
                            (dividerEnd >= bandStart && dividerEnd <= bandEnd) || (dividerStart <= bandStart && dividerEnd >= bandEnd))
                        {
                            int centreDistance = Math.Abs((bandStart + ((bandEnd - bandStart) / 2)) - (dividerStart + ((dividerEnd - dividerStart) / 2)));

                            // mindist is shared by reference across the recursion, so each match
                            // must beat the best one found so far, while the band width stays at
                            // the fixed dist.
                            if (centreDistance < mindist)
                            {
                                mindist = centreDistance;
                                // Only the split-axis coordinate of nspt is replaced; the other
                                // coordinate keeps the dragged value.
                                nspt.X = brect.X;
                            }
                        }
                    }
                    else if (_SplitContainer.Direction == LayoutDirection.Vertical)
                    {
                        int bandStart = brect.Top - dist;
                        int bandEnd = brect.Bottom + dist;
                        int dividerStart = spt.Y;
                        int dividerEnd = spt.Y + _SplitContainer.Margin;

                        if ((dividerStart >= bandStart && dividerStart <= bandEnd) ||
                            (dividerEnd >= bandStart && dividerEnd <= bandEnd) || (dividerStart <= bandStart && dividerEnd >= bandEnd))
                        {
                            int centreDistance = Math.Abs((bandStart + ((bandEnd - bandStart) / 2)) - (dividerStart + ((dividerEnd - dividerStart) / 2)));

                            if (centreDistance < mindist)
                            {
                                mindist = centreDistance;
                                nspt.Y = brect.Y;
                            }
                        }
                    }
                }

                // Both branches are searched even when this container's direction differs, since
                // nested containers of the dragged direction may lie below it.
                SnapNearestSplitter(cc.FirstPanel, spt, ref nspt, ref mindist, dist);
                SnapNearestSplitter(cc.SecondPanel, spt, ref nspt, ref mindist, dist);
            }
        }

        private Rectangle GetSplitterRect(ICompactContainer container)
        {
            // A splitter exists only for a non-empty container with both panels; any other case
            // gives Rectangle.Empty, which contains no point, so mouse tests never match it.
            if (container != null && container.IsEmpty(false) == false &&
                container.FirstPanel != null && container.SecondPanel != null)
            {
                int margin = container.Margin;

                if (container.Direction == LayoutDirection.Horizontal)
                {
                    // Example: first panel at X 10, width 150, margin 4, container at Y 0 and
                    // height 300 give a bar of 160,0,4,300 just after the first panel.
                    Point pt = container.FirstPanel.Location;
                    return new Rectangle(
                        pt.X + container.FirstPanel.Width,
                        container.Location.Y, margin, container.Height);
                }
                else if (container.Direction == LayoutDirection.Vertical)
                {
                    Point pt = container.Location;
                    return new Rectangle(
                        pt.X, container.FirstPanel.Location.Y + container.FirstPanel.Height,
                        container.Width, margin);
                }
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// Collects the containers inside a first panel that touch the moving bar. In a split of
        /// the same direction only the second child borders the bar; in a perpendicular split both
        /// children reach it. Children with content are added; empty ones are recursed into.
        /// </summary>
        private void GetContainersFirst(ref List<ICompactContainer> list, ICompactContainer container, LayoutDirection direction)
        {
            ICompactContainer child1 = container.FirstPanel;
            ICompactContainer child2 = container.SecondPanel;

            if (child1 != null && child2 != null)
            {
                if (container.Direction != direction)
                {
                    if (child1.Content != null)
                        list.Add(child1);
                    else
                        GetContainersFirst(ref list, child1, direction);
                }

                if (child2.Content != null)
                    list.Add(child2);
                else
                {
                    // An empty second child is added itself and its nested containers are also
                    // collected, placing it in the list before its descendants.
                    list.Add(child2);
                    GetContainersFirst(ref list, child2, direction);
                }
            }
        }

        /// <summary>
        /// Mirror of GetContainersFirst for the second panel: in a split of the same direction the
        /// first child borders the bar, and in a perpendicular split both children reach it.
        /// </summary>
        private void GetContainersSecond(ref List<ICompactContainer> list, ICompactContainer container, LayoutDirection direction)
        {
            ICompactContainer child1 = container.FirstPanel;
            ICompactContainer child2 = container.SecondPanel;

            if (child1 != null && child2 != null)
            {
                if (container.Direction != direction)
                {
                    if (child2.Content != null)
                        list.Add(child2);
                    else
                        GetContainersSecond(ref list, child2, direction);
                }

                if (child1.Content != null)
                    list.Add(child1);
                else
                {
                    list.Add(child1);
                    GetContainersSecond(ref list, child1, direction);
                }
            }
        }

        #endregion

        #endregion

        #region Classes

        /// <summary>
        /// Makes every Controls.Add and Controls.Remove also update the owner's layout tree, so the
        /// Control list and the tree hold the same content.
        /// </summary>
        protected class CompactControlCollection : ControlCollection
        {
            #region Constructors

            public CompactControlCollection(CompactContainerControl owner)
                : base(owner)
            {
            }

            #endregion

            #region Properties

            protected CompactContainerControl CompactContainer
            {
                get
                {
                    return this.Owner as CompactContainerControl;
                }
            }

            #endregion

            #region Methods

            public override void Add(Control value)
            {
                // Controls that are not ICompactContent are ignored and never reach the base
                // collection.
                if (value is ICompactContent)
                {
                    ICompactContent content = (ICompactContent)value;
                    ICompactContainer ccontainer = this.CompactContainer;

                    CompactPosition position = content.Position;
                    // Content without a usable position is put into the owner itself.
                    if (position == CompactPosition.None ||
                        position == CompactPosition.Invalid)
                    {
                        position = CompactPosition.Self;
                    }

                    // Content the tree already holds is added without another Put; otherwise it is
                    // added only if Put returns a container, so a failed Put leaves the collection
                    // unchanged.
                    if (ccontainer.ContainsContent(content) == true ||
                        ccontainer.Put(content, position) != null)
                    {
                        base.Add(value);
                    }
                }
            }

            public override void Remove(Control value)
            {
                if (value is ICompactContent)
                {
                    ICompactContent content = (ICompactContent)value;
                    ICompactContainer ccontainer = this.CompactContainer;

                    // The result of RemoveContent is not checked; the control leaves the
                    // collection either way.
                    ccontainer.RemoveContent(content);
                    base.Remove(value);
                }
            }

            #endregion
        }

        /// <summary>
        /// Semi-transparent black overlay that marks where the splitter will land during a drag; it
        /// is borderless, stays out of the taskbar and is placed by explicit desktop location.
        /// </summary>
        private class SplitterForm : Form
        {
            #region Constructors

            public SplitterForm()
            {
                ControlBox = false;
                FormBorderStyle = FormBorderStyle.None;
                MaximizeBox = false;
                MinimizeBox = false;
                ShowIcon = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                SizeGripStyle = SizeGripStyle.Hide;
                Visible = false;
                BackColor = Color.Black;
                Opacity = 0.55;
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.Selectable, false);
                SetStyle(ControlStyles.ResizeRedraw, false);
            }

            #endregion

            #region Properties

            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    cp.ExStyle = cp.ExStyle | 0x80;
                    return cp;
                }
            }

            /// <summary>
            /// The overlay is shown without taking activation, so the window that started the drag
            /// stays active.
            /// </summary>
            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }

            #endregion

            #region Methods

            protected override void WndProc(ref Message m)
            {
                // Hit-test queries are answered here with a fixed result instead of the default
                // handling.
                if (m.Msg == User32.WM_NCHITTEST)
                {
                    m.Result = (IntPtr)(-1);
                    return;
                }

                base.WndProc(ref m);
            }

            #endregion
        }

        #endregion
    }
}
