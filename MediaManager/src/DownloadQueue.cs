/*
 * Keeps an ordered list of download items and holds one Downloader for the item at the head of the
 * list. StartDownload overloads reorder or replace the list, then call the parameterless
 * StartDownload. That method stops any other transfer and makes sure the total size is known. It
 * then sends a message, marks the item complete, or creates a Downloader for it. Downloader events
 * are relayed through this queue's own events. Finished items leave the list only through Update,
 * which then starts the new head.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace MediaManager
{
    public class DownloadQueue
    {
        /// <summary>
        /// Index 0 is the item the parameterless StartDownload works on.
        /// </summary>
        private List<DownloadItem> DownloadItems;
        private Downloader mDownloader;

        #region public event
        public event DownloadUpdateEventHandler DownloadUpdate;
        public event MessageUpdateEventHandler MessageUpdate;
        #endregion

        public DownloadQueue()
        {
            DownloadItems = new List<DownloadItem>();
        }

        public void Add(DownloadItem item)
        {
            DownloadItems.Add(item);
        }

        public bool Remove(DownloadItem item)
        {
            return DownloadItems.Remove(item);
        }

        public void RemoveAll()
        {
            DownloadItems.Clear();
        }

        public void StartDownload()
        {
            if (DownloadItems == null || DownloadItems.Count == 0)
            {
                Framework.UTrace.TraceOut.Info("There is no item waiting for downloading.");
                return;
            }

            Framework.UTrace.TraceOut.Info("Started to download...");

            DownloadItem item = DownloadItems[0];
            // If the current downloader already belongs to this content id and is still running,
            // nothing changes, so repeated calls do not restart its transfer.
            if (this.mDownloader != null && this.mDownloader.mItem.ContentId == item.ContentId && this.IsDownloading()) return;

            // 이미 다운로드중이면, 다운로드를 중지한다.
            if (IsDownloading())
            {
                StopDownload();
            }

            // 다운로드가 완전히 중지되었는지 확인
            int stop_step = 0;
            // Waits up to 700 rounds of 100 ms, about 70 seconds, then carries on even if the old
            // transfer has not ended.
            while (IsDownloading())
            {
                if (700 <= stop_step) break;

                Framework.UTrace.TraceOut.Critical("waiting for download stopped.");
                Thread.Sleep(100);
                stop_step += 1;
            }

            //1.1 다운로드 대상 파일 크기를 받아옴
            if (item.TotalSize <= 0)
            {
                long _newtarget = HttpDownloader.GetTargetFileSize(item.URL);
                if (_newtarget > 0 && _newtarget != item.TotalSize)
                {
                    item.TotalSize = _newtarget;
                    item.DownloadState = EDownloadStatus.TARGETFILESIZE_RETRIEVED;
                    stateChanged(item);
                }
            }
            // 다운로드 대상 파일 크기를 받아오지 못함
            if (item.TotalSize <= 0)
            {
                //which means a network connection is broken, need to send message and show dialog
                if (MessageUpdate != null)
                {
                    // With no connection the message is InternetDisconnected, otherwise TimeOut;
                    // either way the item stays at the head of the list and nothing is downloaded.
                    if (!Utility.SilentCheckInternet())
                    {
                        MessageUpdate(EMessageType.InternetDisconnected, item.TargetFile);
                    }
                    else
                    {
                        MessageUpdate(EMessageType.TimeOut, item.TargetFile);
                    }
                }
                return;
            }

            // A file on disk at least as large as the total counts as finished, for example 1000
            // of 1000 bytes.
            if (item.TotalSize <= item.BytesDownloaded)
            {
                item.DownloadState = EDownloadStatus.COMPLETE;
            }

            // A complete item only raises DownloadUpdate here; it stays in the list until Update
            // removes it, so calling StartDownload again ends at this same point.
            if (EDownloadStatus.COMPLETE == item.DownloadState)
            {
                stateChanged(item);
                return;
            }

            //2. 현재 아이템 다운로드를 시작
            Framework.UTrace.TraceOut.Info("Download object created.");
            // The downloader is created and subscribed here; it starts its transfer once both
            // handlers are attached.
            mDownloader = new Downloader(item);
            mDownloader.DownloadUpdate += new DownloadUpdateEventHandler(mDownloader_DownloadUpdate);
            mDownloader.MessageUpdate += new MessageUpdateEventHandler(mDownloader_MessageUpdate);
        }

        private void mDownloader_DownloadUpdate(DownloadUpdateArgs e)
        {
            if (DownloadUpdate != null)
            {
                DownloadUpdate(e);
            }
        }
        private void mDownloader_MessageUpdate(EMessageType type, string file)
        {
            if (MessageUpdate != null)
            {
                MessageUpdate(type, file);
            }
        }

        public void StartDownload(string contentid)
        {
            DownloadItem item = GetDownloadItem(contentid);
            if (item != null)
            {
                StartDownload(item);
            }
        }

        /// <summary>
        /// Moves the given instance, compared by reference, to index 0 before starting; an item not
        /// in the list leaves the order unchanged and the current head starts instead.
        /// </summary>
        public void StartDownload(DownloadItem item)
        {
            for (int i = 0; i < DownloadItems.Count; i++)
            {
                if (item == DownloadItems[i])
                {
                    DownloadItems.RemoveAt(i);
                    DownloadItems.Insert(0, item);
                }
            }
            StartDownload();
        }

        /// <summary>
        /// After clearing the old list the queue adopts the caller's list object, so both share it
        /// from here on.
        /// </summary>
        public void StartDownload(List<DownloadItem> items)
        {
            DownloadItems.Clear();
            DownloadItems = items;
            StartDownload();
        }

        /// <summary>
        /// Only signals the current Downloader to stop; callers that need the transfer ended poll
        /// IsDownloading afterwards.
        /// </summary>
        public void StopDownload()
        {
            if (mDownloader != null)
            {
                mDownloader.Stop();
            }
        }

        public DownloadItem GetDownloadItem(string contentId)
        {
            for (int i = 0; i < DownloadItems.Count; i++)
            {
                DownloadItem itm = DownloadItems[i];
                if (itm.ContentId == contentId)
                {
                    return itm;
                }
            }
            return null;
        }

        /// <summary>
        /// False before any Downloader has been created; afterwards it reflects that downloader's
        /// mIsDownloading flag.
        /// </summary>
        public bool IsDownloading()
        {
            if (mDownloader == null) return false;
            return this.mDownloader.mIsDownloading;
        }

        /// <summary>
        /// Only COMPLETE items are handled: the item is removed and, if any remain, the new head is
        /// started; any exception is logged and not rethrown.
        /// </summary>
        public void Update(DownloadItem item)
        {
            try
            {
                if (item.DownloadState == EDownloadStatus.COMPLETE)
                {
                    Remove(item);
                    if (DownloadItems.Count > 0)
                    {
                        StartDownload();
                    }
                }
            }
            catch (Exception e)
            {
                Framework.UTrace.TraceOut.Error(e);
            }
        }

        private void stateChanged(DownloadItem item)
        {
            if (DownloadUpdate != null)
            {
                DownloadUpdate(new DownloadUpdateArgs(item));
            }
        }

        public int GetCount()
        {
            return DownloadItems.Count;
        }
    }
}
