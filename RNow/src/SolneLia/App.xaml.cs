/*
 * Boots the desktop movie app and routes command-line requests into it. The constructor loads the
 * XAML resources and any non-ENU text dictionary, seeds shared application Properties and reads
 * branding keys from the exe config. ParseCommandLine records pending requests in fields (movie to
 * play, view mode, task to select, options, close), starts the app if no main window exists, then
 * ExecuteCommandFromCommandLine consumes and clears them. StartApp (or StartAppFromTS on
 * TouchSmart) runs the EULA and screen checks, starts the media service and tray icon, fetches
 * branding logos on a worker thread, checks for updates, loads plugins, shows the main window and
 * queues SelectTask. OnExit saves settings and stops the services.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net;
using System.Windows.Threading;
using System.Reflection;
using Valletra.WPF.Windows;

using Welrano.PluginFramework;
using PelvaNia.Framework;

using MediaManager;

using Framework;
using SettingsAndPrefs;
using System.Windows.Resources;
using TrayIcon;


namespace SolneLia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ApplicationBase, IReadOnlySettingsProvider, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// The constructor must run before ParseCommandLine: it sets activeTaskId from config
        /// through InitializeAppSettings, and a later -play argument overrides that value.
        /// </summary>
        public App()
        {
            // The HwndSource constructor must be called ahead of App.InitializeComponent so that the 
            // PresentationSource._CurentSources will be updated.
            HwndSource source = new HwndSource(new HwndSourceParameters());
            
            // Do not show Windows Error "Dlg" message
            SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS);

            UTrace.TraceOut.Info("{0}: VenuApp  -- InitializeComponent calling", System.DateTime.Now.ToString("mm:ss.fff"));
            // Loads app.xaml first, so the language dictionary merged below and the
            // TryFindResource lookups that follow can see the base resources.
            InitializeComponent();

            // Set up active language resources
            String LanguageSet = SettingsAndPrefs.Settings.Language;

            // The chosen language is stored as an application resource named "Language", which the
            // comparison below reads back.
            if (Application.Current.Resources.Contains("Language"))
                Application.Current.Resources["Language"] = LanguageSet;
            else
                Application.Current.Resources.Add("Language", LanguageSet);

            string LanguageSrcResourceName;
            // ENU keeps the base text; any other code merges a per-language dictionary, e.g.
            // Language "DEU" gives "/<assembly name>;component/Resources/Text_DEU.xaml".
            if (0 != StringComparer.CurrentCultureIgnoreCase.Compare("ENU", Application.Current.Resources["Language"]))
            {
                LanguageSrcResourceName = string.Format("/{0};component/Resources/Text_{1}.xaml", GetType().Assembly.GetName().Name, Application.Current.Resources["Language"]);
                // A missing or broken language dictionary is only logged, and the app keeps
                // running on the base ENU text.
                try
                {
                    this.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(LanguageSrcResourceName, UriKind.Relative)) as ResourceDictionary);
                }
                catch (Exception ex)
                {
                    UTrace.TraceOut.Error("Failed to load Plugin language({0}) resource: \"{1}\"", PluginMgr.Current.Language, LanguageSrcResourceName);
                    UTrace.TraceOut.Error(ex);
                }
            }
          
             // Runs after the language merge so that the Venue category name is read from the
             // localized RcsVenue string.
             PluginMgr.Current.CategoryList["Venue"].DisplayName = this.TryFindResource("RcsVenue") as string;
            this.Properties["LabelCreatorInstalled"] = false;

            // The help file path is built from the folder of the running assembly, not from the
            // current directory.
            this.Properties["HelpFilePath"] = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Help\Valletra Venue.chm";

            this.Properties["RootApplicationDirectory"] = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            this.Properties["ShowTaskUIOnSelected"] = true;

            // Switched to true by ParseCommandLine only after a -play movie path has passed its
            // checks.
            this.Properties["CommandLinePlayback"] = false;

            // ExecuteCommandFromCommandLine reads this flag and skips closing the main window
            // while it is true.
            this.Properties["ClosingInProcess"] = false;

            // Init App settings
            InitializeAppSettings();
        }

        /// <summary>
        /// Product identifier that CheckUpdate passes to the updater.
        /// </summary>
        private const string m_productName = "ROXIOCINEMANOW";
        /// <summary>
        /// Task shown at startup. It starts as the store task; InitializeAppSettings, -play and
        /// SelectTask may replace it.
        /// </summary>
        private string activeTaskId = venueStoreKey;
        private const string venueStoreKey = "C4ABD52B-DF87-46d4-823F-3CC79D56DBC1";
        private const string venueLibraryKey = "9F7A02A8-293D-428d-B24C-D57C3AFBB2D1";
        private const string venuePlayerKey = "73F095FE-9A44-4c6a-837F-BAFB27F1070B";
        private const string venueTVShowKey = "E3AAF5C4-0D5F-4566-9EF8-271D0860B752";
        /// <summary>
        /// True for -play and on TouchSmart. In that mode StartApp still runs the EULA check but skips
        /// the splash window and both update checks.
        /// </summary>
        private bool m_bQuickLaunch = false;        // Quick-Launch mode
        /// <summary>
        /// Movie path taken from -play. It stays set until ExecuteCommandFromCommandLine launches
        /// playback and clears it.
        /// </summary>
        private string m_strMovieToPlay;
        private int m_iViewMode = 0;                // 0 = OpenGL mode;  1 = External DevicePlayback mode
        /// <summary>
        /// Pending -options request. ExecuteCommandFromCommandLine resets it after running the
        /// tutorial command.
        /// </summary>
        private bool m_bShowOptions = false;
        /// <summary>
        /// Task key requested by -library or -store. ExecuteCommandFromCommandLine or SelectTask
        /// consumes it and sets it back to null.
        /// </summary>
        private string m_sTaskSelected;
        /// <summary>
        /// Pending -close request. It is handled and cleared in ExecuteCommandFromCommandLine.
        /// </summary>
        private bool m_bCloseRequest = false;

        /// <summary>
        /// Created only outside chromeless mode. Its menu is filled at idle priority after startup,
        /// and OnExit disposes it.
        /// </summary>
        private TrayIcon.TrayIcon m_AppTrayIcon = null;
        /// <summary>
        /// Holds the update manager from RunCustomUpdate until the queued displayUpdatePage hands
        /// it to the update window and resets it to null.
        /// </summary>
        private PelvaNia.Framework.UpdateManager updateMgr = null;



        //UI Processing
        #region "UI Processing"

        [Flags]
        public enum ErrorModes : uint
        {
            /// <summary>
            /// Use the system default, which is the force-exit action for all applications.
            /// </summary>
            SYSTEM_DEFAULT = 0x0,

            /// <summary>
            /// The system does not display the critical-error-handler message box. Instead, the system sends the
            /// error to the calling process. Best practice is that all applications call the process-wide
            /// SetErrorMode function with a parameter of SEM_FAILCRITICALERRORS at startup. This is to prevent
            /// error mode dialogs from hanging the application.
            /// </summary>
            SEM_FAILCRITICALERRORS = 0x0001,

            /// <summary>
            /// The system automatically fixes memory alignment faults and makes them invisible to the application.
            /// It does this for the calling process and any descendant processes. This feature is only supported by
            /// certain processor architectures. For more information, see the Remarks section.
            /// After this value is set for a process, subsequent attempts to clear the value are ignored.
            /// </summary>
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,

            /// <summary>
            /// The system does not display the general-protection-fault message box.
            /// This flag should only be set by debugging applications that handle general
            /// protection (GP) faults themselves with an exception handler.
            /// </summary>
            SEM_NOGPFAULTERRORBOX = 0x0002,

            /// <summary>
            /// The system does not display a message box when it fails to find a file. Instead, the error is returned
            /// to the calling process.
            /// </summary>
            SEM_NOOPENFILEERRORBOX = 0x8000,
        }

        /// <summary>
        /// Sets the process-wide error mode and returns the previous mode. The constructor uses it
        /// to stop Windows from showing critical-error dialogs.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern ErrorModes SetErrorMode(ErrorModes uMode);

        /// <summary>
        /// Returns the current process error mode without changing it.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern ErrorModes GetErrorMode();

        #endregion

        #region App Commandline

        /// <summary>
        /// Parses the first matching option and stops there, except "chromeless", which sets the
        /// flag and keeps scanning. If a main window already exists, only the pending commands are
        /// executed and the app is not started again.
        /// </summary>
        public void ParseCommandLine(params string[] args)
        {
            UTrace.TraceOut.Info("Parse command line: {0}", string.Join(", ", args));
            try
            {
                // n is declared outside the loop because the check after the loop needs the index
                // where a break happened.
                int n = 0;
                for (; n < args.Length; n++)
                {

                    // -play needs the next argument as a movie path. It forces quick launch, view
                    // mode 1 and the player task before the path is validated.
                    if (args[n].ToLower().Equals("-play"))
                    {
                        n++;
                        if (n >= args.Length)
                        {
                            throw new CommandLineException(true);
                        }
                        m_bQuickLaunch = true;
                        m_iViewMode = 1;
                        activeTaskId = venuePlayerKey;
                        m_strMovieToPlay = args[n];
                        if (string.IsNullOrEmpty(m_strMovieToPlay))
                        {
                            throw new CommandLineException(true);
                        }
                        // A missing file shows a not-found dialog. If the path has no folder part,
                        // the dialog names the current directory. The exception is thrown with
                        // ShowUsage false, so only the exception text is logged.
                        if (false == File.Exists(m_strMovieToPlay))
                        {
                            new DialogBase()
                            {
                                Title = FindResource("RcsAppTitle") as String,
                                showCancelButton = false,   //no need to show Cancel button
                                okButtonText = FindResource("TextCommon.Cancel") as string,
                                msgAbstractText = string.Format(FindResource("CommandLineDlg.MovieNotFound1") as string
                                                    , Path.GetFileName(m_strMovieToPlay)
                                                    , (Path.GetDirectoryName(m_strMovieToPlay) == "") ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(m_strMovieToPlay)),
                                messageText = FindResource("CommandLineDlg.MovieNotFound2") as string,
                            }.ShowDialog();
                            throw new CommandLineException(false);
                        }
                        this.Properties["CommandLinePlayback"] = true;
                        break;
                    }

                    if (args[n].ToLower().Equals("-options"))
                    {
                        m_bShowOptions = true;
                        break;
                    }

                    // Chooses the library task only if ApplicationDataPath holds at least one
                    // *.CMI.XML file; otherwise the store task is chosen.
                    if (args[n].ToLower().Equals("-library"))
                    {
                        //Check Is there L file
                        string[] filePaths = Directory.GetFiles(SettingsAndPrefs.Settings.ApplicationDataPath, "*.CMI.XML");

                        //if there is no file
                        if (filePaths.Length == 0)
                            m_sTaskSelected = venueStoreKey;
                        else
                            m_sTaskSelected = venueLibraryKey;

                        break;
                    }

                    if (args[n].ToLower().Equals("-store"))
                    {
                        m_sTaskSelected = venueStoreKey;
                        break;
                    }

                    if (args[n].ToLower().Equals("-close"))
                    {
                        m_bCloseRequest = true;
                        break;
                    }

                    // This option has no dash and does not break the loop, so e.g. {"chromeless",
                    // "-store"} sets both the chromeless flag and the store task.
                    if (args[n].ToLower().Equals("chromeless"))
                    {
                        SettingsAndPrefs.Settings.IsChromeless = true;
                    }
                }
                // Anything left after the argument where the loop stopped is rejected. {"-play",
                // "a.mp4"} stops at n = 1, and 1 < 1 is false, so it passes. {"-store", "x"} stops
                // at n = 0, and 0 < 1 is true, so it throws. A loop that ends without a break
                // leaves n = args.Length and never throws.
                if (n < args.Length - 1) //命令多了
                {
                    throw new CommandLineException(true);
                }
            }
            catch (CommandLineException ex)
            {
                // The usage text is logged only for malformed arguments, not for a movie file that
                // was not found.
                if (ex.ShowUsage)
                {
                    UTrace.TraceOut.Error("Invalid Command Line parameters! \n  Usage: Venue.exe [-play \"moviepath\"] | [-options]");
                }
                UTrace.TraceOut.Error(ex.ToString());

                // A bad command line shuts the app down only when no main window exists yet; a
                // running window stays open and the request is ignored.
                if (MainWindow == null)
                {
                    Current.Shutdown();
                }
                return;
            }
            // TouchSmart mode is cached in Properties and also forces quick launch, which skips
            // the EULA path and splash in StartApp.
            this.Properties["IsTouchSmart"] = SettingsAndPrefs.Settings.Registry.IsTouchSmart;
            if ((bool)this.Properties["IsTouchSmart"])
                m_bQuickLaunch = true;

            // On first launch the whole startup runs before the pending commands are applied.
            if (null == MainWindow)
            {
                StartApp();
            }
            else // on the first launch SelectTask runs them once the start task is shown
                ExecuteCommandFromCommandLine();
        }

        /// <summary>
        /// Runs every pending command-line request once and resets each field afterwards, so a
        /// second call without new arguments does nothing.
        /// </summary>
        public void ExecuteCommandFromCommandLine()
        {
            if (false == string.IsNullOrEmpty(m_strMovieToPlay))
            {
                // The command target is the TaskUI stored under "LibraryTaskUI", or null if
                // nothing was stored there. The view mode (1 after -play) goes to the player with
                // the path.
                PluginCommands.LaunchToPlay.Execute(new PlayCommandArgs(m_strMovieToPlay, m_iViewMode), this.Properties["LibraryTaskUI"] as TaskUI);
                m_strMovieToPlay = null;
                m_iViewMode = 0;
            }

            if (false != m_bShowOptions)
            {
                m_bShowOptions = false;
                // -options is served by running the tutorial command on the library task UI.
                PluginCommands.TutorialCommand.Execute(null, this.Properties["LibraryTaskUI"] as TaskUI);
            }

            // This selects the task right away and clears m_sTaskSelected. A SelectTask call that
            // StartApp has already queued will then see null and fall back to activeTaskId.
            if (false == string.IsNullOrEmpty(m_sTaskSelected))
            {
                Task task = PluginMgr.Current.TaskList[m_sTaskSelected];
                PluginMgr.Current.SelectTask(task);
                m_sTaskSelected = null;
            }

            if (false != m_bCloseRequest)
            {
                m_bCloseRequest = false;
                // The window is closed only if it exists and the ClosingInProcess property is not
                // true.
                if ((this.MainWindow != null) && ((bool)this.Properties["ClosingInProcess"] == false))
                {
                    this.MainWindow.Close();
                }
            }
        }
        #endregion


        /// <summary>
        /// Starts the media download service on data files under ApplicationDataPath\data, creates
        /// the tray icon and then starts the optional background jobs. Both StartApp paths call it
        /// after the EULA has been accepted.
        /// </summary>
        private void StartMediaManager()
        {
            //start the service
            MediaService.Instance.Start(MediaManagerSettings.MediaLoc
                                        , Settings.ApplicationDataPath + @"\data\content.xml"
                                        , Settings.ApplicationDataPath + @"\data\pass.xml"
                                        , Settings.ApplicationDataPath + @"\data\metadata\"
                                        , Settings.ApplicationDataPath + @"\data\metadata\res");

            // Chromeless mode runs with no tray icon, so m_AppTrayIcon stays null and the null
            // checks in StartApp and OnExit skip it.
            if (!Settings.IsChromeless)
            {
                m_AppTrayIcon = new TrayIcon.TrayIcon(); //record this to dispose on app exit 
            }

            //if AutoResumeDownload enabled, START
            // Examine connectivity, start download if DL is not complete	
            if (MediaManagerSettings.AutoResumeDownload
                && MediaManager.Utility.SilentCheckInternet())
            {
                // Downloads resume only if AutoResumeDownload is on and the silent connectivity
                // check succeeds.
                MediaService.Instance.StartDownload();
            }

            // Delete expired videos if settings set
            MediaService.Instance.StartDeleteExpired(MediaManagerSettings.DeleteExpiredRentals);

            // Import JALLATRA rentals
            if (!MediaManagerSettings.JALLATRAImported)
            {
                bool result;
                // The import is tried on each launch until it returns true. The flag is saved with
                // MediaManagerSettings in OnExit, so a failed import is retried on the next
                // launch.
                result = MediaService.Instance.ImportJALLATRAVideos(Settings.JALLATRAApplicationDataPath + @"\data");
                MediaManagerSettings.JALLATRAImported = result;
            }
        }

        /// <summary>
        /// This function is called when we want to start the app
        /// 1. it is called when the app is started normally with no command line parameters
        /// 2. it is called when the app is started with "-play" followed by movie path. In this case, the data for library will not be available
        /// 3. it can be called from the tray on "Store" command
        /// 4. it can be called from InitializeInternal in the follow conditions:
        ///    - the app is started normally (with no command line parameters)
        ///    - the main app window is already closed and the app is still running in the system tray
        ///    - the user double-clicks on a movie in library
        /// </summary>
        public void StartApp()
        {
            // TouchSmart launches take a separate startup order and never reach the standalone
            // steps below.
            if (Settings.Registry.IsTouchSmart)
            {
                StartAppFromTS();
                return;
            }

            SplashWindow splash = null;
            // A normal launch must pass the standalone EULA check first; a declined EULA shuts the
            // app down before any service starts. -play (quick launch) passes it too; once accepted it shows nothing.
            {
                UTrace.TraceOut.Info("Check EULA (standalone)...");
                if (!(CheckEULAStandalone()))
                {
                    //End the app
                    Shutdown();
                    return;
                }
            }

            //Checking Resolution
            if (!ResolutionController.CheckMinimumDisplayRequirement())
            {
                Shutdown();
                return;
            }

            StartMediaManager();

            // Logos are fetched on a separate thread, so the network request does not block the
            // splash or the plugin startup.
            Thread logosThread = new Thread(CheckUpdateLogos);
            logosThread.Start();
            if (!m_bQuickLaunch)
            {
                UTrace.TraceOut.Info("Splash window");
                splash = new SplashWindow();	//RCNow Splash window
                splash.Show();

                // Both update checks run on the UI thread while the splash is visible, and only in
                // a normal launch.
                RunCustomUpdate();	//Lang pack updates
                CheckUpdate();	//Silent update manager
            }


            //Initialize and start Plugins
            UTrace.TraceOut.Info("Init Plugins");
            // Plugins must be found before the prioritized services start. Lazy services are
            // started only after the main window is shown and task selection is queued.
            InitializePlugins();
            PluginMgr.Current.StartupServices(StartupKind.Prioritized);

            //Create the main window
            UTrace.TraceOut.Info("main window will be shown");
            ShowMainWindow();

            if (null != splash)    //Close splash screen
                splash.Close();

            // Loaded priority makes SelectTask run after the newly shown window has been loaded,
            // not during StartApp itself.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new SelectTaskDelegate(SelectTask));

            PluginMgr.Current.StartupServices(StartupKind.Lazy);

            // The tray menu is filled at SystemIdle priority, after all other queued startup work.
            MainWindow.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (DispatcherOperationCallback)delegate
            {
                if (null != m_AppTrayIcon)
                    m_AppTrayIcon.SetContentMenu();
                return null;
            }, null);
        }

        /// <summary>
        /// The TouchSmart startup only works in chromeless mode; without it the user is told to
        /// launch from TouchSmart and the app exits. Unlike StartApp, it shows the main window
        /// before the EULA check and embeds the EULA in a DialogTask.
        /// </summary>
        public void StartAppFromTS()
        {
            if (!Settings.IsChromeless)
            {
                PromptUserLaunchFromNonTS();
                // exit
                Shutdown();
                return;
            }
           
            //Initialize and start Plugins
            UTrace.TraceOut.Info("Init Plugins");
            InitializePlugins();
            PluginMgr.Current.StartupServices(StartupKind.Prioritized);

            Thread logosThread = new Thread(CheckUpdateLogos);
            logosThread.Start();
            //Create the main window
            UTrace.TraceOut.Info("main window will be shown");
            ShowMainWindow();

            UTrace.TraceOut.Info("Check EULA...");
            // Declining the EULA here shuts down after plugins and the main window already exist,
            // and before the media service starts.
            if (!CheckEULA())
            {
                Shutdown();
                return;
            }

            StartMediaManager();

            RunCustomUpdate();	//Lang pack updates
            CheckUpdate();	//Silent update manager

            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new SelectTaskDelegate(SelectTask));

            PluginMgr.Current.StartupServices(StartupKind.Lazy);
        }

        private delegate void SelectTaskDelegate();
        /// <summary>
        /// With no internet connection the library task always wins over any requested task.
        /// Otherwise a pending -library or -store key replaces activeTaskId. A key missing from
        /// TaskList returns early and leaves the cursor unchanged.
        /// </summary>
        private void SelectTask()
        {
             if (!CommonUtility.SilentCheckInternet())            	
                activeTaskId = venueLibraryKey;
            else if (false == string.IsNullOrEmpty(m_sTaskSelected))
                activeTaskId = m_sTaskSelected;

            m_sTaskSelected = null;

            Task task = PluginMgr.Current.TaskList[activeTaskId];
            if (null == task)
                return;

            // The previous cursor override is saved and restored after the task switch.
            // AppStarting shows only while the task is being selected.
            Cursor oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.AppStarting;

            ShowVenueUI(MainWindow as MainWindow); // selects the task and keeps "LibraryTaskUI"

            // In command-line playback (view mode 1) the main window is hidden, so only the player
            // is visible.
            if (m_iViewMode == 1)
            {
                MainWindow.Visibility = Visibility.Hidden;

                UTrace.TraceOut.Info("Command-line fullscreen playback mode... Hide the main window.");
            }

            (MainWindow as MainWindow).ShowTaskUI();

            Mouse.OverrideCursor = oldCursor;
            ExecuteCommandFromCommandLine();
        }

        /// <summary>
        /// Show the main window
        /// </summary>
        private void ShowMainWindow()
        {
            // In chromeless mode the window is a borderless 100x100 window kept off the taskbar.
            // It is placed at coordinates equal to the virtual screen width and height, which lie
            // past the bottom-right edge when the virtual screen starts at 0.
            MainWindow mainWnd = new MainWindow();
            if (Settings.IsChromeless)
            {
                UTrace.TraceOut.Info("Set chromeless style for the main window.");
                mainWnd.WindowStyle = WindowStyle.None;
                mainWnd.ResizeMode = ResizeMode.NoResize;
                mainWnd.ShowInTaskbar = false;
                mainWnd.Left = SystemParameters.VirtualScreenWidth;
                mainWnd.Top = SystemParameters.VirtualScreenHeight;
                mainWnd.Width = 100;
                mainWnd.Height = 100;
                mainWnd.WindowStartupLocation = WindowStartupLocation.Manual;
            }
            
            // Assigning MainWindow before Show makes this window, not the splash or EULA window,
            // the one that MainWindow checks elsewhere in this class refer to.
            MainWindow = mainWnd;
            MainWindow.Show();
        }

        private void ShowPlayerUI(MainWindow main)
        {
            Task playerTask = null;
            foreach (Task task in PluginMgr.Current.TaskList)
            {
                if (task.DisplayName.Equals("Player"))
                    playerTask = task;
            }
        }

        /// <summary>
        /// Makes sure a library TaskUI is stored under "LibraryTaskUI". When another task is
        /// active, the library is selected first so its UI exists, and then the active task is
        /// selected.
        /// </summary>
        private void ShowVenueUI(MainWindow main)
        {
            Task task = null;
            task = PluginMgr.Current.TaskList[activeTaskId];
            if (null == task)
                return;

            if (venueLibraryKey != activeTaskId)
            {
                Task libraryTask = PluginMgr.Current.TaskList[venueLibraryKey];
                if (null != libraryTask)
                    this.Properties["LibraryTaskUI"] = PluginMgr.Current.SelectTask(libraryTask);
            }
            // When the active task is the library itself, the TaskUI returned here is stored as
            // "LibraryTaskUI" just below.
            TaskUI selectedTask = PluginMgr.Current.SelectTask(task);

            //We move these settings from PlayerUI to here, since the old code led to
            //Player window can't be closed if user launch player from store.
            if (venueLibraryKey == activeTaskId)
            {
                this.Properties["LibraryTaskUI"] = selectedTask;
            }
        }

        ~App()
        {
        }

        private bool CheckIfExpired()
        {
            // we don't need to load expiretation date from database
            // because all entitlements will be returned by gateway
            // gateway will lookup database to check whether there
            // is corresponding entitlement(expiredate) in database
            return false;
        }

        /// <summary>
        /// Modal notice shown by StartAppFromTS before it shuts the app down.
        /// </summary>
        private void PromptUserLaunchFromNonTS()
        {
            new DialogBase()
            {
                Title = FindResource("TSCheckDlg.title") as string,
                showCancelButton = false,   //no need to show Cancel button
                okButtonText = FindResource("TextCommon.Ok") as string,
                msgAbstractText = FindResource("TSCheckDlg.msg1") as string,
                messageText = FindResource("TSCheckDlg.msg2") as string,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            }.ShowDialog();

        }
        /// <summary>
        /// Asks the user whether to buy. Yes opens the purchase page through the shell, and No does
        /// nothing.
        /// </summary>
        private void PromptUserToBuy()
        {
            MessageBoxWindow myMssgBox = new MessageBoxWindow();
            myMssgBox.Title = (string)TryFindResource("RcsAppTitle");
            myMssgBox.MessageText = (string)TryFindResource("RcsTrialOverMsg");
            myMssgBox.ButtonStyle = MessageBoxButton.YesNo;
            myMssgBox.ImageStyle = MessageBoxImage.Asterisk;
            myMssgBox.SizeToContent = SizeToContent.WidthAndHeight;
            myMssgBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            myMssgBox.ShowDialog();
            
            if(myMssgBox.MessageBoxResult == MessageBoxResult.Yes)
            {
                System.Diagnostics.Process.Start("http://www.vendor.example");
            }
        }
        /// <summary>
        /// The EULA is shown only while the saved AcceptedEULA setting is false. The result is
        /// saved right away, so an accepted EULA is never shown again, and a declined one is asked
        /// again on the next launch.
        /// </summary>
        private bool CheckEULA()
        {
            if (SolneLia.Properties.Settings.Default.AcceptedEULA == false)
            {
                EULADialog myEULADlg = new EULADialog();
                DialogTask dlg = new DialogTask();
                dlg.Content = myEULADlg;
                dlg.HorizontalAlignment = HorizontalAlignment.Center;
                dlg.VerticalAlignment = VerticalAlignment.Center;
                
                dlg.ShowDialog();

                SolneLia.Properties.Settings.Default.AcceptedEULA = myEULADlg.Accepted;
                SolneLia.Properties.Settings.Default.Save();

           }
            return SolneLia.Properties.Settings.Default.AcceptedEULA;
        }
        /// <summary>
        /// Same saved-flag rule as CheckEULA, but the EULA is shown as a separate window because no
        /// main window exists yet in a normal launch.
        /// </summary>
        private bool CheckEULAStandalone()
        {
            if (SolneLia.Properties.Settings.Default.AcceptedEULA == false)
            {
                EULAWindow EULARmdlPop = new EULAWindow();
                // Creating the EULA window makes WPF adopt it as MainWindow. Clearing it keeps
                // MainWindow null until ShowMainWindow sets the real window, and ParseCommandLine
                // relies on that null check.
                MainWindow = null;

                EULARmdlPop.ShowDialog();

                SolneLia.Properties.Settings.Default.AcceptedEULA = EULARmdlPop.Accepted;
                SolneLia.Properties.Settings.Default.Save();
            }
            return SolneLia.Properties.Settings.Default.AcceptedEULA;
        }

        /// <summary>
        /// Does nothing when offline. Otherwise it asks the updater to check this product in the
        /// plugin language, silently when the registry SilentUpdate value is exactly 1.
        /// </summary>
        private void CheckUpdate()
        {
            if (!CommonUtility.SilentCheckInternet())
            {
                return;
            }
            int isSilence = SettingsAndPrefs.Settings.Registry.SilentUpdate;

            MellaLorWrapper.W_InvokeUpdate(m_productName, PluginMgr.Current.Language, (isSilence == 1));


            return;
        }
        /// <summary>
        /// Runs on the worker thread started by StartApp. It reads an XML manifest with an update
        /// time and three image URLs, and refreshes the cached PoweredBy, partner and splash images
        /// in ApplicationDataPath\Brand.
        /// </summary>
        private void CheckUpdateLogos()
        {
            if (!CommonUtility.SilentCheckInternet())
            {
                return;
            }

            string sUpdateTime = SettingsAndPrefs.Settings.Registry.LogosUpdateTime;
            string sUpdateUrl = SettingsAndPrefs.Settings.Registry.TestLogoUpdateUrl;
            // A non-empty test URL in the registry overrides the redirect URL for the manifest.
            if (sUpdateUrl.Equals(string.Empty))
            {
                sUpdateUrl = SettingsAndPrefs.UrlRedirectSettings.UpdateLogosUrl;
            }

            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;

            XmlDocument xdoc = new XmlDocument();
            // With no resolver, loading the manifest does not fetch external DTDs or entities.
            xdoc.XmlResolver = null;
            try
            {
                //Create the Request adress
                httpRequest = (HttpWebRequest)HttpWebRequest.Create(sUpdateUrl);
                httpRequest.KeepAlive = false;
                httpRequest.Method = "GET";
                // The request gives up after 10 seconds, and any failure returns without touching
                // the cached files.
                httpRequest.Timeout = 10000;
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                // A status other than OK leaves xdoc empty, so the UpdateTime lookup below finds
                // nothing and the method returns.
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    Stream mystream = httpResponse.GetResponseStream();
                    xdoc.Load(mystream);
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }
                if (httpRequest != null)
                {
                    httpRequest = null;
                }
            }

            //////////////////////////////////////////////////////////////////
            // before update local cache
            if (!System.IO.Directory.Exists(System.IO.Path.Combine(SettingsAndPrefs.Settings.ApplicationDataPath, "Brand")))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(SettingsAndPrefs.Settings.ApplicationDataPath, "Brand"));
            }
            string sPoweredByLogoFileName = System.IO.Path.Combine(SettingsAndPrefs.Settings.ApplicationDataPath, "Brand\\PoweredBy.png");
            // The partner image is named after the registry TLA value, e.g. TLA "ABC" gives
            // Brand\ABC.png.
            string sPartnerLogoFileName =  System.IO.Path.Combine(SettingsAndPrefs.Settings.ApplicationDataPath, "Brand\\" + SettingsAndPrefs.Settings.Registry.TLA + ".png");
            string sSplashFileName =  System.IO.Path.Combine(SettingsAndPrefs.Settings.ApplicationDataPath, "Brand\\Splash.png");
            
            //////////////////////////////////////////////////////////////////
            if (xdoc != null)
            {
                try
                {
                    // A manifest without Update/UpdateTime is ignored. Other missing nodes throw
                    // below and end in the catch that deletes the cached files.
                    if (xdoc.SelectSingleNode("Update/UpdateTime") == null)
                        return;

                    string xmlUpdateTime = xdoc.SelectSingleNode("Update/UpdateTime").InnerText;
                    Uri xmlPoweredByLogoUrl = new Uri(xdoc.SelectSingleNode("Update/PoweredByLogo").InnerText);
                    Uri xmlPartnerLogoUrl = new Uri(xdoc.SelectSingleNode("Update/PartnerLogo").InnerText);
                    Uri xmlSplashUrl = new Uri(xdoc.SelectSingleNode("Update/Splash").InnerText);

                    // Both times must be in the exact MM-dd-yyyy form, using the invariant
                    // culture. A stored time that does not parse this way throws and ends in the
                    // catch below.
                    DateTime xmlTime = DateTime.ParseExact(xmlUpdateTime, "MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    DateTime regTime = DateTime.ParseExact(sUpdateTime, "MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture);

                    WebClient wc = new System.Net.WebClient();

                    // With equal times, only images missing from disk are downloaded, and the
                    // stored time is not changed.
                    if (regTime == xmlTime)
                    {
                        if (File.Exists(sPoweredByLogoFileName) && File.Exists(sPartnerLogoFileName) && File.Exists(sSplashFileName))
                        {
                            // update time same, files exist
                            return;
                        }
                        if (!File.Exists(sPoweredByLogoFileName))
                        {
                            // download new Logo
                            wc.DownloadFile(xmlPoweredByLogoUrl, sPoweredByLogoFileName);
                        }
                        if (!File.Exists(sPartnerLogoFileName))
                        {
                            // download new Logo
                            wc.DownloadFile(xmlPartnerLogoUrl, sPartnerLogoFileName);
                        }
                        if (!File.Exists(sSplashFileName))
                        {
                            // download new Logo
                            wc.DownloadFile(xmlSplashUrl, sSplashFileName);
                        }                        
                    }
                    else if (xmlTime > regTime)
                    {
                        // download new Logo
                        wc.DownloadFile(xmlPoweredByLogoUrl, sPoweredByLogoFileName);
                        wc.DownloadFile(xmlPartnerLogoUrl, sPartnerLogoFileName);
                        wc.DownloadFile(xmlSplashUrl, sSplashFileName);

                        // register new time
                        SettingsAndPrefs.Settings.Registry.LogosUpdateTime = xmlUpdateTime;
                    }
                }
                catch (Exception)
                {
                    //delete all the logo files if any exception happened
                    if (File.Exists(sPoweredByLogoFileName))
                        File.Delete(sPoweredByLogoFileName);
                    // Any failure after the downloads start deletes all three images, so the cache
                    // never keeps a partial mix of old and new files.
                    if (File.Exists(sPartnerLogoFileName))
                        File.Delete(sPartnerLogoFileName);
                    if (File.Exists(sSplashFileName))
                        File.Delete(sSplashFileName);
                }
            }
        }

        /// <summary>
        /// Checks for an app update only when online, when the registry DisableCustomUpdate value
        /// is not 1, and when checkRemindDate allows it. The update page is then queued on the
        /// dispatcher.
        /// </summary>
        private void RunCustomUpdate()
        {
            if (!CommonUtility.SilentCheckInternet())
            {
                return;
            }

            if (Settings.Registry.DisableCustomUpdate == 1)
            {
                return;
            }

            if (!checkRemindDate())
            {
                return;
            }

            string sUpdateUrl = Settings.Registry.TestCustomUpdateUrl;
            // A non-empty test URL in the registry overrides the redirect update URL.
            if (sUpdateUrl.Equals(string.Empty))
            {
                sUpdateUrl = SettingsAndPrefs.UrlRedirectSettings.RCNUpdateURL;
            }

            string checkDir = System.IO.Path.Combine(SettingsAndPrefs.Settings.ApplicationDataPath, "Update");
            string version = PelvaNia.Framework.CommonUtility.GetAppVersion();

            // The update check compares the running app version with the server, and uses
            // ApplicationDataPath\Update as its working folder.
            updateMgr = new PelvaNia.Framework.UpdateManager(sUpdateUrl, version, checkDir);
            if (updateMgr.NeedUpdate())
            {
                // The page is queued at Send priority and runs after the current startup code
                // returns. updateMgr stays in the field until then.
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new DisplayUpdatePageDelegate(displayUpdatePage));
            }

        }

        private delegate void DisplayUpdatePageDelegate();

        /// <summary>
        /// Needs MainWindow to be a MainWindow by the time the queued call runs. It hides the tab
        /// and task panels, shows the update panel with the update window, and then releases
        /// updateMgr.
        /// </summary>
        private void displayUpdatePage()
        {
            UpdateWindow updWin = new UpdateWindow(updateMgr);
            
            (MainWindow as MainWindow)._TabPanel.Visibility = Visibility.Collapsed;
            (MainWindow as MainWindow)._TaskPanel.Visibility = Visibility.Collapsed;
            (MainWindow as MainWindow)._UpdatePanel.Visibility = Visibility.Visible;

            (MainWindow as MainWindow)._UpdateArea.Content = updWin;

            updateMgr = null;
        }

        //Remind user about update check box is enableed, Check reminde date interval. return false if remind data is less 3 days
        private bool checkRemindDate()
        {
            DateTime remindDate;
            string stRemindDate = SettingsAndPrefs.Settings.Registry.LastRemindDate;
            if (!string.IsNullOrEmpty(stRemindDate))
            {
                if (DateTime.TryParse(stRemindDate, out remindDate))
                {
                    double interval = getRemindInterval(remindDate);
                    if (interval < 3)
                    {
                        return false;
                    }
                }

            }
            if (!string.IsNullOrEmpty(stRemindDate))
            {
                SettingsAndPrefs.Settings.Registry.LastRemindDate = string.Empty;
            }
            return true;
        }

        //Get days since last remind date.
        private double getRemindInterval(DateTime remindDate)
        {
            // Subtracting tick counts gives elapsed time as fractional days, e.g. 36 hours gives
            // 1.5. The DateTime kinds of the two values are not compared.
            TimeSpan tsNowDate = new System.TimeSpan(System.DateTime.Now.Ticks);
            TimeSpan tsRemindDate = new System.TimeSpan(remindDate.Ticks);
            TimeSpan interval = tsNowDate.Subtract(tsRemindDate);
            return interval.TotalDays;
        }

        /// <summary>
        /// Plugins are searched for in the Plugins folder beside the running assembly, not in the
        /// current directory.
        /// </summary>
        private void InitializePlugins()
        {
            String sActualAppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            PluginMgr.Current.PluginDirectory = Path.Combine(sActualAppDirectory, "Plugins");
            PluginMgr.Current.FindPlugins();
        }

        /// <summary>
        /// Get application settings in config file
        /// </summary>
        private void InitializeAppSettings()
        {
            UTrace.TraceOut.Info(@"{0}: InitializeAppSettings() calling", System.DateTime.Now.ToString("mm:ss.fff"));
            
            bool hasBrand = false;
            bool hasProductName = false;
            bool hasActiveTask = false;

            System.Configuration.Configuration cfg = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            if (true == cfg.HasFile)
            {
                foreach (string key in System.Configuration.ConfigurationManager.AppSettings.AllKeys)
                {
                    if (key.Equals("Brand"))
                    {
                        hasBrand = true;
                    }
                    else if (key.Equals("ProductName"))
                    {
                        hasProductName = true;
                    }
                    else if (key.Equals("ActiveTask"))
                    {
                        hasActiveTask = true;
                    }
                }

                if (hasBrand == true)
                {
                    if (hasProductName == true)
                    {
                        string AppName = System.Configuration.ConfigurationManager.AppSettings["ProductName"];
                        
                        if (Current.Resources.Contains("RcsAppTitle"))
                            Current.Resources["RcsAppTitle"] = AppName;
                        else
                            Current.Resources.Add("RcsAppTitle", AppName);
                        
                        //INFO: Only set task id if has ProductName key
                        if (hasActiveTask == true)
                        {
                            // The last active task saved in user settings is restored, except the
                            // player task. That one is replaced by the ActiveTask config value, so
                            // a normal launch does not open in the player.
                            activeTaskId = SolneLia.Properties.Settings.Default.LastActiveTaskID;

                            if (activeTaskId == venuePlayerKey)
                            {
                                activeTaskId = System.Configuration.ConfigurationManager.AppSettings["ActiveTask"];
                            }
                        }
                    }
                }

                 // Every read of the ReadOnlySettings property creates a new instance, so this
                 // registers a separate object under "SolneLiaSettings" for the plugins.
                 PluginMgr.Current.ReadOnlySettings.Add("SolneLiaSettings", this.ReadOnlySettings);
            }
        }

        /// <summary>
        /// Each get returns a new ReadOnlySettings, so callers never share one instance.
        /// </summary>
        public IReadOnlySettings ReadOnlySettings
        {
            get
            {
                return new ReadOnlySettings();
            }
        }


        /// <summary>
        /// The tray icon is disposed first, then both settings stores are saved, and then the media
        /// and plugin services are stopped before the base exit runs.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (null != m_AppTrayIcon)
                m_AppTrayIcon.Dispose();
            SolneLia.Properties.Settings.Default.Save();
            SettingsAndPrefs.MediaManagerSettings.Save();
            MediaService.Instance.Stop();
            PluginMgr.Current.StopServices();
            base.OnExit(e);
        }

        /// <summary>
        /// Looks up the exe under the machine-wide App Paths registry key and returns true only if
        /// its Path value is non-empty and the joined file exists.
        /// </summary>
        private bool IsAppInstalled(string csExeName)
        {
            string csRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + csExeName;

            bool bAppInstalled = false;
            Microsoft.Win32.RegistryKey rk = null;

            rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(csRegPath);
            if (rk != null)
            {
                string csExePath = (string)rk.GetValue("Path", "");

                if (csExePath.Length != 0)
                {
                    // The exe name is appended with no separator, e.g. "C:\Tools\" + "x.exe" gives
                    // "C:\Tools\x.exe".
                    csExePath += csExeName;
                    if (File.Exists(csExePath))
                        bAppInstalled = true;
                }

                // The key is closed only when it was opened; a missing key returns false.
                rk.Close();
            }
            return bAppInstalled;
        }

        /// <summary>
        /// Modal usage dialog whose texts come from the UsageDlg resources.
        /// </summary>
        private void ShowUsage()
        {
            new DialogBase()
            {
                Title = FindResource("RcsAppTitle") as String,
                showCancelButton = false,   //no need to show Cancel button
                okButtonText = FindResource("TextCommon.Cancel") as string,
                msgAbstractText = FindResource("UsageDlg.msg1") as String,
                messageText = FindResource("UsageDlg.msg2") as String,
            }.ShowDialog();
        }        

    }
}
