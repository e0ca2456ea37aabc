using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvroVio.UI.Docking;
using EvroVio.UI.Docking.Layout;
using Xunit;

namespace EvroVio.UI.Tests
{
    public class DragTests : UiTest
    {
        /// <summary>Presses on the pane's heading and drags past the drag size to the point.</summary>
        static void Drag(DockControl pane, Point to)
        {
            Point heading = pane.PointToScreen(new Point(20, 8));
            Ui.Mouse("mousedown", heading);
            Ui.Mouse("", new Point(heading.X + 15, heading.Y + 15));
            Ui.Mouse("", to);
            Ui.Mouse("", new Point(to.X + 1, to.Y));
        }

        [Fact]
        public void DropOnASideGuideDocksThePaneAtThatSide()
        {
            DockMainContainerControl main;
            DockControl moved, target;
            using (Form form = Ui.ShowTwoPanes(out main, out moved, out target, 700, 500))
            {
                CompactPosition expected = target.DockPosition.ToLeft();

                Point center = Ui.Center(target);
                Drag(moved, new Point(center.X - 30, center.Y));
                Ui.Mouse("mouseup", new Point(center.X - 29, center.Y));
                Ui.Until(() => moved.DockPosition == expected);

                Rectangle m = Ui.ScreenBounds(moved), t = Ui.ScreenBounds(target);
                Assert.True(m.Right <= t.Left && m.Left >= Ui.ScreenBounds(main.TabView).Right, m + " " + t);
                Assert.Equal(expected, moved.DockPosition);
                Assert.False(DockManager.Active.FormFactory.ContainsForm(moved.FindForm()));
            }
        }

        [Fact]
        public void AMoveInOneStepToAnotherGuideDropsAtThatGuide()
        {
            DockMainContainerControl main;
            DockControl moved, target;
            using (new WindowManager())
            using (Form form = Ui.ShowTwoPanes(out main, out moved, out target, 700, 500))
            {
                Point center = Ui.Center(target);
                Drag(moved, new Point(center.X - 30, center.Y));
                Ui.Mouse("mouseup", new Point(center.X + 30, center.Y));
                Ui.Until(() => Ui.ScreenBounds(moved).Left >= Ui.ScreenBounds(target).Right);
                Assert.True(Ui.ScreenBounds(moved).Left >= Ui.ScreenBounds(target).Right);
            }
        }

        [Fact]
        public void EscapeCancelsTheDragAndHidesTheGuides()
        {
            DockMainContainerControl main;
            DockControl moved, target;
            using (Form form = Ui.ShowTwoPanes(out main, out moved, out target, 700, 500))
            {
                CompactPosition before = moved.DockPosition;
                TextBox pressed = new TextBox { Dock = DockStyle.Fill, Multiline = true };
                RichTextBox typed = new RichTextBox { Dock = DockStyle.Fill };
                moved.Controls.Add(pressed);
                target.Controls.Add(typed);
                System.Collections.Generic.List<Form> shown = Application.OpenForms.Cast<Form>().Where(open => open.Visible).ToList();

                Point center = Ui.Center(target);
                Func<int> guides = () => Application.OpenForms.Cast<Form>().Count(open => open.Visible && !shown.Contains(open));
                Drag(moved, new Point(center.X - 30, center.Y));
                Assert.True(Ui.Until(() => guides() > 0));
                Ui.Key("Escape");
                Ui.Until(() => guides() == 0);
                Ui.Mouse("mouseup", new Point(center.X - 29, center.Y));

                Assert.Equal(before, moved.DockPosition);
                foreach (Form open in Application.OpenForms)
                    Assert.True(shown.Contains(open) || !open.Visible, open.GetType().Name + " still shown");

                // The drag window takes no keys: they stay in the pane pressed on its heading, then go
                // where one click puts them.
                Ui.Key("d");
                Assert.True(Ui.Until(() => pressed.Text == "d"), pressed.Text);
                Ui.Mouse("click", center);
                Ui.Key("e");
                Assert.True(Ui.Until(() => typed.Text == "e"), typed.Text);
            }
        }

        [Fact]
        public void DropOnAFarGuideDocksThePaneAtTheContainerEdge()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main, 700, 500))
            {
                DockControl moved = Ui.Pane("Moved"), other = Ui.Pane("Other");
                main.PutLeft(other);
                main.PutRight(moved);
                Ui.Pump();

                Rectangle area = Ui.ScreenBounds(main);
                Point farBottom = new Point(area.X + area.Width / 2, area.Bottom - 16);
                Drag(moved, farBottom);
                Ui.Mouse("mouseup", new Point(farBottom.X + 1, farBottom.Y));
                Ui.Until(() => Ui.ScreenBounds(moved).Width >= area.Width - 10);

                Rectangle m = Ui.ScreenBounds(moved);
                Assert.True(m.Top >= Ui.ScreenBounds(other).Bottom && m.Top >= Ui.ScreenBounds(main.TabView).Bottom, m.ToString());
                Assert.InRange(m.Width, area.Width - 10, area.Width);
            }
        }
    }
}
