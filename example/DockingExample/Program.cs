using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvroVio.UI;
using EvroVio.UI.Docking;

namespace DockingExample
{
    /// <summary>
    /// One form with an active DockManager and a main docking container holding a few panes:
    /// try docking, floating, auto-hide, tabbed documents and dragging by hand.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The optional argument is a render style (None, Blue, Silver, Olive, Themed) or a skin
        /// file, painted with RenderStyle.Custom.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length > 0 && File.Exists(args[0]))
            {
                UserInterfaceManager.Active.Skin = new Skin(args[0]);
                UserInterfaceManager.Active.RenderStyle = RenderStyle.Custom;
            }
            else if (args.Length > 0)
                UserInterfaceManager.Active.RenderStyle = (RenderStyle)Enum.Parse(typeof(RenderStyle), args[0], true);
            Application.Run(new MainForm());
        }
    }

    public class MainForm : Form
    {
        public readonly DockMainContainerControl Main = new DockMainContainerControl();
        public readonly DockControl Explorer = CreatePane("Explorer", new TreeView());
        public readonly DockControl Properties = CreatePane("Properties", new PropertyGrid());
        public readonly DockControl Output = CreatePane("Output", new TextBox { Multiline = true, Text = "Output" });
        public readonly DockControl Document = CreatePane("Document", new RichTextBox { Text = "A tabbed document" });

        public MainForm()
        {
            Text = "EvroVio docking example";
            ClientSize = new Size(800, 560);

            DockManager manager = new DockManager();
            manager.IsActive = true;
            manager.FormFactory.MaxCapacity = 2;

            Main.Dock = DockStyle.Fill;
            Controls.Add(Main);

            Main.PutLeft(Explorer);
            Main.PutRight(Properties);
            Main.PutBottom(Output);
            Main.PutLeft(Document);
            Document.DockType = DockType.TabbedDocument;
        }

        static DockControl CreatePane(string caption, Control content)
        {
            DockControl pane = new DockControl();
            pane.Caption = caption;
            pane.TabTitle = caption;
            content.Dock = DockStyle.Fill;
            pane.Controls.Add(content);
            return pane;
        }
    }
}
