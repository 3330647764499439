/*
 * Provides one process-wide facade over the static ContentManager store and a single
 * DownloadManager. It relays their content, download and message events to its own subscribers and
 * reacts to download states: it marks finished items and continues the queue, requests a licence
 * after the header arrives, saves the target size and copies boxart. Start applies the storage
 * locations, loads content and the download queue, and only then applies the media folder.
 * Changing the media folder may stop active downloads and move the files. StartDeleteExpired adds
 * an hourly rental cleanup, and Stop disposes that timer and unhooks the event handlers.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using System.Runtime.CompilerServices;

namespace MediaManager
{
    public sealed class MediaService
    {
        /// <summary>
        /// These backing delegates stand behind the public events, and the handlers read them into
        /// locals before invoking them.
        /// </summary>
        private DownloadUpdateEventHandler mDownloadUpdate;
        private ContentUpdateEventHanlder mContentUpdate;
        private MessageUpdateEventHandler mMessageUpdate;

        private static readonly MediaService _instance;
        private DownloadManager mDownloadManager;
        private bool isServiceStarted;
        private System.Timers.Timer mDeleteExpiredTimer;
        private bool mAutoDeleteAfter30Days;

        public event DownloadUpdateEventHandler DownloadUpdate
        {
            // MethodImplOptions.Synchronized makes each accessor lock the instance, so concurrent
            // subscribes and unsubscribes cannot lose a handler during the read-modify-write on
            // the delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mDownloadUpdate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mDownloadUpdate -= value; }
        }

        public event ContentUpdateEventHanlder ContentUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mContentUpdate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mContentUpdate -= value; }
        }

        public event MessageUpdateEventHandler MessageUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mMessageUpdate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mMessageUpdate -= value; }
        }
        
        /// <summary>
        /// The static constructor runs once, before the first use of the type. Together with the
        /// private constructor, this means only this single instance is ever created.
        /// </summary>
        static MediaService()
        {
            _instance = new MediaService();
        }

        public static MediaService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The subscription to the static ContentManager.ContentUpdate lasts until Stop removes it.
        /// </summary>
        private MediaService()
        {            
            ContentManager.ContentUpdate += ContentManager_ContentUpdate;
            mDownloadManager = new DownloadManager();
            mDownloadManager.DownloadUpdate += mDownloadManager_DownloadUpdate;
            mDownloadManager.MessageUpdate += mDownloadManager_MessageUpdate;
        }

        /// <summary>
        /// The download queue is brought in line with the change before subscribers are told.
        /// AddOrUpdate reloads the whole queue, and Remove drops the item only if that content is
        /// queued.
        /// </summary>
        private void ContentManager_ContentUpdate(Content content, EAction action)
        {
            if (action == EAction.AddOrUpdate)
            {
                mDownloadManager.LoadDownloadQueue();
            }
            else if (action == EAction.Remove)
            {
                if (mDownloadManager.IsContentInQueue(content.ContentID))
                {
                    DownloadItem item = mDownloadManager.GetDownloadItem(content.ContentID);
                    RemoveDownloadItem(item);
                }
            }

            // Copying the delegate to a local means that an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            ContentUpdateEventHanlder handler = mContentUpdate;
            if (handler != null)
            {
                handler(content, action);
            }
        }

        /// <summary>
        /// Subscribers are notified first, and then the state is acted on. When an item reaches
        /// COMPLETE, the next StartDownload call continues with the rest of the queue.
        /// </summary>
        void mDownloadManager_DownloadUpdate(DownloadUpdateArgs e)
        {
            DownloadUpdateEventHandler handler = mDownloadUpdate;
            if (handler != null)
            {
                handler(e);
            }
            
            if (e.Item.DownloadState == EDownloadStatus.COMPLETE)
            {                
                ContentManager.MarkContentAsDownloaded(e.Item.ContentId);
                StartDownload();
            }

            if (e.Item.DownloadState == EDownloadStatus.HEADER_COMPLETE)
            {
                // A licence is fetched only when none is present, so repeated HEADER_COMPLETE
                // updates do not reacquire one.
                if (!LicenseManager.HaveLicense(e.Item.ContentId))
                {
                    LicenseManager.GetLicense(e.Item.ContentId);
                }                
            }

            if (e.Item.DownloadState == EDownloadStatus.TARGETFILESIZE_RETRIEVED)
            {
                ContentManager.SaveTargetFileSize(e.Item.ContentId, e.Item.TotalSize);
            }

            // This check runs on every update, whatever the state, so a boxart copy is attempted
            // until the item's ThumbnailCompleteNotified becomes true.
            if (!e.Item.ThumbnailCompleteNotified)
            {
                ContentManager.CopyBoxart(e.Item);
            }
        }

        void mDownloadManager_MessageUpdate(EMessageType type, string file)
        {
            MessageUpdateEventHandler handler = mMessageUpdate;
            if (handler != null)
            {
                handler(type, file);
            }
        }

        public void Start(string mediaLoc, string contentLoc, string passLoc, string metadataLoc, string boxartLoc)
        {
            // Stop never resets this flag, so calling Start again after Stop does nothing.
            if (isServiceStarted)
                return;

            isServiceStarted = true;

            Framework.UTrace.TraceOut.Critical("MediaService is starting...!");
            // The storage locations are set before media and the queue load. The media location is
            // applied last, so SetMediaLocation sees the loaded download count when it decides
            // whether to move files.
            setConfigs(contentLoc, passLoc, metadataLoc, boxartLoc);
            LoadAllMedia();
            SetMediaLocation(mediaLoc);            
        }

        public bool ImportJALLATRAVideos(string jallatraLoc)
        {
            // True means that the import thread was started, not that the import finished. The
            // background thread does not keep the process alive, and the import runs entirely
            // inside the importer's constructor, whose object is discarded.
            if (!string.IsNullOrEmpty(jallatraLoc) && Directory.Exists(jallatraLoc))
            {
                new Thread(delegate()
                {
                    new JALLATRAImporter(jallatraLoc);
                })
                {
                    IsBackground = true,
                    Priority = ThreadPriority.BelowNormal
                }.Start();
                return true;
            }
            return false;
        }

        private void setConfigs(string contentLoc, string passLoc, string metadataLoc, string boxartLoc)
        {
            // Only the parent folder of the content location is created, for example "C:\Data" for
            // "C:\Data\content.db".
            if (!Directory.Exists(Path.GetDirectoryName(contentLoc)))
            {
                Utility.CreateDirectory(Path.GetDirectoryName(contentLoc));
            }

            ContentManager.ContentLocation = contentLoc;
            ContentManager.PassLocation = passLoc;
            ContentManager.MetadataLocation = metadataLoc;
            ContentManager.BoxartLocation = boxartLoc;
        }

        public void SetMediaLocation(string mediaLoc)
        {
            if (!Directory.Exists(mediaLoc))
            {
                Utility.CreateDirectory(mediaLoc);
            }
            
            // Existence is checked again because the create attempt above may not have produced
            // the folder. In that case nothing changes.
            if (Directory.Exists(mediaLoc))
            {
                string previousLoc = ContentManager.MediaLoc;
                // The new location is set before the move so that restarted downloads use it. The
                // old value is kept for the rollback below.
                ContentManager.MediaLoc = mediaLoc;

                // When the queue is empty, only MediaLoc changes and no files are moved.
                if (GetDownloadCount() > 0)
                {
                    if (IsDownloading())
                    {
                        StopDownload();
                        int i = 0;
                        while (IsDownloading())
                        {
                            // The stop is polled at most 700 times at 100 ms intervals, so the
                            // wait lasts up to about 70 seconds.
                            if (i >= 700)
                            {
                                break;
                            }

                            Framework.UTrace.TraceOut.Critical("waiting for download stopped.");
                            Thread.Sleep(100);
                            i++;
                        }

                        // If the download is still running after the wait, the files are not moved,
                        // downloading is not restarted and the previous location is kept.
                        if (!IsDownloading())
                        {
                            ContentManager.MoveVideoStorageLocation(mediaLoc);
                            StartDownload();
                        }
                        else
                        {
                            ContentManager.MediaLoc = previousLoc;
                        }
                    }
                    else
                    {
                        // When the queue exists but nothing is downloading, the files are moved
                        // and downloading is not started.
                        ContentManager.MoveVideoStorageLocation(mediaLoc);
                    }                    
                }                
            }            
        }

        public string GetMediaLocation()
        {
            return ContentManager.MediaLoc;
        }

        /// <summary>
        /// Stop does not halt downloads or reset isServiceStarted. It only stops the cleanup timer
        /// and detaches the event relays.
        /// </summary>
        public void Stop()
        {           
            if (mDeleteExpiredTimer != null)
            {
                mDeleteExpiredTimer.Dispose();
                mDeleteExpiredTimer = null;
            }

            ContentManager.ContentUpdate -= ContentManager_ContentUpdate;
            if (mDownloadManager != null)
            {
                mDownloadManager.DownloadUpdate -= mDownloadManager_DownloadUpdate;
                mDownloadManager.MessageUpdate -= mDownloadManager_MessageUpdate;
            }
        }       

        public void StartDownload()
        {
            mDownloadManager.StartDownload();
        }

        public void StartDownload(string contentid)
        {
            Framework.UTrace.TraceOut.Info("Start downloading: {0}", contentid);
            // The content is moved to the front of the queue order before the queue is started.
            ContentManager.MoveContentToTop(contentid);
            StartDownload();
        }

        public void StartDownload(DownloadItem item)
        {
            StartDownload(item.ContentId);
        }

        public void StopDownload()
        {
            mDownloadManager.StopDownload();
        }

        public DownloadItem GetDownloadItem(string contentid)
        {
            return mDownloadManager.GetDownloadItem(contentid);
        }

        public int GetDownloadCount()
        {
            return mDownloadManager.GetDownloadCount();
        }

        public void AddDownloadItem(DownloadItem item)
        {
            Framework.UTrace.TraceOut.Info("Adding download item: {0}", item.TargetFile);
            mDownloadManager.AddDownloadItem(item);
        }

        public bool RemoveDownloadItem(DownloadItem item)
        {
            Framework.UTrace.TraceOut.Info("Removing download item: {0}", item.TargetFile);
            return mDownloadManager.RemoveDownloadItem(item);
        }

        public bool IsDownloading()
        {
            return mDownloadManager.IsDownloading();
        }

        public void DownloadThumbnail(int titleid, string sx, string url)
        {
            ContentManager.DownloadThumbnail(titleid, sx, url);
        }

        public Metadata GetMetadata(int titleid)
        {
            return ContentManager.GetMetadataByTitleId(titleid);
        }

        public Metadata GetMetadata(string contentid)
        {
            Content content = GetContent(contentid);
            if (content != null)
            {
                return ContentManager.GetMetadataByTitleId(content.TitleID);
            }
            else
            {
                return null;
            }
        }

        public bool HasLocalContent()
        {
            return ContentManager.HasLocalContent;
        }

        public Content[] GetAllContent()
        {
            return ContentManager.AllContent;
        }

        public Content GetContent(string contentid)
        {
            if (string.IsNullOrEmpty(contentid))
                return null;

            return ContentManager.GetContentById(contentid);
        }

        /// <summary>
        /// The method returns 0 when the content has no pass or the pass has no SKU.
        /// </summary>
        public int GetDownloadQueueId(string contentid)
        {
            int dqid = 0;
            Pass pass = ContentManager.GetPassByContentId(contentid);
            if (pass != null && pass.Sku != null)
            {
                dqid = pass.Sku.DqId;
            }

            return dqid;
        }

        public void DeleteContent(string contentId)
        {
            // The queued download is removed even if no content record exists.
            if (mDownloadManager.IsContentInQueue(contentId))
            {
                DownloadItem item = mDownloadManager.GetDownloadItem(contentId);
                mDownloadManager.RemoveDownloadItem(item);
            }

            // The content is read before its records are deleted, because its FilePath is still
            // needed for DeleteMovie.
            Content content = this.GetContent(contentId);
            if (content == null)
            {
                return;
            }

            ContentManager.DeletePass(content.ContentID);
            ContentManager.DeleteContent(content.ContentID);
            ContentManager.DeleteMovie(content.FilePath);
        }

        public void SaveFirstPlay(string contentid)
        {
            ContentManager.SaveFirstPlay(contentid);
        }

        public void InsertPass(Pass pass)
        {
            ContentManager.InsertPass(pass);
        }

        public void InsertMetadata(Metadata metadata)
        {
            ContentManager.InsertMetadata(metadata);
        }

        public void InsertContent(Content content)
        {
            ContentManager.AddNewContent(content);           
        }

        /// <summary>
        /// Content is loaded before the download queue is rebuilt.
        /// </summary>
        public void LoadAllMedia()
        {
            ContentManager.LoadAllMedia();
            mDownloadManager.LoadDownloadQueue();
        }

        public void StartDeleteExpired(bool autoDelete)
        {
            mAutoDeleteAfter30Days = autoDelete;

            // Only the first call runs a cleanup immediately, on the caller's thread, and creates
            // the timer. Later calls only update the auto-delete flag that the next run reads.
            if (mDeleteExpiredTimer == null)
            {
                RunAutoDelete(null, null);

                mDeleteExpiredTimer = new System.Timers.Timer();
                mDeleteExpiredTimer.Elapsed += RunAutoDelete;
                // 3600000 ms is 60 × 60 × 1000, which is one hour, and Enabled starts the timer
                // repeating at that interval.
                mDeleteExpiredTimer.Interval = 3600000; // 1 hour.
                mDeleteExpiredTimer.Enabled = true;
            }
        }

        /// <summary>
        /// When the timer fires, this runs on a thread-pool thread, and when StartDeleteExpired
        /// calls it directly, it runs on the caller's thread.
        /// </summary>
        private void RunAutoDelete(object source, ElapsedEventArgs e)
        {
            Framework.UTrace.TraceOut.Info("start to delete expired rentals.");
            if (!ContentManager.HasLocalContent)
                return;

            int totalDeleted = 0;
            Pass pass = null;

            foreach (Content content in ContentManager.AllContent)
            {
                if (content.PurchaseType == EPurchaseType.Rent)
                {
                    if (ContentManager.IsPastAutoDeleteDays(content.ContentID))
                    {
                        pass = ContentManager.GetPassByContentId(content.ContentID);
                        // A rental that is past its auto-delete days is removed if its own pass
                        // sets AutoDelete to 1 or if the global flag is on. For example, with the
                        // flag off, a pass with AutoDelete 0 keeps the content.
                        if ((pass != null && pass.AutoDelete == 1) || mAutoDeleteAfter30Days)
                        {
                            DeleteContent(content.ContentID);                            
                            totalDeleted++;
                        }
                    }
                }
            }

            Framework.UTrace.TraceOut.Info("total deleted expired rentals: {0}", totalDeleted);
        }
    }
}
