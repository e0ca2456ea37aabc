using System;

using System.Runtime.InteropServices;
using System.Security;
using EvroVio.UI.Win32;

namespace EvroVio.UI.Win32 {
	class Gdi32 {
		/// <summary>
		/// The BitBlt raster operation that copies the source as it is.
		/// </summary>
		public const int SRCCOPY = 0x00CC0020;

		/// <summary>
		/// dwRop is the raster operation code that decides how source and destination pixels are
		/// combined. A false result means the copy failed.
		/// </summary>
		[DllImport("gdi32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
		public static extern bool BitBlt(HandleRef hDC, int x, int y, int nWidth, int nHeight, 
			HandleRef hSrcDC, int xSrc, int ySrc, int dwRop);

		/// <summary>
		/// <para>The <see langword="ExtCreatePen"/> function creates a logical cosmetic or geometric pen that has
		/// specific style, width, and brush attributes. Once created, the pen can be 
		/// selected as the current pen for any device associated with the specified device
		/// context. Windows 95/98: Time may elapse between the specification of 
		/// width and the use of this pen.</para>
		/// 
		/// <para>This function supersedes the <see langword="CreatePen"/> function.</para>
		/// </summary>
		/// <see href="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdi/pen_5co1.asp">
		/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdi/pen_5co1.asp
		/// </see>
		[DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
		public static extern IntPtr ExtCreatePen(
			uint dwPenStyle,
			uint dwWidth, 
			[In] ref LOGBRUSH lplb,
			uint dwStyleCount,
			uint[] lpStyle);

		
		
		/// <summary>
		/// <para>The <see langword="SelectObject"/> function selects an object into the
		/// specified device context (<see langword="DC"/>). The new object replaces the
		/// previous object of the same type.</para>
		/// </summary>
		/// <returns>
		/// <para>If the selected object is not a region and the function succeeds,
		/// the return value is the handle of the object being replaced. If the selected
		/// object is a region and the function succeeds, the return value is one of
		/// the values in the following table. If an error occurs, and the selected
		/// object is not a region, the return value is <see cref="IntPtr.Zero"/>.</para>
		/// 
		/// <para>GDI_ERROR : The function fails and the selected object is a region.</para>
		/// <para>HGDI_ERROR : The function fails and the selected object is not a region.</para>
		/// <para>NULLREGION : Region is empty.</para>
		/// <para>SIMPLEREGION : Region consists of a single rectangle.</para>
		/// <para>COMPLEXREGION : Region consists of more than one rectangle.</para>
		/// </returns>
		[DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
		public static extern IntPtr SelectObject(
			IntPtr hdc,
			IntPtr hgdiobj);
	}
}
