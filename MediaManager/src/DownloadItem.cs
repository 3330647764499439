using System;

namespace MediaManager
{
    /// <summary>
    /// One queued download: where from, where to, and how far it has come.
    /// </summary>
    public class DownloadItem
    {
        public string ContentId { get; set; }
        public Uri URL { get; set; }
        public string TargetFile { get; set; }
        public int Bitrate { get; set; }
        public long BytesDownloaded { get; set; }
        public long TotalSize { get; set; }
        public long PercentComplete { get; set; }
        public EDownloadStatus DownloadState { get; set; }
        public bool ThumbnailCompleteNotified { get; set; }
        public bool WatchNotified { get; set; }
        public bool IsRetrying { get; set; }

        private long mWatchSecondsLeft = uint.MaxValue;
        /// <summary>
        /// Estimated seconds until playback can start while downloading; 0 means now, uint.MaxValue
        /// unknown. Setting it keeps the old value in LastWatchSecondsLeft.
        /// </summary>
        public long WatchSecondsLeft
        {
            get { return mWatchSecondsLeft; }
            set
            {
                LastWatchSecondsLeft = mWatchSecondsLeft;
                mWatchSecondsLeft = value;
            }
        }
        public long LastWatchSecondsLeft { get; private set; }

        public bool IsDownloading()
        {
            return DownloadState == EDownloadStatus.DOWNLOADING || DownloadState == EDownloadStatus.HEADER_COMPLETE
                || DownloadState == EDownloadStatus.PROGRESS_UPDATE;
        }
    }

    public class DownloadUpdateArgs : EventArgs
    {
        public DownloadItem Item { get; private set; }

        public DownloadUpdateArgs(DownloadItem item)
        {
            Item = item;
        }
    }
}
