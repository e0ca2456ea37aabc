using System;
using System.Drawing;
using System.Windows.Forms;
using EvroVio.UI.Docking;
using EvroVio.UI.Docking.Layout;
using Xunit;

namespace EvroVio.UI.Tests
{
    public class LayoutTests : UiTest
    {
        /// <summary>A screen point in the gap on the right of the pane.</summary>
        static Point Gap(Control pane)
        {
            Rectangle bounds = pane.Parent.RectangleToScreen(pane.Bounds);
            return new Point(bounds.Right + 2, bounds.Top + 50);
        }

        [Fact]
        public void PanesGoToEdgesAndNestByPosition()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main))
            {
                DockControl left = Ui.Pane("Left"), right = Ui.Pane("Right"), below = Ui.Pane("Below");
                main.PutLeft(left);
                main.PutRight(right);
                CompactPosition target = left.DockPosition.ToBottom();
                ((ICompactContainer)main).Put(below, target);
                Ui.Pump();

                Rectangle l = Ui.ScreenBounds(left), r = Ui.ScreenBounds(right), b = Ui.ScreenBounds(below);
                Assert.True(l.Right <= r.Left, l + " " + r);
                Assert.True(l.Bottom <= b.Top && b.Left < r.Left && b.Right <= r.Left, l + " " + b);
                Assert.Equal(target, below.DockPosition);
            }
        }

        [Fact]
        public void PanesFollowTheFormWhenItIsResized()
        {
            DockMainContainerControl main;
            DockControl left, right;
            using (Form form = Ui.ShowTwoPanes(out main, out left, out right))
            {
                int before = Ui.ScreenBounds(right).Right;

                form.ClientSize = new Size(800, 500);
                Ui.Pump();

                Assert.True(Ui.ScreenBounds(right).Right > before + 150);
                Assert.True(main.RectangleToScreen(main.ClientRectangle).Contains(Ui.ScreenBounds(right)));
            }
        }

        [Fact]
        public void DraggingTheGapMovesTheSplitterUnlessCancelled()
        {
            DockMainContainerControl main;
            DockControl left, right;
            using (Form form = Ui.ShowTwoPanes(out main, out left, out right))
            {
                int moved = 0;
                bool cancel = true;
                main.SplitterMoving += (s, e) => e.Cancel = cancel;
                main.SplitterMoved += (s, e) => moved++;
                int width = left.Width;
                Point start = Gap(left);
                Ui.Mouse("mousedown", start);
                Ui.Mouse("", new Point(start.X + 60, start.Y));
                Ui.Mouse("mouseup", new Point(start.X + 60, start.Y));
                Assert.Equal(width, left.Width);
                Assert.Equal(0, moved);

                cancel = false;
                Ui.Mouse("mousedown", start);
                Ui.Mouse("", new Point(start.X + 60, start.Y));
                Ui.Mouse("mouseup", new Point(start.X + 60, start.Y));
                Assert.Equal(1, moved);
                Assert.InRange(left.Width, width + 50, width + 70);
            }
        }

        [Fact]
        public void EscapeCancelsASplitterDrag()
        {
            DockMainContainerControl main;
            DockControl left, right;
            using (Form form = Ui.ShowTwoPanes(out main, out left, out right))
            {
                int width = left.Width;
                Point start = Gap(left);

                Ui.Mouse("mousedown", start);
                Ui.Mouse("", new Point(start.X + 60, start.Y));
                Ui.Xdotool("key Escape");
                Ui.Pump();
                Ui.Mouse("mouseup", new Point(start.X + 60, start.Y));
                Assert.Equal(width, left.Width);
            }
        }

        [Fact]
        public void AutoHideGoesToTheNearestBarAndComesBackToItsPlace()
        {
            DockMainContainerControl main;
            DockControl left, right;
            using (Form form = Ui.ShowTwoPanes(out main, out left, out right))
            {
                CompactPosition position = left.DockPosition;

                left.DockType = DockType.AutoHide;
                Ui.Pump();
                Assert.Contains(left, main.AutoHideLeft.Tabs);
                Assert.False(left.Visible);
                Assert.True(main.ClientRectangle.Width < 600);
                Assert.InRange(Ui.ScreenBounds(main.TabView).Left - Ui.ScreenBounds(main).Left, 0, 10);

                left.DockType = DockType.Dockable;
                Ui.Pump();
                Assert.Equal(0, main.AutoHideLeft.TabCount);
                Assert.Equal(position, left.DockPosition);
                Assert.True(left.Visible && Ui.ScreenBounds(left).Right <= Ui.ScreenBounds(right).Left);
            }
        }

        [Fact]
        public void MarginChangedAndSuppressLayoutReachTheirHandlers()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main))
            {
                ICompactContainer container = main;
                int marginChanged = 0;
                container.MarginChanged += (s, e) => marginChanged++;
                main.SplitterSize = 8;
                Assert.Equal(1, marginChanged);

                DockControl left = Ui.Pane("Left"), right = Ui.Pane("Right");
                main.PutLeft(left);
                main.PutRight(right);
                Ui.Pump();
                int width = right.Width;
                container.GetContainer(left).ContentChanged += (s, e) => e.SuppressLayout = true;
                container.RemoveContent(left);
                Ui.Pump();
                Assert.Equal(width, right.Width);
            }
        }

        [Fact]
        public void PanesAtOnePositionBecomeATabGroup()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main))
            {
                DockControl first = Ui.Pane("First"), second = Ui.Pane("Second");
                main.PutLeft(first);
                ((ICompactContainer)main).Put(second, first.DockPosition);
                Ui.Pump();
                ITabContainer group = ((ITab)first).Container;
                Assert.Same(group, ((ITab)second).Container);
                Assert.Equal(2, group.TabCount);

                group.SelectedTab = first;
                Ui.Pump();
                Assert.True(first.Visible && !second.Visible);
                group.SelectedTab = second;
                Ui.Pump();
                Assert.True(second.Visible && !first.Visible);
            }
        }
    }
}
