using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using PelvaNia.Framework;
using Welrano.PluginFramework;
using Welrano.RCPlugin.Venue.CNBrowseAPI;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Host of the catalogue store's pages: a frame, the browse client every page shares, and the
    /// commands the pages send to the store (Instance is the store last created or switched to).
    /// </summary>
    public partial class EvbeTecStore : RcTaskUI
    {
        /// <summary>Parameter: a TitleListingResponse, shown on the detail or TV detail page.</summary>
        public static readonly RoutedCommand SelectCmd = new RoutedCommand("SelectCmd", typeof(EvbeTecStore));
        /// <summary>Parameter: a PurchaseData, shown on the confirm-purchase page.</summary>
        public static readonly RoutedCommand PurchaseCmd = new RoutedCommand("PurchaseCmd", typeof(EvbeTecStore));

        /// <summary>
        /// Carries the download service's header object, so the sign-in token goes with it.
        /// </summary>
        public static readonly RealTimeBrowse BrowseAPI = CreateBrowseAPI();

        protected static EvbeTecStore _instance;
        protected LibraryView _LibraryView;
        protected Frame _frame = new Frame();

        public EvbeTecStore()
        {
            _frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            // The main window's Back button (and Backspace) shows while the frame can go back.
            _frame.Navigated += delegate
            {
                PluginCommands.ChangeBackVisibilityCommand.Execute(new ChangeBackVisibilityCommandArgs { Visibility = _frame.CanGoBack ? Visibility.Visible : Visibility.Collapsed }, this);
            };
            Content = _frame;
            CommandBindings.Add(new CommandBinding(SelectCmd, cmdSelect_Executed));
            CommandBindings.Add(new CommandBinding(PurchaseCmd, cmdPurchase_Executed));
            CommandBindings.Add(new CommandBinding(PluginCommands.HomeCommand, cmdHome_Executed));
            CommandBindings.Add(new CommandBinding(PluginCommands.BackCommand, cmdBack_Executed));
            CommandBindings.Add(new CommandBinding(PluginCommands.FlickCommand, cmdFlick_Executed));
        }

        public static EvbeTecStore Instance
        {
            get { return _instance; }
        }

        public string VenueSignInKey
        {
            get { return VenueTaskPlugin.SignInKey; }
        }

        public string VenueLibraryKey
        {
            get { return VenueTaskPlugin.LibraryKey; }
        }

        private static RealTimeBrowse CreateBrowseAPI()
        {
            RealTimeBrowse browseAPI = new RealTimeBrowse();
            browseAPI.DeviceSettingsValue = Valletra.Venue.AuthenticationService.DownloadAPI.DeviceSettingsValue;
            return browseAPI;
        }

        /// <summary>Selects the task with the given key; null if no plug-in declared it.</summary>
        public TaskUI SelectTask(string key)
        {
            Task task = PluginMgr.Current.TaskList[key];
            if (task == null)
                return null;
            return PluginMgr.Current.SelectTask(task);
        }

        /// <summary>Selects the player task and hands it the URL to play.</summary>
        public void PlayUrl(string url, string title)
        {
            TaskUI player = SelectTask(VenueTaskPlugin.PlayerKey);
            if (player != null)
                PluginCommands.LaunchToPlay.Execute(new PlayCommandArgs(url, 0), player);
        }

        public virtual void cmdHome_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_LibraryView != null)
                _frame.Navigate(_LibraryView);
        }

        /// <summary>A re-click on the store's tab (parameter true) goes home, else one page back.</summary>
        private void cmdBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null && _frame.CanGoBack)
                _frame.GoBack();
            else
                cmdHome_Executed(sender, e);
        }

        /// <summary>A flick sent to the store goes on to the page in its frame (LibraryView binds it).</summary>
        private void cmdFlick_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Source == this)
                PluginCommands.FlickCommand.Execute(e.Parameter, _frame.Content as System.Windows.IInputElement);
        }

        private void cmdSelect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TitleListingResponse listing = e.Parameter as TitleListingResponse;
            if (listing == null)
                return;
            if (listing.IsTvListing)
                _frame.Navigate(new TVDetailView(listing));
            else
                _frame.Navigate(new DetailView(listing));
        }

        private void cmdPurchase_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _frame.Navigate(new ConfirmPurchaseView(e.Parameter as PurchaseData));
        }
    }
}
