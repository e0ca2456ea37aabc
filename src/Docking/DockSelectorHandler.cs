/*
 * Shows dock-target indicators during a drag, using two pairs of borderless, topmost tool windows:
 * one pair for the near indicator and one for the far indicator. In each pair, a half-transparent
 * back window shades part of the target bounds, and an opaque front window is clipped to a shape
 * that a subclass supplies. Display and DisplayFar store screen bounds, get the shape region,
 * center the front window on the bounds and show both windows. Hide and HideFar clear the bounds
 * and hide the windows. Front windows pass drag, mouse and paint events to virtual hooks, and
 * setting SelectorArea recomputes which part of the stored bounds the back windows shade.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvroVio.UI.Docking
{
	public class DockSelectorHandler
	{
		#region internal handler form
		/// <summary>
		/// Window that covers the whole target bounds at half opacity. Its Region limits the shaded
		/// part, and its hit-test answer lets mouse and drag input fall through to the windows
		/// below.
		/// </summary>
		private class DockSelectorHandlerFormBack : Form
		{
			private DockSelectorHandler _Handler;

			public DockSelectorHandlerFormBack(DockSelectorHandler handler)
			{
				AllowDrop = true;
				AutoScaleMode = AutoScaleMode.None;
				ControlBox = false;
				Opacity = 0.5;
				FormBorderStyle = FormBorderStyle.None;
				ShowIcon = false;
				ShowInTaskbar = false;
				SizeGripStyle = SizeGripStyle.Hide;
				StartPosition = FormStartPosition.Manual;
				TopMost = true;

				// Disabled so the window takes no keyboard or mouse input of its own.
				Enabled = false;

				SetStyle(ControlStyles.UserPaint, true);
				// Not double buffered: Mono then shows the whole window and ignores its Region.
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.Selectable, false);
				SetStyle(ControlStyles.ResizeRedraw, false);

				this._Handler = handler;
			}

			#region properties
			public override Color BackColor
			{
				get
				{
					// An Empty or system-default color counts as unset and falls back to the
					// active skin's selection color, so assigning the default color also gives the
					// skin color.
					if (base.BackColor == Color.Empty ||
						base.BackColor == Control.DefaultBackColor)
					{
						return UserInterfaceManager.Active.DefaultColorTable[SkinColors.DockingSelectAreaBackColor];
					}
					return base.BackColor;
				}
				set
				{
					base.BackColor = value;
				}
			}

			protected override CreateParams CreateParams
			{
				get
				{
					// The tool-window style keeps these windows out of the taskbar and the Alt+Tab
					// list.
					CreateParams cp = base.CreateParams;
					cp.ExStyle |= 0x00000080; // WS_EX_TOOLWINDOW
					return cp;
				}
			}

			protected override bool ShowWithoutActivation
			{
				get { return true; }
			}
			#endregion
			#region event handlers
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == Win32.User32.WM_NCHITTEST)
				{
					m.Result = new IntPtr(Win32.User32.HTTRANSPARENT);
					return;
				}
				base.WndProc(ref m);
			}
			protected override void SetVisibleCore(bool value)
			{
				// Without a handler, every request to show the window is turned into a hide.
				value = value && this._Handler != null;
				base.SetVisibleCore(value);
			}
			protected override void OnPaint(PaintEventArgs e)
			{
				using (SolidBrush br = new SolidBrush(BackColor))
					e.Graphics.FillRectangle(br, ClientRectangle);
			}
			#endregion
		}
		/// <summary>
		/// Opaque window whose Region is the indicator shape from GetSelectorRegion or
		/// GetSelectorFarRegion. The same class serves both the near and the far indicator.
		/// </summary>
		private class DockSelectorHandlerForm : Form
		{
			private DockSelectorHandler _Handler;

			public DockSelectorHandlerForm(DockSelectorHandler handler)
			{
				AllowDrop = true;
				AutoScaleMode = AutoScaleMode.None;
				ControlBox = false;
				Opacity = 1.0;
				FormBorderStyle = FormBorderStyle.None;
				ShowIcon = false;
				ShowInTaskbar = false;
				SizeGripStyle = SizeGripStyle.Hide;
				StartPosition = FormStartPosition.Manual;
				TopMost = true;

				Enabled = false;

				SetStyle(ControlStyles.UserPaint, true);
				// Not double buffered: Mono then shows the whole window and ignores its Region.
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.Selectable, false);
				SetStyle(ControlStyles.ResizeRedraw, false);

				this._Handler = handler;
			}

			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					cp.ExStyle |= 0x00000080; // WS_EX_TOOLWINDOW
					return cp;
				}
			}

			protected override bool ShowWithoutActivation
			{
				get { return true; }
			}

			#region event handlers
			protected override void SetVisibleCore(bool value)
			{
				value = value && this._Handler != null;
				base.SetVisibleCore(value);
			}
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == Win32.User32.WM_NCHITTEST)
				{
					// LParam packs screen coordinates as two 16-bit halves. Casting each half to
					// short keeps negative coordinates on multi-monitor layouts; a low word of
					// 0xFFF6 gives x = -10.
					uint pos = (uint)m.LParam;
					Point cPos = new Point((short)(pos & 0x0000FFFF), (short)((pos & 0xFFFF0000) >> 16));
					// Points outside the shape report transparent, so the window under the cut-out
					// area receives the input.
					if (!Region.IsVisible(PointToClient(cPos)))
					{
						m.Result = new IntPtr(Win32.User32.HTTRANSPARENT);
						return;
					}
				}
				base.WndProc(ref m);
			}
			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);
				// The pointer now: under Mono this message can still carry the previous position,
				// relative to the previous window. Mono also sends it outside the indicator shape,
				// where the window is transparent (WM_NCHITTEST) and the area is another window's.
				if (Region.IsVisible(PointToClient(MousePosition)))
					OnDragOverSelector(MousePosition);
			}
			protected override void OnDragOver(DragEventArgs e)
			{
				base.OnDragOver(e);
				// DragEventArgs carries screen coordinates; the private method below converts them
				// to client coordinates.
				OnDragOverSelector(new Point(e.X, e.Y));
			}
			private void OnDragOverSelector(Point pt)
			{
				if (this._Handler != null)
				{
					// Comparing this window with the handler's fields decides which hook to call,
					// because both front windows are the same class.
					if (this == this._Handler._SelectorForm)
						this._Handler.OnDragOverSelector(PointToClient(pt));
					else if (this == this._Handler._SelectorFarForm)
						this._Handler.OnDragOverFarSelector(PointToClient(pt));
				}
			}
			protected override void OnDragLeave(EventArgs e)
			{
				base.OnDragLeave(e);
				if (this._Handler != null)
					this._Handler.OnLeaveSelector();
			}
			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				if (this._Handler != null)
				{
					if (this == this._Handler._SelectorForm)
					{
						// Empty bounds mean Hide or HideFar already ran, so nothing is drawn.
						if (!this._Handler._ScreenBounds.IsEmpty)
							this._Handler.DrawSelector(e.Graphics);
					}
					else if (this == this._Handler._SelectorFarForm)
					{
						if (!this._Handler._ScreenFarBounds.IsEmpty)
							this._Handler.DrawFarSelector(e.Graphics);
					}
				}
			}
			#endregion
		}
		#endregion
		#region internal fields and private methods

		/// <summary>
		/// The back windows shade the chosen area and the front windows show the indicator shapes;
		/// the near and far pairs work independently.
		/// </summary>
		private DockSelectorHandlerFormBack _SelectorFormBack;
		private DockSelectorHandlerFormBack _SelectorFarFormBack;
		private DockSelectorHandlerForm _SelectorForm;
		private DockSelectorHandlerForm _SelectorFarForm;
		/// <summary>
		/// Screen rectangles last passed to Display and DisplayFar, or Empty after Hide and
		/// HideFar. UpdateArea derives the shaded parts from them, and the paint code treats Empty
		/// as hidden.
		/// </summary>
		private Rectangle _ScreenBounds;
		private Rectangle _ScreenFarBounds;
		private DockSelectorArea _SelectorArea;

		public bool Visible
		{
			get { return this._SelectorForm.Visible; }
		}
		public bool VisibleFar
		{
			get { return this._SelectorFarForm.Visible; }
		}
		public Rectangle ScreenBounds
		{
			get { return this._ScreenBounds; }
		}
		public Rectangle ScreenFarBounds
		{
			get { return this._ScreenFarBounds; }
		}
		public DockSelectorArea SelectorArea
		{
			get
			{
				return this._SelectorArea;
			}
			set
			{
				// Regions are rebuilt only when the value actually changes.
				if (this._SelectorArea != value)
				{
					this._SelectorArea = value;
					UpdateArea();
				}
			}
		}

		public DockSelectorHandler()
		{
			// Each window keeps this handler so that its events and painting reach the virtual
			// hooks.
			this._SelectorFormBack = new DockSelectorHandlerFormBack(this);
			this._SelectorFarFormBack = new DockSelectorHandlerFormBack(this);
			this._SelectorForm = new DockSelectorHandlerForm(this);
			this._SelectorFarForm = new DockSelectorHandlerForm(this);
			this._ScreenBounds = Rectangle.Empty;
			this._ScreenFarBounds = Rectangle.Empty;
			this._SelectorArea = DockSelectorArea.None;
		}

		public void Display(Rectangle screenBounds)
		{
			this._ScreenBounds = screenBounds;
			if (!this._ScreenBounds.IsEmpty)
			{
				Region selReg = GetSelectorRegion();
				if (selReg != null)
				{
					Rectangle r0;
					using (Graphics g = this._SelectorForm.CreateGraphics())
						r0 = Rectangle.Ceiling(selReg.GetBounds(g));
					Rectangle r1 = this._ScreenBounds;
					int dw = r1.Width - r0.Width;
					int dh = r1.Height - r0.Height;
					// Inflating by minus half the difference centers the shape. For bounds of
					// 200x100 and a shape of 80x60, Inflate(-60, -20) gives 80x60 at offset (60,
					// 20). For an odd difference of 121, -60 leaves the window 81 wide.
					r1.Inflate(-dw / 2, -dh / 2);

					if (this._SelectorForm.Region != selReg)
						this._SelectorForm.Region = selReg;

					// With no area chosen, the back window gets an empty region, so it is shown
					// but shades nothing.
					if (this._SelectorArea == DockSelectorArea.None)
					{
						Region selRegBack = new Region();
						selRegBack.MakeEmpty();
						this._SelectorFormBack.Region = selRegBack;
					}

					this._SelectorFormBack.DesktopBounds = this._ScreenBounds;
					this._SelectorForm.DesktopBounds = r1;

					// The first Show of the back window can cover the far indicator, so the far
					// front window is raised again.
					if (!this._SelectorFormBack.Visible)
					{
						this._SelectorFormBack.Show();
						if (this._SelectorFarForm.Visible)
							this._SelectorFarForm.BringToFront();
					}
					if (!this._SelectorForm.Visible)
						this._SelectorForm.Show();

					// Update and then Refresh repaint the front window at once, so the new shape
					// is drawn during the drag.
					this._SelectorForm.Update();
					this._SelectorForm.Refresh();
					return;
				}
			}
			// Empty bounds, or a null shape from the base GetSelectorRegion, hide the near pair
			// instead.
			this.Hide();
		}
		/// <summary>
		/// Same steps as Display, for the far pair and its bounds.
		/// </summary>
		public void DisplayFar(Rectangle screenFarBounds)
		{
			this._ScreenFarBounds = screenFarBounds;
			if (!this._ScreenFarBounds.IsEmpty)
			{
				Region selReg = GetSelectorFarRegion();
				if (selReg != null)
				{
					Rectangle r0;
					using (Graphics g = this._SelectorFarForm.CreateGraphics())
						r0 = Rectangle.Ceiling(selReg.GetBounds(g));
					Rectangle r1 = this._ScreenFarBounds;
					int dw = r1.Width - r0.Width;
					int dh = r1.Height - r0.Height;
					r1.Inflate(-dw / 2, -dh / 2);

					if (this._SelectorFarForm.Region != selReg)
						this._SelectorFarForm.Region = selReg;

					if (this._SelectorArea == DockSelectorArea.None)
					{
						Region selRegBack = new Region();
						selRegBack.MakeEmpty();
						this._SelectorFarFormBack.Region = selRegBack;
					}

					this._SelectorFarFormBack.DesktopBounds = this._ScreenFarBounds;
					this._SelectorFarForm.DesktopBounds = r1;

					if (!this._SelectorFarFormBack.Visible)
					{
						this._SelectorFarFormBack.Show();
						if (this._SelectorForm.Visible)
							this._SelectorForm.BringToFront();
					}
					if (!this._SelectorFarForm.Visible)
						this._SelectorFarForm.Show();

					this._SelectorFarForm.Update();
					this._SelectorFarForm.Refresh();
					return;
				}
			}
			this.HideFar();
		}

		public void Hide()
		{
			// Clearing the bounds first makes the front window's OnPaint skip DrawSelector.
			this._ScreenBounds = Rectangle.Empty;
			if (this._SelectorFormBack.Visible)
				this._SelectorFormBack.Hide();
			if (this._SelectorForm.Visible)
				this._SelectorForm.Hide();
		}
		public void HideFar()
		{
			this._ScreenFarBounds = Rectangle.Empty;
			if (this._SelectorFarFormBack.Visible)
				this._SelectorFarFormBack.Hide();
			if (this._SelectorFarForm.Visible)
				this._SelectorFarForm.Hide();
		}

		/// <summary>
		/// The result becomes the front window's Region, so its coordinates are relative to that
		/// window. A null result makes Display hide the near pair.
		/// </summary>
		protected virtual Region GetSelectorRegion()
		{
			return null;
		}
		/// <summary>
		/// Same contract as GetSelectorRegion, for the far window; null makes DisplayFar hide the
		/// far pair.
		/// </summary>
		protected virtual Region GetSelectorFarRegion()
		{
			return null;
		}
		protected virtual void DrawSelector(Graphics g)
		{
		}
		protected virtual void DrawFarSelector(Graphics g)
		{
		}
		/// <summary>
		/// Receives a point in the near front window's client coordinates, from drag-over or from a
		/// mouse move inside the shape.
		/// </summary>
		protected virtual void OnDragOverSelector(Point clientPoint)
		{
		}
		protected virtual void OnDragOverFarSelector(Point clientPoint)
		{
		}
		protected virtual void OnLeaveSelector()
		{
		}
		/// <summary>
		/// Turns SelectorArea into a shaded rectangle for each back window. A near area leaves the
		/// far rectangle empty and a far area leaves the near one empty, so at most one area is
		/// shaded; None shades nothing.
		/// </summary>
		private void UpdateArea()
		{
			Rectangle r0 = Rectangle.Empty;
			Rectangle r1 = Rectangle.Empty;
			Region r = null;
			switch (this._SelectorArea)
			{
				case DockSelectorArea.Left:
					r0 = this._ScreenBounds;
					int dw = r0.Width;
					// The removed half is rounded down. For a width of 101, dw = 50 and the shaded
					// left part is 51 pixels wide.
					dw = (dw - (dw % 2)) / 2;
					r0.Width -= dw;
					break;
				case DockSelectorArea.Top:
					r0 = this._ScreenBounds;
					int dh = r0.Height;
					dh = (dh - (dh % 2)) / 2;
					r0.Height -= dh;
					break;
				case DockSelectorArea.Right:
					r0 = this._ScreenBounds;
					int dw2 = r0.Width;
					dw2 = (dw2 - (dw2 % 2)) / 2;
					r0.Width -= dw2;
					// The rectangle is shifted by the removed half to cover the right part. For a
					// width of 101 at x = 0, it becomes x = 50 with a width of 51.
					r0.Offset(dw2, 0);
					break;
				case DockSelectorArea.Bottom:
					r0 = this._ScreenBounds;
					int dh2 = r0.Height;
					dh2 = (dh2 - (dh2 % 2)) / 2;
					r0.Height -= dh2;
					r0.Offset(0, dh2);
					break;
				case DockSelectorArea.Center:
					r0 = this._ScreenBounds;
					break;

				case DockSelectorArea.FarLeft:
					r1 = this._ScreenFarBounds;
					int dwf = r1.Width;
					dwf = (dwf - (dwf % 2)) / 2;
					r1.Width -= dwf;
					break;
				case DockSelectorArea.FarTop:
					r1 = this._ScreenFarBounds;
					int dhf = r1.Height;
					dhf = (dhf - (dhf % 2)) / 2;
					r1.Height -= dhf;
					break;
				case DockSelectorArea.FarRight:
					r1 = this._ScreenFarBounds;
					int dwf2 = r1.Width;
					dwf2 = (dwf2 - (dwf2 % 2)) / 2;
					r1.Width -= dwf2;
					r1.Offset(dwf2, 0);
					break;
				case DockSelectorArea.FarBottom:
					r1 = this._ScreenFarBounds;
					int dhf2 = r1.Height;
					dhf2 = (dhf2 - (dhf2 % 2)) / 2;
					r1.Height -= dhf2;
					r1.Offset(0, dhf2);
					break;
			}
			// The rectangle is in screen coordinates, but a window Region is in the window's own
			// coordinates, so it is converted first.
			r0 = this._SelectorFormBack.RectangleToClient(r0);
			r = new Region(r0);
			// A new Region was just built, so the reference comparison holds. The old region is
			// disposed only after the window holds the new one.
			if (r != this._SelectorFormBack.Region)
			{
				Region replaced = this._SelectorFormBack.Region;
				this._SelectorFormBack.Region = r;
				this._SelectorFormBack.Update();
				if (replaced != null)
					replaced.Dispose();
			}
			// Invalidating the front window lets DrawSelector repaint to match the new area.
			this._SelectorForm.Invalidate();
			// Same replacement for the far back window, using the far rectangle.
			r1 = this._SelectorFarFormBack.RectangleToClient(r1);
			r = new Region(r1);
			if (r != this._SelectorFarFormBack.Region)
			{
				Region replaced = this._SelectorFarFormBack.Region;
				this._SelectorFarFormBack.Region = r;
				this._SelectorFarFormBack.Update();
				if (replaced != null)
					replaced.Dispose();
			}
			this._SelectorFarForm.Invalidate();
		}

		#endregion
	}
}
