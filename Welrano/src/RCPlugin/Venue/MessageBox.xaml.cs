using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using Framework;
using PelvaNia.Framework;
using Welrano.PluginFramework;

namespace Welrano.RCPlugin.Venue
{
    public partial class MessageBox : DialogTask
    {
        /// <summary>
        /// CancelButtonDirection represents the postion of the Cancel button.
        /// <para>If the CancelButtonDirection as "Left", the cancel button will be layout on the left of the OK button.</para>
        /// <para>If the CancelButtonDirection as "Right", the cancel button will be layout on the right of the OK button.</para>
        /// <para>If the CancelButtonDirection as "default", the cancel button will be layout on the default position.</para>
        /// </summary>
        public enum CancelButtonDirection
        {
            Default,
            Left,
            Right
        }

        /// <summary>
        /// Show's parameter list, with a leading title parameter, used to marshal a call onto the
        /// dispatcher.
        /// </summary>
        private delegate bool MessageBoxDelegate(string title, bool showCancel, string okBtnText, string cancelBtnText, bool showLogo, bool showOption, bool showCheckBox, string checkBoxText, params string[] msgTexts);
        private delegate bool MessageBoxExDelegate(string title, bool showCancel, string okBtnText, string cancelBtnText, CancelButtonDirection cancelBtnDirection, bool isCancelButtonAsDefault, bool isCancelButtonAsCancel, bool showLogo, bool showOption, bool showCheckBox, string checkBoxText, params string[] msgTexts);

        /// <summary>
        /// Maps a hyperlink's Name to a custom click handler; links with no entry open their
        /// address in a browser.
        /// </summary>
        private static readonly Dictionary<string, RoutedEventHandler> HyperLinkEventMap = new Dictionary<string, RoutedEventHandler>();

        public string msgAbstractText
        {
            set
            {
                // An empty value sets the text but leaves the abstract hidden, as the constructor
                // left it.
                if (!string.IsNullOrEmpty(value))
                {
                    _msgAbstract.Visibility = Visibility.Visible;
                }
                _msgAbstract.Text = value;
            }
        }

        protected TextBlock MsgArea
        {
            get { return _message; }
        }


        public MessageBox()
        {
            InitializeComponent();

            // Localised resources are merged before the controls are hidden, so the set text is
            // ready when shown.
            DoLocalization();
            _msgAbstract.Visibility = Visibility.Collapsed;

            _CheckBox.Visibility = Visibility.Collapsed;
            _OptionsButton.Visibility = Visibility.Collapsed;
            _QFlixLogo.Visibility = Visibility.Collapsed;
        }

        private void DoLocalization()
        {
            // English is the built-in text; any other language merges a Text_<language>.xaml
            // dictionary from this assembly.
            if (StringComparer.CurrentCultureIgnoreCase.Compare("ENU", System.Windows.Application.Current.Resources["Language"]) != 0)
            {
                string resourceLocation = String.Format("/{0};component/Resources/Text_{1}.xaml",
                                                        GetType().Assembly.GetName().Name,
                                                        System.Windows.Application.Current.Resources["Language"]);
                // A missing or bad language dictionary is logged and the dialog falls back to the
                // built-in text.
                try
                {
                    Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(resourceLocation, UriKind.Relative)) as ResourceDictionary);
                }
                catch (Exception e)
                {
                    UTrace.TraceOut.Error("Failed to load Plugin language({0}) resource: \"{1}\"",PluginMgr.Current.Language,resourceLocation);
                    UTrace.TraceOut.Error(e);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Hidden first so the dialog vanishes at once while the end command runs.
            this.Visibility = Visibility.Hidden;
            // Cancel gives result 0 and OK result 1; ShowMessageBox treats only 1 as true.
            EndDialogCommand.Execute(0, this);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            EndDialogCommand.Execute(1, this);
        }

        private void optionsButton_Click(object sender, RoutedEventArgs e)
        {
            PluginCommands.TutorialCommand.Execute(null, Application.Current.MainWindow);
        }


        #region Properties and methods

        /// <summary>
        /// This property set the message box title.
        /// </summary>
        private string Title
        {
            set { base.Title = value; }
        }

        /// <summary>
        /// This property set the OK button text when the message box show.
        /// </summary>
        private string OkButtonText
        {
            set { _OKButton.Content = value; }
        }

        /// <summary>
        ///  This property set the Cancel button text when the message box show.
        /// </summary>
        private string CancelButtonText
        {
            set { _CancelButton.Content = value; }
        }

        private bool ShowMessageBox(bool setCancelButton)
        {
            if (setCancelButton)
            {
                SetButtonBehaviors();
            }

            // Any result other than 1, including closing via a link, gives false.
            int res = this.ShowDialog();
            if (res != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Escape maps to Cancel when it is visible, otherwise to OK, so Escape always closes the
        /// box.
        /// </summary>
        private void SetButtonBehaviors()
        {
            if (_CancelButton.Visibility == Visibility.Visible)
            {
                _CancelButton.IsCancel = true;
            }
            else if (_OKButton.Visibility == Visibility.Visible)
            {
                _OKButton.IsCancel = true;
                _OKButton.Focus();
            }
        }

        /// <summary>
        /// This property set the cancel button or OK button as the default button.
        /// </summary>
        /// <param name="isCancelButton">if set to <c>true</c>[Set the cancel button as the default button]; else <c>false</false> [Set the OK button as the default button].</param>
        private void SetDefaultButton(bool isCancelButton)
        {
            if (isCancelButton)
            {
                _CancelButton.IsDefault = true;
                _OKButton.IsDefault = false;
                _CancelButton.Focus();
            }
            else
            {
                _OKButton.IsDefault = true;
                _CancelButton.IsDefault = false;
                _OKButton.Focus();
            }
        }

        /// <summary>
        /// This property set the cancel button or OK button as the Cancel button.
        /// </summary>
        /// <param name="isCancelButton">if set to <c>true</c>[Set the cancel button as the cancel button]; else <c>false</false> [Set the OK button as the cancel button].</param>
        private void SetCancelButton(bool isCancelButton)
        {
            if (isCancelButton)
            {
                _CancelButton.IsCancel = true;
                _OKButton.IsCancel = false;
            }
            else
            {
                _OKButton.IsCancel = true;
                _CancelButton.IsCancel = false;
            }
        }

        /// <summary>
        /// This property set the cancel button can be see by the user.
        /// </summary>
        private bool ShowCancelButton
        {
            set { _CancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }


        /// <summary>
        /// This property set the Show CheckBox can be see by the user.
        /// </summary>
        private bool ShowCheckBox
        {
            set { _CheckBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// This property set the Show Logo can be see by the user.
        /// </summary>
        private bool ShowLogo
        {
            set
            {
                _QFlixLogo.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This property set the Show Options Button can be see by the user.
        /// </summary>
        private bool ShowOptionsButton
        {
            set
            {
                _OptionsButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This property set the CheckBox text when the message box show.
        /// </summary>
        private string CheckBoxText
        {
            set { _CheckBox.Content = value; }
        }

        private bool isChecked
        {
            // Only valid while the checkbox is two-state; a null IsChecked would throw on Value.
            get { return _CheckBox.IsChecked.Value; }
            set { _CheckBox.IsChecked = value; }
        }

        private void OnNavigate(object sender, RoutedEventArgs args)
        {
            // Result 0 reports the dialog as not confirmed when a link closes it.
            this.DialogResult = 0;
            this.Close();
            Hyperlink link = sender as Hyperlink;
            string address = link.NavigateUri.AbsoluteUri;
            // The address opens with the shell's default handler for the scheme.
            System.Diagnostics.Process.Start(address);
        }

        private void SetMessages(params string[] strs)
        {
            // A null array leaves the default message block untouched; a non-null one hides it,
            // even when empty.
            if (strs == null)
            {
                return;
            }
            _message.Visibility = Visibility.Collapsed;
            for (int i = 0; i < strs.Length; i++)
            {
                // Empty entries are skipped and add no block.
                if (!string.IsNullOrEmpty(strs[i]))
                {
                    // Doubled braces survive string.Format as the literal markup extension braces.
                    string textContent = "<TextBlock xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
                        "Style='{{DynamicResource TextBlockStyle}}'><TextBlock.Inlines>{0}</TextBlock.Inlines></TextBlock>";
                    // Plain text is wrapped in Run elements so the string is valid inline XAML.
                    string wrapped = TextFormatter.WrapInlines(strs[i]);
                    textContent = string.Format(textContent, wrapped);
                    StringReader stringReader = new StringReader(textContent);
                    XmlReader xmlReader = XmlReader.Create(stringReader);
                    // Malformed markup in a message string makes this load throw to the caller.
                    TextBlock textBlock = (TextBlock)XamlReader.Load(xmlReader);

                    foreach (Inline inline in textBlock.Inlines)
                    {
                        // Reset for each inline, so the null-coalescing below always attaches a
                        // new handler.
                        RoutedEventHandler clickHandler = null;
                        Hyperlink link = inline as Hyperlink;
                        if (link != null)
                        {
                            if (!string.IsNullOrEmpty(link.Name) && HyperLinkEventMap.ContainsKey((link).Name))
                            {
                                link.Click += clickHandler ?? (clickHandler = (sender, args) =>
                                                         {
                                                             // The handler is looked up by name at click time, so
                                                             // the map entry must still exist then.
                                                             HyperLinkEventMap[((Hyperlink) inline).Name].Invoke(this, args);
                                                         });
                            }
                            else
                            {
                                link.Click += OnNavigate;
                            }
                        }
                    }
                    // Each message is its own TextBlock, stacked in the order given.
                    _msgContentArea.Children.Add(textBlock);
                }
            }
        }

        /// <summary>
        /// Show the dialog with given title and text message.
        /// <para>There is a only OK button should click to close the dialog.</para>
        /// </summary>
        /// <param name="title">The title string.</param>
        /// <param name="okBtnText">The OK button text.</param>
        /// <param name="msgTexts">The message texts.</param>
        /// <returns>output: true if OK is pressed, false if Cancel is pressed.</returns>
        public static bool ShowEx(string title, string okBtnText, params string[] msgTexts)
        {
            Boolean showCancel = false;
            string cancelBtnText = "";
            Boolean showLogo = false;
            Boolean showOption = false;
            Boolean showCheckBox = false;
            string checkBoxText = "";
            // On the application's UI thread Show runs directly; any other thread marshals to it.
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                return Show(title, showCancel, okBtnText, cancelBtnText, showLogo,
                            showOption, showCheckBox, checkBoxText, msgTexts);
            }

            // Title goes separately; these follow it in Show's parameter order.
            object[] arguments = new object[] 
            { 
                showCancel, okBtnText, cancelBtnText, showLogo, showOption, showCheckBox, checkBoxText, msgTexts
            };
            // SystemIdle delays the call until the dispatcher has nothing else queued.
            object res = System.Windows.Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.SystemIdle, new MessageBoxDelegate(Show), title, arguments);
            return Convert.ToBoolean(res);
        }

        /// <summary>
        /// Show the dialog with given title and text message.
        /// <para>Plugin code can set the Cancel button visible or not.</para>
        /// <para>If you set the value <c>showCancel</c> as <c>false</false>, you must set the <c>cancelBtnText</c> null.</para>
        /// </summary>
        /// <param name="title">The title string.</param>
        /// <param name="showCancel">if set to <c>true</c>[show cancel button in the dialog]; else <c>false</false> [don't show the cancel button in the dialog].</param>
        /// <param name="okBtnText">The OK button text.</param>
        /// <param name="cancelBtnText">The Cancel button text.</param>
        /// <param name="msgTexts">The text messages.</param>
        /// <returns>output: true if OK is pressed, false if Cancel is pressed.</returns>
        public static bool ShowEx(string title, bool showCancel, string okBtnText, string cancelBtnText, params string[] msgTexts)
        {
            Boolean showLogo = false;
            Boolean showOption = false;
            Boolean showCheckBox = false;
            string checkBoxText = "";
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                return Show(title, showCancel, okBtnText, cancelBtnText, showLogo, 
                            showOption, showCheckBox, checkBoxText, msgTexts);
            }

            object[] arguments = new object[] 
            { 
                showCancel, okBtnText, cancelBtnText, showLogo, showOption, showCheckBox, checkBoxText, msgTexts
            };
            object res = System.Windows.Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.SystemIdle, new MessageBoxDelegate(Show), title, arguments);
            return Convert.ToBoolean(res);
        }

        /// <summary>
        /// Show the dialog with given title and text message.
        /// <para>Plugin code can set the Cancel button visible or not.</para>
        /// <para>Plugin code can set the Cancel button as the Default button (focus state) or not.</para>
        /// <para>Plugin code can set the Cancel button respond the Escape key or not.</para>
        /// <para>Plugin code can set the Cancel button left or right flow with the OK button.</para>
        /// </summary>
        /// <param name="title">The title string.</param>
        /// <param name="cancelBtnDirection">The cancel button direction.</param>
        /// <param name="isCancelButtonAsDefault">if set to <c>true</c>[set cancel button as default]; else <c>false</false> [don't set cancel button as default].</param>
        /// <param name="isCancelButtonAsCancel">if set to <c>true</c>[set cancel button as cancel]; else <c>false</false> [don't set cancel button as cancel].</param>
        /// <param name="showCancel">if set to <c>true</c>[show cancel button]; else <c>false</false> [don't show cancel button].</param>
        /// <param name="okBtnText">The OK button text.</param>
        /// <param name="cancelBtnText">The cancel button text.</param>
        /// <param name="msgTexts">The message texts.</param>
        /// <example>e.g.: MessageBoxExt.ShowEx("Reset To Factory Default", MessageBoxExt.CancelButtonDirection.Left, true, true, true, FeatureName.OK, FeatureName.Cancel, GetText(Strings.confirmReset));</example>
        /// <returns>output: true if OK is pressed, false if Cancel is pressed.</returns>
        public static bool ShowEx(string title, CancelButtonDirection cancelBtnDirection, bool isCancelButtonAsDefault, bool isCancelButtonAsCancel, bool showCancel, string okBtnText, string cancelBtnText, params string[] msgTexts)
        {
            Boolean showLogo = false;
            Boolean showOption = false;
            Boolean showCheckBox = false;
            string checkBoxText = "";
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                // Only this overload uses the Show that handles button direction, default and
                // cancel flags.
                return Show(title, showCancel, okBtnText, cancelBtnText, cancelBtnDirection, isCancelButtonAsDefault, 
                            isCancelButtonAsCancel, showLogo, showOption, showCheckBox, checkBoxText, msgTexts);
            }

            // This array and the delegate built below have the longer Show's shape.
            object[] arguments = new object[] 
            { 
                showCancel, okBtnText, cancelBtnText, cancelBtnDirection, isCancelButtonAsDefault, isCancelButtonAsCancel, showLogo, showOption, showCheckBox, checkBoxText, msgTexts
            };
            object res = System.Windows.Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.SystemIdle, new MessageBoxExDelegate(Show), title, arguments);
            return Convert.ToBoolean(res);
        }

        /// <summary>
        /// Show the dialog with given title and text message.
        /// <para>Plugin code can set the Cancel button visible or not.</para>
        /// <para>Plugin code can show the Logo on the dialog.</para>
        /// </summary>
        /// <param name="title">The title string.</param>
        /// <param name="showCancel">if set to <c>true</c>[show cancel button]; else <c>false</false> [don't show cancel button].</param>
        /// <param name="okBtnText">The OK button text.</param>
        /// <param name="cancelBtnText">The cancel button text.</param>
        /// <param name="showLogo">if set to <c>true</c>[show logo]; else <c>false</false> [don't show logo].</param>
        /// <param name="msgTexts">The message texts.</param>
        /// <returns></returns>
        public static bool ShowEx(string title, bool showCancel, string okBtnText, string cancelBtnText, bool showLogo, params string[] msgTexts)
        {
            Boolean showOption = false;
            Boolean showCheckBox = false;
            string checkBoxText = "";
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                return Show(title, showCancel, okBtnText, cancelBtnText, showLogo,
                            showOption, showCheckBox, checkBoxText, msgTexts);
            }

            object[] arguments = new object[] 
            { 
                showCancel, okBtnText, cancelBtnText, showLogo, showOption, showCheckBox, checkBoxText, msgTexts
            };
            object res = System.Windows.Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.SystemIdle, new MessageBoxDelegate(Show), title, arguments);
            return Convert.ToBoolean(res);
        }

        /// <summary>
        /// Show the dialog with given title and text message.
        /// <para>Plugin code can set the Cancel button visible or not.</para>
        /// <para>Plugin code can show the Logo on the dialog.</para>
        /// <para>Plugin code can show the Options button on the dialog.</para>
        /// </summary>
        /// <param name="title">The title string.</param>
        /// <param name="showCancel">if set to <c>true</c>[show cancel button]; else <c>false</false> [don't show cancel button].</param>
        /// <param name="okBtnText">The OK button text.</param>
        /// <param name="cancelBtnText">The cancel button text.</param>
        /// <param name="showLogo">if set to <c>true</c>[show logo]; else <c>false</false> [don't show logo].</param>
        /// <param name="showOption">if set to <c>true</c>[show options button]; else <c>false</false> [don't show options button].</param>
        /// <param name="msgTexts">The message texts.</param>
        /// <returns></returns>
        public static bool ShowEx(string title, bool showCancel, string okBtnText, string cancelBtnText, bool showLogo, bool showOption, params string[] msgTexts)
        {
            Boolean showCheckBox = false;
            string checkBoxText = "";
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                return Show(title, showCancel, okBtnText, cancelBtnText, showLogo,
                            showOption, showCheckBox, checkBoxText, msgTexts);
            }

            object[] arguments = new object[] 
            { 
                showCancel, okBtnText, cancelBtnText, showLogo, showOption, showCheckBox, checkBoxText, msgTexts
            };
            object res = System.Windows.Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.SystemIdle, new MessageBoxDelegate(Show), title, arguments);
            return Convert.ToBoolean(res);
        }

        /// <summary>
        /// Show the dialog with given title and text message.
        /// <para>Plugin code can set the Cancel button visible or not.</para>
        /// <para>Plugin code can show the Logo on the dialog.</para>
        /// <para>Plugin code can show the Options button on the dialog.</para>
        /// <para>Plugin code can show the CheckBox on the dialog.</para>
        /// </summary>
        /// <param name="title">The title string.</param>
        /// <param name="showCancel">if set to <c>true</c>[show cancel button]; else <c>false</false> [don't show cancel button].</param>
        /// <param name="okBtnText">The OK button text.</param>
        /// <param name="cancelBtnText">The cancel button text.</param>
        /// <param name="showLogo">if set to <c>true</c>[show logo]; else <c>false</false> [don't show logo].</param>
        /// <param name="showOption">if set to <c>true</c>[show options]; else <c>false</false> [don't show options button].</param>
        /// <param name="showCheckBox">if set to <c>true</c>[show checkbox]; else <c>false</false> [don't show checkbox].</param>
        /// <param name="checkBoxText">The check box text.</param>
        /// <param name="msgTexts">The message texts.</param>
        /// <returns></returns>
        public static bool ShowEx(string title, bool showCancel, string okBtnText, string cancelBtnText, bool showLogo, bool showOption, bool showCheckBox, string checkBoxText, params string[] msgTexts)
        {
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                return Show(title, showCancel, okBtnText, cancelBtnText, showLogo,
                            showOption, showCheckBox, checkBoxText, msgTexts);
            }

            object[] arguments = new object[] 
            { 
                showCancel, okBtnText, cancelBtnText, showLogo, showOption, showCheckBox, checkBoxText, msgTexts
            };
            object res = System.Windows.Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.SystemIdle, new MessageBoxDelegate(Show), title, arguments);
            return Convert.ToBoolean(res);
        }

        public static bool Show(string title, bool showCancel, string okBtnText, string cancelBtnText, bool showLogo, bool showOption, bool showCheckBox, string checkBoxText, params string[] msgTexts)
        {
            MessageBox dlg = new MessageBox();
            dlg.Title = title;
            dlg.SetMessages(msgTexts);
            dlg.OkButtonText = okBtnText;
            dlg.ShowCancelButton = showCancel;
            // Cancel text is applied only when the button is shown; otherwise the markup content
            // stays.
            if (showCancel)
            {
                dlg.CancelButtonText = cancelBtnText;
            }
            dlg.ShowCheckBox = showCheckBox;
            if (showCheckBox)
            {
                dlg.CheckBoxText = checkBoxText;
            }
            dlg.ShowLogo = showLogo;
            dlg.ShowOptionsButton = showOption;

            // With OK alone the row is centred; any other control puts it on the right.
            if (!showCancel && !showOption && !showCheckBox)
            {
                dlg.DialogButtons.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                dlg.DialogButtons.HorizontalAlignment = HorizontalAlignment.Right;
            }
            // True lets SetButtonBehaviors choose which button answers Escape.
            return dlg.ShowMessageBox(true);
        }

        public static bool Show(string title, bool showCancel, string okBtnText, string cancelBtnText,
                                CancelButtonDirection cancelBtnDirection, bool isCancelButtonAsDefault,
                                bool isCancelButtonAsCancel, bool showLogo, bool showOption, bool showCheckBox,
                                string checkBoxText, params string[] msgTexts)
        {
            MessageBox dlg = new MessageBox();
            dlg.Title = title;
            dlg.SetMessages(msgTexts);
            dlg.OkButtonText = okBtnText;
            dlg.ShowCancelButton = showCancel;
            if (showCancel)
            {
                dlg.CancelButtonText = cancelBtnText;
            }
            // Default and cancel roles are set here, so ShowMessageBox gets false to keep them.
            dlg.SetDefaultButton(isCancelButtonAsDefault);
            dlg.SetCancelButton(isCancelButtonAsCancel);
            dlg.ShowCheckBox = showCheckBox;
            if (showCheckBox)
            {
                dlg.CheckBoxText = checkBoxText;
            }
            dlg.ShowLogo = showLogo;
            dlg.ShowOptionsButton = showOption;

            if (!showCancel && !showOption && !showCheckBox)
            {
                dlg.DialogButtons.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                dlg.DialogButtons.HorizontalAlignment = HorizontalAlignment.Right;
            }

            // Right-to-left reverses the row so Cancel sits left of OK; Default keeps the markup
            // order.
            if (cancelBtnDirection == CancelButtonDirection.Left)
            {
                dlg.DialogButtons.FlowDirection = FlowDirection.RightToLeft;
            }
            else if (cancelBtnDirection == CancelButtonDirection.Right)
            {
                dlg.DialogButtons.FlowDirection = FlowDirection.LeftToRight;
            }

            return dlg.ShowMessageBox(false);
        }

        #endregion
    }
}
