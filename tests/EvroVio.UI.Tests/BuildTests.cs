using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using EvroVio.UI.Docking;
using Xunit;

namespace EvroVio.UI.Tests
{
    public class BuildTests : UiTest
    {
        [Fact]
        public void ExampleLayoutPutsPanesAtTheirSides()
        {
            using (DockingExample.MainForm form = Ui.Show(new DockingExample.MainForm()))
            {
                DockMainContainerControl main = form.Main;
                Rectangle area = main.RectangleToScreen(main.ClientRectangle);
                Rectangle left = Ui.ScreenBounds(form.Explorer), right = Ui.ScreenBounds(form.Properties);
                Rectangle bottom = Ui.ScreenBounds(form.Output), document = Ui.ScreenBounds(main.TabView);

                foreach (Rectangle r in new[] { left, right, bottom, document })
                {
                    Assert.False(r.IsEmpty);
                    Assert.True(area.Contains(r), r + " outside " + area);
                }
                Assert.True(left.Right <= document.Left && document.Right <= right.Left);
                Assert.True(left.Bottom <= bottom.Top && right.Bottom <= bottom.Top && document.Bottom <= bottom.Top);
            }
        }

        [Fact]
        public void LicenseCheckRefusesAndTheLibraryGoesOn()
        {
            Ui.Start();
            Assert.False(LicenseManager.IsLicensed(typeof(UserInterfaceManager)));
            int closed = Ui.LicenseBoxesClosed;
            UserInterfaceManager.CheckLicense();
            Assert.Equal(closed + 1, Ui.LicenseBoxesClosed);

            using (Form form = Ui.Show(new Form { ClientSize = new Size(300, 200) }))
            {
                DockMainContainerControl main = new DockMainContainerControl { Dock = DockStyle.Fill };
                form.Controls.Add(main);
                DockControl pane = new DockControl { Caption = "Pane" };
                main.PutLeft(pane);
                Ui.Pump();
                Assert.True(pane.Visible && pane.Width > 0);
            }
        }

        [Fact]
        public void DockPositionConverterReadsAndWritesText()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(DockPosition));
            Assert.IsType<DockPositionConverter>(converter);
            DockPosition nested = new DockPosition(5, 1);
            string text = converter.ConvertToInvariantString(nested);
            Assert.Equal("5, 1", text);
            Assert.Equal(nested, converter.ConvertFromInvariantString(text));
            Assert.Equal(DockPosition.Left, converter.ConvertFromInvariantString("0, 0"));

            InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(nested, typeof(InstanceDescriptor));
            Assert.Equal(nested, descriptor.Invoke());

            Assert.Throws<ArgumentException>(() => converter.ConvertFromInvariantString("1, 2, 3"));
            Assert.ThrowsAny<Exception>(() => converter.ConvertFromInvariantString("left, 0"));
        }
    }
}
