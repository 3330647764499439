/*
 * Declares static extern entry points into the native DeviceManager.dll so that managed code in
 * this assembly can call it through P/Invoke. Every function returns an int, and the values it
 * produces come back through out parameters. Strings cross the boundary as null-terminated UTF-16
 * pointers (LPWStr). The class holds no state of its own, and any order between the calls is left
 * to the native library and its callers.
 */
using System;

namespace MediaManager
{
    internal class DeviceManagerWrapper
    {
        /// <summary>
        /// The explicit EntryPoint ties each managed name to one exported symbol. The explicit
        /// LPWStr marshalling on string parameters, rather than CharSet.Auto, fixes their encoding
        /// as UTF-16.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_Init", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_Init( );

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_Uninit", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_Uninit( );

        /// <summary>
        /// The window handle is passed to native code unchanged as a pointer-sized value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_SetMsgWindow", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_SetMsgWindow( IntPtr hWndParent );

        /// <summary>
        /// The per-device getters below take an int index, and their int return is separate from
        /// the value written to the out parameter.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_GetDeviceCount", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_GetDeviceCount( );

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_GetManufacturer", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_GetManufacturer( int index, [System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.LPWStr )] out string strRetVal );

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_GetSerialNumber", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_GetSerialNumber( int index, [System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.LPWStr )] out string strRetVal );

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_GetDeviceName", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_GetDeviceName(int index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] out string strRetVal);

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_GetFreeBytes", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_GetFreeBytes( int index, out long lRetVal );

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_IsDeviceBusy", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_IsDeviceBusy( );
        
        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_IsDuplicateItem", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_IsDuplicateItem( [System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.LPWStr )] string strFile );

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_StartSync", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_StartSync( [System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.LPWStr )] string strFile );

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_CancelSync", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int RN_CancelSync( );

        [System.Runtime.InteropServices.DllImport("DeviceManager.dll", EntryPoint = "RN_GetProgress", CharSet = System.Runtime.InteropServices.CharSet.Auto )]
        internal static extern int RN_GetProgress( out int iProgesss );
    }
}
