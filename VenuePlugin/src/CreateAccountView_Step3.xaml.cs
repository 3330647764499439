using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Framework;
using PelvaNia.Framework;
using Valletra.Venue;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Payment page: the account wizard's second page, or on its own (StandaloneMode) the billing
    /// update the purchase page opens in a DialogTask.
    /// </summary>
    public partial class CreateAccountView_Step3 : DialogPage
    {
        private bool standaloneMode;

        public CreateAccountView_Step3()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On its own the page saves the card itself and ends its dialog: 1 saved, 0 cancelled.
        /// </summary>
        public bool StandaloneMode
        {
            get { return standaloneMode; }
            set
            {
                standaloneMode = value;
                _back.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            if (StandaloneMode)
            {
                DialogTask.EndDialogCommand.Execute(0, this);
            }
            else
            {
                // "0": the wizard asks before it closes.
                ApplicationCommands.Close.Execute("0", this);
            }
        }

        /// <summary>
        /// The expiry goes to the server as month and the year's last two digits, so the month must
        /// be 01 to 12 and the year four digits; the error shows under the expiry.
        /// </summary>
        private bool Validate()
        {
            CreateAccountInfo info = this.DataContext as CreateAccountInfo;
            Dictionary<string, string> errors = new Dictionary<string, string>();
            if (!Regex.IsMatch(info.CCExpMonth ?? "", "^(0[1-9]|1[0-2])$") || !Regex.IsMatch(info.CCExpYear ?? "", @"^\d{4}$"))
            {
                errors.Add("CCExp", (string)this.TryFindResource("CreateAccount.Error_CCExp"));
            }
            info.Errors = errors;
            return (errors.Count == 0);
        }

        private void OnSubmit(object sender, RoutedEventArgs e)
        {
            if (!Validate())
                return;
            if (!StandaloneMode)
            {
                CreateAccountView.SubmitCommand.Execute(1, this);
                return;
            }
            CreateAccountInfo info = this.DataContext as CreateAccountInfo;
            int ret = -1;
            try
            {
                // Expiry as in the wizard: month and the year's last two digits.
                ret = AuthenticationService.Instance.SetUserBillingInfo(info.CCNumber, info.CCExpMonth + info.CCExpYear.Substring(2),
                    info.CCName, info.CCAddress, info.CCAddress2, info.CCCity, info.CCState, "USA", info.CCZip, info.EmailAddress);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            if (ret == 0)
            {
                DialogTask.EndDialogCommand.Execute(1, this);
            }
            else
            {
                MessageDialog.ShowMessage(this.TryFindResource("setUserBillingInfo.Error.Title") as string,
                    this.TryFindResource("setUserBillingInfo.Error.1") as string,
                    this.TryFindResource("setUserBillingInfo.Error.Text.1") as string, this.TryFindResource("TextCommon.Ok") as string);
            }
        }
    }
}
