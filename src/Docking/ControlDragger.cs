using System;
using System.Drawing;
using System.Windows.Forms;
using EvroVio.UI.Win32;

namespace EvroVio.UI.Docking
{
	/// <summary>
	/// Drags a control with the mouse: the pane for a Dockable pane, its form for a Floating one.
	/// A DraggerForm holds the mouse capture and shows the pane as TrackStyle says, the AllowDrop
	/// control under the cursor gets drag-enter/over/leave as in a WinForms drag (the dragged control
	/// is in the data under typeof(Control)), and the drag ends with Dropped on mouse up or Canceled
	/// on Escape, loss of capture or Control set to null.
	/// </summary>
	public class ControlDragger : IMessageFilterTarget
	{
		private Control _Control;
		private bool _IsDragging;
		private HotTrackStyle _TrackStyle;
		private DraggerForm _Form;
		private MessageFilter _Filter;
		private DataObject _Data;
		private Control _Target;
		private Point _Offset;
		private Point _StartMouse;
		private Point _StartLocation;

		public event DragEventHandler Dropped;

		public event EventHandler Canceled;

		public ControlDragger()
		{
			_TrackStyle = HotTrackStyle.Default;
			_Filter = new MessageFilter(new int[] { User32.WM_MOUSEMOVE, User32.WM_LBUTTONUP, User32.WM_KEYDOWN }, this);
		}

		public bool IsDragging
		{
			get { return _IsDragging; }
		}

		public HotTrackStyle TrackStyle
		{
			get { return _TrackStyle; }
			set { _TrackStyle = value; }
		}

		/// <summary>
		/// The dragged control. Setting null while dragging cancels the drag.
		/// </summary>
		public Control Control
		{
			get { return _Control; }
			set
			{
				if (value == null && _IsDragging)
					EndDrag(false);
				_Control = value;
			}
		}

		/// <summary>
		/// Starts the drag and returns at once; the message loop then drives it.
		/// </summary>
		public void BeginDrag()
		{
			if (_Control == null || _IsDragging)
				return;

			_StartMouse = Control.MousePosition;
			_StartLocation = _Control.Location;
			Rectangle bounds = (_Control.Parent != null) ? _Control.Parent.RectangleToScreen(_Control.Bounds) : _Control.Bounds;
			_Offset = new Point(_StartMouse.X - bounds.X, _StartMouse.Y - bounds.Y);
			_Data = new DataObject();
			_Data.SetData(typeof(Control), _Control);

			if (_Form == null)
				_Form = new DraggerForm(this);
			_Form.SetGhost(_Control is Form ? HotTrackStyle.None : _TrackStyle, _Control);
			_Form.Show();
			_IsDragging = true;
			_Filter.Active = true;
			MoveGhost(_StartMouse);

			// The pane that got the mouse-down hands the capture to the dragger form.
			_Control.Capture = false;
			_Form.Capture = true;
		}

		private void MoveGhost(Point mouse)
		{
			if (_Form.Style == HotTrackStyle.None)
				_Form.Bounds = new Rectangle(mouse, new Size(1, 1));
			else
				_Form.Bounds = new Rectangle(mouse.X - _Offset.X, mouse.Y - _Offset.Y, _Control.Width, _Control.Height);
		}

		private void DragMove()
		{
			Point mouse = Control.MousePosition;
			MoveGhost(mouse);

			// A floating pane's form follows the mouse.
			if (_Control is Form)
				_Control.Location = new Point(_StartLocation.X + mouse.X - _StartMouse.X, _StartLocation.Y + mouse.Y - _StartMouse.Y);

			POINT pt = new POINT();
			pt.x = mouse.X;
			pt.y = mouse.Y;
			Control target = Control.FromHandle(User32.WindowFromPoint(pt));
			while (target != null && !target.AllowDrop)
				target = target.Parent;

			DragEventArgs e = new DragEventArgs(_Data, 1, mouse.X, mouse.Y, DragDropEffects.Move, DragDropEffects.Move);
			if (target != _Target)
			{
				if (_Target != null)
					((IDropTarget)_Target).OnDragLeave(EventArgs.Empty);
				_Target = target;
				if (_Target != null)
					((IDropTarget)_Target).OnDragEnter(e);
			}
			if (_IsDragging && _Target != null)
				((IDropTarget)_Target).OnDragOver(e);
		}

		/// <summary>
		/// Ends the drag: capture released, ghost hidden, then the last target gets its drop (or
		/// leave) and Dropped (or Canceled) is raised while Control still holds the dragged control.
		/// </summary>
		private void EndDrag(bool drop)
		{
			if (!_IsDragging)
				return;

			_IsDragging = false;
			_Filter.Active = false;
			_Form.Capture = false;
			_Form.Hide();

			Point mouse = Control.MousePosition;
			DragEventArgs e = new DragEventArgs(_Data, 0, mouse.X, mouse.Y, DragDropEffects.Move, drop ? DragDropEffects.Move : DragDropEffects.None);
			Control target = _Target;
			_Target = null;
			if (target != null)
			{
				if (drop)
					((IDropTarget)target).OnDragDrop(e);
				else
					((IDropTarget)target).OnDragLeave(EventArgs.Empty);
			}

			if (drop)
			{
				if (Dropped != null)
					Dropped(this, e);
			}
			else if (Canceled != null)
			{
				Canceled(this, EventArgs.Empty);
			}
		}

		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			if (_IsDragging)
			{
				if (m.Msg == User32.WM_MOUSEMOVE)
					DragMove();
				else if (m.Msg == User32.WM_LBUTTONUP)
					EndDrag(true);
				else if (m.Msg == User32.WM_KEYDOWN && ((Keys)(int)m.WParam & Keys.KeyCode) == Keys.Escape)
					EndDrag(false);
			}
			return false;
		}

		/// <summary>
		/// The top-most window that holds the mouse capture during a drag and shows the dragged
		/// control; it is transparent to hit testing, so WindowFromPoint sees what lies under it.
		/// </summary>
		public class DraggerForm : Form
		{
			private ControlDragger _Dragger;
			private HotTrackStyle _Style;
			private Image _Capture;

			public DraggerForm(ControlDragger dragger)
			{
				_Dragger = dragger;
				FormBorderStyle = FormBorderStyle.None;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.Manual;
				TopMost = true;
				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			}

			public HotTrackStyle Style
			{
				get { return _Style; }
			}

			/// <summary>
			/// Default shows a translucent filled rectangle.
			/// </summary>
			internal void SetGhost(HotTrackStyle style, Control control)
			{
				_Style = (style == HotTrackStyle.Default) ? HotTrackStyle.TransColor : style;
				if (_Capture != null)
					_Capture.Dispose();
				_Capture = (_Style == HotTrackStyle.Capture || _Style == HotTrackStyle.TransCapture) ? Utils.CaptureControl(control) : null;
				Opacity = (_Style == HotTrackStyle.TransColor || _Style == HotTrackStyle.TransCapture) ? 0.5 : 1.0;
				BackColor = SystemColors.Highlight;
				Invalidate();
			}

			protected override bool ShowWithoutActivation
			{
				get { return true; }
			}

#if !WIN32API
			/// <summary>
			/// Shown disabled, as a FloatForm is: Mono focuses every form it shows, and the keys stay
			/// where they were. The handle is made first, enabled, as one made disabled is never focused.
			/// </summary>
			protected override void SetVisibleCore(bool value)
			{
				bool enabled = Enabled;
				if (value && Handle != IntPtr.Zero)
					Enabled = false;
				base.SetVisibleCore(value);
				Enabled = enabled;
			}
#endif

			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					cp.ExStyle |= 0x00000080; // WS_EX_TOOLWINDOW
					return cp;
				}
			}

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == User32.WM_NCHITTEST)
				{
					m.Result = new IntPtr(User32.HTTRANSPARENT);
					return;
				}
				base.WndProc(ref m);
			}

			protected override void OnMouseCaptureChanged(EventArgs e)
			{
				base.OnMouseCaptureChanged(e);
				if (!Capture)
					_Dragger.EndDrag(false);
			}

			/// <summary>
			/// A Border ghost is a three-pixel frame: its region leaves the inside out.
			/// </summary>
			protected override void OnSizeChanged(EventArgs e)
			{
				base.OnSizeChanged(e);
				Region frame = null;
				if (_Style == HotTrackStyle.Border)
				{
					Rectangle inside = ClientRectangle;
					inside.Inflate(-3, -3);
					frame = new Region(ClientRectangle);
					frame.Exclude(inside);
				}
				Region = frame;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				Rectangle rect = ClientRectangle;
				switch (_Style)
				{
					case HotTrackStyle.Capture:
					case HotTrackStyle.TransCapture:
						if (_Capture != null)
							e.Graphics.DrawImage(_Capture, rect);
						break;
					default:
						e.Graphics.Clear(BackColor);
						break;
				}
			}
		}
	}
}
