using System.Drawing;
using System.Windows.Forms;

namespace EvroVio.UI
{
    /// <summary>
    /// Cung cấp cách thức sử dụng cơ chế DragDrop
    /// Hãy sử dụng DragGhost, DSGhost để hỗ trợ thi hành cơ chế Drag
    /// Hãy sử dụng DragDropHelper để hỗ trợ thi hành cơ chế Drop
    /// 
    /// Đối tượng Draggable, cung cấp ảnh chụp (GetCapture),
    /// Quyền được drag (AllowEffects), kích thước vùng được kéo (ClientRectangle) và
    /// vị trí chuột hiện tại (MousePosition)
    /// </summary>
    public interface IDraggable
    {
        /// <summary>
        /// Effects the drag may offer; a drop target checks these against the effects it accepts.
        /// </summary>
        DragDropEffects AllowedEffects { get; }

        Rectangle ClientRectangle { get; }

        /// <summary>
        /// Mouse position as reported by the draggable, read while the drag runs.
        /// </summary>
        Point MousePosition { get; }

        /// <summary>
        /// Snapshot image of the item, used to draw the drag ghost.
        /// </summary>
        Image GetCapture();
    }
}
