/*
 * Wraps a Windows Media Player ActiveX control with its own right-click menu, keyboard handling,
 * on-screen controller timing and full-screen switching. The constructor builds the menu and two
 * timers, sets up the control, subscribes to its mouse and key events and adds a routed command
 * binding to the WPF main window. Mouse activity and that command restart a 3-second timer and
 * raise ControllerHandler(true); each time the timer elapses it raises ControllerHandler(false).
 * Full-screen changes set bFullScreen and start a 100 ms timer whose tick brings the control back
 * to its bare UI mode and raises ExitFullScreenHandler. ExclusiveMenuItem keeps at most one
 * play-speed item checked.
 */
using System;

using System.Windows.Forms;
using VenuePluginFramework;
using WMPLib;
using AxWMPLib;
using static Framework.UTrace;
using System.Windows;
using Welrano.RCPlugin.Venue;
using Welrano.RCPlugin.Venue.Properties;
using System.Windows.Input;
using MediaManager;
using VenuePlugin;
using System.Drawing;

namespace Welrano.RCPlugin.WMP
{
    class PlayerSettings : IPlayerSettings
    {

        /// <summary>
        /// The wrapped control; it may be null. Only the constructor and the IPlayerSettings
        /// members check for null, while the event handlers assume a player is present.
        /// </summary>
        private AxWindowsMediaPlayer _player = null;
        private System.Windows.Forms.Timer UIModetimer;
        private System.Windows.Forms.Timer hideControllerTimer;
        /// <summary>
        /// The full-screen state this class asked for, compared on each UIModetimer tick with the
        /// control's real fullScreen flag.
        /// </summary>
        private bool bFullScreen = false;

        // indication whether single click is detected. To detect double click event
        private bool bClicked = false; 
        /// <summary>
        /// Set when a key down reports virtual key 17 (Ctrl) and cleared on any key up; the
        /// ctrlButtonClicked property reads and writes it.
        /// </summary>
        private bool bCtrlButtonClicked = false;
        public event VolumeChangedEventHandler VolumeChangedHandler;
        public event ExitFullScreenEventHandler ExitFullScreenHandler;
        /// <summary>
        /// Raised with true on mouse or command activity and with false whenever
        /// hideControllerTimer elapses.
        /// </summary>
        public event ControllerEventHandler ControllerHandler;
        /// <summary>
        /// Static, so each new PlayerSettings replaces the command that earlier instances created.
        /// </summary>
        public static RoutedCommand ResetControlCommand;
        CommandBinding ResetControl = null;


        ContextMenuStrip _ContextMenuStrip = null;
        ToolStripMenuItem miVolumeUp = null;
        ToolStripMenuItem miVolumeDown = null;
        ToolStripMenuItem miVolumeMute = null;
        ToolStripMenuItem miPlayPause = null;
        ToolStripMenuItem miStop = null;
        ToolStripMenuItem miFowardTenMinutes = null;
        ToolStripMenuItem miReverseTenMinutes = null;
        ToolStripMenuItem miFastForward = null;
        ToolStripMenuItem miRewind = null;
        ToolStripMenuItem miSpeed = null;
        ToolStripMenuItem miSpeedFast = null;
        ToolStripMenuItem miSpeedNormal = null;
        ToolStripMenuItem miSpeedSlow = null;
        ToolStripMenuItem miFullScreen = null;
        /// <summary>
        /// Last mouse position in screen coordinates, used to ignore MouseMove events where the
        /// cursor has not really moved.
        /// </summary>
        private System.Drawing.Point originalPosition = new System.Drawing.Point();

        public PlayerSettings(AxWindowsMediaPlayer player)
        {
            _player = player;
            // The menu is built first so every menu item exists before any player event can show
            // it.
            PrepareContextMenu();
            UIModetimer = new System.Windows.Forms.Timer();
            // UIModetimer runs at 100 ms from a switch into or out of full screen until its tick
            // resets the UI mode and stops it.
            UIModetimer.Interval = 100;
            UIModetimer.Tick += new EventHandler(SetUIModeToNormal_Tick);
            hideControllerTimer = new System.Windows.Forms.Timer();
            hideControllerTimer.Interval = 3000;
            hideControllerTimer.Tick += new EventHandler(hideControllerTimer_Tick);
            // Started even when no player is given, so ControllerHandler(false) still fires every
            // 3 seconds.
            hideControllerTimer.Start();
            // Puts bFullScreen and the control into the normal, control-free UI mode before the
            // events are hooked up.
            EnterNormalMode();
            if (_player != null)
            {
                _player.windowlessVideo = true;
                // Turns off the control's own context menu so the right-button handler in
                // _player_MouseUpEvent can show this class's menu.
                _player.enableContextMenu = false;
                _player.settings.autoStart = false;
                _player.stretchToFit = true;
                _player.ClickEvent += new _WMPOCXEvents_ClickEventHandler(_player_ClickEvent);
                _player.MouseDownEvent += new _WMPOCXEvents_MouseDownEventHandler(_player_MouseDownEvent);
                _player.MouseUpEvent += new _WMPOCXEvents_MouseUpEventHandler(_player_MouseUpEvent);
                _player.KeyDownEvent += new _WMPOCXEvents_KeyDownEventHandler(_player_KeyDownEvent);
                _player.KeyUpEvent += new _WMPOCXEvents_KeyUpEventHandler(_player_KeyUpEvent);
                _player.MouseMoveEvent += new _WMPOCXEvents_MouseMoveEventHandler(_player_MouseMoveEvent);
            }
            bindCommand();
        }

        private void bindCommand()
        {
            ResetControlCommand = new RoutedCommand("ResetControl", typeof(PlayerSettings));
            ResetControl = new CommandBinding(ResetControlCommand);
            ResetControl.CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(ResetControl_CanExecute);
            ResetControl.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(ResetControl_Executed);
            // Needs Application.Current.MainWindow to exist when the constructor runs. Each
            // instance adds another binding to that window.
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(ResetControl);
        }

        void ResetControl_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Executing the command counts as user activity: the hide countdown restarts and the
            // controller is shown.
            resetHideControllerTimer();
            ControllerHandler(true);
        }

        void ResetControl_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void resetHideControllerTimer()
        {
            // The timer is stopped and then started again, which restarts the full 3000 ms
            // countdown. Calling Start alone on a running timer would not restart it.
            if (hideControllerTimer != null && hideControllerTimer.Enabled)
            {
                hideControllerTimer.Stop();
            }
            hideControllerTimer.Start();
        }

        /// <summary>
        /// The timer is not stopped here, so this fires again every 3 seconds until activity
        /// restarts it.
        /// </summary>
        void hideControllerTimer_Tick(object sender, EventArgs e)
        {
            // Storing the cursor position means the controller stays hidden until the cursor
            // really moves, even if the control keeps sending MouseMove events at the same spot.
            originalPosition = Control.MousePosition;
            ControllerHandler(false);
        } 

        void _player_MouseMoveEvent(object sender, _WMPOCXEvents_MouseMoveEvent e)
        {
            // mouse cursor should be in the current player as MouseMoveEvent only triggered
            // when within the player bound while one should resetHideControllerTimer when 
            // mouse position in screen has been changed
            if (Control.MousePosition.Equals(originalPosition))
            {
                return;
            }
            originalPosition = Control.MousePosition;
            resetHideControllerTimer();
            ControllerHandler(true);
        }

        void _player_KeyUpEvent(object sender, _WMPOCXEvents_KeyUpEvent e)
        {
            // Any key release raises VolumeChangedHandler, with no null check, so that listeners
            // can re-read the volume after a shortcut. It also clears the Ctrl flag.
            VolumeChangedHandler();
            bCtrlButtonClicked = false;
        }

        private void _ContextMenuStrip_VisibleChanged(object sender, EventArgs e)
        {
            // The cursor is shown while the menu is open and hidden again when it closes. These
            // calls are meant to come in pairs.
            if (_ContextMenuStrip.Visible)
            {
                System.Windows.Forms.Cursor.Show();
            }
            else
            {
                System.Windows.Forms.Cursor.Hide();
            }
        }

        private void VolumeUp_Click(object sender, EventArgs e)
        {
            // At the top volume of 100 the only possible change is unmuting, and the event is
            // raised only if that happens. For example, 70 goes to 80 and raises the event, while
            // 100 and not muted does nothing.
            if (_player.settings.volume == 100)
            {
                if (_player.settings.mute == true)
                {
                    _player.settings.mute = false;
                    if (VolumeChangedHandler != null)
                        VolumeChangedHandler();
                }
            }
            else
            {
                _player.settings.volume += 10;
                if (VolumeChangedHandler != null)
                    VolumeChangedHandler();
            }
        }

        private void VolumeDown_Click(object sender, EventArgs e)
        {
            // Lowers the volume by 10 and raises the event each time, with no check at the bottom
            // of the range.
            _player.settings.volume -= 10;
            if (VolumeChangedHandler != null)
                VolumeChangedHandler();
        }

        private void VolumeMute_Click(object sender, EventArgs e)
        {
            _player.settings.mute = !_player.settings.mute;
            if (VolumeChangedHandler != null)
                VolumeChangedHandler();
        }

        private void Play_Click(object sender, EventArgs e)
        {
            // Toggles play and pause: pauses only if it is playing now, and otherwise starts
            // playing.
            if (_player.playState == WMPPlayState.wmppsPlaying)
            {
                _player.Ctlcontrols.pause();
                return;
            }
            _player.Ctlcontrols.play();
        }

        private void Stop_Click(object sender, EventArgs e)
        {
            _player.Ctlcontrols.stop();
        }

        private void Previous_Click(object sender, EventArgs e)
        {
            _player.Ctlcontrols.previous();
        }

        private void Next_Click(object sender, EventArgs e)
        {
            _player.Ctlcontrols.next();
        }

        private void ForwardTenMinutes_Click(object sender, EventArgs e)
        {
            // Starts playback first, then moves the position by 600 seconds, which is ten minutes.
            _player.Ctlcontrols.play();
            _player.Ctlcontrols.currentPosition += 600;
        }

        private void RewinTenMinutes_Click(object sender, EventArgs e)
        {
            _player.Ctlcontrols.play();
            _player.Ctlcontrols.currentPosition -= 600;
        }

        private void Rewind_Click(object sender, EventArgs e)
        {
            // Toggles the reverse scan: starts scanning if it is not already scanning back, and
            // otherwise goes back to normal play. FastForwrd_Click does the same for the forward
            // scan.
            if (WMPPlayState.wmppsScanReverse != _player.playState)
            {
                _player.Ctlcontrols.fastReverse();
                return;
            }
            _player.Ctlcontrols.play();
        }

        private void FastForwrd_Click(object sender, EventArgs e)
        {
            if (WMPPlayState.wmppsScanForward != _player.playState)
            {
                _player.Ctlcontrols.fastForward();
                return;
            }
            _player.Ctlcontrols.play();
        }

        private void SpeedFast_Click(object sender, EventArgs e)
        {
            // A rate of 2 is double speed, 1 is normal speed and 0.5 is half speed.
            _player.settings.rate = 2;
        }

        private void SpeedNormal_Click(object sender, EventArgs e)
        {
            _player.settings.rate = 1;
        }

        private void SpeedSlow_Click(object sender, EventArgs e)
        {
            _player.settings.rate = 0.5;
        }

        private void FullScreen_Click(object sender, EventArgs e)
        {
            // Chooses the direction from the control's actual fullScreen flag, not from
            // bFullScreen.
            if (isFullScreen())
            {
                setToNormal();
            }
            else
            {
                setFullScreen();
            }
        }

        private void SetUIModeToNormal_Tick(object sender, EventArgs e)
        {
            // Case 1: full screen was requested but the control has since left it, for example
            // because the user exited it inside the control. The UI is reset and the timer stops.
            // While the control is still full screen, neither branch runs and the timer keeps
            // checking every 100 ms.
            if (bFullScreen == true && _player.fullScreen == false)
            {
                _player.Ctlenabled = false;
                _player.uiMode = "none";
                bFullScreen = false;
                UIModetimer.Stop();
                if (ExitFullScreenHandler != null)
                    ExitFullScreenHandler();
            }
            else if (bFullScreen == false)
            {
                _player.fullScreen = false;
                _player.Ctlenabled = false;
                _player.uiMode = "none";
                UIModetimer.Stop();
                if (ExitFullScreenHandler != null)
                    ExitFullScreenHandler();
            }
        }

        private void PrepareContextMenu()
        {
            _ContextMenuStrip = new ContextMenuStrip();
            _ContextMenuStrip.RenderMode = ToolStripRenderMode.System;
            // volume
            miVolumeUp = new ToolStripMenuItem("Up", null, new EventHandler(VolumeUp_Click), Keys.F9);
            miVolumeUp.ShowShortcutKeys = true;
            miVolumeUp.DisplayStyle = ToolStripItemDisplayStyle.Text;
            miVolumeDown = new ToolStripMenuItem("Down", null, new EventHandler(VolumeDown_Click), Keys.F8);
            miVolumeDown.ShowShortcutKeys = true;
            miVolumeDown.DisplayStyle = ToolStripItemDisplayStyle.Text;
            miVolumeMute = new ToolStripMenuItem("Mute", null, new EventHandler(VolumeMute_Click), Keys.F7);
            miVolumeMute.ShowShortcutKeys = true;
            miVolumeMute.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _ContextMenuStrip.Items.Add(new ToolStripMenuItem("Volume", null, miVolumeUp, miVolumeDown, miVolumeMute));

            _ContextMenuStrip.Items.Add(new ToolStripSeparator());

            // play/pause and stop
            miPlayPause = new ToolStripMenuItem("Play/Pause", null, new EventHandler(Play_Click), null);
            // Only a display string is set, with no real shortcut key. Space is handled in
            // _player_KeyDownEvent, and only while the control is full screen.
            miPlayPause.ShortcutKeyDisplayString = "Spacebar";
            _ContextMenuStrip.Items.Add(miPlayPause);

            miStop = new ToolStripMenuItem("Stop", null, new EventHandler(Stop_Click), Keys.S | Keys.Control);
            miStop.ShowShortcutKeys = true;
            _ContextMenuStrip.Items.Add(miStop);

            // speed fast, normail and slow
            miSpeedFast = new ExclusiveMenuItem("Fast",new EventHandler(SpeedFast_Click), Keys.G | Keys.Control | Keys.Shift);
            miSpeedNormal = new ExclusiveMenuItem("Normal", new EventHandler(SpeedNormal_Click),  Keys.N| Keys.Control | Keys.Shift);
            miSpeedSlow = new ExclusiveMenuItem("Slow", new EventHandler(SpeedSlow_Click), Keys.S | Keys.Control | Keys.Shift);
            miSpeed = new ToolStripMenuItem("Play Speed", null, miSpeedFast, miSpeedNormal, miSpeedSlow);
            _ContextMenuStrip.Items.Add(miSpeed);

            // rewind 10 minutes, rewind, fastforward, and forward 10 minutes
            miReverseTenMinutes = new ToolStripMenuItem("Reverse 10 minutes", null, new EventHandler(RewinTenMinutes_Click), Keys.B | Keys.Control | Keys.Alt);
            _ContextMenuStrip.Items.Add(miReverseTenMinutes);

            miFowardTenMinutes = new ToolStripMenuItem("Forward 10 minutes", null, new EventHandler(ForwardTenMinutes_Click), Keys.F | Keys.Control | Keys.Alt);
            _ContextMenuStrip.Items.Add(miFowardTenMinutes);

            miRewind = new ToolStripMenuItem("Rewind", null, new EventHandler(Rewind_Click), Keys.B | Keys.Control | Keys.Shift);
            miRewind.ShowShortcutKeys = true;
            _ContextMenuStrip.Items.Add(miRewind);

            miFastForward = new ToolStripMenuItem("Fast Forward", null, new EventHandler(FastForwrd_Click), Keys.F | Keys.Control | Keys.Shift);
            miFastForward.ShowShortcutKeys = true;
            _ContextMenuStrip.Items.Add(miFastForward);

            _ContextMenuStrip.Items.Add(new ToolStripSeparator());

            miFullScreen = new ToolStripMenuItem("Enter/Exit Full Screen", null, new EventHandler(FullScreen_Click), null);
            _ContextMenuStrip.Items.Add(miFullScreen);
            // Ties the cursor's visibility to the menu being open; see
            // _ContextMenuStrip_VisibleChanged.
            _ContextMenuStrip.VisibleChanged += new EventHandler(_ContextMenuStrip_VisibleChanged);
        }

        private void _player_MouseDownEvent(object sender, AxWMPLib._WMPOCXEvents_MouseDownEvent e)
        {
            TraceOut.Info("Enter MouseDown");
            resetHideControllerTimer();
            ControllerHandler(true);
            // Each press clears the click flag, so the check in MouseUp only passes if a Click
            // event arrived between this press and its release.
            bClicked = false;
        }

        private void _player_MouseUpEvent(object sender, AxWMPLib._WMPOCXEvents_MouseUpEvent e)
        {
            TraceOut.Info("Enter MouseUp");

            // The full-screen command runs only for the left button (1), when media with a
            // positive duration is loaded and the click flag is set. The flag is set only outside
            // full screen.
            if (bClicked && e.nButton == 1 && _player.currentMedia != null && _player.currentMedia.duration > 0)
            {
                TraceOut.Info("Enter Virtual DoubleClick");
                VenuePlayer.EnterOrExitFullScreenCommand.Execute(null, System.Windows.Application.Current.MainWindow);
            }
            // The right button (2) opens this class's own menu in place of the control's.
            if (e.nButton == 2)
                _ContextMenuStrip.Show(Control.MousePosition);
            // Cleared after every release so that a later release cannot reuse an old click.
            bClicked = false;
        }

        private void _player_KeyDownEvent(object sender, AxWMPLib._WMPOCXEvents_KeyDownEvent e)
        {
            TraceOut.Info("_player_KeyDownEvent");
            if (e.nKeyCode == 17)
                bCtrlButtonClicked = true;
            // Virtual keys 91 and 92 are the left and right Windows keys. While full screen was
            // requested, pressing one switches back out through the shared full-screen command.
            if (e.nKeyCode == 91 || e.nKeyCode == 92)
            {
                if (bFullScreen == true)
                {
                    VenuePlayer.EnterOrExitFullScreenCommand.Execute(null, System.Windows.Application.Current.MainWindow);
                }
            }
            //space is 32
            if (e.nKeyCode == 32)
            {
                // Space (key 32) toggles play and pause only while full screen. In normal mode it
                // does nothing here.
                if (isFullScreen())
                {
                    if (_player.playState == WMPPlayState.wmppsPlaying)
                    {
                        _player.Ctlcontrols.pause();
                        return;
                    }
                    _player.Ctlcontrols.play();

                }
            }
        }

        private void _player_ClickEvent(object sender, AxWMPLib._WMPOCXEvents_ClickEvent e)
        {
            TraceOut.Info("Enter Click");
            // Clicks are not recorded while full screen, so the virtual double-click only works
            // from normal mode.
            if (!isFullScreen())
            {
                bClicked = true;
            }
        }

        #region IPlayerSettings Members

        /// <summary>
        /// Resets to the state the UIModetimer tick also restores: bFullScreen is false, the
        /// control's own controls are disabled and no UI is shown.
        /// </summary>
        public void EnterNormalMode()
        {
            bFullScreen = false;
            if (_player != null)
            {
                _player.Ctlenabled = false;
                _player.uiMode = "none";
            }
        }

        public bool isFullScreen()
        {
            if (_player != null)
            {
                return _player.fullScreen;
            }
            return false;
        }

        public void setFullScreen()
        {
            if (_player != null)
            {
                bFullScreen = true;
                _player.fullScreen = true;
                // The timer then keeps checking until the control leaves full screen. After that
                // it raises ExitFullScreenHandler.
                UIModetimer.Start();
            }
        }

        public void setToNormal()
        {
            if (_player != null)
            {
                // Only records the request. The next tick, about 100 ms later, clears the
                // control's fullScreen flag, resets the UI and raises ExitFullScreenHandler.
                bFullScreen = false;
                UIModetimer.Start();
            }
        }

        public void setToCompact()
        {
        }

        public string getVersionInfo()
        {
            if (_player != null)
                return _player.versionInfo;
            return null;
        }

        #endregion

        #region IPlayerSettings Members


        public bool ctrlButtonClicked
        {
            get
            {
                return bCtrlButtonClicked;
            }
            set
            {
                bCtrlButtonClicked = value;
            }
        }


        #endregion
    }

    public class ExclusiveMenuItem : ToolStripMenuItem
    {
        /// <summary>
        /// One image shared by every instance, set up once by the static constructor.
        /// </summary>
        private static Bitmap _image;

        static ExclusiveMenuItem()
        {
            _image = Resources.Dot;
            // Makes the white pixels of the dot transparent, so only the dot shows next to a
            // checked item.
            _image.MakeTransparent(Color.White);
        }

        public ExclusiveMenuItem(string text, EventHandler onClick, Keys shortcutKeys)
            : base(text, null, onClick, shortcutKeys)
        {
            ShowShortcutKeys = true;
            // CheckOnClick flips Checked on every click, so clicking the item that is already
            // checked unchecks it and leaves none checked.
            CheckOnClick = true;
            DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            ImageScaling = ToolStripItemImageScaling.None;
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (Checked)
            {
                Image = _image;

               
                // Parent is the drop-down that holds this item. Every other checked menu item in
                // it is unchecked. Their own OnCheckedChanged then takes the else branch and
                // clears their image, so this does not loop.
                foreach (ToolStripItem otherMenuItem in Parent.Items)
                {
                    ToolStripMenuItem otherMenu = otherMenuItem as ToolStripMenuItem;
                    if (otherMenu != null && otherMenu != this)
                    {
                        if (otherMenu.Checked)
                        {
                            otherMenu.Checked = false;
                        }
                    }
                }
            }
            else
            {
                Image = null;
            }
            // The base call comes last, so CheckedChanged subscribers see the final state of every
            // item in the group.
            base.OnCheckedChanged(e);
        }
    }
}
