namespace EvroVio.UI
{
    /// <summary>
    /// Đối tượng nhóm tab, giúp nhóm lại các Tab cho thuận tiện
    /// </summary>
    public interface ITabGroup
    {
        /// <summary>
        /// Group label; tabs can be grouped and arranged by it.
        /// </summary>
        string Name { get; set; }
    }
}
