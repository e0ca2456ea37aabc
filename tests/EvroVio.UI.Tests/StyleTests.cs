/*
 * Checks the colour tables behind each render style, the events and renderer update on a style
 * change, loading a skin file, and painting with a custom skin. Tests that change
 * UserInterfaceManager.Active save its RenderStyle first and put it back in finally, since Active
 * is static and later tests read it. Skin markup goes into temporary files through WriteSkin, and
 * each file is deleted after use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvroVio.UI.Docking;
using Xunit;

namespace EvroVio.UI.Tests
{
    public class StyleTests : UiTest
    {
        /// <summary>The colours DockRender, DockControl and the selector read.</summary>
        static readonly SkinColors[] Painted =
        {
            SkinColors.CaptionUnselected, SkinColors.CaptionUnselectedEnd, SkinColors.CaptionHoveredUnselected, SkinColors.CaptionHoveredUnselectedEnd,
            SkinColors.CaptionSelected, SkinColors.CaptionSelectedEnd, SkinColors.CaptionHoveredSelected, SkinColors.CaptionHoveredSelectedEnd,
            SkinColors.FloatingTabUnselected, SkinColors.FloatingTabHoveredUnselected, SkinColors.FloatingTabSelected, SkinColors.FloatingTabHoveredSelected,
            SkinColors.FloatingTabUnselectedText, SkinColors.FloatingTabHoveredUnselectedText, SkinColors.FloatingTabSelectedText, SkinColors.FloatingTabHoveredSelectedText,
            SkinColors.TabSelected, SkinColors.TabHoveredSelected, SkinColors.TabUnselected, SkinColors.TabHoveredUnselected,
            SkinColors.AutoHideTabSelected, SkinColors.AutoHideTabHoveredSelected, SkinColors.AutoHideTabUnselected, SkinColors.AutoHideTabHoveredUnselected,
            SkinColors.DockTabSelected, SkinColors.DockTabHoveredSelected, SkinColors.DockTabUnselected, SkinColors.DockTabHoveredUnselected,
            SkinColors.DocumentTabSelected, SkinColors.DocumentTabHoveredSelected, SkinColors.DocumentTabUnselected, SkinColors.DocumentTabHoveredUnselected,
            SkinColors.DockTabSelectedBorder, SkinColors.DockTabHoveredSelectedBorder, SkinColors.DockTabUnselectedBorder, SkinColors.DockTabHoveredUnselectedBorder,
            SkinColors.DocumentTabSelectedBorder, SkinColors.DocumentTabHoveredSelectedBorder, SkinColors.DocumentTabUnselectedBorder, SkinColors.DocumentTabHoveredUnselectedBorder,
            SkinColors.ControlBack, SkinColors.DockingSelectAreaBackColor
        };

        [Fact]
        public void EveryStyleFillsWhatThePainterReadsAndTheStylesDiffer()
        {
            UserInterfaceManager manager = new UserInterfaceManager(false);
            HashSet<Color> headings = new HashSet<Color>();
            foreach (RenderStyle style in new[] { RenderStyle.None, RenderStyle.Blue, RenderStyle.Silver, RenderStyle.Olive })
            {
                ColorTable table = manager.GetStyledColorTable(style);
                // Every listed colour must be set; an empty Color means the style left it out.
                foreach (SkinColors name in Painted)
                    Assert.False(table[name].IsEmpty, style + " lacks " + name);
                // The selected caption's end colour and the floating tab's selected text must fall
                // on opposite sides of 0.5 brightness, so one is light and the other dark.
                Assert.NotEqual(table[SkinColors.CaptionSelectedEnd].GetBrightness() > 0.5f, table[SkinColors.FloatingTabSelectedText].GetBrightness() > 0.5f);
                // Selected and unselected captions must differ in every style.
                Assert.NotEqual(table[SkinColors.CaptionSelected], table[SkinColors.CaptionUnselected]);
                headings.Add(table[SkinColors.CaptionUnselectedEnd]);
            }
            // Four styles giving four different unselected heading end colours means no two styles
            // share that colour.
            Assert.Equal(4, headings.Count);
        }

        [Fact]
        public void AStyleChangeRaisesTheEventsAndChangesTheRenderersTable()
        {
            UserInterfaceManager active = UserInterfaceManager.Active;
            RenderStyle before = active.RenderStyle;
            // Created before the change, so it shows that an existing renderer follows the active
            // manager's table.
            DockRender render = new DockRender();
            try
            {
                active.RenderStyle = RenderStyle.Blue;
                Assert.Same(active.BlueColorTable, render.ColorTable);
                int changed = 0, activeChanged = 0;
                // Both handlers are kept in variables so they can be removed before the asserts,
                // leaving nothing attached if an assert fails.
                RenderStyleChangedEventHandler onChanged = (s, e) => changed++, onActive = (s, e) => activeChanged++;
                active.RenderStyleChanged += onChanged;
                UserInterfaceManager.ActiveRenderStyleChanged += onActive;

                active.RenderStyle = RenderStyle.Olive;

                active.RenderStyleChanged -= onChanged;
                UserInterfaceManager.ActiveRenderStyleChanged -= onActive;
                // One change must raise the instance event and the static one exactly once each.
                Assert.Equal(1, changed);
                Assert.Equal(1, activeChanged);
                Assert.Same(active.OliveColorTable, render.ColorTable);
            }
            finally
            {
                // Restores the style found before the test, whatever failed.
                active.RenderStyle = before;
                render.Dispose();
            }
        }

        static string WriteSkin(string body)
        {
            string file = Path.GetTempFileName();
            // The body goes inside a Skin root element; the caller deletes the temporary file.
            File.WriteAllText(file, "<Skin>" + body + "</Skin>");
            return file;
        }

        [Fact]
        public void ASkinLoadsFromAFileAndRefusesUnknownNames()
        {
            // Colours are given by name and by hex value, and the font by family and size.
            string file = WriteSkin("<Color Name=\"CaptionSelected\" Value=\"Red\" /><Color Name=\"ControlBack\" Value=\"#102030\" /><Font Name=\"TabFont\" Value=\"Arial, 9pt\" />");
            Skin skin = new Skin(file);
            // Compared as ARGB values, since Color equality also weighs whether a colour is named,
            // and Red is a named colour.
            Assert.Equal(Color.Red.ToArgb(), skin.ColorTable[SkinColors.CaptionSelected].ToArgb());
            // The hex value splits into red 0x10, green 0x20 and blue 0x30.
            Assert.Equal(Color.FromArgb(0x10, 0x20, 0x30), skin.ColorTable[SkinColors.ControlBack]);
            // "9pt" must give a 9-point font.
            Assert.Equal(9f, skin.TabFont.Size);
            File.Delete(file);

            string bad = WriteSkin("<Color Name=\"NoSuchColour\" Value=\"Red\" />");
            // An unknown colour or font name throws ArgumentException instead of being ignored.
            Assert.Throws<ArgumentException>(() => new Skin(bad));
            File.Delete(bad);
            string badFont = WriteSkin("<Font Name=\"NoSuchFont\" Value=\"Arial, 9pt\" />");
            Assert.Throws<ArgumentException>(() => new Skin(badFont));
            File.Delete(badFont);
        }

        [Fact]
        public void CustomPaintsWithTheSkinsTable()
        {
            UserInterfaceManager active = UserInterfaceManager.Active;
            RenderStyle before = active.RenderStyle;
            // Both ends of the unselected caption are red, so any gradient between them is solid
            // red wherever it is sampled.
            string file = WriteSkin("<Color Name=\"CaptionUnselected\" Value=\"Red\" /><Color Name=\"CaptionUnselectedEnd\" Value=\"Red\" />");
            DockMainContainerControl main;
            try
            {
                active.Skin = new Skin(file);
                // Custom selects the skin's table, which the pane then paints with.
                active.RenderStyle = RenderStyle.Custom;
                using (Form form = Ui.ShowContainer(out main))
                {
                    DockControl pane = Ui.Pane("Pane");
                    main.PutLeft(pane);
                    Ui.Pump();
                    using (Bitmap bitmap = new Bitmap(pane.Width, pane.Height))
                    {
                        pane.DrawToBitmap(bitmap, new Rectangle(Point.Empty, pane.Size));
                        // The pixel 8 rows down and 60 from the right edge falls in the pane's
                        // heading and must be the skin's red.
                        Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(pane.Width - 60, 8).ToArgb());
                    }
                }
            }
            finally
            {
                // Clears the skin and restores the style so that later tests see the look they
                // expect.
                active.Skin = null;
                active.RenderStyle = before;
                File.Delete(file);
            }
        }
    }
}
