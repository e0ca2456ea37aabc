/*
 * Drives a shown dock container through layout cases and checks each outcome with on-screen
 * rectangles. The cases are placement at edges and nested positions, following a form resize,
 * splitter drags with cancel and Escape, auto-hide and return, slide-out activation, painting of
 * the side-bar title, margin and layout-suppression events, and tab groups. Each test builds its
 * form through the shared Ui helpers inside a using block, so the form is disposed before the next
 * test starts. Positions are compared in screen coordinates, as Gap and InkRows produce them, so
 * panes in different parents can be measured against each other.
 */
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
            // pane.Bounds is in its parent's coordinates, so the parent converts it to the screen;
            // the pane must already have a parent or this throws.
            Rectangle bounds = pane.Parent.RectangleToScreen(pane.Bounds);
            // Two pixels past the right edge lands in the space between this pane and the next,
            // and 50 down keeps clear of the top; for a pane spanning screen x 100..300 from y 40
            // this gives (302, 90).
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
                // ToBottom derives a position under the left pane's slot, and the same value must
                // come back from below.DockPosition.
                CompactPosition target = left.DockPosition.ToBottom();
                ((ICompactContainer)main).Put(below, target);
                Ui.Pump();

                Rectangle l = Ui.ScreenBounds(left), r = Ui.ScreenBounds(right), b = Ui.ScreenBounds(below);
                Assert.True(l.Right <= r.Left, l + " " + r);
                // below must sit under left and stay in the left column: its left edge starts
                // before right's left edge and its right edge does not pass it.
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
                // Taken before the resize so the test can measure how far the right pane's outer
                // edge travels.
                int before = Ui.ScreenBounds(right).Right;

                form.ClientSize = new Size(800, 500);
                Ui.Pump();

                // The right pane must follow the wider form by more than 150 pixels yet stay
                // inside the container's client rectangle on screen.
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
                // The lambda captures cancel, so the same handler vetoes the first drag and lets
                // the second through once the flag is cleared below.
                main.SplitterMoving += (s, e) => e.Cancel = cancel;
                // Counts completed moves; a cancelled drag must leave the count at 0.
                main.SplitterMoved += (s, e) => moved++;
                int width = left.Width;
                Point start = Gap(left);
                Ui.Mouse("mousedown", start);
                Ui.Mouse("", new Point(start.X + 60, start.Y));
                Ui.Mouse("mouseup", new Point(start.X + 60, start.Y));
                // With the move vetoed, the left pane keeps its width and SplitterMoved is never
                // raised.
                Assert.Equal(width, left.Width);
                Assert.Equal(0, moved);

                cancel = false;
                Ui.Mouse("mousedown", start);
                Ui.Mouse("", new Point(start.X + 60, start.Y));
                Ui.Mouse("mouseup", new Point(start.X + 60, start.Y));
                Ui.Until(() => moved == 1);
                Assert.Equal(1, moved);
                // The second drag goes 60 pixels right of the press point; the check allows 10
                // pixels either way, so a 200-pixel pane passes anywhere from 250 to 270.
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
                // Escape arrives between the move and the release, so the release must not apply
                // the 60-pixel drag.
                Ui.Key("Escape");
                Ui.Mouse("mouseup", new Point(start.X + 60, start.Y));
                Assert.Equal(width, left.Width);
            }
        }

        [Fact]
        public void AutoHideGoesToTheNearestBarAndComesBackToItsPlace()
        {
            DockMainContainerControl main;
            DockControl left, right;
            using (new WindowManager())
            using (Form form = Ui.ShowTwoPanes(out main, out left, out right))
            {
                // Saved so the pane can be checked to return to this exact position when docked
                // again.
                CompactPosition position = left.DockPosition;
                // The text box that the typing check below reads.
                RichTextBox typed = new RichTextBox { Dock = DockStyle.Fill };
                left.Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true });
                right.Controls.Add(typed);
                // Left is clicked before it is hidden, which sets up the case the typing check
                // below covers.
                Ui.Mouse("click", Ui.Center(left));

                left.DockType = DockType.AutoHide;
                Ui.Pump();
                Assert.Contains(left, main.AutoHideLeft.Tabs);
                Assert.False(left.Visible);
                // Once hidden, left must be a tab on the left bar, the container's client narrower
                // than 600, and the tab view must start within 10 pixels of the container's left
                // edge.
                Assert.True(main.ClientRectangle.Width < 600);
                Assert.InRange(Ui.ScreenBounds(main.TabView).Left - Ui.ScreenBounds(main).Left, 0, 10);
                // The keys left in the pinned pane go where one click puts them (a TextBox takes them
                // itself, a RichTextBox does not).
                Ui.Mouse("click", Ui.Center(right));
                Ui.Key("b");
                Assert.True(Ui.Until(() => typed.Text == "b"), typed.Text);

                left.DockType = DockType.Dockable;
                Ui.Pump();
                // Docking again empties the left bar, restores the saved position and puts left
                // back to the left of right.
                Assert.Equal(0, main.AutoHideLeft.TabCount);
                Assert.Equal(position, left.DockPosition);
                Assert.True(left.Visible && Ui.ScreenBounds(left).Right <= Ui.ScreenBounds(right).Left);
            }
        }

        [Fact]
        public void ASlidOutPaneLeavesTheActivePaneAndSlidesBackUnlessClickedInto()
        {
            DockMainContainerControl main;
            DockControl left, right;
            // The pool keeps the slide-out's window, so the second slide-out reuses it.
            using (new OneFloatWindowKept())
            using (new WindowManager())
            using (Form form = Ui.ShowTwoPanes(out main, out left, out right))
            {
                left.Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true });
                right.Controls.Add(new TextBox { Dock = DockStyle.Fill });
                right.DockType = DockType.AutoHide;
                Ui.Mouse("click", Ui.Center(left));
                Rectangle client = Ui.ScreenBounds(main);
                // Ten pixels right of the container's client area and 15 down, where the test
                // expects the right pane's auto-hide tab.
                Point tab = new Point(client.Right + 10, client.Top + 15);

                // The slide-out counts as shown only when right is hosted in a FloatForm that is
                // visible.
                Func<bool> slidOut = () => right.FindForm() is FloatForm && right.FindForm().Visible;
                // Each round shows the slide-out by hovering and hides it by hovering away; both
                // rounds must behave the same.
                for (int hover = 0; hover < 2; hover++)
                {
                    Ui.Mouse("", tab);
                    Assert.True(Ui.Until(slidOut));
                    Form slideOut = right.FindForm();
                    // The slide-out must lie wholly inside the container's screen bounds.
                    Assert.True(client.Contains(slideOut.Bounds), client + " " + slideOut.Bounds);
                    // A focus wrongly given to the shown window comes from the window manager after it.
                    Ui.Pump(500);
                    // After the wait, left must still be the active pane although the slide-out is
                    // shown.
                    Assert.Same(left, DockManager.Active.ActiveControl);
                    // Hovering back over left, with no click, must hide the slide-out.
                    Ui.Mouse("", Ui.Center(left));
                    Assert.True(Ui.Until(() => !slideOut.Visible));
                }

                // After a click into the slid-out pane, one click into the other pane's content or
                // heading, or into a document beside the slide-out, makes that pane the active one, so
                // the slide-out goes.
                DockControl document = Ui.Pane("Document");
                TextBox typed = new TextBox { Dock = DockStyle.Fill, Multiline = true };
                document.Controls.Add(typed);
                main.PutLeft(document);
                // Put at the left first, then turned into a tabbed document so a document page
                // sits beside the slide-out.
                document.DockType = DockType.TabbedDocument;
                Ui.Pump();
                Rectangle heading = Ui.ScreenBounds(left), page = Ui.ScreenBounds(document);
                // Ten pixels inside the document page's left edge, halfway down.
                Point beside = new Point(page.Left + 10, page.Top + page.Height / 2);
                // Three click targets: the middle of left's content, a point 20 pixels into left's
                // heading at half its HeadingSize, and the point in the document page.
                foreach (Point into in new[] { Ui.Center(left), new Point(heading.Left + 20, heading.Top + left.HeadingSize / 2), beside })
                {
                    // Only the document point should make the document active; the other two
                    // should make left active.
                    DockControl pane = (into == beside) ? document : left;
                    Ui.Mouse("", tab);
                    Ui.Until(slidOut);
                    // Clicking into the slid-out pane makes right the active pane, which is what
                    // keeps it open while the pointer is away.
                    Ui.Mouse("click", Ui.Center(right));
                    Ui.Until(() => DockManager.Active.ActiveControl == right);
                    Ui.Mouse("", Ui.Center(left));
                    // After 2.5 seconds with the pointer over left, right must still be active and
                    // the slide-out still shown, unlike in the hover-only rounds above.
                    Ui.Pump(2500);
                    Assert.Same(right, DockManager.Active.ActiveControl);
                    Form slideOut = right.FindForm();
                    Assert.True(slidOut());

                    // One click at the target must both activate that pane and hide the slide-out.
                    Ui.Mouse("click", into);
                    Ui.Until(() => DockManager.Active.ActiveControl == pane && !slideOut.Visible);
                    Assert.Same(pane, DockManager.Active.ActiveControl);
                    Assert.False(slideOut.Visible);
                }
                // The keys go into the document, also after the main form's activation.
                Ui.Key("a");
                Assert.True(Ui.Until(() => typed.Text == "a"), typed.Text);
            }
        }

        /// <summary>The rows on the bar left of the client area where the title's ink differs from the tab's
        /// background beside it: from the first to the last, and how many rows that spans.</summary>
        static int InkRows(Rectangle client, out int first, out int last)
        {
            first = last = -1;
            // A 22-pixel-wide strip as tall as the client area, copied from the screen just left
            // of it.
            using (Bitmap bar = new Bitmap(22, client.Height))
            {
                using (Graphics g = Graphics.FromImage(bar))
                    g.CopyFromScreen(client.Left - 22, client.Top, 0, 0, bar.Size);
                for (int y = 0; y < bar.Height; y++)
                    for (int x = 2; x < 15; x++)
                    {
                        // Column 16 of the same row stands for the tab's background; columns 2
                        // through 14 are tested against it.
                        Color ink = bar.GetPixel(x, y), back = bar.GetPixel(16, y);
                        // A pixel counts as ink when its red, green and blue differences add up to
                        // more than 60; (0,0,0) against (40,40,40) gives 120 and counts, while
                        // (30,30,30) against (40,40,40) gives 30 and does not.
                        if (Math.Abs(ink.R - back.R) + Math.Abs(ink.G - back.G) + Math.Abs(ink.B - back.B) > 60)
                        {
                            // first keeps the earliest ink row and last the latest one seen.
                            first = (first < 0) ? y : first;
                            last = y;
                        }
                    }
            }
            // With no ink both outs stay -1 and the span is 0; ink on rows 12 through 58 gives 46.
            return (first < 0) ? 0 : last - first;
        }

        [Fact]
        public void ASideBarTabShowsItsWholeTitle()
        {
            DockMainContainerControl main;
            DockControl left, right;
            using (Form form = Ui.ShowTwoPanes(out main, out left, out right))
            {
                left.TabTitle = "Explorer";
                left.DockType = DockType.AutoHide;
                Ui.Pump();
                Rectangle client = Ui.ScreenBounds(main);
                int first = -1, last = -1;
                // Samples until the title spans more than 30 rows; the assert repeats the check
                // with the outs in its message.
                Ui.Until(() => InkRows(client, out first, out last) > 30);
                Assert.True(first >= 0 && last - first > 30, first + ".." + last);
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
                // Changing the splitter size must raise MarginChanged exactly once.
                main.SplitterSize = 8;
                Assert.Equal(1, marginChanged);

                DockControl left = Ui.Pane("Left"), right = Ui.Pane("Right");
                main.PutLeft(left);
                main.PutRight(right);
                Ui.Pump();
                int width = right.Width;
                // The handler sets SuppressLayout on left's own container, so removing left must
                // not lay out again and right keeps its width.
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
                // second was put at first's exact position rather than a derived one, so both must
                // report the same tab container holding two tabs.
                ITabContainer group = ((ITab)first).Container;
                Assert.Same(group, ((ITab)second).Container);
                Assert.Equal(2, group.TabCount);

                // Only the selected tab is visible; switching the selection swaps which pane is
                // shown.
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
