using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PelvaNia.Framework;
using Welrano.PluginFramework;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// The library task: the local and cloud titles (Videos) in a list with play, download,
    /// delete and refresh, and the commands the main window sends to the library.
    /// </summary>
    public partial class MMTaskUI : RcTaskUI
    {
        public static MMTaskUI theInstance;
        private Videos videos = new Videos();
        private ICollectionView view;

        public MMTaskUI()
        {
            // The data context is set first so the empty/no-result converters, which take no
            // unset values, get real ones on their first call.
            view = CollectionViewSource.GetDefaultView(videos);
            DataContext = this;
            InitializeComponent();
            theInstance = this;
            view.Filter = delegate(object o) { return (((Video)o).TitleName ?? "").IndexOf(_Search.Text, StringComparison.CurrentCultureIgnoreCase) >= 0; };
            _List.ItemsSource = view;
            videos.CollectionChanged += delegate { NotifyPropertyChanged("NoSearchResult"); };
            Dispatcher.ShutdownStarted += delegate { videos.Uninit(); SyncService.Stop(); };
            videos.Init();
            SyncService.Start(videos);
        }

        public static TaskUI GetTaskUI()
        {
            return theInstance;
        }

        public Videos Videos
        {
            get { return videos; }
        }

        public Video CurrentVideo
        {
            get { return _List.SelectedItem as Video; }
        }

        public bool NoSearchResult
        {
            get { return videos.Count > 0 && view.IsEmpty; }
        }

        /// <summary>The selected rental's expiry or viewing hours; empty for a purchase.</summary>
        public void setLicensesRemainingText()
        {
            Video v = CurrentVideo;
            if (v == null || v.PurchaseType != MediaManager.EPurchaseType.PURCHASE_RENT)
                _Licenses.Text = "";
            else if (v.Expired)
                _Licenses.Text = String.Format(StringResources.GetString("ControlPanelView.msgExpiredMovieRental"), v.ExpireTime);
            else if (v.ExpireTime != DateTime.MaxValue)
                _Licenses.Text = String.Format(StringResources.GetString("ControlPanelView.msgAlmostExpiredMovieRental"), v.ExpireTime);
            else
                _Licenses.Text = String.Format(StringResources.GetString("ControlPanelView.msgViewingHoursRental"), v.ViewingTime);
        }

        /// <summary>A title by title ID, pass ID or content ID; null if none.</summary>
        private Video FindVideo(string id)
        {
            foreach (Video v in videos)
            {
                if (v.TitleID.ToString() == id || v.PassID.ToString() == id || (v.Premium != null && v.Premium.ProviderMovieID == id))
                    return v;
            }
            return null;
        }

        /// <summary>Hands a file to the player task.</summary>
        private void Play(PlayCommandArgs args)
        {
            Task player = PluginMgr.Current.TaskList[VenueTaskPlugin.PlayerKey];
            if (player != null)
                PluginCommands.LaunchToPlay.Execute(args, PluginMgr.Current.SelectTask(player));
        }

        private void Download(Video video)
        {
            try
            {
                videos.Download(video);
            }
            catch (Exception ex)
            {
                Framework.UTrace.TraceOut.Error(ex);
            }
        }

        /// <summary>"-play": a library title's file that is not playable (an expired rental) is refused as OnPlay refuses it; any other file plays.</summary>
        private void cmdLaunchToPlay_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlayCommandArgs args = e.Parameter as PlayCommandArgs;
            foreach (Video v in videos)
            {
                if (args != null && v.Premium != null && !v.IsPlayable && File.Exists(args.MoviePath)
                    && String.Equals(v.Premium.FileName, Path.GetFullPath(args.MoviePath), StringComparison.OrdinalIgnoreCase))
                    return;
            }
            Play(args);
        }

        /// <summary>"-options" or a dialog's Options button: the main window's settings (also when the library is not shown).</summary>
        private void cmdTutorial_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PluginCommands.SettingsCommand.Execute(null, Application.Current.MainWindow);
        }

        /// <summary>Selects the title and downloads it if it is not on this computer (no disc burner here).</summary>
        private void cmdDownloadAndBurn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            cmdSelectMovie_Executed(sender, e);
            if (CurrentVideo != null && !CurrentVideo.IsLocal)
                Download(CurrentVideo);
        }

        private void cmdSelectMovie_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MovieInfoArgs args = e.Parameter as MovieInfoArgs;
            Video video = args == null ? null : FindVideo(args.MovieId);
            if (video != null)
            {
                _Search.Text = "";
                _List.SelectedItem = video;
                _List.ScrollIntoView(video);
            }
        }

        /// <summary>Back, or a re-click on the tab: clears the search and selection.</summary>
        private void cmdBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _Search.Text = "";
            _List.SelectedItem = null;
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            if (Valletra.Venue.AuthenticationService.Instance.IsSignedIn)
                videos.StartRefreshVideoList();
        }

        private void OnSearch(object sender, RoutedEventArgs e)
        {
            view.Refresh();
            NotifyPropertyChanged("NoSearchResult");
        }

        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            setLicensesRemainingText();
        }

        /// <summary>A playable title plays (the player starts a rental's clock); one not on this computer downloads.</summary>
        private void OnPlay(object sender, RoutedEventArgs e)
        {
            Video v = CurrentVideo;
            if (v != null && v.IsPlayable)
            {
                Play(new PlayCommandArgs(v.Premium.FileName, 0));
            }
            else if (v != null && !v.IsLocal)
                Download(v);
        }

        private void OnDownload(object sender, RoutedEventArgs e)
        {
            if (CurrentVideo != null && !CurrentVideo.IsLocal)
                Download(CurrentVideo);
        }

        private void OnDelete(object sender, RoutedEventArgs e)
        {
            if (CurrentVideo != null && CurrentVideo.IsLocal)
                videos.Delete(CurrentVideo);
        }

        private void OnCancelSync(object sender, RoutedEventArgs e)
        {
            Video v = SyncService.CurrentSyncVideo;
            SyncService.CurrentSyncVideo = null;
            MediaManager.DeviceManager.SynchCancel();
            if (v != null)
                v.UpdateStatusFromVideoFile(true);
        }
    }
}
