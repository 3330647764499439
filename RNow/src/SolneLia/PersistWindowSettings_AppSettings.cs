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
        public struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public POINT minPosition;
            public POINT maxPosition;
            public Valletra.WPF.Windows.Interop.RECT normalPosition;
        }
    }
}
