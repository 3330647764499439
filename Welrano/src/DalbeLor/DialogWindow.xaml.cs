/*
 * A modal WPF message dialog whose text, buttons, check box, logo and options button are set
 * through properties before it is shown. Callers fill it in, then call ShowMessageBox or
 * ShowDialog, which restore the owner window and pick which button Escape triggers. SetMessages
 * turns each string into its own TextBlock by loading XAML markup. Its hyperlinks go either to a
 * handler stored by name in the static HyperLinkEventMap or to a handler that opens the link's
 * address. When the dialog closes with its check box visible, ExecuteCheckEvent subscribers get
 * the dialog so they can read isChecked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Markup;
using System.Xml;
using System.IO;
using System.Windows.Documents;
using System.Security.Permissions;
using PelvaNia.Framework;
using static Framework.UTrace;
using Welrano.PluginFramework;
using Welrano.RCPlugin.Venue;

namespace Welrano.DalbeLor
{
    public partial class DialogWindow : Window, IMessageBoxDialog, ICheckBox
    {
        /// <summary>
        /// Display a message in a dialog.
        /// </summary>
        public string msgAbstractText
        {
            set
            {
                // Only non-empty text makes the abstract visible; null or empty text is still
                // assigned but leaves the visibility as it was.
                if (!String.IsNullOrEmpty(value))
                    _msgAbstract.Visibility = Visibility.Visible;
                _msgAbstract.Text = value;
            }
        }

        /// <summary>
        /// The map is keyed by Hyperlink Name and is static, so an entry applies to every dialog
        /// created afterwards; the handler receives the dialog, not the link, as its sender.
        /// </summary>
        public static Dictionary<string, RoutedEventHandler> HyperLinkEventMap = new Dictionary<string, RoutedEventHandler>();

        protected TextBlock MsgArea
        {
            get { return _message; }
        }

        public delegate void CheckEventHandler(DialogWindow dlg);
        private event CheckEventHandler checkEvent = null;

        public DialogWindow()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the language dictionary is merged into resources
            // the window has already loaded.
            DoLocalization();
        }

        private void DoLocalization()
        {
            // "ENU" in any letter case needs no extra dictionary; for a language such as "DEU" the
            // path becomes "/<assembly name>;component/Resources/Text_DEU.xaml".
            if (String.Compare("ENU", (String)Application.Current.Resources["Language"], StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                string localizeResource = String.Format(
                    "/{0};component/Resources/Text_{1}.xaml",
                    GetType().Assembly.GetName().Name, 
                    Application.Current.Resources["Language"] );

                try
                {
                    Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(localizeResource, UriKind.Relative)) as ResourceDictionary);
                }
                catch (Exception x)
                {
                    // A load failure is only logged, so the dialog still opens with its default
                    // text.
                    TraceOut.Error("Failed to load Plugin language({0}) resource: \"{1}\"", PluginMgr.Current.Language, localizeResource);
                    TraceOut.Error(x);
                }
            }
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards Help to the owner window, passing the sender as the command parameter.
            ApplicationCommands.Help.Execute(sender, Owner);
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            // Setting DialogResult ends the modal loop, and ShowDialog returns this value.
            this.DialogResult = false;
        }

        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            this.DialogResult = true;
        }

        private void optionsButton_Click(object sender, RoutedEventArgs e)
        {
            // Runs the tutorial command against the current task UI and does nothing if there is
            // none.
            TaskUI currentTaskUI = MMTaskUI.GetTaskUI();

            if (currentTaskUI != null)
                PluginCommands.TutorialCommand.Execute(null, currentTaskUI);
        }

        #region IMessageBox 成员

        /// <summary>
        /// Each call adds one more button docked right in the button panel. Nothing closes the
        /// dialog by itself, so the click handler must set DialogResult or close it if that is
        /// wanted.
        /// </summary>
        public void AddButton(string buttonText, RoutedEventHandler clickEvent)
        {
            Button extButton = new Button();
            extButton.Content = buttonText;
            extButton.Click += clickEvent;
            extButton.Margin = new Thickness(4, 0, 4, 0);
            extButton.MinHeight = 22;
            extButton.MinWidth = 82;
            extButton.SetValue(DockPanel.DockProperty, Dock.Right);
            extButton.HorizontalAlignment = HorizontalAlignment.Right;
            extButton.VerticalAlignment = VerticalAlignment.Center;
            extButton.Padding = new Thickness(2, 2, 2, 2);
            buttons.Children.Add(extButton);
        }

        public string Title
        {
            set
            {
                // The property is write-only here and just passes the value to the window's own
                // title.
                base.Title = value;
            }
        }

        #region messageText
        public string MessageText
        {
            set
            {
                _message.Text = value;
            }
        }

        public string[] messageTexts
        {
            set
            {
                // item[0] goes with _message
                _message.Text = value[0];

                // Make a new _message with properties copied from _message to add to _msgContentArea
                for (int i = 1; i < value.Length; i++)
                {
                    // Each extra string gets its own wrapping TextBlock with the main message's
                    // font and margin. A second assignment appends more blocks rather than
                    // replacing them.
                    TextBlock tb = new TextBlock();
                    tb.TextWrapping = TextWrapping.Wrap;
                    tb.FontFamily = _message.FontFamily;
                    tb.FontSize = _message.FontSize;
                    tb.Text = value[i];
                    tb.Margin = _message.Margin;
                    _msgContentArea.Children.Add(tb);
                }
            }
        }

        public string OkButtonText
        {
            set
            {
                _OKButton.Content = value;
            }
        }

        public string CancelButtonText
        {
            set
            {
                _CancelButton.Content = value;
            }
        }
        #endregion

        public bool ShowMessageBox()
        {
            // A false or null result, such as closing from the title bar, both give false.
            if (ShowDialog() == true)
                return true;

            return false;
        }

        /// <summary>
        /// Because this hides the base method, the owner preparation runs only when called through
        /// a DialogWindow reference.
        /// </summary>
        new public bool? ShowDialog()
        {
            if (Owner != null)
            {
                if (!Owner.IsActive)
                    Owner.Activate();

                if (Owner.WindowState == WindowState.Minimized)
                    Owner.WindowState = WindowState.Normal;

                // Button behaviour is set only when an owner is present.
                SetButtonBehaviors();
            }
            return base.ShowDialog();
        }

        private void SetButtonBehaviors()
        {
            // Escape is bound to Cancel when it is visible, otherwise to OK, so a single-button
            // dialog still answers Escape.
            if (_CancelButton.Visibility == Visibility.Visible)
            {
                this._CancelButton.IsCancel = true;
                return;
            }

            if (_OKButton.Visibility == Visibility.Visible)
            {
                this._OKButton.IsCancel = true;
            }
        }

        public bool ShowCancelButton
        {
            set
            {
                _CancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool ShowCheckBox
        {
            set
            {
                _CheckBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool ShowLogo
        {
            set
            {
                _QFlixLogo.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool ShowOptionsButton
        {
            set
            {
                _OptionsButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        #region ICheckBox 成员

        public string CheckBoxText
        {
            set
            {
                _CheckBox.Content = value;
            }
        }

        public bool isChecked
        {
            get
            {
                // Reading .Value requires the check box not to be in the indeterminate (null)
                // state.
                return _CheckBox.IsChecked.Value;
            }
            set
            {
                _CheckBox.IsChecked = value;
            }
        }

        private void OnNavigate(object sender, RoutedEventArgs args)
        {
            // The dialog closes with a false result before the link's absolute address is handed
            // to Process.Start.
            DialogResult = false;
            Close();

            string url = (sender as Hyperlink).NavigateUri.AbsoluteUri;
            Process.Start(url);
        }

        public void SetMessages(params string[] strs)
        {
            if (strs == null)
                return;

            // Hidden keeps the original message's layout space while the new blocks are added
            // below it.
            _message.Visibility = Visibility.Hidden;

            for (int i = 0; i < strs.Length; i++)
            {
                // Null or empty entries are skipped, and each remaining string becomes its own
                // TextBlock.
                if (!String.IsNullOrEmpty(strs[i]))
                {
// Xaml string passed to XmlReader.Create to comply with Microsoft XamlReader::Load security checks
string xamlTextBlock = @"<TextBlock xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Style='{{DynamicResource TextBlockStyle}}'><TextBlock.Inlines>{0}</TextBlock.Inlines></TextBlock>";
                    // The doubled braces in the template escape string.Format, so {DynamicResource
                    // ...} survives; for output "X" the result is
                    // "...<TextBlock.Inlines>X</TextBlock.Inlines>...".
                    string fmts = TextFormatter.WrapInlines(strs[i]);
                    xamlTextBlock = string.Format(xamlTextBlock, fmts);

                    StringReader stringReader = new StringReader(xamlTextBlock);

                    XmlReader xmlReader = XmlReader.Create(stringReader);
                    // Markup that fails to parse throws from here, because nothing in this method
                    // catches it.
                    TextBlock newTb = (TextBlock)System.Windows.Markup.XamlReader.Load(xmlReader);

                    // Only top-level inlines are examined, so hyperlinks nested inside other
                    // inlines get no handler here.
                    foreach (Inline inline in newTb.Inlines)
                    {
                        Hyperlink link = inline as Hyperlink;
                        if (link != null)
                        {
                            if (!String.IsNullOrEmpty(link.Name) && HyperLinkEventMap.ContainsKey(link.Name))
                            {
                                // The map is read when the link is clicked, so it uses whatever
                                // handler is stored under that name at that moment.
                                link.Click +=
                                    (sender, args) => HyperLinkEventMap[link.Name](this, args);
                            }
                            else
                            {
                                link.Click += OnNavigate;
                            }
                        }
                    }
                    _msgContentArea.Children.Add(newTb);
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // The callback fires only for a visible check box, before the base class finishes
            // closing, so handlers can still read isChecked.
            if (_CheckBox.Visibility == Visibility.Visible)
            {
                if (checkEvent != null)
                    checkEvent(this);
            }
            base.OnClosed(e);
        }

        public event CheckEventHandler ExecuteCheckEvent
        {
            // Synchronized locks on the dialog instance while a handler is added or removed.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                checkEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                checkEvent -= value;
            }
        }

        #endregion

    }
}
