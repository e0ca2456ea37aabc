using System;

namespace EvroVio.UI
{
    /// <summary>
    /// Đối tượng TabContainer tự mình không có ý nghĩa.
    ///
    /// Ý nghĩa của nó là cung cấp phương thức quản trị các tab. Tức là
    /// nó không tạo ra Tab cho riêng mình, mà chỉ thực hiện quản lý các Tab
    /// Vì mô hình và nghĩa vụ của các Tab là như nhau, nên không cần phân biệt
    /// chúng.
    ///
    /// Nhưng để thực hiện được vai trò quản lý này, cần cung cấp cơ chế event.
    /// Không thể tách rời khỏi nó.
    /// </summary>
    public interface ITabContainer
    {
        event TabSelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Raised on add, remove and move; the event args carry a TabListChangedReason.
        /// </summary>
        event TabListChangedEventHandler ListChanged;

        /// <summary>
        /// Số lượng tab bao gồm cả tab ẩn
        /// </summary>
        int TabCount { get; }

        /// <summary>
        /// Số lượng tab hiện tại
        /// </summary>
        int VisibleTabCount { get; }

        ITabCollection Tabs { get; }

        /// <summary>
        /// Setting this raises SelectionChanged for listeners that track the current tab.
        /// </summary>
        ITab SelectedTab { get; set; }

        ITab GetFirstVisibleTab();

        ITab GetLastVisibleTab();

        /// <summary>
        /// Visible tabs only, whereas Tabs also holds hidden ones; TabCount versus VisibleTabCount
        /// shows the same split.
        /// </summary>
        ITabCollection GetAllVisibleTabs();

        /// <summary>
        /// Moves the selection to a tab near the given one, so the container keeps a selection when
        /// that tab goes away.
        /// </summary>
        void SelectNearestTab(ITab tab);

        /// <summary>
        /// Di chuyển tab cho đến vị trí index chỉ định
        /// </summary>
        /// <param name="tab">Tab cần di chuyển</param>
        /// <param name="newIndex">Index cần di chuyển tới</param>
        bool MoveTab(ITab tab, int newIndex);

        void AddTab(ITab tab);

        void InsertTab(ITab tab, int index);

        /// <summary>
        /// Returns false when the tab was not removed.
        /// </summary>
        bool RemoveTab(ITab tab);
    }
}
