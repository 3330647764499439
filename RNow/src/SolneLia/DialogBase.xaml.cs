namespace SolneLia
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Framework;
    using static Framework.UTrace;
    using Microsoft.VisualBasic;
    using Welrano.PluginFramework;

    public partial class DialogBase : Window,IMessageBoxDialog

    {
        /// <summary>
        /// constructor
        /// </summary>
        public DialogBase()
        {
            InitializeComponent();

            // locales other than en_us load string resources
            if (Application.Current != null && StringComparer.CurrentCultureIgnoreCase.Compare("ENU", Application.Current.Resources["Language"]) != 0)
            {
                // The pack URI names the assembly by its short name and picks Text_<Language>.xaml,
                // so a language code with no matching resource file throws here and lands in the
                // catch below.
                string uriString = String.Format(System.Globalization.CultureInfo.CurrentCulture,"/{0};component/Resources/Text_{1}.xaml",
                        this.GetType().Assembly.GetName().Name,
                    Application.Current.Resources["Language"]);
                // A missing or bad resource must not stop the dialog from opening; it falls back
                // to the English text in the XAML.
                try
                {
                    this.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(uriString, UriKind.Relative)) as ResourceDictionary);
                }
                catch (Exception exc)
                {
                    // This logs the plugin manager's language, which may differ from the
                    // application resource used to build the URI.
                    TraceOut.Error("Failed to load Plugin language({0}) resource: \"{1}\"",new object[]{PluginMgr.Current.Language,uriString});
                    TraceOut.Error(exc);
                    // continue w/o resource
                }
            }
        }

        #region EventHandlers

        /// <summary>
        /// Cancel button clicked event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Hiding before setting DialogResult keeps the window from showing while ShowDialog
            // returns.
            this.Visibility = Visibility.Collapsed;
            this.DialogResult = false;
        }

        /// <summary>
        /// accept button clicked event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            this.DialogResult = true;
        }

        #endregion EventHandlers

        #region Properties

        /// <summary>
        /// set abstract text of message
        /// </summary>
        public string msgAbstractText
        {
            set
            {
                // Null or empty text leaves the bold summary line as it was, so it stays collapsed
                // unless text was set before.
                if (!String.IsNullOrEmpty(value))
                {
                    this._msgAbstract.Visibility = Visibility.Visible;
                }
                this._msgAbstract.Text = value;
            }
        }

        /// <summary>
        /// set Title.
        /// </summary>
        public string title
        {
            set
            {
                this.Title = value;
            }
        }

        /// <summary>
        /// set message text.
        /// </summary>
        public string messageText
        {
            set
            {
                this._message.Text = value;
            }
        }

        /// <summary>
        /// set Content for Ok button.
        /// </summary>
        public string okButtonText
        {
            set
            {
                this._OKButton.Content = value;
            }
        }

        /// <summary>
        /// set Content for Cancel button.
        /// </summary>
        public string cancelButtonText
        {
            set
            {
                this._CancelButton.Content = value;
            }
        }

        /// <summary>
        /// show message box
        /// </summary>
        /// <returns></returns>
        public bool showMessageBox()
        {
            // This must run before ShowDialog, after showCancelButton has been set, because it
            // reads the buttons' current visibility.
            SetButtonBehaviors();
            bool? result = this.ShowDialog();
            // ShowDialog returns null when the window closes without a result, as with the title
            // bar close box; that counts as not accepted.
            if ( result == true && result.HasValue == true )
                return true;
            return false;
        }

        /// <summary>
        /// sets the button keyboard input behaviors
        /// for 'ESC' button clicking events
        /// </summary>
        private void SetButtonBehaviors()
        {
            // Escape maps to Cancel when it is shown; with Cancel hidden, Escape triggers OK
            // instead, so a one-button dialog can still close from the keyboard.
            if (Visibility.Visible == _CancelButton.Visibility)
            {
                // ESC sets cancel
                _CancelButton.IsCancel = true;
            }
            else if (Visibility.Visible == _OKButton.Visibility)
            {
                _OKButton.IsCancel = true;
            }
        }

        /// <summary>
        /// set visibility of Cancel button
        /// </summary>
        public bool showCancelButton
        {
            set
            {
                this._CancelButton.Visibility = (value == true ? Visibility.Visible : Visibility.Collapsed);
            }
        }
        #endregion Properties

    }

}
