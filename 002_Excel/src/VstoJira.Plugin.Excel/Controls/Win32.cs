/*
 * Declares P/Invoke entry points in user32 and gdi32 for drawing lines directly on a window's
 * device context. GetDC obtains the context and ReleaseDC returns it, so each GetDC needs a
 * matching ReleaseDC. SetROP2 chooses how pen pixels combine with the screen.
 */
using System;
using System.Runtime.InteropServices;

namespace VstoJira.Plugin.Excel.Controls
{
    using System;
    using System.Runtime.InteropServices;

    internal static class Win32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("gdi32.dll")]
        public static extern bool LineTo(IntPtr hdc, int x, int y);

        [DllImport("gdi32.dll")]
        public static extern bool MoveToEx(IntPtr hdc, int x, int y, IntPtr lpPoint);

        [DllImport("user32.dll")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// With R2_NOT, drawing the same line a second time inverts the pixels back and restores
        /// what was underneath.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int SetROP2(IntPtr hdc, int fnDrawMode);

        [DllImport("gdi32.dll", SetLastError=true)]
        public static extern IntPtr CreateCompatibleDC([In] IntPtr hdc);

        public const int R2_NOT = 0x0006; //Pixel is the inverse of the screen color.
        public const int R2_NOTCOPYPEN = 0x0004; //Pixel is the inverse of the pen color.
    }

}
