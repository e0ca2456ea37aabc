/*
 * Win32 return codes for WM_MOUSEACTIVATE, telling whether a click activates and whether it is
 * discarded.
 */
namespace EvroVio.UI.Win32
{
	internal enum MouseActivateFlags : int
	{
		MA_ACTIVATE = 1,
		MA_ACTIVATEANDEAT = 2,
		MA_NOACTIVATE = 3,
		MA_NOACTIVATEANDEAT = 4
	}
}
