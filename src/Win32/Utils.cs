/*
 * Win32 drawing helpers for controls: capturing a control's image and turning its repainting off
 * and on. CaptureControl first asks the control to render itself with DrawToBitmap. Only if that
 * throws does it copy the pixels shown on screen with GDI BitBlt. SuppressDrawing and
 * ResumeDrawing send WM_SETREDRAW, and they belong in pairs on the same control.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvroVio.UI.Win32
{
    #region GDI32.dll

    static public class Utils
    {
        /// <summary>
        /// A HandleRef over a zero handle with no wrapper object.
        /// </summary>
        static public HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

        static public Image CaptureControl(Control c)
        {
            return CaptureControl(c, c.ClientRectangle);
        }

        /// <summary>
        /// The rectangle is in client coordinates. The returned image is new and owned by the
        /// caller. The result is null when the fallback is needed but the control is not on a form.
        /// </summary>
        static public Image CaptureControl(Control c, Rectangle rect)
        {
            Bitmap bmp = null;

            try
            {
                bmp = new Bitmap(rect.Width, rect.Height);
                c.DrawToBitmap(bmp, rect);
                return bmp;
            }
            catch
            {
                // Any failure, such as a zero-size rectangle making the Bitmap constructor throw,
                // falls through to the screen copy.
                if (bmp != null)
                {
                    bmp.Dispose();
                }
            }

            Form form;

            if ((form = c.FindForm()) != null)
            {
                // The rectangle is clipped to the screen showing the control, since only visible
                // pixels can be copied. Example: if the area starts 20 pixels above that screen's
                // top, rect moves down 20 and loses 20 of height.
                Rectangle b = Screen.GetBounds(c), r = c.RectangleToScreen(rect);

                if (r.Top < b.Top)
                {
                    rect.Y += (b.Top - r.Top);
                    rect.Height -= (b.Top - r.Top);
                }

                if (r.Bottom > b.Bottom)
                {
                    rect.Height -= (r.Bottom - b.Bottom);
                }

                if (r.Left < b.Left)
                {
                    rect.X += (b.Left - r.Left);
                    rect.Width -= (b.Left - r.Left);
                }

                if (r.Right > b.Right)
                {
                    rect.Width -= (r.Right - b.Right);
                }

                Graphics source = c.CreateGraphics();
                Image img = new Bitmap(rect.Width, rect.Height, source);
                Graphics g = Graphics.FromImage(img);
                IntPtr srcDC = source.GetHdc(), dstDC = g.GetHdc();

                // Brings the form to the front so overlapping windows stay out of the copy; Update
                // paints pending invalid regions first.
                form.TopMost = true;

                c.Update();

                Gdi32.BitBlt(new HandleRef(g, dstDC), 0, 0, rect.Width, rect.Height, new HandleRef(source, srcDC), rect.X, rect.Y, Gdi32.SRCCOPY);

                form.TopMost = false;

                // Device contexts are released before their Graphics objects are disposed.
                source.ReleaseHdc(srcDC);
                g.ReleaseHdc(dstDC);
                source.Dispose();
                g.Dispose();

                return img;
            }

            return null;
        }

        static public void SuppressDrawing(Control c)
        {
            User32.SendMessage(c.Handle, User32.WM_SETREDRAW, new IntPtr(0), IntPtr.Zero);
        }

        static public void ResumeDrawing(Control c)
        {
            // Refresh and Invalidate repaint whatever changed while drawing was off.
            User32.SendMessage(c.Handle, User32.WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
            c.Refresh();
            c.Invalidate();
        }
    }

    #endregion
}
