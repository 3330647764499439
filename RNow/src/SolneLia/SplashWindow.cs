using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using Valletra.WPF.Windows;
using Valletra.WPF.Windows.Interop;
using SettingsAndPrefs;

namespace SolneLia
{
    public partial class SplashWindow : WindowBase
    {
        public SplashWindow()
            : base()
        {
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            this.InitializeComponent();
            string version = fvi.ProductVersion;
            version = version.Substring(0, version.LastIndexOf('.'));
            this._ProductVersion.Text = string.Format("{0}.{1}", version, Settings.Registry.TLA);
            this._BuildNo.Text = Settings.BuildVersion;
            this._Copyright.Text = fvi.LegalCopyright;
            var bi = PartnerBrandLoader.GetSplashPng();
            // With no partner image, the background set in the markup stays.
            if (bi != null)
            {
                this.BackgroundImage.Source = bi;
            }

        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            base.OnSourceInitialized(e);
            IntPtr desktopHWND = Win32.GetDesktopWindow();
            RECT desktopWindowSize = new RECT();
            Win32.GetWindowRect(desktopHWND, ref desktopWindowSize);
            HwndSource windowHandleSource = HwndSource.FromHwnd(windowInteropHelper.Handle);
            // The desktop size from GetWindowRect is in device pixels, and TransformFromDevice
            // converts it to WPF units. For example, 1920x1080 at 150% scaling becomes 1280x720,
            // and a 400x300 window then gets Top 210 and Left 440.
            Vector desktopSize = windowHandleSource.CompositionTarget.TransformFromDevice.Transform(new Vector(desktopWindowSize.Width, desktopWindowSize.Height));
            Top = desktopSize.Y / 2 - (this.ActualHeight / 2);
            Left = desktopSize.X / 2 - (this.ActualWidth / 2);
        }

    }
}
