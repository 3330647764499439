/*
 * Hosts a web browser inside a WPF task view that starts at a home address and keeps all
 * navigation in one window. The constructor places the WinForms-based control in _BrowserHost and
 * wires its events to the UI: Navigated starts a loading storyboard, DocumentCompleted or Stop
 * hides it, and CanGoBackChanged enables the back button. Activation through a command sets the
 * home address and binds Alt+Left on the main window, and deactivation removes that binding. A
 * resource-not-found error is redirected to a local offline page, and refresh falls back to
 * LastUrl when no real page is showing.
 */
using Framework;
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;

using System.Windows.Controls;
using System.Windows.Media.Animation;

using System.Xml.Linq;
using System.Xml.XPath;

using WinForms = System.Windows.Forms;

using PelvaNia.Framework;
using MediaManager;
using System.ComponentModel;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Interaction logic for VenueBrowser.xaml
    /// </summary>
    /// 
    public partial class VenueBrowser : RcTaskUI
    {
        private WebBrowser2 _Browser = new WebBrowser2();
        private string homeUrl = @"www.welrano.com";
        /// <summary>
        /// Status code checked in the navigation-error handler; only errors with exactly this code
        /// lead to the offline page.
        /// </summary>
        private const int INET_E_RESOURCE_NOT_FOUND = -2146697211;
        /// <summary>
        /// Full path of the local offline page, built from the application's
        /// RootApplicationDirectory property when the view is created; used as a navigation target
        /// and to recognise that page in refresh.
        /// </summary>
        private string InternetNotConnectedPage = (string)Application.Current.Properties["RootApplicationDirectory"]  + "\\HTML\\err_not_connected.htm";

        public VenueBrowser()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;

            // The browser is a WinForms control, so it is shown through the host element rather
            // than placed directly in the WPF tree.
            _BrowserHost.Child = _Browser;
            _Browser.IsWebBrowserContextMenuEnabled = false;
            _Browser.CanGoBackChanged += _Browser_CanGoBackChanged;
            _Browser.CanGoForwardChanged += _Browser_CanGoForwardChanged;
            _Browser.NewWindow += _Browser_NewWindow;
            _Browser.DocumentCompleted += new WinForms.WebBrowserDocumentCompletedEventHandler(_WebBrowserDocumentCompleted);
            _Browser.Navigated += new WinForms.WebBrowserNavigatedEventHandler(_WebBrowser_Navigated);
            _Browser.NavigateError += new WebBrowserNavigateErrorEventHandler(_WebBrowser2_NavigateError);
           
            AddAppIdentifier();
        }

        private void AddAppIdentifier()
        {
            VenueAppIdentifier appID = new VenueAppIdentifier();
            // Exposes the identifier object to script running in loaded pages.
            _Browser.ObjectForScripting = appID;
        }

         
        /// <summary>
        /// Looks the storyboard up in the grid's resources only on first use and caches it in
        /// LoadingAnimation; if the resource is not found, the grid is shown without animation.
        /// </summary>
        private void StartLoadingAnimation()
        {
            LoadingAnimationGrid.Visibility = Visibility.Visible;
            if (LoadingAnimation == null)
            {
                LoadingAnimation = (Storyboard)LoadingAnimationGrid.TryFindResource("LoadingAnimation");
            }
            if (LoadingAnimation != null)
            {
                // Begun as controllable so the later Stop(this) calls in the completion and stop
                // handlers can halt it.
                LoadingAnimation.Begin(this, true);
            }
        }

        /// <summary>
        /// Only a non-empty string parameter replaces the home address; any other parameter keeps
        /// the current one.
        /// </summary>
        private void cmdBindingActivate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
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

        /// <summary>
        /// Builds a fresh Alt+Left binding on each activation and adds it to the main window, so
        /// the gesture works wherever focus is in that window; the reference is kept so
        /// unbindShortCutCommand can remove it.
        /// </summary>
        private void bindShortCutCommand()
        {
            RoutedCommand cmdBack = new RoutedCommand("Back", typeof(VenueStore));
            cmdBack.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Alt));
            StoreBackCommandBinding = new CommandBinding(cmdBack);
            StoreBackCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(cmd_CanExecuted);
            StoreBackCommandBinding.Executed += new ExecutedRoutedEventHandler(cmd_Executed);

            Application.Current.MainWindow.CommandBindings.Add(StoreBackCommandBinding);
        }
        private void unbindShortCutCommand()
        {
            if (StoreBackCommandBinding != null)
                Application.Current.MainWindow.CommandBindings.Remove(StoreBackCommandBinding);
        }

        private void cmd_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void cmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RoutedCommand command = e.Command as RoutedCommand;
            // The back button's enabled state mirrors the browser's CanGoBack, so the gesture does
            // nothing when there is no history.
            if (command.Name == "Back" && _BtnNavBack.IsEnabled)
            {
                OnNavBack(null, new EventArgs());
            }
        }

        /// <summary>
        /// Navigates only when the address differs from the current home, so activating again with
        /// the same address does not reload. LastUrl is set in both cases, giving refresh a page to
        /// return to before any page has loaded.
        /// </summary>
        public void setBaseURL(string url)
        {
            if (homeUrl != url)
            {
                homeUrl = url;
                UTrace.TraceOut.Info("{0}", "Navigate to " + homeUrl);
                _Browser.Navigate(homeUrl);
            }
            _Browser.LastUrl = new Uri(homeUrl);
        }

        public void navigate(string url)
        {
            UTrace.TraceOut.Info("{0}", "Navigate to " + url);
            _Browser.Navigate(url);
        }

        #region Event Handler
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _BrowserHost.Visibility = Visibility.Visible;
        }

        private void _Browser_CanGoForwardChanged(object sender, EventArgs e)
        {
        }

        private void _Browser_CanGoBackChanged(object sender, EventArgs e)
        {
            _BtnNavBack.IsEnabled = _Browser.CanGoBack;
        }

        /// <summary>
        /// The target is taken from the browser's status text, as the cancel arguments carry no
        /// address.
        /// </summary>
        private void _Browser_NewWindow(object sender, CancelEventArgs e)
        {
            _Browser.Navigate(_Browser.StatusText);
            e.Cancel = true; // Cancel event and display it in same window
        }

        private void _WebBrowserDocumentCompleted(object sender, WinForms.WebBrowserDocumentCompletedEventArgs e)
        {
            LoadingAnimationGrid.Visibility = Visibility.Hidden;
            if (LoadingAnimation != null)
            {
                LoadingAnimation.Stop(this);
            }
            
        }

        private void _WebBrowser_Navigated(object sender, WinForms.WebBrowserNavigatedEventArgs e)
        {
            StartLoadingAnimation();
        }

        private void _WebBrowser2_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            if (e.StatusCode == INET_E_RESOURCE_NOT_FOUND )
            {
                UTrace.TraceOut.Info("{0}", "Navigate Error "+ e.Url);
                // Skipping the offline page's own address stops a failure on that page from
                // redirecting to itself again; when the file is absent the error is left to the
                // browser.
                if (e.Url != InternetNotConnectedPage && File.Exists(InternetNotConnectedPage) )
                {
                    e.Cancel = true;
                    _Browser.Navigate(InternetNotConnectedPage);
                }
            }
        }

        private void OnNavBack(object sender, EventArgs e)
        {
            _Browser.GoBack();
        }

        private void OnNavForward(object sender, EventArgs e)
        {
            _Browser.GoForward();
        }
        private void OnNavStop(object sender, EventArgs e)
        {
            _Browser.Stop();
            LoadingAnimationGrid.Visibility = Visibility.Hidden;
            if (LoadingAnimation != null)
            {
                LoadingAnimation.Stop(this);
            }
        }

        private void OnNavHome(object sender, EventArgs e)
        {
            UTrace.TraceOut.Info("{0}", "Navigate to " + homeUrl);
            _Browser.Navigate(homeUrl);
        }

        private void OnNavRefresh(object sender, RoutedEventArgs e)
        {
            string refreshUrl = string.Empty;
            // Before any page has loaded, with no page given on activation, there is nothing to refresh.
            if (_Browser.Url == null && _Browser.LastUrl == null)
                return;
            // On the offline page, or before the first page has loaded, refresh returns to the last
            // real page instead of reloading the error page.
            if (_Browser.Url != null && _Browser.Url != new Uri(InternetNotConnectedPage) )
            {
                refreshUrl = _Browser.Url.ToString();
                // Remembering the real page here lets a later refresh from the offline page return
                // to it.
                _Browser.LastUrl = _Browser.Url;
            }
            else
            {
                refreshUrl = _Browser.LastUrl.ToString();
            }
            //Check if it has query " ? "
            if (refreshUrl.IndexOf('?') >=0 )
            {
                // A new GUID on each call makes every refresh address distinct: /list?x=1 becomes
                // /list?x=1&welrano_qflix_venue= followed by a GUID, and /list becomes
                // /list?welrano_qflix_venue= and a GUID.
                refreshUrl = refreshUrl + "&welrano_qflix_venue=" + Guid.NewGuid().ToString();
            }
            else
            {
                refreshUrl = refreshUrl + "?welrano_qflix_venue=" + Guid.NewGuid().ToString();
            }
            _Browser.Navigate(refreshUrl,false);
            // Logs LastUrl, the page refreshed or fallen back to, not the address with the added
            // query.
            UTrace.TraceOut.Info("{0}", "Navigate to " + _Browser.LastUrl);
        }

        #endregion

        #region Animation
        private Storyboard LoadingAnimation;
        #endregion

        #region Command Bindings
        private bool isCommandCanExecute = false;
        private CommandBinding StoreBackCommandBinding;
        private CommandBinding StoreForwardCommandBinding;
        private CommandBinding StoreHomeCommandBinding;
        private CommandBinding StoreRefreshCommandBinding;
        private CommandBinding StoreStopCommandBinding;
        #endregion
    }
}
