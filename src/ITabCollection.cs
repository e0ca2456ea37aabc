using EvroVio.Collections;

namespace EvroVio.UI
{
    /// <summary>
    /// Tập hợp các Tab
    /// Cho phép chỉ mục và duyệt qua
    /// </summary>
    public interface ITabCollection : IReadOnlyList<ITab>
    {
        /// <summary>
        /// Position counted among visible tabs only, in line with ITab.VisibleIndex.
        /// </summary>
        int IndexOfVisible(ITab tab);
    }
}
