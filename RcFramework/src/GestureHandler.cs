using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace PelvaNia.Framework
{
    public static class GestureHandler
    {
        [DllImport("user32")]
        public static extern bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo);

        [DllImport("user32")]
        public static extern bool SetGestureConfig(IntPtr hwnd, uint dwReserved,
                                                uint cIDs, GESTURECONFIG[] pGestureConfig, uint cbSize);

        // This section defines values that are not currently part of the Wintypes.h or
        // the table published online.
        #region value_defs
        public const uint WM_GESTURE = 0x0119; 
        public const uint WM_GESTURENOTIFY = 0x011A;

        public const uint GC_ALLGESTURES = 0x00000001;

        public const uint GF_BEGIN = 0x00000001;
        public const uint GF_INERTIA = 0x00000002;
        public const uint GF_END = 0x00000004;

        public const uint GID_BEGIN = 1;
        public const uint GID_END = 2;
        public const uint GID_ZOOM = 3;
        public const uint GID_PAN = 4;
        public const uint GID_ROTATE = 5;
        public const uint GID_TWOFINGERTAP = 6;
        public const uint GID_PRESSANDTAP = 7;

        #endregion

        /// <summary>
        /// Asks the window to deliver every gesture type: ID 0 covers all gestures and nothing is
        /// blocked. The size passed is one struct, because the array holds a single entry.
        /// </summary>
        public static bool InitGestureConfig(IntPtr hwnd)
        {
            // The parameter values that are used here are defined in the Platform SDK header file WinUser.h. 
            GESTURECONFIG[] gestureConfigs = new GESTURECONFIG[]{
                    new GESTURECONFIG(){
                        dwID = 0, 
                        dwWant = GC_ALLGESTURES, 
                        dwBlock = 0
                    }
                };

            // Set the configuration parameters in the array.
            return SetGestureConfig(hwnd, 0, 1, gestureConfigs, (uint)Marshal.SizeOf(typeof(GESTURECONFIG)));
        }       
    }
}
