/*
 * Keeps one observable list of Video entries, keyed by PassID, that merges two sources: the cloud
 * library list from a VideoListCache, which exists only while the user is signed in, and content
 * stored on this machine as reported by MediaManager.MediaService. A local content item fills the
 * Premium slot (device DEV_MC_HELIOS) or the Portable slot (device DEV_MC_MELIOS) of the entry
 * with the same PassID. A cloud item only adds an entry or refreshes one. Events from both
 * services are queued onto the dispatcher captured at construction, and that dispatcher is where
 * the collection is changed. Init must follow construction to subscribe and load existing content,
 * and Uninit stops cloud refreshing and the rental expiry timers. Each expiry timer is a one-shot
 * Windows Forms timer per PassID that calls CheckExpired on its entry when it fires.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Welrano.GartaLor;
using Timer = System.Windows.Forms.Timer;

#endregion

#region

#endregion

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Views bind to the items and to HasItems, and HasItems is kept in step through this list's
    /// own CollectionChanged event.
    /// </summary>
    public class Videos : ObservableCollection<Video>
    {
        /// <summary>
        /// Maps a video deleted while paused or downloading to the time of that delete.
        /// DownloadUpdate looks here once the video's status leaves those two states, runs DoDelete
        /// again if the mark is under a minute old, and then drops the entry.
        /// </summary>
        private Dictionary<Video, DateTime> videosDeleteWhenPaused = new Dictionary<Video, DateTime>();

        /// <summary>
        /// This is the dispatcher of the thread that constructs the collection. Every BeginInvoke
        /// and Invoke below targets it, so queued Add, Remove and lookups run on that thread.
        /// </summary>
        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// This is non-null only between StartCloudLibrary and StopCloudLibrary, which is why the
        /// refresh paths check it before use.
        /// </summary>
        private VideoListCache cache;
        /// <summary>
        /// Raises ThumbnailReady with a TitleID and a path, which ShowThumbnail applies to the
        /// list.
        /// </summary>
        private ThumbnailCache thumbnailCache = new ThumbnailCache();

        /// <summary>
        /// Holds one pending expiry timer per PassID. An entry leaves when its timer fires
        /// (UpdateExpire) or when StopWatchExpire clears them all.
        /// </summary>
        private SortedList<int, Timer> watchList = new SortedList<int, Timer>();

        /// <summary>
        /// Stored viewing hours per rental PassID. It is loaded lazily on the first non-empty added
        /// list in VideoListCache_ListChanged and read by GetViewingPeriod.
        /// </summary>
        private Utils.RentalViewingPeriods periods;

        /// <summary>
        /// Created by StartCloudLibrary and set back to null by StopCloudLibrary.
        /// </summary>
        private Timer timerRefreshVideoList;

        /// <summary>
        /// True while InitMediaManagerLibrary walks existing content. During that time
        /// ContentUpdate ignores events, because the handlers are already subscribed but the loop
        /// adds the same items itself.
        /// </summary>
        private bool preparingData = false;

        /// <summary>
        /// Only wires local handlers. No service is contacted until Init runs.
        /// </summary>
        public Videos()
        {
            CollectionChanged += Videos_CollectionChanged;
            thumbnailCache.ThumbnailReady += ShowThumbnail;
        }

        /// <summary>
        /// Does not stop at the first match: every entry sharing the TitleID gets the path, since
        /// entries are keyed by PassID and several can carry the same title.
        /// </summary>
        private void ShowThumbnail(int titleID, string path)
        {
            foreach (Video video in Items)
            {
                if (video.TitleID == titleID)
                {
                    video.ThumbnailPath = path;
                }
            }
        }

        #region Public Methods

        /// <summary>
        /// The cloud side only starts a refresh here and applies its list later on the dispatcher.
        /// Local content, in contrast, is added synchronously before Init returns.
        /// </summary>
        public void Init()
        {
            InitCloudLibrary();
            InitMediaManagerLibrary();
        }

        /// <summary>
        /// Only writes a trace line; it releases nothing.
        /// </summary>
        ~Videos()
        {
            Framework.UTrace.TraceOut.Info("{0}: ~Videos()", DateTime.Now.ToString("mm:ss.fff"));
        }

        /// <summary>
        /// Cloud refreshing stops only if the user is still signed in. The MediaService and sign-in
        /// subscriptions made by Init stay in place.
        /// </summary>
        public void Uninit()
        {
            UninitCloudLibrary();
            StopWatchExpire();
        }

        /// <summary>
        /// Linear scan that returns the first entry with the PassID, or null. It reads Items
        /// directly, so callers on other threads go through the dispatcher (as
        /// VideoListCache_ListChanged does).
        /// </summary>
        private Video FindByPassID(int passID)
        {
            foreach (Video video in Items)
            {
                if (video.PassID == passID)
                {
                    return video;
                }
            }
            return null;
        }

        /// <summary>
        /// A content ID is stored as ProviderMovieID on the file it describes. The Premium slot is
        /// checked before the Portable slot for each entry, and the first entry with either match
        /// is returned.
        /// </summary>
        private Video FindByGuid(string strGuid)
        {
            foreach (Video video in Items)
            {
                if (video.Premium != null && video.Premium.ProviderMovieID == strGuid)
                {
                    return video;
                }
                if (video.Portable != null && video.Portable.ProviderMovieID == strGuid)
                {
                    return video;
                }
            }
            return null;
        }

        /// <summary>
        /// Notices only appear when the application property IsTouchSmart is true and the content
        /// ID belongs to the Premium file, so Portable downloads raise no notice. The change is
        /// detected against Premium.DownloadStatus as it was before video.DownloadUpdate(e) runs,
        /// because DownloadUpdate calls this first. For example, stored DLD_ENQUEUED with incoming
        /// DLD_INPROGRESS gives a starting notice, while a repeated DLD_INPROGRESS gives none.
        /// </summary>
        private void DownloadNotification(Video video, MediaManager.DownloadUpdateArgs e)
        {
            if (Application.Current == null)
            {
                return;
            }

            if (!(bool)Application.Current.Properties["IsTouchSmart"])
            {
                return;
            }
            MediaManager.EDownloadStatus downloadStatus = e.Item.DownloadState;

            if (video.Premium != null && video.Premium.ProviderMovieID == e.Item.ContentId &&
                video.Premium.DownloadStatus != downloadStatus)
            {
                if (downloadStatus == MediaManager.EDownloadStatus.DLD_INPROGRESS)
                {
                    NotifyStartingDownload(video.TitleName);
                }
                else if (downloadStatus == MediaManager.EDownloadStatus.DLD_COMPLETE)
                {
                    NotifyFinishedDownloading(video.TitleName);
                }
                else if (downloadStatus == MediaManager.EDownloadStatus.DLD_PAUSED)
                {
                    NotifyStoppedDownloading(video.TitleName);
                }
            }
        }

        /// <summary>
        /// Each Notify method builds an information message titled with the application name
        /// resource, whose body is a format resource filled with the movie title.
        /// </summary>
        private void NotifyStartingDownload(string movieTitle)
        {
            Message.Create(StringResources.GetString("textCommon.titleApplication"),
                           string.Format(StringResources.GetString("Notification.StartingDownlaod"), movieTitle),
                           MessageIcon.Information);
        }

        private void NotifyStoppedDownloading(string movieTitle)
        {
            Message.Create(StringResources.GetString("textCommon.titleApplication"),
                           string.Format(StringResources.GetString("Notification.StoppedDownloading"), movieTitle),
                           MessageIcon.Information);
        }

        private void NotifyFinishedDownloading(string movieTitle)
        {
            Message.Create(StringResources.GetString("textCommon.titleApplication"),
                           string.Format(StringResources.GetString("Notification.FinishedDownloading"), movieTitle),
                           MessageIcon.Information);
        }

        private void NotifyBeginWatching(string movieTitle)
        {
            Message.Create(StringResources.GetString("textCommon.titleApplication"),
                           string.Format(StringResources.GetString("Notification.BeginWatching"), movieTitle),
                           MessageIcon.Information);
        }

        /// <summary>
        /// Called only from VideoListCache_ListChanged, for cloud titles whose PassID is not yet in
        /// the list.
        /// </summary>
        private void NotifyNewVideo(string titleName)
        {
            Message.Create(StringResources.GetString("textCommon.titleApplication"),
                           string.Format(StringResources.GetString("Notification.NewVideo"), titleName),
                           MessageIcon.Information);
        }

        #endregion

        #region Private Methods

        #region Cloud Videos

        /// <summary>
        /// Start cloud library. (media streaming)
        /// 1. listen to authentication service sign in status change event
        /// 2. start/stop to fetch video list every SettingsAndPrefs\ClientPreferences.config 
        /// flag: RefreshMyVideos
        /// </summary>
        private void InitCloudLibrary()
        {
            Framework.UTrace.TraceOut.Info("{0}: InitCloudLibrary", DateTime.Now.ToString("mm:ss.fff"));
            // The handler is subscribed before IsSignedIn is read, so a sign-in that lands between
            // the two is still seen by the handler.
            Valletra.Venue.AuthenticationService.Instance.IsSignedInChanged += AuthenticationService_IsSignedInChanged;
            if (Valletra.Venue.AuthenticationService.Instance.IsSignedIn)
            {
                StartCloudLibrary();
            }
        }

        /// <summary>
        /// When signed out there is nothing to stop, since the sign-out handler has already run
        /// StopCloudLibrary and set cache to null.
        /// </summary>
        private void UninitCloudLibrary()
        {
            if (Valletra.Venue.AuthenticationService.Instance.IsSignedIn && cache != null)
            {
                StopCloudLibrary();
            }
        }

        /// <summary>
        /// Periodic refresh. A tick that arrives after the cache has been dropped does nothing.
        /// </summary>
        private void RefreshVideoList_Tick(object sender, EventArgs e)
        {
            if (cache != null)
            {
                cache.StartRefreshVideoList();
            }
        }
        /// <summary>
        /// Manual refresh. It restarts the timer so that the next automatic refresh comes a full
        /// interval later, and it is skipped while a refresh is already running.
        /// timerRefreshVideoList is used before the cache check, so this assumes StartCloudLibrary
        /// has run.
        /// </summary>
        public void StartRefreshVideoList()
        {
            timerRefreshVideoList.Enabled = false;
            if (cache != null && !cache.IsRefreshingVideoList)
            {
                timerRefreshVideoList.Stop();
                cache.StartRefreshVideoList();
                timerRefreshVideoList.Start();
            }
            timerRefreshVideoList.Enabled = true;
        }
        /// <summary>
        /// Sign-out drops only entries with IsLocal false. Videos with a local file stay in the
        /// list.
        /// </summary>
        private void AuthenticationService_IsSignedInChanged(object o, Valletra.Venue.IsSignedInChangedEventArgs e)
        {
            // w/o a network connection signing in will fail and a signout event is also sent.
            if (e.NewValue)
            {
                StartCloudLibrary();
            }
            else
            {
                StopCloudLibrary();
                // This runs after StopCloudLibrary has unhooked the cache, so no later ListChanged
                // from that cache can add the cloud entries back.
                RemoveCloudVideos();
            }
        }

        /// <summary>
        /// Forwarded from the current cache by VideoListCache_VideoListUpdateBegin, with the cache
        /// as sender.
        /// </summary>
        public event EventHandler VideoListUpdateBegin;

        public event EventHandler VideoListUpdateEnd;

        /// <summary>
        /// A new cache is made on every sign-in. Its events are hooked before the first refresh
        /// starts, so changes from that first refresh are not missed.
        /// </summary>
        private void StartCloudLibrary()
        {
            cache = new VideoListCache();
            cache.ListChanged += VideoListCache_ListChanged;
            // Forwarded through handlers of this list, so handlers added to VideoListUpdateBegin or
            // VideoListUpdateEnd after sign-in are reached too.
            cache.VideoListUpdateBegin += VideoListCache_VideoListUpdateBegin;
            cache.VideoListUpdateEnd += VideoListCache_VideoListUpdateEnd;
            cache.StartRefreshVideoList();

            timerRefreshVideoList = new Timer();
            timerRefreshVideoList.Tick += RefreshVideoList_Tick;
            // Milliseconds. The default of 600000 is ten minutes, and a RefreshMyVideos setting of
            // "300000" would give five minutes.
            int interval = 600000;
            try
            {
                string strInterval = System.Configuration.ConfigurationManager.AppSettings["RefreshMyVideos"];
                if (!(String.IsNullOrEmpty(strInterval)))
                {
                    // A value that does not parse keeps the default.
                    if (!Int32.TryParse(strInterval, out interval))
                        interval = 600000;
                }
            }
            catch (System.Configuration.ConfigurationErrorsException)
            {
                // do nothing
            }
            // The value must be at least 1, because the Windows Forms timer rejects smaller
            // intervals with an exception.
            timerRefreshVideoList.Interval = interval;
            timerRefreshVideoList.Start();
        }

        /// <summary>
        /// Unhooking the cache's events means a discarded cache can no longer change this list.
        /// cache being null afterward is what the refresh paths test.
        /// </summary>
        private void StopCloudLibrary()
        {
            if (timerRefreshVideoList != null)
            {
                timerRefreshVideoList.Stop();
                timerRefreshVideoList = null;
            }
            if (cache != null)
            {
                cache.StopRefreshVideoList();
                cache.ListChanged -= VideoListCache_ListChanged;
                cache.VideoListUpdateBegin -= VideoListCache_VideoListUpdateBegin;
                cache.VideoListUpdateEnd -= VideoListCache_VideoListUpdateEnd;
                cache = null;
            }
        }

        private void VideoListCache_VideoListUpdateBegin(object sender, EventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber removed between the null
            // test and the call does not leave a null delegate to invoke.
            EventHandler handler = VideoListUpdateBegin;
            if (handler != null) handler(sender, e);
        }

        private void VideoListCache_VideoListUpdateEnd(object sender, EventArgs e)
        {
            EventHandler handler = VideoListUpdateEnd;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Video list of cloud library has changed, we will update repositories
        /// accordingly to reflex the changes.  We use a clever trick to refresh
        /// our observable collection, whenever it changes, the viewer refreshes
        /// automatically.
        /// </summary>
        /// <param name="added"></param>
        /// <param name="removed"></param>
        private void VideoListCache_ListChanged(CloudVideo[] added, CloudVideo[] removed)
        {
            // no new video is notified for the first time after launching
            if (cache.UpdateCount > 1 && added != null && added.Length > 0)
            {
                // Runs on the cache's thread, so the lookup of Items is done on the dispatcher,
                // which changes them.
                foreach (var video in added)
                {
                    // Invoke waits for the lookup result. A PassID already in the list, for
                    // example one with a local copy, therefore gets no new-video notice.
                    if (dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate { return FindByPassID(video.PassID); }), null) == null)
                    {
                        NotifyNewVideo(video.TitleName);
                    }
                }
                // Blocks the calling thread for three seconds after the notices, before rental
                // periods are checked and Update is queued.
                System.Threading.Thread.Sleep(3000);
            }

            if (added != null && added.Length > 0)
            {
                // Loaded from storage once. Later lists reuse the same instance and add to it.
                if (periods == null)
                {
                    periods = new Utils.RentalViewingPeriods();
					periods.Load();
                }
                foreach (var video in added)
                {
                    // Only rentals without a stored period ask the server. Once a reply is stored,
                    // that PassID is not asked again.
                    if (video.PurchaseType == MediaManager.EPurchaseType.PURCHASE_RENT &&
                        !periods.Contains(video.PassID))
                    {
                        int hoursRemaining = 24;
                        if (Valletra.Venue.AuthenticationService.Instance.IsSignedIn)
                        {
                            try
                            {
                                var responseFromServer = Valletra.Venue.AuthenticationService.DownloadAPI.checkRentalExpiration(video.PassID);
                                if (responseFromServer != null && responseFromServer.ResponseCode == 0)
                                {
                                    // The server's hours are rounded up into bands: 72 stays 72,
                                    // 30 becomes 48, and 10 becomes 24. A non-zero ResponseCode
                                    // stores nothing, so GetViewingPeriod answers 24 and the next
                                    // list change asks again.
                                    if (responseFromServer.HoursRemaining > 48)
                                        hoursRemaining = responseFromServer.HoursRemaining;
                                    else if (responseFromServer.HoursRemaining > 24)
                                        hoursRemaining = 48;
                                    else
                                        hoursRemaining = 24;
                                    periods.Add(video.PassID, hoursRemaining);
                                }
                            }
                            catch(System.Web.Services.Protocols.SoapException)
                            {
                                hoursRemaining = 24;
                            }
                        }
                    }
                }
				// Runs once per non-empty added list, whether or not any period was added.
				periods.Save();
			}
            // Reached for every list change, including one with nothing added, so removals are
            // applied too.
            Update(added, removed);
        }

		/// <summary>
		/// Queued with BeginInvoke, so it returns before the list changes. Removals are applied
		/// before additions. A removed PassID whose entry has a local file is kept, because only
		/// IsLocal false entries are removed.
		/// </summary>
		private void Update(CloudVideo[] added, CloudVideo[] removed)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback
                    (
                        delegate
                        {
                            Video video;
                            if (removed != null)
                            {
                                foreach (var deletedOne in removed)
                                {
                                    video = FindByPassID(deletedOne.PassID);
                                    // A removed PassID that is not in the list has nothing to remove.
                                    if (video != null && !video.IsLocal)
                                        Remove(video);
                                }
                            }
                            if (added != null)
                            {
                                foreach (var newOne in added)
                                {
                                    // A cloud title whose PassID already exists, whether from
                                    // local content or an earlier list, is merged into that entry
                                    // instead of being added twice.
                                    video = FindByPassID(newOne.PassID);
                                    if (video == null)
                                    {
                                        Add(NewVideo(newOne));
                                    }
                                    else
                                    {
                                        // This is an OR, so once HasPortable is true a cloud
                                        // update never clears it.
                                        video.HasPortable = video.HasPortable || newOne.HasPortable;
                                        video.BrowseExpireDate = newOne.BrowseExpireDate;
                                    }
                                }
                            }
                            if (Count > 0)
                            {
                                // Thumbnail loading is started for the whole collection after each
                                // applied change, as long as it is not empty.
                                thumbnailCache.BeginLoadCloud(this);
                            }
                            return null;
                        }), null);
        }

        /// <summary>
        /// Builds a cloud-only entry. IsLocal false marks it for removal on sign-out or when the
        /// cloud list drops it. Rentals take their viewing hours from GetViewingPeriod, for example
        /// 48 for a stored 48 or 24 when none is stored, and other purchases get int.MaxValue.
        /// </summary>
        private Video NewVideo(CloudVideo v)
        {
            Video video = new Video();
            video.ThumbnailPath = v.ThumbnailPath;
            video.TitleName = v.TitleName;
            video.MPAARating = v.MPAARating;
            video.TitleID = v.TitleID;
            video.PassID = v.PassID;
            video.PurchaseType = v.PurchaseType;
            video.HasPortable = v.HasPortable;
            video.BrowseExpireDate = v.BrowseExpireDate;
            video.ViewingTime = (video.PurchaseType == MediaManager.EPurchaseType.PURCHASE_RENT) ? GetViewingPeriod(v.PassID) : int.MaxValue;
            video.IsPremiumLocal = false;
            video.IsLocal = false;
            // UInt32.MaxValue is the same value RemoveVideoFile and DoDelete use for entries with
            // no local file.
            video.SecondsToPlayback = UInt32.MaxValue;
            video.Status = MediaManager.EStatus.ES_NOTHING;
            video.Percent    = 0;
            return video;
		}

        /// <summary>
        /// Returns 24 both when periods has not been loaded yet and when the PassID has no stored
        /// value.
        /// </summary>
        public int GetViewingPeriod(int passID)
        {
            if (periods != null && periods.Contains(passID))
            {
                return periods.Get(passID);
            }
            return 24;
        }

        /// <summary>
        /// The entries are gathered into a separate list first, because removing items while
        /// enumerating Items would throw. The removal itself is queued on the dispatcher.
        /// </summary>
        private void RemoveCloudVideos()
        {
            List<Video> videosToRemove = new List<Video>();
            foreach (Video video in Items)
            {
                if (video.IsLocal == false)
                {
                    videosToRemove.Add(video);
                }
            }
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback
                    (
                        delegate                        
                        {
                            foreach (Video video in videosToRemove)
                            {
                                Remove(video);
                            }
                            return null;
                        }), null);
        }

        #endregion

        #region Media Manager videos

        /// <summary>
        /// Runs synchronously on the caller's thread and calls Add directly, without the
        /// dispatcher. If GetAllContent returns null, LoadAllMedia is requested and this method
        /// adds nothing, so entries then come only through ContentUpdate.
        /// </summary>
        private void InitMediaManagerLibrary()
        {
            Framework.UTrace.TraceOut.Info("{0}: InitMediaManagerLibrary", DateTime.Now.ToString("mm:ss.fff"));
            MediaManager.Content[] contents = MediaManager.MediaService.Instance.GetAllContent();
            if (contents == null)
            {
                MediaManager.MediaService.Instance.LoadAllMedia();
            }
            // The handlers are subscribed before the loop, and preparingData keeps them from
            // adding content twice while the loop runs.
            MediaManager.MediaService.Instance.ContentUpdate += ContentUpdate;
            MediaManager.MediaService.Instance.DownloadUpdate += DownloadUpdate;

            if (contents == null)
            {
                return;
            }

            preparingData = true;

            foreach (var content in contents)
            {
                // Content with no download item is treated as complete at 100 percent.
                int percent = 100;
                var downloadItem = MediaManager.MediaService.Instance.GetDownloadItem(content.ContentID);
				var status = MediaManager.EDownloadStatus.DLD_INVALIDSOMETHING;
				if (downloadItem == null)
                {
                    status = MediaManager.EDownloadStatus.DLD_COMPLETE;
                }
                else
                {
                    status = downloadItem.DownloadState;
                }
                if (status == MediaManager.EDownloadStatus.DLD_INPROGRESS ||
                    status == MediaManager.EDownloadStatus.DLD_BLOCKED ||
                    status == MediaManager.EDownloadStatus.DLD_ENQUEUED ||
                    status == MediaManager.EDownloadStatus.DLD_PAUSED)
                {
                    // downloadItem is non-null here, because a null item always yields
                    // DLD_COMPLETE. The cast truncates, so 42.7 becomes 42.
                    percent = (int)downloadItem.PercentComplete;
                }

                // A second content item with the same PassID (the other device's file) fills the
                // other slot of the existing entry. Content whose metadata is null is skipped.
                var video = FindByPassID(content.PassID);
                if (video == null)
                {
                    MediaManager.Metadata metadata = MediaManager.MediaService.Instance.GetMetadata(content.TitleID);
                    if (metadata != null)
                    {
                        video = NewVideo(content, metadata, status, percent);
                        Add(video);
                    }
                }
                else
                {
                    AddVideoFile(video, content, status, percent);
                }
            }

            // Events raised during the loop were dropped, not queued.
            preparingData = false;
        }

        /// <summary>
        /// Any action other than UPDATE_ADDED is handled as a removal of that content's file. All
        /// changes run later on the dispatcher.
        /// </summary>
        private void ContentUpdate(MediaManager.Content content, MediaManager.EAction action)
        {   
            if (preparingData)
                return;

            dispatcher.BeginInvoke(DispatcherPriority.Normal, (SendOrPostCallback)((object o) =>
            {
                if (action == MediaManager.EAction.UPDATE_ADDED)
                {
                    var video = FindByPassID(content.PassID);
                    MediaManager.Metadata metadata = MediaManager.MediaService.Instance.GetMetadata(content.TitleID);
                    if (video == null)
                    {
                        //FYI: addVideo always comes before downloadUpdate.
                        if (metadata != null)
                        {
                            // new item added, only portable or premium is added
                            video = NewVideo(content, metadata, MediaManager.EDownloadStatus.DLD_NONE, 100);

                            Add(video);
                            Framework.UTrace.TraceOut.Info("Add video, {0}({1})",video.TitleName, video.PassID);
                            // Raised only for entries created here, not for content found by
                            // InitMediaManagerLibrary.
                            FireNewLocalVideoArrive(video.PassID);

                            // The status lookup is queued behind this work item, so the entry
                            // exists when it runs. It then replaces the DLD_NONE and 100 percent
                            // placeholder with the real download state.
                            GetDownloadStatusLater(content);
                        }
                    }
                    else if (content.Device == MediaManager.EDevice.DEV_MC_HELIOS && video.Premium == null
                        || (content.Device == MediaManager.EDevice.DEV_MC_MELIOS && video.Portable == null))
                    {
                        // only portable or premium is added
                        AddVideoFile(video, content, MediaManager.EDownloadStatus.DLD_NONE, 100);
                        GetDownloadStatusLater(content);
                    }
                    else
                    {
                        // check expire time
                        if (video.ExpireTime != content.PassExpire)
                        {
                            video.ExpireTime = content.PassExpire;
                            // DateTime.MaxValue means no expiry, so no timer is armed.
                            if (video.ExpireTime != DateTime.MaxValue)
                            {
                                WatchExpire(video.PassID, video.ExpireTime);
                            }
                        }
                        // update media info. and file info.
                        if (content.Device == MediaManager.EDevice.DEV_MC_HELIOS)
                        {
                            // Sizes come from the service's DLInfo first. Otherwise a known
                            // expected size is taken as fully downloaded, and failing that the
                            // size is read from disk. The disk check uses the file name stored
                            // before this update, because the new path is written after.
                            if (content.DLInfo != null)
                            {
                                video.Premium.ExpectedFileSize = content.DLInfo.TargetFileSize;
                                video.Premium.CurrentFileSize = content.DLInfo.ActualFileSize;
                            }
                            else if (video.Premium.ExpectedFileSize > 0)
                            {
                                video.Premium.CurrentFileSize = video.Premium.ExpectedFileSize;
                            }
                            else
                            {
                                FileInfo fi = new FileInfo(video.Premium.FileName);
                                if (fi.Exists)
                                {
                                    video.Premium.ExpectedFileSize = video.Premium.CurrentFileSize = fi.Length;
                                }

                            }
                            video.HasPortable = video.HasPortable || content.HasAlternate;
                            video.Premium.FileName = Path.Combine(content.FilePath, content.FileName);
                        }
                        else if (content.Device == MediaManager.EDevice.DEV_MC_MELIOS)
                        {
                            if (content.DLInfo != null)
                            {
                                video.Portable.ExpectedFileSize = content.DLInfo.TargetFileSize;
                                video.Portable.CurrentFileSize = content.DLInfo.ActualFileSize;
                            }
                            else if (video.Portable.ExpectedFileSize > 0)
                            {
                                video.Portable.CurrentFileSize = video.Portable.ExpectedFileSize;
                            }
                            else
                            {
                                FileInfo fi = new FileInfo(video.Portable.FileName);
                                if (fi.Exists)
                                {
                                    video.Portable.ExpectedFileSize = video.Portable.CurrentFileSize = fi.Length;
                                }

                            }
                            video.Portable.FileName = Path.Combine(content.FilePath, content.FileName);
                        }
                    }
                    // TitleType is refreshed from metadata on every add action, including the
                    // first.
                    if (video != null && metadata != null)
                    {
                        video.TitleType = metadata.TitleType;
                    }
                }
                else
                {
                    // ContentID names the file, so only that slot is cleared, and the entry
                    // survives if its other slot or the cloud still holds it.
                    RemoveVideoFile(content.ContentID);
                    // never call mediaService.deleteContent here, unless Clear Library
                    // if the video set to be deleted, it will not be add to the item`s list
                }
            }), null);
        }

        /// <summary>
        /// Only enqueued, paused, in-progress (with its header and progress updates), failed and
        /// complete states reach here, so the DLD_DELETED branch below can never run.
        /// </summary>
        private void DownloadUpdate(MediaManager.DownloadUpdateArgs e)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, (SendOrPostCallback)((object o) =>
            {

                // Updates in any state outside this list are ignored.
                List<MediaManager.EDownloadStatus> list = new List<MediaManager.EDownloadStatus>() 
                                { MediaManager.EDownloadStatus.DLD_ENQUEUED,
                                MediaManager.EDownloadStatus.DLD_PAUSED,         
                                MediaManager.EDownloadStatus.DLD_INPROGRESS,
                                MediaManager.EDownloadStatus.HEADER_COMPLETE,
                                MediaManager.EDownloadStatus.PROGRESS_UPDATE,
                                MediaManager.EDownloadStatus.Error,
                                MediaManager.EDownloadStatus.DLD_COMPLETE};

                if (list.Contains(e.Item.DownloadState))
                {
                    // A content ID with no matching file slot is ignored.
                    var video = FindByGuid(e.Item.ContentId);
                    if (video != null)
                    {
                        // Notices are a TouchSmart feature (the same setting App copies to "IsTouchSmart").
                        if (SettingsAndPrefs.Settings.Registry.IsTouchSmart)
                            DownloadNotification(video, e);
                        // The entry takes the new state here. This comes after
                        // DownloadNotification, which compares against the previous state.
                        video.DownloadUpdate(e);
                        // the download speed is very fast sometimes, removeVideo will cause a crash
                        if (video.Status != MediaManager.EStatus.DownloadPaused && video.Status != MediaManager.EStatus.Downloading 
                            && videosDeleteWhenPaused.ContainsKey(video))
                        {
                            // The delete is repeated only if the mark is under a minute old. A
                            // video deleted 40 seconds before its status left Downloading is
                            // deleted again, one marked 90 seconds before is not, and the mark is
                            // dropped either way.
                            if (videosDeleteWhenPaused[video] + TimeSpan.FromMinutes(1) > DateTime.Now)
                            {
                                DoDelete(video);
                            }
                            videosDeleteWhenPaused.Remove(video);
                        }

                        //sync download progress to server
                        if (!e.Item.WatchNotified && e.Item.WatchSecondsLeft == 0)
                        {
                            Valletra.Venue.AuthenticationService.UpdateStatusToServer(MediaManager.MediaService.Instance.GetDownloadQueueId(e.Item.ContentId), 
                                    Valletra.Venue.DownloadUpdateStatus.WatchAndDownload);
                            e.Item.WatchNotified = true;
                        }

                        // Maps local states to server statuses: complete becomes DownloadFinished,
                        // and enqueued or paused becomes InProgress. Every other state sends
                        // nothing.
                        switch (e.Item.DownloadState)
                        {
                            case MediaManager.EDownloadStatus.DLD_COMPLETE:
                                Valletra.Venue.AuthenticationService.UpdateStatusToServer(MediaManager.MediaService.Instance.GetDownloadQueueId(e.Item.ContentId),
                                    Valletra.Venue.DownloadUpdateStatus.DownloadFinished);
                                break;
                            case MediaManager.EDownloadStatus.DLD_DELETED:
                                Valletra.Venue.AuthenticationService.UpdateStatusToServer(MediaManager.MediaService.Instance.GetDownloadQueueId(e.Item.ContentId),
                                    Valletra.Venue.DownloadUpdateStatus.DownloadCanceled);
                                break;
                            case MediaManager.EDownloadStatus.DLD_ENQUEUED:
                            case MediaManager.EDownloadStatus.DLD_PAUSED:
                                Valletra.Venue.AuthenticationService.UpdateStatusToServer(MediaManager.MediaService.Instance.GetDownloadQueueId(e.Item.ContentId),
                                    Valletra.Venue.DownloadUpdateStatus.InProgress);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }), null);
        }

        /// <summary>
        /// Builds an entry from local content. The title is HTML-decoded, so "Tom &amp;amp; Jerry"
        /// becomes "Tom &amp; Jerry". AddVideoFile fills the slot and local flags before the
        /// thumbnail load starts, so that load sees a filled entry.
        /// </summary>
        private Video NewVideo(MediaManager.Content content, MediaManager.Metadata metadata,
            MediaManager.EDownloadStatus status, int percent)
        {
            Video video = new Video();
            video.TitleName = System.Web.HttpUtility.HtmlDecode(metadata.TitleName);
            video.ThumbnailPath = metadata.BoxArt;
            video.MPAARating = metadata.MPAARating;
            video.TitleType = metadata.TitleType;
            video.TitleID = content.TitleID;
            video.PassID = content.PassID;
            video.AddedToLibrary = content.DateAdded;
            video.PurchaseType = content.PurchaseType;
            video.BrowseExpireDate = content.BrowseExpireDate;
            video.IsPremiumLocal = false;

            AddVideoFile(video, content, status, percent);

            thumbnailCache.BeginLoadLocal(ref video);
            return video;
        }

        /// <summary>
        /// HELIOS content fills Premium and MELIOS content fills Portable, and each replaces any
        /// file already in that slot. Content from another device leaves the entry unchanged. Sizes
        /// come from the file on disk when the download is complete or DLInfo is absent, and a
        /// missing file leaves them unset.
        /// </summary>
        private void AddVideoFile(Video video, MediaManager.Content content,
            MediaManager.EDownloadStatus status, int percent)
        {
            if (content.Device == MediaManager.EDevice.DEV_MC_HELIOS)
            {
                video.Premium = new VideoFile();
                video.Premium.FileName = Path.Combine(content.FilePath, content.FileName);
                video.Premium.ProviderMovieID = content.ContentID;
                if (status == MediaManager.EDownloadStatus.DLD_COMPLETE || content.DLInfo == null)
                {
                    FileInfo fi = new FileInfo(video.Premium.FileName);
                    if (fi.Exists)
                    {
                        video.Premium.ExpectedFileSize = fi.Length;
                        video.Premium.CurrentFileSize = fi.Length;
                    }
                }
                else if (content.DLInfo != null)
                {
                    video.Premium.ExpectedFileSize  = content.DLInfo.TargetFileSize;
                    video.Premium.CurrentFileSize = content.DLInfo.ActualFileSize;
                }
                video.Premium.DownloadPercent   = percent;
                video.Premium.DownloadStatus    = status;
                video.HasPortable = video.HasPortable || content.HasAlternate;
                video.IsPremiumLocal = true;
                video.IsLocal = true;
                // Only rentals carry a viewing period and expiry from the content. Other purchases
                // get Int32.MaxValue and DateTime.MaxValue, which arm no timer.
                video.ViewingTime = (video.PurchaseType == MediaManager.EPurchaseType.PURCHASE_RENT) ? content.ViewingPeriod : Int32.MaxValue;
                video.ExpireTime  = (video.PurchaseType == MediaManager.EPurchaseType.PURCHASE_RENT) ? content.PassExpire : DateTime.MaxValue;
                video.BrowseExpireDate = content.BrowseExpireDate;
                // Expired is read from the entry before the timer is armed, so an already expired
                // rental gets no timer.
                if (!video.Expired && video.ExpireTime != DateTime.MaxValue)
                {
                    WatchExpire(video.PassID, video.ExpireTime);
                }
                if (status == MediaManager.EDownloadStatus.DLD_COMPLETE)
                {
                    // A finished Premium download is playable at once.
                    video.SecondsToPlayback = 0;
                }

                // Called with false for Premium and with true in the Portable branch below.
                video.UpdateStatusFromVideoFile(false);
            }
            else if (content.Device == MediaManager.EDevice.DEV_MC_MELIOS)
            {
                video.Portable = new VideoFile();
                video.Portable.FileName = Path.Combine(content.FilePath, content.FileName);
                video.Portable.ProviderMovieID = content.ContentID;
                if (status == MediaManager.EDownloadStatus.DLD_COMPLETE || content.DLInfo == null)
                {
                    FileInfo fi = new FileInfo(video.Portable.FileName);
                    if (fi.Exists)
                    {
                        video.Portable.ExpectedFileSize = fi.Length;
                        video.Portable.CurrentFileSize = fi.Length;
                    }
                }
                else if (content.DLInfo != null)
                {
                    video.Portable.ExpectedFileSize = content.DLInfo.TargetFileSize;
                    video.Portable.CurrentFileSize = content.DLInfo.ActualFileSize;
                }
				video.Portable.DownloadPercent = percent;
                video.Portable.DownloadStatus = status;
                // A Portable file sets no expiry and does not change ExpireTime or IsPremiumLocal.
                video.HasPortable = true;
                video.IsLocal = true;
                video.ViewingTime = Int32.MaxValue;
                video.BrowseExpireDate = content.BrowseExpireDate;
                video.UpdateStatusFromVideoFile(true);
            }
        }

        /// <summary>
        /// FindByGuid matched one of the two slots, so when Premium does not match, the ID belongs
        /// to Portable, which is cleared. The entry's status is then taken from the remaining file.
        /// With no file left, it is removed when signed out, or reset to a cloud-only
        /// NotOnThisLaptop entry when signed in.
        /// </summary>
        private void RemoveVideoFile(string contentID)
        {
            var video = FindByGuid(contentID);
            if (video != null)
            {
                if (video.Premium != null && video.Premium.ProviderMovieID == contentID)
                {
                    video.Premium = null;
                    video.IsPremiumLocal = false;
                    video.SecondsToPlayback = UInt32.MaxValue;
                    if (video.Portable != null)
                    {
                        video.IsLocal = true;
                        video.UpdateStatusFromPortable();
                    }
                }
                else
                {
                    video.Portable = null;
                    if (video.Premium != null)
                    {
                        video.IsLocal = true;
                        video.UpdateStatusFromPremium();
                    }
                }
                if (video.Portable == null && video.Premium == null)
                {
                    if (!Valletra.Venue.AuthenticationService.Instance.IsSignedIn)
                    {
                        Remove(video);
                    }
                    else
                    {
                        video.IsLocal = false;
                        video.Status = MediaManager.EStatus.NotOnThisLaptop;
                        video.SecondsToPlayback = UInt32.MaxValue;
                        video.IsPlayable = false;
                        video.Expired = false;
                        video.ExpireTime = DateTime.MaxValue;
                        video.Percent = 0;
                        video.CurrentSize = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The lookup runs in a later dispatcher work item. It expects the entry for content.PassID
        /// to already be in the list, which both callers ensure by adding it first.
        /// </summary>
        private void GetDownloadStatusLater(MediaManager.Content content)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback
                    (
                        delegate
                        {
                            MediaManager.Metadata metadata = MediaManager.MediaService.Instance.GetMetadata(content.TitleID);
                            var downloadItem = MediaManager.MediaService.Instance.GetDownloadItem(content.ContentID);
                            MediaManager.EDownloadStatus status = MediaManager.EDownloadStatus.DLD_COMPLETE;
                            int percent = 100;
                            if (downloadItem != null)
                            {
                                status = downloadItem.DownloadState;
                                // Same rule as InitMediaManagerLibrary: progress is only read for
                                // unfinished states, and everything else reports 100.
                                if (status == MediaManager.EDownloadStatus.DLD_INPROGRESS ||
                                    status == MediaManager.EDownloadStatus.DLD_BLOCKED ||
                                    status == MediaManager.EDownloadStatus.DLD_ENQUEUED ||
                                    status == MediaManager.EDownloadStatus.DLD_PAUSED)
                                {
                                    percent = (int)downloadItem.PercentComplete;
                                }
                            }

                            var video = FindByPassID(content.PassID);
                            video.DownloadUpdate(content.ContentID, status, percent);
                            return null;
                        }), null);
        }

        #endregion

        public event EventHandler DataReady;

        private void FireDataReady(object sender, EventArgs e)
		{
            if (DataReady != null)
            {
                DataReady(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raised on the dispatcher thread with the PassID of an entry newly created from local
        /// content.
        /// </summary>
        public delegate void NewLocalVideoArriveEventHandler(int passID);
        public event NewLocalVideoArriveEventHandler NewLocalVideoArrive;

        private void FireNewLocalVideoArrive(int passID)
        {
            if (NewLocalVideoArrive != null)
            {
                NewLocalVideoArrive(passID);
            }
        }

        /// <summary>
        /// A video that is downloading or paused is marked with the delete time before DoDelete, so
        /// DownloadUpdate can delete it again if a late status update lands. StartDownload is then
        /// called on the media service. Any other status is deleted directly.
        /// </summary>
        public void Delete(Video video)
        {
            if (video.Status == MediaManager.EStatus.DownloadPaused ||
                video.Status == MediaManager.EStatus.Downloading)
            {
                if (videosDeleteWhenPaused.ContainsKey(video))
                {
                    videosDeleteWhenPaused[video] = DateTime.Now;
                }
                else
                {
                    videosDeleteWhenPaused.Add(video, DateTime.Now);
                }

                DoDelete(video);

                MediaManager.MediaService.Instance.StartDownload();
            }
            else
            {
                DoDelete(video);
            }
        }
        /// <summary>
        /// Both files are deleted from the media service and the entry is reset to having no local
        /// copy. While signed in the entry stays as a cloud title, and when signed out it is
        /// removed from the list.
        /// </summary>
        private void DoDelete(Video video)
        {
            if (video.Premium != null)
            {
                MediaManager.MediaService.Instance.DeleteContent(video.Premium.ProviderMovieID);
            }
            if(video.Portable != null)
            {
                MediaManager.MediaService.Instance.DeleteContent(video.Portable.ProviderMovieID);
            }
            video.Premium = null;
            video.Portable = null;
            video.IsLocal = false;
            video.IsPremiumLocal = false;
            video.Status = MediaManager.EStatus.NotOnThisLaptop;
            video.SecondsToPlayback = UInt32.MaxValue;
            video.Percent = 0;
            video.Expired = false;
            video.ExpireTime = DateTime.MaxValue;
            if (!Valletra.Venue.AuthenticationService.Instance.IsSignedIn)
            {
                Remove(video);
            }
        }

        /// <summary>
        /// Both server calls run synchronously on the caller's thread. Zero downloads and licenses
        /// is only traced, and the method still polls and starts whatever the poll returns.
        /// HasPortable is passed so the portable file can be included.
        /// </summary>
        public void Download(Video video)
        {
            var localResponse = Valletra.Venue.AuthenticationService.DownloadAPI.queueDownload(video.PassID);
            if (localResponse.ResponseCode == 0)
            {
                if (localResponse.TotalDownloads == 0 && localResponse.TotalLicenses == 0)
                {
                    Framework.UTrace.TraceOut.Info("No license to download: {0}({1})", video.TitleName, video.PassID);
                }
                var responseFromServer = Valletra.Venue.AuthenticationService.DownloadAPI.pollForDownloads();
                if (responseFromServer.ResponseCode == 0)
                {
                    // Tell download manager (MediaManager) to download these items
                    Valletra.Venue.AuthenticationService.Instance.StartDownload(responseFromServer.ContentItems, video.HasPortable);
                }
            }
            else
            {
                Framework.UTrace.TraceOut.Info("Fail to queue download: {0}", localResponse.ResponseMessage);
            }
        }

        /// <summary>
        /// Only expiries under 24 days are armed, because Interval is an int of milliseconds: 24
        /// days is 2,073,600,000 ms, just under Int32.MaxValue (about 24.86 days). A past expiry is
        /// clamped to 1 ms so the timer fires on its next tick. A PassID that already has a timer
        /// has it restarted with the new interval.
        /// </summary>
        public void WatchExpire(int passID, DateTime expire)
        {
            TimeSpan toWatch = expire - DateTime.Now;

            if (toWatch.TotalDays < 24)
            {
                if (toWatch.TotalMilliseconds < 1)
                    toWatch = TimeSpan.FromMilliseconds(1);
                if (watchList.ContainsKey(passID))
                {
                    System.Windows.Forms.Timer watchTimer = watchList[passID];
                    watchTimer.Stop();
                    watchTimer.Interval = (int)toWatch.TotalMilliseconds;
                    watchTimer.Tick += UpdateExpire;
                    watchTimer.Start();
                }
                else
                {
                    System.Windows.Forms.Timer watchTimer = new System.Windows.Forms.Timer();
                    watchTimer.Interval = (int)toWatch.TotalMilliseconds;
                    // The PassID is kept in Tag so that UpdateExpire knows which entry its timer
                    // belongs to.
                    watchTimer.Tag = passID;
                    watchTimer.Tick += UpdateExpire;
                    watchList.Add(passID, watchTimer);
                    watchTimer.Start();
                }
            }
        }

        /// <summary>
        /// Each timer fires once: it is stopped, unhooked and removed from watchList before the
        /// entry is checked. Windows Forms timers tick on the thread that runs the message loop, so
        /// Items is read there.
        /// </summary>
        private void UpdateExpire(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer sTimer = sender as System.Windows.Forms.Timer;
            sTimer.Stop();
            int passID = (int)sTimer.Tag;
            sTimer.Tick -= UpdateExpire;

            watchList.Remove(passID);

            Video video = FindByPassID(passID);
            if (video != null)
            {
                video.CheckExpired();
            }
            // play list menu item is updated in video view model.
            // main menu can also watch this change.

        }

        /// <summary>
        /// Stops every pending expiry timer and forgets them. Entries keep their current Expired
        /// state.
        /// </summary>
        private void StopWatchExpire()
        {
            foreach (Timer t in watchList.Values)
            {
                t.Stop();
            }
            watchList.Clear();
        }

        #endregion

        /// <summary>
        /// The getter always computes from Count. The setter only decides whether PropertyChanged
        /// fires, by comparing against the last value stored in hasItems. For example, the first
        /// Add moves 0 to 1 items and raises it, and a second Add does not.
        /// </summary>
        public bool HasItems
        {
            get
            {
                return Count > 0;
            }
            set
            {
                if (hasItems != value)
                {
                    hasItems = value;
                    NotifyPropertyChanged("HasItems");
                }
            }
        }

        private void NotifyPropertyChanged(String info)
        {
            // Raised through ObservableCollection's own PropertyChanged, the same event that
            // reports Count and Items changes.
            base.OnPropertyChanged(new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Runs after every add, remove or reset, so HasItems is announced when the list becomes
        /// empty or non-empty.
        /// </summary>
        private void Videos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasItems = Count > 0;
        }

        /// <summary>
        /// Last value announced for HasItems. It starts false to match an empty list.
        /// </summary>
        private bool hasItems = false;
    }
}
