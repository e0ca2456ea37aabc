using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvroVio.UI
{
    /// <summary>
    /// Cung cấp cách thức cho phép quản lý tạo lập trước một số cửa sổ Form, để thuận
    /// tiện cho việc sử dụng sau này.
    /// 
    /// Ưu điểm của FormFactory, là tận dụng lại hiệu năng mà Windows cung cấp, khi mà việc
    /// tạo mới cửa sổ diễn ra rất chậm. Một nguyên nhân nữa để giới hạn số lượng tạo là
    /// để tránh sự lãng phí tài nguyên quá mức.
    /// </summary>
    public interface IFormFactory : IComponent, IDisposable
    {
        bool ContainsForm(Form form);

        /// <summary>
        /// Upper bound on pre-created forms, so pooling cannot hold an excessive number of windows.
        /// </summary>
        int MaxCapacity { get; set; }

        Form QueryForm();

        /// <summary>
        /// Returns a form obtained from QueryForm to the pool; ContainsForm tells whether a form
        /// belongs to this factory.
        /// </summary>
        void ReleaseForm(Form form);
    }
}
