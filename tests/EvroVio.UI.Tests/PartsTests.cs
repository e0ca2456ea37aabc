/*
 * Checks smaller parts on their own. These are the CompactPosition type converter for text and
 * designer code, moving a rectangle back inside a pane border, designer actions that add a pane at
 * each side, the listing of managers and the serializing of IsActive, NotifyList events, and
 * ToolStripTrackbar passing its values to the hosted TrackBar. The only shared state touched is
 * the static DockManager.Active, which the manager test sets back at its end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using EvroVio.Base;
using EvroVio.UI.Docking;
using EvroVio.UI.Docking.Layout;
using EvroVio.UI.Tool;
using Xunit;

namespace EvroVio.UI.Tests
{
    public class PartsTests : UiTest
    {
        [Fact]
        public void CompactPositionTextRoundTripsAndMakesCode()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(CompactPosition));
            Assert.IsType<CompactPositionConverter>(converter);
            // Left, a position derived from it with ToBottom, and Self cover a plain edge, a
            // nested position and the special one.
            foreach (CompactPosition position in new[] { CompactPosition.Left, CompactPosition.Left.ToBottom(), CompactPosition.Self })
            {
                string text = converter.ConvertToInvariantString(position);
                // Text written with the invariant culture must parse back to an equal value.
                Assert.Equal(position, converter.ConvertFromInvariantString(text));
                // The descriptor is what designer code generation uses; its constructor must be
                // public and invoking it must rebuild an equal value.
                InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(position, typeof(InstanceDescriptor));
                Assert.True(((System.Reflection.ConstructorInfo)descriptor.MemberInfo).IsPublic);
                Assert.Equal(position, descriptor.Invoke());
            }
            // Pins the exact invariant text for Self, so its written form cannot change unnoticed.
            Assert.Equal("0, -1", converter.ConvertToInvariantString(CompactPosition.Self));
        }

        [Fact]
        public void ARectangleOverAPaneBorderIsMovedBackInside()
        {
            using (DockControl pane = new DockControl { Width = 100, Height = 100, BorderSize = 1 })
            {
                // The pane is 100 square with a 1-pixel border; the rectangle at 80 with size 25
                // reaches 105, so it is shifted left and up until its right and bottom edges sit
                // at 99, inside the border, giving 99 - 25 = 74.
                Assert.Equal(new System.Drawing.Rectangle(74, 74, 25, 25), pane.AdjustRectNoBorder(new System.Drawing.Rectangle(80, 80, 25, 25), BorderSide.Bottom | BorderSide.Right));
            }
        }

        [Theory]
        [InlineData("AddLeftPanel", "Left")]
        [InlineData("AddRightPanel", "Right")]
        [InlineData("AddTopPanel", "Top")]
        [InlineData("AddBottomPanel", "Bottom")]
        public void DesignerActionsAddADockControlAtTheirSide(string action, string side)
        {
            using (DesignSurface surface = new DesignSurface(typeof(Form)))
            {
                IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
                DockContainerControl container = (DockContainerControl)host.CreateComponent(typeof(DockContainerControl));
                ((Form)host.RootComponent).Controls.Add(container);
                // The container's designer supplies its first action list, and the action under
                // test is invoked on it by name through reflection, with no arguments.
                DesignerActionList actions = ((ComponentDesigner)host.GetDesigner(container)).ActionLists[0];

                actions.GetType().GetMethod(action).Invoke(actions, null);

                DockControl added = null;
                // Keeps the last DockControl among the container's children.
                foreach (Control control in container.Controls)
                    added = (control as DockControl) ?? added;
                Assert.NotNull(added);
                // The new pane must be sited in the design surface's container, like any
                // designer-created component.
                Assert.Same(host, added.Site.Container);
                // The expected value is the CompactPosition static field named by side, such as
                // CompactPosition.Left.
                CompactPosition expected = (CompactPosition)typeof(CompactPosition).GetField(side).GetValue(null);
                Assert.Equal(expected, added.DockPosition);
            }
        }

        [Fact]
        public void ManagersAreListedAndAnActiveOneIsWrittenByTheDesigner()
        {
            // Saved so the manager that was active can be made active again at the end.
            DockManager active = DockManager.Active;
            DockManager manager = new DockManager();
            Assert.Contains(manager, DockManager.Managers);
            PropertyDescriptor isActive = TypeDescriptor.GetProperties(manager)["IsActive"];
            // The designer writes IsActive only when it is true.
            Assert.False(isActive.ShouldSerializeValue(manager));
            manager.IsActive = true;
            Assert.True(isActive.ShouldSerializeValue(manager));
            active.IsActive = true;
        }

        [Fact]
        public void NotifyListRaisesItsEvents()
        {
            NotifyList<string> list = new NotifyList<string>();
            List<string> seen = new List<string>();
            list.ItemAdded += (i, item) => seen.Add("+" + i + item);
            list.ItemRemoved += (i, item) => seen.Add("-" + item);
            list.ListCleared += (s, e) => seen.Add("clear");

            list.Add("a");
            list.Insert(0, "b");
            list.Remove("a");
            list.Clear();
            // Add and Insert both report index 0 with the item, Remove reports only the item, and
            // Clear raises ListCleared alone with no ItemRemoved for "b".
            Assert.Equal(new[] { "+0a", "+0b", "-a", "clear" }, seen);
        }

        [Fact]
        public void TrackbarPassesValueRangeAndChangesThrough()
        {
            using (Form form = Ui.Show(new Form()))
            {
                ToolStrip strip = new ToolStrip();
                ToolStripTrackbar trackbar = new ToolStripTrackbar { Minimum = 10, Maximum = 20 };
                strip.Items.Add(trackbar);
                form.Controls.Add(strip);
                int changed = 0;
                trackbar.ValueChanged += (s, e) => changed++;

                // Setting the value on the tool strip item must reach the hosted TrackBar along
                // with the range, and raise ValueChanged once.
                trackbar.Value = 15;
                Assert.Equal(15, ((TrackBar)trackbar.Control).Value);
                Assert.Equal(10, ((TrackBar)trackbar.Control).Minimum);
                Assert.Equal(20, ((TrackBar)trackbar.Control).Maximum);
                Assert.Equal(1, changed);
            }
        }
    }
}
