/*
 * Flag set of border sides; All (0xf) is the union of the four side bits, and the designer edits
 * values with the anchor-style editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace EvroVio.UI
{
	[
		Flags,
		Editor( "System.Windows.Forms.Design.AnchorEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( UITypeEditor) )
	]
	public enum BorderSide
	{
		None = 0x0,
		Top = 0x1,
		Bottom = 0x2,
		Left = 0x4,
		Right = 0x8,
		All = 0xf,
	}
}
