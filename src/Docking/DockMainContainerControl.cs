// Main view responsible for management of a collection
// of docking windows.
//
// In advanced usage, use DockContainerControl as the 
// base-class to provide similar functionality to the view.

using EvroVio.UI.Docking.Layout;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace EvroVio.UI.Docking
{
    /// <summary>
    /// Hosts a single DockTabView as a child control and hands tab additions and removals to it.
    /// The four Put methods each choose a CompactPosition and pass the control to the
    /// ICompactContainer Put method.
    /// </summary>
    [DesignerCategory("Code"), ToolboxItem(true)]
    public class DockMainContainerControl : DockContainerControl
    {
        /// <summary>
        /// Created once in the constructor and never reassigned in this class; the public TabView
        /// property exposes it only as its TabContainerView base type.
        /// </summary>
        private DockTabView _TabView;
        /// <summary>
        /// Provided so that static resource data could be placed inside it.
        /// </summary>
        public TabContainerView TabView { get { return _TabView; } }

        /// <summary>
        /// Creation.
        /// </summary>
        public DockMainContainerControl(): base()
        {
            _TabView = new DockTabView();
            // Adding the view to Controls makes it a child of this container, so it is laid out
            // and shown inside it.
            this.Controls.Add(_TabView);
        }

        /// <summary>
        /// Adds a tab to the docking panel.
        /// </summary>
        /// <param name="tab">Tab to add.</param>
        public void AddTab(ITab tab)
        {
            // Passes the tab straight to the tab view; this method does no null or duplicate
            // checks of its own.
            _TabView.AddTab(tab);
        }

        /// <summary>
        /// Tries to remove the tab from any docking window.
        /// </summary>
        public bool RemoveTab(ITab tab)
        {
            // The result is whatever the tab view's RemoveTab reports for this tab.
            return _TabView.RemoveTab(tab);
        }

        #region ICompactContainer
        public void PutLeft(ICompactContent control)
        {
            // Reading this as ICompactContainer makes FirstPanel, Direction and Put resolve
            // through that interface's members.
            ICompactContainer container = this;

            // Kept when there is no first panel, the split is not horizontal, or the first panel
            // holds no content.
            CompactPosition position = CompactPosition.Left;

            // The new control is placed relative to the left-side content only when the split
            // already runs horizontally.
            if ((container.FirstPanel != null) && (container.Direction == LayoutDirection.Horizontal))
            {
                if (container.FirstPanel.Content != null)
                {
                    // ToLeft derives a position to the left of where the existing first-panel
                    // content sits.
                    position = container.FirstPanel.Content.Position.ToLeft();
                }
            }

            container.Put(control, position);
        }

        /// <summary>
        /// Mirrors PutLeft, but reads the second panel and uses ToRight.
        /// </summary>
        public void PutRight(ICompactContent control)
        {
            ICompactContainer container = this;

            CompactPosition position = CompactPosition.Right;

            if ((container.SecondPanel != null) && (container.Direction == LayoutDirection.Horizontal))
            {
                if (container.SecondPanel.Content != null)
                {
                    position = container.SecondPanel.Content.Position.ToRight();
                }
            }

            container.Put(control, position);
        }

        /// <summary>
        /// Same pattern as PutLeft for vertical splits: it reads the first panel, needs Vertical
        /// direction and uses ToTop.
        /// </summary>
        public void PutTop(ICompactContent control)
        {
            ICompactContainer container = this;

            CompactPosition position = CompactPosition.Top;

            if ((container.FirstPanel != null) && (container.Direction == LayoutDirection.Vertical))
            {
                if (container.FirstPanel.Content != null)
                {
                    position = container.FirstPanel.Content.Position.ToTop();
                }
            }

            container.Put(control, position);
        }

        /// <summary>
        /// Vertical counterpart of PutRight: it reads the second panel and derives the position
        /// with ToBottom.
        /// </summary>
        public void PutBottom(ICompactContent control)
        {
            ICompactContainer container = this;

            CompactPosition position = CompactPosition.Bottom;

            if ((container.SecondPanel != null) && (container.Direction == LayoutDirection.Vertical))
            {
                if (container.SecondPanel.Content != null)
                {
                    position = container.SecondPanel.Content.Position.ToBottom();
                }
            }

            container.Put(control, position);
        }
        #endregion

        #region DockTabView
        /// <summary>
        /// Serialization surrogate for DockTabView that writes no data when saving and returns null
        /// when loading.
        /// </summary>
        protected class DockTabViewSurrogate : ISerializationSurrogate
        {
            #region ISerializationSurrogate Members

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                // Nothing is added to info, so none of the view's state reaches the serialized
                // stream.
                return;
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                // Returns null instead of building or filling a view from the stored data.
                return null;
            }

            #endregion
        }

        //spereated as a subclass to allow singular controls such as floating view to be implemented as subclasses
        protected class DockTabView : TabContainerView, ICompactContent
        {
            /// <summary>
            /// A static constructor runs once before the type is first used, so the surrogate is
            /// registered with the global selector for every streaming context state before any
            /// instance exists.
            /// </summary>
            static DockTabView()
            {
                EvroVio.Base.PersistDataManager.GlobalSelector.AddSurrogate(typeof(DockTabView), new StreamingContext(StreamingContextStates.All), new DockTabViewSurrogate());
            }

            private DockManager _DockManager;
            [Browsable(false), DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
            public DockManager DockManager
            {
                get
                {
                    // With no manager assigned, the getter falls back to DockManager.Active, so
                    // the manager it returns can change as the active one changes.
                    if (_DockManager == null)
                        return DockManager.Active;
                    return _DockManager;
                }
                set
                {
                    // Assigning the current value again changes nothing.
                    if (value != _DockManager)
                    {
                        _DockManager = value;
                    }
                }
            }

            /// <summary>
            /// Backing store for ICompactContent.OptimalSize; this class only stores it and never
            /// calculates it.
            /// </summary>
            private System.Drawing.Size _OptimalSize;

            public DockTabView()
            {
                // A null manager makes the DockManager getter use DockManager.Active.
                _DockManager = null;

                Cursor = Cursors.Default;
            }

            #region ICompactContent
            /// <summary>
            /// Container and Position are not cached; CompactLayoutUtils recomputes them from the
            /// control on every read.
            /// </summary>
            ICompactContainer ICompactContent.Container { get { return CompactLayoutUtils.GetContainerForControl(this); } }

            CompactPosition ICompactContent.Position { get { return CompactLayoutUtils.GetPositionForContent(this); } }

            /// <summary>
            /// This member and the ones after it pass the interface straight through to the
            /// control's own properties and layout methods.
            /// </summary>
            System.Drawing.Point ICompactContent.Location
            {
                get { return this.Location; }
                set { this.Location = value; }
            }

            System.Drawing.Size ICompactContent.Size
            {
                get { return this.Size; }
                set { this.Size = value; }
            }

            int ICompactContent.Width
            {
                get { return this.Width; }
                set { this.Width = value; }
            }

            int ICompactContent.Height
            {
                get { return this.Height; }
                set { this.Height = value; }
            }

            System.Drawing.Size ICompactContent.MinimumSize
            {
                get { return this.MinimumSize; }
                set { this.MinimumSize = value; }
            }

            System.Drawing.Size ICompactContent.OptimalSize
            {
                get { return _OptimalSize; }
                set { _OptimalSize = value; }
            }

            string ICompactContent.Name
            {
                get { return this.Name; }
                set { this.Name = value; }
            }

            void ICompactContent.SuspendLayout()
            {
                this.SuspendLayout();
            }

            void ICompactContent.ResumeLayout()
            {
                this.ResumeLayout();
            }

            /// <summary>
            /// Passes the flag on; true makes any pending layout run right away.
            /// </summary>
            void ICompactContent.ResumeLayout(bool b)
            {
                this.ResumeLayout(b);
            }
            #endregion
        }
        #endregion
    }
}
