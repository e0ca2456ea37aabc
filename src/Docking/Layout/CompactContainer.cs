using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvroVio.UI.Docking.Layout
{
    /// <summary>
    /// A node in a binary split tree: it either holds one content directly or two child panels laid
    /// out along Direction, never both once content has been migrated.
    /// </summary>
    public class CompactContainer : ICompactContainer, ICompactContent
    {
        private static int _DefaultMargin = 4;

        public static int DefaultMargin
        {
            get { return _DefaultMargin; }
        }

        #region Fields and Properties

        private ICompactContainer _Container;
        private CompactContainer _FirstPanel;
        private CompactContainer _SecondPanel;
        private LayoutDirection _Direction;
        private Size _Size;
        private int _Margin;
        private Point _Location;
        private ICompactContent _Content;
        private int _SuspendLayout;

        #endregion

        #region Events

        #region ContentChanged Event

        public event ContentEventHandler ContentChanged
        {
            add { _ContentChanged += value; }
            remove { _ContentChanged -= value; }
        }
        private event ContentEventHandler _ContentChanged;

        #endregion
        #region MarginChanged Event

        public event EventHandler MarginChanged
        {
            add { _MarginChanged += value; }
            remove { _MarginChanged -= value; }
        }
        private event EventHandler _MarginChanged;

        #endregion

        #endregion

        #region ICompactContainer Members

        #region Container

        /// <summary>
        /// Walks Container links to the top; a container with no parent is its own root.
        /// </summary>
        public ICompactContainer RootContainer
        {
            get
            {
                if (_Container == null)
                    return this;
                ICompactContainer parent = _Container;
                while( parent.Container != null)
                    parent = parent.Container;
                return parent;
            }
        }
        public ICompactContainer Container
        {
            get { return _Container; }
        }
        public CompactPosition Position
        {
            get { return CompactLayoutUtils.GetPositionForContent(this); }
        }

#endregion

        #region Panels/Directions

        public LayoutDirection Direction
        {
            get { return _Direction; }
        }
        public ICompactContainer FirstPanel
        {
            get { return _FirstPanel; }
        }
        public ICompactContainer SecondPanel
        {
            get { return _SecondPanel; }
        }

        #endregion

        #region Geometry Members

        public Point Location
        {
            get { return _Location; }
            set
            {
                if (_Location != value)
                {
                    _Location = value;
                }
            }
        }
        public int Width
        {
            get { return _Size.Width; }
            set
            {
                if (_Size.Width != value)
                {
                    _Size.Width = value;
                    PerformLayout(this, "Bounds");
                }
            }
        }
        public int Height
        {
            get { return _Size.Height; }
            set
            {
                if (_Size.Height != value)
                {
                    _Size.Height = value;
                    PerformLayout(this, "Bounds");
                }
            }
        }
        /// <summary>
        /// Setters on Width, Height and Size relayout; PerformLayout writes children's _Size and
        /// _Location directly to avoid recursive layout from inside itself.
        /// </summary>
        public virtual Size Size
        {
            get { return _Size; }
            set
            {
                if (_Size != value)
                {
                    _Size = value;
                    PerformLayout(this, "Bounds");
                }
            }
        }
        /// <summary>
        /// For a split, the sizes add along Direction and take the larger across it. Example,
        /// horizontal: 100x50 and 80x70 with margin 4 give 184x70.
        /// </summary>
        public virtual Size MinimumSize
        {
            get
            {
                if (!IsEmpty())
                {
                    if (_FirstPanel != null && _SecondPanel != null)
                    {
                        Size firstSize = _FirstPanel.MinimumSize;
                        Size secondSize = _SecondPanel.MinimumSize;
                        int margin = Margin;
                        // If either side has a zero dimension the margin is dropped, so an empty
                        // panel takes no gap.
                        if (firstSize.Width == 0 || firstSize.Height == 0 ||
                            secondSize.Width == 0 || secondSize.Height == 0)
                            margin = 0;
                        if (_Direction == LayoutDirection.Horizontal)
                        {
                            firstSize.Width += secondSize.Width + margin;
                            if (secondSize.Height > firstSize.Height)
                                firstSize.Height = secondSize.Height;
                        }
                        else if (_Direction == LayoutDirection.Vertical)
                        {
                            firstSize.Height += secondSize.Height + margin;
                            if (secondSize.Width > firstSize.Width)
                                firstSize.Width = secondSize.Width;
                        }
                        return firstSize;
                    }
                    else if (_Content != null)
                    {
                        return _Content.MinimumSize;
                    }
                }
                return Size.Empty;
            }
            // Minimum size is always derived from children or content, so assignments are ignored.
            set
            {
                // do nothing here
            }
        }
        /// <summary>
        /// Combined the same way as MinimumSize, using the children's optimal sizes.
        /// </summary>
        public virtual Size OptimalSize
        {
            get
            {
                if (!IsEmpty())
                {
                    if (_FirstPanel != null && _SecondPanel != null)
                    {
                        Size firstSize = _FirstPanel.OptimalSize;
                        Size secondSize = _SecondPanel.OptimalSize;
                        int margin = Margin;
                        if (firstSize.Width == 0 || firstSize.Height == 0 ||
                            secondSize.Width == 0 || secondSize.Height == 0)
                            margin = 0;
                        if (_Direction == LayoutDirection.Horizontal)
                        {
                            firstSize.Width += secondSize.Width + margin;
                            if (secondSize.Height > firstSize.Height)
                                firstSize.Height = secondSize.Height;
                        }
                        else if (_Direction == LayoutDirection.Vertical)
                        {
                            firstSize.Height += secondSize.Height + margin;
                            if (secondSize.Width > firstSize.Width)
                                firstSize.Width = secondSize.Width;
                        }
                        return firstSize;
                    }
                    else if (_Content != null)
                    {
                        return _Content.OptimalSize;
                    }
                }
                return Size.Empty;
            }
            set
            {
                // do nothing here
            }
        }

        #endregion

        public string Name
        {
            get { return String.Empty; }
            set
            {
                // do nothing here
            }
        }

        #region Margin

        /// <summary>
        /// Every node reads and writes the root's margin, so the whole tree shares one value and
        /// only the root raises MarginChanged.
        /// </summary>
        public virtual int Margin
        {
            get
            {
                // delegate to the root container...
                ICompactContainer rootContainer = RootContainer;
                if (rootContainer != null && rootContainer != (ICompactContainer)this)
                    return rootContainer.Margin;
                return _Margin;
            }
            set
            {
                // delegate to the root container...
                ICompactContainer rootContainer = RootContainer;
                if (rootContainer != null && rootContainer != (ICompactContainer)this)
                {
                    rootContainer.Margin = value;
                    return;
                }
                if (_Margin != value)
                {
                    _Margin = value;
                    PerformLayout(this, "Margin");
                    OnMarginChanged(EventArgs.Empty);
                }
            }
        }

        #endregion
        #region Content

        public ICompactContent Content
        {
            get { return _Content; }
            set
            {
                if (_Content != value)
                    Put(value, CompactPosition.Self);
            }
        }

        #endregion

        #endregion

        #region Constructors

        public CompactContainer()
            : this(null)
        {
        }
        protected CompactContainer(ICompactContainer container)
        {
            _Container = container;
            _FirstPanel = null;
            _SecondPanel = null;
            _Direction = LayoutDirection.None;
            _Margin = DefaultMargin;
            _Content = null;
            _SuspendLayout = 0;
        }

        #endregion

        #region Utility Methods

        public bool IsEmpty()
        {
            return IsEmpty(false);
        }
        /// <summary>
        /// A container counts as empty when it has no content and every child panel is empty or
        /// absent, so a split tree of empty leaves is empty.
        /// </summary>
        public virtual bool IsEmpty(bool strict)
        {
            return
                (_Content == null &&
                 (_FirstPanel == null || _FirstPanel.IsEmpty(strict)) &&
                 (_SecondPanel == null || _SecondPanel.IsEmpty(strict)));
        }
        /// <summary>
        /// Empty containers never report a hit, so hit testing skips unused panels.
        /// </summary>
        public bool ContainsPoint(Point pt)
        {
            if (!IsEmpty())
            {
                Rectangle rectBounds = new Rectangle(_Location.X, _Location.Y, Width, Height);
                return rectBounds.Contains(pt);
            }
            return false;
        }
        public virtual bool ContainsContent(ICompactContent content)
        {
            if (content == null)
                return false;
            if (content == _Content || content == _FirstPanel || content == _SecondPanel)
                return true;
            if (_FirstPanel != null && _FirstPanel.ContainsContent(content))
                return true;
            if (_SecondPanel != null && _SecondPanel.ContainsContent(content))
                return true;
            return false;
        }
        public virtual ICompactContainer GetContainer(ICompactContent content)
        {
            if (content == null)
                return null;
            if (content == _Content || content == _FirstPanel || content == _SecondPanel)
                return this;
            if (_FirstPanel != null)
            {
                ICompactContainer firstContainer = _FirstPanel.GetContainer(content);
                if (firstContainer != null)
                    return firstContainer;
            }
            if (_SecondPanel != null)
            {
                ICompactContainer secondContainer = _SecondPanel.GetContainer(content);
                if (secondContainer != null)
                    return secondContainer;
            }
            return null;
        }
        /// <summary>
        /// Returns the deepest container under the point, checking the first panel before the
        /// second; null when the point is outside this container.
        /// </summary>
        public ICompactContainer GetContainerAtPoint(Point pt)
        {
            if (ContainsPoint(pt))
            {
                if (_FirstPanel != null && _FirstPanel.ContainsPoint(pt))
                    return _FirstPanel.GetContainerAtPoint(pt);
                else if (_SecondPanel != null && _SecondPanel.ContainsPoint(pt))
                    return _SecondPanel.GetContainerAtPoint(pt);
                return this;
            }
            return null;
        }

        #endregion

        #region IContentContainer Members

        /// <summary>
        /// Calls nest; layout runs again only when the count returns to zero.
        /// </summary>
        public void SuspendLayout()
        {
            _SuspendLayout++;
        }
        public void ResumeLayout()
        {
            ResumeLayout(true);
        }
        /// <summary>
        /// Extra resumes with the count already at zero are ignored, so the counter never goes
        /// negative.
        /// </summary>
        public void ResumeLayout(bool performLayout)
        {
            if (_SuspendLayout > 0)
            {
                _SuspendLayout--;
                if (_SuspendLayout == 0)
                {
                    if (performLayout)
                        PerformLayout(null, null);
                }
            }
        }
        /// <summary>
        /// Both arguments are ignored; layout always runs from this node's current size downward.
        /// </summary>
        public void PerformLayout(ICompactContainer container, string propertyName)
        {
            if (_SuspendLayout > 0)
                return;
            if (!IsEmpty())
            {
                // check minimum size...
                int width = Width;
                int height = Height;
                int margin = Margin;
                Size minSize = MinimumSize;
                // When smaller than the minimum, a child hands the work to its parent, and the
                // root grows itself. Assigning Size re-enters PerformLayout with the larger size.
                if (minSize.Width > width || minSize.Height > height)
                { // see if we have a parent we can resize...
                    ICompactContainer parent = Container;
                    if (parent != null)
                    {
                        parent.PerformLayout(null, null);
                        return;
                    }
                    else
                    { // it's the root container... resize it without auto-performing layout
                        Size newSize = Size;
                        if (minSize.Width > width)
                        {
                            width = minSize.Width;
                            newSize.Width = width;
                        }
                        if (minSize.Height > height)
                        {
                            height = minSize.Height;
                            newSize.Height = height;
                        }
                        Size = newSize;
                        return;
                    }
                }
                // if we got here, we can just layout based on size...
                if (_FirstPanel != null && _SecondPanel != null)
                {
                    bool firstEmpty = _FirstPanel.IsEmpty();
                    bool secondEmpty = _SecondPanel.IsEmpty();
                    if (!firstEmpty && !secondEmpty)
                    {
                        LayoutDirection direction = Direction;

                        // The first panel always starts at this container's origin; the second is
                        // placed after it plus the margin.
                        _FirstPanel._Location = _Location;

                        int total = width;
                        int size1 = _FirstPanel.Width;
                        int size2 = _SecondPanel.Width;
                        int min1 = _FirstPanel.MinimumSize.Width;
                        int min2 = _SecondPanel.MinimumSize.Width;
                        int opt1 = _FirstPanel.OptimalSize.Width;
                        int opt2 = _SecondPanel.OptimalSize.Width;
                        bool layout = false;
                        if (direction == LayoutDirection.Vertical)
                        {
                            total = height;
                            size1 = _FirstPanel.Height;
                            size2 = _SecondPanel.Height;
                            min1 = _FirstPanel.MinimumSize.Height;
                            min2 = _SecondPanel.MinimumSize.Height;
                            opt1 = _FirstPanel.OptimalSize.Height;
                            opt2 = _SecondPanel.OptimalSize.Height;
                        }
                        switch (direction)
                        {
                            case LayoutDirection.Horizontal:
                            case LayoutDirection.Vertical:
                                {
                                    // redistribute allocated sizes for min and opt...
                                    opt1 = (opt1 > min1 ? opt1 : min1);
                                    opt2 = (opt2 > min2 ? opt2 : min2);
                                    size1 = (size1 > opt1 ? size1 : opt1);
                                    size2 = (size2 > opt2 ? size2 : opt2);
                                    // trim...
                                    int available = total - (size1 + margin + size2);
                                    // apply it by percentage...
                                    double percentage = 0.5;
                                    if (opt1 > 0 || opt2 > 0)
                                    {
                                        // The leftover is split in proportion to the optimal
                                        // sizes. Example: opt 100 and 300, available 40 gives 10
                                        // and 30. With both zero it is split evenly.
                                        percentage = (double)opt1 / (opt1 + opt2);
                                        if (percentage > -0.0001 && percentage < 0.0001)
                                            percentage = 0.0;
                                    }
                                    int newAvailable1 = (int)(available * percentage);
                                    // The second side takes the remainder, so truncation never
                                    // loses a pixel.
                                    int newAvailable2 = available - newAvailable1;
                                    size1 += newAvailable1;
                                    size2 += newAvailable2;
                                    // Only one side is pushed back to its minimum; the other gives
                                    // up the difference, and can drop below its own minimum when
                                    // space is short.
                                    if (size1 < min1)
                                    {
                                        size2 -= min1 - size1;
                                        size1 = min1;
                                    }
                                    else if (size2 < min2)
                                    {
                                        size1 -= min2 - size2;
                                        size2 = min2;
                                    }
                                    // mark layout...
                                    layout = true;
                                    break;
                                }
                            // A split with no direction leaves the panels where they are, but they
                            // are still laid out below.
                            case LayoutDirection.None:
                                layout = false;
                                break;
                        }
                        if (layout)
                        {
                            if (direction == LayoutDirection.Horizontal)
                            {
                                _FirstPanel._Size = new Size(size1, height);
                                _SecondPanel._Location = new Point(
                                    _FirstPanel.Location.X + size1 + margin, _FirstPanel.Location.Y);
                                _SecondPanel._Size = new Size(size2, height);
                            }
                            else if (direction == LayoutDirection.Vertical)
                            {
                                _FirstPanel._Size = new Size(width, size1);
                                _SecondPanel._Location = new Point(
                                    _FirstPanel.Location.X, _FirstPanel.Location.Y + size1 + margin);
                                _SecondPanel._Size = new Size(width, size2);
                            }
                        }
                    }
                    else if (firstEmpty)
                    {
                        _SecondPanel._Location = Location;
                        _SecondPanel._Size = new Size(width, height);
                    }
                    else if (secondEmpty)
                    {
                        _FirstPanel._Location = Location;
                        _FirstPanel._Size = new Size(width, height);
                    }
                    if (!firstEmpty)
                        _FirstPanel.PerformLayout(null, null);
                    if (!secondEmpty)
                        _SecondPanel.PerformLayout(null, null);
                }
                else if (_Content != null)
                {
                    Rectangle newBounds = GetContentArea();
                    Point contentLocation = _Content.Location;
                    Point newLocation = newBounds.Location;
                    // When the content moves left or up it is moved before it is resized,
                    // otherwise resized before moved, so it never spans outside both old and new
                    // areas.
                    if (newLocation.X < contentLocation.X || newLocation.Y < contentLocation.Y)
                    { // resizing reduction first...
                        _Content.Location = newBounds.Location;
                        _Content.Size = newBounds.Size;
                    }
                    else
                    { // resizing growth first...
                        _Content.Size = newBounds.Size;
                        _Content.Location = newBounds.Location;
                    }
                }
            }
        }

        /// <summary>
        /// Each call uses the low two bits of the position value and one level, then passes the
        /// shifted position down. Bit 2 selects vertical; bit 1 selects the second panel. Level -1
        /// means this node itself.
        /// </summary>
        public virtual ICompactContainer Put(ICompactContent content, CompactPosition position)
        {
            int level = position.Level;
            ulong pos = position.Value & 3UL;
            LayoutDirection newDirection = (((pos & 2UL) == 2UL) ?
                LayoutDirection.Vertical : LayoutDirection.Horizontal);
            bool order = ((pos & 1UL) == 1UL);
            // position is a struct copy, so consuming a level here does not affect the caller's
            // value.
            position.Level--;
            position.Value >>= 2;
            if (content == null || IsValidContent(ref content))
            {
                switch (level)
                {
                    case -1: // explicit self...
                        // Self only works on a leaf; on a split node it falls through and returns
                        // null.
                        if (_FirstPanel == null && _SecondPanel == null)
                        {
                            ICompactContent oldContent = _Content;
                            _Content = content;
                            // Assigning null to an empty leaf counts as an add because oldContent
                            // is null.
                            if (_Content == null && oldContent != null)
                            {
                                // layout...
                                PerformLayout(this, "Content");
                                // fire change event...
                                OnContentChangedInternal(ContentChangedReason.ContentRemoved, oldContent);
                            }
                            else if (oldContent == null)
                            {
                                // layout...
                                PerformLayout(this, "Content");
                                // fire change event...
                                OnContentChangedInternal(ContentChangedReason.ContentAdded, oldContent);
                            }
                            else
                            {
                                // layout...
                                PerformLayout(this, "Content");
                                // fire change event...
                                OnContentChangedInternal(ContentChangedReason.ContentReplaced, oldContent);
                            }
                            return this;
                        }
                        break;
                    case 0: // explicit self/default...
                    default: // within...
                        {
                            // create containers...
                            if (_FirstPanel == null && _SecondPanel == null)
                            {
                                _Direction = newDirection;
                                if (order)
                                {
                                    _FirstPanel = CreateInternalContainer();
                                    _SecondPanel = CreateInternalContainer();
                                }
                                else
                                {
                                    _SecondPanel = CreateInternalContainer();
                                    _FirstPanel = CreateInternalContainer();
                                }
                            }
                            // see if we need to migrate content...
                            if (_Content != null)
                            {
                                ICompactContent content1 = _Content;
                                _Content = null;
                                switch (pos)
                                {
                                    case 0: // POS_TOP
                                        _Direction = LayoutDirection.Horizontal;
                                        _SecondPanel.Content = content1;
                                        _FirstPanel.Put(content, position);
                                        return _FirstPanel;
                                    case 1: // POS_RIGHT
                                        _Direction = LayoutDirection.Horizontal;
                                        _FirstPanel.Content = content1;
                                        _SecondPanel.Put(content, position);
                                        return _SecondPanel;
                                    case 2: // POS_BOTTOM
                                        _Direction = LayoutDirection.Vertical;
                                        _SecondPanel.Content = content1;
                                        _FirstPanel.Put(content, position);
                                        return _FirstPanel;
                                    case 3: // POS_LEFT
                                        _Direction = LayoutDirection.Vertical;
                                        _FirstPanel.Content = content1;
                                        _SecondPanel.Put(content, position);
                                        return _SecondPanel;
                                }
                                return null;
                            }
                            // layout circumstances...
                            CompactContainer panelForNewRelativeContent = null;
                            switch (pos)
                            {
                                case 0:
                                case 2: // POS_TOP, POS_BOTTOM
                                    panelForNewRelativeContent = _FirstPanel;
                                    break;
                                case 1:
                                case 3: // POS_RIGHT, POS_LEFT
                                    panelForNewRelativeContent = _SecondPanel;
                                    break;
                            }
                            // At level 0 on a split, the existing pair is kept as one side and the
                            // new content goes to a fresh panel on the other side, unless a
                            // matching-direction empty leaf can take it directly.
                            if (level == 0)
                            {
                                if (newDirection == _Direction &&
                                    panelForNewRelativeContent._FirstPanel == null &&
                                    panelForNewRelativeContent._SecondPanel == null)
                                {
                                    return panelForNewRelativeContent.Put(content, position);
                                }
                                switch (pos)
                                {
                                    case 0:
                                    case 2: // POS_TOP, POS_BOTTOM
                                        {
                                            CompactContainer preservedPanel = this.CreateInternalContainer();
                                            preservedPanel._Direction = _Direction;
                                            preservedPanel._FirstPanel = _FirstPanel;
                                            preservedPanel._SecondPanel = _SecondPanel;
                                            // The moved children get preservedPanel as their
                                            // parent so root and margin lookups still work.
                                            preservedPanel._FirstPanel._Container = preservedPanel;
                                            preservedPanel._SecondPanel._Container = preservedPanel;
                                            // The preserved panel starts with the size of the
                                            // panel it replaces, which gives the first layout a
                                            // starting size.
                                            preservedPanel._Size = _SecondPanel._Size;
                                            _Direction = newDirection;
                                            _SecondPanel = preservedPanel;
                                            _FirstPanel = CreateInternalContainer();
                                            _FirstPanel.Put(content, position);
                                            return _FirstPanel;
                                        }
                                    case 1:
                                    case 3: // POS_RIGHT, POS_LEFT
                                        {
                                            CompactContainer preservedPanel = this.CreateInternalContainer();
                                            preservedPanel._Direction = _Direction;
                                            preservedPanel._FirstPanel = _FirstPanel;
                                            preservedPanel._SecondPanel = _SecondPanel;
                                            preservedPanel._FirstPanel._Container = preservedPanel;
                                            preservedPanel._SecondPanel._Container = preservedPanel;
                                            preservedPanel._Size = _FirstPanel._Size;
                                            _Direction = newDirection;
                                            _FirstPanel = preservedPanel;
                                            _SecondPanel = CreateInternalContainer();
                                            _SecondPanel.Put(content, position);
                                            return _SecondPanel;
                                        }
                                }
                            }
                            else if (level > 0)
                            {
                                switch (pos)
                                {
                                    case 0:
                                    case 2: // POS_TOP, POS_BOTTOM
                                        return _FirstPanel.Put(content, position);
                                    case 1:
                                    case 3: // POS_RIGHT, POS_LEFT
                                        return _SecondPanel.Put(content, position);
                                }
                            }
                            // error...
                            break;
                        }
                }
            }
            return null;
        }

        /// <summary>
        /// Removing content does not collapse the split; the emptied panel stays and layout skips
        /// it because it is empty.
        /// </summary>
        public virtual bool RemoveContent(ICompactContent content)
        {
            if (content != null && IsValidContent(ref content))
            {
                if (content == _Content)
                {
                    _Content = null;
                    OnContentChangedInternal(ContentChangedReason.ContentRemoved, content);
                    return true;
                }
                else if (_FirstPanel != null && _FirstPanel.RemoveContent(content))
                    return true;
                else if (_SecondPanel != null && _SecondPanel.RemoveContent(content))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The first match in depth order is replaced, searching this node, then the first subtree,
        /// then the second.
        /// </summary>
        public virtual bool ReplaceContent(ICompactContent content, ICompactContent newContent)
        {
            if (content != null && IsValidContent(ref content) && IsValidContent(ref newContent))
            {
                if (content == _Content)
                {
                    _Content = newContent;
                    OnContentChangedInternal(ContentChangedReason.ContentReplacedExplicit, content);
                    return true;
                }
                else if (_FirstPanel != null && _FirstPanel.ReplaceContent(content, newContent))
                    return true;
                else if (_SecondPanel != null && _SecondPanel.ReplaceContent(content, newContent))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// An override can reject content or swap the reference, because it is passed by ref.
        /// </summary>
        public virtual bool IsValidContent(ref ICompactContent content)
        {
            return true;
        }
        public void NotifyContentChanged(ContentEventArgs e)
        {
            OnContentChanged(e);
        }

        #endregion
        #region Event Notification (private and protected) Methods

        /// <summary>
        /// Overrides must return a container whose parent is this node so that root lookup and
        /// notification reach it.
        /// </summary>
        protected virtual CompactContainer CreateInternalContainer()
        {
            return new CompactContainer(this);
        }
        /// <summary>
        /// True when this node or any CompactContainer ancestor is suspended.
        /// </summary>
        protected bool IsLayoutSuspended()
        {
            if (_SuspendLayout > 0)
                return true;
            ICompactContainer parent = Container;
            return (parent != null && parent is CompactContainer && ((CompactContainer)parent).IsLayoutSuspended());
        }
        protected virtual Rectangle GetContentArea()
        {
            return new Rectangle(_Location.X, _Location.Y, Width, Height);
        }
        /// <summary>
        /// The event is raised at every level on the way up, then passed to the parent, so the root
        /// receives every change.
        /// </summary>
        protected virtual void OnContentChanged(ContentEventArgs e)
        {
            // first I fire the event hops up the tree level by level...
            if (_ContentChanged != null)
                _ContentChanged(this, e);
            // now, I check and see if I need to do anything within myself...
            // check what container the action happened at...
            ICompactContainer container = e.FiringContainer;
            // a handler of mine may have asked me to skip my layout pass (SuppressLayout)...
            if (container == (ICompactContainer)this && !e.SuppressLayout)
            {
                // check if we're removing content (newContent == null / not empty)...
                if (e.NewContent == null)
                {
                    // find the next parent that is not empty for layout...
                    ICompactContainer parent = this;
                    // After a removal, layout runs from the nearest non-empty ancestor so freed
                    // space goes to siblings.
                    while (parent != null && parent.IsEmpty(false))
                        parent = parent.Container;
                    if (parent == null)
                        parent = RootContainer;
                    if (parent != (ICompactContainer)this)
                        parent.PerformLayout(null, null);
                }
                else if (e.Reason == ContentChangedReason.ContentAdded)
                {
                    // this is a hack to allow to tabhost to show up in the right size...
                    ICompactContainer parent = Container;
                    if (parent != null)
                    {
                        ICompactContent newContent = e.NewContent;
                        ICompactContainer sibling = null;
                        int preferredLevel = 0;
                        int pw = parent.Width; int ph = parent.Height; int pm = parent.Margin;
                        if (this == parent.FirstPanel)
                            sibling = parent.SecondPanel;
                        else if (this == parent.SecondPanel)
                            sibling = parent.FirstPanel;
                        if (sibling != null)
                        {
                            preferredLevel = CompactLayoutUtils.GetMaximumLevel(sibling, parent.Direction) + 1;
                            if (preferredLevel < 0)
                                preferredLevel = 0;
                        }
                        // The new panel takes an even share based on how deep the sibling nests.
                        // Example: parent 404 wide, margin 4, sibling level 0 gives preferred
                        // level 1, so (404-4)/3 = 133.
                        pw = (pw - pm) / (preferredLevel + 2);
                        ph = (ph - pm) / (preferredLevel + 2);
                        Size newSize = new Size(pw, ph);
                        int startWidth = newContent.Width;
                        int startHeight = newContent.Height;
                        this._Size = newSize;
                        // The sibling is resized while suspended and resumed without layout, so
                        // only the later parent layout places it.
                        sibling.SuspendLayout();
                        sibling.Size = Size.Subtract(parent.Size, newSize);
                        ((ICompactContent)sibling).ResumeLayout(false);
                    }

                }
            }
            else if (container != null)
            { // only perform layout if the container isn't mine...
                if (container == _FirstPanel || container == _SecondPanel)
                {
                    if (e.Reason == ContentChangedReason.ContentAdded ||
                        (e.Reason == ContentChangedReason.LayoutChanged && e.Content == null))
                    {
                        // Sizes are adjusted only when both children are leaves holding content;
                        // otherwise a plain layout follows.
                        if (this._FirstPanel._Content != null && this._SecondPanel._Content != null)
                        {
							ICompactContent newContent = e.NewContent;
							int width = this.Width;
							int height = this.Height;
							int margin = this.Margin;
							if (_Direction == LayoutDirection.Horizontal)
							{
								int newSize = newContent.Width;
								int newMin = newContent.MinimumSize.Width;
								int available = width - newSize;
								// The new content's current size is kept when it exceeds its
								// minimum and the other side still fits its minimum plus the
								// margin.
								if (newSize > newMin)
								{
									if (this._FirstPanel._Content == newContent)
									{
										int secondMin = this._SecondPanel.MinimumSize.Width;
										if (available >= secondMin + margin)
										{
											this._FirstPanel._Size.Width = newSize;
											this._SecondPanel._Size.Width = available - margin;
										}
									}
									else if (this._SecondPanel._Content == newContent)
									{
										int firstMin = this._FirstPanel.MinimumSize.Width;
										if (available >= firstMin + margin)
										{
											this._FirstPanel._Size.Width = available - margin;
											this._SecondPanel._Size.Width = newSize;
										}
									}
								}
							}
							else if (_Direction == LayoutDirection.Vertical)
							{
								int newSize = newContent.Height;
								int newMin = newContent.MinimumSize.Height;
								int available = height - newSize;
								if (newSize > newMin)
								{
									if (this._FirstPanel._Content == newContent)
									{
										int secondMin = this._SecondPanel.MinimumSize.Height;
										if (available >= secondMin + margin)
										{
											this._FirstPanel._Size.Height = newSize;
											this._SecondPanel._Size.Height = available - margin;
										}
									}
									else if (this._SecondPanel._Content == newContent)
									{
										int firstMin = this._FirstPanel.MinimumSize.Height;
										if (available >= firstMin + margin)
										{
											this._FirstPanel._Size.Height = available - margin;
											this._SecondPanel._Size.Height = newSize;
										}
									}
								}
							}
                        }
                        PerformLayout(null, null);
                    }
                }
            }
            // finally, I notify my parent (if any)...
            ICompactContainer temp = Container;
            if (temp != null)
                temp.NotifyContentChanged(e);
        }
        protected virtual void OnMarginChanged(EventArgs e)
        {
            if (_MarginChanged != null)
                _MarginChanged(this, e);
        }

        #endregion
        #region Utility Methods

        private void OnContentChangedInternal(ContentChangedReason reason, ICompactContent content)
        {
            ContentEventArgs args = new ContentEventArgs(reason, this, content, _Content);
            OnContentChanged(args);
        }

        #endregion
    }
}
