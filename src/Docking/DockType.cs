namespace EvroVio.UI.Docking
{
	public delegate void DockTypeChangedEventHandler(object sender, DockTypeChangedEventArgs e);

	/// <summary>
	/// Hide is one of the dock states rather than a separate visibility flag.
	/// </summary>
	public enum DockType
	{
		Floating,
		Dockable,
		TabbedDocument,
		AutoHide,
		Hide,
		/// <summary>
		/// No dock type given yet; a container makes such a control Dockable when it is added.
		/// </summary>
		None
	}
}
