/*
 * Validates the second account-creation page (email, username, password with confirmation and
 * acceptance of the terms) and writes its findings into the shared CreateAccountInfo in
 * DataContext. Validate is the one check used by both OnNext and OnSubmit; when it passes, each
 * copies the password into the account info, blanks both password boxes, and then either selects
 * another page or runs the submit command. While the page is loaded, clicking the terms checkbox
 * gives it focus, and the terms link opens a browser page or, without a connection, offers a retry
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Framework;

using PelvaNia.Framework;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Interaction logic for CreateAccountView_Step2.xaml
    /// </summary>
    public partial class CreateAccountView_Step2 : PelvaNia.Framework.DialogPage
    {
        public CreateAccountView_Step2()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CreateAccountView_Step2_Loaded);
            this.Unloaded += new RoutedEventHandler(CreateAccountView_Step2_Unloaded);
        }

        /// <summary>
        /// Mouse-click on touch enabled TV creates a focus cycling, in this event handler, the focus will be changed
        /// to TermsCB as expected.
        /// </summary>
        private void CreateAccountView_Step2_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on Loaded and removed on Unloaded, so loading the page again does not
            // stack handlers; the removal matches because delegates compare by target and method.
            TermsCB.Click += new RoutedEventHandler(TermsCB_Click);
        }

        private void CreateAccountView_Step2_Unloaded(object sender, RoutedEventArgs e)
        {
            TermsCB.Click -= new RoutedEventHandler(TermsCB_Click);
        }

        private void TermsCB_Click(object sender, RoutedEventArgs e) 
        {
            TermsCB.Focus();
        }

        private bool IsValidUserName(string userName)
        {
            if (userName != null)
            {
                // Allows only 6 to 100 ASCII letters and digits: "abc123" passes, while "abc12"
                // and "abc_123" fail.
                Regex userNamePattern = new Regex(@"^[A-Za-z0-9]{6,100}$"); 
                return userNamePattern.IsMatch(userName);
            }

            return false;
        }
        
        private bool IsValidEmailAddress(string email)
        {
            if (email != null)
            {
                // No trimming here; Validate trims the stored address before calling this.
                Match match = Regex.Match(email, @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$", RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    return true;
                }
            }

            return false;
            
        }

        private bool Validate()
        {
            // Pushes the focused TextBox's pending text into its binding before any field is read,
            // as on the first page.
            if (Keyboard.FocusedElement is TextBox)
            {
                BindingExpression bindingExpression = (Keyboard.FocusedElement as FrameworkElement).GetBindingExpression(TextBox.TextProperty);
                if (null != bindingExpression)
                {
                    bindingExpression.UpdateSource();
                }
            }

            CreateAccountInfo accountInfo = this.DataContext as CreateAccountInfo;

            // Cleared to 0 at the start of every validation.
            accountInfo.ErrorCode = 0;

            Dictionary<string, string> errors = new Dictionary<string, string>();

            // The trimmed address is written back to the shared account info, so later checks and
            // later pages see the trimmed value.
            if (accountInfo.EmailAddress != null)
            {
                // trim the email address
                accountInfo.EmailAddress = accountInfo.EmailAddress.Trim();
            }

            if (string.IsNullOrEmpty(accountInfo.EmailAddress))
            {
                errors.Add("Email", (string)this.TryFindResource("CreateAccount.Error_NoEmail"));
            }
            else if (!IsValidEmailAddress(accountInfo.EmailAddress))
            {
                errors.Add("Email", (string)this.TryFindResource("CreateAccount.Error_Email"));
            }

            if (string.IsNullOrEmpty(accountInfo.Username))
            {
                errors.Add("Username", (string)this.TryFindResource("CreateAccount.Error_NoUsername"));
            }
            else if (!IsValidUserName(accountInfo.Username))
            {
                errors.Add("Username", (string)this.TryFindResource("CreateAccount.Error_Username"));
            }

            // The password boxes are read directly rather than through the account info. The
            // else-if chain reports only the first failing rule: a 5-character password gets the
            // length error and never the same-as-username one.
            if (password.Text.Length == 0)
            {
                errors.Add("Password", (string)this.TryFindResource("CreateAccount.Error_NoPassword"));
            }
            else if (password.Text.Length < 7 || password.Text.Length > 100)
            {
                errors.Add("Password", (string)this.TryFindResource("CreateAccount.Error_Password"));
            }
            //DO not allow userName and password to be same
            else if (password.Text.Equals(accountInfo.Username))
            {
                errors.Add("Password", (string)this.TryFindResource("CreateAccount.Error_SameUserNamePassword"));
            }

            // The confirmation has its own error key, so a mismatch is reported alongside any
            // password error; string != compares ordinally, so a difference in case alone counts
            // as a mismatch.
            if (verifyPassword.Text.Length == 0)
            {
                errors.Add("VerifyPassword", (string)this.TryFindResource("CreateAccount.Error_NoVerifyPassword"));
            }
            else if (verifyPassword.Text != password.Text)
            {
                errors.Add("VerifyPassword", (string)this.TryFindResource("CreateAccount.Error_VerifyPassword"));
            }

            if (!accountInfo.AcceptedTerms)
            {
                errors.Add("Terms", (string)this.TryFindResource("CreateAccount.Error_Terms"));
            }

            accountInfo.Errors = errors;

            // True only when no field added an error; the dictionary is stored either way.
            return (errors.Count == 0);

        }

        private void OnNext(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                CreateAccountInfo accountInfo = this.DataContext as CreateAccountInfo;

                // The password is copied out before the boxes are blanked; doing these steps the
                // other way round would store an empty string.
                accountInfo.Password = password.Text;

                // secure password textbox
                password.Text = "";
                verifyPassword.Text = "";

                CreateAccountView.SelectPageCommand.Execute(1, this);
            }
        }

        private void OnSubmit(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                CreateAccountInfo accountInfo = this.DataContext as CreateAccountInfo;

                accountInfo.Password = password.Text;

                // secure password textbox
                password.Text = "";
                verifyPassword.Text = "";

                // Runs the submit command instead of selecting a page; everything before this
                // matches OnNext.
                CreateAccountView.SubmitCommand.Execute(0, this);
            }
        }

        private void OnTermsOfService(object sender, RoutedEventArgs e)
        {
            // Launch TOS
            if (CommonUtility.SilentCheckInternet())
            {
                // TryFindResource yields null for a missing key, while the FindResource calls
                // below throw instead.
                CommonUtility.BrowserNavigateTo(SettingsAndPrefs.UrlRedirectSettings.TermsOfServiceURL, this.TryFindResource("TermsOfService.Title") as string);
            }
            else
            {
                int selected = MessageDialog.ShowMessage(this.FindResource("CreateAccount.Error_NoInternet0") as string,
                                                         this.FindResource("CreateAccount.Error_NoInternet1") as string,
                                                         this.FindResource("CreateAccount.Error_NoInternet2") as string,
                                                         null,
                                                         this.FindResource("Confirm.Cancel") as string,
                                                         this.FindResource("TextCommon.TryAgain") as string,
                                                         MessageDialog.ButtonBehaviors.Button1IsCancel);
                // A result of 1 re-enters this method with null arguments, which it never reads,
                // so the connectivity check repeats and, if the device is still offline, the
                // dialog appears again.
                if (selected == 1)
                {
                    OnTermsOfService(null, null);
                }
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow-key handling is handed to the same shared helper as on the first page.
            ArrowKeyNavigator.TextBoxPreviewArrowKeyDown(sender, e);
        }
    }
}
