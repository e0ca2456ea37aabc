/*
 * Drag states; None comes first and is the default value.
 */
namespace EvroVio.UI
{
	public enum DragStatus
	{
		None,
		MouseDown,
		MouseMove,
		MouseUp
	}
}
