/*
 * Handles thumbnail images in two ways. DownloadThumbnail saves a cloud title's image as
 * <titleId>.jpg in the application's Thumbnail folder, trying the given URL and then a fallback
 * address built from the title ID, and BeginLoadCloud points videos at that saved copy once it
 * decodes. For local videos, BeginLoadLocal queues the video and its expected path. A five-second
 * Windows Forms timer then polls until an image decodes at that path or in the library's box art
 * folder, raises ThumbnailReady and drops the entry. An image counts as ready only when the file
 * exists and WPF can decode it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using Framework;
using static Framework.UTrace;
using System.Runtime.CompilerServices;
using HttpDownload = MediaManager.HttpDownloader;
using Settings = SettingsAndPrefs.Settings;

namespace Welrano.RCPlugin.Venue
{
    public class ThumbnailCache
    {
        /// <summary>
        /// newLocalVideos with newPaths, and localVideos with paths, are parallel lists: an entry
        /// at an index in one belongs with the same index in the other, so they are always added to
        /// and removed from together.
        /// </summary>
        List<Video> newLocalVideos = new List<Video>();
        List<string> newPaths = new List<string>();
        List<Video> localVideos = new List<Video>();
        List<string> paths = new List<string>();
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread whose message loop started it, so
        /// timer_Tick runs on that thread.
        /// </summary>
        Timer timer = new Timer();
        public delegate void ThumbnailReadyEventHandler(int titleID, string path);
        /// <summary>The box-art addresses ({0}: the box-art prefix), also for ThumbnailCacheVenue and VideoListCache.</summary>
        internal static readonly String THUMB_NAIL_URL = SettingsAndPrefs.UrlRedirectSettings.BoxArtURL + "321/{0}321.jpg";
        internal static readonly String THUMB_NAIL_URL_ALT = SettingsAndPrefs.UrlRedirectSettings.BoxArtURL + "175/{0}175.jpg";
        /// <summary>
        /// The folder is created up front. The timer is only wired and set to five seconds here,
        /// and it starts on the first BeginLoadLocal that finds its image not ready.
        /// </summary>
        public ThumbnailCache()
        {
            CreateFolder();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = 5000;
        }

        ~ThumbnailCache()
        {
            timer.Stop();
        }



        public void BeginLoadLocal(ref Video video)
        {
            if (video.IsLocal)
            {
                if(!LocalThumbnailIsReady(video.ThumbnailPath))
                {            
                    newPaths.Add(video.ThumbnailPath);

                    // The video's path stays blank until the timer finds a decodable image and
                    // reports its path through ThumbnailReady.
                    video.ThumbnailPath = "";
                    newLocalVideos.Add(video);
                    if (!timer.Enabled)
                        timer.Start();
                }
            }
        }
        
        public void BeginLoadCloud(Videos videos)
        {
            if (videos.Count == 0)
                return;
              
            foreach (Video video in videos)
            {
                if (video != null && !string.IsNullOrEmpty(video.ThumbnailPath))
                {
                    // The saved copy from DownloadThumbnail is used only when it decodes.
                    if (LocalThumbnailIsReady(LocalPath(video.TitleID)))
                    {
                        video.ThumbnailPath = LocalPath(video.TitleID); 
                        
                    }
                    else
                    {
                        video.ThumbnailPath = video.ThumbnailPath;
                    }
                }
            }
        }

        #region Framework code
        void timer_Tick(object sender, EventArgs e)
        {
            // Entries queued since the last tick move into the working lists in the same order,
            // keeping video and path indexes aligned.
            localVideos.AddRange(newLocalVideos);
            newLocalVideos = new List<Video>();
            paths.AddRange(newPaths);
            newPaths = new List<string>();
            // Walks backward so RemoveAt only shifts entries that were already checked.
            for (int i = localVideos.Count - 1; i >= 0; i--)
            {
                if (LocalThumbnailIsReady(paths[i]))
                {
                    if (ThumbnailReady != null)
                        ThumbnailReady(localVideos[i].TitleID, paths[i]);
                    localVideos.RemoveAt(i);
                    paths.RemoveAt(i);
                }
                else //Check if local is updated in internal venue storage
                {
                    // The second place looked in is <BoxartLocation>\<id>\<id>_175.jpg, so title
                    // 42 gives ...\42\42_175.jpg.
                    String VenueLibraryPath = MediaManager.Metadata.BoxartLocation;
                    String RcfolderThumnailPath = System.IO.Path.Combine(VenueLibraryPath, localVideos[i].TitleID.ToString());
                    String localCopyThumnailPath = System.IO.Path.Combine(RcfolderThumnailPath, String.Format("{0}_{1}", localVideos[i].TitleID, "175.jpg"));
                      
                    if (LocalThumbnailIsReady(localCopyThumnailPath) )
                    {
                        if (ThumbnailReady != null)
                            ThumbnailReady(localVideos[i].TitleID, localCopyThumnailPath);
                        localVideos.RemoveAt(i);
                        paths.RemoveAt(i);
                    }
                }
            }
        }

        public void DownloadThumbnail(int titleId, String url)
        {

           // Nothing is downloaded when the folder is not writable.
           if (PelvaNia.Framework.CommonUtility.CheckDirectoryWritable(localDir()))
            {
                HttpDownload download = null;
                string path = LocalPath(titleId);
                try
                {
                    if (LocalThumbnailIsReady(path))
                        return;

                    /***
                     * CR15103 - the image url sometimes return 404, to improve our user experience,
                     * we now try to download the thumnail from 2 urls.
                     */
                    UTrace.TraceOut.Info("Downloading thumbnail for cloud video: {0}", url);
                    download = new HttpDownload(localDir(), url);
                    // The saved name must match LocalPath so that LocalThumbnailIsReady and
                    // BeginLoadCloud find the file.
                    download.SavedFileName = titleId.ToString() + ".jpg";
                    // A file here does not decode (checked above), so it is replaced.
                    download.IgnoreWhenFileExist = false;
                    try
                    {
                        download.DoDownload();
                    }
                    catch (Exception e)
                    {
                        UTrace.TraceOut.Error("Failed to download the thumbnail of cloud videos, error: {0}", e);
                        download.CancelDownload();
                    }
                    // The fallback is tried only when the first download left no decodable file.
                    if (LocalThumbnailIsReady(path))
                        return;

                    // The 175 art of the same box-art prefix: url ends in <prefix>321.jpg.
                    string alt = string.Format(THUMB_NAIL_URL_ALT, url.Substring(url.LastIndexOf('/') + 1).Replace("321.jpg", ""));
                    UTrace.TraceOut.Info("Downloading thumbnail for cloud video: {0}", alt);
                    download = new HttpDownload(localDir(), alt);
                    download.SavedFileName = titleId.ToString() + ".jpg";
                    download.IgnoreWhenFileExist = false;
                    download.DoDownload();
                }
                catch (Exception e)
                {
                    UTrace.TraceOut.Error("Failed to download the thumbnail of cloud videos, error: {0}", e);
                    if (download != null)
                        download.CancelDownload();
                } 
            }
           }
        

        bool LocalThumbnailIsReady(string path)
        {
            if (File.Exists(path))
            {
                Stream stream = null;
                try
                {
                    // ReadWrite sharing lets the file open while another writer still holds it. A
                    // decode or I/O failure returns false, so pollers try again later.
                    stream = File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    if (stream!=null)
                    {
                        BitmapDecoder.Create(stream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.Default);                
                        stream.Close();
                        return true;
                    }
                }
                catch(System.IO.FileFormatException e)
                {
                    TraceOut.Info(e);                    
                }
                catch (System.IO.IOException e)
                {
                    TraceOut.Info(e);                    
                }
                catch (InvalidOperationException)
                {
                    
                }
                catch (System.NotSupportedException e)
                {
                    TraceOut.Info(e);                    
                }
                
                if (stream != null) stream.Close();

            }
            return  false;

        }

        void DeleteFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (IOException e)
            {
                TraceOut.Info(e);                
            }
            catch (UnauthorizedAccessException e)
            {
                TraceOut.Info(e);                
            }
        }

        string LocalPath(int titleID)
        {
            // For title 42 this gives <ApplicationDataPath>\Thumbnail\42.jpg.
            return localDir() + titleID.ToString() +".jpg";
        }

        private string localDir()
        {
            return Settings.ApplicationDataPath+"\\Thumbnail\\";
            

        }

        void CreateFolder()
        {
            string path = localDir();
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            catch (System.IO.IOException e)
            {
                TraceOut.Error(e);
            }
        }
        #endregion
        /// <summary>
        /// Raised from timer_Tick with the title ID and the path of the image that decoded.
        /// </summary>
        public event ThumbnailReadyEventHandler ThumbnailReady;
    }
}
