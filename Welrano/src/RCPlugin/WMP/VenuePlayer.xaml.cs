using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AxWMPLib;
using WMPLib;
using MediaManager;
using PelvaNia.Framework;
using Welrano.CinePlayer.DalbeLor;
using Welrano.RCPlugin.WMP;

namespace VenuePlugin
{
    /// <summary>
    /// The player task ("Player"): the media-player control with its adapter (PlayerSettings), a
    /// controller bar and the A-B repeat seek bar. LaunchToPlay brings what to play: a library
    /// file (-play, the library's Play) or a trailer URL (the store's PlayUrl). The main window
    /// calls Stop, ExitFullscreen, DestroyController and GetCurrentVideoType by reflection, so
    /// they are declared here.
    /// </summary>
    public partial class VenuePlayer : RcTaskUI
    {
        /// <summary>Executed on the main window (double click, Windows key).</summary>
        public static readonly RoutedCommand EnterOrExitFullScreenCommand = new RoutedCommand("EnterOrExitFullScreen", typeof(VenuePlayer));
        private static VenuePlayer current;

        private AxWindowsMediaPlayer _player = new AxWindowsMediaPlayer();
        private PlayerSettings _settings;
        private DispatcherTimer _seekTimer = new DispatcherTimer();
        private string _videoType = String.Empty;
        // The library title loaded; its first play starts a rental's viewing clock.
        private string _firstPlayContentID;

        public VenuePlayer()
        {
            InitializeComponent();
            _Host.Child = _player;
            _settings = new PlayerSettings(_player);
            // PlayerSettings raises these two without a null check.
            _settings.ControllerHandler += delegate(bool show) { _Controller.Visibility = show ? Visibility.Visible : Visibility.Collapsed; };
            _settings.VolumeChangedHandler += delegate { _Volume.Value = _player.settings.volume; };
            _player.PlayStateChange += new _WMPOCXEvents_PlayStateChangeEventHandler(_player_PlayStateChange);
            _Volume.Value = _player.settings.volume;
            _SeekBar.ABRepeatClickTo += Seek;
            _SeekBar.DragOver += delegate(ButtonID button, double value)
            {
                if (button == ButtonID.Current)
                    Seek(value);
            };
            // The playhead reached B: back to A, once B has been moved in from the end.
            _SeekBar.EndButtonMouseUp += delegate
            {
                if (_SeekBar.EndValue < _SeekBar.Total)
                    Seek(_SeekBar.StartValue);
            };
            _seekTimer.Interval = TimeSpan.FromSeconds(1);
            _seekTimer.Tick += new EventHandler(seekTimer_Tick);
            _seekTimer.Start();
            if (current == null)
                Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(EnterOrExitFullScreenCommand, delegate { current.EnterOrExitFullScreen(); }));
            current = this;
        }

        /// <summary>A file in the library is "Premium" and starts its rental clock when it plays; a URL is a "Trailer". View mode 1 (-play) plays full screen.</summary>
        private void cmdLaunchToPlay_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlayCommandArgs args = e.Parameter as PlayCommandArgs;
            if (args == null || String.IsNullOrEmpty(args.MoviePath))
                return;
            _videoType = File.Exists(args.MoviePath) ? "Premium" : "Trailer";
            _firstPlayContentID = null;
            Content[] contents = MediaService.Instance.GetAllContent();
            if (contents != null)
            {
                foreach (Content c in contents)
                {
                    if (String.Equals(Path.Combine(c.FilePath, c.FileName), args.MoviePath, StringComparison.OrdinalIgnoreCase))
                        _firstPlayContentID = c.ContentID;
                }
            }
            _player.URL = args.MoviePath;
            _player.Ctlcontrols.play();
            if (args.ViewMode == 1 && !_settings.isFullScreen())
                EnterOrExitFullScreen();
        }

        private void cmdDeactivate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _player.Ctlcontrols.pause();
        }

        private void _player_PlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
        {
            bool playing = e.newState == (int)WMPPlayState.wmppsPlaying;
            if (playing && _firstPlayContentID != null)
            {
                MediaService.Instance.SaveFirstPlay(_firstPlayContentID);
                _firstPlayContentID = null;
            }
            _BtnPlay.Content = playing ? "Pause" : "Play";
        }

        /// <summary>Keeps the seek bar on the player's position; a new length resets the A-B marks.</summary>
        private void seekTimer_Tick(object sender, EventArgs e)
        {
            IWMPMedia media = _player.currentMedia;
            double total = media == null ? 0 : media.duration;
            if (_SeekBar.Total != total)
            {
                _SeekBar.Total = total;
                _SeekBar.Reset();
            }
            if (!_SeekBar.IsDragInProgress)
                _SeekBar.CurrentValue = _player.Ctlcontrols.currentPosition;
        }

        private void Seek(double seconds)
        {
            _player.Ctlcontrols.currentPosition = seconds;
        }

        private void EnterOrExitFullScreen()
        {
            if (_settings.isFullScreen())
            {
                ExitFullscreen();
                return;
            }
            _settings.setFullScreen();
            _player.fullScreen = true;
        }

        private void OnPlayPause(object sender, RoutedEventArgs e)
        {
            if (_player.playState == WMPPlayState.wmppsPlaying)
                _player.Ctlcontrols.pause();
            else
                _player.Ctlcontrols.play();
        }

        private void OnStop(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void OnFullScreen(object sender, RoutedEventArgs e)
        {
            EnterOrExitFullScreen();
        }

        /// <summary>
        /// A-B repeat on or off; off hides and clears the A and B marks. It starts on, as the marks
        /// are shown.
        /// </summary>
        private void OnRepeat(object sender, RoutedEventArgs e)
        {
            _SeekBar.SetRepeatButtonState(_BtnRepeat.IsChecked == true);
        }

        private void OnVolume(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _player.settings.volume = (int)e.NewValue;
        }

        /// <summary>Over the controller the auto-hide countdown starts again.</summary>
        private void OnControllerMouseMove(object sender, MouseEventArgs e)
        {
            PlayerSettings.ResetControlCommand.Execute(null, Application.Current.MainWindow);
        }

        public void Stop()
        {
            _player.Ctlcontrols.stop();
        }

        public void ExitFullscreen()
        {
            _player.fullScreen = false;
            _settings.EnterNormalMode();
        }

        /// <summary>The main window is hidden: the controller goes too.</summary>
        public void DestroyController()
        {
            _Controller.Visibility = Visibility.Collapsed;
        }

        /// <summary>"Premium" (a library file), "Trailer" (a URL), or empty before anything played.</summary>
        public string GetCurrentVideoType()
        {
            return _videoType;
        }
    }
}
