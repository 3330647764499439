/*
 * Looks up a child window of a given parent by window class name once, at construction, and keeps
 * the handle it found.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace PelvaNia.Framework
{
    public class FindChildWindow
    {
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, int hwndChildAfter
          , string lpszClass, string lpszWindow);

        private string _findClassName;
        private IntPtr _foundHandle;

        public IntPtr FoundHandle
        {
            get
            {
                return _foundHandle;
            }
        }

        public FindChildWindow(IntPtr hwnParent, string className)
        {
            // FoundHandle stays IntPtr.Zero when no child matches, so callers test for zero.
            _foundHandle = System.IntPtr.Zero;
            _findClassName = className;
            FindChildWindowHandle(hwnParent);
        }
        /// <summary>
        /// Passing 0 as the child-after handle starts at the first child, and a null window name
        /// matches any title, so the first direct child of that class wins; deeper descendants are
        /// not searched.
        /// </summary>
        private void FindChildWindowHandle(IntPtr hwndParent)
        {

            // Call the FindWindow function.
            IntPtr wHwnd = FindWindowEx(hwndParent, 0, _findClassName, null);
            if (wHwnd != IntPtr.Zero)
            {
                // The window was found, so use it.
                _foundHandle = wHwnd;
            }
        }
    }
}
