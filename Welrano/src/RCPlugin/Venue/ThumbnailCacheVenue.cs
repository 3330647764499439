/*
 * Finds a poster bitmap for one title and binds it to either a MovieItem's Thumbnail or an Image
 * control's Source. Each entry point checks the jpg cached in the application-data Thumbnail
 * folder first. Only when that file is missing or unusable does it build a BitmapImage from the
 * primary box-art URL on the target's dispatcher. The fields mMovieItem and mImage record the
 * bound target so that the DownloadCompleted and DownloadFailed handlers know what to update. A
 * failed primary URL is retried once with the alternate URL, and a completed download is encoded
 * back into the cache.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using PelvaNia.Framework;
using Welrano.RCPlugin.Venue;
using SettingsAndPrefs;
using Valletra.Venue.CNDownloadAPI;
using UTrace = Framework.UTrace;
using HttpDownload = MediaManager.HttpDownloader;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// An instance holds one title. The handlers update every target field that has been set, so
    /// calling both SetThumbnail overloads on one instance makes each later download event update
    /// both targets.
    /// </summary>
    public class ThumbnailCacheVenue
    {
        /// <summary>
        /// The {0} is filled with mTitle.BoxArtPrefix. DownloadFailed also compares the formatted
        /// string against the failed URI to decide whether a fallback is still due.
        /// </summary>
        public static readonly string THUMB_NAIL_URL = ThumbnailCache.THUMB_NAIL_URL;
        /// <summary>
        /// Used only after the primary URL fails: when DownloadThumbnail finds no file afterwards,
        /// or from DownloadFailed. A failure on this URL ends the chain, because it no longer
        /// matches the primary string.
        /// </summary>
        public static readonly string THUMB_NAIL_URL_ALT = ThumbnailCache.THUMB_NAIL_URL_ALT;
        /// <summary>
        /// When this is null, every SetThumbnail, SetServerThumbnail and DownloadThumbnail call
        /// returns without doing anything. TitleID names the cache file and BoxArtPrefix fills the
        /// URLs.
        /// </summary>
        private TitleListing mTitle;
        /// <summary>
        /// Remembered so the asynchronous bitmap events, which carry only the BitmapImage, can find
        /// the target.
        /// </summary>
        private MovieItem mMovieItem;
        private System.Windows.Controls.Image mImage;
        /// <summary>
        /// Kept in a field so the catch in DownloadThumbnail can cancel whichever transfer is
        /// current.
        /// </summary>
        private HttpDownload mHttpDownload;

        #region public function

        public ThumbnailCacheVenue(TitleListing title)
        {
            mTitle = title;
        }

        /// <summary>
        /// Leaves mTitle null, so the entry points on such an instance do nothing.
        /// </summary>
        public ThumbnailCacheVenue()
        {
        }

        ~ThumbnailCacheVenue()
        {
        }

        /// <summary>
        /// Tries three sources in order: the cache file, then a download into the cache through
        /// DownloadThumbnail, then a bitmap bound straight from the server. The cache is checked
        /// again after the download because DownloadThumbnail writes to the same path.
        /// </summary>
        public void SetThumbnail(MovieItem item)
        {
            if (this.mTitle == null)
            {
                return;
            }
            if (item == null)
            {
                return;
            }

            // Stored before any binding so DownloadCompleted and DownloadFailed, which fire later,
            // can reach the item.
            mMovieItem = item;
            string localPath = LocalThumbnailPath();
            try
            {
                if (isLocalThumbnailExist(localPath))
                {
                    bindLocalImage(item, localPath);
                    return;
                }

                DownloadThumbnail();
                if (isLocalThumbnailExist(localPath))
                {
                    bindLocalImage(item, localPath);
                    return;
                }
            }
            catch (Exception exceptionInfo)
            {
                // The placeholder is set directly on the calling thread. Execution then continues
                // to the server binding below, which replaces the placeholder if that bitmap
                // loads.
                bindMissingPoster(item);
                UTrace.TraceOut.Error(exceptionInfo);
            }

            // Reached when no cache file exists even after the download attempt, or after an
            // exception above.
            bindServerImage(item, string.Format(THUMB_NAIL_URL, mTitle.BoxArtPrefix));
            return;
        }

        /// <summary>
        /// Unlike the MovieItem overload, no download is attempted here. The cache file must also
        /// decode, not just exist, and the cache is filled only later by DownloadCompleted if the
        /// server bitmap arrives.
        /// </summary>
        public void SetThumbnail(System.Windows.Controls.Image image)
        {
            if (this.mTitle == null)
            {
                return;
            }
            if (image == null)
            {
                return;
            }

            mImage = image;
            string localPath = LocalThumbnailPath();
            if (localThumbnailIsReady(localPath))
            {
                bindLocalImage(image, localPath);
                return;
            }
            else
            {
                bindServerImage(image, string.Format(THUMB_NAIL_URL, mTitle.BoxArtPrefix));
                return;
            }
        }

        /// <summary>
        /// Skips the cache entirely. DownloadCompleted still writes the bitmap to the cache if no
        /// usable file is there yet.
        /// </summary>
        public void SetServerThumbnail(MovieItem item)
        {
            if (item == null)
            {
                return;
            }

            if (mTitle == null)
            {
                return;
            }
            mMovieItem = item;
            bindServerImage(item, string.Format(THUMB_NAIL_URL, mTitle.BoxArtPrefix));
        }

        /// <summary>
        /// Fetches the jpg named by TitleID into the cache folder, trying the primary URL and then
        /// the alternate one. Nothing is fetched if the folder is not writable, mTitle is null or
        /// the file already exists.
        /// </summary>
        public void DownloadThumbnail()
        {
            if (CommonUtility.CheckDirectoryWritable(localDir()))
            {
                if (this.mTitle == null)
                {
                    return;
                }

                string localthumbnail = LocalThumbnailPath();
                try
                {
                    if (isLocalThumbnailExist(localthumbnail))
                    {
                        return;
                    }

                    mHttpDownload = new HttpDownload(localDir(), string.Format(THUMB_NAIL_URL, mTitle.BoxArtPrefix));
                    // This matches the name LocalThumbnailPath builds; for example, TitleID 42
                    // gives 42.jpg. That is what lets the existence checks see the download.
                    mHttpDownload.SavedFileName = mTitle.TitleID.ToString() + ".jpg";
                    mHttpDownload.IgnoreWhenFileExist = true;
                    mHttpDownload.DoDownload();

                    //if the 321 is not exist, then download 175
                    if (isLocalThumbnailExist(localthumbnail))
                    {
                        return;
                    }
                    else
                    {
                        // Saved under the same name, so callers cannot tell which URL supplied the
                        // file.
                        mHttpDownload = new HttpDownload(localDir(), string.Format(THUMB_NAIL_URL_ALT, mTitle.BoxArtPrefix));
                        mHttpDownload.SavedFileName = mTitle.TitleID.ToString() + ".jpg";
                        mHttpDownload.IgnoreWhenFileExist = true;
                        mHttpDownload.DoDownload();
                    }
                }
                catch (Exception exceptionInfo)
                {
                    UTrace.TraceOut.Error(exceptionInfo);
                    // Cancels whichever of the two transfers was current when the exception arose.
                    if (mHttpDownload != null)
                    {
                        mHttpDownload.CancelDownload();
                    }
                }
            }
        }

        #endregion

        #region private function

        /// <summary>
        /// Work is queued at Render priority on the item's dispatcher, which owns the item. With an
        /// http UriSource, EndInit returns before the bytes arrive, so the outcome comes later
        /// through the two event handlers.
        /// </summary>
        private void bindServerImage(MovieItem item, String url)
        {
            if (item != null)
            {
                item.Dispatcher.BeginInvoke(DispatcherPriority.Render, new ThreadStart(delegate()
                {
                    BitmapImage thumbnailBitmapImage = new BitmapImage();
                    thumbnailBitmapImage.DownloadCompleted += new EventHandler(DownloadCompleted);
                    thumbnailBitmapImage.DownloadFailed += new EventHandler<ExceptionEventArgs>(DownloadFailed);
                    try
                    {
                        thumbnailBitmapImage.BeginInit();
                        thumbnailBitmapImage.CacheOption = BitmapCacheOption.None;
                        thumbnailBitmapImage.UriSource = new Uri(url);
                        thumbnailBitmapImage.EndInit();
                        // A bitmap taken from the image cache is not downloaded, so no DownloadCompleted follows.
                        if (!thumbnailBitmapImage.IsDownloading)
                            DownloadCompleted(thumbnailBitmapImage, EventArgs.Empty);
                    }
                    catch (Exception exceptionInfo)
                    {
                        UTrace.TraceOut.Info(exceptionInfo);
                        // Covers errors raised during setup, such as a URI that cannot be parsed.
                        // Network failures arrive in DownloadFailed instead.
                        bindMissingPoster(item);
                        return;
                    }
                }));
            }
        }

        /// <summary>
        /// Same as the MovieItem overload, but it targets an Image control's Source.
        /// </summary>
        private void bindServerImage(System.Windows.Controls.Image image, String url)
        {
            if (image != null)
            {
                image.Dispatcher.BeginInvoke(DispatcherPriority.Render, new ThreadStart(delegate()
                {
                    BitmapImage thumbnailBitmapImage = new BitmapImage();
                    thumbnailBitmapImage.DownloadCompleted += new EventHandler(DownloadCompleted);
                    thumbnailBitmapImage.DownloadFailed += new EventHandler<ExceptionEventArgs>(DownloadFailed);
                    try
                    {
                        thumbnailBitmapImage.BeginInit();
                        thumbnailBitmapImage.CacheOption = BitmapCacheOption.None;
                        thumbnailBitmapImage.UriSource = new Uri(url);
                        thumbnailBitmapImage.EndInit();
                        // A bitmap taken from the image cache is not downloaded, so no DownloadCompleted follows.
                        if (!thumbnailBitmapImage.IsDownloading)
                            DownloadCompleted(thumbnailBitmapImage, EventArgs.Empty);
                    }
                    catch (Exception exceptionInfo)
                    {
                        UTrace.TraceOut.Info(exceptionInfo);
                        bindMissingPoster(image);
                        return;
                    }
                }));
            }
        }

        /// <summary>
        /// Raised on the dispatcher thread once the bytes have loaded (or called by bindServerImage
        /// for a bitmap from the image cache). It sets every recorded target, creates the cache
        /// folder if needed and saves the bitmap unless a file that decodes is already present, so
        /// only an unusable cached file is overwritten here.
        /// </summary>
        private void DownloadCompleted(Object sender, EventArgs e)
        {
            try
            {
                BitmapImage thumbnailBitmapImage = sender as BitmapImage;
                if (mMovieItem != null)
                {
                    mMovieItem.Thumbnail = thumbnailBitmapImage;
                }
                if (mImage != null)
                {
                    mImage.Source = thumbnailBitmapImage;
                }

                if (!Directory.Exists(localDir()))
                {
                    CommonUtility.CreateDirectory(localDir());
                }

                if (!localThumbnailIsReady(LocalThumbnailPath()))
                {
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    // Gives the same string as LocalThumbnailPath, because localDir already ends
                    // in a backslash.
                    string path = Path.Combine(localDir(), mTitle.TitleID.ToString() + ".jpg");
                    // The decoded bitmap is re-encoded as jpg rather than the downloaded bytes
                    // being copied.
                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(thumbnailBitmapImage));
                    using (FileStream stream = new FileStream(path, FileMode.Create))
                    {
                        encoder.Save(stream);
                    }
                }
            }
            catch (Exception exceptionInfo)
            {
                UTrace.TraceOut.Error(exceptionInfo);
            }
            return;
        }

        /// <summary>
        /// Only a failure of the primary URL triggers a retry with the alternate. A failure of the
        /// alternate is just logged, and the target keeps whatever it showed before.
        /// </summary>
        private void DownloadFailed(Object sender, ExceptionEventArgs e)
        {
            BitmapImage thumbnailBitmapImage = sender as BitmapImage;
            string url = thumbnailBitmapImage.UriSource.AbsoluteUri;
            UTrace.TraceOut.Error("Thumbnail downloaded failed, url: {0}", url);
            if (mTitle == null)
            {
                return;
            }

            // Example: with BoxArtPrefix "ab", a failed URI ending in ab321.jpg matches, so each
            // recorded target is rebound with the URL ending in ab175.jpg. If that one fails too,
            // it does not match, and the retries stop.
            if (string.Format(THUMB_NAIL_URL, mTitle.BoxArtPrefix) == url)
            {
                if (mMovieItem != null)
                {
                    bindServerImage(mMovieItem, string.Format(THUMB_NAIL_URL_ALT, mTitle.BoxArtPrefix));
                }
                if (mImage != null)
                {
                    bindServerImage(mImage, string.Format(THUMB_NAIL_URL_ALT, mTitle.BoxArtPrefix));
                }
            }
        }

        /// <summary>
        /// Loads the cached file on the item's dispatcher. If loading throws, it falls back to the
        /// primary server URL, or to the placeholder when no title is set.
        /// </summary>
        private void bindLocalImage(MovieItem item, string path)
        {
            if (item == null)
            {
                return;
            }
            item.Dispatcher.BeginInvoke(DispatcherPriority.Render, new ThreadStart(delegate()
            {
                BitmapImage thumbnailBitmapImage = new BitmapImage();
                try
                {
                    thumbnailBitmapImage.BeginInit();
                    thumbnailBitmapImage.CacheOption = BitmapCacheOption.None;
                    thumbnailBitmapImage.UriSource = new Uri(path);
                    thumbnailBitmapImage.EndInit();
                    item.Thumbnail = thumbnailBitmapImage;
                }
                catch (Exception exceptionInfo)
                {
                    UTrace.TraceOut.Info(exceptionInfo);

                    // This fallback binds from the server without downloading into the cache, but
                    // DownloadCompleted may still save the result.
                    if (mTitle != null)
                    {
                        bindServerImage(item, string.Format(THUMB_NAIL_URL, mTitle.BoxArtPrefix));
                    }
                    else
                    {
                        bindMissingPoster(item);
                    }
                    return;
                }
            }));
        }

        /// <summary>
        /// Public, unlike its MovieItem twin, and follows the same fallback order for an Image
        /// control.
        /// </summary>
        public void bindLocalImage(System.Windows.Controls.Image image, string path)
        {
            if (image == null)
            {
                return;
            }
            image.Dispatcher.BeginInvoke(DispatcherPriority.Render, new ThreadStart(delegate()
            {
                BitmapImage thumbnailBitmapImage = new BitmapImage();
                try
                {
                    thumbnailBitmapImage.BeginInit();
                    thumbnailBitmapImage.CacheOption = BitmapCacheOption.None;
                    thumbnailBitmapImage.UriSource = new Uri(path);
                    thumbnailBitmapImage.EndInit();
                    image.Source = thumbnailBitmapImage;
                }
                catch (Exception exceptionInfo)
                {
                    UTrace.TraceOut.Info(exceptionInfo);
                    if (mTitle != null)
                    {
                        bindServerImage(image, string.Format(THUMB_NAIL_URL, mTitle.BoxArtPrefix));
                    }
                    else
                    {
                        bindMissingPoster(image);
                    }
                    return;
                }
            }));
        }

        /// <summary>
        /// Sets the Loading.png placeholder bundled as an application resource. Unlike the bind
        /// methods, it runs on the calling thread with no dispatcher hop.
        /// </summary>
        private void bindMissingPoster(MovieItem item)
        {
            try
            {
                BitmapImage thumbnailBitmapImage = new BitmapImage();
                thumbnailBitmapImage.BeginInit();
                thumbnailBitmapImage.CacheOption = BitmapCacheOption.None;
                thumbnailBitmapImage.UriSource = new Uri("pack://application:,,,/VenuePlugin;component/Resources/Art/Loading.png");
                thumbnailBitmapImage.EndInit();
                item.Thumbnail = thumbnailBitmapImage;
            }
            catch (Exception exceptionInfo)
            {
                UTrace.TraceOut.Error(exceptionInfo);
            }
        }

        private void bindMissingPoster(System.Windows.Controls.Image img)
        {
            try
            {
                BitmapImage thumbnailBitmapImage = new BitmapImage();
                thumbnailBitmapImage.BeginInit();
                thumbnailBitmapImage.CacheOption = BitmapCacheOption.None;
                thumbnailBitmapImage.UriSource = new Uri("pack://application:,,,/VenuePlugin;component/Resources/Art/Loading.png");
                thumbnailBitmapImage.EndInit();
                img.Source = thumbnailBitmapImage;
            }
            catch (Exception exceptionInfo)
            {
                UTrace.TraceOut.Error(exceptionInfo);
            }
        }

        /// <summary>
        /// Concatenates folder, TitleID and ".jpg". For example, ApplicationDataPath C:\Data with
        /// TitleID 42 gives C:\Data\Thumbnail\42.jpg. mTitle must already be set.
        /// </summary>
        public string LocalThumbnailPath()
        {
            try
            {
                return localDir() + mTitle.TitleID.ToString() + ".jpg";
            }
            catch (System.IO.IOException ioExp)
            {
                UTrace.TraceOut.Info(ioExp);
                return null;
            }
            catch (System.UnauthorizedAccessException uaExp)
            {
                UTrace.TraceOut.Info(uaExp);
                return null;
            }
        }

        /// <summary>
        /// Ends in a backslash so file names can be appended directly. DownloadThumbnail and
        /// DownloadCompleted rely on this as well.
        /// </summary>
        private string localDir()
        {
            return SettingsAndPrefs.Settings.ApplicationDataPath + "\\Thumbnail\\";
        }

        private bool isLocalThumbnailExist(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Checks existence only. Unlike localThumbnailIsReady, it does not check that the file
        /// decodes.
        /// </summary>
        public bool LocalThumbnailIsReady()
        {
            if (mTitle == null)
            {
                return false;
            }

            return isLocalThumbnailExist(LocalThumbnailPath());
        }

        /// <summary>
        /// Returns true only when the file exists and a decoder can be created from it.
        /// FileShare.ReadWrite lets other handles read or write the file while it is open here.
        /// </summary>
        private bool localThumbnailIsReady(string path)
        {
            if (isLocalThumbnailExist(path))
            {
                Stream thumbnailStream = null;
                try
                {
                    thumbnailStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    if (thumbnailStream != null)
                    {
                        // IgnoreImageCache makes the decoder read this stream rather than reuse an
                        // earlier decode. The decoder itself is discarded, since only whether it
                        // could be created matters.
                        BitmapDecoder.Create(thumbnailStream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.Default);
                        thumbnailStream.Close();
                        return true;
                    }
                }
                catch (System.IO.FileFormatException ffExp)
                {
                    UTrace.TraceOut.Info(ffExp);
                }
                catch (System.IO.IOException ioExp)
                {
                    UTrace.TraceOut.Info(ioExp);
                }
                catch (System.InvalidOperationException invalidExp)
                {
                    UTrace.TraceOut.Info(invalidExp);
                }
                catch (System.NotSupportedException notSupportExp)
                {
                    UTrace.TraceOut.Info(notSupportExp);
                }

                // Reached only after one of the caught exceptions, closing the stream if it was
                // opened before the failure.
                if (thumbnailStream != null)
                {
                    thumbnailStream.Close();
                }
            }
            return false;
        }
        #endregion
    }
}
