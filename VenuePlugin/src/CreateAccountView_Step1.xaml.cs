/*
 * Validates the first account-creation page (gender radio buttons, email address and birth year)
 * against the shared CreateAccountInfo held in DataContext, and moves on only when every check
 * passes. OnSubmit first commits any text still pending in the focused TextBox, then fills a fresh
 * error dictionary keyed by field, stores it on the account info, and stops if it is not empty. On
 * success it derives a username from the email when none exists yet and asks CreateAccountView to
 * select another page.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using static Framework.UTrace;

using PelvaNia.Framework;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Interaction logic for CreateAccountView_Step1.xaml
    /// </summary>
    public partial class CreateAccountView_Step1 : PelvaNia.Framework.DialogPage
    {
        static string pattern = @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$";
        /// <summary>
        /// Exactly four digits; the allowed year range is checked separately in IsValidBirthYear.
        /// </summary>
        static string birthYearPattern = @"^[0-9]{4}$";

        public CreateAccountView_Step1()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private bool IsValidEmailAddress(string email)
        {
            if (email != null)
            {
                // The address is trimmed only for matching; the value stored on the account info
                // keeps any surrounding spaces.
                Match match = Regex.Match(email.Trim(), pattern, RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    return true;
                }
            }

            return false;
            
        }

        private bool IsValidBirthYear(string birthYear)
        {
            if (birthYear != null)
            {
                Match birthYearMatch = Regex.Match(birthYear.Trim(), birthYearPattern, RegexOptions.IgnoreCase);

                if (birthYearMatch.Success)
                {
                    try
                    {
                        // Only years from 1900 up to, but not including, the current year pass: if
                        // the clock reads year N, "1900" through N-1 are accepted, while N itself
                        // and "1899" are rejected.
                        int year = Convert.ToInt32(birthYear);

                        // check range
                        if (year >= 1900 && year < DateTime.Now.Year)
                        {
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        // A conversion failure is logged and then falls through to return false,
                        // so it counts as an invalid year.
                        TraceOut.Error(e);
                    }
                }
            }

            return false;
        }

        private void OnSubmit(object sender, RoutedEventArgs e)
        {
            // Commits text still held in the focused TextBox to its bound property, so the checks
            // below read what the user typed rather than an older value.
            if (Keyboard.FocusedElement is TextBox)
            {
                BindingExpression bindingExpression = (Keyboard.FocusedElement as FrameworkElement).GetBindingExpression(TextBox.TextProperty);
                if (null != bindingExpression)
                {
                    bindingExpression.UpdateSource();
                }
            }


            CreateAccountInfo accountInfo = this.DataContext as CreateAccountInfo;

            // Keys are field names, and each field adds at most one entry because its checks are
            // chained with else-if, so Add never meets a duplicate key.
            Dictionary<string, string> errors = new Dictionary<string, string>();

            if (this.male.IsChecked == true)
            {
                // The radio button's Content text becomes the stored gender value.
                accountInfo.Gender = this.male.Content.ToString();
            }
            else if (this.female.IsChecked == true)
            {
                accountInfo.Gender = this.female.Content.ToString();
            }
            else
            {
                errors.Add("Gender", (string)this.TryFindResource("CreateAccount.Error_NoGender"));
            }

            if (string.IsNullOrEmpty(accountInfo.EmailAddress))
            {
                errors.Add("Email", (string)this.TryFindResource("CreateAccount.Error_NoEmail"));
            }
            else if (!IsValidEmailAddress(accountInfo.EmailAddress))
            {
                errors.Add("Email", (string)this.TryFindResource("CreateAccount.Error_Email"));
            }

            if (string.IsNullOrEmpty(accountInfo.BirthYear))
            {
                errors.Add("BirthYear", (string)this.TryFindResource("CreateAccount.Error_NoBirthYear"));
            }
            else if (!IsValidBirthYear(accountInfo.BirthYear))
            {
                errors.Add("BirthYear", (string)this.TryFindResource("CreateAccount.Error_BirthYear"));
            }

            // Errors is replaced on every submit, with an empty dictionary when all checks pass.
            accountInfo.Errors = errors;

            if (errors.Count > 0)
            {
                return;
            }


            // step 1 has no UI for the user name, so generate one from the email address
            if (accountInfo.Username == null)
            {
                accountInfo.Username = accountInfo.EmailAddress.Substring(0, accountInfo.EmailAddress.IndexOf('@'));

                // Raised by hand so bound views see the generated name.
                accountInfo.NotifyPropertyChanged("Username");
            }

            CreateAccountView.SelectPageCommand.Execute(1, this);
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow-key handling is handed to the shared navigator helper.
            ArrowKeyNavigator.TextBoxPreviewArrowKeyDown(sender, e);
        }
    }
}
