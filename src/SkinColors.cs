namespace EvroVio.UI
{
    /// <summary>
    /// Các thành phần được miêu tả để cho phép người dùng có sự tùy chọn các mầu của nó
    /// </summary>
    public enum SkinColors : ushort
    {
        /// <summary>
        /// Mầu nền cho vùng cửa sổ
        /// </summary>
        WorkspaceBack = 1,

        /// <summary>
        /// Mầu nền mặc định của cửa sổ Dock
        /// </summary>
        DockDefaultBack = 2,

        /// <summary>
        /// Mầu nền trạng thái bình thường phần heading của cửa sổ
        /// </summary>
        DockHeadIStart,
        /// <summary>
        /// Values after DockDefaultBack count up from 3, so inserting a member shifts every later
        /// value.
        /// </summary>
        DockHeadIEnd,
        DockHeadIText,

        /// <summary>
        /// Mầu nền heading khi Hover in
        /// </summary>
        DockHeadHIStart,
        DockHeadHIEnd,
        DockHeadHIText,

        /// <summary>
        /// Start and End are gradient ends; I, HI, A, HA follow Inactive, HoveredInactive, Active,
        /// HoveredActive.
        /// </summary>
        DockHeadAStart,
        DockHeadAEnd,
        DockHeadAText,

        DockHeadHAStart,
        DockHeadHAEnd,
        DockHeadHAText,

        /// <summary>
        /// Đường viền khi cửa sổ ở trạng thái mặc định
        /// </summary>
        DockBorderI,

        DockBorderHI,

        /// <summary>
        /// Đường viền cửa sổ ở trạng thái đang Focus
        /// </summary>
        DockBorderA,

        DockBorderHA,

        /// <summary>
        /// Each tab kind gets one slot per hover and active state.
        /// </summary>
        PlainTabI,
        PlainTabHI,
        PlainTabA,
        PlainTabHA,
        AutoHideTabI,
        AutoHideTabHI,
        AutoHideTabA,
        AutoHideTabHA,

        /// <summary>
        /// Màu của Button tabbed hiển thị chức năng Switch qua lại các tabbed bên trong nó
        /// </summary>
        DockTabI,
        DockTabHI,
        DockTabA,
        DockTabHA,

        /// <summary>
        /// Màu của Button tabbed hiển thị chức năng Switch qua lại
        /// </summary>
        DocumentTabI,
        DocumentTabHI,
        DocumentTabA,
        DocumentTabHA,

        DocumentBorderI,
        DocumentBorderHI,
        DocumentBorderA,
        /// <summary>
        /// Numbering starts at 1, so TotalColorsCount is one past the last colour: with 118 colours
        /// the last is 118 and TotalColorsCount is 119, and an array of that size leaves index 0 unused.
        /// </summary>
        DocumentBorderHA,

        /// <summary>
        /// Mầu của thanh trượt chia nhỏ vùng container
        /// </summary>
        HotTrack,

        /// <summary>
        /// Mầu đường viền nhỏ giải phóng giữa các Tab ở trạng thái hiện tại (HoveringStatus/ActiveStatus)
        /// </summary>
        Border,

        /// <summary>
        /// Colours that the style tables fill and DockRender, DockControl and the selector read.
        /// </summary>
        CaptionIcon,
        CaptionIconBackground,
        InactiveCaptionGradientBegin,
        InactiveCaptionGradientEnd,
        InactiveCaptionButtonBorderHot,
        InactiveCaptionButtonBorderPressed,
        InactiveCaptionButtonGradientHotBegin,
        InactiveCaptionButtonGradientHotEnd,
        InactiveCaptionButtonGradientPressedBegin,
        InactiveCaptionButtonGradientPressedEnd,
        ActiveCaptionButtonBorder,
        InactiveCaptionButtonBorder,
        ActiveWindowCaptionButtonBorder,
        InactiveWindowCaptionButtonBorder,
        ActiveBackground,
        InactiveBackground,
        ActiveCaptionGradientFirstColorBegin,
        ActiveCaptionGradientFirstColorEnd,
        ActiveCaptionGradientSecondColorBegin,
        ActiveCaptionGradientSecondColorEnd,
        ActiveCaptionGradientThirdColorBegin,
        ActiveCaptionGradientThirdColorEnd,
        InactiveCaptionGradientFirstColorBegin,
        InactiveCaptionGradientFirstColorEnd,
        InactiveCaptionGradientSecondColorBegin,
        InactiveCaptionGradientSecondColorEnd,
        InactiveCaptionGradientThirdColorBegin,
        InactiveCaptionGradientThirdColorEnd,
        ActiveCaptionButtonText,
        InactiveCaptionButtonText,
        ActiveCaptionText,
        InactiveCaptionText,
        ActiveWindowCaptionButtonBackground,
        InactiveWindowCaptionButtonBackground,
        ActiveCaption,
        InactiveCaption,
        FloatingTabHoveredUnselectedText,
        FloatingTabHoveredUnselected,
        FloatingTabSelectedText,
        FloatingTabSelected,
        FloatingTabHoveredSelectedText,
        FloatingTabHoveredSelected,
        FloatingTabUnselectedText,
        FloatingTabUnselected,
        CaptionUnselected,
        CaptionUnselectedEnd,
        CaptionHoveredUnselected,
        CaptionHoveredUnselectedEnd,
        CaptionSelected,
        CaptionSelectedEnd,
        CaptionHoveredSelected,
        CaptionHoveredSelectedEnd,
        DocumentTabUnselectedBorder,
        DocumentTabHoveredUnselectedBorder,
        DocumentTabSelectedBorder,
        DocumentTabHoveredSelectedBorder,
        DockTabUnselectedBorder,
        DockTabHoveredUnselectedBorder,
        DockTabSelectedBorder,
        DockTabHoveredSelectedBorder,
        TabSelected,
        TabHoveredSelected,
        TabUnselected,
        TabHoveredUnselected,
        AutoHideTabSelected,
        AutoHideTabHoveredSelected,
        AutoHideTabUnselected,
        AutoHideTabHoveredUnselected,
        DockTabSelected,
        DockTabHoveredSelected,
        DockTabUnselected,
        DockTabHoveredUnselected,
        DocumentTabSelected,
        DocumentTabHoveredSelected,
        DocumentTabUnselected,
        DocumentTabHoveredUnselected,
        ControlBack,
        DockingSelectAreaBackColor,

        /// <summary>
        /// Số lượng Skin Colors để sử dụng trong các mục đích liên quan
        /// </summary>
        TotalColorsCount
    }
}
