/*
 * Each test gets a fresh VenueServer on a free port, serving files from the temp folder, with the
 * RealTimeBrowse client pointed at it. xUnit builds the class anew for each test and calls Dispose
 * afterwards, which stops that server. Page goes through the asynchronous call and waits for its
 * own completion event, while the other tests call the client synchronously. The facts check
 * navigation, paging totals, search, title details, recommendations and a rating parse that does
 * not depend on the culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.XPath;
using Valletra.Venue.CNDownloadAPI;
using Welrano.RCPlugin.Venue.CNBrowseAPI;
using Xunit;

namespace RNow.Tests
{
    // The store's browse client against the browse stand-in (stubs/VenueServer, Catalogue.xml).
    public class BrowseTests : IDisposable
    {
        readonly VenueServer.VenueServer server = new VenueServer.VenueServer();
        readonly RealTimeBrowse browse = new RealTimeBrowse();

        public BrowseTests()
        {
            int port = DownloadApiTests.FreePort();
            server.Start(port, Path.GetTempPath());
            // Handle in VenueServer sends any path ending in /RealTimeBrowse.asmx to the browse
            // service, so the /api prefix is never looked at.
            browse.Url = string.Format("http://127.0.0.1:{0}/api/RealTimeBrowse.asmx", port);
            browse.DeviceSettingsValue = new DeviceSettings();
        }

        public void Dispose()
        {
            server.Stop();
        }

        // As the store view asks for a page: asynchronously, the reply matched by its user state.
        GetTitlesResponse Page(int genreId, int page, StreamAPIPurchaseType purchaseType)
        {
            // A boxed Guid compared with == matches by reference, so only this call's reply is
            // taken, even though handlers added by earlier calls stay subscribed and see it too.
            object state = Guid.NewGuid();
            GetTitlesResponse result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            browse.getTitlesByNavigationCompleted += (s, e) =>
            {
                if (e.UserState == state)
                {
                    result = e.Result;
                    done.Set();
                }
            };
            browse.getTitlesByNavigationAsync(genreId, page, 2, purchaseType, state);
            // Waits at most 20 seconds, so a missing reply fails the test instead of hanging it.
            Assert.True(done.WaitOne(20000));
            return result;
        }

        [Fact]
        public void NavigationListsNewArrivalsUnderMovies()
        {
            Assert.Contains(browse.getNavigation().Genres, g => g.ID == 9009402 && g.ParentId == 6706 && g.Visible);
        }

        [Fact]
        public void CategoryPagesEchoPageAndGenreWithOneTotal()
        {
            GetTitlesResponse first = Page(9009402, 1, StreamAPIPurchaseType.any);
            GetTitlesResponse last = Page(9009402, 3, StreamAPIPurchaseType.any);
            // With two titles a page, five titles split as 2, 2 and 1: page 1 holds 2, page 3
            // holds 1, and both pages report a total of 5.
            Assert.Equal(new[] { 5, 2, 5, 1 }, new[] { first.TotalItems, first.Titles.Length, last.TotalItems, last.Titles.Length });
            Assert.Equal(3, last.CurrentPageNumber);
            Assert.Equal(9009402, last.GenreID);
            Assert.Equal(3, Page(9009402, 1, StreamAPIPurchaseType.rent).TotalItems);
        }

        [Fact]
        public void SearchFindsMoviesByNameOrAnswersNone()
        {
            GetTitlesResponse found = browse.searchForTitleDetail("harbor", 25, 1, StreamAPIPurchaseType.any, TitleTypeFilter.movies);
            Assert.Equal("Harbor Lights", Assert.Single(found.Titles).TitleName);
            // Assert.Empty fails on null, so a search with no match must give an empty Titles
            // array.
            GetTitlesResponse none = browse.searchForTitleDetail("zzz", 25, 1, StreamAPIPurchaseType.any, TitleTypeFilter.movies);
            Assert.Equal(0, none.TotalItems);
            Assert.Empty(none.Titles);
        }

        [Fact]
        public void TitleListingCarriesDetailsTrailerAndProducts()
        {
            TitleListingResponse title = browse.getTitleListing(1);
            Assert.Equal(0, title.ResponseCode);
            Assert.Equal("Mia Holt", title.Directors);
            Assert.Equal(BonusAssetType.Trailer, Assert.Single(title.BonusAssets).BonusType);
            ProductListing buy = title.AvailableProducts.Single(p => p.PurchaseType == StreamAPIPurchaseType.buy);
            Assert.Equal(14.99m, buy.Price);
            Assert.Contains(FileProfile.PORTABLE, buy.AvailableAssets);
        }

        [Fact]
        public void RecommendationsAreTheTitlesSimilarToOne()
        {
            // The sequences are compared in order, so title 2 must come before title 4.
            Assert.Equal(new[] { 2, 4 }, browse.getRecommendedTitles(1).Titles.Select(t => t.TitleID));
        }

        // The catalogue feed's ratings read alike on a machine whose decimal separator is a comma.
        [Fact]
        public void FeedRatingIgnoresTheMachineCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator and the dot groups digits, so a parse
            // that followed the thread's culture would not give 3.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                XPathNavigator rating = new XPathDocument(new StringReader("<UserRating>3.5</UserRating>")).CreateNavigator().SelectSingleNode("UserRating");
                Type feed = typeof(Welrano.RCPlugin.Venue.MovieTitle).Assembly.GetType("Welrano.RCPlugin.Venue.CNFeedProvider");
                // GetMethod without binding flags finds only public methods, and invoking with a
                // null target needs getValueAsDouble to be static.
                Assert.Equal(3.5, feed.GetMethod("getValueAsDouble").Invoke(null, new object[] { rating }));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
