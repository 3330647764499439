// Replies of the browse web service for the five operations RealTimeBrowse keeps. Titles, products,
// bonus assets, the enums and the header are the download API's own types.
namespace Welrano.RCPlugin.Venue.CNBrowseAPI
{
    using System;
    using Valletra.Venue.CNDownloadAPI;

    /// <summary>
    /// One node of the list that getNavigation returns; its ID is what getTitlesByNavigation takes
    /// as GenreID.
    /// </summary>
    public class Genre
    {
        public int ID { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
    }

    /// <summary>
    /// Reply of getNavigation, which takes no arguments, so Genres holds every genre the service
    /// sends in that one call.
    /// </summary>
    public class GenreRequest : StandardResponse
    {
        public Genre[] Genres { get; set; }
    }

    /// <summary>One page of a category or a search; pages are 1-based.</summary>
    public class GetTitlesResponse : StandardResponse
    {
        /// <summary>
        /// Both searchForTitleDetail and getTitlesByNavigation return this type, with the page
        /// chosen by the CurrentPageNumber and ItemsPerPage they send.
        /// </summary>
        public int TotalItems { get; set; }
        public int CurrentPageNumber { get; set; }
        public int GenreID { get; set; }
        public TitleListing[] Titles { get; set; }
    }

    /// <summary>A title with its detail-page text.</summary>
    public class TitleListingResponse : TitleListing
    {
        /// <summary>
        /// Derives from TitleListing rather than StandardResponse, so its status comes in
        /// ResponseCode. getTitleListing(TitleID) returns it, and SelectCmd picks the TV or movie
        /// page from its IsTvListing.
        /// </summary>
        public int ResponseCode { get; set; }
        public string Synopsys { get; set; }
        public string RunTime { get; set; }
        public string Actors { get; set; }
        public string Directors { get; set; }
        public string Copyright { get; set; }
    }

    /// <summary>
    /// Reply of getRecommendedTitles for one TitleId.
    /// </summary>
    public class RecommendedTitlesResponse : StandardResponse
    {
        public TitleListing[] Titles { get; set; }
    }

    /// <summary>
    /// Each operation pairs a delegate with a typed args class. RealTimeBrowse builds the args from
    /// the InvokeCompletedEventArgs it gets back, passing on its Results, Error, Cancelled and
    /// UserState, with Results[0] holding the reply.
    /// </summary>
    public delegate void getNavigationCompletedEventHandler(object sender, getNavigationCompletedEventArgs e);
    public class getNavigationCompletedEventArgs : ServiceCompletedEventArgs<GenreRequest>
    {
        /// <summary>
        /// Internal, so code outside this assembly cannot create these args; RealTimeBrowse creates
        /// them in its completion handler.
        /// </summary>
        internal getNavigationCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }

    public delegate void searchForTitleDetailCompletedEventHandler(object sender, searchForTitleDetailCompletedEventArgs e);
    public class searchForTitleDetailCompletedEventArgs : ServiceCompletedEventArgs<GetTitlesResponse>
    {
        internal searchForTitleDetailCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }

    public delegate void getTitlesByNavigationCompletedEventHandler(object sender, getTitlesByNavigationCompletedEventArgs e);
    public class getTitlesByNavigationCompletedEventArgs : ServiceCompletedEventArgs<GetTitlesResponse>
    {
        internal getTitlesByNavigationCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }

    public delegate void getTitleListingCompletedEventHandler(object sender, getTitleListingCompletedEventArgs e);
    public class getTitleListingCompletedEventArgs : ServiceCompletedEventArgs<TitleListingResponse>
    {
        internal getTitleListingCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }

    public delegate void getRecommendedTitlesCompletedEventHandler(object sender, getRecommendedTitlesCompletedEventArgs e);
    public class getRecommendedTitlesCompletedEventArgs : ServiceCompletedEventArgs<RecommendedTitlesResponse>
    {
        internal getRecommendedTitlesCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }
}
