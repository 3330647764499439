using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using PelvaNia.Framework;
using Valletra.Venue;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// The sign-in task's screen. The host shows it as a dialog (sub-category "Dialogs"); a frame
    /// holds the sign-in page so the account wizard can go back to it.
    /// </summary>
    public class VenueSignIn : RcTaskUI
    {
        public VenueSignIn()
        {
            Frame frame = new Frame();
            frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            frame.Navigate(new SignInView());
            Content = frame;
        }
    }

    /// <summary>
    /// User name and password; a successful sign-in ends the dialog with 1.
    /// </summary>
    public partial class SignInView : Page
    {
        public SignInView()
        {
            InitializeComponent();
            _username.Text = Properties.Settings.Default.Username;
            this.Loaded += delegate
            {
                if (string.IsNullOrEmpty(_username.Text))
                    _username.Focus();
                else
                    _password.Focus();
            };
        }

        private void OnSignIn(object sender, RoutedEventArgs e)
        {
            int result = AuthenticationService.Instance.SignIn(_username.Text, _password.Password);
            _password.Clear();
            if (result == 0)
            {
                Properties.Settings.Default.Username = _username.Text;
                Properties.Settings.Default.Save();
                DialogTask.EndDialogCommand.Execute(1, this);
            }
            else if (result == -2)
            {
                MessageDialog.ShowMessage(this.TryFindResource("Store.Error_NotConnectedTitle") as string, this.TryFindResource("Store.Error_CannotContact") as string,
                    this.TryFindResource("Store.Error_NotConnectedExplain") as string, this.TryFindResource("TextCommon.Ok") as string);
            }
            else
            {
                _error.Visibility = Visibility.Visible;
            }
        }

        private void OnCreateAccount(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CreateAccountView());
        }
    }
}
