/*
 * Special hWndInsertAfter values for SetWindowPos.
 */
namespace EvroVio.UI.Win32
{
	internal enum SetWindowPosZ : int
	{
		#region Zorder

		HWND_TOP = 0,
		HWND_BOTTOM = 1,
		/// <summary>
		/// These values are negative, so the enum uses a signed int base.
		/// </summary>
		HWND_TOPMOST = -1,
		HWND_NOTOPMOST = -2

		#endregion
	}
}
