/*
 * Kinds of header and tab-strip button that IDockRender.DrawButton paints.
 */
namespace EvroVio.UI.Docking
{
	public enum ButtonType
	{
		Close,
		AutoHide,
		DockType,
		CloseTab,
		TabList,
		TabListStack,
		ScrollUp,
		ScrollDown
	}
}
