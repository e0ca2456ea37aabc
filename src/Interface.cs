namespace EvroVio.UI
{
    public delegate void TabClosedEventHandler(object sender, TabClosedEventArgs e);

    public delegate void TabClosingEventHandler(object sender, TabClosingEventArgs e);

    public delegate void TabContainerChangedEventHandler(object sender, TabContainerChangedEventArgs e);

    public delegate void TabListChangedEventHandler(object sender, TabListChangedEventArgs e);

    public delegate void TabSelectionChangedEventHandler(object sender, TabSelectionChangedEventArgs e);

    /// <summary>
    /// Trạng thái hiển thị của cửa sổ và các hành vi Dock
    /// </summary>
    public enum WindowStatus
    {
        /// <summary>
        /// Trạng thái bình thường
        /// </summary>
        Inactive,

        /// <summary>
        /// Each base state has a hovered variant; skin colour slots use the same I, HI, A, HA
        /// order.
        /// </summary>
        HoveredInactive,

        /// <summary>
        /// Cửa sổ nằm hiện trước mắt người dùng
        /// </summary>
        Active,

        HoveredActive,

        /// <summary>
        /// Cửa sổ này đang được chọn trong một vùng chứa
        /// </summary>
        Selected,

        /// <summary>
        /// Cửa sổ đang bị drag
        /// </summary>
        Dragging
    }

    /// <summary>
    /// Tab drawing style passed to the IDockRender tab methods.
    /// </summary>
    public enum TabType
    {
        Button,

        Square,

        Round,

        RoundActive,

        AutoHide,

        Dock,

        Document
    }

    /// <summary>
    /// Kiểu chia nhỏ cửa sổ
    /// </summary>
    public enum SplitterDirection
    {
        None,

        Horizontal,

        Vertical
    }

    /// <summary>
    /// Sự thay đổi khi Tab bị rời bỏ đi vị trí ban đầu
    /// </summary>
    public enum TabListChangedReason
    {
        /// <summary>
        /// Reason carried in TabListChangedEventArgs when the tab list of a container changes.
        /// </summary>
        TabAdded,

        TabRemoved,

        TabMoved
    }

    /// <summary>
    /// Stored as a byte; the names match the first four RenderStyle members.
    /// </summary>
    public enum ThemeStyle : byte
    {
        None,

        Blue,

        Silver,

        Olive
    }
}
