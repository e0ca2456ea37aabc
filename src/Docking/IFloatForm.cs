namespace EvroVio.UI.Docking
{
    /// <summary>
    /// Giao diện FloatForm
    /// Form trôi nổi được sử dụng để hiển thị cửa sổ Dock ở dạng dock tới
    /// DockType.Dockable, DockType.TabbedDocument, DockType.AutoHide
    /// 
    /// Trôi nổi là tạm thời, sẽ thay người thể của IDockControl bằng FloatForm, điều này
    /// giúp ẩn cửa sổ xuất phát, giúp người dùng không thể thấy. Nhưng vẫn giữ trạng thái
    /// IDockControl là đang được hiển thị
    /// Né tránh việc gây lỗi Rerender cửa sổ trong khi DragDrop
    /// </summary>
    public interface IFloatForm
    {
        /// <summary>
        /// Dock state shown by the floating form while it stands in for the control.
        /// </summary>
        DockType DockType { get; set; }

        IDockControl DockControl { get; }

        /// <summary>
        /// Keeps the floating form's appearance in step with the control it hosts.
        /// </summary>
        void UpdateStatus();
    }
}
