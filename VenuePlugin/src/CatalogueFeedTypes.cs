/*
 * Plain data holders for what the catalogue feed yields: MovieTitle for a title, Sku for a
 * purchase option, TitleMetaData for detail text.
 */
using System;
using System.Collections.Generic;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>A title read from the catalogue feed (CNFeedProvider).</summary>
    public class MovieTitle
    {
        public string titleName;
        public int titleID;
        public int year;
        public double userRating;
        public double mostPurchased;
        public int trailerSKU;
        public DateTime sortDate;
        public string thumbnailUrl;
        public string thumbnailLarge;
        public int skuID;
        public int purchaseOptionID;

        /// <summary>
        /// Read-only view of the public titleName field; writes go straight to the field.
        /// </summary>
        public string TitleName
        {
            get { return titleName; }
        }
    }

    /// <summary>One purchase option of a feed title.</summary>
    public class Sku
    {
        public int skuID;
        public int purchaseOptionID;
        public double cost;
        public string purchaseType;
    }

    public class TitleMetaData
    {
        /// <summary>
        /// Actors and Directors start as empty lists, so callers can Add without a null check; the
        /// string fields start null.
        /// </summary>
        public List<string> Actors = new List<string>();
        public List<string> Directors = new List<string>();
        public string SynopsisLong;
        public string MPAARating;
        public string Runtime;
    }
}
