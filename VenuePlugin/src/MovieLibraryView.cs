/*
 * Movie library view that keeps a rental-only filter in step with a registry setting, builds its
 * genre list from the store's navigation tree, requests a title's details and runs paged searches.
 * Loaded subscribes to the setting's change event and Unloaded removes the handler, so a change
 * made while the view is not loaded is caught by comparing the stored flag on the next load. The
 * detail and search requests are asynchronous and pass _detailState or _searchUserState as their
 * state object.
 */
using System.Windows.Controls;
using System;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using Microsoft.Win32;
using Welrano.RCPlugin.Venue.CNBrowseAPI;
using Valletra.Venue.CNDownloadAPI;
using System.Windows;
using PelvaNia.Framework;
using System.Linq;

namespace Welrano.RCPlugin.Venue
{
    public class MovieLibraryView : LibraryView
    {
        public MovieLibraryView()
            : base()
        {
            Loaded += new System.Windows.RoutedEventHandler(MovieLibraryView_Loaded);
            Unloaded += new System.Windows.RoutedEventHandler(MovieLibraryView_Unloaded);
        }

        /// <summary>
        /// Pairs with the subscription in Loaded, so repeated loads do not leave several handlers
        /// attached.
        /// </summary>
        private void MovieLibraryView_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SettingsAndPrefs.Settings.Registry.ChangedShowOnlyRental -= new SettingsAndPrefs.Settings.Registry.ChangedShowOnlyRentalDelegate(Registry_ChangedShowOnlyRental);
        }

        private void MovieLibraryView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // A search still running from an earlier visit is stopped when the view loads again.
            if (_isRunningSearch)
            {
                StopSearch();
                _isRunningSearch = false;
            }

            // get a callback when they uncheck rentals
            SettingsAndPrefs.Settings.Registry.ChangedShowOnlyRental += new SettingsAndPrefs.Settings.Registry.ChangedShowOnlyRentalDelegate(Registry_ChangedShowOnlyRental);

            // in case any changes have occured while not in movies
            if (_showRentalMoviesOnly != (SettingsAndPrefs.Settings.Registry.ShowOnlyRental == 1))
            {
                // The flag is flipped and the handler is called with it, for example a stored
                // false while ShowOnlyRental is 1 becomes true and triggers a refresh.
                _showRentalMoviesOnly = !_showRentalMoviesOnly;
                Registry_ChangedShowOnlyRental(_showRentalMoviesOnly);
            }
        }

        /// <summary>
        /// The flag and the search count are reset even when offline; the refresh itself is queued
        /// on the Dispatcher so OnCategoryChanged runs on the UI thread after this handler returns.
        /// </summary>
        void Registry_ChangedShowOnlyRental(bool enabled)
        {
            _showRentalMoviesOnly = enabled;
            _searchTitleCount = 0;

            // If we don't have an internet connection we can't query for results
            if (!CommonUtility.SilentCheckInternet())
            {
                return;
            }

            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback(
                delegate(object data)
                {
                    OnCategoryChanged();
                    return null;
                }), null);
        }

        /// <summary>
        /// Keeps visible genres that sit directly under the movies node, other than its Genres
        /// node, plus those directly under Genres, other than Vault; entries are keyed by ID so a
        /// repeated ID keeps the last one.
        /// </summary>
        public override Dictionary<int, Genre> _getGenresFromCN()
        {
            Dictionary<int, Genre> genreList = new Dictionary<int, Genre>();
            try
            {
                // If we don't have an internet connection we can't query for results
                if (!CommonUtility.SilentCheckInternet())
                {
                    // The throw only routes the offline case into the catch below, which sets the
                    // load-error flag.
                    throw new Exception("The remote name");
                }
                GenreRequest genres = EvbeTecStore.BrowseAPI.getNavigation();

                foreach (Genre genre in genres.Genres)
                {
                    if (genre.Visible)
                    {
                        if (genre.ParentId == _GenreID_Movies && genre.ID != _GenreID_Movies_Genres)
                        {
                            genreList[genre.ID] = genre;
                        }
                        else if (genre.ParentId == _GenreID_Movies_Genres && genre.ID != _GenreID_Movies_Genres_Vault)
                        {
                            genreList[genre.ID] = genre;
                        }
                    }
                }

                // An empty reply from the service is flagged as a load error, as is an exception.
                if (genres.Genres.Length == 0)
                {
                    _error_loading_categories = true;
                }
            }
            catch (Exception)
            {
                // Whatever genres were gathered before the failure are still returned.
                _error_loading_categories = true;
            }
            return genreList;
        }

        // bring up the synopses view for the currently selected item
        protected override void OpenSynopsesScreen()
        {
            if (Carousel.CurrentItem >= 0 && Carousel.CurrentItem < Carousel.Count)
            {
                MovieItem item = Carousel.SelectedItem as MovieItem;
                // Placeholder items still showing the loading string cannot be opened.
                if (item != null && item.TitleListing != null && item.TitleListing.TitleName != null && item.TitleListing.TitleName != _LoadingString)
                {
	                try
	                {
		                // If we don't have an internet connection, let the user know they need to hook that up
		                if (!CommonUtility.SilentCheckInternet())
		                {
			                MessageDialog.ShowMessage((string)FindResource("Store.Error_NotConnectedTitle"), (string)FindResource("Store.Error_CannotContact"),
				                (string)FindResource("Store.Error_NotConnectedExplain"), null, (string)TryFindResource("TextCommon.Ok"), null,
				                MessageDialog.ButtonBehaviors.Button2IsCancel);
			                return;
		                }

		                ShowBusySpinner(true);

		                // A new Guid is stored and passed as the request's state, so each detail
		                // request carries its own token.
		                _detailState = Guid.NewGuid();
		                EvbeTecStore.BrowseAPI.getTitleListingAsync(item.TitleListing.TitleID, _detailState);
	                }
	                catch (Exception e)
	                {
		                // Walks to the innermost exception so its message is the one shown.
		                for (; e.InnerException != null; e = e.InnerException) { }
		                // hide the spinner in case it's up because of some previous task
		                ShowBusySpinner(false);
		                showErrorWindow(e.Message);
	                }
                }
            }
        }

        protected override void GetTitlesBySearch(int pageNumber)
        {
            // Requests 25 results per page, movies only, limited to rentals when the rental-only
            // flag is set and to any purchase type otherwise.
            EvbeTecStore.BrowseAPI.searchForTitleDetailAsync(_LastSearch, 25, pageNumber, _showRentalMoviesOnly ? Valletra.Venue.CNDownloadAPI.StreamAPIPurchaseType.rent : Valletra.Venue.CNDownloadAPI.StreamAPIPurchaseType.any, TitleTypeFilter.movies, _searchUserState);
        }

    }
}
