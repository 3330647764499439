/*
 * Supplies box-art thumbnails for one title, either to a MovieItem's Thumbnail or to an Image's
 * Source. A JPEG named after the title ID in the application-data Thumbnail folder is used first.
 * Without it, a BitmapImage loads the large server URL on the target's dispatcher, and
 * DownloadFailed retries once with the small URL. DownloadCompleted hands the bitmap to whichever
 * of mMovieItem and mImage has been set and saves a JPEG copy if no file exists yet. A
 * SetThumbnail or SetServerThumbnail call must come first, because the event handlers rely on the
 * fields that those calls fill in.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Controls;

using static Framework.UTrace;
using SettingsAndPrefs;
using PelvaNia.Framework;
using Welrano.RCPlugin.Venue.CNBrowseAPI;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// 提供获取影片缩略图的缓存类
    /// </summary>
    public class ThumbnailCache
    {
        /// <summary>
        /// 缩略图网络地址
        /// </summary>
        public const string THUMB_NAIL_URL = "http://www.videostore.example/images/boxart/321/{0}321.jpg";

        /// <summary>
        /// Smaller fallback picture, built with the same BoxArtPrefix placeholder.
        /// DownloadThumbnail and DownloadFailed try it only after the large URL has failed.
        /// </summary>
        public const string THUMB_NAIL_URL_ALT = "http://www.videostore.example/images/boxart/175/{0}175.jpg";

        /// <summary>
        /// The title.
        /// </summary>
        private TitleListing mTitle;

        /// <summary>
        /// The MovieItem.
        /// </summary>
        private MovieItem mMovieItem;

        /// <summary>
        /// The Image.
        /// </summary>
        private Image mImage;

        /// <summary>
        /// the HttpDownload
        /// </summary>
        private HttpDownload mHttpDownload;

        /// <summary>
        /// Initializes a new instance of the ThumbnailCache class.
        /// </summary>
        /// <param name="title">the title.</param>
        public ThumbnailCache(TitleListing title)
        {
            // The title supplies BoxArtPrefix for both URLs and TitleID for the local file name.
            mTitle = title;
        }

        /// <summary>
        /// Ends the ThumbnailCache class.
        /// </summary>
        ~ThumbnailCache()
        {
        }

        /// <summary>
        /// Bind the movie info with a movie item.
        /// </summary>
        /// <param name="item">MovieItem</param>
        public void SetThumbnail(MovieItem item)
        {
            // Without a title no path or URL can be built, so the item is left untouched.
            if (mTitle == null)
            {
                return;
            }

            if (item == null)
            {
                return;
            }

            // Kept in a field because DownloadCompleted and DownloadFailed run later as event
            // handlers and must know which item to update.
            mMovieItem = item;

            string localPath = LocalThumbnailPath();
            try
            {
                // A file already on disk wins, and no network request is made.
                if (isLocalThumbnailExist(localPath))
                {
                    bindLocalImage(item, localPath);
                    return;
                }
                else
                {
                    // Tries to fetch the file to disk, then checks again. If a file now exists it
                    // is bound from disk; otherwise control falls through to the server binding
                    // below.
                    DownloadThumbnail();

                    if (isLocalThumbnailExist(localPath))
                    {
                        bindLocalImage(item, localPath);
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception from the checks or the download is logged, and the server picture
                // is still bound below.
                TraceOut.Error(exception);
            }

            // Reached when no local file could be used. DownloadCompleted will save the fetched
            // picture so that the next call finds it locally.
            bindServerImage(item, string.Format(ThumbnailCache.THUMB_NAIL_URL, mTitle.BoxArtPrefix));
        }

        public void SetThumbnail(Image image)
        {
            if (mTitle == null)
            {
                return;
            }

            if (image == null)
            {
                return;
            }

            mImage = image;

            // Stricter than an existence check: the file must open and BitmapDecoder.Create must
            // accept it. A file that cannot be read or decoded therefore leads to the server
            // picture instead.
            if (localThumbnailIsReady(LocalThumbnailPath()))
            {
                bindLocalImage(image, LocalThumbnailPath());
            }
            else
            {
                bindServerImage(image, string.Format(ThumbnailCache.THUMB_NAIL_URL, mTitle.BoxArtPrefix));
            }
        }

        /// <summary>
        /// Skips the local copy and always binds the large server URL.
        /// </summary>
        public void SetServerThumbnail(MovieItem item)
        {
            if (item == null)
            {
                return;
            }

            mMovieItem = item;

            bindServerImage(item, string.Format(ThumbnailCache.THUMB_NAIL_URL, mTitle.BoxArtPrefix));
        }

        /// <summary>
        /// download thumbnail images.
        /// </summary>
        public void DownloadThumbnail()
        {
            // When the thumbnail folder is not writable, the method does nothing at all.
            if (CommonUtility.CheckDirectoryWritable(this.localDir()))
            {
                if (mTitle == null)
                {
                    return;
                }

                string localPath = LocalThumbnailPath();
                try
                {
                    // An existing file means there is nothing to download.
                    if (isLocalThumbnailExist(localPath))
                    {
                        return;
                    }

                    string url = string.Format(THUMB_NAIL_URL, mTitle.BoxArtPrefix);
                    mHttpDownload = new HttpDownload(this.localDir(), url);
                    // The file name matches the one LocalThumbnailPath builds, so later existence
                    // checks find the saved file.
                    mHttpDownload.SavedFileName = mTitle.TitleID.ToString() + ".jpg";
                    mHttpDownload.IgnoreWhenFileExist = true;
                    mHttpDownload.DoDownload();

                    // If the large picture produced a file, the method stops. Otherwise the small
                    // URL is tried under the same file name.
                    if (isLocalThumbnailExist(localPath))
                    {
                        return;
                    }

                    string urlAlt = string.Format(THUMB_NAIL_URL_ALT, mTitle.BoxArtPrefix);
                    mHttpDownload = new HttpDownload(this.localDir(), urlAlt);
                    mHttpDownload.SavedFileName = mTitle.TitleID.ToString() + ".jpg";
                    mHttpDownload.IgnoreWhenFileExist = true;
                    mHttpDownload.DoDownload();
                }
                catch (Exception exception)
                {
                    TraceOut.Error(exception);
                    // mHttpDownload holds whichever attempt was started last, so that attempt is
                    // the one cancelled.
                    if (mHttpDownload != null)
                    {
                        mHttpDownload.CancelDownload();
                    }
                }
            }
        }

        /// <summary>
        /// Bind the movie info with a movie item.
        /// </summary>
        /// <param name="item">MovieItem</param>
        /// <param name="url">the url.</param>
        private void bindServerImage(MovieItem item, string url)
        {
            if (item != null)
            {
                // The BitmapImage is built on the item's dispatcher thread. BeginInvoke queues the
                // work at Render priority and returns at once, so the picture arrives
                // asynchronously through the event handlers.
                item.Dispatcher.BeginInvoke(
                    DispatcherPriority.Render,
                    new ThreadStart(
                        delegate
                        {
                            BitmapImage image = new BitmapImage();
                            // Both handlers are attached before EndInit starts the load, so
                            // completion or failure is always reported.
                            image.DownloadCompleted += new System.EventHandler(DownloadCompleted);
                            image.DownloadFailed += new System.EventHandler<ExceptionEventArgs>(DownloadFailed);

                            try
                            {
                                image.BeginInit();
                                image.CacheOption = BitmapCacheOption.None;
                                image.UriSource = new Uri(url);
                                image.EndInit();
                            }
                            catch (Exception e)
                            {
                                // Logged only at Info level. Failures during the network load
                                // arrive through DownloadFailed instead.
                                TraceOut.Info(e);
                            }
                        }));
            }
        }

        /// <summary>
        /// Update the Image object directly.
        /// </summary>
        /// <param name="image">the image.</param>
        /// <param name="url">URL of image.</param>
        private void bindServerImage(Image image, string url)
        {
            if (image != null)
            {
                // Same as the MovieItem overload, but the resulting bitmap reaches the Image
                // through the mImage field in DownloadCompleted.
                image.Dispatcher.BeginInvoke(
                    DispatcherPriority.Render,
                    new ThreadStart(
                        delegate
                        {
                            BitmapImage serverImage = new BitmapImage();
                            serverImage.DownloadCompleted += new System.EventHandler(DownloadCompleted);
                            serverImage.DownloadFailed += new System.EventHandler<ExceptionEventArgs>(DownloadFailed);

                            try
                            {
                                serverImage.BeginInit();
                                serverImage.CacheOption = BitmapCacheOption.None;
                                serverImage.UriSource = new Uri(url);
                                serverImage.EndInit();
                            }
                            catch (Exception e)
                            {
                                TraceOut.Info(e);
                            }
                        }));
            }
        }

        /// <summary>
        /// download the image completed
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event.</param>
        private void DownloadCompleted(object sender, System.EventArgs e)
        {
            try
            {
                // The sender is the BitmapImage created in bindServerImage.
                BitmapImage sourceBitmap = sender as BitmapImage;
                if (mMovieItem != null)
                {
                    // If both fields have been set on this instance, both targets receive the same
                    // bitmap.
                    mMovieItem.Thumbnail = sourceBitmap;
                }

                if (mImage != null)
                {
                    mImage.Source = sourceBitmap;
                }

                // The folder may not exist yet when only the server path has been used, so it is
                // created before saving.
                if (!Directory.Exists(localDir()))
                {
                    CommonUtility.CreateDirectory(localDir());
                }

                // Skips the save if DownloadThumbnail or an earlier completion has already written
                // the file.
                if (!isLocalThumbnailExist(LocalThumbnailPath()))
                {                    
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    // Gives the same path as LocalThumbnailPath, because localDir ends with a
                    // backslash.
                    string path = Path.Combine(localDir(), mTitle.TitleID.ToString() + ".jpg");
                    encoder.Frames.Add(BitmapFrame.Create(sourceBitmap));

                    // FileMode.Create creates the file or truncates an existing one before the
                    // JPEG is written.
                    using (FileStream file = new FileStream(path, FileMode.Create))
                    {
                        encoder.Save(file);
                    }
                }
            }
            catch (Exception exception)
            {
                TraceOut.Error(exception);
            }
        }

        /// <summary>
        /// download thumbnail failed.
        /// </summary>
        private void DownloadFailed(object sender, ExceptionEventArgs e)
        {
            // The URI of the failed bitmap tells which of the two server sizes failed.
            string url = (sender as BitmapImage).UriSource.AbsoluteUri;
            TraceOut.Error("Thumbnail downloaded failed, url: {0}", url);
            // Only a failure of the large URL triggers the small one. A failure of the small URL
            // is only logged, so the retries cannot loop.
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
        /// Loads the cached file onto the item through its dispatcher, without download events.
        /// </summary>
        private void bindLocalImage(MovieItem item, string path)
        {
            if (item == null)
            {
                return;
            }

            item.Dispatcher.BeginInvoke(
                DispatcherPriority.Render,
                new ThreadStart(
                    delegate
                    {
                        BitmapImage image = new BitmapImage();

                        try
                        {
                            image.BeginInit();
                            image.CacheOption = BitmapCacheOption.None;
                            // The path is absolute because localDir starts from
                            // Settings.ApplicationDataPath, so it forms a valid file URI.
                            image.UriSource = new Uri(path);
                            image.EndInit();
                            item.Thumbnail = image;
                        }
                        catch (Exception e)
                        {
                            TraceOut.Info(e);
                            // If the local file cannot be loaded, the large server picture is
                            // bound instead.
                            bindServerImage(item, string.Format(ThumbnailCache.THUMB_NAIL_URL, mTitle.BoxArtPrefix));
                        }
                    }));
        }

        /// <summary>
        /// Image counterpart of the method above. It sets Source directly and falls back to the
        /// server in the same way.
        /// </summary>
        private void bindLocalImage(Image image, string path)
        {
            if (image == null)
            {
                return;
            }

            image.Dispatcher.BeginInvoke(
                DispatcherPriority.Render,
                new ThreadStart(
                    delegate
                    {
                        BitmapImage localImage = new BitmapImage();

                        try
                        {
                            localImage.BeginInit();
                            localImage.CacheOption = BitmapCacheOption.None;
                            localImage.UriSource = new Uri(path);
                            localImage.EndInit();
                            image.Source = localImage;
                        }
                        catch (Exception e)
                        {
                            TraceOut.Info(e);
                            // Falls back to the large server picture; its completion can later
                            // save a new local copy.
                            bindServerImage(image, string.Format(ThumbnailCache.THUMB_NAIL_URL, mTitle.BoxArtPrefix));
                        }
                    }));
        }

        /// <summary>
        /// get the CNThumbnail local path
        /// </summary>
        /// <returns>the CNThumbnail local path</returns>
        public string LocalThumbnailPath()
        {
            string localThumbnailPath = null;

            try
            {
                // Example: TitleID 42 gives ApplicationDataPath followed by \Thumbnail\42.jpg.
                localThumbnailPath = this.localDir() + mTitle.TitleID.ToString() + ".jpg";
            }
            catch (IOException e)
            {
                TraceOut.Info(e);
            }
            catch (UnauthorizedAccessException e)
            {
                TraceOut.Info(e);
            }

            return localThumbnailPath;
        }

        /// <summary>
        /// get the local dir
        /// </summary>
        /// <returns>the local dir</returns>
        private string localDir()
        {
            // The trailing backslash lets callers append the file name directly.
            return Settings.ApplicationDataPath + @"\Thumbnail\";
        }

        private bool isLocalThumbnailExist(string path)
        {
            // File.Exists returns false, rather than throwing, for a null or invalid path.
            return File.Exists(path);
        }

        /// <summary>
        /// the local thumbnail of the CNThumbnail is ready
        /// </summary>
        /// <returns>the result</returns>
        public bool LocalThumbnailIsReady()
        {
            // Public check on existence only. It does not open or decode the file.
            if (mTitle == null)
            {
                return false;
            }

            string localPath = LocalThumbnailPath();

            return isLocalThumbnailExist(localPath);
        }

        private bool localThumbnailIsReady(string path)
        {
            if (isLocalThumbnailExist(path))
            {
                Stream imageStreamSource = null;
                try
                {
                    // FileShare.ReadWrite lets the check open a file that another writer still
                    // holds open.
                    imageStreamSource = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    if (imageStreamSource != null)
                    {
                        // The decoder only confirms that the file can be read as an image; it is
                        // not used afterwards.
                        BitmapDecoder image = BitmapDecoder.Create(imageStreamSource, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.Default);
                        imageStreamSource.Close();
                        return true;
                    }
                }
                catch (FileFormatException e)
                {
                    TraceOut.Info(e);
                }
                catch (IOException e)
                {
                    TraceOut.Info(e);
                }
                catch (InvalidOperationException e)
                {
                    TraceOut.Info(e);
                }
                catch (NotSupportedException e)
                {
                    TraceOut.Info(e);
                }
                finally
                {
                    if (imageStreamSource != null)
                    {
                        imageStreamSource.Close();
                    }
                }
            }
            
            // Returned for a missing file or for any of the caught exceptions.
            return false;
        }
    }
}
