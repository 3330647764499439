/*
 * Keeps the download state of titles for data binding. VideoFile records one file's sizes, percent
 * and download status as reported by the download manager. Video, a DependencyObject, owns an
 * optional premium file and an optional portable file, routes each update to whichever one has the
 * matching content ID, and copies that file's progress into its own bound Status, Percent and
 * sizes. IsPlayable is recomputed from IsPremiumLocal, Expired and SecondsToPlayback whenever one
 * of them is set, and static events report expiration and playability changes of any Video.
 * CloudVideo holds listing data with no change notification.
 */
using Framework;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Web;
using System.Xml.Serialization;
using System.Xml.XPath;

using System.Windows.Controls;

using PelvaNia.Framework;
using System.Xml.Schema;

using MediaManager;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// One downloadable file of a title, matched to download items by ProviderMovieID.
    /// </summary>
    public class VideoFile
    {
        public string FileName { get; set; }
        public string ProviderMovieID { get; set; }
        public long ExpectedFileSize { get; set; }
        public long CurrentFileSize { get; set; }
        public EDownloadStatus DownloadStatus { get; set; }
        public int DownloadPercent { get; set; }

        /// <summary>
        /// Overwrites every progress field from the download item on each update; nothing is
        /// accumulated between calls.
        /// </summary>
        public void DownloadUpdate(DownloadUpdateArgs e)
        {
            ExpectedFileSize = e.Item.TotalSize;
            CurrentFileSize = e.Item.BytesDownloaded;
            // If PercentComplete has a fractional part the cast drops it, so 42.9 is stored as 42.
            DownloadPercent = (int)e.Item.PercentComplete;
            // Until the first byte arrives the file reports Queued, whatever state the download
            // manager gives; the header and progress updates of a transfer are Downloading.
            if (CurrentFileSize == 0)
                DownloadStatus = EDownloadStatus.Queued;
            else
                DownloadStatus = e.Item.IsDownloading() ? EDownloadStatus.Downloading : e.Item.DownloadState;
        }

        /// <summary>
        /// File.Exists is false for a missing, null or malformed name, so those are skipped
        /// quietly; I/O and access errors are logged and swallowed, so callers are not told whether
        /// the file was removed.
        /// </summary>
        public void DeleteFile()
        {
            if (File.Exists(FileName))
            {
                try
                {
                    File.Delete(FileName);
                }
                catch (IOException ex)
                {
                    UTrace.TraceOut.Error(ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    UTrace.TraceOut.Error(ex);
                }
            }
        }
    }

    public class Video : DependencyObject
    {
        #region Variables
        /// <summary>
        /// Bound values are dependency properties so the UI sees their changes; plain
        /// auto-properties such as TitleName give no notification.
        /// </summary>
        private static readonly DependencyProperty ThumbnailPathProperty = DependencyProperty.Register("ThumbnailPath", typeof(string), typeof(Video), new PropertyMetadata());
        private static readonly DependencyProperty HasPortableProperty = DependencyProperty.Register("HasPortable", typeof(bool), typeof(Video), new PropertyMetadata(false));
        /// <summary>
        /// DateTime.MaxValue as default keeps a new Video unexpired until a real time is set.
        /// </summary>
        private static readonly DependencyProperty ExpireTimeProperty = DependencyProperty.Register("ExpireTime", typeof(DateTime), typeof(Video), new PropertyMetadata(DateTime.MaxValue));
        private static readonly DependencyProperty ExpiredProperty = DependencyProperty.Register("Expired", typeof(bool), typeof(Video), new PropertyMetadata(false));
        private static readonly DependencyProperty IsPremiumLocalProperty = DependencyProperty.Register("IsPremiumLocal", typeof(bool), typeof(Video), new PropertyMetadata(false));
        private static readonly DependencyProperty IsLocalProperty = DependencyProperty.Register("IsLocal", typeof(bool), typeof(Video), new PropertyMetadata(false));
        private static readonly DependencyProperty IsPlayableProperty = DependencyProperty.Register("IsPlayable", typeof(bool), typeof(Video), new PropertyMetadata(false));
        /// <summary>
        /// The uint.MaxValue default keeps a new Video unplayable until SecondsToPlayback becomes
        /// 0.
        /// </summary>
        private static readonly DependencyProperty SecondsToPlaybackProperty = DependencyProperty.Register("SecondsToPlayback", typeof(uint), typeof(Video), new PropertyMetadata(uint.MaxValue));

        private static DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(EStatus), typeof(Video), new PropertyMetadata(EStatus.Locked));
        private static DependencyProperty PercentProperty = DependencyProperty.Register("Percent", typeof(int), typeof(Video), new PropertyMetadata(0));
        private static DependencyProperty CurrentSizeProperty = DependencyProperty.Register("CurrentSize", typeof(long), typeof(Video), new PropertyMetadata(0L));
        private static DependencyProperty TotalSizeProperty = DependencyProperty.Register("TotalSize", typeof(long), typeof(Video), new PropertyMetadata(1L));

        /// <summary>
        /// Either file may be null; the methods below check before each use.
        /// </summary>
        public VideoFile Premium;
        public VideoFile Portable;
        public string ThumbnailPath
        {
            get { return (string)GetValue(ThumbnailPathProperty); }
            set { SetValue(ThumbnailPathProperty, value); }
        }
        public string TitleName { get; set; }
        public string MPAARating { get; set; }
        public int TitleID { get; set; }
        public int PassID { get; set; }
        public EPurchaseType PurchaseType { get; set; }
        public DateTime AddedToLibrary { get; set; }
        public DateTime BrowseExpireDate { get; set; }
        public TitleType TitleType { get; set; }
        public bool HasPortable
        {
            get { return (bool)GetValue(HasPortableProperty); }
            set { SetValue(HasPortableProperty, value); }
        }
        public int ViewingTime { get; set; }
        public DateTime ExpireTime
        {
            get { return (DateTime)GetValue(ExpireTimeProperty); }
            set
            {
                // The old value is read before SetValue so a real change can be told apart from
                // setting the same time again.
                DateTime oldVal = ExpireTime;
                SetValue(ExpireTimeProperty, value);

                // Raise the event? 
                if (oldVal != value)
                {
                    // Subscribers are told whether the new time already lies in the past;
                    // CheckExpired then updates Expired, whose setter raises the same event again
                    // if the flag flips, so one change can notify twice.
                    if (ExpirationChanged != null)
                        ExpirationChanged(this, value < DateTime.Now);
                }

                CheckExpired();
            }
        }
        public bool Expired
        {
            get { return (bool)GetValue(ExpiredProperty); }
            set
            {
                bool oldVal = Expired;
                SetValue(ExpiredProperty, value);

                // Raise the event? 
                if (oldVal != value)
                {
                    if (ExpirationChanged != null)
                        ExpirationChanged(this, value);
                }

                // Uses the incoming value rather than reading Expired back; the same rule appears
                // in the IsPremiumLocal and SecondsToPlayback setters.
                IsPlayable = (IsPremiumLocal && !value && SecondsToPlayback == 0);
            }
        }
        public void CheckExpired()
        {
            // Compared with the local clock only when called or when ExpireTime is set; nothing
            // here re-checks as time passes.
            Expired = ExpireTime < DateTime.Now;
        }

        public bool IsPremiumLocal
        {
            get { return (bool)GetValue(IsPremiumLocalProperty); }
            set
            {
                SetValue(IsPremiumLocalProperty, value);

                // Update IsPlayable.
                IsPlayable = (IsPremiumLocal && !Expired && SecondsToPlayback == 0);
            }
        }
        public bool IsLocal
        {
            get { return (bool)GetValue(IsLocalProperty); }
            set { SetValue(IsLocalProperty, value); }
        }

        /// <summary>
        /// Derived flag: the three setters above keep it equal to IsPremiumLocal &amp;&amp;
        /// !Expired &amp;&amp; SecondsToPlayback == 0, so a value set directly is overwritten on
        /// the next change of any of those.
        /// </summary>
        public bool IsPlayable
        {
            get { return (bool)GetValue(IsPlayableProperty); }
            set
            {
                bool oldVal = IsPlayable;
                SetValue(IsPlayableProperty, value);

                // Raise the event?
                if (oldVal != value)
                {
                    if (PlayableChanged != null)
                        PlayableChanged(this, value);
                }
            }
        }

        public delegate void ExpirationChangedHandler(Video v, bool bExpired);
        public delegate void PlayableChangedHandler(Video v, bool bPlayable);
        /// <summary>
        /// Static, so a handler receives changes from every Video instance and tells them apart by
        /// the v argument.
        /// </summary>
        public static event PlayableChangedHandler PlayableChanged;
        public static event ExpirationChangedHandler ExpirationChanged;

        public uint SecondsToPlayback
        {
            get { return (uint)GetValue(SecondsToPlaybackProperty); }
            set { 
                SetValue(SecondsToPlaybackProperty, value);

                // Update IsPlayable.
                IsPlayable = (IsPremiumLocal && !Expired && SecondsToPlayback == 0);
            }
        }

        public EStatus Status
        {
            get { return (EStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
        public int Percent
        {
            get { return (int)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }
        public long CurrentSize
        {
            get { return (long)GetValue(CurrentSizeProperty); }
            set { SetValue(CurrentSizeProperty, value); }
        }
        public long TotalSize
        {
            get { return (long)GetValue(TotalSizeProperty); }
            set { SetValue(TotalSizeProperty, value); }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Premium is checked first, so if both files shared a content ID only Premium would be
        /// updated; an ID matching neither file is ignored.
        /// </summary>
        public void DownloadUpdate(DownloadUpdateArgs e)
        {
            if (Premium != null && Premium.ProviderMovieID == e.Item.ContentId)
            {
                Premium.DownloadUpdate(e);
                // Only a downloading premium file updates the remaining wait;
                // UpdateStatusFromPremium sets 0 on Complete and uint.MaxValue for the other
                // states.
                if (Premium.DownloadStatus == EDownloadStatus.Downloading)
                    SecondsToPlayback = (uint)e.Item.WatchSecondsLeft;
                if (Status == EStatus.UpdatingMetaData || Status == EStatus.ContactingPlayer)
                    return; // Don't change state if we're updating Metadata.
                UpdateStatusFromPremium();
            }
            else if (Portable != null && Portable.ProviderMovieID == e.Item.ContentId)
            {
                Portable.DownloadUpdate(e);
                // Unlike the premium branch, only UpdatingMetaData together with a Queued file
                // stops here; ContactingPlayer does not, so a queued or downloading portable file
                // can replace that status.
                if (Status == EStatus.UpdatingMetaData && Portable.DownloadStatus == EDownloadStatus.Queued)
                    return; // Don't change state if we're updating Metadata.
                // Error and Complete go through UpdateStatusFromVideoFile: an Error shows the
                // portable status, but a Complete portable file shows the premium file's status
                // when Premium exists, e.g. premium Complete plus portable Complete gives
                // Complete, not PortableComplete.
                if (Portable.DownloadStatus == EDownloadStatus.Error || Portable.DownloadStatus == EDownloadStatus.Complete)
                    UpdateStatusFromVideoFile(true);
                else
                    UpdateStatusFromPortable();
            }
        }

        /// <summary>
        /// For callers with only a status and percent: sizes and SecondsToPlayback stay as they
        /// were, and the status is stored as given, with no Queued rule for zero bytes.
        /// </summary>
        public void DownloadUpdate(string contentID, EDownloadStatus status, int percent)
        {
            if (Premium != null && Premium.ProviderMovieID == contentID)
            {
                Premium.DownloadStatus = status;
                Premium.DownloadPercent = percent;
                if (Status == EStatus.UpdatingMetaData || Status == EStatus.ContactingPlayer)
                    return; // Don't change state if we're updating Metadata.
                UpdateStatusFromPremium();
            }
            else if (Portable != null && Portable.ProviderMovieID == contentID)
            {
                Portable.DownloadStatus = status;
                Portable.DownloadPercent = percent;
                if (Status == EStatus.UpdatingMetaData && Portable.DownloadStatus == EDownloadStatus.Queued)
                    return; // Don't change state if we're updating Metadata.
                if (Portable.DownloadStatus == EDownloadStatus.Error || Portable.DownloadStatus == EDownloadStatus.Complete)
                    UpdateStatusFromVideoFile(true);
                else
                    UpdateStatusFromPortable();
            }
        }

        public VideoMetas GetMetas()
        {

            // Fetches the title's metadata from the media service singleton by TitleID on every
            // call.
            return VideoMetas.Convert(MediaManager.MediaService.Instance.GetMetadata(TitleID));
        }

        public void UpdateStatusFromVideoFile(bool isPortable)
        {
            // While metadata is being updated or the player contacted, Status is left alone even
            // though the callers have already updated the file records.
            if (Status == EStatus.UpdatingMetaData || Status == EStatus.ContactingPlayer)
                return; // Don't change state if we're updating Metadata.

            // The portable file is shown only while downloading or failed; otherwise the premium
            // file wins, and the portable one is shown only when there is no premium file.
            if (isPortable && Portable != null && (Portable.DownloadStatus == EDownloadStatus.Downloading
                || Portable.DownloadStatus == EDownloadStatus.Error))
                UpdateStatusFromPortable();
            else if (Premium != null)
                UpdateStatusFromPremium();
            else
                UpdateStatusFromPortable();
        }

        public void UpdateStatusFromPremium()
        {
            if (Premium != null)
            {
                Percent = Premium.DownloadPercent;
                CurrentSize = Premium.CurrentFileSize;
                TotalSize = Premium.ExpectedFileSize;

                // Complete forces Percent to 100 and SecondsToPlayback to 0, which makes the video
                // playable when it is also premium-local and unexpired; every other state except
                // Downloading resets SecondsToPlayback to uint.MaxValue, making it unplayable.
                // Downloading keeps the value set by DownloadUpdate.
                switch (Premium.DownloadStatus)
                {
                    case EDownloadStatus.Downloading:
                        Status = EStatus.Downloading;
                        break;
                    case EDownloadStatus.Complete:
                        Status = EStatus.Complete;
                        Percent = 100;
                        SecondsToPlayback = 0;
                        break;
                    case EDownloadStatus.Queued:
                        Status = EStatus.DownloadQueued;
                        SecondsToPlayback = uint.MaxValue;
                        break;
                    case EDownloadStatus.PAUSED:
                        Status = EStatus.DownloadPaused;
                        SecondsToPlayback = uint.MaxValue;
                        break;
                    case EDownloadStatus.Error:
                        Status = EStatus.DownloadError;
                        SecondsToPlayback = uint.MaxValue;
                        break;
                    case EDownloadStatus.Waiting:
                    // Waiting and any unlisted status both show as DownloadWaiting.
                    default:
                        Status = EStatus.DownloadWaiting;
                        SecondsToPlayback = uint.MaxValue;
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors UpdateStatusFromPremium with the portable status values, but never touches
        /// SecondsToPlayback, so the portable file has no effect on IsPlayable.
        /// </summary>
        public void UpdateStatusFromPortable()
        {
            if (Portable != null)
            {
                Percent = Portable.DownloadPercent;
                CurrentSize = Portable.CurrentFileSize;
                TotalSize = Portable.ExpectedFileSize;

                switch (Portable.DownloadStatus)
                {
                    case EDownloadStatus.Downloading:
                        Status = EStatus.PortableDownloading;
                        break;
                    case EDownloadStatus.Complete:
                        Status = EStatus.PortableComplete;
                        Percent = 100;
                        break;
                    case EDownloadStatus.Queued:
                        Status = EStatus.PortableDownloadQueued;
                        break;
                    case EDownloadStatus.PAUSED:
                        Status = EStatus.PortableDownloadPaused;
                        break;
                    case EDownloadStatus.Error:
                        Status = EStatus.PortableDownloadError;
                        break;
                    default:
                        Status = EStatus.PortableDownloadWaiting;
                        break;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Plain data for a title, with no download files, expiry logic or change notification.
    /// </summary>
    public class CloudVideo
    {
        #region Variables
        public string ThumbnailPath { get; set; }
        public string TitleName { get; set; }
        public string MPAARating { get; set; }
        public int TitleID { get; set; }
        public int PassID { get; set; }
        public EPurchaseType PurchaseType { get; set; }
        public bool HasPortable { get; set; }
        public DateTime BrowseExpireDate { get; set; }
        #endregion
    }
}
