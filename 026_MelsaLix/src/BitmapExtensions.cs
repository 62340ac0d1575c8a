/*
 * Converts a GDI+ bitmap into a WPF ImageSource for icons, copying the pixels through a temporary
 * native bitmap handle.
 */
using System;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelsaLix
{
    /// <summary>
    /// Konvertiert ein Icon (Bitmap) für ein GUI_Steuerelement (Menüpunkt,Button ...) 
    /// </summary>
    public static class BitmapExtensions
    {
        public static ImageSource ToImageSource(this System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap allocates a GDI bitmap that the caller must free; the finally block
            // releases it via NativeMethods.DeleteObject even when the conversion throws.
            IntPtr handle = bitmap.GetHbitmap();
            try
            {
                BitmapSource result = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height));
                return result;
            }
            finally
            {
                NativeMethods.DeleteObject(handle);
            }
        }
    }
}
