using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using EvroVio.UI.Win32;
using EvroVio.UI.Docking.Layout;

namespace EvroVio.UI.Docking
{
	/// <summary>
	/// Borderless form hosting a floating, dockable or auto-hide dock control.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class FloatForm : System.Windows.Forms.Form, EvroVio.UI.Docking.IFloatForm
	{
		/// <summary>
		/// Thickness in pixels of the self-drawn frame; half of it (2) is what the non-client area
		/// reserves on each bordered side.
		/// </summary>
		const int BorderSize = 4;

		DockType _DockType;
		IDockControl _DockControl;
		WindowStatus _Status;
		AutoHideArea _AutoHideArea;
		/// <summary>
		/// Set only by Exit so that OnFormClosing lets a user-initiated close through instead of
		/// hiding the form.
		/// </summary>
		bool _ForceExit;
#if !WIN32API
		/// <summary>
		/// The frame edge being dragged (its hit-test code), where no system sizing loop follows
		/// the drag (Mono), with the mouse and the bounds at its start.
		/// </summary>
		int _SizingEdge;
		Point _SizingMouse;
		Rectangle _SizingBounds;

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_SizingEdge != 0)
			{
				int dx = MousePosition.X - _SizingMouse.X, dy = MousePosition.Y - _SizingMouse.Y;
				Rectangle r = _SizingBounds;
				if (_SizingEdge == User32.HTLEFT || _SizingEdge == User32.HTTOPLEFT || _SizingEdge == User32.HTBOTTOMLEFT)
					r = Rectangle.FromLTRB(r.Left + dx, r.Top, r.Right, r.Bottom);
				if (_SizingEdge == User32.HTRIGHT || _SizingEdge == User32.HTTOPRIGHT || _SizingEdge == User32.HTBOTTOMRIGHT)
					r.Width += dx;
				if (_SizingEdge == User32.HTTOP || _SizingEdge == User32.HTTOPLEFT || _SizingEdge == User32.HTTOPRIGHT)
					r = Rectangle.FromLTRB(r.Left, r.Top + dy, r.Right, r.Bottom);
				if (_SizingEdge == User32.HTBOTTOM || _SizingEdge == User32.HTBOTTOMLEFT || _SizingEdge == User32.HTBOTTOMRIGHT)
					r.Height += dy;
				Bounds = r;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_SizingEdge = 0;
			Capture = false;
		}

		/// <summary>
		/// Mono selects and focuses a control of every form it shows, ShowWithoutActivation or not:
		/// shown disabled, the form has none to focus, and the focus and the active pane stay where
		/// they were, as on Windows. The handle is read first, so that the window is made enabled (one
		/// made disabled never takes the focus). The window manager drops a hidden window's state
		/// (skip taskbar), without which it focuses the window when it is shown again: the styles
		/// are set again first.
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			bool enabled = Enabled;
			if (value && ShowWithoutActivation && Handle != IntPtr.Zero)
			{
				UpdateStyles();
				Enabled = false;
			}
			base.SetVisibleCore(value);
			Enabled = enabled;
		}
#endif
		
		public DockType DockType
		{
			set
			{
				// Assigning the same dock type again does nothing, so no frame recalculation is
				// forced.
				if (_DockType != value)
				{
					_DockType = value;
					if (_DockType == DockType.Dockable)
					{
						FormBorderStyle = FormBorderStyle.SizableToolWindow;
					}
					else
					{
						FormBorderStyle = FormBorderStyle.None;
					}
					// Changing FormBorderStyle alone does not recompute the non-client area;
					// SWP_FRAMECHANGED makes Windows resend WM_NCCALCSIZE so the new border sizes
					// take effect without moving or resizing the window.
					User32.SetWindowPos(Handle, IntPtr.Zero,
						0,0,0,0, 
						User32.SWP_FRAMECHANGED | 
						User32.SWP_NOMOVE | User32.SWP_NOSIZE);
				}
			}
			get { return _DockType; }
		}
		
		public IDockControl DockControl
		{
			get 
			{
				// Before a dock control is stored, the first child control stands in if it
				// implements IDockControl; otherwise this returns null.
				if (_DockControl == null && Controls.Count > 0)
				{
					Control cb = Controls[0];
					return cb as IDockControl;
				}
				return _DockControl;
			}
		}

		public override System.Drawing.Size MinimumSize
		{
		   get
		   {
		      // When the first child is compact content, its own minimum size wins and any value
		      // assigned through the setter is ignored.
		      if ((Controls.Count > 0) && (Controls[0] is ICompactContent))
		      {
		         ICompactContent icc = (Controls[0] as ICompactContent);
		         return icc.MinimumSize;
		      }
		      else
		         return base.MinimumSize;
		   }
		   set
		   {
		      base.MinimumSize = value;
		   }
		}

		///<summary>Indicates whether to display the form without activating it.</summary>
		///<remarks>Override this property to return true.</remarks>
		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}


		/// <summary>
		/// Creates a new instance of the FloatForm class.
		/// </summary>
		public FloatForm() : this(null)
		{
		}

		/// <summary>
		/// The dockControl argument is not stored; DockControl is found later from the first child
		/// control.
		/// </summary>
		public FloatForm(IDockControl dockControl)
		{
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;

			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			// The field is set directly so the DockType setter's frame change and Handle access
			// are not triggered during construction.
			_DockType = DockType.Floating;
		}

		
		public void UpdateStatus()
		{
			IDockControl ctl = DockControl;
			// Redraws the frame only when the control's status differs from the one last drawn by
			// DrawBorder, avoiding needless non-client repaints.
			if (ctl != null && ctl.Status != _Status)
			{
				User32.RedrawWindow(this.Handle, IntPtr.Zero, IntPtr.Zero, 
					User32.RDW_INVALIDATE | User32.RDW_FRAME | User32.RDW_UPDATENOW);
			}
		}
		
		public void Exit()
		{
			_ForceExit = true;
			this.Close();
		}
		
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// A user close only hides the form so it can be shown again; any other close reason,
			// or a close started by Exit, goes through.
			if (e.CloseReason == CloseReason.UserClosing  && ! _ForceExit)
			{
				e.Cancel = true;
				this.Visible = false;
			}
			base.OnFormClosing(e);
		}
		
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// The default frame is painted first and the custom border is drawn over it;
				// Dockable forms keep the standard sizable tool-window frame.
				case User32.WM_NCPAINT:
					base.WndProc(ref m);

					if (_DockType != DockType.Dockable)
					{
						DrawBorder();
					}

					m.Result = IntPtr.Zero;
					return;
				case User32.WM_NCCALCSIZE:
				{
					RECT rc = new RECT();
					// With wParam 0, lParam points to a single RECT; with wParam 1, to
					// NCCALCSIZE_PARAMS whose first rectangle is the proposed window area.
					if (m.WParam == IntPtr.Zero)
					{
						RECT prc = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT));
						rc = prc;
					}
					else if (m.WParam == (IntPtr)1)
					{
						NCCALCSIZE_PARAMS prc = (NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NCCALCSIZE_PARAMS));
						rc = prc.rgrc1;
					}

					// The default handling runs first, but its client rectangle is then
					// overwritten with the copy taken before the call, shrunk by this form's own
					// border.
					base.WndProc(ref m);
					
					// Reset on every recalculation so DrawBorder sees None unless the content is
					// found on one of the auto-hide edges.
					_AutoHideArea = AutoHideArea.None;

					switch (_DockType)
					{
						case DockType.Floating:
						{
							// Floating forms reserve BorderSize / 2 = 2 pixels on every side, e.g.
							// a 200x100 window leaves a 196x96 client area.
							rc.left = rc.left + BorderSize / 2;
							rc.right = rc.right - BorderSize / 2;
							rc.bottom = rc.bottom - BorderSize / 2;
							rc.top = rc.top + BorderSize / 2;
							break;
						}
						case DockType.Dockable:
						{
							// Dockable forms keep the client rectangle the default handling
							// produced.
							return;
						}
						case DockType.AutoHide:
						{
							// An auto-hide form reserves border only on the side facing away from
							// its edge: a top strip gets a bottom border, a left strip a right
							// one, and so on.
							if (Controls.Count > 0 && Controls[0] is ICompactContent)
							{
								ICompactContainer container = DockManager.GetLastContainerForContent(Controls[0] as ICompactContent);
								if (container != null && container is DockContainerControl)
								{
									DockContainerControl dockContainer = container as DockContainerControl;
									if (Controls[0] is ITab)
									{
										ITabContainer tabContainer = (Controls[0] as ITab).Container;
										if (tabContainer == dockContainer.AutoHideTop)
										{
											_AutoHideArea = AutoHideArea.Top;
											rc.bottom = rc.bottom - BorderSize / 2;
										}
										else if (tabContainer == dockContainer.AutoHideLeft)
										{
											_AutoHideArea = AutoHideArea.Left;
											rc.right = rc.right - BorderSize / 2;
										}
										else if (tabContainer == dockContainer.AutoHideBottom)
										{
											_AutoHideArea = AutoHideArea.Bottom;
											rc.top = rc.top + BorderSize / 2;
										}
										else if (tabContainer == dockContainer.AutoHideRight)
										{
											_AutoHideArea = AutoHideArea.Right;
											rc.left = rc.left + BorderSize / 2;
										}
									}
								}
							}
							break;
						}
					}
					// The adjusted rectangle is written back into whichever structure the message
					// supplied.
					if (m.WParam == IntPtr.Zero)
					{
						RECT prc = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT));
						prc = rc;
						Marshal.StructureToPtr(prc, m.LParam, false);
					}
					else if (m.WParam == (IntPtr)1)
					{
						NCCALCSIZE_PARAMS prc = (NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NCCALCSIZE_PARAMS));
						prc.rgrc1 = rc;
						Marshal.StructureToPtr(prc, m.LParam, false);
					}
					break;
				}
#if !WIN32API
				// A press on the self-drawn frame starts resizing it.
				case User32.WM_NCLBUTTONDOWN:
					if ((int)m.WParam >= User32.HTLEFT && (int)m.WParam <= User32.HTBOTTOMRIGHT)
					{
						_SizingEdge = (int)m.WParam;
						_SizingMouse = MousePosition;
						_SizingBounds = Bounds;
						Capture = true;
						return;
					}
					base.WndProc(ref m);
					break;
#endif
				case User32.WM_NCHITTEST:
				{
					// Hit-testing is only refined outside the client area; points inside keep the
					// default result, and Dockable forms keep the standard frame's results.
					base.WndProc(ref m);
					if (_DockType != DockType.Dockable)
					{
						// Negative coordinates or ones at or past the client size fall in the
						// self-drawn border and map to resize handles, corners checked first.
						Point ptClient = PointToClient(MousePosition);
						int iWidth, iHeight;
						iWidth = ClientSize.Width;
						iHeight = ClientSize.Height;
						// left
						if (ptClient.X < 0)
						{
							if (ptClient.Y < 0)
							{
								m.Result = (IntPtr)User32.HTTOPLEFT;
								return;
							}
							else if (ptClient.Y >= iHeight)
							{
								m.Result = (IntPtr)User32.HTBOTTOMLEFT;
								return;
							}				
							else
							{
								m.Result = (IntPtr)User32.HTLEFT;
								return;
							}
						}
						else if (ptClient.X >= iWidth)
						{
							if (ptClient.Y < 0)
							{
								m.Result = (IntPtr)User32.HTTOPRIGHT;
								return;
							}
							else if (ptClient.Y >= iHeight)
							{
								m.Result = (IntPtr)User32.HTBOTTOMRIGHT;
								return;
							}				
							else
							{
								m.Result = (IntPtr)User32.HTRIGHT;
								return;
							}
						}
						else
						{
							if (ptClient.Y < 0)
							{
								m.Result = (IntPtr)User32.HTTOP;
								return;
							}
							else if (ptClient.Y >= iHeight)
							{
								m.Result = (IntPtr)User32.HTBOTTOM;
								return;
							}				
						}
					}
					break;
				}
				
				default:
					base.WndProc(ref m);
					break;
			}
		}

		/// <summary>
		/// Draws the custom frame through the window DC with the client area clipped out, so only
		/// the non-client strip is painted.
		/// </summary>
		void DrawBorder()
		{
			Rectangle clientRect = User32.GetClientRect(Handle).ToRectangle();
			IntPtr hDC = User32.GetWindowDC(Handle);
			// Border
			BorderSide side = BorderSide.None;
			int offLeft = 0;
			int offTop = 0;
			int offRight = 0;
			int offBottom = 0;
			switch (DockType)
			{
				case DockType.Floating:
				case DockType.Dockable:
				{
					side = BorderSide.All;
					// The right and bottom offsets are the full BorderSize because the drawn width
					// and height are the client size plus these values.
					offLeft = offTop = BorderSize / 2;
					offRight = offBottom = BorderSize;
					break;
				}
				case DockType.AutoHide:
				{
					switch (_AutoHideArea)
					{
						case AutoHideArea.Top:
						{
							side = BorderSide.Bottom;
							offBottom = BorderSize / 2;
							break;
						}
						case AutoHideArea.Left:
						{
							side = BorderSide.Right;
							offRight = BorderSize / 2;
							break;
						}
						case AutoHideArea.Bottom:
						{
							side = BorderSide.Top;
							offTop = BorderSize / 2;
							offBottom = BorderSize / 2;
							break;
						}
						case AutoHideArea.Right:
						{
							side = BorderSide.Left;
							offLeft = BorderSize / 2;
							offRight = BorderSize / 2;
							break;
						}
					}
					break;
				}
			}
			int iWidthWindow = clientRect.Width + offRight;
			int iHeightWindow = clientRect.Height + offBottom;

			// Falls back to the manager's default renderer and an inactive look when no dock
			// control is present.
			IDockRender render = DockManager.DefaultDockRender;
			IDockControl ctrl = DockControl;
			WindowStatus status = WindowStatus.Inactive;
			Graphics g = Graphics.FromHdc(hDC);
			if (ctrl != null)
			{
				render = ctrl.Render;
				status = ctrl.Status;
			}
			// An empty client rectangle is not excluded, so the whole window area is painted.
			if (clientRect.Width > 0 && clientRect.Height > 0)
			{
				g.ExcludeClip(new Rectangle(offLeft, offTop, clientRect.Width, clientRect.Height));
			}
			render.DrawBorder(g, status, DockType, new Rectangle(0, 0, iWidthWindow, iHeightWindow), Rectangle.Empty, side, BorderSize / 2);
			// Remembers the drawn status so UpdateStatus can tell when a redraw is needed.
			_Status = status;
			g.Dispose();
			User32.ReleaseDC(Handle, hDC);
		}
	}
}
