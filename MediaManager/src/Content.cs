using System;
using System.Collections.Generic;

namespace MediaManager
{
    /// <summary>
    /// One video of the library, as stored in content.xml, with the pass fields ContentManager
    /// works out on load.
    /// </summary>
    public class Content
    {
        public static string ContentLocation { get; set; }

        public string ContentID { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public int PassID { get; set; }
        public int TitleID { get; set; }
        public int Bitrate { get; set; }
        public int ViewingPeriod { get; set; }
        public EPurchaseType PurchaseType { get; set; }
        public DateTime PassExpire { get; set; }
        public DateTime DateAdded { get; set; }
        public DateTime BrowseExpireDate { get; set; }
        public ELicenseType AssertType { get; set; }
        public EDevice Device { get; set; }
        public bool HasAlternate { get; set; }
        /// <summary>
        /// Null once the download is finished.
        /// </summary>
        public DownloadInfo DLInfo { get; set; }

        public class DownloadInfo
        {
            public string Url { get; set; }
            public long TargetFileSize { get; set; }
            public long ActualFileSize { get; set; }
        }
    }

    /// <summary>
    /// A purchase (rental or buy) as stored in pass.xml, with the SKU of one content.
    /// </summary>
    public class Pass
    {
        public static string PassLocation { get; set; }

        public int PassId { get; set; }
        public int AmtofUnits { get; set; }
        /// <summary>
        /// y, mm, d, h or m.
        /// </summary>
        public string Unit { get; set; }
        public EPurchaseType PurchaseType { get; set; }
        public int AutoDelete { get; set; }
        public string RenewUrl { get; set; }
        public string BrowseExpireDate { get; set; }
        public DateTime FirstPlay { get; set; }
        public SkuInfo Sku { get; set; }
    }

    public class SkuInfo
    {
        public string ContentId { get; set; }
        public int SkuId { get; set; }
        public int DqId { get; set; }
        public DateTime Downloaded { get; set; }
        public string LicenseUrl { get; set; }
    }

    /// <summary>
    /// Title information as stored in metadata\&lt;titleid&gt;.
    /// </summary>
    public class Metadata
    {
        public static string MetadataLocation { get; set; }
        public static string BoxartLocation { get; set; }

        public int TitleId { get; set; }
        public TitleType TitleType { get; set; }
        public string TitleName { get; set; }
        public string DescriptionLong { get; set; }
        public string MPAARating { get; set; }
        public string RunTime { get; set; }
        public string Directors { get; set; }
        public string Copyright { get; set; }
        public string Actors { get; set; }
        public string BoxArt { get; set; }
        public List<ImgFile> ImageFiles { get; set; }
        public TitleRules TitleRule { get; set; }

        public class ImgFile
        {
            public string Url { get; set; }
            public string Sx { get; set; }
        }

        public class TitleRules
        {
            public DateTime ExpireDate { get; set; }
        }
    }
}
