using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvroVio.UI.Docking
{
    /// <summary>
    /// Cung cấp giao diện cho FormFloatFactory
    /// Sử dụng FormFloatFactory tạo trước các cửa sổ FloatForm giúp hỗ trợ hiệu quả trong
    /// các thao tác hiển thị trôi nổi
    /// </summary>
    public interface IFloatFormFactory : IComponent, IDisposable
    {
        int MaxCapacity { get; set; }

        /// <summary>
        /// Returns the interface, while ReleaseForm takes a Form, so callers hand back the form
        /// object itself.
        /// </summary>
        IFloatForm QueryForm();

        void ReleaseForm(Form form);
    }
}
