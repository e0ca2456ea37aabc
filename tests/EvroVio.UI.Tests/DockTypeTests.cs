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
        /// <summary>A button of a tab view's strip, in screen coordinates.</summary>
        static Rectangle StripButton(TabContainerView view, ButtonType type)
        {
            Rectangle heading = (Rectangle)typeof(TabContainerView).GetMethod("GetButtonArea", Hidden).Invoke(view, new object[] { AutoHideArea.Top });
            Rectangle button = (Rectangle)typeof(TabContainerView).GetMethod("GetButtonRectangle", Hidden).Invoke(view, new object[] { heading, type, WindowStatus.Inactive });
            return view.RectangleToScreen(button);
        }

        static readonly BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>The dock-type button (▾) of a pane's heading, in screen coordinates.</summary>
        static Point DockTypeButton(DockControl pane)
        {
            Rectangle heading = pane.AdjustRectNoBorder(new Rectangle(0, 0, pane.ClientSize.Width, pane.HeadingSize));
            Rectangle button = (Rectangle)typeof(DockControl).GetMethod("GetButtonRectangle", Hidden).Invoke(pane, new object[] { heading, ButtonType.DockType, WindowStatus.Inactive });
            return Ui.Center(pane.RectangleToScreen(button));
        }

        static Rectangle TabRectangle(TabContainerView view, ITab tab)
        {
            return view.RectangleToScreen((Rectangle)typeof(TabContainerView).GetMethod("GetTabRect", Hidden).Invoke(view, new object[] { tab }));
        }

        /// <summary>A screen copy of the strip from the view's top left to the scroll buttons, down to their foot.</summary>
        static Bitmap Strip(Rectangle view, int buttons, int foot)
        {
            Bitmap strip = new Bitmap(buttons - view.Left, foot - view.Top + 1);
            using (Graphics g = Graphics.FromImage(strip))
                g.CopyFromScreen(view.Location, Point.Empty, strip.Size);
            return strip;
        }

        /// <summary>The runs of the strip's own colour (taken above the tabs) at the tabs' foot, and where the last ends.</summary>
        static int Gaps(Rectangle view, int buttons, int foot, out int gap)
        {
            int gaps = 0;
            gap = -2;
            using (Bitmap strip = Strip(view, buttons, foot))
                for (int x = 0; x < strip.Width; x++)
                    if (strip.GetPixel(x, strip.Height - 1) == strip.GetPixel(x, 0))
                    {
                        if (x != gap + 1)
                            gaps++;
                        gap = x;
                    }
            return gaps;
        }

        /// <summary>Pixels of the strip's own colour along a row through the tab, past its slanted edge
        /// and up to the buttons' 1 px margin.</summary>
        static int Bare(TabContainerView tabView, ITab document, Rectangle view, int buttons, int foot)
        {
            Rectangle tab = TabRectangle(tabView, document);
            int bare = 0;
            using (Bitmap strip = Strip(view, buttons, foot))
                for (int x = Math.Max(tab.Left + tab.Height, view.Left); x < Math.Min(tab.Right, buttons - 1); x++)
                    if (strip.GetPixel(x - view.Left, tab.Top + tab.Height / 2 - view.Top) == strip.GetPixel(x - view.Left, 0))
                        bare++;
            return bare;
        }

        /// <summary>A shown container with two panes made tabbed documents, each holding a text box.</summary>
        static Form ShowTwoDocuments(out DockMainContainerControl main, out DockControl first, out DockControl second)
        {
            Form form = Ui.ShowContainer(out main);
            first = Ui.Pane("First");
            second = Ui.Pane("Second");
            foreach (DockControl document in new[] { first, second })
            {
                document.Controls.Add(new TextBox { Dock = DockStyle.Fill });
                main.PutLeft(document);
                document.DockType = DockType.TabbedDocument;
            }
            return form;
        }

        [Fact]
        public void AMenuPickTakesEffectByMouseOrKeyAndOneClickOpensTheMenu()
        {
            DockMainContainerControl main;
            DockControl pane, other;
            using (new WindowManager())
            using (Form form = Ui.ShowTwoPanes(out main, out pane, out other))
            {
                ContextMenuStrip menu = DockManager.Active.DockTypeMenu;
                other.Controls.Add(new TextBox { Dock = DockStyle.Fill });

                // By key, Mono closes the menu without raising ItemClicked.
                Ui.Mouse("click", DockTypeButton(other));
                Ui.Until(() => menu.Visible);
                Ui.Mouse("", Ui.Center(pane));
                Ui.Key("Down Return");
                Ui.Until(() => other.DockType == DockType.Floating);
                Assert.Equal(DockType.Floating, other.DockType);

                // With the floating window active, the main window's activation reaches the
                // program after the click on the button (the floating window's deactivation
                // closes the menu first): the menu stays open and takes keys.
                Form floating = other.FindForm();
                int activated = 0, deactivated = 0;
                floating.Activated += (s, e) => activated++;
                floating.Deactivate += (s, e) => deactivated++;
                Ui.Mouse("click", Ui.Center(other));
                Ui.Until(() => activated == 1);
                Ui.Mouse("click", DockTypeButton(pane));
                Assert.True(Ui.Until(() => deactivated == 1 && menu.Visible));
                Ui.Key("Escape");
                Assert.True(Ui.Until(() => !menu.Visible));

                Ui.Mouse("click", Ui.Center(other));
                Ui.Until(() => activated == 2);
                Ui.Mouse("click", DockTypeButton(pane));
                Ui.Until(() => deactivated == 2 && menu.Visible);
                Rectangle autoHide = menu.RectangleToScreen(menu.Items[3].Bounds);
                Ui.Mouse("click", new Point(autoHide.X + 10, autoHide.Y + autoHide.Height / 2));
                Ui.Until(() => pane.DockType == DockType.AutoHide);
                Assert.Equal(DockType.AutoHide, pane.DockType);
            }
        }

        [Fact]
        public void TheClickedDocumentBecomesTheActivePane()
        {
            DockMainContainerControl main;
            DockControl first, second;
            using (Form form = ShowTwoDocuments(out main, out first, out second))
            {
                main.TabView.SelectedTab = first;
                Ui.Pump();

                Ui.Mouse("click", Ui.Center(TabRectangle(main.TabView, second)));
                Ui.Until(() => DockManager.Active.ActiveControl == second);
                Assert.Same(second, DockManager.Active.ActiveControl);
                Ui.Mouse("click", Ui.Center(TabRectangle(main.TabView, first)));
                Ui.Until(() => DockManager.Active.ActiveControl == first);
                Assert.Same(first, DockManager.Active.ActiveControl);
            }
        }

        [Fact]
        public void ATabClickedFarAlongTheStripOrPickedFromTheListByKeyIsShownAndTheScrolledStripDrawsEachTabWhole()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main, 600, 200))
            {
                DockControl[] documents = new DockControl[10];
                for (int i = 0; i < documents.Length; i++)
                {
                    main.PutLeft(documents[i] = Ui.Pane("Document " + i));
                    documents[i].DockType = DockType.TabbedDocument;
                }
                main.TabView.SelectedTab = documents[0];
                Ui.Pump();

                // At the tabs' foot the strip's own colour (taken above the tabs) shows only left of
                // the first tab and in the gaps between drawn tabs. A click 3 px past the last gap
                // before the buttons, found from the pixels, lands in the drawn left part of the
                // farthest tab that starts in view and selects it.
                Rectangle view = Ui.ScreenBounds(main.TabView);
                Rectangle scroll = StripButton(main.TabView, ButtonType.ScrollUp);
                int buttons = scroll.Left, foot = scroll.Bottom;
                int gaps = 0, gap = -2;
                Ui.Until(() => (gaps = Gaps(view, buttons, foot, out gap)) > 1);
                Ui.Mouse("click", new Point(view.Left + gap + 3, foot));
                Ui.Until(() => main.TabView.SelectedTab == documents[gaps - 1]);
                Assert.Same(documents[gaps - 1], main.TabView.SelectedTab);

                // By key, Mono closes the tab list without raising ItemClicked.
                Ui.Mouse("click", Ui.Center(StripButton(main.TabView, ButtonType.TabList)));
                Ui.Key("Down Down Down Down Down Down Down Down Down Down Return");
                Ui.Until(() => main.TabView.SelectedTab == documents[9]);
                Assert.Same(documents[9], main.TabView.SelectedTab);
                Assert.True((int)typeof(TabContainerView).GetField("_TabOffset", Hidden).GetValue(main.TabView) < -80);

                // Fully scrolled, along a row through each of the last two tabs, no pixel is the
                // strip's own colour once the strip is painted.
                foreach (DockControl document in new[] { documents[8], documents[9] })
                {
                    Ui.Until(() => Bare(main.TabView, document, view, buttons, foot) == 0);
                    Assert.Equal(0, Bare(main.TabView, document, view, buttons, foot));
                }
            }
        }

        [Fact]
        public void EachDockTypeFromDockableAndBack()
        {
            DockMainContainerControl main;
            DockControl pane, other;
            using (new WindowManager())
            using (Form form = Ui.ShowTwoPanes(out main, out pane, out other))
            {
                RichTextBox typed = new RichTextBox { Dock = DockStyle.Fill };
                pane.Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true });
                other.Controls.Add(typed);
                Ui.Mouse("click", Ui.Center(pane));
                pane.DockType = DockType.Floating;
                Ui.Pump();
                Assert.IsType<FloatForm>(pane.FindForm());
                Assert.True(pane.FindForm().Visible, "float visible");
                // The keys floated away with the pane go where one click puts them.
                Ui.Mouse("click", Ui.Center(other));
                Ui.Key("c");
                Assert.True(Ui.Until(() => typed.Text == "c"), typed.Text);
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
        public void APaneHiddenInAFloatWindowComesBackDocked()
        {
            DockMainContainerControl main;
            DockControl pane, other;
            using (Form form = Ui.ShowTwoPanes(out main, out pane, out other))
            {
                pane.DockType = DockType.Floating;
                pane.DockType = DockType.Dockable;
                pane.DockType = DockType.Hide;
                Ui.Pump();
                pane.DockType = DockType.Dockable;
                Ui.Pump();
                Assert.IsType<DockContainerControl>(pane.Parent);
                Assert.True(pane.Visible && pane.FindForm() != null && pane.FindForm().Visible);
            }
        }

        [Fact]
        public void AClosedDocumentOpensAgainAsATab()
        {
            DockMainContainerControl main;
            DockControl first, second;
            using (Form form = ShowTwoDocuments(out main, out first, out second))
            {
                second.DockType = DockType.Hide;
                Ui.Pump();

                second.DockType = DockType.TabbedDocument;
                Ui.Pump();
                Assert.Equal(DockType.TabbedDocument, second.DockType);
                Assert.Same(second, main.TabView.SelectedTab);
                Assert.True(second.Visible && second.Parent == main.TabView);

                // Made Dockable once closed, it docks as an open document made Dockable does.
                second.DockType = DockType.Hide;
                second.DockType = DockType.Dockable;
                Ui.Pump();
                Assert.IsType<FloatForm>(second.FindForm());
                Assert.True(second.Visible && second.Parent is DockContainerControl);
            }
        }

        [Fact]
        public void AReusedFloatWindowShowsAboveItsOwner()
        {
            DockMainContainerControl main;
            DockControl pane, other;
            using (new OneFloatWindowKept())
            using (Form form = Ui.ShowTwoPanes(out main, out pane, out other))
            {
                // Floated, docked inside its window, then dropped back as a drop does.
                pane.DockType = DockType.Floating;
                Form floatWindow = pane.FindForm();
                pane.DockType = DockType.Dockable;
                ((ICompactContent)pane).Container.RootContainer.RemoveContent(pane);
                main.PutLeft(pane);
                Ui.Pump();

                other.Controls.Add(new TextBox { Dock = DockStyle.Fill });
                other.DockType = DockType.Floating;
                Ui.Pump();
                Assert.Same(floatWindow, other.FindForm());
                Ui.Mouse("click", Ui.Center(other));
                Ui.Until(() => DockManager.Active.ActiveControl == other);
                Assert.Same(other, DockManager.Active.ActiveControl);
            }
        }

        [Fact]
        public void ClosingADocumentFromTheStripHidesItsTabUnlessCancelled()
        {
            DockMainContainerControl main;
            DockControl first, second;
            using (Form form = ShowTwoDocuments(out main, out first, out second))
            {
                main.TabView.SelectedTab = second;
                Ui.Pump();
                bool cancel = true;
                int closing = 0, closed = 0;
                main.TabView.TabClosing += (s, e) => { closing++; e.Cancel = cancel; };
                main.TabView.TabClosed += (s, e) => closed++;

                Ui.Mouse("click", Ui.Center(StripButton(main.TabView, ButtonType.CloseTab)));
                Ui.Until(() => closing == 1);
                Assert.Equal(2, main.TabView.GetAllVisibleTabs().Count);
                Assert.Equal(0, closed);

                cancel = false;
                Ui.Mouse("click", Ui.Center(StripButton(main.TabView, ButtonType.CloseTab)));
                Ui.Until(() => closed == 1);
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
                Assert.False(main.TabView.Contains(text));
            }
        }

        [Fact]
        public void TabsMoveAmongTheVisibleOnesAndTheLastSelectedComesBack()
        {
            TabContainer tabs = new TabContainer();
            TabView hidden = new TabView("Hidden"), a = new TabView("A"), b = new TabView("B"), c = new TabView("C");
            foreach (TabView tab in new[] { hidden, a, b, c })
                tabs.AddTab(tab);
            hidden.Visible = false;

            Assert.True(tabs.MoveTabVisible(c, 0));
            Assert.Equal(new ITab[] { hidden, c, a, b }, new ITab[] { tabs[0], tabs[1], tabs[2], tabs[3] });

            tabs.SelectedTab = c;
            tabs.SelectedTab = a;
            tabs.SelectNearestTab(null);
            Assert.Same(c, tabs.SelectedTab);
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
        public void AFilterMadeWhileFilteringDoesNotStopTheLoopAndADroppedFilterIsFreed()
        {
            DockMainContainerControl main;
            using (Form form = Ui.ShowContainer(out main))
            {
                MakesAFilter target = new MakesAFilter();
                MessageFilter filter = new MessageFilter(new int[] { 0x0200 }, target, true);
                Ui.Mouse("", new Point(form.Left + 20, form.Top + 20));
                Ui.Mouse("", new Point(form.Left + 40, form.Top + 40));
                Assert.True(Ui.Until(() => target.Made > 1));
                filter.Active = false;
            }

            WeakReference dropped = MakeAFilterAndDropIt();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(dropped.IsAlive);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static WeakReference MakeAFilterAndDropIt()
        {
            return new WeakReference(new MessageFilter(0x0200, new MakesAFilter()));
        }
    }
}
