/*
 * Windows Forms designer support for a DockContainerControl. Initialize keeps a reference to the
 * control, turns the grid off and subscribes to selection and component-removal events, and
 * Dispose unsubscribes from them. ActionLists builds a smart-tag list once. Each of its four
 * commands creates a DockControl through the designer host, sets its DockPosition to one side and
 * adds it to the container. That work runs inside a designer transaction with change
 * notifications, so undo and code serialization record it. The designer refuses to parent dropped
 * controls and reports the container's children as associated components. It also claims mouse
 * hits over compact sub-containers so the control handles them at design time.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using EvroVio.UI.Docking.Layout;

namespace EvroVio.UI.Design
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DockContainerDesigner : ParentControlDesigner
    {
        /// <summary>
        /// Smart-tag commands for a dock container. Each public Add…Panel method is bound by its
        /// name string through DesignerActionMethodItem, so renaming a method breaks its menu
        /// entry.
        /// </summary>
        private class DockContainerActionList : DesignerActionList
        {
            /// <summary>
            /// Null when the component is not a DockContainerControl.
            /// </summary>
            private EvroVio.UI.Docking.DockContainerControl _DockContainer;
            private DesignerActionUIService designerActionUISvc = null;

            public DockContainerActionList(IComponent component)
                : base(component)
            {
                _DockContainer = component as EvroVio.UI.Docking.DockContainerControl;
                designerActionUISvc = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            }

            /// <summary>
            /// Services come from the component's site.
            /// </summary>
            private new object GetService(Type serviceType)
            {
                // An unsited component yields null for every service, so the Add commands do
                // nothing because they check for the designer host first.
                return (Component.Site != null) ? Component.Site.GetService(serviceType) : null;
            }

            /// <summary>
            /// Looks the property up through TypeDescriptor, so it finds properties as the designer
            /// sees them, including shadowed ones. A missing name throws ArgumentException instead
            /// of returning null.
            /// </summary>
            private PropertyDescriptor GetPropertyByName(String propName)
            {
                PropertyDescriptor pd;

                pd = TypeDescriptor.GetProperties(_DockContainer)[propName];

                if (null == pd)
                {
                    throw new ArgumentException("Property not found.", propName);
                }

                return pd;
            }

            /// <summary>
            /// Builds the four commands in menu order, all in the Design category. The trailing
            /// true also offers each one as a designer verb on the context menu.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();

                items.Add(new DesignerActionMethodItem(
                    this, "AddLeftPanel",
                    "Add Left Window",
                    "Design", "Add a dock window on the left.", true));
                items.Add(new DesignerActionMethodItem(
                    this, "AddRightPanel",
                    "Add Right Window",
                    "Design", "Add a dock window on the right.", true));
                 items.Add(new DesignerActionMethodItem(
                    this, "AddTopPanel",
                    "Add Top Window",
                    "Design", "Add a dock window on the top.", true));
                items.Add(new DesignerActionMethodItem(
                    this, "AddBottomPanel",
                    "Add Bottom Window",
                    "Design", "Add a dock window on the bottom.", true));

                return items;
            }

            /// <summary>
            /// The host's CreateComponent sites and names the new DockControl. OnComponentChanging
            /// and OnComponentChanged then bracket the Controls change so undo and serialization
            /// record the new child. Any exception cancels the transaction and is rethrown to the
            /// designer.
            /// </summary>
            public void AddLeftPanel()
            {
                IDesignerHost host = (GetService(typeof(IDesignerHost)) as IDesignerHost);

                if (host != null)
                {
                    IComponentChangeService changeSvc = (GetService(typeof(IComponentChangeService)) as IComponentChangeService);
                    // Opened before any change so that everything below is undone as one step.
                    DesignerTransaction transaction = host.CreateTransaction("Creating Dock Control");

                    try
                    {
                        try
                        {
                            EvroVio.UI.Docking.DockControl control;

                            control = host.CreateComponent(typeof(EvroVio.UI.Docking.DockControl)) as EvroVio.UI.Docking.DockControl;

                            // Must come before the Controls change; the matching
                            // OnComponentChanged after the add lets the code serializer write out
                            // the new child.
                            changeSvc.OnComponentChanging(_DockContainer, null);

                            control.DockPosition = CompactPosition.Left;
                            _DockContainer.Controls.Add(control);

                            changeSvc.OnComponentChanged(_DockContainer, null, null, null);
                        }
                        catch
                        {
                            // Cancel rolls back the component created so far, and the rethrow lets
                            // the designer report the error.
                            transaction.Cancel();
                            throw;
                        }
                    }
                    finally
                    {
                        // Commits only when the catch did not cancel, so a successful add becomes
                        // a single undo unit.
                        if (!transaction.Canceled)
                        {
                            transaction.Commit();
                        }
                    }
                }
            }

            /// <summary>
            /// Same steps as AddLeftPanel, docking the new window on the right.
            /// </summary>
            public void AddRightPanel()
            {
                IDesignerHost host = (GetService(typeof(IDesignerHost)) as IDesignerHost);

                if (host != null)
                {
                    IComponentChangeService changeSvc = (GetService(typeof(IComponentChangeService)) as IComponentChangeService);
                    DesignerTransaction transaction = host.CreateTransaction("Creating Dock Control");

                    try
                    {
                        try
                        {
                            EvroVio.UI.Docking.DockControl control;

                            control = host.CreateComponent(typeof(EvroVio.UI.Docking.DockControl)) as EvroVio.UI.Docking.DockControl;

                            changeSvc.OnComponentChanging(_DockContainer, null);

                            control.DockPosition = CompactPosition.Right;
                            _DockContainer.Controls.Add(control);

                            changeSvc.OnComponentChanged(_DockContainer, null, null, null);
                        }
                        catch
                        {
                            transaction.Cancel();
                            throw;
                        }
                    }
                    finally
                    {
                        if (!transaction.Canceled)
                        {
                            transaction.Commit();
                        }
                    }
                }
            }

            /// <summary>
            /// Same steps as AddLeftPanel, docking the new window on the top.
            /// </summary>
            public void AddTopPanel()
            {
                IDesignerHost host = (GetService(typeof(IDesignerHost)) as IDesignerHost);

                if (host != null)
                {
                    IComponentChangeService changeSvc = (GetService(typeof(IComponentChangeService)) as IComponentChangeService);
                    DesignerTransaction transaction = host.CreateTransaction("Creating Dock Control");

                    try
                    {
                        try
                        {
                            EvroVio.UI.Docking.DockControl control;

                            control = host.CreateComponent(typeof(EvroVio.UI.Docking.DockControl)) as EvroVio.UI.Docking.DockControl;

                            changeSvc.OnComponentChanging(_DockContainer, null);

                            control.DockPosition = CompactPosition.Top;
                            _DockContainer.Controls.Add(control);

                            changeSvc.OnComponentChanged(_DockContainer, null, null, null);
                        }
                        catch
                        {
                            transaction.Cancel();
                            throw;
                        }
                    }
                    finally
                    {
                        if (!transaction.Canceled)
                        {
                            transaction.Commit();
                        }
                    }
                }
            }

            /// <summary>
            /// Same steps as AddLeftPanel, docking the new window on the bottom.
            /// </summary>
            public void AddBottomPanel()
            {
                IDesignerHost host = (GetService(typeof(IDesignerHost)) as IDesignerHost);

                if (host != null)
                {
                    IComponentChangeService changeSvc = (GetService(typeof(IComponentChangeService)) as IComponentChangeService);
                    DesignerTransaction transaction = host.CreateTransaction("Creating Dock Control");

                    try
                    {
                        try
                        {
                            EvroVio.UI.Docking.DockControl control;

                            control = host.CreateComponent(typeof(EvroVio.UI.Docking.DockControl)) as EvroVio.UI.Docking.DockControl;

                            changeSvc.OnComponentChanging(_DockContainer, null);

                            control.DockPosition = CompactPosition.Bottom;
                            _DockContainer.Controls.Add(control);

                            changeSvc.OnComponentChanged(_DockContainer, null, null, null);
                        }
                        catch
                        {
                            transaction.Cancel();
                            throw;
                        }
                    }
                    finally
                    {
                        if (!transaction.Canceled)
                        {
                            transaction.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set in Initialize. GetHitTest and AssociatedComponents dereference it, so the designed
        /// component must be a DockContainerControl.
        /// </summary>
        private EvroVio.UI.Docking.DockContainerControl _DockContainer = null;
        /// <summary>
        /// Built on first read and reused afterwards, so the designer always gets the same list
        /// object.
        /// </summary>
        private DesignerActionListCollection _ActionLists = null;

        /// <summary>
        /// Hidden from the property grid, with a default of false to match Initialize turning the
        /// grid off.
        /// </summary>
        [Browsable(false), DefaultValue(false)]
        protected override bool DrawGrid
        {
            get { return base.DrawGrid; }
            set { base.DrawGrid = value; }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                if (_ActionLists == null)
                {
                    _ActionLists = new DesignerActionListCollection();
                    _ActionLists.Add(new DockContainerActionList(this.Component));
                }

                return _ActionLists;
            }
        }

        /// <summary>
        /// Listing the container's child controls makes the designer copy and delete them together
        /// with the container.
        /// </summary>
        public override ICollection AssociatedComponents
        {
            get
            {
                return _DockContainer.Controls;
            }
        }

        /// <summary>
        /// The field is set before base.Initialize runs. The services fetched afterwards are cast
        /// directly, so a host without selection or change services throws here, whereas Dispose
        /// tolerates their absence.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            _DockContainer = component as EvroVio.UI.Docking.DockContainerControl;

            base.Initialize(component);

            DrawGrid = false;

            ISelectionService ss = (ISelectionService)this.GetService(typeof(ISelectionService));
            IComponentChangeService cs = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));

            ss.SelectionChanged += new EventHandler(OnSelectionChanged);
            cs.ComponentRemoving += new ComponentEventHandler(OnComponentRemoving);
        }

        /// <summary>
        /// Unsubscribes with new delegates over the same method and instance; delegate equality
        /// matches these to the handlers added in Initialize.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ISelectionService ss = GetService(typeof(ISelectionService)) as ISelectionService;
            IComponentChangeService cs = GetService(typeof(IComponentChangeService)) as IComponentChangeService;

            if (ss != null)
            {
                ss.SelectionChanged -= new EventHandler(OnSelectionChanged);
            }

            if (cs != null)
            {
                cs.ComponentRemoving -= new ComponentEventHandler(OnComponentRemoving);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returning false stops controls from being dropped into the dock container at design
        /// time; children come through the smart-tag commands instead.
        /// </summary>
        public override bool CanParent(Control control)
        {
            return false;
        }

        /// <summary>
        /// Same refusal for controls that arrive with their own designer.
        /// </summary>
        public override bool CanParent(ControlDesigner controlDesigner)
        {
            return false;
        }

        /// <summary>
        /// Returns true when the point lies over a compact sub-container, so the control itself
        /// gets the mouse there instead of the designer selecting it. Elsewhere the base test
        /// decides.
        /// </summary>
        protected override bool GetHitTest(Point point)
        {
            // The designer passes screen coordinates.
            point = _DockContainer.PointToClient(point);
            ICompactContainer target = ((ICompactContainer)_DockContainer).GetContainerAtPoint(point);

            if (target != null)
            {
                return true;
            }

            return base.GetHitTest(point);
        }

        /// <summary>
        /// Empty hook for derived designers, called on every selection change on the design
        /// surface.
        /// </summary>
        protected virtual void OnSelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called for every component being removed from the design surface, not only this
        /// container's children. Derived designers can override it.
        /// </summary>
        protected virtual void OnComponentRemoving(object sender, ComponentEventArgs e)
        {
            IComponentChangeService cs = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
            IDesignerHost host = (IDesignerHost)this.GetService(typeof(IDesignerHost));
        }
    }
}
