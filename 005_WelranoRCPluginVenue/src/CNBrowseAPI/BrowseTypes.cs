// Replies of the browse web service for the five operations RealTimeBrowse keeps. Titles, products,
// bonus assets, the enums and the header are the download API's own types.
namespace Welrano.RCPlugin.Venue.CNBrowseAPI
{
    using System;
    using System.ComponentModel;
    using Valletra.Venue.CNDownloadAPI;

    public class Genre
    {
        public int ID { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
    }

    public class GenreRequest : StandardResponse
    {
        public Genre[] Genres { get; set; }
    }

    /// <summary>One page of a category or a search; pages are 1-based.</summary>
    public class GetTitlesResponse : StandardResponse
    {
        public int TotalItems { get; set; }
        public int CurrentPageNumber { get; set; }
        public int GenreID { get; set; }
        public TitleListing[] Titles { get; set; }
    }

    /// <summary>A title with its detail-page text.</summary>
    public class TitleListingResponse : TitleListing
    {
        public int ResponseCode { get; set; }
        public string Synopsys { get; set; }
        public string RunTime { get; set; }
        public string Actors { get; set; }
        public string Directors { get; set; }
        public string Copyright { get; set; }
    }

    public class RecommendedTitlesResponse : StandardResponse
    {
        public TitleListing[] Titles { get; set; }
    }

    public class BrowseCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private object[] results;

        internal BrowseCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public T Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (T)results[0];
            }
        }
    }

    public delegate void getNavigationCompletedEventHandler(object sender, getNavigationCompletedEventArgs e);
    public class getNavigationCompletedEventArgs : BrowseCompletedEventArgs<GenreRequest>
    {
        internal getNavigationCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }

    public delegate void searchForTitleDetailCompletedEventHandler(object sender, searchForTitleDetailCompletedEventArgs e);
    public class searchForTitleDetailCompletedEventArgs : BrowseCompletedEventArgs<GetTitlesResponse>
    {
        internal searchForTitleDetailCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }

    public delegate void getTitlesByNavigationCompletedEventHandler(object sender, getTitlesByNavigationCompletedEventArgs e);
    public class getTitlesByNavigationCompletedEventArgs : BrowseCompletedEventArgs<GetTitlesResponse>
    {
        internal getTitlesByNavigationCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }

    public delegate void getTitleListingCompletedEventHandler(object sender, getTitleListingCompletedEventArgs e);
    public class getTitleListingCompletedEventArgs : BrowseCompletedEventArgs<TitleListingResponse>
    {
        internal getTitleListingCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }

    public delegate void getRecommendedTitlesCompletedEventHandler(object sender, getRecommendedTitlesCompletedEventArgs e);
    public class getRecommendedTitlesCompletedEventArgs : BrowseCompletedEventArgs<RecommendedTitlesResponse>
    {
        internal getRecommendedTitlesCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { }
    }
}
