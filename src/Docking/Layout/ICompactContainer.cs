using System;
using System.Drawing;

namespace EvroVio.UI.Docking.Layout
{
    public delegate void CompactContainerChangedEventHandler(object sender, CompactContainerChangedEventArgs e);

    public delegate void ContentEventHandler(object sender, ContentEventArgs e);

    /// <summary>
    /// Có nội dung và có vị trí
    /// Là cơ sở container, giúp nắm bắt thông tin về Content mà nó chứa
    /// </summary>
    public interface ICompactContainer : ICompactContent
    {
        event ContentEventHandler ContentChanged;

        event EventHandler MarginChanged;

        /// <summary>
        /// Topmost container of the layout tree.
        /// </summary>
        ICompactContainer RootContainer { get; }

        LayoutDirection Direction { get; }

        /// <summary>
        /// First half of a split; Direction tells how the two panels are arranged.
        /// </summary>
        ICompactContainer FirstPanel { get; }

        ICompactContainer SecondPanel { get; }

        int Margin { get; set; }

        /// <summary>
        /// Không thể đặt giá trị riêng Content của ICompactContainer mà phải dùng ReplaceContent,
        /// ngoại lệ là dùng ReplaceContent gây ra loạn Container. Nhưng nếu bạn ĐẶT NÓ ĐÚNG, hãy dùng
        /// C# friend để đối tượng mà thực hiện việc này có thể làm những gì nó muốn, dùng Internal
        /// </summary>
        ICompactContent Content { get; set; }

        bool IsEmpty(bool strict);

        bool ContainsContent(ICompactContent content);

        bool ContainsPoint(Point pt);

        ICompactContainer GetContainer(ICompactContent content);

        ICompactContainer GetContainerAtPoint(Point pt);

        /// <summary>
        /// Re-runs layout for the given container; propertyName names what changed.
        /// </summary>
        void PerformLayout(ICompactContainer container, string propertyName);

        /// <summary>
        /// Đặt 1 Content mới vào Container
        /// </summary>
        /// <param name="content">Content mới</param>
        /// <param name="position">Vị trí đặt</param>
        /// <returns>Trả về ContentContainer thay mặt Content mới thao tác layout</returns>
        ICompactContainer Put(ICompactContent content, CompactPosition position);

        bool RemoveContent(ICompactContent content);

        /// <summary>
        /// Content should be swapped through this rather than by setting the Content property
        /// directly.
        /// </summary>
        bool ReplaceContent(ICompactContent content, ICompactContent newContent);

        /// <summary>
        /// Raises ContentChanged with the given args.
        /// </summary>
        void NotifyContentChanged(ContentEventArgs e);
    }
}
