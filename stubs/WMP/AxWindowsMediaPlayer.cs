// Stand-in for the Windows Media Player ActiveX control wrapper (AxWMPLib.AxWindowsMediaPlayer):
// a plain WinForms control that keeps the player's state (URL, play state, position, volume,
// mute, rate, full screen, ...) and raises the control's events when it changes or on mouse and
// key input. It decodes and shows nothing; a loaded medium has an unknown (0) duration.
using System;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
    public delegate void _WMPOCXEvents_ClickEventHandler(object sender, _WMPOCXEvents_ClickEvent e);
    public delegate void _WMPOCXEvents_MouseDownEventHandler(object sender, _WMPOCXEvents_MouseDownEvent e);
    public delegate void _WMPOCXEvents_MouseUpEventHandler(object sender, _WMPOCXEvents_MouseUpEvent e);
    public delegate void _WMPOCXEvents_MouseMoveEventHandler(object sender, _WMPOCXEvents_MouseMoveEvent e);
    public delegate void _WMPOCXEvents_KeyDownEventHandler(object sender, _WMPOCXEvents_KeyDownEvent e);
    public delegate void _WMPOCXEvents_KeyUpEventHandler(object sender, _WMPOCXEvents_KeyUpEvent e);
    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public class _WMPOCXEvents_ClickEvent
    {
    }

    public class _WMPOCXEvents_MouseDownEvent
    {
    }

    public class _WMPOCXEvents_MouseUpEvent
    {
        public int nButton;
    }

    public class _WMPOCXEvents_MouseMoveEvent
    {
    }

    public class _WMPOCXEvents_KeyDownEvent
    {
        public int nKeyCode;
    }

    public class _WMPOCXEvents_KeyUpEvent
    {
    }

    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;
    }

    public class AxWindowsMediaPlayer : Control, IWMPSettings, IWMPControls, IWMPMedia
    {
        private string url = "";
        private WMPPlayState state = WMPPlayState.wmppsUndefined;
        private double position;
        private int volume = 50;
        private bool autoStart = true, mute;
        private double rate = 1;

        public event _WMPOCXEvents_ClickEventHandler ClickEvent;
        public event _WMPOCXEvents_MouseDownEventHandler MouseDownEvent;
        public event _WMPOCXEvents_MouseUpEventHandler MouseUpEvent;
        public event _WMPOCXEvents_MouseMoveEventHandler MouseMoveEvent;
        public event _WMPOCXEvents_KeyDownEventHandler KeyDownEvent;
        public event _WMPOCXEvents_KeyUpEventHandler KeyUpEvent;
        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public bool windowlessVideo { get; set; }
        public bool enableContextMenu { get; set; }
        public bool stretchToFit { get; set; }
        /// <summary>
        /// Only stored in this stub; on the real control, setting it switches the video to full
        /// screen.
        /// </summary>
        public bool fullScreen { get; set; }
        public bool Ctlenabled { get; set; }
        public string uiMode { get; set; }

        public string versionInfo
        {
            // A fixed text in this stub; the real control reports the version of the installed
            // player.
            get { return "0.0 (stand-in)"; }
        }

        /// <summary>A new URL is loaded stopped at 0 (Ready), or playing when autoStart is on.</summary>
        public string URL
        {
            get { return url; }
            set
            {
                // Loading is synchronous in this stub: PlayStateChange fires for Ready and, with
                // autoStart on, for Playing before the setter returns, while the real control
                // opens the medium asynchronously and passes through transitioning states first.
                url = value == null ? "" : value;
                position = 0;
                SetState(url.Length == 0 ? WMPPlayState.wmppsUndefined : WMPPlayState.wmppsReady);
                if (autoStart)
                    ((IWMPControls)this).play();
            }
        }

        public WMPPlayState playState
        {
            get { return state; }
        }

        public IWMPSettings settings
        {
            get { return this; }
        }

        public IWMPControls Ctlcontrols
        {
            get { return this; }
        }

        /// <summary>Null while no URL is loaded.</summary>
        public IWMPMedia currentMedia
        {
            get { return url.Length == 0 ? null : this; }
        }

        private void SetState(WMPPlayState newState)
        {
            if (state == newState)
                return;
            state = newState;
            if (PlayStateChange != null)
            {
                _WMPOCXEvents_PlayStateChangeEvent e = new _WMPOCXEvents_PlayStateChangeEvent();
                e.newState = (int)newState;
                PlayStateChange(this, e);
            }
        }

        /// <summary>Play-state changes need a loaded URL.</summary>
        private void SetLoadedState(WMPPlayState newState)
        {
            if (url.Length != 0)
                SetState(newState);
        }

        bool IWMPSettings.autoStart
        {
            get { return autoStart; }
            set { autoStart = value; }
        }

        /// <summary>Kept within 0 to 100.</summary>
        int IWMPSettings.volume
        {
            get { return volume; }
            set { volume = Math.Max(0, Math.Min(100, value)); }
        }

        bool IWMPSettings.mute
        {
            get { return mute; }
            set { mute = value; }
        }

        double IWMPSettings.rate
        {
            get { return rate; }
            set { rate = value; }
        }

        /// <summary>Seconds, never below 0.</summary>
        double IWMPControls.currentPosition
        {
            // In this stub the position never moves during play, unlike the real control, where it
            // follows playback; only a set or stop changes it.
            get { return position; }
            set { position = Math.Max(0, value); }
        }

        void IWMPControls.play()
        {
            SetLoadedState(WMPPlayState.wmppsPlaying);
        }

        void IWMPControls.pause()
        {
            if (state == WMPPlayState.wmppsPlaying || state == WMPPlayState.wmppsScanForward || state == WMPPlayState.wmppsScanReverse)
                SetState(WMPPlayState.wmppsPaused);
        }

        void IWMPControls.stop()
        {
            position = 0;
            SetLoadedState(WMPPlayState.wmppsStopped);
        }

        // One medium and no playlist: there is no previous or next item.
        void IWMPControls.previous()
        {
        }

        void IWMPControls.next()
        {
        }

        void IWMPControls.fastForward()
        {
            SetLoadedState(WMPPlayState.wmppsScanForward);
        }

        void IWMPControls.fastReverse()
        {
            SetLoadedState(WMPPlayState.wmppsScanReverse);
        }

        double IWMPMedia.duration
        {
            // Always 0 in this stub, whereas the real control gives the loaded medium's length in
            // seconds once it is known.
            get { return 0; }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (ClickEvent != null)
                ClickEvent(this, new _WMPOCXEvents_ClickEvent());
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (MouseDownEvent != null)
                MouseDownEvent(this, new _WMPOCXEvents_MouseDownEvent());
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (MouseUpEvent != null)
            {
                _WMPOCXEvents_MouseUpEvent args = new _WMPOCXEvents_MouseUpEvent();
                args.nButton = e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : 4;
                MouseUpEvent(this, args);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (MouseMoveEvent != null)
                MouseMoveEvent(this, new _WMPOCXEvents_MouseMoveEvent());
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (KeyDownEvent != null)
            {
                _WMPOCXEvents_KeyDownEvent args = new _WMPOCXEvents_KeyDownEvent();
                args.nKeyCode = e.KeyValue;
                KeyDownEvent(this, args);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (KeyUpEvent != null)
                KeyUpEvent(this, new _WMPOCXEvents_KeyUpEvent());
        }
    }
}
