/*
 * Turns a WPF window into a borderless, template-drawn window that still acts like a native one.
 * The constructor creates routed commands and picks transparency. OnApplyTemplate then finds named
 * template parts and wires them up: the title-bar thumb moves the window and maximizes it, the
 * buttons run the commands, and the edge elements start native resizing. Once the native window
 * exists, a message hook fits maximize bounds to the current monitor's work area, and WindowType
 * can no longer change transparency. The ShowDialog variants set a WindowType and disable the
 * owner, and OnClosed enables it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using ixvevo.BRANEREX.UI.Business;
using WindowState = System.Windows.WindowState;
using System.Runtime.InteropServices;

namespace ixvevo.BRANEREX.UI.Controls {
    public class StyleWindow : Window {
        /// <summary>
        /// Each value is added to SC_SIZE in DragSize to tell the system sizing command which edge
        /// or corner to drag, so SouthEast sends 0xF008; changing a number changes the edge that
        /// moves.
        /// </summary>
        private enum SizeDirection {
            North = 3,
            South = 6,
            East = 2,
            West = 1,
            NorthEast = 5,
            NorthWest = 4,
            SouthEast = 8,
            SouthWest = 7
        }

        /// <summary>
        /// The value decides AllowsTransparency in WindowTypeChanged, whether a title-bar
        /// double-click may maximize, and whether OnClosed re-enables the owner.
        /// </summary>
        public enum WindowTypes {
            Normal,
            Modal,
            ModalNonTransparent,
            ModalWithStandardChrome,
            NormalNonTransparent,
            PaletteNonTransparent
        }

        /// <summary>
        /// Added once to both Width and Height after the template is applied, so that the shadow
        /// drawn outside the content does not eat into the requested size.
        /// </summary>
        private const double ControlTemplateOuterShadowSize = 20;
        private const int GWL_STYLE = -16;
        private const int WM_GETMINMAXINFO = 0x24;
        private const int WM_SYSCOMMAND = 0x112;
        private const int WM_LBUTTONUP = 0x202;
        private const int SC_SIZE = 0xF000;
        private const int MONITOR_DEFAULTTONEAREST = 2;
        /// <summary>
        /// Cached native handle; it stays zero until WindowInteropHelper can return a real handle.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Becomes true at the end of SourceInitialized; from then on WindowTypeChanged ignores new
        /// values, because WPF does not allow AllowsTransparency to change once the native window
        /// exists.
        /// </summary>
        private bool _isSourceWindowInitialized;

        public static readonly DependencyProperty AllowDraggingProperty =
            DependencyProperty.Register("AllowDragging", typeof(bool), typeof(StyleWindow),
                                        new PropertyMetadata(true));

        /// <summary>
        /// No default is given, so the value starts as Normal without the callback firing; the
        /// constructor therefore calls WindowTypeChanged itself.
        /// </summary>
        public static readonly DependencyProperty WindowTypeProperty =
        DependencyProperty.Register("WindowType", typeof(WindowTypes),
                                    typeof(StyleWindow), new PropertyMetadata(WindowTypeChanged));

        public static readonly DependencyProperty DockedPaletteModeProperty =
            DependencyProperty.Register("DockedPaletteMode", typeof(bool), typeof(StyleWindow),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty ToolbarContentProperty =
            DependencyProperty.Register("ToolbarContent", typeof(UIElement), typeof(StyleWindow));

        /// <summary>
        /// Gets the window handle (HWND) for this window.
        /// </summary>
        public IntPtr Handle {
            // A zero handle is never cached, so reads made before the window has a source are
            // tried again on the next access.
            get {
                if (_handle == IntPtr.Zero) {
                    _handle = new WindowInteropHelper(this).Handle;
                }
                return _handle;
            }
        }

        public WindowTypes WindowType {
            get { return (WindowTypes)GetValue(WindowTypeProperty); }
            set { this.SetValue(WindowTypeProperty, value); }
        }

        public bool AllowDragging {
            get { return (bool)GetValue(AllowDraggingProperty); }
            set { this.SetValue(AllowDraggingProperty, value); }
        }

        private static void WindowTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            StyleWindow styleWindow = (StyleWindow)d;

            if (styleWindow._isSourceWindowInitialized) {
                return;
            }

            // Transparent types need WindowStyle.None, which the constructor sets before calling
            // this; an undefined enum value reaches the default branch and throws.
            WindowTypes windowType = (WindowTypes)e.NewValue;

            switch (windowType) {
                case WindowTypes.Normal:
                case WindowTypes.Modal:
                case WindowTypes.ModalWithStandardChrome:
                    styleWindow.AllowsTransparency = true;
                    break;
                case WindowTypes.ModalNonTransparent:
                case WindowTypes.NormalNonTransparent:
                case WindowTypes.PaletteNonTransparent:
                    styleWindow.AllowsTransparency = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public bool DockedPaletteMode {
            get { return (bool)GetValue(DockedPaletteModeProperty); }
            set { this.SetValue(DockedPaletteModeProperty, value); }
        }

        public UIElement ToolbarContent {
            get { return (UIElement)GetValue(ToolbarContentProperty); }
            set { this.SetValue(ToolbarContentProperty, value); }
        }

        /// <summary>
        /// This field and the three like it below are null until the first StyleWindow is
        /// constructed, because the instance constructor assigns them.
        /// </summary>
        private static RoutedCommand _closeCommand;

        public static RoutedCommand CloseCommand {
            get {
                return _closeCommand;
            }
        }

        private static RoutedCommand _minimizeCommand;

        public static RoutedCommand MinimizeCommand {
            get {
                return _minimizeCommand;
            }
        }
        private static RoutedCommand _maximizeCommand;

        public static RoutedCommand MaximizeCommand {
            get {
                return _maximizeCommand;
            }
        }
        private static RoutedCommand _restoreCommand;

        public static RoutedCommand RestoreCommand {
            get {
                return _restoreCommand;
            }
        }

        /// <summary>
        /// Created once in the static constructor and attached to the dock buttons in
        /// OnApplyTemplate; this class registers no handler for them.
        /// </summary>
        public static readonly RoutedUICommand UndockCommand;

        public static readonly RoutedUICommand DockCommand;


        static StyleWindow() {
            UndockCommand = new RoutedUICommand("Undock", "Undock", typeof(StyleWindow));
            DockCommand = new RoutedUICommand("Dock", "Dock", typeof(StyleWindow));

            // The default style comes from Application.Current resources keyed by this type, so an
            // application and that resource must exist before the type is first used; otherwise
            // FindResource throws.
            FrameworkElement.StyleProperty.OverrideMetadata(typeof(StyleWindow),
                                                           new FrameworkPropertyMetadata(Application.Current.FindResource(typeof(StyleWindow))));
        }

        public StyleWindow() {
            // Each construction makes new command objects and adds another class binding. A
            // template button therefore carries whichever command the static property held when
            // its window applied its template.
            _closeCommand = new RoutedCommand("CloseCommand", typeof(StyleWindow));
            CommandManager.RegisterClassCommandBinding(typeof(StyleWindow), new CommandBinding(_closeCommand, OnCloseCommand));

            _minimizeCommand = new RoutedCommand("MinimizeCommand", typeof(StyleWindow));
            CommandManager.RegisterClassCommandBinding(typeof(StyleWindow), new CommandBinding(_minimizeCommand, OnMinimizeCommand));

            _maximizeCommand = new RoutedCommand("MaximizeCommand", typeof(StyleWindow));
            CommandManager.RegisterClassCommandBinding(typeof(StyleWindow), new CommandBinding(_maximizeCommand, OnMaximizeCommand));

            _restoreCommand = new RoutedCommand("RestoreCommand", typeof(StyleWindow));
            CommandManager.RegisterClassCommandBinding(typeof(StyleWindow), new CommandBinding(_restoreCommand, OnRestoreCommand));

            // This must come before the WindowTypeChanged call below, because WPF rejects
            // AllowsTransparency = true on a window that has any other WindowStyle.
            this.WindowStyle = WindowStyle.None;
            // Applies the transparency for Normal by hand, since the dependency property callback
            // does not run for its unchanged default.
            WindowTypeChanged(this, new DependencyPropertyChangedEventArgs(WindowTypeProperty, null, WindowTypes.Normal));
            // These minimums are also fed into the tracking size in WmGetMinMaxInfo, so native
            // edge dragging obeys them too.
            this.MinHeight = 120;
            this.MinWidth = 280;
            SourceInitialized += StyleWindow_SourceInitialized;
        }

        void StyleWindow_SourceInitialized(object sender, EventArgs e) {
            HwndSource source = HwndSource.FromHwnd(Handle);
            if (source != null) {
                // The hook sees every message of this window; only WM_GETMINMAXINFO is acted on,
                // in WindowProc.
                source.AddHook(WindowProc);
            }

            // For resizable non-transparent windows, every style bit is cleared, including the
            // native sizing frame and caption, so only the template draws the chrome.
            if (ResizeMode.IsIn(ResizeMode.CanResize, ResizeMode.CanResizeWithGrip) &&
                WindowType.IsIn(WindowTypes.NormalNonTransparent, WindowTypes.PaletteNonTransparent, WindowTypes.ModalNonTransparent)) {
                User32.SetWindowLong(Handle, GWL_STYLE, 0);
            }

            // Set last, so a WindowType set in a ShowDialog variant before this point still
            // changes transparency.
            _isSourceWindowInitialized = true;
        }


        #region Can we have a Desktop Space ? code

        /// <summary>
        /// Marks only WM_GETMINMAXINFO as handled; every other message goes on to the default
        /// processing with handled left false.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) {
            switch (msg) {
                case WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Example: a monitor at (1920,0)-(3840,1080) with a 40-pixel taskbar at the bottom has a
        /// work area of (1920,0)-(3840,1040). That gives a maximized position of (0,0), relative to
        /// the monitor, and a size of 1920x1040. With a 60-pixel taskbar on the left instead, the
        /// position becomes (60,0).
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam) {
            User32.MINMAXINFO mmi = (User32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(User32.MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            IntPtr currentScreen = User32.MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            // If no monitor is found, the structure the system proposed is written back unchanged.
            if (currentScreen != IntPtr.Zero) {
                User32.MONITORINFO monitorInfo = new User32.MONITORINFO();
                User32.GetMonitorInfo(currentScreen, monitorInfo);

                User32.RECT rcWorkArea = monitorInfo.rcWork;
                User32.RECT rcMonitorArea = monitorInfo.rcMonitor;
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);

                // Raises the minimum tracking size to MinWidth and MinHeight, with fractions
                // dropped. If the system proposes 136 wide, the default MinWidth of 280 wins.
                mmi.ptMinTrackSize.x = Math.Max((int)MinWidth, mmi.ptMinTrackSize.x);
                mmi.ptMinTrackSize.y = Math.Max((int)MinHeight, mmi.ptMinTrackSize.y);
            }

            // Copies the edited structure back into the system's buffer, since it was changed on a
            // copy.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        #endregion

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // Every template part is optional: a missing or mistyped part is simply left unwired.
            Thumb titleBarThumb = Template.FindName("PART_TitleBarThumb", this) as Thumb;
            if (titleBarThumb != null) {
                titleBarThumb.DragDelta += StyleWindow_DragDelta;
                titleBarThumb.MouseDoubleClick += StyleWindow_MouseDoubleClick;
            }

            AddCommandToButton("PART_MinimizeButton", MinimizeCommand);
            AddCommandToButton("PART_MaximizeButton", MaximizeCommand);
            AddCommandToButton("PART_RestoreButton", RestoreCommand);
            AddCommandToButton("PART_CloseButton", CloseCommand);
            AddCommandToButton("PART_DockButton", DockCommand);
            AddCommandToButton("PART_UndockButton", UndockCommand);

            AddMouseDownEventHandlerToUIElement("PART_SizeNorthLine", (s, e) => DragSize(SizeDirection.North));
            AddMouseDownEventHandlerToUIElement("PART_SizeSouthLine", (s, e) => DragSize(SizeDirection.South));
            AddMouseDownEventHandlerToUIElement("PART_SizeEastLine", (s, e) => DragSize(SizeDirection.East));
            AddMouseDownEventHandlerToUIElement("PART_SizeWestLine", (s, e) => DragSize(SizeDirection.West));
            AddMouseDownEventHandlerToUIElement("PART_SizeNorthEastLine", (s, e) => DragSize(SizeDirection.NorthEast));
            AddMouseDownEventHandlerToUIElement("PART_SizeNorthWestLine", (s, e) => DragSize(SizeDirection.NorthWest));
            AddMouseDownEventHandlerToUIElement("PART_SizeSouthEastLine", (s, e) => DragSize(SizeDirection.SouthEast));
            AddMouseDownEventHandlerToUIElement("PART_SizeSouthWestLine", (s, e) => DragSize(SizeDirection.SouthWest));

            // The window grows by the 20-unit shadow once its template is applied; for example,
            // 400x300 becomes 420x320.
            Width += ControlTemplateOuterShadowSize;
            Height += ControlTemplateOuterShadowSize;
        }

        private void AddMouseDownEventHandlerToUIElement(string uiElementName, MouseButtonEventHandler action) {
            UIElement uiElement = Template.FindName(uiElementName, this) as UIElement;
            if (uiElement != null) {
                // Added without handledEventsToo, so an edge element that marks MouseDown as
                // handled itself will never start a resize.
                uiElement.AddHandler(MouseDownEvent, action);
            }
        }

        private void AddCommandToButton(string buttonName, ICommand command) {
            AddCommandToButton(buttonName, command, null);
        }

        private void AddCommandToButton(string buttonName, ICommand command, object parameter) {
            Button button = Template.FindName(buttonName, this) as Button;
            if (button != null) {
                button.Command = command;
                // A null parameter leaves any CommandParameter set in the template untouched.
                if (parameter != null) {
                    button.CommandParameter = parameter;
                }
            }
        }

        /// <summary>
        /// This hides Window.ShowDialog, so a call made through a Window-typed reference skips
        /// setting Modal and disabling the owner.
        /// </summary>
        public new bool? ShowDialog() {
            // This must be set before base.ShowDialog creates the native window; after that,
            // WindowTypeChanged no longer changes transparency.
            WindowType = WindowTypes.Modal;
            if (Owner != null) {
                Owner.IsEnabled = false;
            }

            return base.ShowDialog();
        }

        public bool? ShowDialogNonTransparent() {
            WindowType = WindowTypes.ModalNonTransparent;
            if (Owner != null) {
                Owner.IsEnabled = false;
            }

            return base.ShowDialog();
        }

        public bool? ShowDialogWithStandardChrome() {
            WindowType = WindowTypes.ModalWithStandardChrome;
            if (Owner != null) {
                Owner.IsEnabled = false;
            }

            return base.ShowDialog();
        }

        private void DragSize(SizeDirection sizeDirection) {
            // Resizing starts only while the left button is still down, the window is enabled and
            // it is not maximized or minimized.
            if (Mouse.LeftButton == MouseButtonState.Pressed && IsEnabled && WindowState == WindowState.Normal) {
                // SendMessage returns only after the system sizing loop started by this command
                // ends; the left-button-up message is sent after that.
                User32.SendMessage(Handle, WM_SYSCOMMAND, (IntPtr)(SC_SIZE + (int)sizeDirection), IntPtr.Zero);
                User32.SendMessage(Handle, WM_LBUTTONUP, IntPtr.Zero, IntPtr.Zero);
            }
        }

        protected override void OnClosed(EventArgs e) {
            // Re-enables the owner for every type except the two Normal ones, which includes
            // PaletteNonTransparent even though no method here disables the owner for it.
            if (!WindowType.IsIn(WindowTypes.Normal, WindowTypes.NormalNonTransparent) && Owner != null) {
                Owner.IsEnabled = true;
            }
            base.OnClosed(e);
        }

        private void StyleWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // Double-clicking the title bar toggles maximize only for the Normal types with a
            // resizable ResizeMode; modal and palette windows ignore it.
            if (WindowType.IsIn(WindowTypes.Normal, WindowTypes.NormalNonTransparent)) {
                if (ResizeMode.IsIn(ResizeMode.CanResize, ResizeMode.CanResizeWithGrip)) {
                    if (WindowState == WindowState.Normal) {
                        WindowState = WindowState.Maximized;
                    } else {
                        WindowState = WindowState.Normal;
                    }
                }
            }
        }

        private void StyleWindow_DragDelta(object sender, DragDeltaEventArgs e) {
            if (AllowDragging) {
                // Moves the window by the thumb's drag offsets; when AllowDragging is false the
                // title bar stays fixed.
                Left += e.HorizontalChange;
                Top += e.VerticalChange;
            }
        }

        #region command handlers

        private static void OnCloseCommand(object sender, ExecutedRoutedEventArgs e) {
            // As a class binding, the sender is the StyleWindow that the command routed to from
            // its template button; the null check covers other senders.
            StyleWindow win = sender as StyleWindow;
            if (win != null) {
                win.Close();
            }
        }
        private static void OnMinimizeCommand(object sender, ExecutedRoutedEventArgs e) {
            StyleWindow win = sender as StyleWindow;
            if (win != null) {
                win.WindowState = WindowState.Minimized;
            }
        }
        private static void OnMaximizeCommand(object sender, ExecutedRoutedEventArgs e) {
            StyleWindow win = sender as StyleWindow;
            if (win != null) {
                win.WindowState = WindowState.Maximized;
            }
        }
        private static void OnRestoreCommand(object sender, ExecutedRoutedEventArgs e) {
            StyleWindow win = sender as StyleWindow;
            if (win != null) {
                win.WindowState = WindowState.Normal;
            }
        }
        #endregion //command handlers
    }
}
