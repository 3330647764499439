/*
 * Shows a store library as a carousel of titles for one category or one search, and loads it in
 * pages of 25. Page one is requested on the UI thread. Its completion handler fills a cache list
 * and, when more titles exist, starts a BackgroundWorker that pads the list with placeholder items
 * and requests each later page in turn, waiting on a ManualResetEvent that the same handler sets.
 * A DispatcherTimer moves cached titles into the carousel a few per tick: it inserts them first,
 * and on a second pass swaps the placeholders for real titles. A second, static worker loads
 * thumbnails near the current item and drops the rest, while Guid user states let completion
 * handlers ignore stale responses. CancelBackgroundThreads stops all of this before a new query,
 * and derived pages supply genres, search requests and the details screen through virtual methods.
 */
using Framework;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using System.Threading;
using System.ComponentModel;
using System.Timers;

using System.Security.Cryptography.X509Certificates;

using Valletra.WPF.Windows;
using PelvaNia.Framework;

using SettingsAndPrefs;

using ixvevo.BRANEREX.UI.Controls;

using CNBrowseAPI = Welrano.RCPlugin.Venue.CNBrowseAPI;
using CNDownloadAPI = Valletra.Venue.CNDownloadAPI;

namespace Welrano.RCPlugin.Venue
{
    public partial class LibraryView : Page
    {
        #region Dependancy Properties

        /// <summary>
        /// Text shown as the search status. StopSearch, a category change and typing in the box
        /// clear it, and a search with no results sets the no-results text.
        /// </summary>
        public static readonly DependencyProperty SearchStatusProperty =
            DependencyProperty.Register("SearchStatus",
                                        typeof(string),
                                        typeof(LibraryView),
                                        new UIPropertyMetadata(""));

        public string SearchStatus
        {
            get { return (string)GetValue(SearchStatusProperty); }
            set { SetValue(SearchStatusProperty, value); }
        }


        /// <summary>
        /// Category id in effect. _GenreID_Search marks the search-results view. Setting it loads
        /// nothing by itself; OnCategoryChanged starts the request. categoryList_SelectionChanged
        /// compares against it to decide whether a reload is needed.
        /// </summary>
        public static readonly DependencyProperty GenreIDProperty =
            DependencyProperty.Register("GenreID",
                                        typeof(int),
                                        typeof(LibraryView),
                                        new UIPropertyMetadata(0));

        public int GenreID
        {
            get { return (int)GetValue(GenreIDProperty); }
            set { SetValue(GenreIDProperty, value); }
        }

        
        /// <summary>
        /// Map from genre id to genre, filled by _getGenresFromCN. Null or empty means categories
        /// have not loaded yet, and LibraryView_Loaded uses that to decide whether first-time setup
        /// must run.
        /// </summary>
        public static readonly DependencyProperty GenresProperty =
            DependencyProperty.Register("Genres",
                                        typeof(Dictionary<int, Welrano.RCPlugin.Venue.CNBrowseAPI.Genre>),
                                        typeof(LibraryView),
                                        new UIPropertyMetadata((PropertyChangedCallback)null));
        public Dictionary<int, Welrano.RCPlugin.Venue.CNBrowseAPI.Genre> Genres
        {
            get { return (Dictionary<int, Welrano.RCPlugin.Venue.CNBrowseAPI.Genre>)GetValue(GenresProperty); }
            set { SetValue(GenresProperty, value); }
        }
        

        /// <summary>
        /// One-based position of the selected carousel item, written by SetActionBarSettings. It is
        /// 0 when no item is selected.
        /// </summary>
        public static readonly DependencyProperty SelectedTitleNumProperty =
            DependencyProperty.Register("SelectedTitleNum",
                                        typeof(int),
                                        typeof(LibraryView),
                                        new UIPropertyMetadata(0));
        public int SelectedTitleNum
        {
            get { return (int)GetValue(SelectedTitleNumProperty); }
            set { SetValue(SelectedTitleNumProperty, value); }
        }


        public static readonly DependencyProperty TitleCountProperty =
            DependencyProperty.Register("TitleCount",
                                        typeof(int),
                                        typeof(LibraryView),
                                        new UIPropertyMetadata(0));
        /// <summary>
        /// The setter also copies the value into _TitleCount, because the data worker reads the
        /// total off the UI thread and dependency property values can only be read on the thread
        /// that owns the object. A value set through SetValue or a binding skips this setter and
        /// leaves the copy behind, so the code always assigns through the property.
        /// </summary>
        public int TitleCount
        {
            get { return (int)GetValue(TitleCountProperty); }
            set 
            { 
                SetValue(TitleCountProperty, value);
                _TitleCount = value;                
            }
        }

        /// <summary>
        /// Name line for the selected title, built in SetActionBarSettings with the rating in
        /// parentheses when one exists.
        /// </summary>
        public static readonly DependencyProperty SelectedTitleNameProperty =
            DependencyProperty.Register("SelectedTitleName",
                                        typeof(string),
                                        typeof(LibraryView),
                                        new UIPropertyMetadata(""));
        public string SelectedTitleName
        {
            get { return (string)GetValue(SelectedTitleNameProperty); }
            set { SetValue(SelectedTitleNameProperty, value); }
        }

        /// <summary>
        /// Bound one-way to Carousel.CurrentItem by the binding made in LibraryView_Loaded or
        /// OnCategoryChanged, so every carousel move runs OnCarouselCurrentItemChanged.
        /// </summary>
        public static readonly DependencyProperty CarouselCurrentItemProperty =
            DependencyProperty.Register("CarouselCurrentItem",
                                        typeof(int),
                                        typeof(LibraryView),
                                        new UIPropertyMetadata(0, OnCarouselCurrentItemChanged));
        public int CarouselCurrentItem
        {
            get { return (int)GetValue(CarouselCurrentItemProperty); }
            set { SetValue(CarouselCurrentItemProperty, value); }
        }

        /// <summary>
        /// Keeps the slider and action bar in step with the new carousel index, then restarts the
        /// static thumbnail worker centred on that index. The restart at the end happens even when
        /// d is not a LibraryView.
        /// </summary>
        static void OnCarouselCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as LibraryView;
            var newValue = (int)e.NewValue;

            if (owner != null)
            {
                owner.AdjustSliderForCurrentItem(newValue);

                // The index can be -1, or past the children, while the carousel is empty or being
                // rebuilt, so the action bar is only updated for a real child.
                if (newValue >= 0 && newValue < owner.Carousel.Count)
                {
                    owner.SetActionBarSettings((MovieItem)owner.Carousel.Children[newValue]);
                }
            }

			// A BackgroundWorker throws if RunWorkerAsync is called while it is busy. A running
			// thumbnail pass is therefore cancelled, and dispatcher events are pumped until the
			// worker reports it is idle, because its work and completion run through this same UI
			// thread.
			if (LibraryView._DisplayViewableItemsThread.IsBusy)
			{
                if (LibraryView._DisplayViewableItemsThread.WorkerSupportsCancellation == false)
                    LibraryView._DisplayViewableItemsThread.WorkerSupportsCancellation = true;

                LibraryView._DisplayViewableItemsThread.CancelAsync();
                while (LibraryView._DisplayViewableItemsThread.IsBusy)
                {
                    if (System.Windows.Application.Current != null)
                    {
                        (System.Windows.Application.Current as Valletra.WPF.Windows.ApplicationBase).DoEvents();
                    }
                    else
                    {
                        // With no application object there is no dispatcher loop to pump, so the
                        // wait is abandoned.
                        break;
                    }
                }
			}

			// WorkerArgs is a struct declared without new, so every field must be assigned before
			// the value can be passed. The thumbnail worker reads only CurrentItem.
			LibraryView.WorkerArgs workerArgs;
			workerArgs.GenreID = 0;
			workerArgs.SearchInitiated = false;
			workerArgs.Resuming = false;
            workerArgs.CurrentItem = newValue;
			
			// Starts the thumbnail pass for the new index. The handler attached in
			// LibraryView_Loaded does the work.
			LibraryView._DisplayViewableItemsThread.RunWorkerAsync(workerArgs);
            
        }
        #endregion

        #region WorkerThread variables
        /// <summary>
        /// Fetches pages 2 and onward for the current category or search, one page at a time. Each
        /// LibraryView has its own instance.
        /// </summary>
        private BackgroundWorker _DataThread = new BackgroundWorker();
        /// <summary>
        /// Static, so every LibraryView shares it. Its DoWork handler is added on Loaded and
        /// removed on Unloaded, so only the loaded page responds.
        /// </summary>
        private static BackgroundWorker _DisplayViewableItemsThread = new BackgroundWorker();
        /// <summary>
        /// Handshake between the data worker and the completion handlers. The worker blocks on it
        /// after each page request, and the handler sets it once the page has been merged or has
        /// failed. CancelBackgroundThreads sets it to release a blocked worker, and the worker
        /// resets it after waking.
        /// </summary>
        private ManualResetEvent _FetchDataBackground = new ManualResetEvent(false);
        /// <summary>
        /// Argument for both workers. GenreID is the category to fetch, SearchInitiated selects the
        /// search cache and request, Resuming keeps the existing page queue, and CurrentItem
        /// centres the thumbnail pass.
        /// </summary>
        internal struct WorkerArgs
        {
            public int GenreID;
            public bool SearchInitiated;
            public bool Resuming;
            public int CurrentItem;
        };
        /// <summary>
        /// Page numbers still to fetch. A page leaves the list only after its titles were merged.
        /// The list survives cancellation, so ResumeQuery continues with the pages that are still
        /// missing.
        /// </summary>
        List<int> _PagesToRequest = new List<int>();
        #endregion WorkerThread variables

        #region WebService variables
        /// <summary>
        /// Carousel index saved on unload while categories are loaded.
        /// </summary>
        protected int OldSelectedIndex
        {
            get;
            set;
        }

        protected bool _error_loading_store
        {
            get;
            set;
        }
        protected bool _error_loading_categories
        {
            get;
            set;
        }
        /// <summary>
        /// The one placeholder listing, whose TitleName is the loading text. The same instance is
        /// added many times to pad a cache to its full length. The thumbnail and title-pulling code
        /// recognise placeholders by comparing TitleName with _LoadingString.
        /// </summary>
        CNDownloadAPI.TitleListing _LoadingItem = new CNDownloadAPI.TitleListing();
       
        /// <summary>
        /// Read from the registry setting in the constructor. When true, category requests ask only
        /// for rental titles, unless this page's ToString ends with "TVLibraryView".
        /// </summary>
        protected bool _showRentalMoviesOnly
        {
            get;
            set;
        }
        
        // True until a data worker starts, since a listing that fits in one page starts none.
        bool _allDataFetched = true;
        /// <summary>
        /// Set once the first category page has been merged on the UI thread, and cleared by a new
        /// category query. LibraryView_Loaded uses it to resume an unfinished load instead of
        /// starting over.
        /// </summary>
        bool _canResumeQuery = false;
        /// <summary>
        /// Cleared when a request starts and set when its handler merged titles. The data worker
        /// requests the same page again while it stays false.
        /// </summary>
        bool _titlesAdded = false;
        int _TitleCount = 0;
        /// <summary>
        /// True from a request until a successful page arrives. CancelBackgroundThreads cancels
        /// outstanding service calls only while it is set, and GetTitlesByNavigation cancels a
        /// running query first when it is set on the UI thread.
        /// </summary>
        bool _isRunningQuery = false;
        /// <summary>
        /// Set when the user starts a search. It is cleared when a search finds nothing or the
        /// title timer finishes, and StopSearch branches on it.
        /// </summary>
        protected bool _isRunningSearch = false;

        /// <summary>
        /// When true, SetTitleInfoVisibility gives the carousel keyboard focus. It is set on load
        /// and after a merged page whose first index is 0.
        /// </summary>
        private bool _setInitialFocus = false;

        /// <summary>
        /// Set when the title timer has completed every pass for the current list. Cleared for each
        /// new query, and LibraryView_Loaded skips resuming when it is set.
        /// </summary>
        bool _resultsAreComplete = false;

        protected string _LoadingString = "";

        //Caching for both general requests and search results.

        //the caches
        List<CNDownloadAPI.TitleListing> _categoryResults = new List<CNDownloadAPI.TitleListing>();
        /// <summary>
        /// Search cache, kept so that selecting the search-results entry again replays it without a
        /// new request.
        /// </summary>
        List<CNDownloadAPI.TitleListing> _searchResults = new List<CNDownloadAPI.TitleListing>();

        //member variables for tracking category results
        bool _categoryResultsAreLoaded = false;
        /// <summary>
        /// Total titles reported for the current category, compared with later pages' totals to
        /// detect a change.
        /// </summary>
        int _categoryTitleCount = 0;
        /// <summary>
        /// Guid of the latest navigation request. Responses with any other user state are ignored,
        /// and CancelBackgroundThreads cancels by this value.
        /// </summary>
        object _categoryUserState = null;

        //member variables for tracking search results
        int _genreIDBeforeSearch = _GenreID_Movies_NewArrivals;
        /// <summary>
        /// Set when every page of the current search has been merged, or when the search found
        /// nothing. OnCategoryChanged then replays the cache instead of requesting again.
        /// </summary>
        bool _searchResultsAreLoaded = false;
        protected int _searchTitleCount = 0;
        /// <summary>
        /// Guid of the latest search request, used for matching responses and for cancelling.
        /// </summary>
        protected object _searchUserState = null;

        /// <summary>
        /// Set when a search response is handled on the UI thread, whether or not it had titles.
        /// Cleared when the user starts a search.
        /// </summary>
        bool _firstSearchResultsReturned = false;
        /// <summary>
        /// Genre ids passed to the service as they stand. _GenreID_Movies_NewArrivals is the
        /// category selected at construction, and the category a search returns to by default.
        /// </summary>
        protected const int _GenreID_Movies = 6706;
        protected const int _GenreID_Movies_Genres = 9009401;
        protected const int _GenreID_Movies_Genres_Vault = 10687;
        protected const int _GenreID_Movies_NewArrivals = 9009402;
        /// <summary>
        /// Id given to the search-results entry that SwitchToSearchResultsCategory adds to the
        /// category list.
        /// </summary>
        protected const int _GenreID_Search = -1;
        /// <summary>
        /// Titles per page. Page n covers indexes (n-1)*25 to n*25-1, so page 3 starts at index 50.
        /// </summary>
        protected const int _ItemsPerRequest = 25;

        /// <summary>
        /// Id of an outstanding title-listing request, or Empty when there is none.
        /// getTitleListingCompleted matches responses against it and clears it, and
        /// CancelBackgroundThreads cancels it when it is not Empty.
        /// </summary>
        protected System.Guid _detailState = System.Guid.Empty;

        /// <summary>
        /// Error kind chosen by showErrorWindow. getErrorDialogText reads it to pick the dialog
        /// text, and OnCategoryChanged reads it to stop a retry on a clock error.
        /// </summary>
        private ErrorCondition _err = ErrorCondition.GeneralError;

        /// <summary>
        /// Guid of the latest trailer URL request, so getBonusAssetURLCompleted can ignore older
        /// answers.
        /// </summary>
        object _bonusAssetUserState = null;

        /// <summary>
        /// One-shot timer that shows the error dialog. It is created in LibraryView_Loaded and
        /// started by showErrorWindow.
        /// </summary>
        System.Timers.Timer _errorLoading = null;

        /// <summary>
        /// Drives _pullTitlesTimer_Tick on the UI thread. It is created in LibraryView_Loaded.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _pullTitlesTimer = null;
        ManualResetEvent _WorkerGetTitles = new ManualResetEvent(false);

        /// <summary>
        /// Text of the last search the user started.
        /// </summary>
        protected string _LastSearch = "";

        /// <summary>
        /// Most titles moved into the carousel per timer tick. Keeping it small keeps the UI
        /// responsive during long lists.
        /// </summary>
        private int _itemsPerTick = 3;

        /// <summary>
        /// Cursor over a title list being moved into the carousel. Passes is 1 when the list
        /// already holds every title. It is 2 when placeholders are still present and a second pass
        /// must replace them as pages arrive. CurrentItem is the next index, and CurrentPass counts
        /// from 1.
        /// </summary>
        internal class PullTitleInfo
        {
            public List<CNDownloadAPI.TitleListing> TitleData;
            public int CurrentItem;
            public int Passes = 1;
            public int CurrentPass = 1;

            /// <summary>
            /// Keeps a reference to the list, not a copy, so titles merged into the cache later are
            /// seen by the timer.
            /// </summary>
            public PullTitleInfo(List<CNDownloadAPI.TitleListing> titleData, int passes)
            {
                TitleData = titleData;
                Passes = passes;
            }
        }
        /// <summary>
        /// Kept after stopping, so ResumeQuery can restart the timer at the same pass and index.
        /// </summary>
        private PullTitleInfo _pullTitlesInfo = null;
        /// <summary>
        /// Checked inside the tick loop so StopPullingTitles takes effect in the middle of a tick.
        /// </summary>
        private bool _pullTitlesStopped = false;
        #endregion WebService variables

        #region Constructors and Loading
        /// <summary>
        /// Sets the starting category and placeholder text. All loading waits for the Loaded event.
        /// </summary>
        public LibraryView()
        {
            try
            {
                // If InitializeComponent throws, the exception is logged and construction
                // continues.
                InitializeComponent();
            }
            catch (Exception exc)
            {
                UTrace.TraceOut.Error(exc);
            }

            // A registry value of 1 limits category requests to rentals.
            this._showRentalMoviesOnly = (SettingsAndPrefs.Settings.Registry.ShowOnlyRental == 1);
            this._error_loading_store = false;

            // New Arrivals is the starting category. LibraryView_Loaded's first-query check tests
            // for exactly this id together with a zero title count.
            GenreID = _GenreID_Movies_NewArrivals;

            // The placeholder's title is the loading text, and the same string later identifies
            // placeholders everywhere.
            _LoadingString = TryFindResource("Store.Loading") as string;
            _LoadingItem.TitleName = _LoadingString;
            _LoadingItem.MPAARating = string.Empty;
            _LoadingItem.BoxArtPrefix = string.Empty;

            // Loaded and Unloaded pair up: event handlers added on load are removed on unload, so
            // a page that is shown again keeps only one set.
            this.Loaded += new System.Windows.RoutedEventHandler(LibraryView_Loaded);
            this.Unloaded += new System.Windows.RoutedEventHandler(LibraryView_Unloaded);
        }

        /// <summary>
        /// The Genres check makes the setup below run only on the first load, because the page can
        /// be unloaded and loaded again while keeping its state; while no categories came, it runs
        /// on each load, so the worker handlers are removed before they are added.
        /// </summary>
        public void LibraryView_Loaded(object sender, RoutedEventArgs e)
        {
            UTrace.TraceOut.Info("Library View loaded");
            try
            {
                if (Genres == null || (Genres != null && Genres.Count == 0))
                {

                    // Created with AutoReset false, so each showErrorWindow call shows at most one
                    // dialog.
                    _errorLoading = new System.Timers.Timer();
                    _errorLoading.Interval = 10;//10 millisecond delay before messagebox displays, so content has time to render.
                    _errorLoading.Elapsed += new ElapsedEventHandler(_errorLoading_Elapsed);
                    _errorLoading.AutoReset = false;

                    _pullTitlesTimer = new DispatcherTimer();
                    // Ten ticks, which is one microsecond, so the next tick runs as soon as the
                    // dispatcher is free. The tick handler restarts the timer itself.
                    _pullTitlesTimer.Interval = new TimeSpan(10);
                    _pullTitlesTimer.Tick += new EventHandler(_pullTitlesTimer_Tick);




                    //Generate the genre list
                    _error_loading_categories = false;
                    this.ErrorLoadingStore.Visibility = System.Windows.Visibility.Hidden;
                    // The base version returns null. Derived pages override it and report failure
                    // through _error_loading_categories and _error_loading_store, which are read
                    // right after.
                    Genres = _getGenresFromCN();
                    if (!_error_loading_categories)
                    {
                        // Builds the combo box and selects the entry for GenreID. This runs before
                        // the SelectionChanged handler is attached, so that selection starts no
                        // load.
                        _populateCategoryList(GenreID);
                    }
                    categoryList.SelectionChanged += new SelectionChangedEventHandler(categoryList_SelectionChanged);

                    if (!_error_loading_store)
                    {
                        //Initialize Background threads
                        _DataThread.DoWork -= new DoWorkEventHandler(_DataThread_DoWork);
                        _DataThread.DoWork += new DoWorkEventHandler(_DataThread_DoWork);
                        _DataThread.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(_DataThread_RunWorkerCompleted);
                        _DataThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_DataThread_RunWorkerCompleted);
                        _DataThread.WorkerSupportsCancellation = true;

                        _DisplayViewableItemsThread.WorkerSupportsCancellation = true;


                        // One-way binding from Carousel.CurrentItem drives
                        // OnCarouselCurrentItemChanged for each carousel move.
                        Binding titleIndexBinding = new Binding("CurrentItem");
                        titleIndexBinding.Source = this.Carousel;
                        titleIndexBinding.Mode = BindingMode.OneWay;
                        titleIndexBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        this.SetBinding(LibraryView.CarouselCurrentItemProperty, titleIndexBinding);
                    }
                }


                //Initial creation of carousel
                CarouselGrid.IsEnabled = true;
                // First visit: no titles yet and still the starting category, so page 1 of New
                // Arrivals is requested.
                if (TitleCount == 0 && GenreID == _GenreID_Movies_NewArrivals && !_error_loading_store)
                {
                    CategoryAndSearchGrid.Visibility = System.Windows.Visibility.Visible;
                    OnCategoryChanged();
                }
                else if (_error_loading_store)
                {
                    //There was an error loading so we need to show the 'Unable to Connect' screen
                    this.CategoryAndSearchGrid.Visibility = Visibility.Hidden;
                    // Clearing the flag lets a later load or OnCategoryChanged try the store
                    // again.
                    _error_loading_store = false;
                }
                else
                {
                    //Resume previous query
                    CategoryAndSearchGrid.Visibility = System.Windows.Visibility.Visible;
                    // Nothing is done when the timer already finished. Otherwise ResumeQuery
                    // continues when a first page was cached, and a fresh page-1 request is made
                    // when none was.
                    if (!_resultsAreComplete)
                    {
                        if (_canResumeQuery)
                            ResumeQuery();
                        else
                            OnCategoryChanged();
                    }

                    Carousel.Focus();
                }
                

                // The spinner area stays for working categories; the no-categories text replaces
                // it when categories failed.
                if (_error_loading_categories)
                {
                    this.CategorySpinnerArea.Visibility = System.Windows.Visibility.Hidden;
                    this.NoCategoriesText.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.CategorySpinnerArea.Visibility = System.Windows.Visibility.Visible;
                    this.NoCategoriesText.Visibility = System.Windows.Visibility.Hidden;
                }


                //Register Events
                CarouselSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(CarouselSlider_ValueChanged);
                // The thumbnail worker is static, so this page's handler is added per load and removed on unload.
                _DisplayViewableItemsThread.DoWork += new DoWorkEventHandler(_DisplayViewableItemsThread_DoWork);
                // These service events are shared objects, so each handler filters by its own Guid
                // user state. Unloaded removes every one of them.
                EvbeTecStore.BrowseAPI.getTitlesByNavigationCompleted +=new CNBrowseAPI.getTitlesByNavigationCompletedEventHandler(getTitlesByNavigationCompleted);
                EvbeTecStore.BrowseAPI.searchForTitleDetailCompleted +=new CNBrowseAPI.searchForTitleDetailCompletedEventHandler(searchForTitleDetailCompleted);
                EvbeTecStore.BrowseAPI.getTitleListingCompleted +=new CNBrowseAPI.getTitleListingCompletedEventHandler(getTitleListingCompleted);
                Valletra.Venue.AuthenticationService.DownloadAPI.getBonusAssetURLCompleted += new CNDownloadAPI.getBonusAssetURLCompletedEventHandler(getBonusAssetURLCompleted);
                Carousel.Launch += new RoutedEventHandler(Carousel_Launch);
                // Lets the next SetTitleInfoVisibility(true) give the carousel focus.
                _setInitialFocus = true;

                // Logos replace the XAML images only when the loader returns one.
                BitmapImage partnerlogo = PartnerBrandLoader.GetPartnerLogo(Settings.Registry.TLA);
                if (partnerlogo != null)
                    PartnerLogo.Source = partnerlogo;

                BitmapImage brandlogo = PartnerBrandLoader.GetBrandLogo();
                if (brandlogo != null)
                    BrandLogo.Source = brandlogo;
            }
            catch (Exception exc)
            {
                UTrace.TraceOut.Error(exc);
            }
        }



        /// <summary>
        /// Runs on the worker thread but only posts a delegate to the dispatcher and returns. The
        /// thumbnail work itself runs on the UI thread, where carousel items can be touched.
        /// </summary>
        void _DisplayViewableItemsThread_DoWork(object sender, DoWorkEventArgs e)
        {
            LibraryView.WorkerArgs args = (LibraryView.WorkerArgs)e.Argument;
            int requestedIndex = args.CurrentItem;
            

            // A -1 index from an empty carousel is treated as 0.
            if (requestedIndex < 0)
                requestedIndex = 0;

            this.Dispatcher.
                BeginInvoke(DispatcherPriority.Normal,
                (DispatcherOperationCallback)delegate(object arg)
                {
                    if (this.Carousel.Children == null || this.Carousel.Children.Count == 0)
                        return null;

                    ThumbnailCacheVenue tCache = null;
                    //
                    // First, get a few thumbnails on either side of the currently selected item
                    //
                    for (int i = requestedIndex - 10 < 0 ? 0 : requestedIndex - 10; i <= requestedIndex + 10; i++)
                    {
                        // Stops when cancelled or once i passes the last child.
                        if (_DisplayViewableItemsThread.CancellationPending || this.Carousel.Children.Count < i + 1)
                            break;

                        MovieItem movieItem = this.Carousel.Children[i] as MovieItem;

                        // Placeholders only follow loaded titles in the carousel, so the first one
                        // ends this pass.
                        if (movieItem.TitleListing.TitleName == _LoadingString)
                            break;

                        // Only items without a thumbnail get a cache object. The local copy is
                        // used when ready; otherwise the server image is requested.
                        if (movieItem.Thumbnail == null)
                        {
                            tCache = new ThumbnailCacheVenue(movieItem.TitleListing);
                            if (tCache.LocalThumbnailIsReady())
                            {
                                tCache.SetThumbnail(movieItem);
                            }
                            else
                            {
                                tCache.SetServerThumbnail(movieItem);
                            }
                        }
                    }
                    //
                    // Then, unload thumbnails that are not near the current item
                    //
                    for (int i = 0; i < this.Carousel.Children.Count; i++)
                    {
                        if (_DisplayViewableItemsThread.CancellationPending)
                            break;

                        // The unload range uses the carousel's current index at this moment, which
                        // may have moved since the pass was requested.
                        if (i < this.Carousel.CurrentItem - 10 || i > this.Carousel.CurrentItem + 10)
                        {
                            MovieItem movieItem = this.Carousel.Children[i] as MovieItem;

                            if (movieItem.TitleListing.TitleName != _LoadingString && movieItem.Thumbnail != null)
                            {
                                movieItem.Thumbnail = null; //setting to null unloads the image from the GPU memory
                            }
                        }

                    }

                    return null;

                }, null);
                
        }
        #endregion Constructors and Loading

        #region Category/Search
        /// <summary>
        /// Stops all loading, saves the carousel position and removes every handler added in
        /// LibraryView_Loaded. The removals match because each new delegate names the same method
        /// on the same object.
        /// </summary>
        void LibraryView_Unloaded(object sender, RoutedEventArgs e)
        {
            CancelBackgroundThreads();
            //Save this so when we come back to the store we know what our position was.
            if (this.Genres != null && this.Genres.Count > 0)
            {
                // The position is saved only when categories loaded, since otherwise no carousel
                // was built.
                this.OldSelectedIndex = Carousel.CurrentItem;
            }
            this.CarouselSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(CarouselSlider_ValueChanged);
            _DisplayViewableItemsThread.DoWork -= new DoWorkEventHandler(_DisplayViewableItemsThread_DoWork);
            EvbeTecStore.BrowseAPI.getTitlesByNavigationCompleted -= new CNBrowseAPI.getTitlesByNavigationCompletedEventHandler(getTitlesByNavigationCompleted);
            EvbeTecStore.BrowseAPI.searchForTitleDetailCompleted -= new CNBrowseAPI.searchForTitleDetailCompletedEventHandler(searchForTitleDetailCompleted);
            EvbeTecStore.BrowseAPI.getTitleListingCompleted -= new CNBrowseAPI.getTitleListingCompletedEventHandler(getTitleListingCompleted);
            Valletra.Venue.AuthenticationService.DownloadAPI.getBonusAssetURLCompleted -= new CNDownloadAPI.getBonusAssetURLCompletedEventHandler(getBonusAssetURLCompleted);
            Carousel.Launch -= new RoutedEventHandler(Carousel_Launch);
        }

        /// <summary>
        /// The base returns null, and derived pages override it to fetch the genre map.
        /// </summary>
        public virtual Dictionary<int, Welrano.RCPlugin.Venue.CNBrowseAPI.Genre> _getGenresFromCN()
        {
            return null;
        }

        /// <summary>
        /// Rebuilds the combo box in the dictionary's enumeration order and selects the entry whose
        /// id matches. When no id matches, nothing is selected.
        /// </summary>
        private void _populateCategoryList(int selectedGenreId)
        {
            categoryList.Items.Clear();

            foreach (CNBrowseAPI.Genre g in this.Genres.Values)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = g.Name;
                item.DataContext = g;
                item.Style = TryFindResource("NoirVenueComboBoxItem") as Style;
                int index = categoryList.Items.Add(item);
                if (g.ID == selectedGenreId)
                {
                    categoryList.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Selecting an item raises SelectionChanged, which loads that category when its id differs
        /// from GenreID. Every item's DataContext is read as a Genre.
        /// </summary>
        private void SelectCategory(int selectedGenreId)
        {
            foreach (ComboBoxItem item in categoryList.Items)
            {
                CNBrowseAPI.Genre g = item.DataContext as CNBrowseAPI.Genre;
                if (g.ID == selectedGenreId)
                {
                    categoryList.SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Reloads only when the chosen id differs from GenreID. SwitchToSearchResultsCategory sets
        /// GenreID before selecting its entry for this reason.
        /// </summary>
        void categoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)categoryList.SelectedItem;
            if (item != null && item.DataContext != null)
            {
                CNBrowseAPI.Genre g = item.DataContext as CNBrowseAPI.Genre;
                if (g.ID != GenreID)
                {
                    GenreID = g.ID;
                    OnCategoryChanged();
                }
            }
        }

        /// <summary>
        /// Starts loading whatever GenreID names: cached or new search results, or page 1 of a
        /// category. Calls made before the page is loaded do nothing; LibraryView_Loaded calls it
        /// again later.
        /// </summary>
        protected void OnCategoryChanged()
        {
            if (this.IsLoaded)
            {
                //Retry loading store
                if (_error_loading_categories)
                {
                    // Retries the categories that failed at load and repeats LibraryView_Loaded's
                    // setup when they arrive.
                    _error_loading_categories = false;
                    Genres = _getGenresFromCN();
                    if (_error_loading_categories)
                    {
                        // On a clock error the method returns before any query, leaving the
                        // category area as it was.
                        if (_err == ErrorCondition.IncorrectClockOrDate)
                            return;

                        this.CategorySpinnerArea.Visibility = System.Windows.Visibility.Hidden;
                        this.NoCategoriesText.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this.CategorySpinnerArea.Visibility = System.Windows.Visibility.Visible;
                        this.NoCategoriesText.Visibility = System.Windows.Visibility.Hidden;
                    }

                    if (!_error_loading_categories)
                    {
                        _populateCategoryList(GenreID);
                    }

                    if (!_error_loading_store)
                    {
                        // The workers' handlers were added in Loaded, which ran the same setup when
                        // the categories first failed; adding them again would run each page loop twice.
                        this._DataThread.WorkerSupportsCancellation = true;
                        _DisplayViewableItemsThread.WorkerSupportsCancellation = true;


                        Binding titleIndexBinding = new Binding("CurrentItem");
                        titleIndexBinding.Source = this.Carousel;
                        titleIndexBinding.Mode = BindingMode.OneWay;
                        titleIndexBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        this.SetBinding(LibraryView.CarouselCurrentItemProperty, titleIndexBinding);
                    }
                }
                // The grid was hidden after a store error, and a retry shows it again.
                if (CategoryAndSearchGrid.Visibility == Visibility.Hidden)
                {
                    ErrorLoadingStore.Visibility = System.Windows.Visibility.Hidden;
                    CategoryAndSearchGrid.Visibility = System.Windows.Visibility.Visible;
                }
                // Old pages, the title timer and pending calls are stopped before the caches are
                // reset or replayed.
                this.CancelBackgroundThreads();
                if (GenreID == _GenreID_Search)
                {
                    if (_searchResultsAreLoaded)
                    {
                        // Cached search results are replayed into the carousel with a single pass.
                        ReplaceCarouselData(_searchResults);
                    }
                    else
                    {
                        GetTitlesBySearch(1);
                    }
                }
                else
                {
                    // Leaving search removes its category entry and resets the search controls; this
                    // category is the one a stopped search returns to.
                    _genreIDBeforeSearch = GenreID;
                    RemoveSearchResultsCategory();
                    this._SearchText.Text = string.Empty;
                    this._SearchText.IsEnabled = true;
                    this._StopSearchButton.Visibility = Visibility.Hidden;
                    this._SearchButton.IsEnabled = true;
                    this.SearchStatus = string.Empty;
                    // Page 1 of the chosen category; its handler starts the data worker for later
                    // pages.
                    GetTitlesByNavigation(1, GenreID);
                }
            }
        }

        /// <summary>
        /// Detaches the ValueChanged handler while setting the value. A programmatic change would
        /// otherwise scroll the carousel, which moves CurrentItem and calls back into the slider
        /// adjustment.
        /// </summary>
        void ManuallyResetSlider(double newValue)
        {
            CarouselSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(CarouselSlider_ValueChanged);
            CarouselSlider.Value = newValue;
			CarouselSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(CarouselSlider_ValueChanged);
        }
		
        /// <summary>
        /// Only user or other handled changes reach here, because ManuallyResetSlider detaches this
        /// handler for its own updates.
        /// </summary>
        void CarouselSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

			Carousel.Scroll(e.OldValue, e.NewValue);		
        }
		
        #endregion Category/Search

        #region Background Thread Functions
        /// <summary>
        /// Fetches every page after the first. It pads the cache with placeholders to the full
        /// total, then requests each queued page and blocks until the completion handler merges it
        /// or reports failure.
        /// </summary>
        void _DataThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // While this is false the title timer keeps ticking after its passes end;
            // RunWorkerCompleted sets it back.
            this._allDataFetched = false;
            LibraryView.WorkerArgs args = (LibraryView.WorkerArgs)e.Argument;
            // With 60 titles, 60/25 rounds up to 3 pages and the queue is [2, 3]; with 25 titles
            // it is 1 page and the queue stays empty. Page 1 was merged by the handler before this
            // worker started.
            int numberOfPages = (int)Math.Ceiling(_TitleCount / (double)_ItemsPerRequest);


            //determine which pages need to be requested, and add them to the queue. 
            if (!args.Resuming)
            {
                _PagesToRequest.Clear();
                _PagesToRequest.Capacity = numberOfPages;
                for (int page = 2; page <= numberOfPages; page++)
                {
                    _PagesToRequest.Add(page);
                }
            }

            List<CNDownloadAPI.TitleListing> list;
            // SearchInitiated picks which cache the pages go into.
            list = ((args.SearchInitiated) ? _searchResults : _categoryResults);

            list.Capacity = _TitleCount;

            //The queue is populated, so let it add loading items into the collection.

            while (list.Count < _TitleCount)
            {
                if (_DataThread.CancellationPending)
                    return;
                list.Add(_LoadingItem);
            }

            //Let's start calling the webservice
            while (_PagesToRequest.Count > 0)
            {
                if (_DataThread.CancellationPending)
                    return;

                int pageToRequest = _PagesToRequest[0];

                // These run on a thread-pool thread, which is a background thread.
                // GetTitlesByNavigation and the completion handlers use that to skip the UI-thread
                // resets and take the merge path.
                if (args.SearchInitiated)
                    GetTitlesBySearch(pageToRequest);
                else
                    GetTitlesByNavigation(pageToRequest, args.GenreID);

                // Wakes when the handler merged a page, when a page failed, or when
                // CancelBackgroundThreads releases it.
                _FetchDataBackground.WaitOne();
                _FetchDataBackground.Reset();

                // A page that failed or came back empty stays first in the queue and is requested
                // again on the next loop.
                if (_titlesAdded)
					_PagesToRequest.Remove(pageToRequest);

            }

            // The loaded flag is set only after an uncancelled run, so a cancelled run can be
            // resumed.
            if (!_DataThread.CancellationPending)
            {
                if (args.SearchInitiated)
                    _searchResultsAreLoaded = true;
                else
                    _categoryResultsAreLoaded = true;
            }
        }

        /// <summary>
        /// Runs after cancelled runs too. It marks that no worker is fetching, which lets the title
        /// timer stop.
        /// </summary>
        void _DataThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _allDataFetched = true;
        }

        /// <summary>
        /// Stops everything loading for the current query: the title timer, both workers and
        /// outstanding service calls. It blocks the caller, pumping dispatcher events, until both
        /// workers are idle.
        /// </summary>
        void CancelBackgroundThreads()
        {
            // The timer is stopped first so it no longer reads caches that a following query will
            // clear.
            StopPullingTitles();
            if (_DataThread.IsBusy)
            {
                if (_DataThread.WorkerSupportsCancellation == false)
                    _DataThread.WorkerSupportsCancellation = true;

                _DataThread.CancelAsync();
                // Releases a worker blocked on the handshake so it can see CancellationPending and
                // return.
                this._FetchDataBackground.Set();

            }
			if (LibraryView._DisplayViewableItemsThread.IsBusy)
			{
                if (LibraryView._DisplayViewableItemsThread.WorkerSupportsCancellation == false)
                    LibraryView._DisplayViewableItemsThread.WorkerSupportsCancellation = true;

                LibraryView._DisplayViewableItemsThread.CancelAsync();
			}
            // Dispatcher events are pumped while waiting because the thumbnail worker's work and
            // the workers' completion both run on this thread.
            while (_DataThread.IsBusy || LibraryView._DisplayViewableItemsThread.IsBusy)
            {
                if (System.Windows.Application.Current != null)
                {
                    (System.Windows.Application.Current as Valletra.WPF.Windows.ApplicationBase).DoEvents();
                }
                else
                {
                    break;
                }
            }

            // Outstanding calls are cancelled by their user-state ids, so their handlers see
            // Cancelled and do nothing.
            if (_isRunningQuery)
            {
                EvbeTecStore.BrowseAPI.CancelAsync(_categoryUserState);
                EvbeTecStore.BrowseAPI.CancelAsync(_searchUserState);
                EvbeTecStore.BrowseAPI.CancelAsync(_bonusAssetUserState);
            }

            if (_detailState != System.Guid.Empty)
            {
                EvbeTecStore.BrowseAPI.CancelAsync(_detailState);
            }

            _isRunningQuery = false;
        }
        #endregion Background Thread Functions

        #region Title Buttons
        /// <summary>
        /// Launching a carousel item opens the details screen like the synopses button.
        /// </summary>
        void Carousel_Launch(object sender, RoutedEventArgs e)
        {
            OpenSynopsesScreen();
        }
        #endregion Title Buttons

        #region Search Functions

        /// <summary>
        /// Return starts a search from the box, and Escape behaves like the stop button.
        /// </summary>
        void OnSearchBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this._SearchButton.Focus();

                this._SearchText.Focus();
                OnSearch(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                OnStopSearch(sender, e);
            }
        }

        /// <summary>
        /// The stop button is shown only while the box has text.
        /// </summary>
        void OnSearchBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (!String.IsNullOrEmpty(this._SearchText.Text))
            {
                this._StopSearchButton.Visibility = Visibility.Visible;
            }
            else
            {
                this._StopSearchButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Starts a user search for the box text. It returns without cancelling anything when the
        /// text is empty or no connection is found.
        /// </summary>
        void OnSearch(object sender, EventArgs e)
        {
			if(string.IsNullOrEmpty( this._SearchText.Text ))
				return;
			
            if (!CommonUtility.SilentCheckInternet())
            {
                PelvaNia.Framework.MessageDialog.ShowMessage(
                    FindResource("Store.Error_NotConnectedTitle") as string,
                    FindResource("Store.Error_CannotContact") as string,
                    FindResource("Store.Error_NotConnectedExplain") as string,
                    null,
                    this.TryFindResource("TextCommon.Ok") as string,
                    null,
                    PelvaNia.Framework.MessageDialog.ButtonBehaviors.Button2IsCancel);
                return;
            }

            // The category is remembered only when not already showing search results, so a second
            // search still returns to the original category.
            if (GenreID != _GenreID_Search)
            {
                _genreIDBeforeSearch = GenreID;
            }

            this.CancelBackgroundThreads();//If a search is performed, shutdown everything.
            if (!Thread.CurrentThread.IsBackground)
            {
                if (_isRunningQuery)
                {
                    //This is a user-initiated search, and there is already a category query running
                    this.CancelBackgroundThreads();
                }
            }
            // The flags are set before the request, and the handlers clear them.
            _isRunningQuery = true;
            _titlesAdded = false;

            // Only a UI-thread call records the search text and hides the title area behind the
            // spinner.
            if (!Thread.CurrentThread.IsBackground)
            {
                _isRunningSearch = true;
                _LastSearch = _SearchText.Text;
                _firstSearchResultsReturned = false;
                SetTitleInfoVisibility(false);
            }

            // A fresh id makes responses to any earlier search fail the user-state check.
            _searchUserState = Guid.NewGuid();
            // The base GetTitlesBySearch does nothing; derived pages send the request.
            this.GetTitlesBySearch(1);

            // The box and button stay disabled until a response re-enables them.
            this._SearchText.IsEnabled = false;
            this._SearchButton.IsEnabled = false;
        }

        /// <summary>
        /// Adds the search-results entry to the category list if it is not there, sets GenreID to the
        /// search id and then selects the entry, so SelectionChanged finds the id unchanged and reloads nothing.
        /// </summary>
        void SwitchToSearchResultsCategory()
        {
            // find the items that represents the search result category
            int itemIndex = FindSearchResultsCategory();

            // The entry is appended at the end, which is where FindSearchResultsCategory looks
            // first.
            if (itemIndex == -1)
            {
                // there is no item corresponding to the search results category, so
                // create one and append it to the bottom of the list
                CNBrowseAPI.Genre searchResultCategory = new CNBrowseAPI.Genre();
                searchResultCategory.Name = this.TryFindResource("Store.SearchResultsLabel") as string;
                searchResultCategory.ID = _GenreID_Search;
                searchResultCategory.ParentId = 0;
                searchResultCategory.Visible = true;

                ComboBoxItem item = new ComboBoxItem();
                item.Content = searchResultCategory.Name;
                item.DataContext = searchResultCategory;
                item.Style = TryFindResource("NoirVenueComboBoxItem") as Style;
                itemIndex = categoryList.Items.Add(item);
            }

            this.GenreID = _GenreID_Search;
            categoryList.SelectedIndex = itemIndex;
        }

        /// <summary>
        /// Returns the combo-box index of the search-results entry, or -1. It checks the last item
        /// first, where SwitchToSearchResultsCategory appends the entry, then scans the whole list.
        /// </summary>
        int FindSearchResultsCategory()
        {
            int itemIndex = -1;

            if (categoryList.Items.Count > 0)
            {
                ComboBoxItem item = categoryList.Items[categoryList.Items.Count - 1] as ComboBoxItem;
                if (item != null && item.DataContext != null)
                {
                    CNBrowseAPI.Genre g = item.DataContext as CNBrowseAPI.Genre;
                    if (g.ID == _GenreID_Search)
                    {
                        itemIndex = categoryList.Items.Count - 1;
                    }
                }
            }

            if (itemIndex == -1)
            {
                foreach (ComboBoxItem item in categoryList.Items)
                {
                    if (item != null && item.DataContext != null)
                    {
                        CNBrowseAPI.Genre g = item.DataContext as CNBrowseAPI.Genre;
                        if (g.ID == _GenreID_Search)
                        {
                            itemIndex = categoryList.Items.IndexOf(item);
                            break;
                        }
                    }
                }
            }

            return itemIndex;
        }

        /// <summary>
        /// Nothing happens when the entry is absent.
        /// </summary>
        void RemoveSearchResultsCategory()
        {
            int itemIndex = FindSearchResultsCategory();

            if (itemIndex != -1)
            {
                categoryList.Items.RemoveAt(itemIndex);
            }
        }

        void OnStopSearch(object sender, EventArgs e)
        {
            StopSearch();
        }

        /// <summary>
        /// Ends or abandons a search and resets the search controls. Focus returns to the search
        /// box.
        /// </summary>
        protected void StopSearch()
        {
            // While a search runs and GenreID is still a category, no results have arrived yet,
            // because the first response switches GenreID. That category's view is restored and
            // its unfinished load resumed. When search results are showing, the previous category
            // is selected, which reloads it through SelectionChanged.
            if (this._isRunningSearch)
            {
                CancelBackgroundThreads();
                if (GenreID != _GenreID_Search)
                {
                    SetTitleInfoVisibility(true);
                    ShowBusySpinner(false);
                    ResumeQuery();
                }
                else
                {
                    SelectCategory(_genreIDBeforeSearch);
                }
            }
            else
            {
                // With no search running, the view simply returns to the category used before
                // searching.
                SelectCategory(_genreIDBeforeSearch);
            }
            this.SearchStatus = string.Empty;
            this._SearchText.Text = string.Empty;
            this._SearchText.IsEnabled = true;
            this._SearchText.Focus();
            this._StopSearchButton.Visibility = Visibility.Hidden;
            this._SearchButton.IsEnabled = true;
        }
        #endregion Search Functions

        #region Load of more data

        /// <summary>
        /// While shown, the carousel and action bar are disabled so nothing acts on a partial list.
        /// </summary>
        protected void ShowBusySpinner(bool show)
        {
            CarouselGrid.IsEnabled = !show;
            ActionBar.IsEnabled = !show;
			BusySpinnerBG2.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
			BusySpinner.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            BusySpinner.AutoShow = show;
        }

        /// <summary>
        /// Shows an already complete cache. TitleCount comes from the list length, so the timer's
        /// end-of-pass check matches, and one pass is enough because no placeholders remain.
        /// </summary>
        void ReplaceCarouselData(List<CNDownloadAPI.TitleListing> titleData)
        {
            SetTitleInfoVisibility(false);
            this.Carousel.Clear();
            this.TitleCount = titleData.Count;
            StartPullingTitles(new PullTitleInfo(titleData, 1));
            SetTitleInfoVisibility(true);
        }

        #endregion Load of more data

        #region Title Details and Purchase
        /// <summary>
        /// Requests the URL of the selected title's first trailer asset. The answer arrives in
        /// getBonusAssetURLCompleted.
        /// </summary>
        void TrailerButton_Click(object sender, RoutedEventArgs e)
        {
            MovieItem selectedMovieItem = Carousel.SelectedItem as MovieItem;
            if (selectedMovieItem != null)
            {
                foreach (CNDownloadAPI.BonusAsset ba in selectedMovieItem.TitleListing.BonusAssets)
                {
                    if (ba.BonusType == CNDownloadAPI.BonusAssetType.Trailer)
                    {
                        _bonusAssetUserState = Guid.NewGuid();
                        ShowBusySpinner(true);
                        try
                        {
                            Valletra.Venue.AuthenticationService.DownloadAPI.getBonusAssetURLAsync(ba.BonusAssetID, _bonusAssetUserState);
                        }
                        catch (Exception exc)
                        {
                            ShowBusySpinner(false);
                            UTrace.TraceOut.Info("An error occured: {0}", exc.Message);

                            // showErrorWindow classifies by message text, so the innermost
                            // exception's message is used.
                            while (exc.InnerException != null)
                            {
                                exc = exc.InnerException;
                            }

                            showErrorWindow(exc.Message);
                        }

                        break;
                    }
                }
            }
        }

		/// <summary>
		/// Plays the trailer when the matching request succeeded, or explains that none is
		/// available. Cancelled calls and calls with another user state are ignored, but the
		/// spinner is hidden at the end in every case.
		/// </summary>
		private void getBonusAssetURLCompleted(object sender, CNDownloadAPI.getBonusAssetURLCompletedEventArgs e)
		{
            if (!e.Cancelled)
            {
                if (e.UserState == _bonusAssetUserState)
                {
                    try
                    {
                        // The title name comes from the selection at completion time, and is empty
                        // when nothing is selected.
                        if (e.Result != null && e.Result.ResponseCode == CNDownloadAPI.ConditionCode.ok)
                        {
                            string titlename = "";
                            MovieItem selectedMovieItem = Carousel.SelectedItem as MovieItem;
                            if (selectedMovieItem != null)
                            {
                                titlename = selectedMovieItem.TitleListing.TitleName;
                            }
                            EvbeTecStore.Instance.PlayUrl(e.Result.URL, titlename);
                        }
                        else
                        {
                            MessageDialog.ShowMessage(
                                TryFindResource("Confirm.NoTrailer_Title") as String,
                                TryFindResource("Confirm.NoTrailer_Message") as String,
                                TryFindResource("Confirm.NoTrailer_Message2") as String,
                                TryFindResource("Confirm.NoTrailer_Message3") as String,
                                TryFindResource("TextCommon.Ok") as String,
                                null,
                                PelvaNia.Framework.MessageDialog.ButtonBehaviors.Button2IsCancel);
                        }
                        ShowBusySpinner(false);
                    }
                    catch (Exception exc)
                    {
                        ShowBusySpinner(false);
						UTrace.TraceOut.Info(exc.Message);
						if ( exc.InnerException != null ) 
						{
							UTrace.TraceOut.Info( exc.InnerException.Message );
						}
						while (exc.InnerException != null)
						{
							exc = exc.InnerException;
						}
						showErrorWindow(exc.Message);
                    }
                }
            }
			ShowBusySpinner(false);
		}

        /// <summary>
        /// Same as launching a carousel item.
        /// </summary>
        void SynopsesButton_Click(object sender, RoutedEventArgs e)
        {
            OpenSynopsesScreen();
        }

        /// <summary>
        /// Passes the selected listing to the store's purchase command as a rental; without a
        /// selection nothing happens.
        /// </summary>
        void RentButton_Click(object sender, RoutedEventArgs e)
        {
            MovieItem selectedMovieItem = Carousel.SelectedItem as MovieItem;
            if (selectedMovieItem != null)
            {
                PurchaseData pd = new PurchaseData();
                pd.TitleListing = selectedMovieItem.TitleListing;
                pd.PurchaseType = CNDownloadAPI.StreamAPIPurchaseType.rent;
                EvbeTecStore.PurchaseCmd.Execute(pd, EvbeTecStore.Instance);

            }

        }

        /// <summary>
        /// As RentButton_Click, but as a purchase.
        /// </summary>
        void BuyButton_Click(object sender, RoutedEventArgs e)
        {
            MovieItem selectedMovieItem = Carousel.SelectedItem as MovieItem;
            if (selectedMovieItem != null)
            {
                PurchaseData pd = new PurchaseData();
                pd.TitleListing = selectedMovieItem.TitleListing;
                pd.PurchaseType = CNDownloadAPI.StreamAPIPurchaseType.buy;
                EvbeTecStore.PurchaseCmd.Execute(pd, EvbeTecStore.Instance);

            }
        }

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so the dialog and UI
        /// changes are posted to the dispatcher.
        /// </summary>
        void _errorLoading_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            UTrace.TraceOut.Info("Error loading elapsed");
            this.Dispatcher.
                BeginInvoke(DispatcherPriority.Normal,
                (DispatcherOperationCallback)delegate(object arg)
                {
                    UTrace.TraceOut.Info("Error loading dispatch");
                    List<string> dialogStrings = getErrorDialogText();
                    // The list holds the title, the cannot-contact line and the explanation, in
                    // that order.
                    MessageDialog.ShowMessage(dialogStrings[0], dialogStrings[1], dialogStrings[2], this.TryFindResource("TextCommon.Ok") as string, null);

                    //Hide category/search controls
                    if (this._error_loading_store == true)
                    {
                        this.ErrorLoadingStore.Visibility = Visibility.Visible;
                        this._error_loading_store = false;
                    }
                    this.CancelBackgroundThreads();
					return null;
                }, null);
        }

        /// <summary>
        /// Returns three strings: a title chosen by _err, the shared cannot-contact line, and an
        /// explanation chosen by _err. Conditions without their own case get the timeout text.
        /// </summary>
        private List<string> getErrorDialogText()
        {
            StringBuilder text = new StringBuilder();
            List<string> list = new List<string>();
            switch (_err)
            {
                case ErrorCondition.DownForMaintenance:
                    list.Add(TryFindResource("Store.Error_TimeoutTitle") as string);
                    text.Append(TryFindResource("Store.Error_TimeoutExplain") as string);
                    break;
                case ErrorCondition.IncorrectClockOrDate:
                    list.Add(TryFindResource("Store.Error_ClockTitle") as string);
                    text.Append(TryFindResource("Store.Error_ClockExplain") as string);
                    break;
                case ErrorCondition.NoInternetConnection:
                    list.Add(TryFindResource("Store.Error_NotConnectedTitle") as string);
                    text.Append(TryFindResource("Store.Error_NotConnectedExplain") as string);
                    break;
                case ErrorCondition.SystemError:
                    list.Add(TryFindResource("Store.Error_GeneralTitle") as string);
                    text.Append(TryFindResource("Store.Error_GeneralExplain") as string);
                    break;
                case ErrorCondition.TitleCountError:
                    list.Add(TryFindResource("Store.Error_TitlesChangedTitle") as string);
                    text.Append(TryFindResource("Store.Error_TitlesChanged") as string);
                    break;
                case ErrorCondition.GeneralError:
                default:
                    list.Add(TryFindResource("Store.Error_TimeoutTitle") as string);
                    text.Append(TryFindResource("Store.Error_TimeoutExplain") as string);
                    break;
            }
            list.Add(TryFindResource("Store.Error_CannotContact") as string);
            list.Add(text.ToString());

            return list;
        }

        /// <summary>
        /// Chooses _err from the first matching substring of the message, starting from
        /// GeneralError. A message containing "timed out" gives SystemUnresponsive, which has no
        /// own case in getErrorDialogText and gets the timeout text. The dialog then appears when
        /// the timer fires, about 10 milliseconds later.
        /// </summary>
        protected void showErrorWindow(string errorMsg)
        {
            _err = ErrorCondition.GeneralError;

            if (errorMsg.Contains("The remote name"))
            {
                _err = ErrorCondition.NoInternetConnection;
            }
            else if (errorMsg.Contains("clocks"))
            {
                _err = ErrorCondition.IncorrectClockOrDate;
                //Error message handled in OnCategoryChanged()
            }
            else if (errorMsg.Contains("Server unavailable"))
            {
                _err = ErrorCondition.SystemError;
            }
            else if (errorMsg.Contains("timed out") || errorMsg.Contains("A connection attempt failed"))
            {
                _err = ErrorCondition.SystemUnresponsive;
            }
            _errorLoading.Start();
        }

        /// <summary>
        /// The base does nothing; derived pages open the details screen.
        /// </summary>
        protected virtual void OpenSynopsesScreen()
        {
        }

		/// <summary>
		/// Hands a successful title-listing response to the store's select command. Only the
		/// response whose Guid equals _detailState is used.
		/// </summary>
		public void getTitleListingCompleted (Object sender,
								  CNBrowseAPI.getTitleListingCompletedEventArgs e) 
		{
            if (!e.Cancelled)
            {
                if ((Guid)e.UserState == _detailState)
                {
                    ShowBusySpinner(false);
                    try
                    {
                        // The id is cleared before the result is checked, so
                        // CancelBackgroundThreads no longer targets a finished request.
                        _detailState = System.Guid.Empty;
                        if (e.Result.ResponseCode == 0)
                        {
                            // The carousel is disabled while the select command shows the title.
                            CarouselGrid.IsEnabled = false;
                            EvbeTecStore.SelectCmd.Execute(e.Result, EvbeTecStore.Instance);
                        }
                    }
                    catch (Exception exc)
                    {
                        UTrace.TraceOut.Info("An error occured: {0}", exc.Message);

                        while (exc.InnerException != null)
                        {
                            exc = exc.InnerException;
                        }

                        showErrorWindow(exc.Message);
                    }
                }
            }
		}
        #endregion Title Details and Purchase

        #region Screen Setup
        /// <summary>
        /// Sets the name line, trailer, synopses, buy and rent buttons, portable label and position
        /// number from the selected item. With a null item, every control is reset to its
        /// unavailable state.
        /// </summary>
        private void SetActionBarSettings(MovieItem selectedItem)
        {
            bool rented = false;
            bool bought = false;
            bool trailer = false;

            if (selectedItem != null)
            {
                // Placeholders show the loading text as is. A title with rating "PG" shows as
                // "Name (PG)", and one without a rating shows just its name.
                SelectedTitleName = selectedItem.TitleListing.TitleName == _LoadingString
                    ? selectedItem.TitleListing.TitleName
                    : string.IsNullOrEmpty(selectedItem.TitleListing.MPAARating)
                    ? "" + selectedItem.TitleListing.TitleName
                    : string.Format("{0} ({1})", selectedItem.TitleListing.TitleName, selectedItem.TitleListing.MPAARating);

                if (selectedItem.TitleListing.BonusAssets != null)
                {
                    foreach (CNDownloadAPI.BonusAsset ba in selectedItem.TitleListing.BonusAssets)
                    {
                        if (ba.BonusType == CNDownloadAPI.BonusAssetType.Trailer)
                        {
                            this._TrailerButton.Visibility = Visibility.Visible;
                            trailer = true;
                            break;
                        }
                    }
                }

                // Details need a positive title id.
                this._SynopsesButton.IsEnabled = selectedItem.TitleListing != null && selectedItem.TitleListing.TitleID > 0;

                bool mobile = false;
                if (selectedItem.TitleListing.AvailableProducts != null)
                {
                    // Only the first buy offer and the first rent offer set their buttons. The
                    // resource string is a format with the price as {0}, and a zero price uses the
                    // free text.
                    foreach (CNDownloadAPI.ProductListing pl in selectedItem.TitleListing.AvailableProducts)
                    {
                        if ( !bought && (pl.PurchaseType == CNDownloadAPI.StreamAPIPurchaseType.buy))
                        {
                            if (pl.Price > 0)
                            {
                                this._BuyButton.Content = string.Format(TryFindResource("buy") as string, pl.Price);
                            }
                            else
                            {
                                this._BuyButton.Content = TryFindResource("buyfree");
                            }
                            this._BuyButton.IsEnabled = true;

                            bought = true;
                        }
                        else if (!rented && (pl.PurchaseType == CNDownloadAPI.StreamAPIPurchaseType.rent))
                        {
                            if (pl.Price > 0)
                            {
                                this._RentButton.Content = string.Format(TryFindResource("rent") as string, pl.Price);
                            }
                            else
                            {
                                this._RentButton.Content = TryFindResource("rentfree");
                            }
                            this._RentButton.IsEnabled = true;
                            rented = true;
                        }

                        // Every offer's assets are checked, and one PORTABLE profile is enough to
                        // show the label.
                        foreach (CNDownloadAPI.FileProfile fp in pl.AvailableAssets)
                        {
                            if (fp == CNDownloadAPI.FileProfile.PORTABLE)
                            {
                                mobile = true;
                                break;
                            }
                        }
                    }
                }

                if (mobile)
                    this._PortableLabel.Visibility = Visibility.Visible;
                else
                    this._PortableLabel.Visibility = Visibility.Hidden;

                // Position shown to the user is one-based, so carousel index 4 displays as 5.
                SelectedTitleNum = Carousel.IndexOf(selectedItem) + 1;
            }
            else
            {
                SelectedTitleName = string.Empty;
                SelectedTitleNum = 0;
                this._TrailerButton.Visibility = Visibility.Hidden;
                this._SynopsesButton.IsEnabled = false;
            }
            // Buttons without an offer are disabled and show the not-available text. This includes
            // the null-item case.
            if (!bought)
            {
                this._BuyButton.IsEnabled = false;
                this._BuyButton.Content = (TryFindResource("Store.Buy_NotAvail") as String);
            }

            if (!rented)
            {
                this._RentButton.IsEnabled = false;
                this._RentButton.Content = (TryFindResource("Store.Rent_NotAvail") as String);
            }

            if (!trailer)
                this._TrailerButton.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Does nothing while the page is not loaded. Showing refreshes the action bar for the
        /// current selection and hides the spinner. Hiding shows the spinner and hides the
        /// carousel, counter, action bar and portable label.
        /// </summary>
        private void SetTitleInfoVisibility(bool visible)
        {
            if (this.IsLoaded)
            {
                if (visible)
                {
                    this.CarouselGrid.Visibility = Visibility.Visible;
                    this.ViewingXofYStackPanel.Visibility = Visibility.Visible;
                    this.ActionBarGrid.Visibility = Visibility.Visible;

                    SetActionBarSettings(Carousel.SelectedItem as MovieItem);
                    ShowBusySpinner(false);

                    if (_setInitialFocus)
                    {
                        SetValue(FocusManager.FocusedElementProperty, Carousel);
                        Carousel.Focus();
                    }
                }
                else
                {
                    ShowBusySpinner(true);
                    this.CarouselGrid.Visibility = Visibility.Hidden;
                    this.ViewingXofYStackPanel.Visibility = Visibility.Hidden;
                    this.ActionBarGrid.Visibility = Visibility.Hidden;
                    this._PortableLabel.Visibility = Visibility.Hidden;
                }
            }
        }

        #endregion Screen Setup

        #region getTitlesByNavigation

        /// <summary>
        /// Requests one page of a category. A UI-thread call starts a new query and resets the
        /// category cache and flags. A background call comes from the data worker and only asks for
        /// a later page of the same query.
        /// </summary>
        private void GetTitlesByNavigation(int pageNumber, int genreID)
        {

            // Running service calls and workers are stopped before a new query starts.
            if (!Thread.CurrentThread.IsBackground)
            {
                if (_isRunningQuery)
                {
                    this.CancelBackgroundThreads();
                }
            }
            _isRunningQuery = true;
            _titlesAdded = false;

            // Only a new query clears the cache, because background calls add to it.
            if (!Thread.CurrentThread.IsBackground)
            {
                SetTitleInfoVisibility(false);
                Carousel.Clear();
                _categoryResults.Clear();
                _categoryResultsAreLoaded = false;
                _resultsAreComplete = false;
                _categoryTitleCount = 0;
                _canResumeQuery = false;
            }

            // Every request gets a new id, background pages included, so only the latest request's
            // response passes the handler's check.
            _categoryUserState = Guid.NewGuid();

            // A page whose ToString ends with "TVLibraryView" always asks for any purchase type;
            // other pages follow the rental-only setting.
            if (this.ToString().EndsWith("TVLibraryView"))
            {
                EvbeTecStore.BrowseAPI.getTitlesByNavigationAsync(genreID, pageNumber, _ItemsPerRequest, CNDownloadAPI.StreamAPIPurchaseType.any, _categoryUserState);
            }
            else
            {
                EvbeTecStore.BrowseAPI.getTitlesByNavigationAsync(genreID, pageNumber, _ItemsPerRequest, _showRentalMoviesOnly ? CNDownloadAPI.StreamAPIPurchaseType.rent : CNDownloadAPI.StreamAPIPurchaseType.any, _categoryUserState);
            }




        }

        /// <summary>
        /// Merges a page of category titles into _categoryResults. Page 1, handled on the UI
        /// thread, fills the empty cache, decides whether the data worker is needed and starts the
        /// title timer. A later page replaces its placeholders and wakes the worker.
        /// </summary>
        void getTitlesByNavigationCompleted(object sender, CNBrowseAPI.getTitlesByNavigationCompletedEventArgs e)
        {

            if (!e.Cancelled)
            {
                if (e.UserState == _categoryUserState)
                {
                    try
                    {

                        // A first page with a non-zero code or no titles is dropped here without
                        // any message or state change.
                        if (e.Result.ResponseCode == 0 && e.Result.TotalItems > 0) //Successful result
                        {
                            _isRunningQuery = false;

                            // TitleCount is a dependency property, so off the UI thread it is only
                            // updated through Dispatcher.Invoke, and only when the total changed.
                            if (!Thread.CurrentThread.IsBackground)
                            {
                                _categoryTitleCount = TitleCount = e.Result.TotalItems;
                            }
                            else
                            {
                                if (_categoryTitleCount != e.Result.TotalItems)
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                        (DispatcherOperationCallback)delegate(object arg)
                                        {
                                            _categoryTitleCount = TitleCount = e.Result.TotalItems;
                                            return null;
                                        }, null);
                                }
                            }

                            // Page 2 starts at index 25, and page 3 at index 50.
                            int firstItemIndex = (e.Result.CurrentPageNumber - 1) * _ItemsPerRequest;

                            if (!Thread.CurrentThread.IsBackground)
                            {
                                _categoryResults.InsertRange(firstItemIndex, e.Result.Titles);

                                _titlesAdded = true;
                                _canResumeQuery = true;

                                // With a total of 60 and 25 merged, the worker fetches the rest
                                // and the timer uses two passes. With a total of 20, everything is
                                // already here.
                                bool continueFetch = (this._categoryResults.Count < _TitleCount);
                                if (continueFetch)
                                {
                                    WorkerArgs workerArgs = new WorkerArgs();
                                    workerArgs.GenreID = e.Result.GenreID;
                                    this._DataThread.RunWorkerAsync(workerArgs);
                                }
                                else
                                {
                                    _categoryResultsAreLoaded = true;
                                }

                                this.StartPullingTitles(new PullTitleInfo( _categoryResults, continueFetch ? 2 : 1));

                                // Only page 1 allows the next SetTitleInfoVisibility to take
                                // keyboard focus.
                                _setInitialFocus = (firstItemIndex == 0);

                                this.SetTitleInfoVisibility(true);
                            }
                            else
                            {
                                // The data worker has already filled this range with placeholders;
                                // they are removed and the real titles put in their place, so the
                                // list length stays equal to the total. This runs on the UI thread,
                                // where the title timer reads the list.
                                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    (DispatcherOperationCallback)delegate(object arg)
                                    {
                                        // Page 2 removes the placeholders at 25 to 49 and inserts
                                        // its 25 titles. A last page of 10 titles at index 50
                                        // replaces only 10.
                                        this._categoryResults.RemoveRange(firstItemIndex, e.Result.Titles.GetLength(0));
                                        this._categoryResults.InsertRange(firstItemIndex, e.Result.Titles);
                                        return null;
                                    }, null);

                                _titlesAdded = true;

                                // Lets the data worker remove this page from its queue and move
                                // on.
                                this._FetchDataBackground.Set();
                            }
                        }
                        else if (Thread.CurrentThread.IsBackground)
                        {
                            // A later page that failed or came back empty also wakes the data
                            // worker, which asks for it again.
                            this._FetchDataBackground.Set();
                        }
                    }
                    catch (Exception exc)
                    {
                        //filter inner exception
                        UTrace.TraceOut.Info("An error occured: {0}", exc.Message);


                        // A UI-thread failure with a transport error hides the title area and
                        // resets the action bar before the error dialog.
                        if (!Thread.CurrentThread.IsBackground && e.Error != null)
                        {
                            SetTitleInfoVisibility(false);
                            SetActionBarSettings(Carousel.SelectedItem as MovieItem);
                            ShowBusySpinner(false);
                        }

                        while (exc.InnerException != null)
                        {
                            exc = exc.InnerException;
                        }
                        showErrorWindow(exc.Message);

                    }
                }
            }
        }
        #endregion getTitlesByNavigation

        #region getTitlesBySearch

        /// <summary>
        /// The base does nothing; derived pages send the search request.
        /// </summary>
        protected virtual void GetTitlesBySearch(int pageNumber)
        {
        }

        /// <summary>
        /// Merges a page of search results into _searchResults. The first page switches the
        /// category list to the search entry and resets the search cache. A response without titles
        /// shows the no-results state.
        /// </summary>
        void searchForTitleDetailCompleted(object sender, CNBrowseAPI.searchForTitleDetailCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                if (e.UserState == _searchUserState)
                {
                    try
                    {

                        if (e.Result.ResponseCode == 0 && e.Result.TotalItems > 0) //Successful result
                        {

                            // The first page clears the previous search.
                            // SwitchToSearchResultsCategory sets GenreID first, so its selection
                            // starts no reload.
                            if (!Thread.CurrentThread.IsBackground)
                            {
                                _firstSearchResultsReturned = true;
                                SwitchToSearchResultsCategory();
                                Carousel.Clear();
                                _searchResults.Clear();
                                _searchResultsAreLoaded = false;
                                _resultsAreComplete = false;
                                _searchTitleCount = TitleCount = e.Result.TotalItems;
                            }
                            else
                            {
                                if (_searchTitleCount != e.Result.TotalItems)
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                        (DispatcherOperationCallback)delegate(object arg)
                                        {
                                            _searchTitleCount = TitleCount = e.Result.TotalItems;
                                            return null;
                                        }, null);
                                }
                            }

                            _isRunningQuery = false;

                            int firstItemIndex = (e.Result.CurrentPageNumber - 1) * _ItemsPerRequest;

                            if (!Thread.CurrentThread.IsBackground)
                            {
                                _searchResults.InsertRange(firstItemIndex, e.Result.Titles);

                                _titlesAdded = true;

                                // The same continuation rule as for categories: the data worker
                                // fetches the rest when fewer than the total were merged.
                                bool continueFetch = (this._searchResults.Count < _TitleCount);
                                if (continueFetch)
                                {
                                    WorkerArgs workerArgs = new WorkerArgs();
                                    workerArgs.GenreID = e.Result.GenreID;
                                    workerArgs.SearchInitiated = true;
                                    this._DataThread.RunWorkerAsync(workerArgs);
                                }
                                else
                                {
                                    _searchResultsAreLoaded = true;
                                }

                                this.StartPullingTitles(new PullTitleInfo(_searchResults, continueFetch ? 2 : 1));

                                _setInitialFocus = (firstItemIndex == 0);

                                this.SetTitleInfoVisibility(true);

                                // The search box is re-enabled with its text selected, ready for a
                                // new search.
                                this._SearchButton.IsEnabled = true;
                                this._SearchText.IsEnabled = true;
                                this._SearchText.SelectAll();
                                this._SearchText.Focus();
                            }
                            else
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    (DispatcherOperationCallback)delegate(object arg)
                                    {
                                        this._searchResults.RemoveRange(firstItemIndex, e.Result.Titles.GetLength(0));
                                        this._searchResults.InsertRange(firstItemIndex, e.Result.Titles);
                                        return null;
                                    }, null);

                                _titlesAdded = true;

                                this._FetchDataBackground.Set();
                            }

                        }
                        else
                        {
                            // The no-results case is stored as a complete, loaded, empty search.
                            // Selecting the search entry later replays the empty list, and
                            // TitleCount takes the reported total.
                            _firstSearchResultsReturned = true;
                            _isRunningSearch = false;
                            this.SearchStatus = TryFindResource("Store.Search_NoResults") as string;
                            this._SearchButton.IsEnabled = true;
                            this._SearchText.IsEnabled = true;
                            SwitchToSearchResultsCategory();
                            this.Carousel.Clear();
                            this._searchResults.Clear();
                            _searchResultsAreLoaded = true;
                            _resultsAreComplete = true;
                            _searchTitleCount = TitleCount = e.Result.TotalItems;
                            this.SetTitleInfoVisibility(false);
                            this.ShowBusySpinner(false);
                            this._SearchText.SelectAll();
                            this._SearchText.Focus();
                        }
                    }
                    catch (Exception exc)
                    {
                        //filter inner exception
                        UTrace.TraceOut.Info("An error occured: {0}", exc.Message);

                        if (!Thread.CurrentThread.IsBackground && e.Error != null)
                        {
                            SetTitleInfoVisibility(false);
                            SetActionBarSettings(Carousel.SelectedItem as MovieItem);
                            ShowBusySpinner(false);
                        }

                        while (exc.InnerException != null)
                        {
                            exc = exc.InnerException;
                        }

                        // StopSearch is posted so it runs after this handler returns. The error
                        // dialog is then scheduled by showErrorWindow.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                   (DispatcherOperationCallback)delegate(object arg)
                                   {
                                       StopSearch();
                                       return null;
                                   }, null);
                        showErrorWindow(exc.Message);

                    }
                }


            }
        }
        #endregion getTitlesBySearch

        #region Resuming
        /// <summary>
        /// Posts to the dispatcher a cancellation of all loading and a restart of the current
        /// category from page 1.
        /// </summary>
        private void resetTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            UTrace.TraceOut.Info("Title count from results differed from first page title count. Resetting.");

            this.Dispatcher.
                BeginInvoke(DispatcherPriority.Normal,
                (DispatcherOperationCallback)delegate(object arg)
                {
                    this.CancelBackgroundThreads();
                    OnCategoryChanged();
                    return null;
                }, null);
        }

        /// <summary>
        /// Continues a load stopped by unloading or a stopped search. The data worker runs with
        /// Resuming so its page queue is kept, and the title timer restarts from its saved cursor.
        /// </summary>
        private void ResumeQuery()
        {
            if (!_resultsAreComplete)
            {
                WorkerArgs workerArgs = new WorkerArgs();
                workerArgs.GenreID = GenreID;
                workerArgs.Resuming = true;

                // A search whose pages are incomplete resumes the search fetch; otherwise the
                // category fetch resumes if its pages are incomplete.
                if (GenreID == LibraryView._GenreID_Search && !_searchResultsAreLoaded)
                {
                    workerArgs.SearchInitiated = true;
                    this._DataThread.RunWorkerAsync(workerArgs);
                }
                else if (!_categoryResultsAreLoaded)
                {
                    this._DataThread.RunWorkerAsync(workerArgs);
                }

                // StartPullingTitles ignores a null cursor, so nothing restarts when no list was
                // ever pulled.
                this.StartPullingTitles(_pullTitlesInfo);
            }
        }
        #endregion Resuming

        #region Pull Data Parts

        /// <summary>
        /// Clearing the stop flag before starting lets a tick run again after StopPullingTitles.
        /// </summary>
        void StartPullingTitles( PullTitleInfo info )
        {
            if (info != null)
            {
                _pullTitlesStopped = false;
                _pullTitlesInfo = info;
                _pullTitlesTimer.Start();
            }
        }

        void StopPullingTitles()
        {
            _pullTitlesStopped = true;
            _pullTitlesTimer.Stop();
        }

        /// <summary>
        /// Moves up to _itemsPerTick titles into the carousel each tick. Pass 1 inserts every
        /// entry, placeholders included. Pass 2 replaces placeholders as their pages arrive and
        /// waits at the first one still missing. The timer restarts itself until the passes are
        /// done and no data worker runs.
        /// </summary>
        void _pullTitlesTimer_Tick(object sender, EventArgs e)
        {
            // Stopped at the start so a slow tick cannot overlap the next; it is restarted at the
            // end when more remains.
            _pullTitlesTimer.Stop();
            
            bool exit = false;
            if (_pullTitlesInfo != null)
            {
                if (_pullTitlesInfo.TitleData != null && _pullTitlesInfo.TitleData.Count > 0)
                {
                    
                    for( int i = 0; i < _itemsPerTick; i++ )
                    {
                        if (_pullTitlesStopped)
                            return;

                        if (_pullTitlesInfo.CurrentItem < _pullTitlesInfo.TitleData.Count)
                        {
                            // Pass 1 inserts list entries in order, so carousel indexes match
                            // cache indexes.
                            if (_pullTitlesInfo.CurrentPass == 1)
                            {
                                if (Application.Current != null)
                                {
                                    Application.Current.Dispatcher.
                                        Invoke(DispatcherPriority.Render,
                                        (DispatcherOperationCallback)delegate(object arg)
                                        {
                                            //create new item
                                            var movieItem = new MovieItem(_pullTitlesInfo.TitleData[_pullTitlesInfo.CurrentItem]);

                                            try
                                            {
                                                Carousel.InsertItem(movieItem);// the carousel itself should know how many item put into the carousel.

                                                ThumbnailCacheVenue tCache = new ThumbnailCacheVenue(movieItem.TitleListing);
                                                // Only the first eleven items, 0 to 10, get
                                                // thumbnails here. The thumbnail worker loads the
                                                // others when the carousel moves.
                                                if ((_pullTitlesInfo.CurrentItem >= 0)
                                                 && (_pullTitlesInfo.CurrentItem <= 10))
                                                {
                                                    if (tCache.LocalThumbnailIsReady())
                                                    {
                                                        tCache.SetThumbnail(movieItem);
                                                    }
                                                    else
                                                    {
                                                        tCache.SetServerThumbnail(movieItem);
                                                    }
                                                }

                                                // The slider is recalculated as the item count
                                                // grows.
                                                AdjustSliderForCurrentItem(Carousel.CurrentItem);
                                            }
                                            catch (Exception exc)
                                            {
                                                UTrace.TraceOut.Error(exc);
                                            }
                                            return null;
                                        }, null);
                                    _pullTitlesInfo.CurrentItem++;
                                }
                                else
                                {
                                    return; //the app is being shutdown.
                                }
                            }
                            else
                            {
                                // Pass 2 stops at the first entry that is still a placeholder, and
                                // the next tick tries the same index again.
                                if (_pullTitlesInfo.TitleData.Count > _pullTitlesInfo.CurrentItem &&
                                    _pullTitlesInfo.TitleData[_pullTitlesInfo.CurrentItem].TitleName != null &&
                                    _pullTitlesInfo.TitleData[_pullTitlesInfo.CurrentItem].TitleName != _LoadingString)
                                {
                                    Application.Current.Dispatcher.
                                        Invoke(DispatcherPriority.Render,
                                        (DispatcherOperationCallback)delegate(object arg)
                                        {

                                            //replace the loading item with real item..
                                            if (Carousel.Children != null && Carousel.Children.Count > _pullTitlesInfo.CurrentItem)
                                            {
                                                // Only carousel items still showing a placeholder
                                                // are replaced.
                                                if ((Carousel.Children[_pullTitlesInfo.CurrentItem] as MovieItem).TitleListing.TitleName == _LoadingString)
                                                {
                                                    var movieItem = new MovieItem(_pullTitlesInfo.TitleData[_pullTitlesInfo.CurrentItem]);
                                                    Carousel.ReplaceItem(_pullTitlesInfo.CurrentItem, movieItem);

                                                    // The action bar is refreshed when the replaced item
                                                    // is the current one.
                                                    if (_pullTitlesInfo.CurrentItem == Carousel.CurrentItem)
                                                    {
                                                        SetActionBarSettings(Carousel.SelectedItem as MovieItem);
                                                    }

                                                    ThumbnailCacheVenue tCache = new ThumbnailCacheVenue(movieItem.TitleListing);
                                                    // Within nine items either side of the current item,
                                                    // since both bounds are strict.
                                                    if (_pullTitlesInfo.CurrentItem > (Carousel.CurrentItem - 10) &&
                                                        _pullTitlesInfo.CurrentItem < (Carousel.CurrentItem + 10))
                                                    {
                                                        if (tCache.LocalThumbnailIsReady())
                                                        {
                                                            tCache.SetThumbnail(movieItem);
                                                        }
                                                        else
                                                        {
                                                            tCache.SetServerThumbnail(movieItem);
                                                        }
                                                    }
                                                }
                                            }

                                            return null;
                                        }, null);
                                    _pullTitlesInfo.CurrentItem++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }//if  its currentitem < titledata.count

                        if (_pullTitlesStopped)
                            return;

                        // A pass ends only when the list has been padded to the full total and the
                        // cursor reached its end. With a total of 60, pass 1 ends after index 59
                        // and pass 2 starts again at 0.
                        if (_pullTitlesInfo.TitleData.Count == _TitleCount && _pullTitlesInfo.CurrentItem == _pullTitlesInfo.TitleData.Count)
                        {
                            _pullTitlesInfo.CurrentPass++;
                            _pullTitlesInfo.CurrentItem = 0;
                            break;//give control back to Dispatcher
                        }
                    }//for i < items per tick

                    if (_pullTitlesStopped)
                        return;

                    // With Passes 2, loading is complete once CurrentPass reaches 3.
                    if (_pullTitlesInfo.CurrentPass > _pullTitlesInfo.Passes)
                    {
                        _resultsAreComplete = true;

                        //done pulling titles
                        exit = true;
                    }
                    //continue
                }//title data is not null and count > 0
                else if (_TitleCount == 0)
                {
                    exit = true;
                }
            }//if _pullTitleInfo != null
            else
            {
                exit = true;
            }

            // The timer keeps running after the passes end until no data worker is fetching,
            // unless it was stopped.
            if ((_allDataFetched && exit) || this._pullTitlesStopped)
            {
                _isRunningSearch = false;
                _pullTitlesTimer.Stop();
            }
            else
            {
                _pullTitlesTimer.Start();
            }




        }

        /// <summary>
        /// Moves the slider to the item's share of the list. With 11 items, index 5 gives 5/10 =
        /// 0.5, and LargeChange 6/11, about 0.545, sizes the thumb for about six visible items. A
        /// single item centres at 0.5.
        /// </summary>
        void AdjustSliderForCurrentItem(int index)
        {
            if (index >= 0 && index < Carousel.Count)
            {
                if (Carousel.Count == 0 || Carousel.Count == 1)
                {
                    ManuallyResetSlider(0.5);
                    CarouselSlider.LargeChange = 0.5;
                }
                else
                {
                    //Adjust the slider value so things look correct.
                    double newValue = index / (double)(Carousel.Count - 1);
                    ManuallyResetSlider(newValue);

                    //Adjust the HScrollBar LargeChange property so the thumb button is sized correctly in relation to the items in the 'viewport'.

                    CarouselSlider.LargeChange = 6 / (double)Carousel.Count;
                }
            }
        }
        #endregion Pull Data Parts


        /// <summary>
        /// Pages the carousel down or up for a vertical flick that lands on it; other flicks are
        /// ignored.
        /// </summary>
        void cmdFlick_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PelvaNia.Framework.FlickCommandArgs flickCommandParams = e.Parameter as PelvaNia.Framework.FlickCommandArgs;

            if (flickCommandParams != null)
            {
                if (flickCommandParams.FlickInfo != null)
                {
                    PelvaNia.Framework.FlickInfo flickInfo = flickCommandParams.FlickInfo;


                    if (flickInfo != null)
                    {
                        // The flick point is in screen coordinates and is converted to carousel
                        // coordinates before hit testing.
                        Point point = Carousel.PointFromScreen(new Point(flickInfo.Point.X, flickInfo.Point.Y));
                        System.Windows.IInputElement inputElement = Carousel.InputHitTest(point);
                        if (inputElement != null)
                        {
                            if (flickInfo.Data.Direction == PelvaNia.Framework.FLICKDIRECTION.FLICK_DIRECTION_DOWN)
                            {
                                Carousel.PageDown();
                                return;
                            }
                            else if (flickInfo.Data.Direction == PelvaNia.Framework.FLICKDIRECTION.FLICK_DIRECTION_UP)
                            {
                                Carousel.PageUp();
                                return;
                            }
                        }
                    }
                }
            }
        }

        #region Texbox Events and functions

        /// <summary>
        /// Clears the status on each change. Emptying the box stops the search like the stop
        /// button.
        /// </summary>
        private void _SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            //this check is here because sometimes after the search (not the box) is complete, the searchbox is reset to empty and a change event
            //is created
            if (_StopSearchButton != null)
            {
                this.SearchStatus = "";
                TextBox textbox = (TextBox)sender;
                if (textbox.Text.Length > 0)
                {
                    _StopSearchButton.Visibility = Visibility.Visible;
                }
                else
                {
                    _StopSearchButton.Visibility = Visibility.Hidden;
                    OnStopSearch(sender, e);
                }
            }

        }

        /// <summary>
        /// Left and Right move focus between the search controls while the drop-down is closed. The
        /// key is marked handled either way, so the selection does not change. Other keys go to the
        /// shared arrow-key navigator.
        /// </summary>
        private void categoryList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    if (!(sender as ComboBox).IsDropDownOpen)
                    {
                        _SearchButton.Focus();
                    }
                    e.Handled = true;
                    return;
                case Key.Right:
                    if (!(sender as ComboBox).IsDropDownOpen)
                    {
                        _SearchText.Focus();
                    }
                    e.Handled = true;
                    return;
                case Key.Up:
                default:
                    PelvaNia.Framework.ArrowKeyNavigator
                    .ComboBoxPreviewArrowKeyDown(sender, e);
                    break;

            }
        }

        /// <summary>
        /// Up moves to the action bar, and Left leaves the box only when it is empty.
        /// </summary>
        private void _SearchText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    //Move focus to action bar
                    FocusOnLastActionButton();
                    e.Handled = true;
                    return;
                case Key.Left:
                    {
                        if ((sender as TextBox).Text == String.Empty)
                        {
                            categoryList.Focus();
                            e.Handled = true;
                            return;
                        }
                        // With text present, Left skips the navigator and moves the caret.
                        break;
                    }
                default:

                    PelvaNia.Framework.ArrowKeyNavigator
                    .TextBoxPreviewArrowKeyDown(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Up from the search controls goes to the action bar; Right from the search button goes to
        /// the category list.
        /// </summary>
        private void SearchControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                FocusOnLastActionButton();
                e.Handled = true;
            }
            else if (e.Key == Key.Right && sender == _SearchButton)
            {
                categoryList.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focuses the last visible, enabled button, checking from the end; every child is read as
        /// a Button.
        /// </summary>
        private void FocusOnLastActionButton()
        {
            for (int i = ActionBar.Children.Count - 1; i >= 0; i--)
            {
                Button btn = (Button)ActionBar.Children[i];
                if (btn.IsVisible == true && btn.IsEnabled == true)
                {
                    btn.Focus();
                    return;
                }
            }
        }

        private void FocusOnFirstActionButton()
        {
            for (int i = 0; i < ActionBar.Children.Count; i++)
            {
                Button btn = (Button)ActionBar.Children[i];
                if (btn.IsVisible == true && btn.IsEnabled == true)
                {
                    btn.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// Wraps focus round the action bar: Left on the first usable button goes to the last
        /// usable one, and Right on the last goes to the first. Other presses keep their normal
        /// handling.
        /// </summary>
        private void ActionButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Left && e.Key != Key.Right)
            {
                return;
            }

            bool left = (e.Key == Key.Left);
            if (left)
            {
                for (int i = 0; i < ActionBar.Children.Count; i++)
                {
                    Button btn = (Button)ActionBar.Children[i];
                    if (btn.IsVisible == true && btn.IsEnabled == true)
                    {
                        if (sender == btn)
                        {
                            FocusOnLastActionButton();
                            e.Handled = true;
                            return;
                        }
                        else
                            break;
                    }
                }
            }
            else
            {
                for (int i = ActionBar.Children.Count - 1; i >= 0; i--)
                {
                    Button btn = (Button)ActionBar.Children[i];
                    if (btn.IsVisible == true && btn.IsEnabled == true)
                    {
                        if (sender == btn)
                        {
                            FocusOnFirstActionButton();
                            e.Handled = true;
                            return;
                        }
                        else
                            break;
                    }
                }
            }
        }

        #endregion Texbox Events and functions

    }
}
