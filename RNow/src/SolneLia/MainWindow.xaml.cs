/*
 * Hosts the plugin framework's task UIs inside one window and routes the ways of switching between
 * them: tab buttons, Alt-key shortcuts, Backspace, window messages from other processes and
 * resize-driven layout changes. Selections flow from PluginMgr.OnTaskSelected into
 * Current_OnTaskSelected. That handler deactivates the previous task, activates the new one and
 * checks the matching tab button, while SelectTask is the entry used by buttons and messages to
 * select a task by key. Dialog tasks stack in dialogOverlay, and while any are open the current
 * task stays deactivated and shortcuts are off. When isTouchSmart is set, window size is mapped
 * through SystemDPIRatio onto idle, minimized or one of several info view types, which are
 * broadcast to the active task UIs. Closing walks the active tasks so each can save or veto, then
 * persists the window placement.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Threading;

using WindowsFormsApplication = System.Windows.Forms.Application;
using Welrano.PluginFramework;
using Welrano.RCPlugin.Venue;
using PelvaNia.Framework;
using Valletra.Venue;
using System.ComponentModel;
using Framework;
using SettingsAndPrefs;

namespace SolneLia {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        #region PluginCallbacks

        /// <summary>
        /// Unboxed from application properties while the window is constructed, so that key must
        /// already hold a bool before the window is created or construction fails.
        /// </summary>
        bool isTouchSmart = (bool)Application.Current.Properties["IsTouchSmart"];
        /// <summary>
        /// Device pixels per WPF unit on the primary screen, set by decideSystemDPIRatio and 1.0
        /// until then. It converts window bounds before SetWindowPos and scales sizes before they
        /// are compared against Screen bounds.
        /// </summary>
        double SystemDPIRatio = 1.0d;
        /// <summary>
        /// Cleared while dialogOverlay holds a dialog, so the Alt shortcuts in
        /// cmdBindingTab_Executed do nothing until the last dialog is hidden.
        /// </summary>
        bool ShortcutKeyEnable = true;
        bool _storeGoHome = true;
        /// <summary>
        /// Each string is registered in a field initializer, and RegisterWindowMessage returns the
        /// same id to every process that registers the same string, which is how WndProc recognises
        /// these notifications. The ids are only known at run time, so WndProc tests them with
        /// if/else rather than case labels.
        /// </summary>
        uint RM_TouchSmartHost = RegisterWindowMessage("38EA258B-FC18-452b-9ACB-F9AFF559E90A");
        uint RM_TouchSmartLargeLayout = RegisterWindowMessage("12B83DE1-AC57-4b7e-AB93-2AEC16E17DBE");
        uint RM_TouchSmartHomeViewMode = RegisterWindowMessage("D3AA6DE7-4EB8-410d-B7C6-D19BD2F59032");
        uint RM_TouchSmartIdle = RegisterWindowMessage("A0D1CAA6-0D54-4d1e-B4E1-61770C166264");
        uint RM_TouchSmartResume = RegisterWindowMessage("BB3B073F-84B9-4dc5-A839-1A74E76BDD4C");

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        extern private static uint RegisterWindowMessage(string message);

        /// <summary>
        /// Takes the struct by reference; its length field must equal the struct size, which
        /// OnSourceInitialized sets before calling.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref PersistWindowSettings_AppSettings.WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out PersistWindowSettings_AppSettings.WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Called with device-pixel coordinates by the full-screen toggle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowPos(IntPtr hwnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        /// <summary>
        /// Mirrors the Win32 COPYDATASTRUCT that a WM_COPYDATA lParam points to; OnCopyData reads
        /// dwData as a private command code and lpData as the payload. Field order and sequential
        /// layout must stay as they are for Marshal.PtrToStructure to read it correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public UIntPtr dwData;
            public Int32 cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Raised through the CurrentType setter when the computed info view type changes, and
        /// directly from Resized to force a refresh of the wide view; InitInfoViewSettings
        /// subscribes MainWindow_InfoViewChanged to it.
        /// </summary>
        public delegate void InfoViewChangedHandler( InfoViewType type );
        public event InfoViewChangedHandler InfoViewChanged;

        public delegate void ProviderEvent(string provideID, string movieId);
        public event ProviderEvent NotifyDownloadAndBurn;

        /// <summary>
        /// Payload of the burn and select copy-data commands: a numeric provider id followed by an
        /// inline fixed-width UTF-16 movie id. ByValTStr with SizeConst 40 reserves 40 characters
        /// including the terminator, so the sender's layout must match exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct VenueMovieID
        {
            public UInt32 providerID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string movieID;
        }
        #endregion "Plugin Callbacks"

        #region Constants
        /// <summary>
        /// showCmd values of WINDOWPLACEMENT; OnSourceInitialized turns a saved minimized state
        /// into normal.
        /// </summary>
        const int SW_SHOWNORMAL = 1;
        const int SW_SHOWMINIMIZED = 2;

        /// <summary>
        /// Keys of the plugin tasks behind each tab, used both to look tasks up in
        /// PluginMgr.Current.TaskList and to recognise which task a TaskUI belongs to through
        /// TaskInfo.Key.
        /// </summary>
        const string venueLibraryKey = "9F7A02A8-293D-428d-B24C-D57C3AFBB2D1";
        const string venueStoreKey = "C4ABD52B-DF87-46d4-823F-3CC79D56DBC1";
        const string venueTVShowKey = "E3AAF5C4-0D5F-4566-9EF8-271D0860B752";
        const string venuePlayerKey = "73F095FE-9A44-4c6a-837F-BAFB27F1070B";
        const string venueSignInKey = "F7C54879-D094-4679-B46A-2082E8ED1D2E";

        /// <summary>
        /// Insertion targets for SetWindowPos; only HWND_TOP is passed in this class.
        /// </summary>
        const int HWND_TOP = 0;
        const int HWND_BOTTOM = 1;
        const int HWND_TOPMOST = -1;
        const int HWND_NOTOPMOST = -2;

        /// <summary>
        /// SetWindowPos flags; the full-screen toggle passes only SWP_SHOWWINDOW, so both position
        /// and size are applied.
        /// </summary>
        const int SWP_NOSIZE = 0x0001;
        const int SWP_NOMOVE = 0x0002;
        const int SWP_NOZORDER = 0x0004;
        const int SWP_NOREDRAW = 0x0008;
        const int SWP_NOACTIVATE = 0x0010;
        const int SWP_FRAMECHANGED = 0x0020;
        const int SWP_SHOWWINDOW = 0x0040;
        const int SWP_HIDEWINDOW = 0x0080;
        const int SWP_NOCOPYBITS = 0x0100;
        const int SWP_NOOWNERZORDER = 0x0200;
        const int SWP_NOSENDCHANGING = 0x0400;
        const int SWP_DRAWFRAME = SWP_FRAMECHANGED;
        const int SWP_NOREPOSITION = SWP_NOOWNERZORDER;
        const int SWP_DEFERERASE = 0x2000;
        const int SWP_ASYNCWINDOWPOS = 0x4000;
        #endregion Constants

        #region Members

        /// <summary>
        /// plugin manager
        /// </summary>
        private PluginMgr pluginMgr = null;

        /// <summary>
        /// Store address read once in the constructor; it is also passed as the activation
        /// parameter to each non-dialog task selected in Current_OnTaskSelected.
        /// </summary>
        private string storeURL;
        /// <summary>
        /// The non-dialog task UI currently active in the main view. Dialog tasks never replace it,
        /// and it receives deactivate and activate commands when overlays open and close or the
        /// host goes idle and resumes.
        /// </summary>
        private TaskUI CurrentTaskUI = null;

        // save original state and possition of main window
        //for entry to full screen        
        private ProgressInfo ProgressData;

        /// <summary>
        /// Window bounds in device pixels, saved on entering full screen and handed back to
        /// SetWindowPos on leaving it; they hold nothing useful before the first entry.
        /// </summary>
        private int originalLeft = 0;
        private int originalTop = 0;
        private int originalWidth = 0;
        private int originalHeight = 0;

        /// <summary>
        /// Saved together with the bounds so leaving full screen restores the frame, state and
        /// resizing as they were.
        /// </summary>
        private WindowStyle originalStyle;
        private WindowState originalState;
        private ResizeMode originalResizeMode;

        /// <summary>
        /// Info view thresholds ordered from largest to smallest; filled by InitInfoViewSettings
        /// and scanned in that order by Resized.
        /// </summary>
        private InfoViewItem[] info;
        #endregion

        //-----------------------------------------------------------------------
        #region constructors
        //-----------------------------------------------------------------------
        public MainWindow()
        {
            // Must run first, because the named controls used below, such as tabControl and
            // btnSignIn, are created here.
            InitializeComponent();


            // Hide the TaskUI
            HideTaskUI();

            // Setup plugin manager
            pluginMgr = PluginMgr.Current;
            // Selections made through the plugin manager arrive in Current_OnTaskSelected.
            pluginMgr.OnTaskSelected += new PluginMgr.TaskSelectedDelegate(Current_OnTaskSelected);

            // Setup main window
            WindowsFormsApplication.EnableVisualStyles();

            // A missing or empty ProviderName aborts construction with
            // ConfigurationErrorsException, so the window cannot be created without it.
            string providerName = ConfigurationManager.AppSettings["ProviderName"];
            if (string.IsNullOrEmpty(providerName))
            {
                UTrace.TraceOut.Error("Failed to load provider name from config file");
                throw new ConfigurationErrorsException("ProviderName");
            }

            // Published in application properties so other code can read the default store address
            // without a reference to this window.
            storeURL = SettingsAndPrefs.UrlRedirectSettings.StoreURL;
            Application.Current.Properties["DefaultStoreURL"] = storeURL;

            // Bind command
            this.ShortCutCommand();
            // Others Binding
            this.bindPartnerBrand();

            #region Initialize inforview settings
            UTrace.TraceOut.Info("instantiating main window. isTouchSmart = {0}", isTouchSmart);

            // In host mode the info view layout and its resize handlers are set up now; otherwise
            // a fixed desktop minimum size applies. Host mode detected later through
            // RM_TouchSmartHost sets the layout up from WndProc instead.
            if (isTouchSmart)
            {
                // Intialize infoview settings
                InitInfoViewSettings();
            }
            else
            {
                this.MinWidth = 1280;
                this.MinHeight = 690;

                UTrace.TraceOut.Info("Set minimum size for MainWindow: {0}*{1}", this.MinWidth, this.MinHeight);
            }
            #endregion

            // Set the sign in/out buttons to their propper state
            if (AuthenticationService.Instance.IsSignedIn)
            {
                // Only the signed-in case is adjusted here; later changes arrive through
                // AuthService_IsSignedInChanged.
                btnSignIn.Visibility = Visibility.Collapsed;
                btnSignOut.Visibility = Visibility.Visible;
            }

            // register for updates from the auth service
            AuthenticationService.Instance.IsSignedInChanged += new IsSignedInChangedEventHandler(AuthService_IsSignedInChanged);

            //monitor main window key press event for shortcut key handling
            this.KeyUp += new KeyEventHandler(MainWindow_KeyUp);

            // Create and register event hander object
            this.CommandBindings.Add(new CommandBinding(PluginCommands.ShowDialogCommand, OnShowDialog));
            // Plugins raise these commands with a DialogTask parameter to push onto or pop from
            // the in-window dialogOverlay stack.
            this.CommandBindings.Add(new CommandBinding(PluginCommands.HideDialogCommand, OnHideDialog));

            // Decide SystemDPI Ratio
            decideSystemDPIRatio();

            // Activated Event
            this.Activated += (sender, e) =>
            {
            };
            Microsoft.Win32.SystemEvents.SessionSwitch += (sender, e) =>
            {
                switch (e.Reason)
                {
                    case Microsoft.Win32.SessionSwitchReason.SessionUnlock:
                        break;
                }
            };

            // Run ThumbnailCleaner Once in a day
            runThumbnailCleaner();
        }

        #region [runThumbnailCleaner]
        private void runThumbnailCleaner()
        {
            // The stored date uses the MM-dd-yyyy pattern. An empty value means no run is
            // recorded, so today's date is written and cleaning waits for the next interval.
            string _lastCleanedDate = Settings.Registry.BoxartUpdateDate;
            if (_lastCleanedDate.Equals(String.Empty))
            {
                Settings.Registry.BoxartUpdateDate = DateTime.Now.ToString("MM-dd-yyyy");
                return;
            }

            try
            {
                // Parse day information
                DateTime lastCleanedDate = DateTime.ParseExact(_lastCleanedDate, "MM-dd-yyyy", CultureInfo.InvariantCulture);
                // Compares calendar dates only: with the last run seven days back, ts.Days is 7
                // and cleaning runs; at six days the method returns early.
                TimeSpan ts = DateTime.Now.Date - lastCleanedDate;
                // When not passed 7 days after last update => no need to reset thumbnail cash
                if (ts.Days < 7) return;

                // Execute Thumbnail cleaner
                Settings.Registry.BoxartUpdateDate = DateTime.Now.ToString("MM-dd-yyyy");
                // Cleaning runs on a low-priority background thread, so startup is not blocked and
                // the thread does not keep the process alive at exit. The date is written before
                // the thread starts, so a failed clean is not retried until the next interval.
                Thread clearCashThread = new Thread(() => { new ThumbnailCleaner().Clean(); })
                {
                    IsBackground = true,
                    Priority = ThreadPriority.BelowNormal
                };

                clearCashThread.Start();
            }
            catch (FormatException ex)
            {
                // An unparsable stored date is replaced with today's date, which delays the next
                // clean by a full interval instead of failing at every start.
                UTrace.TraceOut.Error(ex);
                // Update current time
                Settings.Registry.BoxartUpdateDate = DateTime.Now.ToString("MM-dd-yyyy");
            }
        }
        #endregion

        #region [decideSystemDPIRatio]
        /// <summary>
        /// Computes device pixels per WPF unit from the primary screen width. For example, a
        /// 1920-pixel screen reported by WPF as 1536 units gives 1.25; at standard DPI both widths
        /// are equal and the ratio is 1.0.
        /// </summary>
        void decideSystemDPIRatio()
        {
            int currentWidth;
            double sourceWidth;
            currentWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            sourceWidth = SystemParameters.PrimaryScreenWidth;
            SystemDPIRatio = (currentWidth / sourceWidth);
        }
        #endregion
        #endregion

        #region Utility functions
        #region TaskUI
        /// <summary>
        /// Both the tab strip and the task grid start hidden until ShowTaskUI reveals them. While
        /// tabControl is not visible, cmdTabCanExecute disables the shortcut commands.
        /// </summary>
        private void HideTaskUI()
        {
            tabControl.Visibility = Visibility.Hidden;
            _TaskGrid.Visibility = Visibility.Hidden;
        }

        public void ShowTaskUI()
        {
            tabControl.Visibility = Visibility.Visible;
            _TaskGrid.Visibility = Visibility.Visible;
        }
        #endregion TaskUI

        #region [ShortCutCommand]

        // shot cut key handling
        void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Backspace acts as Back only while the back button is shown, and the key is then
            // marked handled.
            if (e.Key == Key.Back && btnBack.Visibility == Visibility.Visible)
            {
                On_Back(null, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each shortcut gets its own binding on _RVMainWindow, sharing one CanExecute and one
        /// Executed handler. The Executed handler tells them apart by the command's Name, so names
        /// here must match the cases in cmdBindingTab_Executed.
        /// </summary>
        private void bindTabCommand(RoutedCommand TabCommand)
        {
            // Library shot cut key Binding
            CommandBinding TabCommandBinding = new CommandBinding(TabCommand);
            TabCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(cmdTabCanExecute);
            TabCommandBinding.Executed += new ExecutedRoutedEventHandler(cmdBindingTab_Executed);
            _RVMainWindow.CommandBindings.Add(TabCommandBinding);
        }

        private void bindPartnerBrand() { }

        /// <summary>
        /// Alt+V and Alt+L both create commands named Library, so both open the library; each
        /// remaining gesture maps one key to one name.
        /// </summary>
        private void ShortCutCommand()
        {
            RoutedCommand goLibrary = new RoutedCommand("Library", typeof(MainWindow));
            goLibrary.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Alt));
            bindTabCommand(goLibrary);

            goLibrary = new RoutedCommand("Library", typeof(MainWindow));
            goLibrary.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Alt));
            bindTabCommand(goLibrary);


            // Store shot cut key Binding
            RoutedCommand goStore = new RoutedCommand("Store", typeof(MainWindow));
            goStore.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Alt));
            bindTabCommand(goStore);

            // TV shot cut key Binding
            RoutedCommand goTv = new RoutedCommand("TV", typeof(MainWindow));
            goTv.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Alt));
            bindTabCommand(goTv);

            //Player Shotcut Key Binding
            RoutedCommand goPlayer = new RoutedCommand("Player", typeof(MainWindow));
            goPlayer.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Alt));
            bindTabCommand(goPlayer);

            // Settings shot cut key Binding
            RoutedCommand goSettings = new RoutedCommand("Settings", typeof(MainWindow));
            goSettings.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Alt));
            bindTabCommand(goSettings);

            // Sign in / Out Binding
            RoutedCommand signInOut = new RoutedCommand("SignInOut", typeof(MainWindow));
            signInOut.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Alt));
            bindTabCommand(signInOut);

            // Help shot cut key Binding
            RoutedCommand goHelp = new RoutedCommand("Help", typeof(MainWindow));
            goHelp.InputGestures.Add(new KeyGesture(Key.H, ModifierKeys.Alt));
            bindTabCommand(goHelp);
        }
        #endregion

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of the requested
        /// type, descending into each child before trying its next sibling, and null when none
        /// matches. The object passed in is itself never tested.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Fills an expanded category's list box on demand. The expander's Content must be a
        /// ListBox and its name scope must hold a _CategoryNameTB text block; tasks whose Category
        /// equals that text are collected, skipping any already added.
        /// </summary>
        private void CategoryExpanded(object sender, RoutedEventArgs args)
        {
            Expander expander = (Expander)sender;
            ListBox taskBox = (ListBox)expander.Content;

            TextBlock categoryTB = (TextBlock)expander.FindName("_CategoryNameTB");
            string category = categoryTB.Text;

            Tasks categoryTasks = new Tasks();

            foreach (Task task in pluginMgr.TaskList)
            {
                if (task.Category.Equals(category) && !categoryTasks.Contains(task))
                {
                    categoryTasks.Add(task);
                }
            }

            taskBox.ItemsSource = categoryTasks;
        }

        /// <summary>
        /// Handles task selections from the plugin manager. Dialog-category tasks are shown modally
        /// and then unselected, other tasks replace CurrentTaskUI and check the matching tab
        /// button, and a null selection unselects all active task UIs.
        /// </summary>
        private void Current_OnTaskSelected(TaskUI taskUISelected)
        {
            // ShowTaskUIOnSelected acts as a one-shot suppression flag: when it is false, this
            // selection is ignored and the flag is set back to true. The cast requires the
            // property to hold a bool.
            if (!(bool)Application.Current.Properties["ShowTaskUIOnSelected"])
            {
                Application.Current.Properties["ShowTaskUIOnSelected"] = true;
                return;
            }
            #region [Change TaskUI Handling]
            if (taskUISelected != null)
            {
                // ShowDialog blocks until the dialog closes, and its result is passed to
                // DeactivateCommand. Content is cleared afterwards so the task UI is released from
                // the dialog and can be hosted again.
                if (taskUISelected.TaskInfo.SubCategoryKey == "Dialogs")
                {
                    // Activate the task's UI
                    PluginCommands.ActivateCommand.Execute(null, taskUISelected);

                    // Wrap the task UI in a dialog
                    DialogTask dlg = new DialogTask();
                    dlg.Content = taskUISelected;
                    dlg.Title = taskUISelected.TaskInfo.DisplayName;
                    int res = dlg.ShowDialog();

                    // Deactivate the task
                    PluginCommands.DeactivateCommand.Execute(res, taskUISelected);

                    Welrano.PluginFramework.PluginMgr.Current.UnselectTask(taskUISelected);
                    // Unwrap the task UI
                    dlg.Content = null;
                    return;
                }

                // Reselecting the current task does nothing, which avoids a deactivate and
                // activate cycle; otherwise the previous task is deactivated before the new one is
                // activated.
                if (CurrentTaskUI != null)
                {
                    if (CurrentTaskUI.Equals(taskUISelected))
                        return;
                    PluginCommands.DeactivateCommand.Execute(TaskUIDeactivateReason.None, CurrentTaskUI);
                }

                // The current item of this shared collection view marks which task UI is in front,
                // and On_Back reads it from there.
                CollectionViewSource viewSrc = TryFindResource("RcrActiveTaskUIsViewSource") as CollectionViewSource;
                viewSrc.View.MoveCurrentTo(taskUISelected);

                CurrentTaskUI = taskUISelected;

                // Activate the task
                PluginCommands.ActivateCommand.Execute(storeURL, taskUISelected);
            }

            if (taskUISelected == null)
            {
                // A copy is iterated so that unselecting tasks while looping cannot disturb the
                // enumeration.
                List<TaskUI> taskUIs = new List<TaskUI>(PluginMgr.Current.ActiveTaskUIList);
                foreach (TaskUI task in taskUIs)
                {
                    Welrano.PluginFramework.PluginMgr.Current.UnselectTask(task);
                }

                return;
            }
            // Checking a tab button is the last step, and tasks with any other key, such as
            // sign-in, check none. Store, library and TV selections are recorded in
            // LastActiveTaskID; the player is not.
            if (venuePlayerKey.Equals(taskUISelected.TaskInfo.Key))
            {
                btnPlayer.IsChecked = true;
                return;
            }

            // Select the tab here
            if (venueStoreKey.Equals(taskUISelected.TaskInfo.Key))
            {
                Properties.Settings.Default.LastActiveTaskID = taskUISelected.TaskInfo.Key;
                btnStore.IsChecked = true;
                return;
            }

            if (venueLibraryKey.Equals(taskUISelected.TaskInfo.Key))
            {
                Properties.Settings.Default.LastActiveTaskID = taskUISelected.TaskInfo.Key;
                btnLibrary.IsChecked = true;
                return;
            }

            if (venueTVShowKey.Equals(taskUISelected.TaskInfo.Key))
            {
                Properties.Settings.Default.LastActiveTaskID = taskUISelected.TaskInfo.Key;
                btnTVStore.IsChecked = true;
                return;
            }
            #endregion
        }

        /// <summary>
        /// Pushes a DialogTask onto the overlay stack and ignores other parameter types. Only the
        /// first dialog deactivates CurrentTaskUI with OverlayOpening, and each dialog already
        /// present is disabled so that only the newest one takes input.
        /// </summary>
        private void OnShowDialog(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is DialogTask)
            {
                DialogTask dlgTask = (DialogTask)e.Parameter;

                ShortcutKeyEnable = false;

                if (dialogOverlay.Children.Count == 0 && CurrentTaskUI != null)
                {
                    PluginCommands.DeactivateCommand.Execute(TaskUIDeactivateReason.OverlayOpening, CurrentTaskUI);
                }
                viewClient.IsEnabled = false;

                foreach (UIElement child in dialogOverlay.Children)
                {
                    child.IsEnabled = false;
                }

                dialogOverlay.Children.Add(dlgTask);
                dialogOverlay.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Pops a dialog. When the stack empties, the overlay collapses, shortcuts and the main
        /// view are re-enabled and CurrentTaskUI is reactivated; otherwise the last remaining
        /// child, which is the newest, is enabled again.
        /// </summary>
        private void OnHideDialog(object sender, ExecutedRoutedEventArgs e)
        {
            DialogTask dlgTask = e.Parameter as DialogTask;

            dialogOverlay.Children.Remove(dlgTask);

            if (dialogOverlay.Children.Count == 0)
            {
                dialogOverlay.Visibility = Visibility.Collapsed;
                ShortcutKeyEnable = true;

                viewClient.IsEnabled = true;

                if (CurrentTaskUI != null)
                {
                    PluginCommands.ActivateCommand.Execute(null, CurrentTaskUI);
                }
            }
            else
            {
                dialogOverlay.Children[dialogOverlay.Children.Count - 1].IsEnabled = true;
            }
        }
        #endregion
        #region Window events
        /// <summary>
        /// Closing runs in stages, and most of them can stop it: exit player full screen, stop the
        /// player and downloads in host mode, refuse while desktop dialogs are open, confirm an
        /// active download, then let each active task save or veto. The window placement is saved
        /// only when all of these pass.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // Just in case, exit full-screen.
            InvokePlayerTask("ExitFullscreen");

            // In host mode the open-dialog check and the download prompt are skipped: the player
            // task UI, if active, has its Stop method called by reflection, and any download is
            // stopped outright.
            if (isTouchSmart)
            {
                EmbeddedTask playerTask = PluginMgr.Current.TaskList[venuePlayerKey] as EmbeddedTask;
                TaskUI playerTaskUI = PluginMgr.Current.ActiveTaskUIList.Find(playerTask);
                if (playerTaskUI != null)
                {
                    Type taskType = playerTaskUI.GetType();
                    taskType.InvokeMember("Stop", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, playerTaskUI, null);
                }

                if (MediaManager.MediaService.Instance.IsDownloading())
                    MediaManager.MediaService.Instance.StopDownload();
            }

            // subwindows can't close if it has overlay child, cancel
            if (!isTouchSmart && dialogOverlay.Children.Count > 0)
            {
                // When closing is refused, the window is restored from minimized so the open
                // dialog can be seen.
                e.Cancel = true;
                if (this.WindowState == WindowState.Minimized)
                    this.WindowState = WindowState.Normal;
                return;
            }

            if (!isTouchSmart && MediaManager.MediaService.Instance.IsDownloading())
            {
                // The download prompt is skipped when a task UI whose full type name is
                // Welrano.RCPlugin.Venue.MMTaskUI is active.
                bool isMovieManagerTaskActive = false;
                foreach (TaskUI task in pluginMgr.ActiveTaskUIList)
                {
                    if (task.GetType().FullName.Equals("Welrano.RCPlugin.Venue.MMTaskUI"))
                        isMovieManagerTaskActive = true;
                }

                if (!isMovieManagerTaskActive)
                {
                    if (this.WindowState == WindowState.Minimized)
                        this.WindowState = WindowState.Normal;
                    // The result of ShowEx is negated into e.Cancel, so a false result keeps the
                    // window open and the method returns before tasks are asked to save.
                    e.Cancel = !Welrano.RCPlugin.Venue.MessageBox.ShowEx((string)FindResource("JALLATRACheckDlg.title"),
                        Welrano.RCPlugin.Venue.MessageBox.CancelButtonDirection.Left, false, true, true,
                        (string)FindResource("TextCommon.Yes"),
                        (string)FindResource("TextCommon.No"),
                        TextFormatter.CreateBold((string)FindResource("DownloadMessages.msgDownloadOnExitAbstract")),
                        (string)FindResource("DownloadMessages.msgDownloadOnExitMessage"));

                    if (e.Cancel)
                    {
                        return;
                    }
                }
            }

            foreach (TaskUI task in pluginMgr.ActiveTaskUIList)
            {
                if (this.WindowState == WindowState.Minimized)
                    this.WindowState = WindowState.Normal;
                // The CancelEventArgs itself is the command parameter, so a task can set Cancel to
                // stop closing, and the loop stops at the first task that does. The window is
                // un-minimized first so any prompt a task shows can be seen.
                ApplicationCommands.SaveAs.Execute(e, task);
                if (e.Cancel)
                    return;
            }

            // Closing goes ahead from here, so the flag is cleared before the placement is saved.
            e.Cancel = false;

            if (!isTouchSmart)
            {
                // Placement, including normal bounds and show state, is saved only for the desktop
                // window, and OnSourceInitialized reads it back at the next start.
                PersistWindowSettings_AppSettings.WINDOWPLACEMENT wp = new PersistWindowSettings_AppSettings.WINDOWPLACEMENT();
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                GetWindowPlacement(hwnd, out wp);
                Properties.Settings.Default.WindowPlacement = wp;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Final teardown once closing is accepted: stop downloads, close any overlay DialogTask,
        /// send Close to each active task UI, then shut down the application so no other window
        /// keeps it running.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (MediaManager.MediaService.Instance.IsDownloading())
                MediaManager.MediaService.Instance.StopDownload();

            foreach (UIElement child in dialogOverlay.Children)
            {
                if (child is DialogTask)
                {
                    UTrace.TraceOut.Info("Closing Dialog: {0}", (child as DialogTask).Title);
                    ((child as DialogTask)).Close();
                }
            }

            foreach (TaskUI task in pluginMgr.ActiveTaskUIList)
            {
                ApplicationCommands.Close.Execute(e, task);
            }

            base.OnClosed(e);
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Runs once the native handle exists, which both the message hook and SetWindowPlacement
        /// need, so neither step can run in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Hook window proc
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            HwndSource windowHandleSource = HwndSource.FromHwnd(windowInteropHelper.Handle);
            windowHandleSource.AddHook(new HwndSourceHook(WndProc));

            try
            {
                // default height and width is defined in setting, but window should restore height and width that was set by user last time he closed window b4.
                // so in code behind, we initailize height and width with last recorded value
                // otherwise, object always point to default width and height that was in mainwindow.xaml file.
                if (!isTouchSmart && Properties.Settings.Default.WindowPlacement.length != 0)     //if TouchSmart,, no need to restore.automatically populate in full screen. length 0: never saved
                {
                    PersistWindowSettings_AppSettings.WINDOWPLACEMENT wp = Properties.Settings.Default.WindowPlacement;
                    // SetWindowPlacement needs length set to the struct size, and flags are
                    // cleared. A window saved while minimized reopens normal, so showCmd 2 becomes
                    // 1; any other saved state is kept.
                    wp.length = Marshal.SizeOf(typeof(PersistWindowSettings_AppSettings.WINDOWPLACEMENT));
                    wp.flags = 0;
                    wp.showCmd = (wp.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : wp.showCmd);
                    IntPtr hwnd = new WindowInteropHelper(this).Handle;
                    SetWindowPlacement(hwnd, ref wp);
                }
            }
            catch (NullReferenceException ex)
            {
                UTrace.TraceOut.Error("Fail to load default user settings.");
                UTrace.TraceOut.Error(ex);
            }
        }

        /// <summary>
        /// Window procedure hook. Fixed message ids are dispatched in the switch, while registered
        /// host messages, flicks and gestures are tested in the default branch. handled is reset
        /// first so unrecognised messages continue to default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = false;
            switch ((uint)msg)
            {
                case WM_GETMINMAXINFO:
                    // Called when the window is being resized
                    return OnGetMinMaxInfo(hwnd, wParam, lParam, ref handled);

                case WM_COPYDATA:
                    return OnCopyData(hwnd, wParam, lParam, ref handled);
                default:
                    {
                        // The host announces itself and isTouchSmart is set. Only once, guarded by
                        // Settings.IsChromeless, the window loses its frame, taskbar button and
                        // minimum size, is placed at the far corner of the virtual screen at 100
                        // by 100, and the info view layout is set up.
                        if (msg == RM_TouchSmartHost)
                        {
                            UTrace.TraceOut.Info(string.Format("{0}: TouchSmartMessage: RM_TouchSmartHost wParam-{1} lParam-{2}", DateTime.Now.ToString("mm:ss.fff"), wParam, lParam));
                            isTouchSmart = true;
                            if (!Settings.IsChromeless)
                            {
                                Settings.IsChromeless = true;
                                UTrace.TraceOut.Info("Set chromeless style for the main window.");

                                this.WindowStyle = WindowStyle.None;
                                this.WindowState = WindowState.Normal;
                                this.ResizeMode = ResizeMode.NoResize;
                                this.ShowInTaskbar = false;
                                this.Left = SystemParameters.VirtualScreenWidth;
                                this.Top = SystemParameters.VirtualScreenHeight;
                                this.MinWidth = 0;
                                this.MinHeight = 0;
                                this.Width = 100;
                                this.Height = 100;
                                this.WindowStartupLocation = WindowStartupLocation.Manual;

                                InitInfoViewSettings();
                            }
                            // Handled
                            handled = true;
                        }
                        else if (msg == RM_TouchSmartLargeLayout)
                        {
                            UTrace.TraceOut.Info("{0}: TouchSmartMessage: RM_TouchSmartLargeLayout", DateTime.Now.ToString("mm:ss.fff"));
                            // The window goes idle only when lParam differs from this window's
                            // handle; when they match, the message is just marked handled.
                            if (hwnd.ToInt64() != lParam.ToInt64())
                            {
                                SetTouchSmartState(TouchSmartState.Idle);
                            }
                            // Handled
                            handled = true;
                        }
                        else if (msg == RM_TouchSmartIdle)
                        {
                            UTrace.TraceOut.Info("{0}: TouchSmartMessage: RM_TouchSmartIdle", DateTime.Now.ToString("mm:ss.fff"));
                            SetTouchSmartState(TouchSmartState.Idle);
                            // Handled
                            handled = true;
                        }
                        else if (msg == RM_TouchSmartResume)
                        {
                            UTrace.TraceOut.Info("{0}: TouchSmartMessage: RM_TouchSmartResume", DateTime.Now.ToString("mm:ss.fff"));
                            // Resume and home view mode both return to Normal, which reactivates
                            // CurrentTaskUI when no dialog is open.
                            SetTouchSmartState(TouchSmartState.Normal);

                            // Handled
                            handled = true;
                        }
                        else if (msg == RM_TouchSmartHomeViewMode)
                        {
                            UTrace.TraceOut.Info("{0}: TouchSmartMessage: RM_TouchSmartHomeViewMode", DateTime.Now.ToString("mm:ss.fff"));
                            SetTouchSmartState(TouchSmartState.Normal);

                            // Handled
                            handled = true;
                        }
                        else if ((uint)msg == FlickHandler.WM_TABLET_FLICK)
                        {
                            UTrace.TraceOut.Info("{0}: TouchSmartMessage: WM_TABLET_FLICK", DateTime.Now.ToString("mm:ss.fff"));
                            // Flicks go to the current task as FlickCommand. The message returns 1
                            // whether or not the data could be translated, but handled is set only
                            // when it was.
                            FlickInfo flickInfo = FlickHandler.TranslateMessageData(lParam, wParam);
                            if (flickInfo != null) 
                            {
                                PluginCommands.FlickCommand.Execute(new FlickCommandArgs(flickInfo), CurrentTaskUI);

                                handled = true;
                            }
                            return new IntPtr(1);
                        }
                        else if ((uint)msg == WM_GESTURE)
                        {
                            UTrace.TraceOut.Info("{0}: TouchSmartMessage: WM_GESTURE", DateTime.Now.ToString("mm:ss.fff"));
                            // Gesture configuration is applied again on each WM_GESTURE, and a
                            // failure is only logged. cbSize must be set before GetGestureInfo
                            // fills the struct, and only valid gestures reach the current task.
                            if (!GestureHandler.InitGestureConfig(hwnd))
                            {
                                UTrace.TraceOut.Critical("Gesture couldn't be registered.");
                            }

                            GESTUREINFO gestureInfo = new GESTUREINFO();
                            gestureInfo.cbSize = (uint)Marshal.SizeOf(typeof(GESTUREINFO));
                            bool validGesture = false;
                            validGesture = GestureHandler.GetGestureInfo(lParam, ref gestureInfo);
                            if (validGesture)
                            {
                                PluginCommands.GestureCommand.Execute(gestureInfo, CurrentTaskUI);
                                handled = true;
                            }
                        }
                        return new System.IntPtr(0);
                    }
            }
        }
        #endregion

        #region Window event handling
        /// <summary>
        /// Called when the window has been resized, lets set the max width and height.
        /// </summary>
        private IntPtr OnGetMinMaxInfo(IntPtr hwnd, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Returning zero with handled left false lets default processing handle
            // WM_GETMINMAXINFO unchanged.
            return IntPtr.Zero;
        }


        // disable double click on title bar
        private void OnTitlebarDoubleClicked(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Select a task
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        private TaskUI SelectTask(string taskID)
        {
            // Looks a task up by key, and an unknown key returns null without selecting anything.
            // Otherwise the plugin manager selects the task and SwitchCmd is sent to the task UI
            // it returns.
            Task task = null;

            // Find the task
            task = Welrano.PluginFramework.PluginMgr.Current.TaskList[taskID];

            if (task == null)
                return null;

            // Select the Venue task
            TaskUI taskUI = Welrano.PluginFramework.PluginMgr.Current.SelectTask(task);

            PluginCommands.SwitchCmd.Execute(null, taskUI);
            return taskUI;
        }
        #endregion

        #region Navigation window events
        #region [On_Help]


        private void cmdHelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cmdBindingHelp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            String helpKeyword = null;
            // Only a string parameter becomes the help keyword; any other value leaves it null,
            // which LaunchHelp shows as the table of contents.
            if (e.Parameter != null && e.Parameter.GetType().Equals(Type.GetType("System.String")))
                helpKeyword = (String)e.Parameter;

            LaunchHelp(helpKeyword);
        }
        #endregion

        #region [On_Option : go control panel] 

        private void cmdSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            On_Option(null, null);
        }
        #endregion

        /// <summary>
        /// Shortcut commands are disabled while the tab strip is not visible, which covers
        /// full-screen mode and the hidden state set at construction.
        /// </summary>
        private void cmdTabCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = tabControl.Visibility == Visibility.Visible;
        }
        #region [BindingMainWindow_Executed: shortcut key handeling]
        private void cmdBindingTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Shortcuts are also ignored while a dialog overlay is open, even though CanExecute
            // still reports true.
            if (!ShortcutKeyEnable)
                return;

            RoutedCommand command = e.Command as RoutedCommand;
            switch (command.Name)
            {
                case ("Library"):
                    OnLibrary(sender, e);
                    break;

                case ("Store"):
                    OnStore(sender, e);
                    break;

                case ("TV"):
                    OnTVShow(sender, e);
                    break;

                case ("Player"):
                    OnPlayer(sender, e);
                    break;

                case ("Settings"):
                    On_Option(sender, e);
                    break;

                // One shortcut toggles: it signs in when the Sign In button is shown and signs out
                // otherwise.
                case ("SignInOut"):
                    if (btnSignIn.Visibility == Visibility.Visible)
                        On_SignIn(sender, e);
                    else
                        On_SignOut(sender, e);
                    break;

                case ("Help"):
                    On_Help(sender, e);
                    break;

                default:
                    break;
            }
        }
        #endregion

        private void cmdChangeBackVisibility_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a ChangeBackVisibilityCommandArgs. It sets the back button's
            // visibility, which in turn gates the Backspace shortcut.
            ChangeBackVisibilityCommandArgs args = e.Parameter as ChangeBackVisibilityCommandArgs;
            btnBack.Visibility = args.Visibility;
        }

        #region [FullScreen/NormalCreen]

        /// <summary>
        /// Toggles full screen, with a collapsed tabControl serving as the flag. Entering saves the
        /// bounds in device pixels, because SetWindowPos works in pixels while Left and ActualWidth
        /// are WPF units: Left 100 at ratio 1.25 is stored as 125. It then strips the frame,
        /// maximizes and covers the primary screen. Leaving restores state, resize mode and style,
        /// then the saved bounds.
        /// </summary>
        private void cmdFullScreenOrNormalMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            if (tabControl.Visibility == Visibility.Collapsed)
            {
                tabControl.Visibility = Visibility.Visible;

                UTrace.TraceOut.Info("x={0}, y={1}, cx={2}, cy={3}", originalLeft, originalTop, originalWidth, originalHeight);
                // State, resize mode and style are restored before SetWindowPos, so the saved
                // bounds are the last thing applied.
                this.WindowState = originalState;
                this.ResizeMode = originalResizeMode;
                this.WindowStyle = originalStyle;

                SetWindowPos(hwnd,
                    new IntPtr(HWND_TOP),
                    originalLeft,
                    originalTop,
                    originalWidth,
                    originalHeight,
                    SWP_SHOWWINDOW
                    );
            }
            else
            {
                originalLeft = Convert.ToInt32(Left * SystemDPIRatio);
                originalTop = Convert.ToInt32(Top * SystemDPIRatio);
                originalWidth = Convert.ToInt32(ActualWidth * SystemDPIRatio);
                originalHeight = Convert.ToInt32(ActualHeight * SystemDPIRatio);
                originalState = this.WindowState;
                originalStyle = this.WindowStyle;
                originalResizeMode = this.ResizeMode;

                tabControl.Visibility = Visibility.Collapsed;

                this.ResizeMode = ResizeMode.NoResize;
                this.WindowStyle = WindowStyle.None;
                this.WindowState = WindowState.Maximized;

                SetWindowPos(hwnd,
                        new IntPtr(HWND_TOP),
                        0,
                        0,
                        System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width,
                        System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height,
                        SWP_SHOWWINDOW
                        );
            }
        }

        #endregion

        private void On_Back(object sender, RoutedEventArgs e)
        {
            // Back is sent to whichever task UI is current in the shared collection view, and
            // nothing happens if the resource is missing.
            CollectionViewSource viewSrc = TryFindResource("RcrActiveTaskUIsViewSource") as CollectionViewSource;
            if (viewSrc != null)
            {
                PluginCommands.BackCommand.Execute(null, (viewSrc.View.CurrentItem as TaskUI));
            }
        }

        private void OnLibrary(object sender, EventArgs e)
        {
            // Pressing the tab of the task already in front sends BackCommand with true to it
            // instead of selecting it again. TV and Store behave the same way, while Player always
            // reselects.
            if (CurrentTaskUI != null && CurrentTaskUI.TaskInfo.Key == venueLibraryKey)
            {
                PluginCommands.BackCommand.Execute(true, CurrentTaskUI);
                return;
            }

            SelectTask(venueLibraryKey);
        }

        private void OnPlayer(object sender, EventArgs e)
        {
            SelectTask(venuePlayerKey);
        }

        private void OnTVShow(object sender, EventArgs e)
        {
            if (CurrentTaskUI != null && CurrentTaskUI.TaskInfo.Key == venueTVShowKey)
            {
                PluginCommands.BackCommand.Execute(true, CurrentTaskUI);
                return;
            }
            SelectTask(venueTVShowKey);
        }

        private void OnStore(object sender, EventArgs e)
        {
            if (CurrentTaskUI != null && CurrentTaskUI.TaskInfo.Key == venueStoreKey)
            {
                PluginCommands.BackCommand.Execute(true, CurrentTaskUI);
                return;
            }
            SelectTask(venueStoreKey);
        }

        private void AuthService_IsSignedInChanged(object o, IsSignedInChangedEventArgs e)
        {
            // BeginInvoke queues the button change onto the window's dispatcher, so it works
            // whichever thread raises the event.
            Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (e.NewValue)
                {
                    btnSignIn.Visibility = Visibility.Collapsed;
                    btnSignOut.Visibility = Visibility.Visible;
                }
                else
                {
                    btnSignOut.Visibility = Visibility.Collapsed;
                    btnSignIn.Visibility = Visibility.Visible;
                }
            }
            ));
        }

        private void On_SignIn(object sender, RoutedEventArgs e)
        {
            SelectTask(venueSignInKey);
        }

        private void On_SignOut(object sender, RoutedEventArgs e)
        {
            AuthenticationService.Instance.SignOut();
        }

        private void On_Option(object sender, RoutedEventArgs e)
        {
            // Settings open in a separate modal window, so this call blocks until that window is
            // closed.
            SettingDialog optDlg = new SettingDialog();
            optDlg.ShowDialog();
        }

        private void On_Help(object sender, RoutedEventArgs e)
        {
            // The support address comes from settings, and an invalid value throws
            // UriFormatException here.
            Uri supportUri = new Uri(SettingsAndPrefs.UrlRedirectSettings.SupportURL);
            CommonUtility.BrowserNavigateTo(supportUri, "");
        }

        private void OnHelpMenuOpened(object sender, RoutedEventArgs e)
        {
            Popup popup = ((ContextMenu)sender).Parent as Popup;
            if (popup.AllowsTransparency)
            {
                // For some reason suddenly we can't close the menu in the TouchSmart
                // The popup has AllowsTransparency true previously and somehow we don't have close the menu
                // So after opening, we try to set this to false
                popup.AllowsTransparency = false;
            }
        }

        private void LaunchHelp(String HelpIndex)
        {
            // A throwaway WinForms control serves as the help parent, and HelpFilePath must be set
            // in application properties. With no index the table of contents opens; otherwise the
            // index is used as a topic id.
            System.Windows.Forms.Control ctrl = new System.Windows.Forms.Control();
            System.Windows.Forms.HelpNavigator helpMode = HelpIndex == null ? System.Windows.Forms.HelpNavigator.TableOfContents : System.Windows.Forms.HelpNavigator.TopicId;
            System.Windows.Forms.Help.ShowHelp(ctrl, Application.Current.Properties["HelpFilePath"] as String, helpMode, HelpIndex);
            ctrl = null;
        }

        private void DisableRightButtonClick(object sender, MouseButtonEventArgs e)
        {
            // handle mouse right button event completely so that window never get this event
            e.Handled = true;
        }

        // get current type from player via its getplayer method
        private string currentPlayingVideoType()
        {
            // Selecting the player task is a side effect of this query, and it happens before
            // GetCurrentVideoType is called on the task UI by reflection. An unknown key yields an
            // empty string.
            TaskUI playerTask = SelectTask(venuePlayerKey);
            // select player & get current playing video type

            if (playerTask != null)
            {
                Type taskType = playerTask.GetType();

                return taskType.InvokeMember("GetCurrentVideoType", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, playerTask, null).ToString();
            }

            return String.Empty;
        }
        #endregion Navigation window events

        #region process copydata 

        /// <summary>
        /// Private command codes carried in COPYDATASTRUCT.dwData; the window message itself is
        /// WM_COPYDATA.
        /// </summary>
        const UInt32 WM_RX_VENUE_BURN_MOVIE = 0x8108;
        const UInt32 WM_RX_VENUE_SELECT_MOVIE = 0x810B;
        const UInt32 WM_GETMINMAXINFO = 0x0024;
        const UInt32 WM_COPYDATA = 0x004A;
        const UInt32 WM_GESTURE = 0x0119;

        /// <summary>
        /// Handles WM_COPYDATA from another process. Burn requests go to the task UI stored under
        /// LibraryTaskUI in application properties and stay unhandled when it is absent. Select
        /// requests select the library task first, then send it SelectMovie. A return of 1 reports
        /// that the data was accepted; other codes return 0.
        /// </summary>
        private IntPtr OnCopyData(IntPtr hwnd, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // The data lParam points to belongs to the sender and is only valid during this
                // call, so the structure and its payload are copied out at once with
                // PtrToStructure.
                COPYDATASTRUCT stCopyData = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));

                UInt32 uiMsg = (UInt32)stCopyData.dwData;

                if (uiMsg == WM_RX_VENUE_BURN_MOVIE)
                {
                    VenueMovieID stID = (VenueMovieID)Marshal.PtrToStructure(stCopyData.lpData, typeof(VenueMovieID));
                    string providerID = stID.providerID.ToString();
                    string movieId = stID.movieID;
                    UTrace.TraceOut.Info("{0}", "WM_RX_VENUE_BURN_MOVIE(0x8108) received, " + providerID + ", " + movieId);

                    TaskUI LibraryTaskUI = Application.Current.Properties["LibraryTaskUI"] as TaskUI;
                    if (LibraryTaskUI != null)
                    {
                        PluginCommands.DownloadAndBurn.Execute(new MovieInfoArgs(providerID, movieId), LibraryTaskUI);
                        handled = true;
                        return new IntPtr(1);
                    }
                }
                else if (uiMsg == WM_RX_VENUE_SELECT_MOVIE)
                {
                    VenueMovieID stID = (VenueMovieID)Marshal.PtrToStructure(stCopyData.lpData, typeof(VenueMovieID));
                    string providerID = stID.providerID.ToString();
                    string movieId = stID.movieID;
                    UTrace.TraceOut.Info("{0}", "WM_RX_VENUE_SELECT_MOVIE(0x810B) received, " + providerID + ", " + movieId);

                    TaskUI libraryTaskUI = SelectTask(venueLibraryKey);

                    PluginCommands.SelectMovie.Execute(new MovieInfoArgs(providerID, stID.movieID), libraryTaskUI);
                    handled = true;
                    return new IntPtr(1);
                }
            }
            catch (ArgumentNullException e)
            {
                UTrace.TraceOut.Error(e);
            }

            return new IntPtr(0);
        }
        #endregion process copydata

        #region InfoViewChanged
        // touchsmart states: normal, idle & minimized
        private TouchSmartState currentState = TouchSmartState.Normal;

        /// <summary>
        /// Tracks the host's lifecycle. Entering Idle or Minimized from Normal deactivates
        /// CurrentTaskUI and unselects the other active task UIs except dialogs and the player,
        /// while moving between Idle and Minimized does nothing more. Returning to Normal
        /// reactivates CurrentTaskUI unless a dialog overlay is open, and the new state is stored
        /// in every case.
        /// </summary>
        private void SetTouchSmartState(TouchSmartState state)
        {
            UTrace.TraceOut.Info("TouchSmartState Changed: from {0} to {1}", currentState, state);

            if (state == TouchSmartState.Idle || state == TouchSmartState.Minimized)
            {
                if (currentState == TouchSmartState.Normal)
                {
                    // Deactivate first
                    if (CurrentTaskUI != null)
                        PluginCommands.DeactivateCommand.Execute(null, CurrentTaskUI);
                    // Unselect all except current( which is activated) 
                    List<TaskUI> taskUIs = new List<TaskUI>(PluginMgr.Current.ActiveTaskUIList);
                    foreach (TaskUI task in taskUIs)
                    {
                        // dialogs and the player stay selected
                        if (!task.Equals(CurrentTaskUI) && task.TaskInfo.SubCategoryKey != "Dialogs" && task.TaskInfo.Key != venuePlayerKey)
                            Welrano.PluginFramework.PluginMgr.Current.UnselectTask(task);
                    }
                }
            }
            else
            {
                if (currentState != TouchSmartState.Normal && CurrentTaskUI != null && dialogOverlay.Children.Count == 0)
                    PluginCommands.ActivateCommand.Execute(null, CurrentTaskUI);
            }
            currentState = state;
        }

        /// <summary>
        /// Before a new view type is broadcast, a checked player tab is replaced: Premium video
        /// switches to the library, Trailer to the store, and any other type keeps the player. The
        /// type name is then stored in application properties and sent to each active task UI so it
        /// can refresh its viewport.
        /// </summary>
        void MainWindow_InfoViewChanged(InfoViewType type)
        {
            UTrace.TraceOut.Info("InfoView Changed: type = {0}", type);
            //if current view is player, replace it with another MyVenue view preventing process locked! we use standard WMP control and WMP control can only be used one app at a time.
            if (btnPlayer.IsChecked.Value)
            {
                string videoType = currentPlayingVideoType();
                if (videoType == "Premium")
                {
                    SelectTask(venueLibraryKey);
                }
                else if (videoType == "Trailer")
                {
                    SelectTask(venueStoreKey);
                }
            }

            switch (type)
            {
                case InfoViewType.Large:
                    break;
                case InfoViewType.Wide:
                    break;
                case InfoViewType.Medium:
                    break;
                case InfoViewType.Small:
                    break;
            }

            Application.Current.Properties["CurrentInfoViewType"] = type.ToString();
            // make taskUIs refresh viewports.
            foreach (TaskUI task in pluginMgr.ActiveTaskUIList)
            {
                PluginCommands.CurrentInfoViewChangedCommand.Execute(type.ToString(), task);
            }
        }

        // set current State. when changed call event handler
        private InfoViewType currentType;
        /// <summary>
        /// Setter only: InfoViewChanged fires only when the value differs from the stored one, so
        /// repeated sizes in the same band raise nothing.
        /// </summary>
        private InfoViewType CurrentType
        {
            set
            {
                if (value != currentType)
                {
                    currentType = value;
                    if (InfoViewChanged != null)
                        InfoViewChanged(value);
                }
            }
        }

        private void InitInfoViewSettings()
        {
            // Thresholds are fractions of the primary screen's width and height, tested largest
            // first in Resized; a size that passes none of them is Small.
            info = new InfoViewItem[3];
            info[0] = new InfoViewItem(0.9, 0.85, InfoViewType.Large);
            info[1] = new InfoViewItem(0.67, 0.6, InfoViewType.Wide);
            info[2] = new InfoViewItem(0.3, 0.56, InfoViewType.Medium);

            //if touchsmart resume, infoview is same, but infoviewer does not raise event
            //this is so because MyVenueWindow's width and height is still same as previous because tou cannot resize touchsmart infoview
            // so cannot raise event.( event only raises when size has been changed )

            //change current child control of touchsmart menu window
            UTrace.TraceOut.Info("InitInfoViewSettings: viewWidescreen.Child = viewLarge");
            // viewLarge must leave _RootGrid before it can become viewWidescreen's child, because
            // a WPF element can have only one parent; it is then sized to the full primary screen
            // area.
            _RootGrid.Children.Remove(viewLarge);
            viewLarge.Width = SystemParameters.FullPrimaryScreenWidth;
            viewLarge.Height = SystemParameters.FullPrimaryScreenHeight;
            viewWidescreen.Child = viewLarge;

            viewWidescreen.Visibility = Visibility.Visible;
            viewLarge.Visibility = Visibility.Visible;

            // These handlers are attached here rather than in the constructor, so they exist only
            // once host mode is set up.
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(MainWindow_IsVisibleChanged);
            this.LocationChanged += new EventHandler(MainWindow_LocationChanged);
            this.SizeChanged += new SizeChangedEventHandler(Resized);

            InfoViewChanged += new InfoViewChangedHandler(MainWindow_InfoViewChanged);
        }

        void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // exit full-screen mode if player had moved.
            if (this.WindowState != WindowState.Maximized)
                InvokePlayerTask("ExitFullscreen");
        }

        /// <summary>
        /// Hiding the window makes the player task UI, if active, run DestroyController.
        /// </summary>
        void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility != Visibility.Visible)
                InvokePlayerTask("DestroyController");
        }

        /// <summary>
        /// In host mode only, maps the new size, converted to device pixels, onto host state and
        /// info view type. A size of 2 by 2 means Idle, 8 by 8 means Minimized, and anything larger
        /// first returns to Normal. On a 1920 by 1080 screen, 1800 by 950 passes Large (above 1728
        /// and 918), while 1300 by 700 fails Large but passes Wide (above 1286.4 and 648).
        /// </summary>
        void Resized(object sender, SizeChangedEventArgs e)
        {
            if (isTouchSmart)
            {
                double width = e.NewSize.Width * (SystemDPIRatio);
                double height = e.NewSize.Height * (SystemDPIRatio);

                if (width < 3 && height < 3)
                {
                    SetTouchSmartState(TouchSmartState.Idle);
                    return;
                }
                else if (width <= 10 && height <= 10)
                {
                    SetTouchSmartState(TouchSmartState.Minimized);
                    return;
                }
                else if (currentState != TouchSmartState.Normal)
                {
                    SetTouchSmartState(TouchSmartState.Normal);
                }
                double width_source, height_source;
                width_source = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                height_source = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                // decide inforview screen
                foreach (InfoViewItem item in info)
                {
                    if (width > (item.WPercent * width_source) && height > (item.HPercent * height_source))
                    {
                        // if window changed in ( wide view, wide view ), InfoView not changed. so no event raised. but wide view is different from window resize.(need to refresh after resize operated)
                        // to fire info view changed event , If exception occured in this case, parameter should be set.
                        if (currentType == item.Type && item.Type == InfoViewType.Wide)
                        {
                            // Refresh After Resized.x
                            InfoViewChanged(item.Type);
                        }
                        else
                        {
                            CurrentType = item.Type;
                        }
                        return;
                    }
                }

                // A size above the minimized bounds that passes none of the three thresholds
                // counts as Small.
                CurrentType = InfoViewType.Small;
            }
        }
        #endregion InfoViewChanged

        #region player related functions
        /// <summary>
        /// Calls a parameterless method by name on the player task UI through reflection, and only
        /// when the player task is currently active. DeclaredOnly means the method must be declared
        /// on the task UI's own runtime type, not inherited.
        /// </summary>
        private void InvokePlayerTask(string method)
        {
            EmbeddedTask playerTask = PluginMgr.Current.TaskList[venuePlayerKey] as EmbeddedTask;
            TaskUI playerTaskUI = PluginMgr.Current.ActiveTaskUIList.Find(playerTask);
            if (playerTaskUI != null)
            {
                Type taskType = playerTaskUI.GetType();
                taskType.InvokeMember(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, playerTaskUI, null);
            }
        }
        #endregion player related functions
    }
}
