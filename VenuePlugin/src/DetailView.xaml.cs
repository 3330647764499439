/*
 * Shows one store title in detail and drives its actions. The constructors store the title and
 * choose which parts of the page are allowed. page_Loaded then fills the logos, button bar,
 * synopsis and thumbnail, subscribes to the browse and download completion events, and starts the
 * recommendation request. Replies are matched to this page through Guid user-state fields, so
 * replies to older requests or to other callers are ignored. Suggestions come from
 * getRecommendedTitlesAsync and are topped up from a most-popular listing. Trailer clicks fetch a
 * URL for the store player, while rent and buy clicks pass a PurchaseData to
 * EvbeTecStore.PurchaseCmd.
 */
namespace Welrano.RCPlugin.Venue
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using SettingsAndPrefs;
    using static Framework.UTrace;
    using static Valletra.Venue.AuthenticationService;
    using Welrano.RCPlugin.Venue.CNBrowseAPI;
    using Valletra.Venue.CNDownloadAPI;
    using PelvaNia.Framework;
    using ixvevo.BRANEREX.UI.Controls;

    /// <summary>
    /// Interaction logic for DetailView.xaml
    /// </summary>
    /// 
    public partial class DetailView : Page
    {
        /// <summary>
        /// Upper bound on the suggestions shown. It is also the count below which the
        /// popular-titles fallback is requested.
        /// </summary>
        private const int MAX_RECOMENDED_TITLES = 4;
        /// <summary>
        /// Number of titles asked of the fallback listing. It is larger than MAX_RECOMENDED_TITLES
        /// so that enough remain after duplicates and the current title are skipped.
        /// </summary>
        private const int TITLES_TO_FETCH = 15;
        /// <summary>
        /// Navigation ID passed to getTitlesByNavigationAsync for the fallback list.
        /// </summary>
        private const int _GenreID_Movies_MostPopular = 9009403;
        /// <summary>
        /// Each of these three fields holds the token of the latest request of its kind. The
        /// completion handlers compare e.UserState against it by reference, so only the newest
        /// reply sent for this page instance is used.
        /// </summary>
        private object _recommendedUserState;
        private object _bonusAssetUserState;
        private object _defaultTitlesUserState;
        /// <summary>
        /// When true, rent and buy are hidden and the button bar stays visible only if a trailer
        /// exists. Only the bool constructor sets it.
        /// </summary>
        private bool _disablePurchase;

        /// <summary>
        /// Creates a page with no title. On load the synopsis area collapses and neither a
        /// thumbnail nor recommendations are requested.
        /// </summary>
        public DetailView()
        {
            // Assigned per instance before InitializeComponent, so the bindings see this page's
            // own collection rather than the single default collection held in the property
            // metadata.
            RecommendedMovies = new System.Collections.ObjectModel.ObservableCollection<TitleListing>();
            InitializeComponent();
        }

        public DetailView(TitleListingResponse response)
        {
            // Setting MovieTitle runs UpdateSynopsisText, which does nothing yet because IsLoaded
            // is false. page_Loaded repeats that call once the controls are live.
            MovieTitle = response;
            RecommendedMovies = new System.Collections.ObjectModel.ObservableCollection<TitleListing>();
            InitializeComponent();
        }

        /// <summary>
        /// The string argument is never read. This overload only collapses the rent button and the
        /// suggestion panel; recommendations are still fetched on load, but nothing here makes the
        /// panel visible again.
        /// </summary>
        public DetailView(TitleListingResponse response, string str)
        {
            MovieTitle = response;
            RecommendedMovies = new System.Collections.ObjectModel.ObservableCollection<TitleListing>();
            InitializeComponent();
            _RentButton.Visibility = Visibility.Collapsed;
            suggestionPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Purchase-disabled variant. SetActionBarSettings reads the flag when the page loads.
        /// </summary>
        public DetailView(TitleListingResponse response, bool disablePurchase)
        {
            MovieTitle = response;
            _disablePurchase = disablePurchase;
            RecommendedMovies = new System.Collections.ObjectModel.ObservableCollection<TitleListing>();
            InitializeComponent();
        }

        /// <summary>
        /// The button bar and synopsis are set up here because they need loaded controls. The
        /// completion handlers are attached before GetRecommendedMovieInfo starts a request, so its
        /// reply reaches this page.
        /// </summary>
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            //Set the app logo on the page.
            // First Partner Logo on the left
            BitmapImage partnerLogoSource = PartnerBrandLoader.GetPartnerLogo(Settings.Registry.TLA);
            // Either logo source may be null, in which case the Image keeps the Source it already
            // had, which the XAML leaves empty.
            if (partnerLogoSource != null)
                PartnerLogo.Source = partnerLogoSource;   
            // Right logo on the right
            BitmapImage brandLogoSource = PartnerBrandLoader.GetBrandLogo();
            if (brandLogoSource != null)
                BrandLogo.Source = brandLogoSource;          
            // Support in-place style update of button bar
            SetActionBarSettings();
            // Set the synopsis text
            UpdateSynopsisText();
            //  Events
            DownloadAPI.getBonusAssetURLCompleted += new Valletra.Venue.CNDownloadAPI.getBonusAssetURLCompletedEventHandler(getBonusAssetURLCompleted);
            // These events belong to objects outside this page, so the handlers also see replies
            // to other callers' requests. Each handler filters them by its user-state token.
            EvbeTecStore.BrowseAPI.getRecommendedTitlesCompleted += new CNBrowseAPI.getRecommendedTitlesCompletedEventHandler(getRecommendedTitlesCompleted);
            EvbeTecStore.BrowseAPI.getTitlesByNavigationCompleted += new CNBrowseAPI.getTitlesByNavigationCompletedEventHandler(getTitlesByNavigationCompleted);
            //  Updates
            GetThumbnail();
            GetRecommendedMovieInfo();
        }

        /// <summary>
        /// Detaches the same handlers. Removing a newly built delegate works because delegate
        /// equality compares the target and the method. Without this, the event sources would keep
        /// referencing and calling the page after it unloads.
        /// </summary>
        private void page_Unloaded(object sender, RoutedEventArgs e)
        {
            DownloadAPI.getBonusAssetURLCompleted -= new Valletra.Venue.CNDownloadAPI.getBonusAssetURLCompletedEventHandler(getBonusAssetURLCompleted);
            EvbeTecStore.BrowseAPI.getRecommendedTitlesCompleted -= new CNBrowseAPI.getRecommendedTitlesCompletedEventHandler(getRecommendedTitlesCompleted);
            EvbeTecStore.BrowseAPI.getTitlesByNavigationCompleted -= new CNBrowseAPI.getTitlesByNavigationCompletedEventHandler(getTitlesByNavigationCompleted);
        }


        /// <summary>
        /// Switches the overlay that covers all four rows and the spinner's animation together.
        /// Every bonus-asset completion calls it with false.
        /// </summary>
        private void ShowBusySpinner(bool show)
        {
            BusySpinner.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            Spinner.AutoShow = show;
        }

        #region Properties
        /// <summary>
        /// Read-only outside the page. The private setter refreshes the info visibility each time
        /// the title changes.
        /// </summary>
        public TitleListingResponse MovieTitle
        {
            get
            {
                return _MovieTitle;
            }
            private set
            {
                _MovieTitle = value;
                UpdateSynopsisText();
            }
        }
        private TitleListingResponse _MovieTitle;


        #endregion

        /// <summary>
        /// Handles SelectCmd from a suggestion button, whose parameter is the bound TitleListing.
        /// The full record is fetched with a blocking web call, then SelectCmd is raised again with
        /// the full record and EvbeTecStore.Instance as the target.
        /// </summary>
        private void cmdSelect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TitleListing title = e.Parameter as TitleListing;
            if (title != null)
            {
                try
                {
                    TitleListingResponse tListing = EvbeTecStore.BrowseAPI.getTitleListing(title.TitleID);
                    // A non-zero ResponseCode is dropped with no message. Only thrown exceptions
                    // reach the error window.
                    if (tListing.ResponseCode == 0)
                        EvbeTecStore.SelectCmd.Execute(tListing, EvbeTecStore.Instance);
                }
                catch (Exception ex)
                {
                    TraceOut.Info("An error occured: {0}", ex.Message);
                    // Walks to the innermost exception because showErrorWindow picks its text by
                    // matching substrings of that message.
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }
                    showErrorWindow(ex.Message);
                }
            }
        }

        /// <summary>
        /// ThumbnailCache receives the title and the target Image and sets the picture itself.
        /// </summary>
        private void GetThumbnail()
        {
            if (MovieTitle != null)
            {
                ThumbnailCacheVenue cache = new ThumbnailCacheVenue(MovieTitle);
                cache.SetThumbnail(thumbnail);
            }
        }

        /// <summary>
        /// Clears the old suggestions and issues a new token, so any reply still in flight for an
        /// earlier request is ignored.
        /// </summary>
        private void GetRecommendedMovieInfo()
        {
            if (MovieTitle != null)
            {
                RecommendedMovies.Clear();
                _recommendedUserState = Guid.NewGuid();
                try
                {
                    // Only a throw while the call is being started lands here. Service failures
                    // arrive later in getRecommendedTitlesCompleted.
                    EvbeTecStore.BrowseAPI.getRecommendedTitlesAsync(MovieTitle.TitleID, _recommendedUserState);
                }
                catch (Exception ex)
                {
                    TraceOut.Info("An error occured: {0}", ex.Message);
                }
            }
        }

        private void getRecommendedTitlesCompleted(object sender, CNBrowseAPI.getRecommendedTitlesCompletedEventArgs e)
        {
            // The boxed Guids are compared by reference, so only the exact object stored in
            // _recommendedUserState matches, not merely an equal Guid.
            if (!e.Cancelled && e.UserState == _recommendedUserState)
            {
                try
                {
                    RecommendedTitlesResponse response = e.Result;
                    if (response.ResponseCode == 0)
                    {
                        // Takes at most four titles. For example, 6 returned gives 4 added, while
                        // 2 returned gives 2 added and starts the fallback below.
                        int listSize = Math.Min(response.Titles.Length, MAX_RECOMENDED_TITLES);
                        for (int i = 0; i < listSize; i++)
                            RecommendedMovies.Add(response.Titles[i]);

                        // if there aren't enough recommended titles, get some new releases
                        if (RecommendedMovies.Count < MAX_RECOMENDED_TITLES)
                        {
                            TraceOut.Info("No recommended titles found. Recommending top {0} new releases.", MAX_RECOMENDED_TITLES);
                            _defaultTitlesUserState = Guid.NewGuid();
                            
                            // Asks for up to TITLES_TO_FETCH titles of any purchase type under a
                            // new token. getTitlesByNavigationCompleted then fills the remaining
                            // slots.
                            EvbeTecStore.BrowseAPI.getTitlesByNavigationAsync(_GenreID_Movies_MostPopular, 1, TITLES_TO_FETCH, StreamAPIPurchaseType.any, _defaultTitlesUserState);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // e.Result rethrows the call's error, so a failed request also ends up here
                    // and hides the suggestion panel.
                    TraceOut.Error(ex);
                    // Hide the suggestion panel on any exception
                    suggestionPanel.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Adds popular titles to the list until it holds MAX_RECOMENDED_TITLES entries.
        /// </summary>
        private void getTitlesByNavigationCompleted(object sender, CNBrowseAPI.getTitlesByNavigationCompletedEventArgs e)
        {
            if (!e.Cancelled && e.UserState == _defaultTitlesUserState)
            {
                try
                {
                    GetTitlesResponse response = e.Result;
                    if (response.ResponseCode == 0)
                    {
                        // Stops as soon as four suggestions exist. For example, with 2 recommended
                        // titles already present, scanning ends once two new titles have been
                        // added.
                        for (int i = 0; (i < response.Titles.Length) && (RecommendedMovies.Count < MAX_RECOMENDED_TITLES); i++)
                        {
                            // Linear scan of at most four entries, looking for a title with the
                            // same TitleID.
                            bool foundMatch = false;
                            foreach (TitleListing title in RecommendedMovies)
                            {
                                if (title.TitleID == response.Titles[i].TitleID)
                                {
                                    foundMatch = true;
                                    break;
                                }
                            }

                            // Skips the title this page is showing as well as titles already
                            // listed.
                            if ((response.Titles[i].TitleID != MovieTitle.TitleID) && !foundMatch)
                                RecommendedMovies.Add(response.Titles[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceOut.Error(ex);
                    // Hides the panel through a queued dispatcher callback. The anonymous delegate
                    // returns null because DispatcherOperationCallback requires a return value.
                    suggestionPanel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                    {
                        suggestionPanel.Visibility = Visibility.Hidden;
                        return null;
                    }), null);
                }
            }
        }

        /// <summary>
        /// Sets up the trailer, rent and buy buttons, the portable label and the initial focus from
        /// MovieTitle. Each purchase button takes its price text from the first product of its
        /// type. Any button with no matching product ends disabled with a not-available label.
        /// </summary>
        private void SetActionBarSettings()
        {
            bool hasRentableFormat = false;
            bool hasBuyableFormat = false;
            bool hasTrailerFormat = false;
            if (MovieTitle != null)
            {
                // One trailer bonus asset is enough to show the trailer button, and the loop stops
                // at the first.
                foreach (BonusAsset bonus in MovieTitle.BonusAssets)
                {
                    if (bonus.BonusType == BonusAssetType.Trailer)
                    {
                        _TrailerButton.Visibility = System.Windows.Visibility.Visible;
                        hasTrailerFormat = true;
                        break;
                    }
                }
                // With purchase disabled, the product loop is skipped. hasBuyableFormat and
                // hasRentableFormat stay false, so the not-available text below is still assigned
                // to the hidden buttons.
                if (_disablePurchase)
                {
                    _RentButton.Visibility = Visibility.Collapsed;
                    _BuyButton.Visibility = Visibility.Collapsed;
                }                
                else
                {
                    bool hasPortable = false;
                    foreach (ProductListing product in MovieTitle.AvailableProducts)
                    {                    
                        switch (product.PurchaseType)
                        {
                            case StreamAPIPurchaseType.buy:
                                // Only the first buy product is used, and later ones are ignored
                                // even if cheaper.
                                if (!hasBuyableFormat)
                                {
                                    // The resource string is a format pattern that receives the
                                    // price as {0}. A zero or negative price uses the free text
                                    // instead.
                                    if (product.Price > 0)
                                        _BuyButton.Content = string.Format(this.TryFindResource("buy") as string, product.Price);
                                    else
                                        _BuyButton.Content = this.TryFindResource("buyfree");
                                    _BuyButton.IsEnabled = true;
                                    hasBuyableFormat = true;
                                }
                                break;
                            case StreamAPIPurchaseType.rent:
                                if (!hasRentableFormat)
                                {
                                    if (product.Price > 0)
                                        _RentButton.Content = string.Format(this.TryFindResource("rent") as string, product.Price);
                                    else
                                        _RentButton.Content = this.TryFindResource("rentfree");
                                
                                    _RentButton.IsEnabled = true;
                                    hasRentableFormat = true;
                                }
                                break;
                        }

                        // The portable check covers every product, whatever its purchase type. The
                        // label shows if any product offers a PORTABLE profile.
                        foreach (FileProfile profile in product.AvailableAssets)
                        {
                            if (profile == FileProfile.PORTABLE)
                            {
                                hasPortable = true;
                            }
                        }
                    }

                    if (hasPortable)
                    {
                        _PortableLabel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _PortableLabel.Visibility = Visibility.Hidden;
                    }
                }
            }
            // These checks run after the loop in every case, including a null MovieTitle, so a
            // missing format always leaves its button disabled with not-available text.
            if (!hasBuyableFormat)
            {
                _BuyButton.IsEnabled = false;
                _BuyButton.Content = this.TryFindResource("Store.Buy_NotAvail") as string;

            }
            if (!hasRentableFormat)
            {
                _RentButton.IsEnabled = false;
                _RentButton.Content = this.TryFindResource("Store.Rent_NotAvail") as string;
            }
            if (!hasTrailerFormat)
            {
                _TrailerButton.Visibility = Visibility.Collapsed;
            }
            
            // The whole bar collapses only when purchases are disabled and there is no trailer,
            // because then nothing in it could be used.
            if (_disablePurchase && !hasTrailerFormat)
            {
                _ButtonBar.Visibility = Visibility.Collapsed;
            }
            else
            {
                _ButtonBar.Visibility = Visibility.Visible;
            }

            // Focus goes to the first usable button in the order trailer, rent, buy. No button
            // gets focus if all are unavailable.
            if (hasTrailerFormat)
            {
                _TrailerButton.Focus();
            }
            else if (hasRentableFormat)
            {
                _RentButton.Focus();
            }
            else if (hasBuyableFormat)
            {
                _BuyButton.Focus();
            }



        }

        /// <summary>
        /// Hides each label and value pair whose field is null or empty, so the info grid has no
        /// blank rows. It does anything only after the page has loaded.
        /// </summary>
        private void UpdateSynopsisText()
        {
            if (IsLoaded)
            {
                if (MovieTitle != null)
                {
                    SynopsisInfo.Visibility = Visibility.Visible;
                    SynopsisText.Visibility = 
                        string.IsNullOrEmpty(MovieTitle.Synopsys) 
                            ? Visibility.Collapsed 
                            : Visibility.Visible;

                    RatingLabel.Visibility = 
                        string.IsNullOrEmpty(MovieTitle.MPAARating) 
                            ? Visibility.Collapsed 
                            : Visibility.Visible;

                    RatingText.Visibility =
                        string.IsNullOrEmpty(MovieTitle.MPAARating)
                            ? Visibility.Collapsed
                            : Visibility.Visible;

                    // Run time has one extra case: the exact text "0 minutes." also counts as
                    // missing.
                    if (string.IsNullOrEmpty(MovieTitle.RunTime) || MovieTitle.RunTime == "0 minutes.")
                    {
                        RunTimeLabel.Visibility = Visibility.Collapsed;
                        RunTimeText.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        RunTimeLabel.Visibility = Visibility.Visible;
                        RunTimeText.Visibility = Visibility.Visible;
                    }
                    
                    StarringLabel.Visibility =
                        string.IsNullOrEmpty(MovieTitle.Actors)
                            ? Visibility.Collapsed
                            : Visibility.Visible;

                    StarringText.Visibility =
                        string.IsNullOrEmpty(MovieTitle.Actors)
                            ? Visibility.Collapsed
                            : Visibility.Visible;
                    
                    DirectorLabel.Visibility =
                        string.IsNullOrEmpty(MovieTitle.Directors)
                            ? Visibility.Collapsed
                            : Visibility.Visible;

                    DirectorText.Visibility =
                        string.IsNullOrEmpty(MovieTitle.Directors)
                            ? Visibility.Collapsed
                            : Visibility.Visible;

                    CopyrightLabel.Visibility =
                        string.IsNullOrEmpty(MovieTitle.Copyright)
                            ? Visibility.Collapsed
                            : Visibility.Visible;

                    CopyrightText.Visibility =
                        string.IsNullOrEmpty(MovieTitle.Copyright)
                            ? Visibility.Collapsed
                            : Visibility.Visible;
                }
                else
                {
                    // With no title, the whole text block collapses, including the title name.
                    SynopsisInfo.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Requests a playback URL for the first trailer asset under a fresh token. The busy
        /// overlay shows until getBonusAssetURLCompleted clears it.
        /// </summary>
        private void TrailerButton_Click(object sender, RoutedEventArgs e)
        {
            if (MovieTitle != null)
            {
                foreach (BonusAsset bonus in MovieTitle.BonusAssets)
                {
                    if (bonus.BonusType == BonusAssetType.Trailer)
                    {
                        _bonusAssetUserState = Guid.NewGuid();
                        ShowBusySpinner(true);
                        
                        try
                        {
                            DownloadAPI.getBonusAssetURLAsync(bonus.BonusAssetID, _bonusAssetUserState);
                        }
                        catch (Exception ex)
                        {
                            ShowBusySpinner(false);
                            TraceOut.Info("An error occured: {0}", ex.Message);
                            while (ex.InnerException != null)
                            {
                                ex = ex.InnerException;
                            }
                            showErrorWindow(ex.Message);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks localized title and body resources by matching substrings of the exception
        /// message. The timeout pair is the default, "The remote name" selects the not-connected
        /// pair, and "clocks" selects the clock pair.
        /// </summary>
        private void showErrorWindow(string message)
        {
            string title = "Store.Error_TimeoutTitle";
            string text = "Store.Error_TimeoutExplain";
            if (message.Contains("The remote name"))
            {
                title = "Store.Error_NotConnectedTitle";
                text = "Store.Error_NotConnectedExplain";
            }
            else if (message.Contains("clocks"))
            {
                title = "Store.Error_ClockTitle";
                text = "Store.Error_ClockExplain";
            }
                
            // TryFindResource returns null for a missing key, and the null is passed on as the
            // string.
            MessageDialog.ShowMessage(this.TryFindResource(title) as string, this.TryFindResource("Store.Error_CannotContact") as string, this.TryFindResource(text) as string, this.TryFindResource("TextCommon.Ok") as string);
        }

        /// <summary>
        /// Rent and buy only package the current title and purchase type. The purchase flow itself
        /// runs in EvbeTecStore.PurchaseCmd, with the store instance as the target.
        /// </summary>
        private void RentButton_Click(object sender, RoutedEventArgs e)
        {
            PurchaseData purchaseData = new PurchaseData();
            purchaseData.TitleListing = MovieTitle;
            purchaseData.PurchaseType = StreamAPIPurchaseType.rent;
            EvbeTecStore.PurchaseCmd.Execute(purchaseData, EvbeTecStore.Instance);
        }

        private void BuyButton_Click(object sender, RoutedEventArgs e)
        {
            PurchaseData purchaseData = new PurchaseData();
            purchaseData.TitleListing = MovieTitle;
            purchaseData.PurchaseType = StreamAPIPurchaseType.buy;
            EvbeTecStore.PurchaseCmd.Execute(purchaseData, EvbeTecStore.Instance);
        }

        /// <summary>
        /// On a zero ResponseCode the trailer plays through EvbeTecStore.Instance.PlayUrl with
        /// the title name. Otherwise, including a null Result, the no-trailer message is shown.
        /// </summary>
        private void getBonusAssetURLCompleted(object sender, Valletra.Venue.CNDownloadAPI.getBonusAssetURLCompletedEventArgs e)
        {
            if (!e.Cancelled && e.UserState == _bonusAssetUserState)
            {
                try
                {
                    //  If the response was valid, send it onto the Media Player...

                    if (e.Result != null && e.Result.ResponseCode == ConditionCode.ok)
                    {
                        EvbeTecStore.Instance.PlayUrl(e.Result.URL, MovieTitle.TitleName);
                    }
                    else
                    {
                        MessageDialog.ShowMessage(
                            this.TryFindResource("Confirm.NoTrailer_Title") as string, 
                            this.TryFindResource("Confirm.NoTrailer_Message") as string, 
                            this.TryFindResource("Confirm.NoTrailer_Message2") as string, 
                            this.TryFindResource("Confirm.NoTrailer_Message3") as string, 
                            this.TryFindResource("TextCommon.Ok") as string,
                            null, 
                            MessageDialog.ButtonBehaviors.Button2IsCancel);
                    }
                    ShowBusySpinner(false);
                }
                catch (Exception ex)
                {
                    // Exceptions here, including errors rethrown by e.Result, choose the error
                    // text from the innermost message, as the other paths do.
                    ShowBusySpinner(false);
                    TraceOut.Info(ex.Message);
                    if (ex.InnerException != null)
                    {
                        TraceOut.Info(ex.InnerException.Message);
                    }
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }
                    showErrorWindow(ex.Message);
                }
            }
            // Runs for every completion, including cancelled or stale ones, so any reply clears
            // the overlay.
            ShowBusySpinner(false);
        }

        #region dependency properties
        /// <summary>
        /// A dependency property, so the XAML ItemsControl follows replacement of the collection.
        /// Adds and clears reach it through ObservableCollection notifications.
        /// </summary>
        public ObservableCollection<TitleListing>  RecommendedMovies
        {
            get { return (ObservableCollection<TitleListing>)GetValue(RecommendedMoviesProperty); }
            set { SetValue(RecommendedMoviesProperty, value); }
        }

        public static readonly DependencyProperty RecommendedMoviesProperty =
            DependencyProperty.Register("RecommendedMovies", typeof(ObservableCollection<TitleListing>), typeof(DetailView), new UIPropertyMetadata(new ObservableCollection<TitleListing>()));

        #endregion

        #region MouseActions

        /// <summary>
        /// Last pointer position relative to the page, used as the origin of the next drag step.
        /// </summary>
        private Point _previousLoc;

        /// <summary>
        /// Starts a drag-to-scroll gesture on the synopsis area.
        /// </summary>
        private void SynopsisInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                _previousLoc = e.GetPosition(this);
            }
        }

        /// <summary>
        /// Re-anchors when the pointer enters with the button already held. Without this, the first
        /// move would jump by the distance travelled outside the area.
        /// </summary>
        private void SynopsisInfo_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _previousLoc = e.GetPosition(this);
            }
        }

        private void SynopsisInfo_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point nextLoc = e.GetPosition(this);

                // The content follows the pointer. For example, moving down 30 units from offset
                // 100 gives offset 70.
                double newOffset = _ScrollViewer.VerticalOffset - nextLoc.Y + _previousLoc.Y;

                // The new offset is clamped to the range 0 to ScrollableHeight before scrolling.
                if (newOffset > _ScrollViewer.ScrollableHeight)
                {
                    newOffset = _ScrollViewer.ScrollableHeight;
                }
                if (newOffset < 0) {
                    newOffset = 0;
                }
                _ScrollViewer.ScrollToVerticalOffset(newOffset);

                // Storing the new point means each move applies only its own delta.
                _previousLoc = nextLoc;
            }
        }

        #endregion
    }
}
