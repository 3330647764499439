// Stand-in for the store's browse web service (the five operations of the program's RealTimeBrowse
// client), answering from the catalogue in Catalogue.xml: genres, titles and the genres each title is
// listed under. Box art (images/boxart/321|175/<BoxArtPrefix>321|175.jpg) comes from the static files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Valletra.Venue.CNDownloadAPI;
using Welrano.RCPlugin.Venue.CNBrowseAPI;

namespace VenueServer
{
    public class BrowseService
    {
        readonly Genre[] genres;
        readonly List<XElement> titles;

        public BrowseService()
        {
            using (Stream s = typeof(BrowseService).Assembly.GetManifestResourceStream("Catalogue.xml"))
            {
                XElement catalogue = XElement.Load(s);
                genres = catalogue.Elements("genre").Select(g => new Genre { ID = (int)g.Attribute("id"), ParentId = (int)g.Attribute("parent"), Name = (string)g.Attribute("name"), Visible = true }).ToArray();
                titles = catalogue.Elements("title").ToList();
            }
        }

        public GenreRequest getNavigation()
        {
            return new GenreRequest { Genres = genres };
        }

        public GetTitlesResponse getTitlesByNavigation(int GenreID, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType)
        {
            return Page(titles.Where(t => ((string)t.Attribute("genres")).Split(' ').Contains(GenreID.ToString())), GenreID, CurrentPageNumber, ItemsPerPage, PurchaseType);
        }

        public GetTitlesResponse searchForTitleDetail(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType)
        {
            return Page(titles.Where(t => ((string)t.Attribute("name")).IndexOf(Query ?? "", StringComparison.OrdinalIgnoreCase) >= 0
                && (TitleType == TitleTypeFilter.any || (TitleType == TitleTypeFilter.tv) == ((bool?)t.Attribute("tv") ?? false))), 0, CurrentPageNumber, ItemsPerPage, PurchaseType);
        }

        public TitleListingResponse getTitleListing(int TitleID)
        {
            XElement t = titles.FirstOrDefault(x => (int)x.Attribute("id") == TitleID);
            return t == null ? new TitleListingResponse { ResponseCode = 1 } : (TitleListingResponse)Listing(t, true);
        }

        public RecommendedTitlesResponse getRecommendedTitles(int TitleId)
        {
            XElement t = titles.FirstOrDefault(x => (int)x.Attribute("id") == TitleId);
            string[] similar = t == null ? new string[0] : ((string)t.Attribute("similar") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new RecommendedTitlesResponse { Titles = titles.Where(x => similar.Contains((string)x.Attribute("id"))).Select(x => Listing(x, false)).ToArray() };
        }

        /// <summary>Pages are 1-based; TotalItems counts every match, whatever the page.</summary>
        static GetTitlesResponse Page(IEnumerable<XElement> matches, int genreId, int page, int perPage, StreamAPIPurchaseType purchaseType)
        {
            List<XElement> all = matches.Where(t => purchaseType == StreamAPIPurchaseType.any || t.Attribute(purchaseType.ToString()) != null).ToList();
            return new GetTitlesResponse
            {
                TotalItems = all.Count,
                CurrentPageNumber = page,
                GenreID = genreId,
                Titles = all.Skip((page - 1) * perPage).Take(perPage).Select(t => Listing(t, false)).ToArray()
            };
        }

        static TitleListing Listing(XElement t, bool detail)
        {
            TitleListing l = detail ? new TitleListingResponse
            {
                Synopsys = (string)t.Attribute("synopsis"),
                RunTime = (string)t.Attribute("runtime"),
                Actors = (string)t.Attribute("actors"),
                Directors = (string)t.Attribute("directors"),
                Copyright = (string)t.Attribute("copyright")
            } : new TitleListing();
            l.TitleID = (int)t.Attribute("id");
            l.TitleName = (string)t.Attribute("name");
            l.MPAARating = (string)t.Attribute("rating");
            l.BoxArtPrefix = (string)t.Attribute("boxart");
            l.IsTvListing = (bool?)t.Attribute("tv") ?? false;
            l.BonusAssets = t.Attribute("trailer") == null ? new BonusAsset[0] : new[] { new BonusAsset { BonusAssetID = (int)t.Attribute("trailer"), BonusType = BonusAssetType.Trailer } };
            FileProfile[] assets = ((bool?)t.Attribute("portable") ?? false) ? new[] { FileProfile.STANDARD, FileProfile.PORTABLE } : new[] { FileProfile.STANDARD };
            l.AvailableProducts = new[] { StreamAPIPurchaseType.rent, StreamAPIPurchaseType.buy }.Where(p => t.Attribute(p.ToString()) != null)
                .Select(p => new ProductListing { SkuID = l.TitleID * 10 + (int)p, PurchaseType = p, Price = (decimal)t.Attribute(p.ToString()), AvailableAssets = assets }).ToArray();
            return l;
        }
    }

    public partial class VenueServer
    {
        const string BrowseNs = "http://www.evbetec.com/api/";

        public BrowseService Browse = new BrowseService();
        static Dictionary<string, XmlSerializer> browseSerializers = new Dictionary<string, XmlSerializer>();

        /// <summary>SOAP 1.1: calls the operation named by the body's element, arguments by name.</summary>
        void BrowseSoap(HttpListenerContext ctx)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(ctx.Request.InputStream);
            XmlElement op = (XmlElement)doc.GetElementsByTagName("Body", SoapNs)[0].FirstChild;
            MethodInfo method = typeof(BrowseService).GetMethod(op.LocalName);
            object result = method.Invoke(Browse, method.GetParameters().Select(p =>
            {
                XmlElement arg = op[p.Name, BrowseNs];
                return arg == null ? null : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, arg.InnerText) : Convert.ChangeType(arg.InnerText, p.ParameterType, CultureInfo.InvariantCulture);
            }).ToArray());
            XmlSerializer serializer;
            lock (browseSerializers)
                if (!browseSerializers.TryGetValue(op.LocalName, out serializer))
                    browseSerializers[op.LocalName] = serializer = new XmlSerializer(method.ReturnType, null, new Type[0], new XmlRootAttribute(op.LocalName + "Result") { Namespace = BrowseNs }, BrowseNs);
            Reply(ctx, 200, w =>
            {
                w.WriteStartElement(op.LocalName + "Response", BrowseNs);
                serializer.Serialize(w, result);
                w.WriteEndElement();
            });
        }
    }
}
