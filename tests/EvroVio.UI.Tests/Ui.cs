using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using EvroVio.UI.Docking;

namespace EvroVio.UI.Tests
{
    /// <summary>
    /// Test helpers: the licence box is closed as a user would (the Enter key, sent with xdotool
    /// to the box's window), and forms are shown and their messages pumped.
    /// </summary>
    /// <summary>A test that shows forms: the licence box closer runs before it starts.</summary>
    public abstract class UiTest
    {
        protected UiTest()
        {
            Ui.Start();
        }
    }

    /// <summary>A window manager (openbox) on the test display while this lives, as on a desktop.</summary>
    sealed class WindowManager : IDisposable
    {
        readonly Process _Process = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false });

        /// <summary>Windows that earlier tests left open are hidden: a manager may keep them on top.</summary>
        public WindowManager()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Hide();
            Thread.Sleep(1000);
        }

        public void Dispose()
        {
            if (!_Process.HasExited)
                _Process.Kill();
            _Process.WaitForExit();
        }
    }

    /// <summary>The active manager's float-window pool keeps one window for reuse while this lives.</summary>
    sealed class OneFloatWindowKept : IDisposable
    {
        public OneFloatWindowKept()
        {
            DockManager.Active.FormFactory.MaxCapacity = 1;
        }

        public void Dispose()
        {
            DockManager.Active.FormFactory.MaxCapacity = 0;
        }
    }

    /// <summary>Counts the mouse moves, presses and releases and the key presses that reach the program's loop,
    /// and notes the forms painted.</summary>
    sealed class InputTaken : IMessageFilter
    {
        public int Moves, Presses, Releases, Keys;
        public readonly HashSet<Control> Painted = new HashSet<Control>();

        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x0200: case 0x00A0: Moves++; break;
                case 0x0201: case 0x0203: case 0x00A1: case 0x00A3: Presses++; break;
                case 0x0202: case 0x00A2: Releases++; break;
                case 0x0100: case 0x0104: Keys++; break;
                case 0x000F:
                    Control painted = Control.FromHandle(m.HWnd);
                    if (painted != null)
                        Painted.Add(painted.TopLevelControl);
                    break;
            }
            return false;
        }
    }

    static class Ui
    {
        public const string LicenseBoxTitle = "EvroVio: Invalid License";
        static int _LicenseBoxesClosed;
        static Thread _Closer;
        static readonly InputTaken _Taken = new InputTaken();

        public static int LicenseBoxesClosed { get { return _LicenseBoxesClosed; } }

        /// <summary>Starts the box closer, then lets UserInterfaceManager check its licence.</summary>
        public static void Start()
        {
            if (_Closer != null)
                return;
            _Closer = new Thread(CloseLicenseBoxes) { IsBackground = true };
            _Closer.Start();
            Application.AddMessageFilter(_Taken);
            RuntimeHelpers.RunClassConstructor(typeof(UserInterfaceManager).TypeHandle);
        }

        static void CloseLicenseBoxes()
        {
            string lastBox = null;
            while (true)
            {
                string window = Xdotool("search --onlyvisible --name \"" + LicenseBoxTitle + "\"").Trim();
                if (window.Length > 0)
                {
                    window = window.Split('\n')[0];
                    if (window != lastBox)
                    {
                        lastBox = window;
                        Interlocked.Increment(ref _LicenseBoxesClosed);
                    }
                    Thread.Sleep(300);
                    Xdotool("key --window " + window + " Return");
                }
                Thread.Sleep(100);
            }
        }

        public static string Xdotool(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>Shows the form at the top left of the screen and pumps its messages until it is painted.</summary>
        public static T Show<T>(T form) where T : Form
        {
            Start();
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new System.Drawing.Point(0, 0);
            _Taken.Painted.Clear();
            form.Show();
            Until(() => _Taken.Painted.Contains(form));
            Pump();
            return form;
        }

        public static System.Drawing.Rectangle ScreenBounds(Control control)
        {
            return control.RectangleToScreen(control.ClientRectangle);
        }

        public static System.Drawing.Point Center(Control control)
        {
            return Center(ScreenBounds(control));
        }

        public static System.Drawing.Point Center(System.Drawing.Rectangle r)
        {
            return new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        /// <summary>Runs the message loop (message filters included) for a while.</summary>
        public static void Pump(int milliseconds = 150)
        {
            ApplicationContext context = new ApplicationContext();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = milliseconds })
            {
                timer.Tick += (sender, e) => { timer.Stop(); context.ExitThread(); };
                timer.Start();
                Application.Run(context);
            }
        }

        /// <summary>Pumps until the state holds or the limit (ms) passes, and returns the state.</summary>
        public static bool Until(Func<bool> state, int limit = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!state() && watch.ElapsedMilliseconds < limit)
                Pump(25);
            return state();
        }

        /// <summary>A form holding a main docking container, shown at the top left.</summary>
        public static Form ShowContainer(out DockMainContainerControl main, int width = 600, int height = 400)
        {
            Form form = new Form { ClientSize = new System.Drawing.Size(width, height) };
            main = new DockMainContainerControl { Dock = DockStyle.Fill };
            form.Controls.Add(main);
            return Show(form);
        }

        /// <summary>A shown main container with one pane put left and one put right.</summary>
        public static Form ShowTwoPanes(out DockMainContainerControl main, out DockControl left, out DockControl right, int width = 600, int height = 400)
        {
            Form form = ShowContainer(out main, width, height);
            left = Pane("Left");
            right = Pane("Right");
            main.PutLeft(left);
            main.PutRight(right);
            Pump();
            return form;
        }

        public static DockControl Pane(string caption)
        {
            return new DockControl { Caption = caption, TabTitle = caption };
        }

        /// <summary>Moves the real mouse (xdotool) to a screen point and gives the action there,
        /// waits until the program has taken the move (Mono drops a move queued behind another),
        /// the press and the release, then pumps.</summary>
        public static void Mouse(string action, System.Drawing.Point screen)
        {
            bool move = Cursor.Position != screen;
            int moves = _Taken.Moves, presses = _Taken.Presses, releases = _Taken.Releases;
            Xdotool("mousemove " + screen.X + " " + screen.Y + (action.Length > 0 ? " " + action + " 1" : ""));
            Until(() => (!move || _Taken.Moves > moves) && (action != "click" && action != "mousedown" || _Taken.Presses > presses)
                && (action != "click" && action != "mouseup" || _Taken.Releases > releases));
            Pump();
        }

        /// <summary>Presses the keys (xdotool names, space separated), waits until the program has taken them, then pumps.</summary>
        public static void Key(string keys)
        {
            int taken = _Taken.Keys;
            Xdotool("key " + keys);
            Until(() => _Taken.Keys >= taken + keys.Split(' ').Length);
            Pump();
        }
    }
}
