using System.Runtime.InteropServices;


// Hilfsfunktionen, die im NET nicht vorhanden sind
namespace MelsaLix
{
    public static class NativeMethods
    {
        /// <summary>
        /// Releases a GDI handle, such as one returned by Bitmap.GetHbitmap, which the garbage
        /// collector does not free.
        /// </summary>
        [DllImport("gdi32")]
        public static extern int DeleteObject(System.IntPtr hObject);
    }
}
