/*
 * Keeps an in-memory map of the customer's bought and rented titles, keyed by pass ID, and fills
 * it on a background thread that pages through the download service. StartRefreshVideoList starts
 * RefreshVideoList, which raises VideoListUpdateBegin and passes each page to AppendList, which
 * reports additions through ListChanged. At the end it passes the whole fetched set to UpdateList,
 * which reports removals, and raises VideoListUpdateEnd. Thumbnails for every cached title are
 * fetched on a separate low-priority thread through ThumbnailCache. The _fullScan flag changes
 * paging: after one complete pass, a page holding an already cached title ends the refresh early.
 */
using System;
using System.Collections.Generic;
using static Valletra.Venue.AuthenticationService;
using Valletra.Venue.CNDownloadAPI;
using System.Threading;
using System.Windows.Forms;
using Framework;
using static Framework.UTrace;
using System.Runtime.CompilerServices;
using HttpDownload = MediaManager.HttpDownloader;
using Settings = SettingsAndPrefs.Settings;

namespace Welrano.RCPlugin.Venue
{
    public class VideoListCache
    {
        private Thread _refreshVideoListThread;

        /// <summary>
        /// ListChanged gets the added titles and a null removed array from AppendList, or a null
        /// added array and the removed titles from UpdateList, never both in one call.
        /// </summary>
        public delegate void ListChangedEventHandler(CloudVideo[] added, CloudVideo[] removed);
        public ListChangedEventHandler ListChanged;
        public event EventHandler VideoListUpdateBegin;
        public event EventHandler VideoListUpdateEnd;

        /// <summary>
        /// False until one refresh has paged through to the end; AppendList reads it to decide
        /// whether a known title means skip or stop.
        /// </summary>
        private bool _fullScan;
        private bool _IsRefreshingVideoList;

        public int UpdateCount { get; private set; }

        public VideoListCache()
        {
			UpdateCount = 0;
            videos = new SortedDictionary<int,CloudVideo>();		
        }

        public void StartRefreshVideoList()
        {
            _IsRefreshingVideoList = true;
            _refreshVideoListThread = new Thread(RefreshVideoList);
            _refreshVideoListThread.Start();
        }

        public void StopRefreshVideoList()
        {
            TraceOut.Info("{0}: StopRefreshVideoList", DateTime.Now.ToString("mm:ss.fff"));

            if (_refreshVideoListThread != null)
                if (_refreshVideoListThread.IsAlive)
                { 
                    // An aborted thread never reaches its own VideoListUpdateEnd, so it is raised
                    // here to keep Begin and End paired.
                    _refreshVideoListThread.Abort();
                    if (VideoListUpdateEnd != null) VideoListUpdateEnd(null, null);
                }
            _IsRefreshingVideoList = false;
        }

        public bool IsRefreshingVideoList { get { return _IsRefreshingVideoList; } }

        private void RefreshVideoList()
        {
            // totalItems starts equal to pageSize so the first page is always requested, and after
            // that it takes the server's total. With 60 items, pages 1, 2 and 3 are fetched
            // (offsets 0, 25, 50), and page 4 is not, because 75 is not below 60.
            int pageSize = 25;
            int totalItems = 25;
            List<TitleListingPurchased> fetchedTitles = new List<TitleListingPurchased>();
            bool complete = true;
            if (VideoListUpdateBegin != null) VideoListUpdateBegin(null, null);

            // load all purchased titles first
            for (int i = 1; (i - 1) * pageSize < totalItems; i++)
                try
                {
                    GetMyVideosResponse response = DownloadAPI.getMyVideos(i, pageSize, StreamAPIPurchaseType.PurchaseRental, TitleTypeFilter.All, WatchStatus.New);
                    fetchedTitles.AddRange(response.Titles);
                    // After a full scan, meeting a cached title means the rest are already known,
                    // so the method returns here without fetching thumbnails or calling
                    // UpdateList, and this pass reports no removals.
                    if (AppendList(response.Titles))//end of list found in the list already cached
                    {
                        if (VideoListUpdateEnd != null) VideoListUpdateEnd(null, null);
                        _IsRefreshingVideoList = false;
                        return;
                    }
                    totalItems = response.TotalItems;
                }
                catch (Exception e)
                {
                    TraceOut.Error(e);
                    // An exception stops paging, and the titles gathered so far still go on to
                    // thumbnails; the list is incomplete, so nothing is removed and the pass is
                    // not a full scan.
                    complete = false;
                    break;
                }
              
            DownloadThumbnails();
            if (complete)
                UpdateList(fetchedTitles.ToArray());

            if (VideoListUpdateEnd != null) VideoListUpdateEnd(null, null);
            _fullScan = _fullScan || complete;
            _IsRefreshingVideoList = false;
        }

        private void DownloadThumbnails()
        {
            if (videos == null || videos.Count == 0)
                return;

            // The worker is a background thread, so it does not keep the process alive, and it
            // runs below normal priority. It walks a copy, since the refresh goes on changing videos.
            List<CloudVideo> titles = new List<CloudVideo>(videos.Values);
            Thread t = new Thread(delegate()
            {
                try
                {
                    ThumbnailCache cache = new ThumbnailCache();
                    foreach (CloudVideo title in titles)
                    {
                        cache.DownloadThumbnail(title.TitleID, title.ThumbnailPath);
                    }

                }
                catch (Exception e)
                {
                    Framework.UTrace.TraceOut.Error("Error occurred in DownloadThumbnails(): {0}", e);
                }
            });
            t.IsBackground = true;
            t.Priority = ThreadPriority.BelowNormal;
            t.Start();
        }

        /// <summary>
        /// append a list to the catch, call ListChanged if something is added
        /// </summary>
        /// <param name="titles"></param>
        /// <returns>If found exsiting recored</returns>
        private bool AppendList(TitleListingPurchased[] titles)
        {
            bool found = false;
            List<CloudVideo> added = new List<CloudVideo>();
            foreach (TitleListingPurchased title in titles)
            {
                // Before the first full scan, a title already cached is skipped and the page is
                // read on; after it, the first known title ends the loop and makes the method
                // return true.
                if (videos.ContainsKey(title.PassID))
                {
                    if (!_fullScan)
                        continue;
                    else
                    {
                        found = true;
                        break;
                    }
                }

                CloudVideo v = Convert(title);
                videos.Add(v.PassID, v);
                added.Add(v);
            }

            // Raised on every call, even when added is empty.
            if (ListChanged != null)
                ListChanged(added.ToArray(), null);

            return found;
        }

        /// <summary>
        /// make a new list with the same set of titles, and ListChanged will be called
        /// </summary>
        /// <param name="titles"></param>
        private void UpdateList(TitleListingPurchased[] titles)
        {
            UpdateCount++;
            List<CloudVideo> removed = new List<CloudVideo>();
            SortedDictionary<int, bool> removedID = new SortedDictionary<int, bool>();
            // Every cached ID is first marked as removed, and each fetched title clears its mark;
            // whatever stays marked is dropped. A cache of {3, 5, 9} with fetched {3, 9} leaves 5,
            // which is removed and reported.
            foreach (int ID in videos.Keys)
                removedID.Add(ID, true);

            foreach (TitleListingPurchased title in titles)
                removedID.Remove(title.PassID);

            foreach (int ID in removedID.Keys)
            {
                removed.Add(videos[ID]);
                videos.Remove(ID);
            }
            if (ListChanged != null)
                ListChanged(null, removed.ToArray());

        }

        CloudVideo Convert(TitleListingPurchased title)
        {
            CloudVideo cv = new CloudVideo();
            cv.ThumbnailPath = string.Format(ThumbnailCache.THUMB_NAIL_URL, title.BoxArtPrefix);
            cv.TitleName = System.Web.HttpUtility.HtmlDecode(title.TitleName);
            cv.MPAARating = title.MPAARating;
            cv.TitleID = title.TitleID;
            cv.PassID = title.PassID;

            // Any purchase type other than Purchase is treated as a rental.
            cv.PurchaseType = title.PurchaseType == StreamAPIPurchaseType.Purchase ? MediaManager.EPurchaseType.Purchase : MediaManager.EPurchaseType.Rental;
            cv.BrowseExpireDate = DateTime.MaxValue;

            cv.HasPortable = false;
            foreach (ProductListing p in title.AvailableProducts)
            {
                // A date of 1/1/0001 means no expiry and maps to DateTime.MaxValue. With several
                // products, the last one's date wins.
                if (p.ExpireDate.Year == 1 && p.ExpireDate.Month == 1 && p.ExpireDate.Day == 1)
                    cv.BrowseExpireDate = DateTime.MaxValue;
                else
                    cv.BrowseExpireDate = p.ExpireDate;
                foreach (FileProfile f in p.AvailableAssets)
                    if (f == FileProfile.PORTABLE)
                        cv.HasPortable = true;
            }

            // A portable copy counts only for purchases, so a rental is never HasPortable even
            // when a product lists a portable asset.
            cv.HasPortable = cv.PurchaseType == MediaManager.EPurchaseType.Purchase && cv.HasPortable;

            return cv;
        }

        #region in-memory catch
        /// <summary>
        /// Keyed by PassID, which Convert copies from the listing, so AppendList and UpdateList
        /// compare pass IDs, not title IDs.
        /// </summary>
        private SortedDictionary<int, CloudVideo> videos { get; set; }
        #endregion
    }
}
