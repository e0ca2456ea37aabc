namespace EvroVio.UI
{
    /// <summary>
    /// Cách thức vẽ UI
    /// None là thủ công
    /// Các kiểu khác tuân thủ Themes hiện tại của Windows
    /// Custom là hiển thị tùy biến ngoài các kiểu hiển thị trên
    /// </summary>
    public enum RenderStyle
    {
        None,
        Blue,
        Silver,
        Olive,
        Themed,
        Custom,
        /// <summary>
        /// Default is an alias of Themed, so both names have the same value and compare equal.
        /// </summary>
        Default = Themed
    }
}
