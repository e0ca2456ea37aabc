/*
 * Hot-tracking style choices; None is the first value and so the default.
 */
namespace EvroVio.UI
{
	
	public enum HotTrackStyle
	{
		None,
		Default,
		Border,
		Color,
		TransColor,
		Capture,
		TransCapture
	}
}
