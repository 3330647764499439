/*
 * Builds and drives a download queue for purchased content. The constructor creates one
 * DownloadQueue. LoadDownloadQueue rebuilds it from ContentManager.AllContent. The other methods
 * forward start, stop, remove and lookup calls to the queue and pass its DownloadUpdate and
 * MessageUpdate events on to this manager's subscribers unchanged. Removing an item that is being
 * transferred first stops the queue and waits on the calling thread. LicenseManagerWrapper
 * separately declares native entry points that take wide strings and return int codes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace MediaManager
{
    /// <summary>
    /// Holds only static P/Invoke declarations; each string argument is marshaled as a
    /// null-terminated UTF-16 string and each call returns the native int result as is.
    /// </summary>
    internal class LicenseManagerWrapper
    {
        [DllImport("LicenseManager.dll", EntryPoint = "RN_Init", CharSet = CharSet.Auto)]
        internal static extern int RN_Init();

        [DllImport("LicenseManager.dll", EntryPoint = "RN_Uninit", CharSet = CharSet.Auto)]
        internal static extern int RN_Uninit();

        [DllImport("LicenseManager.dll", EntryPoint = "RN_Individualize", CharSet = CharSet.Auto)]
        internal static extern int RN_Individualize();

        [DllImport("LicenseManager.dll", EntryPoint = "RN_GetLicense", CharSet = CharSet.Auto)]
        internal static extern int RN_GetLicense([MarshalAs(UnmanagedType.LPWStr)] string strUrl, [MarshalAs(UnmanagedType.LPWStr)] string strFileName, int iType);

        [DllImport("LicenseManager.dll", EntryPoint = "RN_DeleteLicense", CharSet = CharSet.Auto)]
        internal static extern int RN_DeleteLicense([MarshalAs(UnmanagedType.LPWStr)] string strRevokeURL, [MarshalAs(UnmanagedType.LPWStr)] string strRevokeACKURL, [MarshalAs(UnmanagedType.LPWStr)] string strPassID, [MarshalAs(UnmanagedType.LPWStr)] string strAppID, [MarshalAs(UnmanagedType.LPWStr)] string strFilePath, int iAssetType, out long lRetval);

        [DllImport("LicenseManager.dll", EntryPoint = "RN_HaveLicense", CharSet = CharSet.Auto)]
        internal static extern int RN_HaveLicense([MarshalAs(UnmanagedType.LPWStr)] string strFileName, [MarshalAs(UnmanagedType.LPWStr)] string strFilePath, int iAssetType);
    }

    public class DownloadManager
    {
        private DownloadQueue mDownloadQueue = null;

        #region public event
        public event DownloadUpdateEventHandler DownloadUpdate;
        public event MessageUpdateEventHandler MessageUpdate;
        #endregion

        public DownloadManager()
        {
            //1. Create the download queue
            mDownloadQueue = new DownloadQueue();
            // Without these subscriptions, queue progress and messages would never reach the
            // subscribers of this manager's DownloadUpdate and MessageUpdate.
            mDownloadQueue.DownloadUpdate += new DownloadUpdateEventHandler(mDownloadQueue_DownloadUpdate);
            mDownloadQueue.MessageUpdate += new MessageUpdateEventHandler(mDownloadQueue_MessageUpdate);
        }

        private void mDownloadQueue_DownloadUpdate(DownloadUpdateArgs e)
        {
            if (DownloadUpdate != null)
            {
                DownloadUpdate(e);
            }
        }

        private void mDownloadQueue_MessageUpdate(EMessageType type, string file)
        {
            if (MessageUpdate != null)
            {
                MessageUpdate(type, file);
            }
        }

        /// <summary>
        /// Rebuilds the queue from scratch in ContentManager.AllContent order, so any item moved to
        /// the front earlier by StartDownload(DownloadItem) loses that position; if AllContent is
        /// null, the queue is left empty.
        /// </summary>
        public void LoadDownloadQueue()
        {
            //1. remove all queue items
            if (mDownloadQueue != null) mDownloadQueue.RemoveAll();

            //2. Load all contents
            DownloadItem item;
            long tmp_fileSize, tmp_totalSize;
            if (ContentManager.AllContent == null) return;
            foreach (Content pc in ContentManager.AllContent)
            {
                //2.1 if it is not a good media, do not add it to download queue
                if (pc.PurchaseType == EPurchaseType.Rent && pc.PassExpire < DateTime.Now) continue;
                if (pc.DLInfo != null && !string.IsNullOrEmpty(pc.DLInfo.Url))
                {
                    item = new DownloadItem();

                    item.ContentId = pc.ContentID;
                    // A malformed Url makes the Uri constructor throw, which ends the load with
                    // only the items added so far in the queue.
                    item.URL = new Uri(pc.DLInfo.Url);
                    item.TargetFile = Path.Combine(pc.FilePath, pc.FileName);
                    item.Bitrate = pc.Bitrate;

                    tmp_fileSize = Utility.GetActualFileSize(item.TargetFile);
                    item.BytesDownloaded = tmp_fileSize;

                    tmp_totalSize = 0;
                    // A stored size of zero or less means unknown, so it is fetched over the
                    // network; GetTargetFileSize returns 0 on failure, and only a positive result
                    // is saved back so later loads skip the request.
                    if (pc.DLInfo.TargetFileSize <= 0)
                    {
                        tmp_totalSize = HttpDownloader.GetTargetFileSize(item.URL);
                        if (tmp_totalSize > 0)
                        {
                            ContentManager.SaveTargetFileSize(pc.ContentID, tmp_totalSize);
                        }
                    }
                    else
                    {
                        tmp_totalSize = pc.DLInfo.TargetFileSize;
                    }

                    item.TotalSize = tmp_totalSize;

                    // PAUSING when nothing is on disk yet or the total is unknown, else
                    // TARGETFILESIZE_RETRIEVED; for example 0 of 1000 bytes gives PAUSING, 400 of
                    // 1000 gives TARGETFILESIZE_RETRIEVED.
                    item.DownloadState = ((tmp_fileSize == 0 || item.TotalSize == 0) ? EDownloadStatus.PAUSING : EDownloadStatus.TARGETFILESIZE_RETRIEVED);
                    // Truncating integer percentage with a zero guard: 250 bytes of 1000 gives
                    // 25000 / 1000 = 25; a total of 0 gives 0.
                    item.PercentComplete = item.TotalSize > 0 ? (item.BytesDownloaded * 100) / item.TotalSize : 0;
                    AddDownloadItem(item);
                }
            }
        }

        public void AddDownloadItem(DownloadItem item)
        {
            Framework.UTrace.TraceOut.Info("Adding download item: {0}", item.TargetFile);
            if (mDownloadQueue == null) return;
            mDownloadQueue.Add(item);
        }

        /// <summary>
        /// Returns false for a null item, otherwise the result of removing it by reference from the
        /// queue's list.
        /// </summary>
        public bool RemoveDownloadItem(DownloadItem item)
        {
            if (item == null) return false;
            if (mDownloadQueue == null) return false;
            Framework.UTrace.TraceOut.Info("Removing download item: {0}", item.TargetFile);

            //현재 다운로드중이라면 일단 중지
            if (item.IsDownloading())
            {
                this.StopDownload();

                // 다운로드가 완전히 중지되었는지 확인
                int stop_step = 0;
                // Polls every 100 ms for at most 700 rounds, about 70 seconds, blocking the
                // caller; after that the item is removed whether or not the transfer has ended.
                while (this.IsDownloading())
                {
                    if (700 <= stop_step) break;

                    Framework.UTrace.TraceOut.Critical("waiting for download stopped.");
                    Thread.Sleep(100);
                    stop_step += 1;
                }
            }

            return mDownloadQueue.Remove(item);
        }

        /// <summary>
        /// Clears every queued item without stopping a transfer already in progress.
        /// </summary>
        public void RemoveAllDownloadItems(int DownloadQueueType)
        {
            Framework.UTrace.TraceOut.Info("Removing all download items.");
            if (mDownloadQueue == null) return;

            mDownloadQueue.RemoveAll();
        }

        /// <summary>
        /// Reloading first means the first content with a download URL is started, not an item
        /// previously moved to the front.
        /// </summary>
        public void StartDownload()
        {
            //현재 다운로드 목록을 다시 불러옴
            LoadDownloadQueue();
            mDownloadQueue.StartDownload();
        }

        public void StartDownload(string contentid)
        {
            mDownloadQueue.StartDownload(contentid);
        }

        public void StartDownload(DownloadItem item)
        {
            if (item == null) return;
            Framework.UTrace.TraceOut.Info("Start downloading from url: {0}", item.URL);
            mDownloadQueue.StartDownload(item);
        }

        /// <summary>
        /// Returns false for an empty list or a failed silent internet check; true only means the
        /// list was handed to the queue, which adopts this list object itself, so later changes by
        /// the caller alter the queue.
        /// </summary>
        public bool StartDownload(List<DownloadItem> items)
        {
            if (items == null || items.Count == 0) return false;
            Framework.UTrace.TraceOut.Info("Start downloading.");
            //인터넷 연결이 없으면
            if (!Utility.SilentCheckInternet()) return false;

            if (mDownloadQueue == null) return false;
            mDownloadQueue.StartDownload(items);

            return true;
        }

        public bool StopDownload()
        {
            //다운로드 정지
            Framework.UTrace.TraceOut.Info("Stop downloading.");
            if (mDownloadQueue == null) return false;
            mDownloadQueue.StopDownload();

            return true;
        }

        public bool IsDownloading()
        {
            if (mDownloadQueue == null) return false;
            return mDownloadQueue.IsDownloading();
        }

        public bool IsContentInQueue(string contentid)
        {
            if (mDownloadQueue == null || mDownloadQueue.GetCount() == 0) return false;
            return (mDownloadQueue.GetDownloadItem(contentid) != null);
        }

        public DownloadItem GetDownloadItem(string contentId)
        {
            if (mDownloadQueue == null) return null;
            return mDownloadQueue.GetDownloadItem(contentId);
        }

        public int GetDownloadCount()
        {
            if (mDownloadQueue == null) return 0;
            return mDownloadQueue.GetCount();
        }
        
        /// <summary>
        /// The queue acts only when the item's state is COMPLETE: it then removes the item and
        /// starts the next one.
        /// </summary>
        public void Update(DownloadItem item)
        {
            if (mDownloadQueue == null) return;

            mDownloadQueue.Update(item);
        }

        private void stateChanged(DownloadItem item)
        {
        }
    }
}
