using System;
using System.IO;
using System.Net;
using System.Threading;

namespace MediaManager
{
    /// <summary>
    /// Downloads one item on a background thread with a resumable HTTP GET: the request asks for
    /// the bytes after those already in TargetFile, and they are appended to it.
    /// </summary>
    public class Downloader
    {
        public DownloadItem mItem;
        public volatile bool mIsDownloading;
        private volatile bool mStop;
        private HttpWebRequest mRequest;
        private Thread mThread;
        private MessageUpdateEventHandler mMessageUpdate;

        public event DownloadUpdateEventHandler DownloadUpdate;

        /// <summary>
        /// DownloadQueue subscribes to this event after DownloadUpdate, so attaching it starts the
        /// transfer and no update is raised before both handlers are in place.
        /// </summary>
        public event MessageUpdateEventHandler MessageUpdate
        {
            add
            {
                mMessageUpdate += value;
                Start();
            }
            remove { mMessageUpdate -= value; }
        }

        public Downloader(DownloadItem item)
        {
            mItem = item;
        }

        private void Start()
        {
            if (mThread != null) return;
            mIsDownloading = true;
            mThread = new Thread(Run);
            mThread.IsBackground = true;
            mThread.Start();
        }

        /// <summary>
        /// Ends the transfer; the thread then raises PAUSED and keeps the bytes on disk.
        /// </summary>
        public void Stop()
        {
            mStop = true;
            HttpWebRequest request = mRequest;
            if (request != null) request.Abort();
        }

        private void Run()
        {
            DownloadItem item = mItem;
            Exception error = null;
            HttpWebResponse response = null;
            try
            {
                long offset = Utility.GetActualFileSize(item.TargetFile);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(item.URL);
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                if (offset > 0) request.AddRange(offset);
                mRequest = request;
                response = (HttpWebResponse)request.GetResponse();
                // A server that ignores the range sends the whole file, which then replaces it.
                if (response.StatusCode != HttpStatusCode.PartialContent) offset = 0;

                Utility.CreateDirectory(Path.GetDirectoryName(item.TargetFile));
                using (Stream input = response.GetResponseStream())
                using (FileStream output = new FileStream(item.TargetFile, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    item.BytesDownloaded = offset;
                    Raise(EDownloadStatus.DOWNLOADING);
                    DateTime start = DateTime.Now, reported = start;
                    byte[] buffer = new byte[65536];
                    int n;
                    bool header = false;
                    while (!mStop && (n = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, n);
                        item.BytesDownloaded += n;
                        item.PercentComplete = item.BytesDownloaded * 100 / item.TotalSize;
                        if (!header)
                        {
                            // The licence request reads the file header, so it must be on disk.
                            output.Flush();
                            header = true;
                            Raise(EDownloadStatus.HEADER_COMPLETE);
                        }
                        else if ((DateTime.Now - reported).TotalSeconds >= 1)
                        {
                            reported = DateTime.Now;
                            // Playback can start once the rest arrives faster than it plays
                            // (bitrate in kbit/s); with no bitrate, only when the file is whole.
                            double speed = (item.BytesDownloaded - offset) / (reported - start).TotalSeconds;
                            long rest = item.TotalSize - item.BytesDownloaded;
                            double wait = rest / speed - (item.Bitrate > 0 ? rest * 8.0 / (item.Bitrate * 1000.0) : 0);
                            item.WatchSecondsLeft = wait > 0 ? (long)wait : 0;
                            Raise(EDownloadStatus.PROGRESS_UPDATE);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                if (response != null) response.Close();
            }

            // Cleared before the last update, so a handler that starts the next download does not
            // wait for this one.
            mIsDownloading = false;
            if (mStop)
            {
                Raise(EDownloadStatus.PAUSED);
            }
            else if (error == null && item.BytesDownloaded >= item.TotalSize)
            {
                item.PercentComplete = 100;
                item.WatchSecondsLeft = 0;
                Raise(EDownloadStatus.COMPLETE);
            }
            else
            {
                Framework.UTrace.TraceOut.Error("download of {0} failed: {1}", item.URL, error);
                EMessageType type = error is UnauthorizedAccessException ? EMessageType.LocationReadOnly
                    : (Utility.SilentCheckInternet() ? EMessageType.TimeOut : EMessageType.InternetDisconnected);
                try
                {
                    if (mMessageUpdate != null) mMessageUpdate(type, item.TargetFile);
                }
                catch (Exception ex)
                {
                    Framework.UTrace.TraceOut.Error(ex);
                }
                Raise(EDownloadStatus.Error);
            }
        }

        private void Raise(EDownloadStatus state)
        {
            mItem.DownloadState = state;
            try
            {
                if (DownloadUpdate != null) DownloadUpdate(new DownloadUpdateArgs(mItem));
            }
            catch (Exception ex)
            {
                Framework.UTrace.TraceOut.Error(ex);
            }
        }
    }
}
