/*
 * Hosts a Windows Forms browser inside a WPF plugin view and runs it as a store page viewer with
 * back, forward, home, refresh and stop. The constructor puts the browser into _BrowserHost,
 * subscribes to its history, load and error events, and gives page script a VenueAppIdentifier
 * object. The activate command can pass in a base URL and registers keyboard shortcuts on the
 * application's main window. The deactivate command removes those bindings, so activate and
 * deactivate are meant to come in pairs. Shortcuts reach the same handlers as the toolbar buttons,
 * and each one runs only while its button is enabled; Navigated and DocumentCompleted start and
 * stop a loading animation.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Welrano.RCPlugin.Venue
{
    using System;
    using System.IO;
    using PelvaNia.Framework;
    using UTrace = Framework.UTrace;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using Application = System.Windows.Application;

    public partial class VenueStore : RcTaskUI
    {
        /// <summary>
        /// The NavigateError status code that triggers the offline redirect; any other status code
        /// leaves the browser's own error handling in place.
        /// </summary>
        private const int INET_E_RESOURCE_NOT_FOUND = -2146697211;
        /// <summary>
        /// Looked up lazily from LoadingAnimationGrid's resources on the first navigation; it stays
        /// null if the resource isn't found, and every use checks for that.
        /// </summary>
        private Storyboard LoadingAnimation;
        private WebBrowser2 _Browser = new WebBrowser2();
        /// <summary>
        /// Home target; setBaseURL replaces it and navigates only when the new value differs, so
        /// passing the same URL twice loads it once.
        /// </summary>
        private string homeUrl = "www.videostore.example";
        private bool isCommandCanExecute = false;
        /// <summary>
        /// These fields hold the exact bindings added to the main window so that
        /// unbindShortCutCommand can remove them; they stay null until the first activation.
        /// </summary>
        private CommandBinding StoreBackCommandBinding;
        private CommandBinding StoreForwardCommandBinding;
        private CommandBinding StoreHomeCommandBinding;
        private CommandBinding StoreRefreshCommandBinding;
        private CommandBinding StoreStopCommandBinding;
        /// <summary>
        /// Built once per instance from the RootApplicationDirectory application property;
        /// NavigateError and OnNavRefresh compare URLs against it to avoid redirect loops and to
        /// skip the offline page when refreshing.
        /// </summary>
        private string InternetNotConnectedPage = ((string)Application.Current.Properties["RootApplicationDirectory"]) +
            @"\HTML\err_not_connected.htm";
        public VenueStore()
        {
            InitializeComponent();
            // The host's Child must be set after InitializeComponent has created _BrowserHost;
            // this is what places the Windows Forms control in the WPF layout.
            _BrowserHost.Child = _Browser;
            // History changes set whether the back and forward buttons are enabled, and
            // cmd_Executed checks the same flags before acting on a shortcut.
            this._Browser.CanGoBackChanged += new EventHandler(_Browser_CanGoBackChanged);
            this._Browser.CanGoForwardChanged += new EventHandler(_Browser_CanGoForwardChanged);
            this._Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this._WebBrowserDocumentCompleted);
            // Navigated starts the loading animation and DocumentCompleted hides it again.
            this._Browser.Navigated += new WebBrowserNavigatedEventHandler(this._WebBrowser_Navigated);
            this._Browser.NavigateError += new WebBrowserNavigateErrorEventHandler(this._WebBrowser2_NavigateError);
            // Set in the constructor so the scripting object is in place before any page loads.
            AddAppIdentifier();
        }

        private void AddAppIdentifier()
        {
            VenueAppIdentifier appIdentifier = new VenueAppIdentifier();
            // Store pages reach this object through window.external and call WelranoAppID on it.
            _Browser.ObjectForScripting = appIdentifier;
        }

        private void StartLoadingAnimation()
        {
            // The grid is shown even when no storyboard is found; only the animation itself is
            // skipped.
            LoadingAnimationGrid.Visibility = Visibility.Visible;

            if (LoadingAnimation == null)
            {
                LoadingAnimation = LoadingAnimationGrid.TryFindResource("LoadingAnimation") as Storyboard;
            }

            if (LoadingAnimation != null)
            {
                // Starting it as controllable (second argument true) is what lets the later
                // Stop(this) calls in DocumentCompleted and OnNavStop halt it.
                LoadingAnimation.Begin(this, true);
            }
        }
        private void cmdBindingActivate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A null, non-string or empty parameter leaves the current home URL and page
            // unchanged, but the shortcuts are still bound.
            string baseUrl = e.Parameter as string;
            if (!string.IsNullOrEmpty(baseUrl))
            {
                setBaseURL(baseUrl);
            }

            bindShortCutCommand();
        }
        private void cmdBindingDeactivate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            unbindShortCutCommand();
        }

        private void bindShortCutCommand()
        {
            // Every activation creates new commands and bindings and overwrites the fields.
            // Registering on the main window makes the gestures work wherever focus is in that
            // window; for example, Alt+Left raises "Back".
            RoutedCommand StoreBackCommand = new RoutedCommand("Back", typeof(VenueStore));
            StoreBackCommand.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Alt));
            StoreBackCommandBinding = new CommandBinding(StoreBackCommand);
            StoreBackCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(cmd_CanExecuted);
            StoreBackCommandBinding.Executed += new ExecutedRoutedEventHandler(cmd_Executed);
            Application.Current.MainWindow.CommandBindings.Add(StoreBackCommandBinding);

            RoutedCommand StoreForwardCommand = new RoutedCommand("Forward", typeof(VenueStore));
            StoreForwardCommand.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Alt));
            StoreForwardCommandBinding = new CommandBinding(StoreForwardCommand);
            StoreForwardCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(cmd_CanExecuted);
            StoreForwardCommandBinding.Executed += new ExecutedRoutedEventHandler(cmd_Executed);
            Application.Current.MainWindow.CommandBindings.Add(StoreForwardCommandBinding);

            RoutedCommand StoreHomeCommand = new RoutedCommand("Home", typeof(VenueStore));
            // Home is Alt+M; Refresh is F5 and Stop is Escape, neither with a modifier.
            StoreHomeCommand.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Alt));
            StoreHomeCommandBinding = new CommandBinding(StoreHomeCommand);
            StoreHomeCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(cmd_CanExecuted);
            StoreHomeCommandBinding.Executed += new ExecutedRoutedEventHandler(cmd_Executed);
            Application.Current.MainWindow.CommandBindings.Add(StoreHomeCommandBinding);

            RoutedCommand StoreRefreshCommand = new RoutedCommand("Refresh", typeof(VenueStore));
            StoreRefreshCommand.InputGestures.Add(new KeyGesture(Key.F5));
            StoreRefreshCommandBinding = new CommandBinding(StoreRefreshCommand);
            StoreRefreshCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(cmd_CanExecuted);
            StoreRefreshCommandBinding.Executed += new ExecutedRoutedEventHandler(cmd_Executed);
            Application.Current.MainWindow.CommandBindings.Add(StoreRefreshCommandBinding);

            RoutedCommand StoreStopCommand = new RoutedCommand("Stop", typeof(VenueStore));
            StoreStopCommand.InputGestures.Add(new KeyGesture(Key.Escape));
            StoreStopCommandBinding = new CommandBinding(StoreStopCommand);
            StoreStopCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(cmd_CanExecuted);
            StoreStopCommandBinding.Executed += new ExecutedRoutedEventHandler(cmd_Executed);
            Application.Current.MainWindow.CommandBindings.Add(StoreStopCommandBinding);
        }

        private void unbindShortCutCommand()
        {
            // The null checks let deactivation run before any activation without error.
            if (StoreBackCommandBinding != null)
            {
                Application.Current.MainWindow.CommandBindings.Remove(StoreBackCommandBinding);
            }

            if (StoreForwardCommandBinding != null)
            {
                Application.Current.MainWindow.CommandBindings.Remove(StoreForwardCommandBinding);
            }

            if (StoreHomeCommandBinding != null)
            {
                Application.Current.MainWindow.CommandBindings.Remove(StoreHomeCommandBinding);
            }

            if (StoreRefreshCommandBinding != null)
            {
                Application.Current.MainWindow.CommandBindings.Remove(StoreRefreshCommandBinding);
            }

            if (StoreStopCommandBinding != null)
            {
                Application.Current.MainWindow.CommandBindings.Remove(StoreStopCommandBinding);
            }
        }

        // Can execute
        private void cmd_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always true; the real gating is each toolbar button's IsEnabled, checked in
            // cmd_Executed.
            e.CanExecute = true;
        }

        private void cmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Dispatches on the Name strings given in bindShortCutCommand, so the names there and
            // here must match. Example: Escape raises "Stop", which calls OnNavStop only while
            // _BtnNavStop is enabled.
            RoutedCommand command = e.Command as RoutedCommand;
            if (command.Name == "Back")
            {
                if (_BtnNavBack.IsEnabled)
                {
                    // The sender is passed as null; the handlers don't read their arguments.
                    OnNavBack(null, new System.EventArgs());
                }
            }
            else if (command.Name == "Forward")
            {
                if (_BtnNavForward.IsEnabled)
                {
                    OnNavForward(null, new System.EventArgs());
                }
            }
            else if (command.Name == "Home")
            {
                if (_BtnNavHome.IsEnabled)
                {
                    OnNavHome(null, new System.EventArgs());
                }
            }
            else if (command.Name == "Refresh")
            {
                if (_BtnRefresh.IsEnabled)
                {
                    OnNavRefresh(null, new System.Windows.RoutedEventArgs());
                }
            }
            else if (command.Name == "Stop")
            {
                if (_BtnNavStop.IsEnabled)
                {
                    OnNavStop(null, new System.EventArgs());
                }
            }
        }

        public void setBaseURL(string url)
        {
            if (homeUrl != url)
            {
                homeUrl = url;
                UTrace.TraceOut.Info("{0}", "Navigate to " + homeUrl);
                this._Browser.Navigate(homeUrl);
            }
            // LastUrl is set on every call, even when no navigation happens, so OnNavRefresh has a
            // page to fall back to before any other page has finished loading.
            _Browser.LastUrl = new Uri(homeUrl);
        }

        public void navigate(string url)
        {
            // Unlike setBaseURL, this leaves homeUrl alone, so Home still returns to the base
            // page.
            UTrace.TraceOut.Info("{0}", "Navigate to " + url);
            this._Browser.Navigate(url);            
        }

        private void _Browser_CanGoForwardChanged(object sender, EventArgs e)
        {
            _BtnNavForward.IsEnabled = _Browser.CanGoForward;
        }

        private void _Browser_CanGoBackChanged(object sender, EventArgs e)
        {
            _BtnNavBack.IsEnabled = _Browser.CanGoBack;
        }

        private void _WebBrowserDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Hides the loading grid that Navigated made visible.
            LoadingAnimationGrid.Visibility = Visibility.Hidden;
            if (LoadingAnimation != null)
            {
                LoadingAnimation.Stop(this);
            }
        }

        private void _WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // The animation runs from here until DocumentCompleted or OnNavStop stops it.
            StartLoadingAnimation();
        }

        private void _WebBrowser2_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            if (e.StatusCode == INET_E_RESOURCE_NOT_FOUND)
            {
                UTrace.TraceOut.Info("{0}", "Navigate Error " + e.Url);

                // Skipping the offline page itself keeps a failure to load it from looping.
                // File.Exists means the redirect happens only when the local page is present, and
                // Cancel is set only when a redirect follows.
                if (e.Url != InternetNotConnectedPage)
                {
                    if (System.IO.File.Exists(InternetNotConnectedPage))
                    {
                        e.Cancel = true;
                        this._Browser.Navigate(InternetNotConnectedPage);
                    }
                }
            }
        }

        private void OnNavBack(object sender, System.EventArgs e)
        {
            _Browser.GoBack();
        }

        private void OnNavForward(object sender, System.EventArgs e)
        {
            _Browser.GoForward();
        }

        private void OnNavStop(object sender, System.EventArgs e)
        {
            _Browser.Stop();
            // Hides the animation directly instead of waiting for DocumentCompleted.
            LoadingAnimationGrid.Visibility = Visibility.Hidden;
            if (LoadingAnimation != null)
            {
                LoadingAnimation.Stop(this);
            }
        }

        private void OnNavHome(object sender, System.EventArgs e)
        {
            UTrace.TraceOut.Info("{0}", "Navigate to " + homeUrl);
            // Navigates every time, even when the current page is already the home URL; setBaseURL
            // skips unchanged URLs.
            this._Browser.Navigate(homeUrl);
        }

        private void OnNavRefresh(object sender, System.Windows.RoutedEventArgs e)
        {
            string url = string.Empty;
            // On the offline page the current Url is the local file, and before the first page has
            // loaded it is null, so refresh goes back to the last real store page instead; any
            // other page is remembered in LastUrl first so a later offline refresh can return to it.
            if (_Browser.Url != null && _Browser.Url != new Uri(InternetNotConnectedPage))
            {
                url = _Browser.Url.ToString();
                _Browser.LastUrl = _Browser.Url;
            }
            else
            {
                url = _Browser.LastUrl.ToString();
            }

            if (url.IndexOf("?") >= 0)
            {
                url = url + "&welrano_qflix_venue=" + Guid.NewGuid().ToString();
            }
            else
            {
                url = url + "?welrano_qflix_venue=" + Guid.NewGuid().ToString();
            }

            _Browser.Navigate(url, false);
            // Logs LastUrl, which is the page before the parameter was added, not the URL just
            // requested.
            UTrace.TraceOut.Info("{0}", "Navigate to " + _Browser.LastUrl);
        }
    }

    /// <summary>
    /// ComVisible is needed so that script in the hosted page can call members of the object
    /// assigned to ObjectForScripting.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class VenueAppIdentifier
    {
        /// <summary>
        /// Returns a fixed identifier string to the page script that calls it.
        /// </summary>
        public string WelranoAppID()
        {
            return "ValletraNow Player";
        }
    }

}
