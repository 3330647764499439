/*
 * Shows a dialog page modally and returns an integer result, in one of two ways. With a main
 * window present, ShowDialog asks that window through PluginCommands.ShowDialogCommand to display
 * the page and blocks in a nested dispatcher frame; with none, it puts the page into a new
 * borderless window shown modally. EndDialogCommand, raised by Escape or other code, reaches
 * OnEndDialog, which stores the result and then stops the frame or closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace PelvaNia.Framework
{
    public class DialogTask : DialogPage
    {
        public const int WM_SysCommand = 0x0112;
        public const int SC_MOVE = 0xF012;

        #region Commands
        public static RoutedCommand EndDialogCommand = new RoutedCommand("EndDialogCommand", typeof(DialogTask));
        #endregion

        #region DependencyProperty
        /// <summary>
        /// No metadata is given, so an unset result reads 0.
        /// </summary>
        public static DependencyProperty DialogResultProperty =
            DependencyProperty.Register(
            "DialogResult",
            typeof(int),
            typeof(DialogTask));

        public int DialogResult
        {
            get
            {
                return (int)GetValue(DialogResultProperty);
            }
            set
            {
                SetValue(DialogResultProperty, value);
            }
        }

        #endregion
        #region DLLImports
        [DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, int wMsg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern int ReleaseCapture();
        #endregion
        #region Events

        public event EventHandler Closed;
        #endregion

        static DialogTask()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogTask), new FrameworkPropertyMetadata(typeof(DialogTask)));
        }

        public DialogTask()
        {
            // Input handlers live only while the page is loaded; removing them with new delegate
            // instances works because delegates for the same method and object compare equal.
            this.Loaded += new RoutedEventHandler(DialogTask_Loaded);
            this.Unloaded += new RoutedEventHandler(DialogTask_Unloaded);
        }

        private void DialogTask_Loaded(object sender, RoutedEventArgs e)
        {
            this.PreviewKeyDown += new KeyEventHandler(DialogTask_PreviewKeyDown);
            KeyDown += new KeyEventHandler(DialogTask_KeyDown);
            this.MouseDown += new MouseButtonEventHandler(DialogTask_MouseDown);
            
        }
        private void DialogTask_Unloaded(object sender, RoutedEventArgs e)
        {
            this.PreviewKeyDown -= new KeyEventHandler(DialogTask_PreviewKeyDown);
            KeyDown -= new KeyEventHandler(DialogTask_KeyDown);
            this.MouseDown -= new MouseButtonEventHandler(DialogTask_MouseDown);             
        }
        void DialogTask_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a separate host window is dragged; inside the main window a mouse press does
            // nothing here. Capture is released first so the system move can take over the mouse.
            if (hostWindow != null && hostWindow != Application.Current.MainWindow)
            {
                IntPtr handle = new WindowInteropHelper(hostWindow).Handle;
                HwndSource hwndSource = HwndSource.FromHwnd(handle);
                ReleaseCapture();
                SendMessage(hwndSource.Handle.ToInt32(), WM_SysCommand, SC_MOVE, 0);
            }
        }

        private void DialogTask_PreviewKeyDown(object sender, KeyEventArgs e)
        {            
            // Key.System with SystemKey Return is Alt+Enter; handling it in the preview keeps it
            // from reaching the page's content.
            if (e.Key == Key.System && e.SystemKey == Key.Return)
            {
                e.Handled = true;
            }    
        }
        private void DialogTask_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape ends the dialog with result 0, and only while the close button is visible.
            if (e.Key == Key.Escape && this.CloseButtonVisibility == Visibility.Visible)
            {
                EndDialogCommand.Execute(0, this);
                e.Handled = true;
            }    
        }

        #region NestedDialog
        private Window hostWindow;
        public Window HostWindow { set { hostWindow = value; } }

        static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);
        private DispatcherFrame nestedFrame;

        public int ShowDialog()
        {
            // A focus scope with cycling Tab and arrow navigation keeps keyboard focus inside the
            // dialog and lets DialogPage.SetFocus find the element it records.
            FocusManager.SetIsFocusScope(this, true);
            KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Cycle);
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            // Remembered so focus can return there once the dialog ends.
            var initialFocus = Keyboard.FocusedElement as UIElement;

            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.CommandBindings.Add(new CommandBinding(EndDialogCommand, OnEndDialog));

            if (Application.Current.MainWindow != null)
            {
                hostWindow = Application.Current.MainWindow;

                PluginCommands.ShowDialogCommand.Execute(this, Application.Current.MainWindow);

                nestedFrame = new DispatcherFrame();
                // A do-nothing Background operation is queued first; if it is still pending after
                // the frame ends, it is aborted so it does not stay queued.
                DispatcherOperation exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, nestedFrame);
                // Blocks here while the dispatcher keeps running, until OnEndDialog or Close sets
                // Continue to false.
                Dispatcher.PushFrame(nestedFrame);
                nestedFrame = null;
                if (exitOperation.Status != DispatcherOperationStatus.Completed)
                {
                    exitOperation.Abort();
                }

                // Checked again because other code ran inside the nested loop and the main window
                // may be gone.
                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    PluginCommands.HideDialogCommand.Execute(this, Application.Current.MainWindow);
                }
            }
            else
            {                
                hostWindow = new Valletra.WPF.Windows.WindowBase();
                (hostWindow as Valletra.WPF.Windows.WindowBase).RoundedCornerRadius = new Size(9.8, 9.8);
                // A new window becomes the main window when none is set; clearing it keeps
                // hostWindow distinct from MainWindow, which OnEndDialog and the drag handler rely
                // on.
                Application.Current.MainWindow = null;                
                hostWindow.WindowStyle = WindowStyle.None;
                hostWindow.ResizeMode = ResizeMode.NoResize;
                hostWindow.Background = null;
                hostWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                hostWindow.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                hostWindow.Content = this;               
                hostWindow.ShowDialog();                             
            }
            if (initialFocus != null)
            {
                initialFocus.Focus();
            }
            return this.DialogResult;
        }

        public void InitCommand()
        {
            this.CommandBindings.Add(new CommandBinding(EndDialogCommand, OnEndDialog));
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetFocus();
        }

        /// <summary>
        /// Depth-first search below myVisual for the first visible Control with IsTabStop set. It
        /// focuses that control and returns true even if Focus fails, and returns false when the
        /// subtree has none.
        /// </summary>
        public bool SetFocus(Visual myVisual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (childVisual is Control)
                {
                    Control childControl = childVisual as Control;
                    if (childControl.IsTabStop && childControl.Visibility == Visibility.Visible)
                    {
                        childControl.Focus();
                        return true;
                    }
                }
                if (SetFocus(childVisual))
                {
                    return true;
                }
            }
            return false;
        }
        private static object ExitFrame(object state)
        {
            return null;
        }
        public void Close()
        {
            // Needs the main-window path of ShowDialog to be running, since nestedFrame is null
            // otherwise; DialogResult is left as it was.
            nestedFrame.Continue = false;
        }
        void OnEndDialog(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                // Parsed from the parameter's string form, e.g. 0 from Escape gives 0 and "2"
                // gives 2. Non-integer text throws FormatException before the dialog ends, and no
                // parameter keeps the previous result.
                this.DialogResult = int.Parse(e.Parameter.ToString());
            }

            // Removes every binding on this element, including the one ShowDialog added, so a
            // later ShowDialog does not stack a second one.
            this.CommandBindings.Clear();

            // A page in the main window ends by stopping the nested frame; a page in its own
            // window ends by closing it, which returns from hostWindow.ShowDialog.
            if (hostWindow == Application.Current.MainWindow)
            {
                if (nestedFrame != null)
                    nestedFrame.Continue = false;
            }
            else if (hostWindow != null)
            {
                hostWindow.Close();
            }
        }
        #endregion


    }
}
