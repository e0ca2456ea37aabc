/*
 * Win32 NCCALCSIZE_PARAMS for WM_NCCALCSIZE: three rectangles, then a pointer to a WINDOWPOS.
 */
using System;
using System.Runtime.InteropServices;

namespace EvroVio.UI.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct NCCALCSIZE_PARAMS
    {
        public RECT rgrc1;
        public RECT rgrc2;
        public RECT rgrc3;
        /// <summary>
        /// This field is kept private but must stay, so the struct matches the native size and
        /// offsets.
        /// </summary>
        private IntPtr lppos;
    }
}
