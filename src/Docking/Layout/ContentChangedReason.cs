namespace EvroVio.UI.Docking.Layout
{
    /// <summary>
    /// Lý do khi nội dung container bị thay đổi
    /// </summary>
    public enum ContentChangedReason
    {
        /// <summary>
        /// Nội dung bị thay thế bằng một mới
        /// Sinh ra một loạt chuyển động, mỗi loại chuyển động bị thay thế
        /// đều sinh ra một sự kiện InteriorReplaced (ContentReplacedExplicit)
        /// 
        /// E.g.: 
        /// Chuyển động thay đổi vị trí ban đầu: InteriorReplaced
        /// Thay thế panel - giữ vị trí: InteriorReplaced => PanelReplaced,
        /// Thay thế panel - thay đổi vị trí: InteriorReplaced => InteriorRemoved
        /// 
        /// Ý nghĩa giống Swap, nhưng là việc dùng Swap sẽ có phần thuận tiện và kinh tế hơn
        /// các thao tác style chuyển thuận trên Content
        ///
        /// InteriorReplaced thuộc tính
        ///  Panel, newPanel nếu newPanel == null là thao tác xóa Panel
        /// 
        /// </summary>
        ContentReplaced,

        /// <summary>
        /// Nội dung thay thế bằng một nội dung mới
        /// Sinh ra một loạt chuyển động để hoàn thành việc thay thế, mỗi chuyển động bị thay thế
        /// đều sinh ra một sự kiện ContentReplacedExplicit. Thao tác này là do Thay <em>thủ công</em> 
        /// kéo thả
        ///
        /// Mỗi chuyển động thay đổi vị trí ban đầu: ContentReplacedExplicit
        ///  Panel, newPanel nếu newPanel == null là thao tác xóa Panel
        ///
        /// E.g.:
        /// contentReplacedPositionChanged: ContentReplacedExplicit =>
        ///                         => Origin: (ContentReplaced)
        ///                             => a) Remove,  b) Put
        /// </summary>
        ContentReplacedExplicit,

        /// <summary>
        /// Nội dung được thêm vào
        /// </summary>
        ContentAdded,

        /// <summary>
        /// Nội dung bị xóa
        /// </summary>
        ContentRemoved,

        /// <summary>
        /// The layout of the container changed without content being added or removed
        /// </summary>
        LayoutChanged
    }
}
