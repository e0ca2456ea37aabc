/*
 * Win32 POINT and SIZE structs, laid out sequentially so they marshal as two native ints.
 */
using System.Runtime.InteropServices;

namespace EvroVio.UI.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct SIZE
    {
        public int cx;
        public int cy;
    }

}
