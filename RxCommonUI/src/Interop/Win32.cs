/*
 * Declares two user32 entry points and the native rectangle struct that one of them fills.
 */
using System;
using System.Runtime.InteropServices;

namespace Valletra.WPF.Windows.Interop
{
    /// <summary>
    /// user32 calls used to place windows on the desktop.
    /// </summary>
    public static class Win32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);
    }

    /// <summary>
    /// Sequential layout keeps the fields in native order, so GetWindowRect fills Left, Top, Right
    /// and Bottom. Width and Height derive from them; for example, Left 100 and Right 900 give a
    /// Width of 800.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width
        {
            get { return Right - Left; }
        }

        public int Height
        {
            get { return Bottom - Top; }
        }
    }
}
