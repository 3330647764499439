using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using MediaManager;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>Which file of a title a row shows (the status text converter's sixth value).</summary>
    public enum EMediaType
    {
        Premium,
        Portable
    }

    /// <summary>
    /// Portable-device sync: when a player arrives, the library's titles whose portable file is on
    /// this PC are synced to it one at a time through DeviceManager. The library rows read the
    /// title being synced, or null.
    /// </summary>
    public static class SyncService
    {
        public static Video CurrentSyncVideo { get; set; }

        private static Videos library;
        private static Queue<Video> pending = new Queue<Video>();

        /// <summary>
        /// Started with the library: the device layer posts its messages to the main window,
        /// whose message source hands them to DeviceManager.WndProc.
        /// </summary>
        public static void Start(Videos videos)
        {
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).Handle);
            source.AddHook(DeviceManager.WndProc);
            DeviceManager.SetMsgWindow(source.Handle);
            Listen(videos);
        }

        private static void Listen(Videos videos)
        {
            library = videos;
            DeviceManager.PortableDeviceChanged += OnDeviceChanged;
            DeviceManager.SyncProgress += OnSyncProgress;
            DeviceManager.SyncError += OnSyncError;
        }

        public static void Stop()
        {
            DeviceManager.PortableDeviceChanged -= OnDeviceChanged;
            DeviceManager.SyncProgress -= OnSyncProgress;
            DeviceManager.SyncError -= OnSyncError;
            if (CurrentSyncVideo != null)
                DeviceManager.SynchCancel();
            EndSync();
        }

        private static void OnDeviceChanged(EPortableDeviceEvent eventType)
        {
            if (eventType == EPortableDeviceEvent.DEVICE_REMOVED)
                EndSync();
            else if (CurrentSyncVideo == null)
            {
                foreach (Video v in library)
                {
                    if (v.Portable != null && v.Portable.DownloadStatus == EDownloadStatus.Complete && File.Exists(v.Portable.FileName))
                        pending.Enqueue(v);
                }
                SyncNext();
            }
        }

        private static void SyncNext()
        {
            CurrentSyncVideo = pending.Count > 0 ? pending.Dequeue() : null;
            if (CurrentSyncVideo != null)
            {
                CurrentSyncVideo.Status = EStatus.ContactingPlayer;
                CurrentSyncVideo.Percent = 0;
                DeviceManager.SynchFileToDevice(CurrentSyncVideo.Portable.FileName);
            }
        }

        private static void OnSyncProgress(int progress)
        {
            if (CurrentSyncVideo != null)
            {
                CurrentSyncVideo.Status = EStatus.DownloadingContent;
                CurrentSyncVideo.Percent = progress;
            }
        }

        /// <summary>The device layer reports a finished copy as SYNCH_ERR_SYNCH_COMPLETE; any other value ends the sync.</summary>
        private static void OnSyncError(ESynchError errorType, string description)
        {
            if (errorType == ESynchError.SYNCH_ERR_SYNCH_COMPLETE && CurrentSyncVideo != null)
            {
                CurrentSyncVideo.Status = EStatus.SyncComplete;
                CurrentSyncVideo.Percent = 100;
                SyncNext();
            }
            else if (errorType != ESynchError.SYNCH_ERR_SYNCH_COMPLETE)
                EndSync();
        }

        /// <summary>Drops the titles still waiting and puts the current title's row back.</summary>
        private static void EndSync()
        {
            Video v = CurrentSyncVideo;
            CurrentSyncVideo = null;
            pending.Clear();
            if (v != null)
            {
                v.Status = EStatus.None;
                v.UpdateStatusFromVideoFile(true);
            }
        }
    }
}
