/*
 * Win32 RECT laid out as four sequential ints so it can be passed to native calls, with a
 * conversion to a Drawing Rectangle.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvroVio.UI.Win32
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public override string ToString()
		{
			return ("{left=" + this.left.ToString() + ", top=" + this.top.ToString() + ", right=" + this.right.ToString() + ", bottom=" + this.bottom.ToString() + "}");
		}
	
		public Rectangle ToRectangle()
		{
			// Edges become width and height: left 10 and right 50 give width 40.
			return new Rectangle(this.left, this.top, this.right - this.left, this.bottom - this.top);
		}
	}
}
