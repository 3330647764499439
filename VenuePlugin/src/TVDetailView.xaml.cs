/*
 * Shows one title's details: thumbnail, synopsis fields that appear only when filled in, rent, buy
 * and trailer buttons, and up to four recommended titles. On load the page subscribes to
 * completion events on the shared browse and download services and starts asynchronous requests.
 * Each request carries a fresh Guid user state kept in a field, and each completion handler acts
 * only when its reply carries that same object, so replies meant for other pages or earlier
 * requests are ignored. If fewer than four recommendations arrive, a second request for a fixed
 * genre list fills the gap. Unload removes the handlers; select, rent, buy and trailer playback
 * are passed to the active store.
 */
using Framework;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Welrano.RCPlugin.Venue.CNBrowseAPI;
using Valletra.Venue.CNDownloadAPI;
using PelvaNia.Framework;
using static Valletra.Venue.AuthenticationService;
using CNDownloadAPI = Valletra.Venue.CNDownloadAPI;
using SettingsAndPrefs;

namespace Welrano.RCPlugin.Venue
{
	public partial class TVDetailView : Page
	{
        /// <summary>
        /// Cap on the recommended list; both the direct recommendations and the fallback fill stop
        /// once the collection holds this many.
        /// </summary>
        private const int MAX_RECOMENDED_TITLES = 4;
        /// <summary>
        /// Page size of the fallback request, larger than the cap so there is room to skip entries
        /// that are already listed or are the current title.
        /// </summary>
        private const int TITLES_TO_FETCH = 15;

		/// <summary>
		/// Movie ID of the Movies: Most Popular genre.
		/// </summary>
		private const int _GenreID_Movies_MostPopular = 9009403;

		/// <summary>
		/// A reference-type default in property metadata is one object shared by every instance, so
		/// each constructor assigns its own collection before InitializeComponent to keep pages
		/// from sharing recommendations.
		/// </summary>
		public static readonly DependencyProperty RecommendedMoviesProperty =
            DependencyProperty.Register("RecommendedMovies", typeof(ObservableCollection<TitleListing>), typeof(TVDetailView),
                new UIPropertyMetadata(new ObservableCollection<TitleListing>())
            );

        /// <summary>
        /// Token of the latest recommendation request; replaced on each call so a reply to an older
        /// request no longer matches.
        /// </summary>
        private object _recommendedUserState;
        private object _bonusAssetUserState;
        /// <summary>
        /// Token of the fallback most-popular request, set only when the recommendations came up
        /// short.
        /// </summary>
        private object _defaultTitlesUserState;
		/// <summary>
		/// When true, rent and buy are hidden, and the whole button bar is hidden too if the title
		/// has no trailer.
		/// </summary>
		private bool _disablePurchase = false;

        /// <summary>
        /// With no title, load collapses the synopsis, disables rent and buy, and starts no
        /// thumbnail or recommendation request.
        /// </summary>
        public TVDetailView()
        {
			RecommendedMovies = new ObservableCollection<TitleListing>();
			InitializeComponent();
		}

		public TVDetailView(TitleListingResponse response)
		{
			// Assigned before InitializeComponent; the setter's UpdateSynopsisText returns early
			// because the page is not loaded yet, and page_Loaded runs it again.
			MovieTitle = response;

			RecommendedMovies = new ObservableCollection<TitleListing>();
			InitializeComponent();
		}

		/// <summary>
		/// The string argument is not read; it only picks this overload, which keeps the rent
		/// button collapsed. That must come after InitializeComponent, which creates the named
		/// elements.
		/// </summary>
		public TVDetailView(TitleListingResponse response, string str)
		{
			MovieTitle = response;

			RecommendedMovies = new ObservableCollection<TitleListing>(); 
			InitializeComponent();

			_RentButton.Visibility = Visibility.Collapsed;
		}

		public TVDetailView(TitleListingResponse response, bool disablePurchase)
		{
			MovieTitle = response;
			_disablePurchase = disablePurchase;

			RecommendedMovies = new ObservableCollection<TitleListing>();
			InitializeComponent();
		}

        /// <summary>
        /// Buttons and synopsis visibility are set before the handlers are attached, and the
        /// handlers are attached before the requests start, so no completion can arrive unhandled.
        /// </summary>
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
			BitmapImage partnerLogo = PartnerBrandLoader.GetPartnerLogo(Settings.Registry.TLA);
			if (partnerLogo != null)
			{
				PartnerLogo.Source = partnerLogo;
			}
			BitmapImage brandLogo = PartnerBrandLoader.GetBrandLogo();
			if (brandLogo != null)
			{
				BrandLogo.Source = brandLogo;
			}

			SetActionBarSettings();
			UpdateSynopsisText();

            // Set up event handling.
            DownloadAPI.getBonusAssetURLCompleted += new CNDownloadAPI.getBonusAssetURLCompletedEventHandler(getBonusAssetURLCompleted);
            // These services are static and shared, so every open detail page gets every
            // completion; the user-state checks in the handlers sort them out.
            EvbeTecStore.BrowseAPI.getRecommendedTitlesCompleted += new getRecommendedTitlesCompletedEventHandler(getRecommendedTitlesCompleted);
            EvbeTecStore.BrowseAPI.getTitlesByNavigationCompleted += new getTitlesByNavigationCompletedEventHandler(getTitlesByNavigationCompleted);

			GetThumbnail();
			GetRecommendedMovieInfo();
		}

        /// <summary>
        /// Removing with new delegate instances works because delegates compare equal when target
        /// and method match.
        /// </summary>
        private void page_Unloaded(object sender, RoutedEventArgs e)
        {
			// Tear down event handling.
			DownloadAPI.getBonusAssetURLCompleted -= new CNDownloadAPI.getBonusAssetURLCompletedEventHandler(getBonusAssetURLCompleted);
			EvbeTecStore.BrowseAPI.getRecommendedTitlesCompleted -= new getRecommendedTitlesCompletedEventHandler(getRecommendedTitlesCompleted);
			EvbeTecStore.BrowseAPI.getTitlesByNavigationCompleted -= new getTitlesByNavigationCompletedEventHandler(getTitlesByNavigationCompleted);
        }

        private void ShowBusySpinner(bool show)
        {
            BusySpinner.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            // The spinner's own auto-show flag is switched with the visibility so both agree.
            Spinner.AutoShow = show;
        }

		public TitleListingResponse MovieTitle
		{
			get { return _MovieTitle; }

			// Private: a title is set only through the constructors, and each change refreshes the
			// synopsis fields.
			private set
			{
				_MovieTitle = value;
				UpdateSynopsisText();
			}
		}
		private TitleListingResponse _MovieTitle;

		private void cmdSelect_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The parameter is the clicked recommended listing; any other parameter type is
			// ignored.
			TitleListing recommendedMovie = e.Parameter as TitleListing;
			if (recommendedMovie != null)
			{
				try
				{
					// Fetches the full listing synchronously on the UI thread. Only response code
					// 0 opens it; any other code does nothing visible.
					TitleListingResponse response = EvbeTecStore.BrowseAPI.getTitleListing(recommendedMovie.TitleID);
					if (response.ResponseCode == 0)
					{
						EvbeTecStore.SelectCmd.Execute(response, EvbeTecStore.Instance);
					}
				}
				catch (Exception ex)
				{
					UTrace.TraceOut.Info("An error occured: {0}",ex.Message);

					// Walks to the innermost exception because showErrorWindow chooses its message
					// by matching that text.
					while (ex.InnerException != null)
					{
						ex = ex.InnerException;
					}
                    showErrorWindow(ex.Message);
				}
			}
		}

		private void GetThumbnail()
		{
			if (MovieTitle != null)
			{
                ThumbnailCacheVenue cache = new ThumbnailCacheVenue(MovieTitle);
                cache.SetThumbnail(thumbnail);
			}
		}

		private void GetRecommendedMovieInfo()
		{
			if (MovieTitle != null)
			{
				// Cleared before the request so a reload does not stack a second set of titles
				// onto the old one.
				RecommendedMovies.Clear();

                _recommendedUserState = Guid.NewGuid();
				try
				{
                    EvbeTecStore.BrowseAPI.getRecommendedTitlesAsync(MovieTitle.TitleID, _recommendedUserState);
				}
                catch (Exception ex)
				{
					UTrace.TraceOut.Info("An error occured: {0}",ex.Message);
				}
			}
        }

        void getRecommendedTitlesCompleted(object sender, getRecommendedTitlesCompletedEventArgs e)
        {
            // == on object compares references, so only the exact Guid object passed with the
            // request matches.
            if (!e.Cancelled && e.UserState == _recommendedUserState)
            {
                try
                {
                    RecommendedTitlesResponse recommendedTitlesResponse = e.Result;
                    if (recommendedTitlesResponse.ResponseCode == 0)
                    {
                        // Example: three titles returned gives titlesToShow 3, the count stays
                        // below 4, and the fallback request below is started.
                        int titlesToShow = Math.Min(recommendedTitlesResponse.Titles.Length, MAX_RECOMENDED_TITLES);
                        for (int i = 0; i < titlesToShow; i++)
                        {
                            RecommendedMovies.Add(recommendedTitlesResponse.Titles[i]);
                        }

                        //If we did not get a recommendation for top 4 titles, let's show the 4 top seller titles.
                        if (RecommendedMovies.Count < MAX_RECOMENDED_TITLES)
                        {
                            UTrace.TraceOut.Info("No recommended titles found. Recommending top {0} new releases.", MAX_RECOMENDED_TITLES);
                            
                            _defaultTitlesUserState = Guid.NewGuid();
                            // Asks for page 1 of the fixed most-popular genre, any purchase type,
                            // TITLES_TO_FETCH entries.
                            EvbeTecStore.BrowseAPI.getTitlesByNavigationAsync(_GenreID_Movies_MostPopular, 1, TITLES_TO_FETCH, StreamAPIPurchaseType.any, _defaultTitlesUserState);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UTrace.TraceOut.Error(ex);
                }
            }
        }

        void getTitlesByNavigationCompleted(object sender, getTitlesByNavigationCompletedEventArgs e)
        {
            if (!e.Cancelled && e.UserState == _defaultTitlesUserState)
            {
                try
                {
                    GetTitlesResponse topTitlesResponse = e.Result;
                    if (topTitlesResponse.ResponseCode == 0)
                    {
                        // Stops at the end of the list or as soon as the cap is reached. Example:
                        // with 3 already shown, the first entry that is neither listed nor the
                        // current title fills the last slot.
                        for (int i = 0; i < topTitlesResponse.Titles.Length && RecommendedMovies.Count < MAX_RECOMENDED_TITLES; i++)
                        {
                            bool exists = false;
                            foreach (TitleListing t in RecommendedMovies)
                            {
                                if (t.TitleID == topTitlesResponse.Titles[i].TitleID)
                                {
                                    exists = true;
                                    break;
                                }
                            }

                            // The title being viewed is never recommended to itself.
                            if (topTitlesResponse.Titles[i].TitleID != MovieTitle.TitleID && !exists)
                            {
                                RecommendedMovies.Add(topTitlesResponse.Titles[i]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    UTrace.TraceOut.Error(ex);
                }
            }
        }

		/// <summary>
		/// Sets button visibility, labels, enabled state and initial focus from the title's bonus
		/// assets and products.
		/// </summary>
		private void SetActionBarSettings()
		{
			bool hasRent = false;
			bool hasBuy = false;
            bool foundTrailer = false;

			if (MovieTitle != null)
			{
				// The trailer button is shown if any bonus asset is a trailer.
				foreach (BonusAsset bonus in MovieTitle.BonusAssets)
				{
					if (bonus.BonusType == BonusAssetType.Trailer)
					{
						_TrailerButton.Visibility = Visibility.Visible;
                        foundTrailer = true;
						break;
					}
				}

				if (_disablePurchase)
				{
					_RentButton.Visibility = Visibility.Collapsed;
					_BuyButton.Visibility = Visibility.Collapsed;
				}
				else
				{
					// If several products share a purchase type, the last one's price ends up in
					// the label. The price is formatted into a localized resource string.
					foreach (ProductListing product in MovieTitle.AvailableProducts)
					{
						if (product.PurchaseType == StreamAPIPurchaseType.buy)
						{
							_BuyButton.Content = string.Format(TryFindResource("buy") as string, product.Price);
							_BuyButton.IsEnabled = true;
							hasBuy = true;
						}
						else if (product.PurchaseType == StreamAPIPurchaseType.rent)
						{
							_RentButton.Content = string.Format(TryFindResource("rent") as string, product.Price);
							_RentButton.IsEnabled = true;
							hasRent = true;
						}
					}
				}
			}

			// Also covers the no-title and purchase-disabled cases, since the flags stay false
			// then.
			if (!hasBuy)
			{
				_BuyButton.IsEnabled = false;
                _BuyButton.Content = TryFindResource("Store.Buy_NotAvail") as string;
			}

			if (!hasRent)
			{
				_RentButton.IsEnabled = false;
                _RentButton.Content = TryFindResource("Store.Rent_NotAvail") as string;
			}

            if (!foundTrailer)
            {
                _TrailerButton.Visibility = Visibility.Collapsed;
            }

			// With purchase disabled and no trailer, no button would be usable, so the bar is
			// hidden.
			if (_disablePurchase && !foundTrailer)
			{
				_ButtonBar.Visibility = Visibility.Collapsed;
			}
			else
			{
				_ButtonBar.Visibility = Visibility.Visible;
			}

            // Focus order of preference is trailer, then rent, then buy; with none available,
            // focus is not moved.
            if (foundTrailer)
            {
                _TrailerButton.Focus();
            }
            else if (hasRent)
            {
                _RentButton.Focus();
            }
            else if (hasBuy)
            {
                _BuyButton.Focus();
            }
		}

		private void UpdateSynopsisText()
		{
			// Named elements are only reliable after load, so the call from the property setter
			// during construction does nothing.
			if (!this.IsLoaded)
			{
				return;
			}

            if (MovieTitle != null)
            {
                SynopsisInfo.Visibility = Visibility.Visible;

                SynopsisText.Visibility = String.IsNullOrEmpty(MovieTitle.Synopsys) ? Visibility.Collapsed : Visibility.Visible;

                RatingLabel.Visibility = String.IsNullOrEmpty(MovieTitle.MPAARating) ? Visibility.Collapsed : Visibility.Visible;
                RatingText.Visibility = String.IsNullOrEmpty(MovieTitle.MPAARating) ? Visibility.Collapsed : Visibility.Visible;

                // A run time of "0 minutes." is treated the same as a missing one.
                if (String.IsNullOrEmpty(MovieTitle.RunTime) || MovieTitle.RunTime == "0 minutes.")
                {
                    RunTimeLabel.Visibility = Visibility.Collapsed;
                    RunTimeText.Visibility = Visibility.Collapsed;
                }
                else
                {
                    RunTimeLabel.Visibility = Visibility.Visible;
                    RunTimeText.Visibility = Visibility.Visible;
                }

                StarringLabel.Visibility = String.IsNullOrEmpty(MovieTitle.Actors) ? Visibility.Collapsed : Visibility.Visible;
                StarringText.Visibility = String.IsNullOrEmpty(MovieTitle.Actors) ? Visibility.Collapsed : Visibility.Visible;

                DirectorLabel.Visibility = String.IsNullOrEmpty(MovieTitle.Directors) ? Visibility.Collapsed : Visibility.Visible;
                DirectorText.Visibility = String.IsNullOrEmpty(MovieTitle.Directors) ? Visibility.Collapsed : Visibility.Visible;

                CopyrightLabel.Visibility = String.IsNullOrEmpty(MovieTitle.Copyright) ? Visibility.Collapsed : Visibility.Visible;
                CopyrightText.Visibility = String.IsNullOrEmpty(MovieTitle.Copyright) ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                SynopsisInfo.Visibility = Visibility.Collapsed;
            }
		}

		/// <summary>
		/// Requests the stream address of the first trailer asset only; playback starts in
		/// getBonusAssetURLCompleted.
		/// </summary>
		private void TrailerButton_Click(object sender, RoutedEventArgs e)
		{
			if (MovieTitle != null)
			{
				foreach (BonusAsset bonus in MovieTitle.BonusAssets)
				{
					if (bonus.BonusType == BonusAssetType.Trailer)
					{
                        // New token per click, so a reply to an earlier click is ignored.
                        _bonusAssetUserState = Guid.NewGuid();
						ShowBusySpinner(true);
						// Play Trailer recieved from web service
						try
						{
                            DownloadAPI.getBonusAssetURLAsync(bonus.BonusAssetID, _bonusAssetUserState);
						}
						catch (Exception ex)
						{
							UTrace.TraceOut.Info("An error occured: {0}",ex.Message);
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
        /// The message text picks a resource key pair: host-name failures read as not connected,
        /// clock mismatches as a clock problem, and anything else as a timeout.
        /// </summary>
        private void showErrorWindow(string message)
        {
            string title = "Store.Error_TimeoutTitle";
            string explain = "Store.Error_TimeoutExplain";
            if (message.Contains("The remote name"))
            {
                title = "Store.Error_NotConnectedTitle";
                explain = "Store.Error_NotConnectedExplain";
            }
            else if (message.Contains("clocks"))
            {
                title = "Store.Error_ClockTitle";
                explain = "Store.Error_ClockExplain";
            }
            MessageDialog.ShowMessage(TryFindResource(title) as string, TryFindResource("Store.Error_CannotContact") as string, TryFindResource(explain) as string,
                TryFindResource("TextCommon.Ok") as string, null);
        }

		private void RentButton_Click(object sender, RoutedEventArgs e)
		{
			// The current title is passed with the purchase type; the store's purchase command
			// does the rest.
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

        private void getBonusAssetURLCompleted(object sender, CNDownloadAPI.getBonusAssetURLCompletedEventArgs e)
        {
            if (!e.Cancelled && e.UserState == _bonusAssetUserState)
            {
                try
                {
                    // A null result or any code other than ok shows the no-trailer dialog rather
                    // than an error.
                    if (e.Result != null && e.Result.ResponseCode == CNDownloadAPI.ConditionCode.ok)
                    {
                        // Plays through the store instance, which follows the active store.
                        EvbeTecStore.Instance.PlayUrl(e.Result.URL, MovieTitle.TitleName);
                    }
                    else
                    {
                        MessageDialog.ShowMessage(TryFindResource("Confirm.NoTrailer_Title") as string, TryFindResource("Confirm.NoTrailer_Message") as string, TryFindResource("Confirm.NoTrailer_Message2") as string, TryFindResource("Confirm.NoTrailer_Message3") as string,
                            TryFindResource("TextCommon.Ok") as string, null, MessageDialog.ButtonBehaviors.Button2IsCancel);
                    }
                    ShowBusySpinner(false);
                }
                catch (Exception ex)
                {
                    ShowBusySpinner(false);
                    UTrace.TraceOut.Info(ex.Message);
                    if (ex.InnerException != null)
                    {
                        UTrace.TraceOut.Info(ex.InnerException.Message);
                    }
                    showErrorWindow(ex.Message);
                }
            }
            // Runs for every completion, matching or not, so the spinner is hidden on any
            // bonus-asset reply.
            ShowBusySpinner(false);
        }

		/// <summary>
		/// CLR wrapper over the dependency property, which the page's bindings use for the
		/// recommended list.
		/// </summary>
		public ObservableCollection<TitleListing> RecommendedMovies
		{
			set { SetValue(RecommendedMoviesProperty, value); }
			get { return (ObservableCollection<TitleListing>)GetValue(RecommendedMoviesProperty); }
		}

        #region Synopsis scrolling

        /// <summary>
        /// Last pointer position in page coordinates, used as the base for each drag step.
        /// </summary>
        Point _previousLoc;

        // When the mouse is pressed inside the synopsys grid, capture
        // the mouse position so we can scroll the content when the rail
        // is scrolled.
        private void SynopsisInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                _previousLoc = e.GetPosition(this);
            }
        }

        private void SynopsisInfo_MouseEnter(object sender, MouseEventArgs e)
        {
            // Starts tracking when the pointer enters with the button already held, so a drag that
            // begins outside still scrolls smoothly.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _previousLoc = e.GetPosition(this);
            }
        }

        private void SynopsisInfo_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Get the position
                Point currLoc = e.GetPosition(this);
                // Moves the content with the pointer. Example: offset 100, previous Y 200, current
                // Y 180 gives 100 - 180 + 200 = 120, so dragging up scrolls down. The result is
                // then clamped between 0 and ScrollableHeight.
                double newOffset = _ScrollViewer.VerticalOffset - currLoc.Y + _previousLoc.Y;
                if (newOffset > _ScrollViewer.ScrollableHeight)
                {
                    newOffset = _ScrollViewer.ScrollableHeight;
                }
                if (newOffset < 0)
                {
                    newOffset = 0;
                }
                // Scroll the synopsis content area by the total amount the mouse has moved since
                // last mouse down.
                _ScrollViewer.ScrollToVerticalOffset(newOffset);

                // Save the current position
                _previousLoc = currLoc;
            }
        }

        #endregion Synopsis scrolling
    }
}
