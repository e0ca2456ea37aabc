using System;
using System.Windows.Forms;

namespace EvroVio.UI.Docking
{
	public class ControlDragger
	{
		public bool IsDragging { get { return false; } }
		public HotTrackStyle TrackStyle { get; set; }
		public Control Control { get; set; }
		public event DragEventHandler Dropped;
		public event EventHandler Canceled;
		public void BeginDrag() { }
		public class DraggerForm : Form { }
	}
}
