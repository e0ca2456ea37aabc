using System;
using System.Drawing;

namespace EvroVio.UI
{
    /// <summary>
    /// Đối tượng tab, đại diện cho một nội dung trong một vùng TabContainer
    /// Có thể phân nhóm, tổ chức hiển thị
    /// Đối tượng tab cũng có thể thuộc nhiều TabContainer
    /// </summary>
    public interface ITab
    {
        ITabContainer Container { get; }

        /// <summary>
        /// Position among all tabs, hidden ones included, so it can differ from VisibleIndex once
        /// an earlier tab is hidden.
        /// </summary>
        int Index { get; }

        int VisibleIndex { get; }

        ITabGroup Group { get; set; }

        string Title { get; set; }

        string Description { get; set; }

        Image Icon { get; set; }

        ITabPage Page { get; }

        bool Visible { get; set; }

        /// <summary>
        /// Notifies the tab that its container changed; a tab may belong to several containers.
        /// </summary>
        void OnContainerChanged(TabContainerChangedEventArgs e);
    }
}
