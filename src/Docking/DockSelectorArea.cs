/*
 * Drop zones a dock selector reports: near edges, centre, far edges, None, Unknown.
 */
namespace EvroVio.UI.Docking
{
	public enum DockSelectorArea
	{
		None,
		Top,
		Left,
		Bottom,
		Right,
		Center,
		FarTop,
		FarLeft,
		FarBottom,
		FarRight,
		Unknown
	}
}
