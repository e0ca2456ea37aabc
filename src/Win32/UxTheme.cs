/*
 * Declares a P/Invoke binding to the Windows GetCurrentThemeName function, which fills
 * caller-supplied StringBuilder buffers with the current visual style's file, color and size
 * names.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace EvroVio.UI.Win32 {
	class UxTheme {
		/// <summary>
		/// The int result is an HRESULT, zero on success; each max-chars argument gives the
		/// capacity of the buffer before it.
		/// </summary>
		[DllImport("uxtheme.dll", CharSet = CharSet.Auto)]
		public static extern int GetCurrentThemeName(
			StringBuilder pszThemeFileName,
			int dwMaxNameChars,
			StringBuilder pszColorBuff,
			int dwMaxColorChars,
			StringBuilder pszSizeBuff,
			int cchMaxSizeChars);
	}
}
