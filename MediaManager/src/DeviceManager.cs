/*
 * Wraps a native device-sync layer, reached through DeviceManagerWrapper's RN_ calls, behind a
 * static singleton facade. The static constructor creates the single instance and runs RN_Init, so
 * touching any static member first initializes the native side. A window handle given to
 * SetMsgWindow is passed to that layer. WndProc, shaped like a WPF HwndSource hook, decodes three
 * custom message ids into the static PortableDeviceChanged, SyncError and SyncProgress events.
 * File sync runs on a background thread, and progress is pulled from the native side each time a
 * progress message arrives.
 */
using System;
using System.IO;
using Framework;

namespace MediaManager
{
    /// <summary>
    /// WndProc casts the message's lParam straight to this enum, so member order fixes each code:
    /// SYNCH_ERR_NO_DEVICE is 1, SYNCH_ERR_MULTI_DEVICE is 2, and so on; reordering changes which
    /// name a code decodes to.
    /// </summary>
    public enum ESynchError
    {
        SYNCH_ERR_SYNCH_COMPLETE = 0,
        SYNCH_ERR_NO_DEVICE,
        SYNCH_ERR_MULTI_DEVICE,
        SYNCH_ERR_DUP_ITEM,
        SYNCH_ERR_INCORRECT_RIGHTS,
        SYNCH_ERR_LICENSE_NOTEXIST,
        SYNCH_ERR_NORIGHTS,
        SYNCH_ERR_NO_CONN_LICENSE,
        SYNCH_ERR_GET_LIC_FAILED,
        SYNCH_ERR_INVALID_CONTENT,
        SYNCH_ERR_SECOND_TIME,
        SYNCH_ERR_USER_CANCELLED,
        SYNCH_ERR_DEVICE_NOT_APPROVED,
        SYNCH_ERR_DEVICE_BUSY,        
        SYNCH_ERR_NOT_ENOUGH_SPACE,
        SYNCH_ERR_CONFIRM_CANCEL,
        SYNCH_ERR_DEVICE_MANAGER_FAILED,
        SYNCH_ERR_SHUTDOWN,
        SYNCH_ERR_SYSTEM_FAILED,
        SYNCH_ERR_NO_CONN_DOWNLOAD,
        SYNCH_ERR_WMP11_INSTALLED
    };


    public enum EMessageType : uint
    {
        None = 0,
        FileNotFound,
        LocationReadOnly,
        NotEnoughSpace,
        InternetDisconnected,
        TimeOut,
        Other
    }


    /// <summary>
    /// Also decoded from lParam in WndProc: 0 is arrival, 1 is removal.
    /// </summary>
    public enum EPortableDeviceEvent
    {
        DEVICE_ARRIVED = 0,
        DEVICE_REMOVED
    }

    public enum ErrorType
    {
        FileNotFound = 0,
        LocationReadOnly,
        InternetDisconnected
    }

    public delegate void DeviceChangeEventHandler(EPortableDeviceEvent eventType);

    public delegate void SyncErrorEvengHandler(ESynchError errorType, string description);

    public delegate void SyncProgressEvengHandler(int progress);

    public delegate void MessageUpdateEventHandler(EMessageType type, string file);

    public delegate void DownloadProgessHandler(DownloadProgressInfo progressInfo);

    public delegate void DownloadUpdateEventHandler(DownloadUpdateArgs e);
    public delegate void DownloadErrorHandler(ErrorType errorType);
    public delegate void ContentUpdateEventHanlder(Content content, EAction action);

    public class DeviceManager
    {
        /// <summary>
        /// WM_USER is the Win32 base for private messages, so the three ids below are 0x464, 0x465
        /// and 0x466.
        /// </summary>
        private const int WM_USER = 0x0400;
        private const int WM_DEVICE_SYNC = WM_USER + 100;
        private const int WM_DRM_PROGRESS = WM_USER + 101;
        private const int WM_SYNC_ERROR = WM_USER + 102;
        /// <summary>
        /// These delegates back the static events below, and WndProc invokes them directly.
        /// </summary>
        private static DeviceChangeEventHandler deviceChanageHandler;
        private static SyncErrorEvengHandler syncErrorHandler;
        private static SyncProgressEvengHandler syncProgress;
        private static DeviceManager _instance = null;

        public static event DeviceChangeEventHandler PortableDeviceChanged
        {
            // Synchronized on a static accessor locks on the type, so concurrent subscribers
            // cannot lose each other's Combine or Remove result.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                deviceChanageHandler = (DeviceChangeEventHandler)System.Delegate.Combine(deviceChanageHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                deviceChanageHandler = (DeviceChangeEventHandler)System.Delegate.Remove(deviceChanageHandler, value);
            }
        }

        public static event SyncErrorEvengHandler SyncError
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                syncErrorHandler = (SyncErrorEvengHandler)System.Delegate.Combine(syncErrorHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                syncErrorHandler = (SyncErrorEvengHandler)System.Delegate.Remove(syncErrorHandler, value);
            }
        }

        public static event SyncProgressEvengHandler SyncProgress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                syncProgress = (SyncProgressEvengHandler)System.Delegate.Combine(syncProgress, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                syncProgress = (SyncProgressEvengHandler)System.Delegate.Remove(syncProgress, value);
            }
        }

        /// <summary>
        /// Runs once, before the first use of any static member, so RN_Init always precedes every
        /// other wrapper call made through this class.
        /// </summary>
        static DeviceManager()
        {
            _instance = new DeviceManager();
            DeviceManagerWrapper.RN_Init();
        }

        /// <summary>
        /// The instance is held in a static field, so this finalizer runs only once that reference
        /// is gone, normally at shutdown.
        /// </summary>
        ~DeviceManager()
        {
            DeviceManagerWrapper.RN_Uninit();
        }

        private DeviceManager()
        {
        }

        /// <summary>
        /// A zero handle is ignored, which leaves whatever window was registered before.
        /// </summary>
        private void SetWindow(IntPtr hwnd)
        {
            if (hwnd != System.IntPtr.Zero)
            {
                DeviceManagerWrapper.RN_SetMsgWindow(hwnd);
            }
        }

        private void UnInit()
        {
            DeviceManagerWrapper.RN_Uninit();            
        }

        /// <summary>
        /// A path that does not exist does nothing, with no error raised. The sync runs on a
        /// background thread, so this returns at once and does not keep the process alive.
        /// RN_StartSync's return value is discarded, and callers learn the outcome only through the
        /// events raised from WndProc.
        /// </summary>
        private void CopyToDevice(string strFile)
        {
            if (System.IO.File.Exists(strFile))
            {
                new System.Threading.Thread(delegate()
                {
                    Framework.UTrace.TraceOut.Info("Started to sync portable file: {0}", strFile);
                    DeviceManagerWrapper.RN_StartSync(strFile);
                }
                )
                {
                    IsBackground = true,
                    Priority = System.Threading.ThreadPriority.Normal
                }.Start();
            }
        }

        private void CopyCancel()
        {
            DeviceManagerWrapper.RN_CancelSync();
        }

        /// <summary>
        /// The wrapper calls report success as 1. A failed free-space query returns null before the
        /// name is asked for. A failed name query or an empty name also yields null.
        /// </summary>
        private PortableDeviceInfo GetDevice(int index)
        {
            int iRet = 0;
            String deviceName = "";            
            long nFreeBytes = 0;
            iRet = DeviceManagerWrapper.RN_GetFreeBytes(index, out nFreeBytes);                        

            if (iRet != 1)
            {
                return null;
            }

            iRet = DeviceManagerWrapper.RN_GetDeviceName(index, out deviceName);

            if (iRet != 1 || string.IsNullOrEmpty(deviceName))
            {                
                return null;
            }            
            return new PortableDeviceInfo(deviceName, nFreeBytes);
        }

        /// <summary>
        /// The native call's status is not checked; the value written to the out parameter is
        /// returned as is.
        /// </summary>
        private int GetProgress()
        {
            int iProgress = 0;
            DeviceManagerWrapper.RN_GetProgress(out iProgress);
            return iProgress;
        }

        public static DeviceManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public static void SynchFileToDevice(string strFile)
        {
            _instance.CopyToDevice(strFile);
        }

        public static void SynchCancel()
        {
            _instance.CopyCancel();
        }

        public static void SetMsgWindow(IntPtr hwnd)
        {
            _instance.SetWindow(hwnd);
        }

        public static int GetSyncProgress()
        {
            return _instance.GetProgress();
        }

        /// <summary>
        /// The device at index 0 is queried afresh on every read, with no caching; the result is
        /// null when there is no device or a query fails.
        /// </summary>
        public static PortableDeviceInfo FirstDevice
        {
            get 
            {
                return _instance.GetDevice(0);
            }
        }

        /// <summary>
        /// Messages other than the three custom ids pass through untouched. handled is never set,
        /// and zero is returned, so later hooks still see every message. lParam values outside an
        /// enum still cast, and ToString then logs the bare number. The progress message carries no
        /// value that is used; the percentage is fetched through GetSyncProgress, and SyncError
        /// always gets an empty description.
        /// </summary>
        public static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICE_SYNC)
            {
                Framework.UTrace.TraceOut.Info("sync device changed: {0}", ((EPortableDeviceEvent)(int)lParam).ToString());

                if (deviceChanageHandler != null)
                {
                    deviceChanageHandler((EPortableDeviceEvent)(int)lParam);
                }
            }
            else if (msg == WM_SYNC_ERROR)
            {
                Framework.UTrace.TraceOut.Info("sync error: {0}", ((ESynchError)(int)lParam).ToString());

                if (syncErrorHandler != null)
                {
                    syncErrorHandler((ESynchError)(int)lParam, "");
                }
            }
            else if (msg == WM_DRM_PROGRESS)
            {
                if (syncProgress != null)
                {
                    syncProgress(GetSyncProgress());
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Releases the native layer through RN_Uninit; the singleton and its event subscriptions
        /// stay in place.
        /// </summary>
        public static void UnInitDeviceSync()
        {
            _instance.UnInit();
        }
    }
}
