using System.Windows.Forms;
using EvroVio.UI.Docking.Layout;

namespace EvroVio.UI.Docking
{
    public delegate void DockControlEventHandler(object sender, DockControlEventArgs e);

    /// <summary>
    /// Giao diện đối tượng hỗ trợ Dock
    /// Dock.Fill => ITabPage
    /// </summary>
    public interface IDockControl : ITab, ICompactContent
    {
        /// <summary>
        /// Manager that owns this control's docking behaviour.
        /// </summary>
        DockManager DockManager { get; }

        IDockRender Render { get; set; }

        bool ShowHeading { get; set; }

        DockType DockType { get; set; }

        /// <summary>
        /// Refreshed by UpdateStatus; renderers choose colours from it.
        /// </summary>
        WindowStatus Status { get; }

        /// <summary>
        /// Đối tượng thực thể cửa sổ
        /// </summary>
        Control Instance { get; }

        /// <summary>
        /// Tiêu đề cửa sổ
        /// Tiêu đề tab được lấy từ đây
        /// </summary>
        string Caption { get; set; }

        /// <summary>
        /// Passed on to caption drawing to allow the caption to wrap.
        /// </summary>
        bool Multiline { get; set; }

        event DockTypeChangedEventHandler DockTypeChanged;

        // Cập nhật theo dõi trạng thái hiển thị cho các kiểu Dock
        void UpdateStatus();
    }
}
