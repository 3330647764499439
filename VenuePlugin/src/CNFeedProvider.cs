/*
 * Turns an XML title feed into MovieTitle objects and answers per-title questions (SKUs, genres,
 * cast, synopsis) from the same document. Connect loads the document, and getAllTitles must run
 * next: it fills titleNodes with one navigator per title ID, which is the only thing getSkus,
 * getGenres and getMetaData read. Faults while loading are swallowed one title at a time, so a
 * malformed Title element is simply left out. The per-title lookups catch nothing, so a missing
 * element or an ID never loaded by getAllTitles reaches the caller as an exception.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.XPath;
using System.Web;

namespace Welrano.RCPlugin.Venue
{
    class CNFeedProvider : ITitleProvider
    {
        /// <summary>
        /// Any failure to load or parse the XML is swallowed and reported only as false, and
        /// document and navigator stay as they were.
        /// </summary>
        public bool Connect(string connectString)
        {
            try
            {
                document = new XPathDocument(connectString);
                navigator = document.CreateNavigator();
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// A null node or text that int.TryParse rejects both yield 0, for example "2008" gives
        /// 2008 and "n/a" gives 0, so callers cannot tell a missing value from a real zero.
        /// </summary>
        public static int getValueAsInt(XPathNavigator node)
        {
            int r = 0;
            if (node != null)
                int.TryParse(node.Value, out r);
            return r;
        }

        /// <summary>
        /// Parsing uses the invariant culture with thousands separators allowed, so "1,234.5" gives
        /// 1234.5 on any machine locale; null or unparseable text gives 0.
        /// </summary>
        public static double getValueAsDouble(XPathNavigator node)
        {
            double r = 0;
            if (node != null)
                double.TryParse(node.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r);
            return r;
        }


        /// <summary>
        /// A title is skipped when TitleName, SortDate, either image, the first Sku or its
        /// PurchaseOption is absent, because the null navigator throws inside the per-title catch.
        /// </summary>
        public void getAllTitles(ObservableCollection<MovieTitle> movies)
        {
            XPathNodeIterator nodes = navigator.Select("/CNFeed/Titles/Title");
            try
            {
                while (nodes.MoveNext())
                {
                    try
                    {
                        MovieTitle title = new MovieTitle();
                        XPathNavigator node = nodes.Current.SelectSingleNode("TitleName");
                        title.titleName = HttpUtility.HtmlDecode(node.Value);
                        title.titleID = getValueAsInt(nodes.Current.SelectSingleNode("TitleId"));
                        title.year = getValueAsInt(nodes.Current.SelectSingleNode("ReleaseYear"));
                        title.userRating = getValueAsDouble(nodes.Current.SelectSingleNode("UserRating"));
                        title.mostPurchased = getValueAsDouble(nodes.Current.SelectSingleNode("MostPurchased"));
                        title.trailerSKU = getValueAsInt(nodes.Current.SelectSingleNode("TrailerSku"));
                        node = nodes.Current.SelectSingleNode("SortDate");
                        // DateTime.TryParse uses the current culture and leaves sortDate at
                        // DateTime.MinValue when the text does not parse.
                        DateTime.TryParse(node.Value, out title.sortDate);
                        // The thumbnail and large image are chosen by their height attribute, 140
                        // and 175.
                        node = nodes.Current.SelectSingleNode("Images/Image[@height=140]");
                        title.thumbnailUrl = node.Value.Trim();
                        node = nodes.Current.SelectSingleNode("Images/Image[@height=175]");
                        title.thumbnailLarge = node.Value.Trim();
                        // Only the first Sku under the title supplies skuID and purchaseOptionID;
                        // getSkus later reads all of them.
                        XPathNavigator sku = nodes.Current.SelectSingleNode("Skus/Sku");
                        title.skuID = getValueAsInt(sku.SelectSingleNode("SkuID"));
                        node = sku.SelectSingleNode("PurchaseOption");
                        // GetAttribute returns an empty string for a missing id, so Int32.Parse
                        // throws and the title is dropped.
                        title.purchaseOptionID = Int32.Parse(node.GetAttribute("id", ""));

                        // A TitleId of 0, whether missing or unparseable, keeps the title out of
                        // both the cache and the list.
                        if (title.titleID != 0)
                        {
                            // The navigator is cloned because nodes.Current moves with the
                            // iterator; a repeated ID overwrites the cached node, yet the title is
                            // still added to movies again.
                            titleNodes[title.titleID] = nodes.Current.CreateNavigator();
                            movies.Add(title);
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }

        public void getSkus(MovieTitle title, ObservableCollection<Sku> skus)
        {
            // ValueAsInt, ValueAsDouble and Int32.Parse throw on bad text, and SKUs added before
            // the failure stay in the list.
            XPathNodeIterator nodes = titleNodes[title.titleID].Select("Skus/Sku");
            while (nodes.MoveNext())
            {
                Sku sku = new Sku();
                XPathNavigator node = nodes.Current.SelectSingleNode("SkuID");
                sku.skuID = node.ValueAsInt;
                XPathNavigator option = nodes.Current.SelectSingleNode("PurchaseOption");
                sku.purchaseOptionID = Int32.Parse(option.GetAttribute("id", ""));
                node = option.SelectSingleNode("Cost");
                sku.cost = node.ValueAsDouble;
                node = option.SelectSingleNode("PurchaseOptionType");
                sku.purchaseType = node.Value;
                skus.Add(sku);
            }
        }

        public void getGenres(MovieTitle title, List<string> genres)
        {
            XPathNodeIterator nodes = titleNodes[title.titleID].Select("Genres/Genre");
            while (nodes.MoveNext())
                genres.Add(nodes.Current.Value);
        }

        /// <summary>
        /// Actors and directors are appended to whatever the lists already hold; SynopsisLong,
        /// MPAARating and RunTime must exist or a null navigator throws.
        /// </summary>
        public void getMetaData(MovieTitle title, TitleMetaData metaData)
        {
            XPathNodeIterator nodes = titleNodes[title.titleID].Select("Actors/Actor");
            while (nodes.MoveNext())
                metaData.Actors.Add(nodes.Current.Value);

            nodes = titleNodes[title.titleID].Select("Directors/Director");
            while (nodes.MoveNext())
                metaData.Directors.Add(nodes.Current.Value);
            
            XPathNavigator node = titleNodes[title.titleID].SelectSingleNode("SynopsisLong");
            metaData.SynopsisLong = HttpUtility.HtmlDecode(node.Value);
            
            node = titleNodes[title.titleID].SelectSingleNode("MPAARating");
            metaData.MPAARating = node.Value;

            node = titleNodes[title.titleID].SelectSingleNode("RunTime");
            metaData.Runtime = node.Value;
        }
        

        /// <summary>
        /// Keyed by titleID, filled only by getAllTitles and never cleared.
        /// </summary>
        Dictionary<int, XPathNavigator> titleNodes = new Dictionary<int, XPathNavigator>();
        private XPathDocument document;
        private XPathNavigator navigator;
    }
}
