/*
 * Exposes user32 and gdi32 calls for drawing lines straight onto a window's device context.
 */
using System;
using System.Runtime.InteropServices;

namespace VstoJira.Plugin.Excel.Controls
{
    /// <summary>
    ///     Declares Win32 API methods and constants.
    /// </summary>
    internal static class Win32
    {
        /// <summary>
        /// Raster-operation modes for SetROP2; R2_NOT inverts screen pixels, so drawing the same
        /// line twice restores the original.
        /// </summary>
        public const int R2_NOTCOPYPEN = 4;
        public const int R2_NOT = 6;

        /// <summary>
        /// A handle obtained from GetDC should be given back with ReleaseDC.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("gdi32.dll")]
        public static extern bool LineTo(IntPtr hdc, int x, int y);

        [DllImport("gdi32.dll")]
        public static extern bool MoveToEx(IntPtr hdc, int x, int y, IntPtr lpPoint);

        [DllImport("user32.dll")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern int SetROP2(IntPtr hdc, int fnDrawMode);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC([In] IntPtr hdc);
    }
}
