// Stand-in for user32.dll, which does not exist under Mono on Linux: the user32 functions that
// src/Win32/User32.cs declares for Windows, done in managed code on Mono's X11 WinForms driver
// (its internal XplatUI and Hwnd classes, reached by reflection) and libX11 for the stacking order.
#if !WIN32API
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvroVio.UI.Win32 {
	internal static partial class User32 {
		const BindingFlags Any = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Type XplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
		static readonly Type Hwnd = typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd");
		static readonly Dictionary<IntPtr, Graphics> _WindowDCs = new Dictionary<IntPtr, Graphics>();
		static IntPtr _Display;

		static object CallXplatUI(string name, params object[] args) {
			foreach (MethodInfo method in XplatUI.GetMethods(Any))
				if (method.Name == name && method.GetParameters().Length == args.Length)
					return method.Invoke(null, args);
			throw new MissingMethodException("XplatUI", name);
		}

		/// <summary>The X window that holds the non-client area of the window with this handle.</summary>
		static IntPtr WholeWindow(IntPtr hWnd) {
			object hwnd = Hwnd.GetMethod("ObjectFromHandle", Any).Invoke(null, new object[] { hWnd });
			return (hwnd == null) ? hWnd : (IntPtr)Hwnd.GetProperty("WholeWindow", Any).GetValue(hwnd, null);
		}

		public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam) {
			Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
			return (IntPtr)CallXplatUI("SendMessage", hWnd, Enum.ToObject(msgType, (int)msg), wParam, lParam);
		}

		public static IntPtr GetCapture() {
			object[] args = new object[] { IntPtr.Zero, false, Rectangle.Empty };
			CallXplatUI("GrabInfo", args);
			return (IntPtr)args[0];
		}

		public static RECT GetClientRect(IntPtr hWnd) {
			Control control = Control.FromHandle(hWnd);
			RECT rect = new RECT();
			if (control != null) {
				rect.right = control.ClientSize.Width;
				rect.bottom = control.ClientSize.Height;
			}
			return rect;
		}

		/// <summary>
		/// A DC over the whole window, non-client area included: under Mono a DC is the native
		/// graphics object, which Graphics.FromHdc accepts.
		/// </summary>
		public static IntPtr GetWindowDC(IntPtr hWnd) {
			Graphics g = Graphics.FromHwnd(WholeWindow(hWnd));
			IntPtr hDC = g.GetHdc();
			_WindowDCs[hDC] = g;
			return hDC;
		}

		public static int ReleaseDC(IntPtr hWnd, IntPtr hDC) {
			Graphics g;
			if (!_WindowDCs.TryGetValue(hDC, out g))
				return 0;
			_WindowDCs.Remove(hDC);
			g.ReleaseHdc(hDC);
			g.Dispose();
			return 1;
		}

		public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags) {
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return false;
			if ((uFlags & SWP_NOMOVE) == 0)
				control.Location = new Point(x, y);
			if ((uFlags & SWP_NOSIZE) == 0)
				control.Size = new Size(cx, cy);
			if ((uFlags & SWP_FRAMECHANGED) != 0) {
				// As WM_SIZE does on Windows, a new client size lays the control out again.
				Size clientSize = control.ClientSize;
				CallXplatUI("RequestNCRecalc", hWnd);
				if (control.ClientSize != clientSize) {
					control.PerformLayout(control, "Bounds");
					control.Invalidate();
				}
			}
			// Raised only: Mono's call with no window to place after would also activate it.
			if ((uFlags & SWP_NOZORDER) == 0 && hWndInsertAfter == new IntPtr(HWND_TOP))
				CallXplatUI("SetZOrder", hWnd, IntPtr.Zero, true, false);
			if ((uFlags & SWP_NOACTIVATE) == 0 && control is Form && control.Visible)
				((Form)control).Activate();
			return true;
		}

		public static bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags) {
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return false;
			if ((flags & RDW_INVALIDATE) != 0)
				control.Invalidate(true);
			if ((flags & RDW_UPDATENOW) != 0) {
				control.Update();
				if ((flags & RDW_FRAME) != 0)
					SendMessage(hWnd, WM_NCPAINT, new IntPtr(1), IntPtr.Zero);
			}
			else if ((flags & RDW_FRAME) != 0)
				CallXplatUI("InvalidateNC", hWnd);
			return true;
		}

		/// <summary>
		/// The deepest visible window of this program at the screen point, looking through windows
		/// that answer WM_NCHITTEST with HTTRANSPARENT; zero where there is none.
		/// </summary>
		public static IntPtr WindowFromPoint(POINT point) {
			Point pt = new Point(point.x, point.y);
			List<Form> forms = new List<Form>();
			foreach (Form form in Application.OpenForms)
				if (form.Visible && form.IsHandleCreated && form.Bounds.Contains(pt))
					forms.Add(form);
			List<IntPtr> stacking = StackingOrder();
			forms.Sort(delegate(Form a, Form b) {
				return stacking.IndexOf(TopWindow(b.Handle)).CompareTo(stacking.IndexOf(TopWindow(a.Handle)));
			});
			foreach (Form form in forms) {
				Control found = ChildFromPoint(form, pt);
				if (found != null)
					return found.Handle;
			}
			return IntPtr.Zero;
		}

		static Control ChildFromPoint(Control control, Point pt) {
			if (!control.Visible || !control.IsHandleCreated)
				return null;
			if (control.Parent != null && !control.Parent.RectangleToScreen(control.Bounds).Contains(pt))
				return null;
			if (SendMessage(control.Handle, WM_NCHITTEST, IntPtr.Zero, new IntPtr((pt.Y << 16) | (pt.X & 0xFFFF))) == new IntPtr(HTTRANSPARENT))
				return null;
			if (control.RectangleToScreen(control.ClientRectangle).Contains(pt)) {
				foreach (Control child in control.Controls) {
					Control found = ChildFromPoint(child, pt);
					if (found != null)
						return found;
				}
			}
			return control;
		}

		#region X11 stacking order
		[DllImport("libX11")]
		static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11")]
		static extern IntPtr XDefaultRootWindow(IntPtr display);
		[DllImport("libX11")]
		static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
		[DllImport("libX11")]
		static extern int XFree(IntPtr data);

		static IntPtr[] QueryTree(IntPtr window, out IntPtr parent) {
			IntPtr root, children;
			int count;
			parent = IntPtr.Zero;
			if (XQueryTree(_Display, window, out root, out parent, out children, out count) == 0)
				return new IntPtr[0];
			IntPtr[] result = new IntPtr[count];
			for (int i = 0; i < count; i++)
				result[i] = Marshal.ReadIntPtr(children, i * IntPtr.Size);
			if (children != IntPtr.Zero)
				XFree(children);
			return result;
		}

		/// <summary>The children of the root window, bottom first.</summary>
		static List<IntPtr> StackingOrder() {
			if (_Display == IntPtr.Zero)
				_Display = XOpenDisplay(IntPtr.Zero);
			IntPtr parent;
			return new List<IntPtr>(QueryTree(XDefaultRootWindow(_Display), out parent));
		}

		/// <summary>The ancestor of the window that is a child of the root window.</summary>
		static IntPtr TopWindow(IntPtr window) {
			IntPtr root = XDefaultRootWindow(_Display), parent;
			while (true) {
				QueryTree(window, out parent);
				if (parent == root || parent == IntPtr.Zero)
					return window;
				window = parent;
			}
		}
		#endregion
	}
}
#endif
