using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EvroVio.UI.Docking;
using EvroVio.UI.Docking.Layout;
using Xunit;

namespace EvroVio.UI.Tests
{
    public class DockTypeTests : UiTest
    {
        /// <summary>The close button of a tab view's strip, in screen coordinates.</summary>
        static Point CloseButton(TabContainerView view)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            Rectangle heading = (Rectangle)typeof(TabContainerView).GetMethod("GetButtonArea", flags).Invoke(view, new object[] { AutoHideArea.Top });
            Rectangle button = (Rectangle)typeof(TabContainerView).GetMethod("GetButtonRectangle", flags).Invoke(view, new object[] { heading, ButtonType.CloseTab, WindowStatus.Inactive });
            return view.PointToScreen(new Point(button.X + button.Width / 2, button.Y + button.Height / 2));
        }

        [Fact]
        public void EachDockTypeFromDockableAndBack()
        {
            DockMainContainerControl main;
            DockControl pane, other;
            using (Form form = Ui.ShowTwoPanes(out main, out pane, out other))
            {
                pane.DockType = DockType.Floating;
                Ui.Pump();
                Assert.IsType<FloatForm>(pane.FindForm());
                Assert.True(pane.FindForm().Visible, "float visible");
                pane.DockType = DockType.Dockable;
                Ui.Pump();
                Assert.IsType<DockContainerControl>(pane.Parent);

                DockControl docked = Ui.Pane("Docked");
                main.PutLeft(docked);
                Ui.Pump();
                docked.DockType = DockType.TabbedDocument;
                Ui.Pump();
                Assert.Contains(docked, main.TabView.Tabs);
                Assert.Same(main.TabView, docked.Parent);

                CompactPosition otherPosition = other.DockPosition;
                other.DockType = DockType.AutoHide;
                Ui.Pump();
                Assert.Equal(1, main.AutoHideRight.TabCount);
                other.DockType = DockType.Dockable;
                Ui.Pump();
                Assert.Equal(otherPosition, other.DockPosition);
                Assert.True(other.Visible && other.Parent == main);

                other.DockType = DockType.Hide;
                Ui.Pump();
                Assert.False(other.Visible);
                other.DockType = DockType.Dockable;
                Ui.Pump();
                Assert.True(other.Visible && other.Parent == main);
                Assert.Equal(otherPosition, other.DockPosition);
            }
        }

        [Fact]
        public void AHiddenFloatingPaneComesBack()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main))
            {
                DockControl pane = Ui.Pane("Pane");
                main.PutLeft(pane);
                Ui.Pump();
                pane.DockType = DockType.Floating;
                Ui.Pump();
                Form floating = pane.FindForm();
                pane.DockType = DockType.Hide;
                Ui.Pump();
                Assert.False(floating.Visible);
                Assert.Null(pane.Parent);

                pane.DockType = DockType.Dockable;
                Ui.Pump();
                Assert.NotNull(pane.Parent);
                Assert.True(pane.Visible && pane.FindForm().Visible);
            }
        }

        [Fact]
        public void ClosingADocumentFromTheStripHidesItsTabUnlessCancelled()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main))
            {
                DockControl first = Ui.Pane("First"), second = Ui.Pane("Second");
                main.PutLeft(first);
                main.PutLeft(second);
                Ui.Pump();
                first.DockType = DockType.TabbedDocument;
                second.DockType = DockType.TabbedDocument;
                main.TabView.SelectedTab = second;
                Ui.Pump();
                bool cancel = true;
                int closed = 0;
                main.TabView.TabClosing += (s, e) => e.Cancel = cancel;
                main.TabView.TabClosed += (s, e) => closed++;

                Ui.Mouse("click", CloseButton(main.TabView));
                Assert.Equal(2, main.TabView.GetAllVisibleTabs().Count);
                Assert.Equal(0, closed);

                cancel = false;
                Ui.Mouse("click", CloseButton(main.TabView));
                Assert.Equal(1, closed);
                Assert.Equal(DockType.Hide, second.DockType);
                Assert.Equal(1, main.TabView.GetAllVisibleTabs().Count);
                Assert.Same(first, main.TabView.SelectedTab);
            }
        }

        [Fact]
        public void TabsMoveAndWrappedControlsComeAndGoAsDocuments()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main))
            {
                TextBox text = new TextBox { Multiline = true };
                TabView wrapped = new TabView("Text", text);
                TabView other = new TabView("Other", new Label());
                main.AddTab(wrapped);
                main.AddTab(other);
                main.TabView.SelectedTab = wrapped;
                Ui.Pump();
                Assert.True(main.TabView.Contains(text));
                Assert.True(text.Visible && text.Width > 0);

                Assert.True(main.TabView.MoveTab(other, 0));
                Assert.Same(other, main.TabView.Tabs[0]);

                Assert.True(main.RemoveTab(wrapped));
                Ui.Pump();
                Assert.DoesNotContain(wrapped, main.TabView.Tabs);
            }
        }

        [Fact]
        public void TheFormPoolReusesAndReleasesForms()
        {
            using (FormFactory factory = new FormFactory { MaxCapacity = 1 })
            {
                Form a = factory.QueryForm(), b = factory.QueryForm(), c = factory.QueryForm();
                factory.ReleaseForm(c);
                factory.ReleaseForm(a);
                Assert.Same(c, factory.QueryForm());
                Assert.False(factory.ContainsForm(a));
                Assert.True(factory.ContainsForm(b));
                Assert.NotSame(c, factory.QueryForm());
            }
        }

        /// <summary>A filter target that makes a new DockManager (and so a new filter) on a move.</summary>
        class MakesAFilter : IMessageFilterTarget
        {
            public int Made;

            public bool PreFilterMessage(ref Message m)
            {
                if (Made++ == 0)
                    new DockManager();
                return false;
            }
        }

        [Fact]
        public void AFilterMadeWhileFilteringDoesNotStopTheLoop()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main))
            {
                MakesAFilter target = new MakesAFilter();
                MessageFilter filter = new MessageFilter(new int[] { 0x0200 }, target, true);
                Ui.Mouse("", new Point(form.Left + 20, form.Top + 20));
                Ui.Mouse("", new Point(form.Left + 40, form.Top + 40));
                Assert.True(target.Made > 1);
                filter.Active = false;
            }
        }
    }
}
