/*
 * Flag values for which dimensions to adjust; Both is Width | Height.
 */
using System;

namespace EvroVio.UI
{
	[Flags]
	public enum AdjustSize
	{
		None = 0x0,
		Width = 0x1,
		Height = 0x2,
		Both = 0x3
	}
}
