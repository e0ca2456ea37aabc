/*
 * Win32 LOGBRUSH: brush style, COLORREF colour and hatch, in native field order.
 */
using System.Runtime.InteropServices;

namespace EvroVio.UI.Win32
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct LOGBRUSH 
	{ 
		public uint lbStyle;
		public uint lbColor;
		public uint lbHatch; 
	}
}
