/*
 * The screen edges a docked window can auto-hide against; None stands for no edge.
 */
namespace EvroVio.UI.Docking
{
	public enum AutoHideArea
	{
		None,
		Top,
		Left,
		Bottom,
		Right
	}
}
