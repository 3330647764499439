using System.Runtime.InteropServices;

namespace SolneLia
{
    /// <summary>
    /// The Win32 window placement kept in the user settings (MainWindow saves it on close and applies it on open).
    /// </summary>
    public static class PersistWindowSettings_AppSettings
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public POINT minPosition;
            public POINT maxPosition;
            public RECT normalPosition;
        }
    }
}
