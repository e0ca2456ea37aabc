/*
 * Managed copy of the Win32 CWPRETSTRUCT that a WH_CALLWNDPROCRET hook receives; sequential layout
 * keeps the field order native.
 */
using System;
using System.Runtime.InteropServices;

namespace EvroVio.UI.Win32
{	
    [StructLayout(LayoutKind.Sequential)]
    internal struct CWPRETSTRUCT
    {
        public IntPtr lResult;
        public IntPtr lParam;
        public IntPtr wParam;
        public Int32 message;
        public IntPtr hwnd;
    }
}
