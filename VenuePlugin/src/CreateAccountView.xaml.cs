/*
 * Runs a WPF account-creation wizard whose pages are the children of _pages, with a
 * CreateAccountInfo object as the data context holding all form state. SelectPage and the
 * SelectPageCommand handler switch the visible page and record it in SelectedObject. OnSubmit
 * creates the account through AuthenticationService, maps failure codes to per-field messages or
 * error dialogs, then sends newsletter choices and runs SubmitBillingInfo, which retries and can
 * end the hosting dialog. Field messages are stored as a dictionary in info.Errors, which
 * ErrorLookupConverter reads by key, while VisibilityConverter shows an element only when a bound
 * value matches its parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Valletra.Venue;
using PelvaNia.Framework;

namespace Welrano.RCPlugin.Venue
{
    public partial class CreateAccountView : Page
    {
        /// <summary>
        /// SelectPageCommand takes a page index as its parameter, which OnSelectPage parses and
        /// uses to pick a child of _pages.
        /// </summary>
        public static RoutedCommand SelectPageCommand = new RoutedCommand("SelectPageCommand", typeof(CreateAccountView));
        public static RoutedCommand SignInCommand = new RoutedCommand("SignInCommand", typeof(CreateAccountView));
        public static RoutedCommand ContinueCommand = new RoutedCommand("ContinueCommand", typeof(CreateAccountView));
        public static RoutedCommand SubmitCommand = new RoutedCommand("SubmitCommand", typeof(CreateAccountView));

        /// <summary>
        /// No default value is given, so SelectedObject is null until the constructor sets it to
        /// the first page.
        /// </summary>
        public static DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(UIElement), typeof(CreateAccountView));
        /// <summary>
        /// An attached string property that any UIElement can carry, read and written through
        /// GetError and SetError.
        /// </summary>
        public static DependencyProperty ErrorProperty = DependencyProperty.RegisterAttached("Error", typeof(string), typeof(CreateAccountView));

        public CreateAccountView()
        {
            // The data context is set before InitializeComponent, so bindings created while the
            // XAML loads resolve against this info object at once.
            this.DataContext = new Welrano.RCPlugin.Venue.CreateAccountInfo();
            InitializeComponent();
            // This runs after InitializeComponent because _pages only exists once the XAML has
            // loaded; SetValue is used directly, so no page's Visibility is changed here.
            this.SetValue(SelectedObjectProperty, _pages.Children[0]);
            this.CommandBindings.Add(new CommandBinding(SelectPageCommand, OnSelectPage));
            this.CommandBindings.Add(new CommandBinding(SignInCommand, OnSignIn));
            // Focus is deferred to Loaded because the element is not yet in a visual tree when the
            // constructor runs.
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _task.SetFocus();
        }

        public UIElement SelectedObject
        {
            get { return (UIElement)GetValue(SelectedObjectProperty); }
        }

        public static void SetError(UIElement element, string value)
        {
            element.SetValue(CreateAccountView.ErrorProperty, value);
        }

        public static string GetError(UIElement element)
        {
            return (string)element.GetValue(CreateAccountView.ErrorProperty);
        }

        private void OnClose(object sender, ExecutedRoutedEventArgs e)
        {
            // Confirmation is asked only when the command parameter's text is "0" and the success
            // page is not showing; every other case ends the dialog directly.
            if (e != null && e.Parameter != null && e.Parameter.ToString() == "0" && (successPage.Visibility != Visibility.Visible))
            {
                MessageDialog messageDialog = new MessageDialog();
                messageDialog.Style = this.TryFindResource("DialogTask") as Style;
                messageDialog.Title = this.TryFindResource("CreateAccount.Cancel_Title") as string;
                messageDialog.MainInstruction = this.TryFindResource("CreateAccount.Cancel_MI") as string;
                messageDialog.Message = this.TryFindResource("CreateAccount.Cancel_Message") as string;
                messageDialog.Button1Text = this.TryFindResource("TextCommon.Yes") as string;
                messageDialog.Button2Text = this.TryFindResource("TextCommon.No") as string;
                // The whole layout is hidden while the confirmation is open and made visible again
                // only if the user chooses to stay.
                LayoutRoot.Visibility = Visibility.Hidden;
                // A result of 0 is No (the Cancel-role button), so the user stays in the wizard.
                if (messageDialog.ShowDialog() == 0)
                {
                    LayoutRoot.Visibility = Visibility.Visible;
                    _task.SetFocus();
                    return;
                }
            }
            // Reached after a Yes answer, or when no confirmation was needed, and ends the dialog
            // with a result of 0.
            DialogTask.EndDialogCommand.Execute(0, this);
        }

        private void OnSubmit(object sender, RoutedEventArgs e)
        {
            CreateAccountInfo info = this.DataContext as CreateAccountInfo;
            Dictionary<string, string> errors = new Dictionary<string, string>();
            AuthenticationService service = AuthenticationService.Instance;
            // Marked as submitted before the service call, whatever the outcome.
            info.IsSubmitted = true;
            // Once an account exists, a later resubmit skips CreateAccount; ErrorCode is still 0,
            // so only the newsletter and billing steps run again.
            if (!info.IsAccountCreated)
            {
                info.ErrorCode = service.CreateAccount(info.Username, info.Password, "", "", info.Gender, "", info.EmailAddress); 
                // Any failure, including connection failures, brings the account page back so the
                // focus calls below land on visible fields.
                if ((info.ErrorCode != 0) && (SelectedObject != accountPage))
                {
                    this.SelectPage(accountPage);
                }
                // Codes 1, 3, 5 and 6 become field messages from the matching registerUser.Error
                // resource; -2, -3 and any other nonzero code show a dialog and return without
                // changing info.Errors.
                switch (info.ErrorCode)
                {
                    case 0:
                        info.IsAccountCreated = true;
                        break;
                    case 1:
                        errors.Add("Email", (string)this.TryFindResource("registerUser.Error.1"));
                        accountPage.email.Focus();
                        break;
                    case 3:
                        accountPage.password.Focus();
                        errors.Add("Password", (string)this.TryFindResource("registerUser.Error.3"));
                        break;
                    case 5:
                        accountPage.username.Focus();
                        errors.Add("Username", (string)this.TryFindResource("registerUser.Error.5"));
                        break;
                    case 6:
                        accountPage.username.Focus();
                        errors.Add("Username", (string)this.TryFindResource("registerUser.Error.6"));
                        break;
                    case -2:
                        MessageDialog.ShowMessage(this.TryFindResource("Store.Error_NotConnectedTitle") as string, this.TryFindResource("Store.Error_CannotContact") as string, this.TryFindResource("Store.Error_NotConnectedExplain") as string, this.TryFindResource("TextCommon.Ok") as string, null);
                        return;
                    case -3:
                        MessageDialog.ShowMessage(this.TryFindResource("Store.Error_ClockTitle") as string, this.TryFindResource("Store.Error_CannotContact") as string, this.TryFindResource("Store.Error_ClockExplain") as string, this.TryFindResource("TextCommon.Ok") as string, null);
                        return;
                    default:
                        MessageDialog.ShowMessage(this.TryFindResource("Store.Error_GeneralTitle") as string, this.TryFindResource("Store.Error_CannotContact") as string, this.TryFindResource("Store.Error_GeneralExplain") as string, this.TryFindResource("TextCommon.Ok") as string, null);
                        return;
                }
            }
            // For example, code 5 produces {"Username": message}, and a binding through
            // ErrorLookupConverter with parameter "Username" then shows that message.
            if (info.ErrorCode != 0)
            {
                info.Errors = errors;
            }
            else
            {
                // Runs whenever ErrorCode is 0, either from this call or from an earlier
                // successful creation.
                service.SendNewsLetters(info.Newsletters);
                SubmitBillingInfo();
            }
        }

        private void SubmitBillingInfo()
        {
            CreateAccountInfo info = this.DataContext as CreateAccountInfo;
            try
            {
                // The country sent with the billing details is fixed rather than taken from the
                // form.
                String country = "USA";
                AuthenticationService service = AuthenticationService.Instance;

                // retry several times, when there is network congestion
                for (int times = 0; times < 3; times++)
                {
                    // The expiry is the month followed by the year's last two characters, so "07"
                    // and "2012" give "0712"; a year shorter than two characters throws and is
                    // handled by the catch below.
                    int ret = service.SetUserBillingInfo(info.CCNumber, info.CCExpMonth + info.CCExpYear.Substring(2),
                        info.CCName, info.CCAddress, info.CCAddress2, info.CCCity, info.CCState, country, info.CCZip, info.EmailAddress);

                    if (ret == 0)
                    {
                        // Executing the routed command on this view reaches OnSelectPage, which
                        // shows the third page.
                        SelectPageCommand.Execute(2, this);
                        break;
                    }
                    else if (times == 2) // have tried 3 times
                    {
                        // Reached only after the third nonzero result; the view is hidden, the
                        // message includes the username, and the dialog ends with 1.
                        this.Visibility = Visibility.Hidden; // hide current page
                        String errorText = (this.TryFindResource("setUserBillingInfo.Error.Text.1") as string) + "\n\n"
                            + string.Format(this.TryFindResource("setUserBillingInfo.Error.Text.2") as string, info.Username);
                        MessageDialog.ShowMessage(this.TryFindResource("setUserBillingInfo.Error.Title") as string,
                            this.TryFindResource("setUserBillingInfo.Error.1") as string,
                            errorText, this.TryFindResource("TextCommon.Ok") as string, null);
                        DialogTask.EndDialogCommand.Execute(1, this);
                    }
                }
            }
            catch (Exception ex)
            {
                string title = "Store.Error_TimeoutTitle";
                string text = "Store.Error_TimeoutExplain";

                // The exception text decides whether the not-connected or the timeout wording is
                // shown.
                if (ex.Message != null && ex.Message.Contains("The remote name"))
                {
                    title = "Store.Error_NotConnectedTitle";
                    text = "Store.Error_NotConnectedExplain";
                }

                // A result of 0 is Cancel (the Cancel-role button), which closes the dialog; Try
                // Again (1) retries.
                if (MessageDialog.ShowMessage(this.TryFindResource(title) as string,
                                this.TryFindResource("Store.Error_CannotContact") as string,
                                this.TryFindResource(text) as string, this.TryFindResource("TextCommon.TryAgain") as string,
                                this.TryFindResource("TextCommon.Cancel") as string) == 0)
                {
                    // Choosing Cancel ends the hosting dialog with a result of 1.
                    DialogTask.EndDialogCommand.Execute(1, this);
                }
                else
                {
                    // The retry is queued on the dispatcher instead of called directly, so this
                    // call finishes first; the new call starts its own set of three attempts.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object c) 
                    {
                        SubmitBillingInfo();
                        return null;
                    }, null);
                }
            }
            info = null;
            // Forces a generation-0 collection after every pass, whether it succeeded or failed.
            GC.Collect(0, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Hides the previously selected page before recording and showing the new one, so at most
        /// one page made visible through this method stays visible.
        /// </summary>
        private void SelectPage(UIElement page)
        {
            if (SelectedObject != null)
            {
                SelectedObject.Visibility = Visibility.Hidden;
            }
            this.SetValue(SelectedObjectProperty, page);
            SelectedObject.Visibility = Visibility.Visible;
        }

        private void OnSelectPage(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be numeric text and a valid index into _pages.Children; otherwise
            // Parse or the indexer throws.
            int index = int.Parse(e.Parameter.ToString());
            SelectPage(_pages.Children[index]);
            _task.SetFocus();
        }

        private void OnSignIn(object sender, ExecutedRoutedEventArgs e)
        {
            // Signing in returns to the previous entry in the navigation journal.
            NavigationService.GetNavigationService(this).GoBack();
        }
    }

    /// <summary>
    /// Compares the string forms of value and parameter, so a value of 2 with parameter "2" gives
    /// Visible and anything else gives Collapsed; a null value or parameter throws.
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.ToString() == parameter.ToString())
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; converting back always throws.
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }
    }

    public class ErrorLookupConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the message stored under the parameter key, or null when the value is not a
            // dictionary or has no such key.
            string key = parameter.ToString();
            Dictionary<string, string> errors = value as Dictionary<string, string>;
            string result = null;
            if (errors != null)
            {
                errors.TryGetValue(key, out result);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }
    }
}
