/*
 * Drives a three-page update prompt (home, downloading, finished) over an UpdateManager passed in
 * by the caller. The buttons switch pages, store the user's choice in registry settings, or start
 * the download on a new thread. The manager's progress and error events may come from any thread,
 * so each handler queues its UI work on the window's Dispatcher. Progress at 100 moves to the
 * finished page, where Install starts the downloaded patch and closes the main window. Error
 * dialogs either retry by calling downloadPatch again or return to the home page through
 * cancelDownload.
 */
namespace SolneLia
{
    using Framework;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using PelvaNia.Framework;
    using System.IO;
    using System.Windows.Threading;
    using System.Runtime.Remoting.Messaging;
    using System.Diagnostics;
    using System.Threading;


    public partial class UpdateWindow : PelvaNia.Framework.RcTaskUI
    {
        /// <summary>
        /// Set once in the constructor; the null checks in the helpers and handlers only guard
        /// against a missing manager.
        /// </summary>
        private UpdateManager updateManager = null;

        public UpdateWindow(UpdateManager manager)
        {
            InitializeComponent();   
            updateManager = manager;
            // Subscribing here means these handlers stay attached for the life of the manager;
            // nothing in this class unsubscribes.
            updateManager.OnDownloadProgressChanged += updateManager_OnDownloadProgressChanged;
            updateManager.OnDownloadError += updateManager_OnDownloadError;
            // The resource string is a format pattern whose {0} receives the manager's NewVersion.
            _NewVersion.Text = string.Format(FindResource("UpdateWindow.NewProductVersion") as string, updateManager.NewVersion);

            //Add Partner Logo
            BitmapImage image = SettingsAndPrefs.PartnerBrandLoader.GetPartnerLogo(SettingsAndPrefs.Settings.Registry.TLA);
            // When the loader returns null the image from the markup, if any, is left in place.
            if (image != null)
            {
                PartnerLogo.Source = image;
            }

            //Add Brand Logo
            image = SettingsAndPrefs.PartnerBrandLoader.GetBrandLogo();
            if (image != null)
            {
                BrandLogo.Source = image;
            }

        }

        void updateManager_OnDownloadError(ErrorType errorType)
        {
            // Queued on the Dispatcher because the dialogs and page changes touch UI elements,
            // which must run on the window's thread.
            ThreadStart ts = new ThreadStart(() =>
            {
                switch (errorType)
	            {
                    case ErrorType.CantCreateFile:
                        {
                            Welrano.RCPlugin.Venue.MessageBox.ShowEx(
                                FindResource("UpdateWindow.DownloadErrorTitle") as string,
                                false,
                                FindResource("TextCommon.Ok") as string,
                                null,
                                Welrano.RCPlugin.Venue.TextFormatter.CreateBold(FindResource("UpdateWindow.DownloadErrorUnableLocateFileBodyHeader") as string),
                                FindResource("UpdateWindow.DownloadErrorUnableLocateFileBodyContent") as string);
                            // Asks the manager to stop, then cancelDownload resets the bar and
                            // returns to the home page.
                            updateManager.CancelUpdate();
                            cancelDownload();
                        }
                        break;
                    case ErrorType.PermissionDenied:
                        {
                            // The header shows the manager's TempFolder. When ShowEx returns true
                            // (the Try Again choice) the download restarts on a fresh thread;
                            // otherwise the window returns to the home page.
                            if (Welrano.RCPlugin.Venue.MessageBox.ShowEx(
                                FindResource("UpdateWindow.DownloadErrorTitle") as string,
                                Welrano.RCPlugin.Venue.MessageBox.CancelButtonDirection.Left,
                                false,
                                true,
                                true,
                                FindResource("TextCommon.TryAgain") as string,
                                FindResource("TextCommon.Cancel") as string,
                                Welrano.RCPlugin.Venue.TextFormatter.CreateBold(string.Format(FindResource("UpdateWindow.DownloadErrorWriteProtectedBodyHeader") as string, updateManager.TempFolder)),
                                FindResource("UpdateWindow.DownloadErrorWriteProtectedBodyContent") as string))
                            {
                                downloadPatch();
                            }
                            else
                            {
                                cancelDownload();
                            }
                        }
                        break;
                    case ErrorType.CommandFailed:
                        {
                            // Same retry-or-cancel flow as the permission case, with the
                            // internet-broken texts and no folder in the header.
                            if (Welrano.RCPlugin.Venue.MessageBox.ShowEx(
                                FindResource("UpdateWindow.DownloadErrorTitle") as string,
                                Welrano.RCPlugin.Venue.MessageBox.CancelButtonDirection.Left,
                                false,
                                true,
                                true,
                                FindResource("TextCommon.TryAgain") as string,
                                FindResource("TextCommon.Cancel") as string,
                                Welrano.RCPlugin.Venue.TextFormatter.CreateBold(FindResource("UpdateWindow.DownloadErrorInternetBrokenBodyHeader") as string),
                                FindResource("UpdateWindow.DownloadErrorInternetBrokenBodyContent") as string))
                            {
                                downloadPatch();
                            }
                            else
                            {
                                cancelDownload();
                            }
                        }
                        break;
	            }
            });
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, ts);
        }

        void updateManager_OnDownloadProgressChanged(DownloadProgressInfo progressInfo)
        {
            // Logged on the calling thread before the UI update is queued.
            UTrace.TraceOut.Info("Update progress: {0}%", progressInfo.Percentage);

            ThreadStart ts = new ThreadStart(() =>
            {
                // At exactly 100 the finished page is shown and the percent text and bar are not
                // updated. For example, 42 sets the text to "42%" and the bar to 42.
                if (progressInfo.Percentage == 100)
                {
                    _GridHomePage.Visibility = Visibility.Hidden;
                    _GridDownloadingPage.Visibility = Visibility.Hidden;
                    _GridDownloadFinished.Visibility = Visibility.Visible;
                }
                else
                {
                    _DownloadingPercent.Text = progressInfo.Percentage.ToString() + "%";
                    _ProgressBar.Value = progressInfo.Percentage;
                }
            });
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, ts);
        }

        /// <summary>
        /// Assumes Application.Current.MainWindow is a MainWindow; it hides the update panel and
        /// shows the tab and task panels, leaving this window's own pages as they are.
        /// </summary>
        private void displayMainWindow()
        {
            (System.Windows.Application.Current.MainWindow as MainWindow)._UpdatePanel.Visibility = Visibility.Hidden;
            (System.Windows.Application.Current.MainWindow as MainWindow)._TabPanel.Visibility = Visibility.Visible;
            (System.Windows.Application.Current.MainWindow as MainWindow)._TaskPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// DownloadPatch runs on a new thread so the UI thread stays free to process the queued
        /// progress and error updates. Each retry starts another thread.
        /// </summary>
        private void downloadPatch()
        {
            Thread newThread = new Thread(new ThreadStart(() =>
            {
                if (updateManager != null)
                {
                    updateManager.DownloadPatch();
                }
            }));
            newThread.Start();
        }

        private void cancelDownload()
        {
            // With no manager there is nothing to cancel, so the pages are left unchanged.
            if (updateManager == null)
            {
                return;
            }

            updateManager.CancelUpdate();
            // Resetting the bar to 0 means a later Update Now starts from an empty bar.
            _ProgressBar.Value = 0;

            _GridHomePage.Visibility = Visibility.Visible;    
            _GridDownloadingPage.Visibility = Visibility.Hidden;
            _GridDownloadFinished.Visibility = Visibility.Hidden;
        }

        private void _BtnDontUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Stores the refusal as 1 in the registry-backed settings before leaving the prompt.
            SettingsAndPrefs.Settings.Registry.DisableCustomUpdate = 1;
            displayMainWindow();
        }

        private void _BtnRemindAgain_Click(object sender, RoutedEventArgs e)
        {
            // The date is stored as text in the current culture's long date format.
            SettingsAndPrefs.Settings.Registry.LastRemindDate = DateTime.Now.ToLongDateString();
            displayMainWindow();
        }

        private void _BtnUpdateNow_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the downloading page before the download starts so early progress events
            // have a visible page to update.
            _GridHomePage.Visibility = Visibility.Hidden;
            _GridDownloadingPage.Visibility = Visibility.Visible;
            _GridDownloadFinished.Visibility = Visibility.Hidden;

            downloadPatch();
        }

        private void _BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            bool userChoice = false;
            // Asks for confirmation; only a true result cancels, so declining keeps the download
            // running.
            userChoice = Welrano.RCPlugin.Venue.MessageBox.ShowEx(
                FindResource("UpdateWindow.CancelDownTitle") as string,
                Welrano.RCPlugin.Venue.MessageBox.CancelButtonDirection.Default,
                true,
                true,
                true,
                FindResource("TextCommon.Yes") as string,
                FindResource("TextCommon.No") as string,
                Welrano.RCPlugin.Venue.TextFormatter.CreateBold(FindResource("UpdateWindow.CancelDownBodyHeader") as string),
                FindResource("UpdateWindow.CancelDownBodyContent") as string);
            if (userChoice)
            {
                cancelDownload();
            }
        }

        private void _BtnInstall_Click(object sender, RoutedEventArgs e)
        {
            if (updateManager == null)
            {
                return;
            }

            string strPatchFileLocation = updateManager.PatchLocation;
            // If no file exists at the manager's PatchLocation, the click does nothing and the
            // window stays on the finished page.
            if (!System.IO.File.Exists(strPatchFileLocation))
            {
                // This should never happen, but either way there is nothing to install here...
                return;
            }

            try
            {
                if (SettingsAndPrefs.Settings.Registry.IsTouchSmart)
                {
                    // On TouchSmart systems the patch is started with the "/S" argument; otherwise
                    // it is started with no arguments.
                    System.Diagnostics.Process.Start(strPatchFileLocation, "/S");
                }
                else
                {
                    System.Diagnostics.Process.Start(strPatchFileLocation);
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // When the patch cannot be started, the error is logged and the application stays
                // open.
                UTrace.TraceOut.Error(ex);
                return;
            }

            // Close this application
            System.Windows.Application.Current.MainWindow.Close();
        }
    }
}
