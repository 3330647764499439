/*
 * Keeps a process-wide, in-memory library of downloaded video entries, their purchase passes and
 * per-title metadata, and keeps it in step with XML files on disk: one content library file, one
 * pass library file, and one metadata file per title id. LoadAllMedia, or LoadAllContent followed
 * by LoadAllMetadata, must run first. Content loading reads each entry's pass from the pass file
 * on demand, and metadata loading walks the loaded content list. Methods that edit the content or
 * pass file reload and reparse it, change the XML, save it, and then reload or patch the static
 * caches; several of them raise ContentUpdate so subscribers can react. Stored dates go through
 * parseDateTime, which turns blank and sentinel values into DateTime.MaxValue, the value used
 * throughout for "no date" or "never expires".
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Threading;
using UTrace = Framework.UTrace;

namespace MediaManager
{
    /// <summary>
    /// Every member is static, so the caches, the file locations and the event are shared by every
    /// caller in the process.
    /// </summary>
    public class ContentManager
    {
        #region Static Field
        /// <summary>
        /// Null until LoadAllContent first runs. Each reload assigns a new array, so an array
        /// obtained earlier through AllContent still holds the old Content objects.
        /// </summary>
        private static Content[] mContents = null;
        /// <summary>
        /// Created on first use by LoadPass or InsertPass. A content reload does not clear it:
        /// LoadPass skips content ids that are already cached, so cached passes persist until
        /// DeletePass(string) removes them.
        /// </summary>
        private static List<Pass> mPasses = null;
        /// <summary>
        /// Starts as an empty list rather than null. LoadAllMetadata replaces it with a new list,
        /// and AddMetadata appends to it.
        /// </summary>
        private static List<Metadata> mMetadatas = new List<Metadata>();
        /// <summary>
        /// Used in two ways: as the number of days after download before IsPastAutoDeleteDays
        /// reports true, and as the length in days of one "mm" unit in the rental-period
        /// arithmetic.
        /// </summary>
        private const int AUTO_DELETE_DAYS = 30;
        #endregion Static Field

        #region Events / Delegates
        /// <summary>
        /// Backing delegate for ContentUpdate. Every call site in this class checks it for null
        /// before raising it, because it is null while there are no subscribers.
        /// </summary>
        private static ContentUpdateEventHanlder m_ContentUpdateEvent;
        public static event ContentUpdateEventHanlder ContentUpdate
        {
            // For a static member, MethodImplOptions.Synchronized locks on the type, so concurrent
            // subscribe and unsubscribe calls cannot lose each other's delegate combination.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_ContentUpdateEvent = (ContentUpdateEventHanlder)Delegate.Combine(m_ContentUpdateEvent, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_ContentUpdateEvent = (ContentUpdateEventHanlder)Delegate.Remove(m_ContentUpdateEvent, value);
            }
        }
        #endregion Events / Delegates

        #region Properties
        /// <summary>
        /// Base folder that InsertContent combines with a new entry's file name to build its
        /// folder. It must be set before InsertContent is called.
        /// </summary>
        public static string MediaLoc { get; set; }
        /// <summary>
        /// Forwards to the static location on Content, which every method here opens. Setting it
        /// does not reload the caches.
        /// </summary>
        public static string ContentLocation
        {
            get { return Content.ContentLocation; }
            set { Content.ContentLocation = value; }
        }
        /// <summary>
        /// Forwards to the static pass-file location on Pass. LoadAllContent and LoadPass create an
        /// empty pass file there if none exists.
        /// </summary>
        public static string PassLocation
        {
            get { return Pass.PassLocation; }
            set { Pass.PassLocation = value; }
        }
        public static string MetadataLocation
        {
            get { return Metadata.MetadataLocation; }
            set { Metadata.MetadataLocation = value; }
        }
        /// <summary>
        /// Root folder for per-title image folders. getMetadata, DownloadThumbnail, DeleteMetadata
        /// and CopyBoxart all build paths under it as BoxartLocation/titleid.
        /// </summary>
        public static string BoxartLocation
        {
            get { return Metadata.BoxartLocation; }
            set { Metadata.BoxartLocation = value; }
        }
        /// <summary>
        /// Returns the live cached array, not a copy, and null before the first load.
        /// </summary>
        public static Content[] AllContent
        {
            get
            {
                return mContents;
            }
        }
        /// <summary>
        /// Returns the live cached list. It can hold several Pass objects with the same PassId, one
        /// for each content entry on that pass.
        /// </summary>
        public static List<Pass> AllPasses
        {
            get
            {
                return mPasses;
            }
        }
        public static List<Metadata> AllMetadata
        {
            get
            {
                return mMetadatas;
            }
        }

        #endregion Properties

        /// <summary>
        /// The order matters: LoadAllMetadata reads mContents and returns without doing anything
        /// while it is empty.
        /// </summary>
        public static void LoadAllMedia()
        {
            LoadAllContent();
            LoadAllMetadata();
        }

        /// <summary>
        /// Makes sure both XML files exist, parses the content file and rebuilds mContents. Along
        /// the way, each entry's pid triggers LoadPass, and the pass-derived fields are filled from
        /// mPasses. Any failure while opening or parsing leaves rootElement empty, so the cache
        /// becomes an empty array rather than null.
        /// </summary>
        public static void LoadAllContent()
        {
            XmlDocument rootElement = new XmlDocument();
            Stream stream = null;

            try
            {
                // Creating the empty files here lets the FileStream below open on a first run
                // instead of throwing, and ensures LoadPass later finds a PassLib root.
                if (!File.Exists(Content.ContentLocation))
                {
                    createEmptyContent();
                }

                if (!File.Exists(Pass.PassLocation))
                {
                    createEmptyPass();
                }

                stream = new FileStream(Content.ContentLocation, FileMode.Open);

                rootElement.Load(stream);

                // Closing here and again in finally is harmless, because closing an already closed
                // FileStream has no further effect.
                stream.Close();
            }
            catch (XmlException)
            {
                // corrupted content.xml, discard it.
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            var contents = new List<Content>();
            // Each child of ContentLib/Content is one entry named "f" plus its content id. A file
            // that failed to load leaves an empty document, which gives an empty library.
            XmlNodeList nodes = rootElement.SelectNodes("ContentLib/Content/*");
            // Each entry must have a video child element: node["video"] is null otherwise, and
            // reading its ChildNodes throws outside any try block.
            for (int i = 0; i < nodes.Count; i++)
            {
                var c = new Content();
                XmlNode node = nodes.Item(i);
                XmlNodeList content_children = node["video"].ChildNodes;

                // Fields are matched by element name. The pid and dl branches use values set by
                // earlier siblings (id, path and filename), and they rely on the order
                // InsertContent writes: filename, path, id, pid, bitrate, device, titleid,
                // hasalternate, dl.
                foreach (XmlNode content_node in content_children)
                {
                    if (content_node.Name == "filename")
                    {
                        c.FileName = content_node.InnerText;
                    }
                    else if (content_node.Name == "path")
                    {
                        c.FilePath = content_node.InnerText;
                    }
                    else if (content_node.Name == "id")
                    {
                        c.ContentID = content_node.InnerText;
                    }
                    else if (content_node.Name == "pid")
                    {
                        // int.Parse throws on a non-numeric pid, and that exception leaves
                        // LoadAllContent because this loop is not guarded.
                        c.PassID = int.Parse(content_node.InnerText);

                        // This must run before the lookups below, because they only read mPasses.
                        // Each Content gets its pass from the SKU element named after its own
                        // ContentID.
                        LoadPass(c.ContentID, c.PassID);

                        c.PurchaseType = getPurchaseTypeFromPass(c.PassID);
                        // Only rentals get a computed expiry. For any other purchase type, and
                        // when no pass was found (Invalid), PassExpire is MaxValue, meaning it
                        // never expires.
                        if (c.PurchaseType == EPurchaseType.Rent)
                        {
                            c.PassExpire = getExpiredDate(c.ContentID);
                        }
                        else
                        {
                            c.PassExpire = DateTime.MaxValue;
                        }
                        c.DateAdded = getDateAddedFromPass(c.PassID, c.ContentID);
                        c.BrowseExpireDate = getBrowseExpiredDateFromPass(c.PassID);
                        c.ViewingPeriod = getViewingPeriodInHoursFromPass(c.PassID);
                        // Only entries with a pid element reach this branch, so entries without
                        // one keep whatever AssertType the Content constructor gives them.
                        c.AssertType = ELicenseType.DRM;
                    }
                    else if (content_node.Name == "bitrate")
                    {
                        c.Bitrate = int.Parse(content_node.InnerText);
                    }
                    else if (content_node.Name == "device")
                    {
                        c.Device = (EDevice)int.Parse(content_node.InnerText);
                    }
                    else if (content_node.Name == "titleid")
                    {
                        c.TitleID = int.Parse(content_node.InnerText);
                    }
                    else if (content_node.Name == "hasalternate")
                    {
                        // Only the exact text "1" counts as true, which matches the "1"/"0"
                        // written by InsertContent and UpdateContent.
                        c.HasAlternate = (content_node.InnerText == "1") ? true : false;
                    }
                    else if (content_node.Name == "dl")
                    {
                        // A dl element is present only while a download is unfinished. Entries
                        // without one keep DLInfo null, which the rest of this class treats as
                        // fully downloaded.
                        var dl = new Content.DownloadInfo();
                        foreach (XmlNode dl_node in content_node.ChildNodes)
                        {
                            if (dl_node.Name == "url")
                            {
                                dl.Url = dl_node.InnerText;
                            }
                            else if (dl_node.Name == "targfs")
                            {
                                dl.TargetFileSize = long.Parse(dl_node.InnerText);
                            }
                            else if (dl_node.Name == "actfs")
                            {
                                // The stored actfs text is ignored. The size is measured from the
                                // file at FilePath/FileName, so the path and filename elements
                                // must come before dl.
                                dl.ActualFileSize = Utility.GetActualFileSize(Path.Combine(c.FilePath, c.FileName));
                            }
                        }
                        c.DLInfo = dl;
                    }

                }
                contents.Add(c);
            }

            // The whole cache is swapped at once, so lookups always see either the old list or the
            // new one.
            mContents = contents.ToArray();
        }

        /// <summary>
        /// Builds one Pass object per content id. It reads the element named "p" plus the pass id
        /// from the pass file and, of its SKU children, takes only the one named "s" plus this
        /// content id. Several content entries on one pass therefore produce several Pass objects
        /// with the same PassId, each with its own Sku.
        /// </summary>
        public static void LoadPass(string contentid, int passid)
        {
            if (mPasses == null)
            {
                mPasses = new List<Pass>();
            }

            // A cached pass counts only if its SKU belongs to this content. A pass cached without
            // a SKU never matches, so its file is read again on later calls.
            foreach (var p in mPasses)
            {
                if (p.Sku != null && p.Sku.ContentId == contentid)
                {
                    return;
                }
            }

            XmlDocument rootElement = new XmlDocument();
            Stream stream = null;

            try
            {
                if (!File.Exists(Pass.PassLocation))
                {
                    createEmptyPass();
                }

                stream = new FileStream(Pass.PassLocation, FileMode.Open);

                rootElement.Load(stream);

                stream.Close();
            }
            catch (XmlException)
            {
                // corrupted pass.xml, discard it.
            }
            catch (FileNotFoundException)
            {
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            var node = rootElement.SelectSingleNode(string.Format("PassLib/p{0}", passid));
            // A missing or empty pass element adds nothing. The getters used by LoadAllContent
            // then fall back to Invalid, MaxValue or 0.
            if (node == null || !node.HasChildNodes)
            {
                return;
            }

            var p2 = new Pass();
            p2.PassId = passid;

            // Field elements such as amtofunits and unit are shared by every content on the pass.
            // Only the "s" element chosen below is specific to one content.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "amtofunits")
                {
                    p2.AmtofUnits = int.Parse(child.InnerText);
                }
                else if (child.Name == "unit")
                {
                    p2.Unit = child.InnerText;
                }
                else if (child.Name == "type")
                {
                    p2.PurchaseType = (EPurchaseType)int.Parse(child.InnerText);
                }
                else if (child.Name == "autodelete")
                {
                    p2.AutoDelete = int.Parse(child.InnerText);
                }
                else if (child.Name == "renewurl")
                {
                    p2.RenewUrl = child.InnerText;
                }
                else if (child.Name == "browseexpiredate")
                {
                    // The value is normalised through parseDateTime and stored back as a string,
                    // so blank or sentinel input becomes the string form of DateTime.MaxValue.
                    p2.BrowseExpireDate = parseDateTime(child.InnerText).ToString();
                }
                else if (child.Name == string.Format("s{0}", contentid))
                {
                    SkuInfo skuInfo = new SkuInfo();
                    skuInfo.ContentId = contentid;
                    // The skuid and dqid attributes are required: a missing attribute gives a null
                    // reference here.
                    skuInfo.SkuId = int.Parse(child.Attributes["skuid"].InnerText);
                    skuInfo.DqId = int.Parse(child.Attributes["dqid"].InnerText);
                    foreach (XmlNode skuNode in child.ChildNodes)
                    {
                        if (skuNode.Name == "downloaded")
                        {
                            // This is parsed with the current culture, so it must have been
                            // written by InsertSku's Downloaded.ToString() under the same culture
                            // settings.
                            skuInfo.Downloaded = DateTime.Parse(skuNode.InnerText);
                        }
                        else if (skuNode.Name == "licurl")
                        {
                            // The two masks are the first and last 16 characters of the content
                            // id. InsertSku derives them the same way to encrypt, so the id must
                            // have at least 16 characters or Substring throws.
                            string MaskString1 = contentid.Substring(0, 16);
                            string MaskString2 = contentid.Substring(contentid.Length - 16);
                            skuInfo.LicenseUrl = Utility.DecryptData(MaskString1, MaskString2, skuNode.InnerText);
                        }
                    }
                    p2.Sku = skuInfo;
                }
                else if (child.Name == "firstplay")
                {
                    // Written by SaveFirstPlay on the pass element, so once loaded it applies to
                    // every content on that pass. When the element is absent, FirstPlay keeps its
                    // default value.
                    p2.FirstPlay = parseDateTime(child.InnerText);
                }
            }

            // The pass is added even when no SKU matched this content, in which case Sku stays
            // null.
            mPasses.Add(p2);
        }

        /// <summary>
        /// Calls getMetadata once per content entry. Entries that share a title, such as several
        /// bitrates of the same title, add duplicate Metadata objects, and GetMetadataByTitleId
        /// returns the first. Each call may also start thumbnail downloads for missing images.
        /// </summary>
        public static void LoadAllMetadata()
        {
            if (mContents == null || mContents.Length == 0)
            {
                return;
            }

            var ms = new List<Metadata>();
            foreach (var c in mContents)
            {
                Metadata m = getMetadata(c.TitleID);
                if (m != null)
                {
                    ms.Add(m);
                }
            }

            // Replaced only after the loop, so readers never see a half-built list.
            mMetadatas = ms;
        }

        /// <summary>
        /// Reads the title's metadata file again and appends the result without checking for
        /// duplicates. The result is null when the file is missing or has no metadata children.
        /// </summary>
        public static void AddMetadata(int titleid)
        {
            if (mMetadatas == null)
            {
                return;
            }

            mMetadatas.Add(getMetadata(titleid));
        }

        public static bool HasLocalContent
        {
            get
            {
                if (mContents == null || mContents.Length == 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Linear scan that returns the first match. It returns null both when the cache is empty
        /// and when the title is not cached.
        /// </summary>
        public static Metadata GetMetadataByTitleId(int titleid)
        {
            if (mMetadatas == null || mMetadatas.Count == 0)
            {
                return null;
            }

            foreach (Metadata m in mMetadatas)
            {
                if (m.TitleId == titleid)
                {
                    return m;
                }
            }

            return null;
        }

        /// <summary>
        /// Exact, case-sensitive comparison of ContentID, returning the first match.
        /// </summary>
        public static Content GetContentById(string contentid)
        {
            if (mContents == null || mContents.Length == 0)
            {
                return null;
            }

            foreach (var c in mContents)
            {
                if (c.ContentID == contentid)
                {
                    return c;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the cache is empty but an empty list when nothing matches, so callers
        /// need to check for both.
        /// </summary>
        public static List<Content> GetContentByTitleId(int titleid)
        {
            if (mContents == null || mContents.Length == 0)
            {
                return null;
            }

            var cs = new List<Content>();
            foreach (var c in mContents)
            {
                if (c.TitleID == titleid)
                {
                    cs.Add(c);
                }
            }

            return cs;
        }

        /// <summary>
        /// Returns every cached Pass with this id, that is, one per loaded content on the pass.
        /// DeletePass(string) uses the count to decide whether to delete the whole pass. Null is
        /// returned when the cache is empty.
        /// </summary>
        public static List<Pass> GetPassByPassId(int passid)
        {
            if (mPasses == null || mPasses.Count == 0)
            {
                return null;
            }

            var ps = new List<Pass>();
            foreach (var p in mPasses)
            {
                if (p.PassId == passid)
                {
                    ps.Add(p);
                }
            }

            return ps;
        }

        /// <summary>
        /// Only passes whose SKU carries this exact content id match. A pass loaded without a SKU
        /// can never be found this way.
        /// </summary>
        public static Pass GetPassByContentId(string contentid)
        {
            if (mPasses == null || mPasses.Count == 0)
            {
                return null;
            }

            foreach (var p in mPasses)
            {
                if (p.Sku != null && p.Sku.ContentId == contentid)
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a Metadata object from the file named after the title id, with no extension,
        /// under MetadataLocation. The result is null when the file is missing, unreadable or has
        /// no title/metadata children. As a side effect, each image entry starts a background
        /// thumbnail download.
        /// </summary>
        static Metadata getMetadata(int titleid)
        {
            XmlDocument rootElement = new XmlDocument();
            Stream stream = null;

            try
            {
                string metaLoc = Path.Combine(Metadata.MetadataLocation, titleid.ToString());
                if (!File.Exists(metaLoc))
                {
                    return null;
                }

                stream = new FileStream(metaLoc, FileMode.Open);

                rootElement.Load(stream);

                stream.Close();
            }
            catch (XmlException)
            {
                // corrupted metadata file, discard it.
            }
            catch (FileNotFoundException)
            {
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            // A file that failed to parse leaves an empty document, which gives no metadata.
            XmlNodeList nodes = rootElement.SelectNodes("title/metadata/*");
            Metadata metadata = null;
            // An unparsable file leaves nodes empty, so this one check covers both a missing
            // metadata section and a corrupt file.
            if (nodes.Count == 0)
                return null;
            metadata = new Metadata();
            metadata.TitleId = titleid;
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "titletype")
                {
                    // Enum.IsDefined with a string is case-sensitive and checks names only, so the
                    // ignoreCase flag below never widens what is accepted. Numeric text and
                    // differently cased names fall back to Any.
                    if (string.IsNullOrEmpty(node.InnerText))
                    {
                        metadata.TitleType = TitleType.Any;
                    }
                    else if (Enum.IsDefined(typeof(TitleType), node.InnerText))
                    {
                        metadata.TitleType = (TitleType)Enum.Parse(typeof(TitleType), node.InnerText, true);
                    }
                    else
                    {
                        metadata.TitleType = TitleType.Any;
                    }
                }
                else if (node.Name == "name")
                {
                    // Free-text fields pass through TranslateHTMLContent. Rating and runtime are
                    // stored as they are.
                    metadata.TitleName = Utility.TranslateHTMLContent(node.InnerText);
                }
                else if (node.Name == "desclong")
                {
                    metadata.DescriptionLong = Utility.TranslateHTMLContent(node.InnerText);
                }
                else if (node.Name == "rating")
                {
                    metadata.MPAARating = node.InnerText;
                }
                else if (node.Name == "runtime")
                {
                    metadata.RunTime = node.InnerText;
                }
                else if (node.Name == "directors")
                {
                    metadata.Directors = Utility.TranslateHTMLContent(node.InnerText);
                }
                else if (node.Name == "copyright")
                {
                    metadata.Copyright = Utility.TranslateHTMLContent(node.InnerText);
                }
                else if (node.Name == "actors")
                {
                    metadata.Actors = Utility.TranslateHTMLContent(node.InnerText);
                }
            }

            nodes = rootElement.SelectNodes("title/files/*");
            if (nodes != null && nodes.Count > 0)
            {
                var imageFiles = new List<Metadata.ImgFile>();
                foreach (XmlNode node in nodes)
                {
                    var i = new Metadata.ImgFile();
                    // Both url and sx attributes are required on each image element: a missing one
                    // gives a null reference.
                    i.Url = node.Attributes["url"].Value;
                    i.Sx = node.Attributes["sx"].Value;
                    imageFiles.Add(i);
                    // Started once per image. It returns immediately when that image file is
                    // already on disk.
                    DownloadThumbnail(metadata.TitleId, i.Sx, i.Url);
                }
                metadata.ImageFiles = imageFiles;
            }

            nodes = rootElement.SelectNodes("title/titlerules/*");
            if (nodes != null && nodes.Count > 0)
            {
                var titleRule = new Metadata.TitleRules();
                // Only the first child of titlerules is used, and it is parsed with the current
                // culture. It must match InsertMetadata's ExpireDate.ToString(), and a
                // FormatException here is not caught.
                titleRule.ExpireDate = DateTime.Parse(nodes[0].InnerText);
                metadata.TitleRule = titleRule;
            }

            // BoxArt is always this computed path. The boxart element written by InsertMetadata is
            // not read back. For title 42 it is BoxartLocation/42/42_321.jpg.
            string titleDir = Path.Combine(Metadata.BoxartLocation, titleid.ToString());
            string boxart = Path.Combine(titleDir, string.Format("{0}_{1}", titleid, "321.jpg"));
            metadata.BoxArt = boxart;

            return metadata;
        }

        /// <summary>
        /// The thumbnail lives at BoxartLocation/titleid/titleid_sx, and is fetched from url with
        /// sx appended. For titleid 42 and sx "95.jpg" the file is 42_95.jpg. An existing file
        /// returns at once. Otherwise a background thread does the download, so the caller does not
        /// wait and the thread does not keep the process alive. Errors in the thread are only
        /// logged.
        /// </summary>
        public static void DownloadThumbnail(int titleid, string sx, string url)
        {
            string titleDir = Path.Combine(Metadata.BoxartLocation, titleid.ToString());

            string thumbnail = Path.Combine(titleDir, string.Format("{0}_{1}", titleid, sx));
            if (File.Exists(thumbnail))
            {
                return;
            }

            Thread thumbnaildLoader = new Thread(
                delegate()
                {
                    try
                    {
                        var thumbnailDownloader = new HttpDownloader(titleDir, string.Format("{0}{1}", url, sx));
                        thumbnailDownloader.SavedFileName = string.Format("{0}_{1}", titleid, sx);
                        thumbnailDownloader.IgnoreWhenFileExist = true;
                        thumbnailDownloader.DoDownload();
                    }
                    catch (Exception ex)
                    {
                        UTrace.TraceOut.Error("download thumbnail error: {0}", ex);
                    }
                    return;
                });
            thumbnaildLoader.IsBackground = true;
            thumbnaildLoader.Priority = ThreadPriority.Normal;
            thumbnaildLoader.Start();
        }

        /// <summary>
        /// True once the SKU's download time plus AUTO_DELETE_DAYS is earlier than now. For
        /// example, content downloaded 31 days ago returns true and 29 days ago returns false.
        /// Unknown content and a pass without a SKU return false.
        /// </summary>
        public static bool IsPastAutoDeleteDays(string contentid)
        {
            var p = GetPassByContentId(contentid);
            if (p == null)
            {
                return false;
            }

            DateTime pastExpire = DateTime.MaxValue;
            if (p.Sku != null)
            {
                pastExpire = p.Sku.Downloaded.AddDays(AUTO_DELETE_DAYS);
            }

            return pastExpire < DateTime.Now;
        }

        /// <summary>
        /// Returns the purchase type of the first cached pass with this id, or Invalid when there
        /// is none.
        /// </summary>
        static EPurchaseType getPurchaseTypeFromPass(int passid)
        {
            if (mPasses == null || mPasses.Count == 0)
            {
                return EPurchaseType.Invalid;
            }

            foreach (Pass p in mPasses)
            {
                if (p.PassId == passid)
                {
                    return p.PurchaseType;
                }
            }

            return EPurchaseType.Invalid;
        }

        /// <summary>
        /// Returns the first matching pass's stored string, parsed again. No match leaves the
        /// string empty, which parseDateTime turns into MaxValue.
        /// </summary>
        static DateTime getBrowseExpiredDateFromPass(int passid)
        {
            string strDateTime = "";
            if (mPasses == null || mPasses.Count == 0)
            {
                strDateTime = "";
            }

            foreach (Pass p in mPasses)
            {
                if (p.PassId == passid)
                {
                    strDateTime = p.BrowseExpireDate;
                    break;
                }
            }

            return parseDateTime(strDateTime);
        }

        /// <summary>
        /// A pass matches when it has this pass id and either has no SKU or its SKU is this
        /// content's. Downloaded goes through a string round trip via ToString and parseDateTime.
        /// </summary>
        static DateTime getDateAddedFromPass(int passid, string contentid)
        {
            string strDateTime = "";
            if (mPasses == null || mPasses.Count == 0)
            {
                strDateTime = "";
            }

            foreach (Pass p in mPasses)
            {
                if (p.PassId == passid && (p.Sku == null || p.Sku.ContentId == contentid))
                {
                    // A pass without a SKU gives no date (MaxValue).
                    strDateTime = p.Sku != null ? p.Sku.Downloaded.ToString() : "";
                    break;
                }
            }

            return parseDateTime(strDateTime);
        }

        /// <summary>
        /// Gives the expiry of a rental only; other types and unknown content give MaxValue. After
        /// first play, the expiry is FirstPlay plus the rental length: "y" is 365 days per unit,
        /// "mm" is 30 days, "d" is a day, "h" an hour and "m" a minute. For example, "h" with 48
        /// units gives FirstPlay + 48 h, and "mm" with 2 gives FirstPlay + 60 days.
        /// </summary>
        static DateTime getExpiredDate(string contentid)
        {
            Pass p = GetPassByContentId(contentid);
            if (p == null)
            {
                return DateTime.MaxValue;
            }

            if (p.PurchaseType != EPurchaseType.Rent)
            {
                return DateTime.MaxValue;
            }

            DateTime expire = DateTime.MaxValue;
            // Both MaxValue, which parseDateTime gives for a blank date, and MinValue mean the
            // content has not been played yet.
            if (p.FirstPlay != DateTime.MaxValue && p.FirstPlay != DateTime.MinValue)
            {
                TimeSpan ts;
                if (p.Unit == "y")
                {
                    ts = new TimeSpan(p.AmtofUnits * 365, 0, 0, 0);
                }
                else if (p.Unit == "mm")
                {
                    ts = new TimeSpan(p.AmtofUnits * AUTO_DELETE_DAYS, 0, 0, 0);
                }
                else if (p.Unit == "d")
                {
                    ts = new TimeSpan(p.AmtofUnits, 0, 0, 0);
                }
                else if (p.Unit == "h")
                {
                    // The four-argument TimeSpan constructor takes days, hours, minutes and
                    // seconds, so the units land in the hours slot here and in the minutes slot
                    // below.
                    ts = new TimeSpan(0, p.AmtofUnits, 0, 0);
                }
                else if (p.Unit == "m")
                {
                    ts = new TimeSpan(0, 0, p.AmtofUnits, 0);
                }
                else
                {
                    // An unrecognised unit string means no known length, so the rental is treated
                    // as never expiring.
                    return DateTime.MaxValue;
                }

                expire = p.FirstPlay + ts;
            }
            else
            {
                // When the content has not been played, an expiry is set only once more than
                // AUTO_DELETE_DAYS have passed since download. It then equals download + 30 days,
                // which is already in the past, so the rental shows as expired. Before that point
                // the result stays MaxValue.
                if (p.Sku != null)
                {
                    if ((DateTime.Now - p.Sku.Downloaded).TotalDays > AUTO_DELETE_DAYS)
                    {
                        expire = p.Sku.Downloaded.AddDays(AUTO_DELETE_DAYS);
                    }
                }
            }

            return expire;
        }

        /// <summary>
        /// Converts the pass's rental length into whole hours. For example, "d" with 3 units gives
        /// 72, "mm" with 2 gives 2 × 30 × 24 = 1440, "y" with 1 gives 8760, and an unknown unit or
        /// unknown pass gives 0.
        /// </summary>
        static int getViewingPeriodInHoursFromPass(int passid)
        {
            if (mPasses == null || mPasses.Count == 0)
            {
                return 0;
            }

            string unit = "";
            int amt = 0;
            // There is no break, so the last matching pass wins. All cached passes with one id are
            // read from the same pass element, so they carry the same unit and amount.
            foreach (Pass p in mPasses)
            {
                if (p.PassId == passid)
                {
                    amt = p.AmtofUnits;
                    unit = p.Unit;
                }
            }

            if (unit == "y")
            {
                return amt * 365 * 24;
            }
            else if (unit == "mm")
            {
                return amt * AUTO_DELETE_DAYS * 24;
            }
            else if (unit == "d")
            {
                return amt * 24;
            }
            else if (unit == "h")
            {
                return amt;
            }
            else if (unit == "m")
            {
                return 1;   // due to the minimum uint hour.
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes a skeleton content file: a declaration, a ContentLib root with ver="1.0", and an
        /// empty Content container. That container is what the XPath in LoadAllContent and the
        /// append target in InsertContent expect. Exceptions other than the two caught here, such
        /// as IOException from Save, reach the caller.
        /// </summary>
        static void createEmptyContent()
        {
            XmlDocument doc = null;
            Stream stream = null;
            XmlNode declarationNode = null;

            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(Content.ContentLocation)))
                {

                    Utility.CreateDirectory(Path.GetDirectoryName(Content.ContentLocation));
                }

                doc = new XmlDocument();
                // The declaration is appended before the root, because XmlDocument accepts a
                // declaration only as the first node.
                declarationNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                doc.AppendChild(declarationNode);
                XmlElement root = doc.CreateElement("ContentLib");
                root.SetAttribute("ver", "1.0");
                XmlElement content = doc.CreateElement("Content");
                root.AppendChild(content);
                doc.AppendChild(root);
                doc.Save(Content.ContentLocation);
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }
        }

        /// <summary>
        /// Writes a skeleton pass file whose PassLib root has no children. InsertPass later appends
        /// pass elements directly under that root.
        /// </summary>
        static void createEmptyPass()
        {
            XmlDocument doc = null;
            Stream stream = null;
            XmlNode declarationNode = null;

            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(Pass.PassLocation)))
                {
                    Utility.CreateDirectory(Path.GetDirectoryName(Pass.PassLocation));
                }

                doc = new XmlDocument();
                declarationNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                doc.AppendChild(declarationNode);
                XmlElement root = doc.CreateElement("PassLib");
                root.SetAttribute("ver", "1.0");
                doc.AppendChild(root);
                doc.Save(Pass.PassLocation);
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }
        }

        /// <summary>
        /// Adds an entry or replaces one. If another title already uses the same file name, the new
        /// name and folder get the title id as a suffix to keep them apart. If an entry with the
        /// same title and bitrate exists, it is replaced through UpdateContent. Otherwise the entry
        /// is inserted. FileName must contain a dot, or Substring throws.
        /// </summary>
        public static void AddNewContent(Content content)
        {
           if (AllContent == null || AllContent.Length == 0)
            {
                InsertContent(content);
                return;
            }
            Content oldContent = null;
            foreach (Content c in AllContent)
            {
                if (c.TitleID != content.TitleID && c.FileName == content.FileName)
                {
                    // Worked example: FileName "movie.mp4" with TitleID 42 becomes
                    // "movie(42).mp4", and FilePath "X" becomes "X(42)".
                    string filename_pre = content.FileName.Substring(0, content.FileName.LastIndexOf('.'));
                    string filename_ext = content.FileName.Substring(content.FileName.LastIndexOf('.'));
                    content.FileName = string.Format("{0}({1}){2}", filename_pre, content.TitleID, filename_ext);
                    content.FilePath = string.Format("{0}({1})", content.FilePath, content.TitleID);
                }

               

                // The replacement key is TitleID plus Bitrate. Device is not part of it.
                if (c.TitleID == content.TitleID&&c.Bitrate==content.Bitrate)
                {
                    oldContent = c;
                    break;
                }
            }

            if (oldContent == null)
            {
                InsertContent(content);
            }
            else
            {
                // The new entry keeps the old entry's file location and download info, so data
                // already on disk keeps being used under the replacement entry.
                content.DLInfo = oldContent.DLInfo;
                content.FilePath = oldContent.FilePath;
                content.FileName = oldContent.FileName;
                UpdateContent(oldContent, content);
            }
        }

        /// <summary>
        /// Replaces the entry for oldContent with one named after newContent's id. Filename and
        /// path come from oldContent; every other field comes from newContent. It then saves the
        /// file, raises Remove for the old entry, reloads the cache, stores the pass for the new
        /// id, raises AddOrUpdate, and calls StartDownload again if the old entry was downloading.
        /// Errors are logged, and the method simply returns.
        /// </summary>
        static void UpdateContent(Content oldContent, Content newContent)
        {
            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Content.ContentLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                // GetElementsByTagName searches the whole document, while the lookup before the
                // replace uses the fixed ContentLib/Content path. Both find the same element only
                // while entries stay directly under the Content container.
                XmlNodeList contentList = doc.GetElementsByTagName("f" + oldContent.ContentID);
                if (contentList.Count == 0)
                    return;

                XmlElement content = doc.CreateElement("f" + newContent.ContentID);
                XmlElement video = doc.CreateElement("video");

                XmlElement subnode = doc.CreateElement("filename");
                subnode.InnerText = oldContent.FileName;
                video.AppendChild(subnode);
                subnode = doc.CreateElement("path");
                subnode.InnerText = oldContent.FilePath;
                video.AppendChild(subnode);
                subnode = doc.CreateElement("id");
                subnode.InnerText = newContent.ContentID;
                video.AppendChild(subnode);
                subnode = doc.CreateElement("pid");
                subnode.InnerText = newContent.PassID.ToString();
                video.AppendChild(subnode);
                subnode = doc.CreateElement("bitrate");
                subnode.InnerText = newContent.Bitrate.ToString();
                video.AppendChild(subnode);
                subnode = doc.CreateElement("device");
                subnode.InnerText = ((int)newContent.Device).ToString();
                video.AppendChild(subnode);
                subnode = doc.CreateElement("titleid");
                subnode.InnerText = newContent.TitleID.ToString();
                video.AppendChild(subnode);
                subnode = doc.CreateElement("hasalternate");
                subnode.InnerText = newContent.HasAlternate ? "1" : "0";
                video.AppendChild(subnode);
                if (newContent.DLInfo != null)
                {
                    // The dl element is written only while the download is unfinished, that is,
                    // when the target size is unknown (0) or the actual size is smaller. For
                    // example, target 1000 with actual 400 is written, while actual 1000 is left
                    // out, and the entry then loads as fully downloaded.
                    if (newContent.DLInfo.TargetFileSize == 0 ||
                        newContent.DLInfo.ActualFileSize < newContent.DLInfo.TargetFileSize)
                    {
                        XmlElement dl = doc.CreateElement("dl");
                        XmlElement dlnode = doc.CreateElement("url");
                        dlnode.InnerText = newContent.DLInfo.Url;
                        dl.AppendChild(dlnode);
                        dlnode = doc.CreateElement("targfs");
                        dlnode.InnerText = newContent.DLInfo.TargetFileSize.ToString();
                        dl.AppendChild(dlnode);
                        dlnode = doc.CreateElement("actfs");
                        dlnode.InnerText = newContent.DLInfo.ActualFileSize.ToString();
                        dl.AppendChild(dlnode);
                        video.AppendChild(dl);
                    }
                }

                content.AppendChild(video);

                XmlNode node = doc.SelectSingleNode(string.Format("ContentLib/Content/{0}", "f" + oldContent.ContentID));
                // Inserting after the old element before removing it keeps the entry's position in
                // the list, which MoveContentToTop and mContents order depend on.
                node.ParentNode.InsertAfter(content, node);
                node.ParentNode.RemoveChild(node);

                doc.Save(Content.ContentLocation);

                bool restartDownload = false;
                // Whether the old id was downloading is recorded now, before listeners handle the
                // Remove notification and before the reload.
                DownloadItem dItem = MediaService.Instance.GetDownloadItem(oldContent.ContentID);
                if (dItem != null && dItem.IsDownloading())
                {
                    restartDownload = true;
                }

                // The old object is looked up before LoadAllContent runs. After the reload, an old
                // id that differs from the new one is no longer in the cache.
                if (m_ContentUpdateEvent != null)
                {
                    // remove old content
                    m_ContentUpdateEvent(GetContentById(oldContent.ContentID), EAction.Remove);
                }

                // reload all content
                LoadAllContent();
                // store the pass of the new content
                InsertPass(GetPassByContentId(newContent.ContentID));

                // Looked up after the reload so that listeners receive the freshly loaded object
                // for the new id.
                if (m_ContentUpdateEvent != null)
                {
                    // add new content
                    m_ContentUpdateEvent(GetContentById(newContent.ContentID), EAction.AddOrUpdate);
                }

                // restart the download

                if (restartDownload)
                {
                    MediaService.Instance.StartDownload();
                }

            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }
        }

        /// <summary>
        /// Appends a new entry at the end of the Content container, reloads the cache, stores the
        /// entry's pass and raises AddOrUpdate. It returns false if the id is already present or
        /// anything throws (the error is logged). DLInfo must not be null here, because it is read
        /// unconditionally.
        /// </summary>
        public static bool InsertContent(Content content)
        {
            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Content.ContentLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                // An existing element with this id rejects the insert, so the same id is never
                // stored twice.
                XmlNodeList contentList = doc.GetElementsByTagName("f" + content.ContentID);
                if (contentList.Count > 0)
                    return false;

                // This is the container created by createEmptyContent. If it is missing,
                // AppendChild throws, the general catch logs it and false is returned.
                XmlNode node = doc.SelectSingleNode("ContentLib/Content");
                XmlElement newContent = doc.CreateElement("f" + content.ContentID);
                XmlElement video = doc.CreateElement("video");
                XmlElement subnode = doc.CreateElement("filename");
                subnode.InnerText = content.FileName;
                video.AppendChild(subnode);
                subnode = doc.CreateElement("path");
                // The folder is MediaLoc combined with the file name minus its extension. For
                // example, "movie.mp4" gives MediaLoc/movie. LoadAllContent reads it back as
                // FilePath.
                subnode.InnerText = Path.Combine(MediaLoc, content.FileName.Substring(0, content.FileName.LastIndexOf(".")));
                video.AppendChild(subnode);
                subnode = doc.CreateElement("id");
                subnode.InnerText = content.ContentID;
                video.AppendChild(subnode);
                subnode = doc.CreateElement("pid");
                subnode.InnerText = content.PassID.ToString();
                video.AppendChild(subnode);
                subnode = doc.CreateElement("bitrate");
                subnode.InnerText = content.Bitrate.ToString();
                video.AppendChild(subnode);
                subnode = doc.CreateElement("device");
                subnode.InnerText = ((int)content.Device).ToString();
                video.AppendChild(subnode);
                subnode = doc.CreateElement("titleid");
                subnode.InnerText = content.TitleID.ToString();
                video.AppendChild(subnode);
                subnode = doc.CreateElement("hasalternate");
                subnode.InnerText = content.HasAlternate ? "1" : "0";
                video.AppendChild(subnode);
                
                if (content.DLInfo.TargetFileSize == 0 || 
                    content.DLInfo.ActualFileSize < content.DLInfo.TargetFileSize)
                {
                    XmlElement dl = doc.CreateElement("dl");
                    XmlElement dlnode = doc.CreateElement("url");
                    dlnode.InnerText = content.DLInfo.Url;
                    dl.AppendChild(dlnode);
                    dlnode = doc.CreateElement("targfs");
                    dlnode.InnerText = content.DLInfo.TargetFileSize.ToString();
                    dl.AppendChild(dlnode);
                    dlnode = doc.CreateElement("actfs");
                    dlnode.InnerText = content.DLInfo.ActualFileSize.ToString();
                    dl.AppendChild(dlnode);
                    video.AppendChild(dl);
                }
                newContent.AppendChild(video);

                node.AppendChild(newContent);

                // Saved before LoadAllContent so that the reload sees the new entry.
                doc.Save(Content.ContentLocation);

                LoadAllContent();
                // GetPassByContentId may return null here. InsertPass then returns false.
                InsertPass(GetPassByContentId(content.ContentID));

                if (m_ContentUpdateEvent != null)
                {
                    m_ContentUpdateEvent(GetContentById(content.ContentID), EAction.AddOrUpdate);
                }

                return true;
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }

            return false;
        }

        /// <summary>
        /// Writes a pass to the pass file and the cache. If an element for the pass id already
        /// exists, only the SKU is added through InsertSku. Otherwise the pass fields are written
        /// without SKU or firstplay, the file is saved, the pass is added to mPasses, and InsertSku
        /// reopens the saved file to add the SKU. Only XmlException and FileNotFoundException are
        /// caught; other I/O errors reach the caller.
        /// </summary>
        public static bool InsertPass(Pass pass)
        {
            if (pass == null)
                return false;

            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Pass.PassLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                XmlNodeList passList = doc.GetElementsByTagName("p" + pass.PassId.ToString());
                if (passList.Count > 0)
                {
                    InsertSku(pass);
                    return true;
                }

                XmlNode node = doc.SelectSingleNode("PassLib");
                XmlElement newPass = doc.CreateElement("p" + pass.PassId.ToString());
                // The pid attribute is written, but LoadPass finds passes by element name only.
                newPass.SetAttribute("pid", pass.PassId.ToString());

                XmlElement subnode = doc.CreateElement("amtofunits");
                subnode.InnerText = pass.AmtofUnits.ToString();
                newPass.AppendChild(subnode);
                subnode = doc.CreateElement("unit");
                subnode.InnerText = pass.Unit;
                newPass.AppendChild(subnode);
                subnode = doc.CreateElement("type");
                subnode.InnerText = ((int)pass.PurchaseType).ToString();
                newPass.AppendChild(subnode);
                subnode = doc.CreateElement("autodelete");
                subnode.InnerText = pass.AutoDelete.ToString();
                newPass.AppendChild(subnode);
                subnode = doc.CreateElement("renewurl");
                subnode.InnerText = pass.RenewUrl;
                newPass.AppendChild(subnode);
                subnode = doc.CreateElement("browseexpiredate");
                // The string already stored in BrowseExpireDate is written as it is. LoadPass
                // normalises it again on read.
                subnode.InnerText = pass.BrowseExpireDate;
                newPass.AppendChild(subnode);

                node.AppendChild(newPass);

                // Saved before InsertSku runs, because InsertSku reloads the file and needs
                // exactly one element for this pass.
                doc.Save(Pass.PassLocation);

                if (mPasses == null)
                {
                    mPasses = new List<Pass>();
                }
                mPasses.Add(pass);

                InsertSku(pass);

                return true;
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }

            return false;
        }

        /// <summary>
        /// Adds an "s" plus content id element under the pass element, holding the download time
        /// and the encrypted license URL. It returns false when there is no SKU, when the pass
        /// element is missing or duplicated, or when this content's SKU is already present, so
        /// repeated calls write it only once.
        /// </summary>
        static bool InsertSku(Pass pass)
        {
            if (pass == null)
                return false;

            if (pass.Sku == null)
                return false;

            SkuInfo s = pass.Sku;

            XmlDocument doc = null;
            Stream strm = null;

            try
            {
                doc = new XmlDocument();
                strm = new FileStream(Pass.PassLocation, FileMode.Open, FileAccess.ReadWrite);
                doc.Load(strm);
                strm.Close();

                XmlNodeList passList = doc.GetElementsByTagName("p" + pass.PassId);
                if (passList.Count != 1)
                {
                    return false;
                }

                // An existing SKU for this content stops the insert, so one content never has two
                // SKU elements under the same pass.
                if (passList.Item(0).SelectSingleNode(string.Format("s{0}", s.ContentId)) != null)
                {
                    return false;
                }

                XmlNode node = doc.SelectSingleNode(string.Format("PassLib/{0}", "p" + pass.PassId.ToString()));

                XmlElement newSKU = doc.CreateElement(string.Format("s{0}", s.ContentId));
                newSKU.SetAttribute("skuid", s.SkuId.ToString());
                newSKU.SetAttribute("dqid", s.DqId.ToString());

                XmlElement subnode = doc.CreateElement("downloaded");
                // Written with the current culture. LoadPass reads it back with DateTime.Parse, so
                // both must run under the same culture settings.
                subnode.InnerText = s.Downloaded.ToString();
                newSKU.AppendChild(subnode);

                subnode = doc.CreateElement("licurl");
                string MaskString1 = s.ContentId.Substring(0, 16);
                string MaskString2 = s.ContentId.Substring(s.ContentId.Length - 16);
                // Encrypted with the first and last 16 characters of the content id, the same
                // masks LoadPass uses to decrypt.
                subnode.InnerText = Utility.EncryptData(MaskString1,
                    MaskString2, s.LicenseUrl);
                newSKU.AppendChild(subnode);

                node.AppendChild(newSKU);

                doc.Save(Pass.PassLocation);

                return true;
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            finally
            {
                if (strm != null)
                    strm.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }

            return false;
        }

        /// <summary>
        /// Returns the decrypted license URL from the cache only; the pass file is not read. The
        /// result is null for an empty id, before any pass is loaded, or when no cached SKU has
        /// this content id.
        /// </summary>
        public static string GetLicenseUrl(string contentid)
        {
            if (string.IsNullOrEmpty(contentid))
            {
                return null;
            }
            if (mPasses == null)
            {
                return null;
            }
            foreach (Pass p in mPasses)
            {
                if (p.Sku != null && p.Sku.ContentId.Equals(contentid))
                {
                    return p.Sku.LicenseUrl;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes a new metadata file for the title, using the same title/metadata, title/files and
        /// title/titlerules layout that getMetadata reads. An existing file is never overwritten:
        /// the method returns false instead. After saving, AddMetadata reads the file back, which
        /// may also start thumbnail downloads. ImageFiles and TitleRule must not be null.
        /// </summary>
        public static bool InsertMetadata(Metadata meta)
        {
            string saveLocation = Path.Combine(Metadata.MetadataLocation, meta.TitleId.ToString());
            if (File.Exists(saveLocation))
            {
                return false;
            }

            // Folder creation runs outside the try block, so its exceptions reach the caller.
            if (!Directory.Exists(Path.GetDirectoryName(saveLocation)))
            {
                Utility.CreateDirectory(Path.GetDirectoryName(saveLocation));
            }

            XmlDocument doc = null;
            Stream strm = null;
            XmlNode declarationNode = null;

            try
            {
                doc = new XmlDocument();
                declarationNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                doc.AppendChild(declarationNode);
                XmlElement root = doc.CreateElement("title");
                root.SetAttribute("ver", "1.0");
                XmlElement metadata = doc.CreateElement("metadata");
                XmlElement node = doc.CreateElement("titletype");
                node.InnerText = meta.TitleType.ToString();
                metadata.AppendChild(node);
                node = doc.CreateElement("name");
                node.InnerText = meta.TitleName;
                metadata.AppendChild(node);
                node = doc.CreateElement("desclong");
                node.InnerText = meta.DescriptionLong;
                metadata.AppendChild(node);
                node = doc.CreateElement("boxart");
                node.InnerText = meta.BoxArt;
                metadata.AppendChild(node);
                node = doc.CreateElement("rating");
                node.InnerText = meta.MPAARating;
                metadata.AppendChild(node);
                node = doc.CreateElement("copyright");
                node.InnerText = meta.Copyright;
                metadata.AppendChild(node);
                node = doc.CreateElement("runtime");
                node.InnerText = meta.RunTime;
                metadata.AppendChild(node);
                node = doc.CreateElement("directors");
                node.InnerText = meta.Directors;
                metadata.AppendChild(node);
                node = doc.CreateElement("actors");
                node.InnerText = meta.Actors;
                metadata.AppendChild(node);

                root.AppendChild(metadata);

                XmlElement files = doc.CreateElement("files");
                foreach (Metadata.ImgFile imgfile in meta.ImageFiles)
                {
                    XmlElement image = doc.CreateElement("image");
                    image.SetAttribute("url", imgfile.Url);
                    image.SetAttribute("sx", imgfile.Sx);
                    files.AppendChild(image);
                }

                root.AppendChild(files);

                XmlElement titlerules = doc.CreateElement("titlerules");
                node = doc.CreateElement("expiredate");
                // Written with the current culture. getMetadata reads it back with DateTime.Parse,
                // which throws if the culture differs.
                node.InnerText = meta.TitleRule.ExpireDate.ToString();
                titlerules.AppendChild(node);

                root.AppendChild(titlerules);

                doc.AppendChild(root);

                // Saved to the same path checked at the start, so a second call for this title
                // returns false.
                doc.Save(Path.Combine(Metadata.MetadataLocation, meta.TitleId.ToString()));
                AddMetadata(meta.TitleId);

                return true;
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            finally
            {
                if (strm != null)
                    strm.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }

            return false;
        }

        /// <summary>
        /// Removes the entry from the content file, raises Remove, then reloads the cache. The pass
        /// and the files on disk are left alone. It returns false when the id is absent or anything
        /// throws.
        /// </summary>
        public static bool DeleteContent(string contentid)
        {
            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Content.ContentLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                XmlNodeList contentList = doc.GetElementsByTagName("f" + contentid);
                if (contentList.Count == 0)
                    return false;

                XmlNode gNode = doc.SelectSingleNode(string.Format("ContentLib/Content/{0}", "f" + contentid));
                gNode.ParentNode.RemoveChild(gNode);

                doc.Save(Content.ContentLocation);

                // Raised before LoadAllContent so that the event still carries the cached object.
                // After the reload it would be null.
                if (m_ContentUpdateEvent != null)
                {
                    m_ContentUpdateEvent(GetContentById(contentid), EAction.Remove);
                }

                LoadAllContent();

                return true;
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }

            return false;
        }

        /// <summary>
        /// Removes the whole pass element, with every SKU under it, from the file. mPasses is not
        /// touched.
        /// </summary>
        public static bool DeletePass(int passid)
        {
            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Pass.PassLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                XmlNodeList passList = doc.GetElementsByTagName("p" + passid.ToString());
                if (passList.Count == 0)
                    return false;

                XmlNode node = doc.SelectSingleNode(string.Format("PassLib/{0}", "p" + passid.ToString()));
                node.ParentNode.RemoveChild(node);

                doc.Save(Pass.PassLocation);

                return true;
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }

            return false;
        }

        /// <summary>
        /// Removes this content's part of its pass. The content must still be in mContents to find
        /// its pass id, so this has to run before a reload drops it. Otherwise content is null, the
        /// general catch logs the exception and false is returned.
        /// </summary>
        public static bool DeletePass(string contentid)
        {
            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Pass.PassLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                Content content = GetContentById(contentid);
                XmlNodeList passList = doc.GetElementsByTagName("p" + content.PassID.ToString());
                if (passList.Count == 0)
                    return false;

                XmlNode pNode = doc.SelectSingleNode(string.Format("PassLib/{0}", "p" + content.PassID.ToString()));

                // The count is of cached Pass objects, one per loaded content on the pass, and it
                // decides between deleting the whole pass and deleting just this content's SKU.
                List<Pass> allPass = GetPassByPassId(content.PassID);
                if (allPass == null || allPass.Count == 0)
                    return false;
                // only one pass under the PID node.
                if (allPass.Count == 1)
                {
                    if (mPasses != null)
                    {
                        mPasses.Remove(GetPassByContentId(contentid));
                    }
                    pNode.ParentNode.RemoveChild(pNode);

                    DeleteMetadata(content.TitleID);
                }
                else
                {
                    // With more than one content on the pass, only this content's SKU child is
                    // removed, and its pass leaves memory. Pass fields and the other SKUs stay.
                    mPasses.Remove(GetPassByContentId(contentid));
                    if (pNode.ChildNodes.Count > 1)
                    {
                        XmlNode sNode = pNode.SelectSingleNode(string.Format("s{0}", contentid));
                        if (sNode != null)
                            pNode.RemoveChild(sNode);
                    }
                }

                doc.Save(Pass.PassLocation);

                return true;
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }

            return false;
        }

        /// <summary>
        /// Deletes the title's metadata file and its whole image folder, then rebuilds the metadata
        /// cache from the current content list. That rebuild can start thumbnail downloads for the
        /// remaining titles. It returns false, after logging, on any failure.
        /// </summary>
        public static bool DeleteMetadata(int titleid)
        {
            string loc = Path.Combine(Metadata.MetadataLocation, titleid.ToString());
            string dir = Path.Combine(Metadata.BoxartLocation, titleid.ToString());

            try 
            {
                if (File.Exists(loc))
                {
                    File.Delete(loc);
                }

                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }

                LoadAllMetadata();
                return true;
            }
            catch (IOException ioex)
            {
                UTrace.TraceOut.Error(ioex);
            }
            catch (UnauthorizedAccessException uaex)
            {
                UTrace.TraceOut.Error(uaex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Recursively deletes the given folder and everything in it. A folder that does not exist
        /// is ignored, and exceptions other than the two caught here reach the caller.
        /// </summary>
        public static void DeleteMovie(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return;
            }

            try
            {
                Directory.Delete(dir, true);
            }
            catch (IOException ioex)
            {
                UTrace.TraceOut.Error(ioex);
            }
            catch (UnauthorizedAccessException uaex)
            {
                UTrace.TraceOut.Error(uaex);
            }
        }

        /// <summary>
        /// Turns a stored date string into a DateTime. An empty string or the literal "Invalid
        /// DateTime" gives MaxValue. Otherwise the text is parsed with the current culture, and a
        /// result equal to the sentinel compared below also becomes MaxValue. Null input does not
        /// match the empty-string test; DateTime.Parse throws ArgumentNullException, and the result
        /// is default(DateTime), which is MinValue.
        /// </summary>
        static DateTime parseDateTime(string strDateTime)
        {
            if (strDateTime == "" || strDateTime == "Invalid DateTime")
            {
                return DateTime.MaxValue;
            }

            try
            {
                DateTime date = DateTime.Parse(strDateTime);
                if (date == new DateTime(2999, 12, 31))
                {
                    return DateTime.MaxValue;
                }
                else
                {
                    return date;
                }
            }
            catch (ArgumentNullException)
            {
                return new DateTime();
            }
            catch (FormatException)
            {
                // Text the current culture cannot read is retried with a fixed invariant pattern:
                // two-digit month, day and year, then a 12-hour time with an AM/PM marker. If this
                // parse also fails, its FormatException reaches the caller.
                DateTime date = DateTime.ParseExact(strDateTime, "MM/dd/yy hh:mm:ss tt",
                System.Globalization.CultureInfo.InvariantCulture);

                if (date == new DateTime(1999, 12, 31))
                {
                    return DateTime.MaxValue;
                }
                else
                {
                    return date;
                }
            }
        }

        /// <summary>
        /// Detaches the entry and prepends it to the Content container, so after the reload it is
        /// first in mContents. No ContentUpdate event is raised. The method returns false when the
        /// id is absent or anything throws.
        /// </summary>
        public static bool MoveContentToTop(string contentid)
        {
            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Content.ContentLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                XmlNodeList contentList = doc.GetElementsByTagName("f" + contentid);
                if (contentList.Count == 0)
                    return false;

                XmlNode gNode = doc.SelectSingleNode(string.Format("ContentLib/Content/{0}", "f" + contentid));
                gNode.ParentNode.RemoveChild(gNode);
                XmlNode root = doc.SelectSingleNode("ContentLib/Content");
                root.PrependChild(gNode);
                doc.Save(Content.ContentLocation);

                LoadAllContent();

                return true;
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }

            return false;
        }

        /// <summary>
        /// Marks a download as complete by removing its dl element. If there is no dl element, or
        /// it has no children, the method returns without saving. The cached entry's DLInfo is then
        /// set to null, which is the same state LoadAllContent gives an entry without dl, and
        /// AddOrUpdate is raised without a full reload.
        /// </summary>
        public static void MarkContentAsDownloaded(string contentid)
        {
            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Content.ContentLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                XmlNodeList contentList = doc.GetElementsByTagName("f" + contentid);
                if (contentList.Count == 0)
                    return;

                XmlNode gNode = doc.SelectSingleNode(string.Format("ContentLib/Content/{0}", "f" + contentid));

                XmlNode node = gNode.SelectSingleNode("video/dl");
                if (node != null && node.HasChildNodes)
                {
                    node.ParentNode.RemoveChild(node);
                }
                else
                {
                    return;
                }

                doc.Save(Content.ContentLocation);

                Content c = GetContentById(contentid);
                if (c != null)
                {
                    c.DLInfo = null;
                    NotifyContentUpdate(contentid, EAction.AddOrUpdate);
                }
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }
        }

        /// <summary>
        /// Records the first play time on the content's pass element, and only on the first call:
        /// later calls find the element and change nothing, though the file is still saved. The
        /// cached pass and the content's PassExpire are updated right away. For example, a "d"
        /// rental of 2 units now expires 48 h from now. Other cached Pass objects for the same pass
        /// id pick it up on their next load.
        /// </summary>
        public static void SaveFirstPlay(string contentid)
        {
            if (string.IsNullOrEmpty(contentid))
            {
                return;
            }

            Pass pass = GetPassByContentId(contentid);
            if (pass == null)
            {
                return;
            }

            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Pass.PassLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                // firstplay lives on the shared pass element, not on the SKU, so it applies to
                // every content that uses this pass.
                XmlNode passNode = doc.SelectSingleNode(string.Format("PassLib/p{0}", pass.PassId));
                if (passNode == null)
                {
                    return;
                }
                XmlNode firstPlayNode = passNode.SelectSingleNode("firstplay");
                if (firstPlayNode == null)
                {
                    XmlElement firstPlay = doc.CreateElement("firstplay");
                    DateTime now = DateTime.Now;
                    firstPlay.InnerText = now.ToString();
                    passNode.AppendChild(firstPlay);
                    pass.FirstPlay = now;
                    Content c = GetContentById(contentid);
                    if (c != null)
                    {
                        c.PassExpire = getExpiredDate(contentid);
                        NotifyContentUpdate(contentid, EAction.AddOrUpdate);
                    }
                }

                doc.Save(Pass.PassLocation);
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }
        }

        /// <summary>
        /// Updates the stored target size of an unfinished download in both the file and the cache.
        /// If the entry has no dl/targfs element, nothing changes, although the file is still
        /// saved.
        /// </summary>
        public static void SaveTargetFileSize(string contentid, long filesize)
        {
            if (string.IsNullOrEmpty(contentid))
            {
                return;
            }

            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Content.ContentLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                XmlNodeList contentList = doc.GetElementsByTagName("f" + contentid);
                if (contentList.Count == 0)
                    return;

                XmlNode gNode = doc.SelectSingleNode(string.Format("ContentLib/Content/{0}", "f" + contentid));

                XmlNode node = gNode.SelectSingleNode("video/dl/targfs");
                if (node != null)
                {
                    node.InnerText = filesize.ToString();
                    Content c = GetContentById(contentid);
                    if (c != null && c.DLInfo != null)
                    {
                        c.DLInfo.TargetFileSize = filesize;
                    }
                }

                doc.Save(Content.ContentLocation);
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }
        }

        /// <summary>
        /// Moves the folders of unfinished downloads into destDir, then rewrites their stored paths
        /// through SetVideoPath. destDir must already exist, and mContents must be loaded: a null
        /// array throws. Each entry's destination is destDir plus the last folder name of its
        /// FilePath; for example, C:\old\movie with D:\new becomes D:\new\movie. A failure on one
        /// entry is logged and the loop goes on.
        /// </summary>
        public static void MoveVideoStorageLocation(string destDir)
        {
            if (string.IsNullOrEmpty(destDir))
            {
                return;
            }

            if (!Directory.Exists(destDir))
            {
                return;
            }

            List<string> updatedContents = new List<string>();
            foreach (var content in mContents)
            {
                try
                {
                    var srcElemDir = new DirectoryInfo(content.FilePath);

                    var destElemDir = Path.Combine(destDir, srcElemDir.Name);
                    // A folder that is already at the destination is skipped. Any other folder
                    // with the same name at the destination is deleted before an unfinished
                    // download is moved there.
                    if (content.FilePath == destElemDir)
                    {
                        // No need to move
                        continue;
                    }

                    if (content.DLInfo != null && Directory.Exists(destElemDir))
                    {
                        Directory.Delete(destElemDir, true);
                    }

                    // Only entries whose download is unfinished (DLInfo set) are moved or recorded
                    // in the new location. Others are skipped, and the clean-up above leaves
                    // their destination alone.
                    if (content.DLInfo == null)
                    {
                        continue;
                    }

                    if (Directory.Exists(content.FilePath))
                    {
                        // On the same drive root, Directory.Move renames the folder in one step.
                        // Directory.Move cannot cross volumes, so on a different root the files
                        // are copied instead. Only files directly in the folder are copied, and
                        // existing targets are overwritten.
                        if (Directory.GetDirectoryRoot(content.FilePath) == Directory.GetDirectoryRoot(destElemDir))
                        {
                            Directory.Move(content.FilePath, destElemDir);
                        }
                        else
                        {
                            // move file instead of directory, because of different disk
                            Utility.CreateDirectory(destElemDir);
                            var files = Directory.GetFiles(content.FilePath);
                            foreach (string s in files)
                            {
                                FileInfo fi = new FileInfo(s);
                                File.Copy(fi.FullName, Path.Combine(destElemDir, fi.Name), true); // source, destination, overwrite
                            }

                            try
                            {
                                // Failing to delete the old folder is ignored, so the entry is
                                // still recorded as moved.
                                Directory.Delete(content.FilePath, true);
                            }
                            catch { }
                        }
                    }

                    // The entry is recorded even when its source folder did not exist, so its
                    // stored path still moves to the new location.
                    updatedContents.Add(content.ContentID);
                    UTrace.TraceOut.Info("Successfully moved movie: {0}", content.FileName);
                }
                catch (IOException ioex)
                {
                    UTrace.TraceOut.Error(ioex);
                }
                catch (UnauthorizedAccessException uaex)
                {
                    UTrace.TraceOut.Error(uaex);
                }
                catch (Exception ex)
                {
                    UTrace.TraceOut.Error(ex);
                }
            }

            if (updatedContents.Count > 0)
            {
                SetVideoPath(updatedContents, destDir);
            }
        }

        /// <summary>
        /// Puts a jpg next to the download's target file, named after it with the extension
        /// replaced. For example, "D:\m\movie.mp4" gives "D:\m\movie.jpg". If that file does not
        /// exist yet, the title's 95 thumbnail is copied there when it has been downloaded.
        /// ThumbnailCompleteNotified stays unchanged while the thumbnail is missing, so a later
        /// call can try again. Any failure, such as content or metadata missing from the cache, is
        /// only logged.
        /// </summary>
        public static void CopyBoxart(DownloadItem item)
        {
            try
            {
                string location = item.TargetFile.Substring(0, item.TargetFile.LastIndexOf("."));
                location = String.Format("{0}{1}", location, ".jpg");
                if (!File.Exists(location))
                {
                    Metadata meta = GetMetadataByTitleId(ContentManager.GetContentById(item.ContentId).TitleID);
                    string titleDir = Path.Combine(Metadata.BoxartLocation, meta.TitleId.ToString());

                    if (Directory.Exists(titleDir))
                    {
                        // image for the video list at Sx=95
                        string thumbnail = String.Format("{0}_{1}", meta.TitleId, "95.jpg");
                        string src = Path.Combine(titleDir, thumbnail);
                        if (File.Exists(src))
                        {
                            File.Copy(src, location);
                            item.ThumbnailCompleteNotified = true;
                        }
                    }
                }
                else
                {
                    item.ThumbnailCompleteNotified = true;
                }
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
        }

        /// <summary>
        /// For each id, sets the stored path to destDir plus the last folder name of the current
        /// path, and updates and notifies the cached entry. The file is saved once after the loop.
        /// Ids not in the file are skipped.
        /// </summary>
        static void SetVideoPath(List<string> contentids, string destDir)
        {
            if (contentids == null || contentids.Count == 0)
            {
                return;
            }

            XmlDocument doc = null;
            Stream stream = null;

            try
            {
                doc = new XmlDocument();
                stream = new FileStream(Content.ContentLocation, FileMode.Open, FileAccess.ReadWrite);

                doc.Load(stream);
                stream.Close();

                foreach (string contentid in contentids)
                {
                    XmlNodeList contentList = doc.GetElementsByTagName("f" + contentid);
                    if (contentList.Count == 0)
                        continue;

                    XmlNode gNode = doc.SelectSingleNode(string.Format("ContentLib/Content/{0}", "f" + contentid));

                    XmlNode node = gNode.SelectSingleNode("video/path");
                    if (node != null)
                    {
                        var elemDir = new DirectoryInfo(node.InnerText);
                        var dest = Path.Combine(destDir, elemDir.Name);
                        node.InnerText = dest;
                        Content c = GetContentById(contentid);
                        if (c != null)
                        {
                            c.FilePath = dest;
                            NotifyContentUpdate(contentid, EAction.AddOrUpdate);
                        }
                    }
                }

                doc.Save(Content.ContentLocation);
            }
            catch (XmlException xmlex)
            {
                UTrace.TraceOut.Error(xmlex);
            }
            catch (FileNotFoundException filenotfoundex)
            {
                UTrace.TraceOut.Error(filenotfoundex);
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Error(ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                // Cleanup
                if (doc != null)
                    doc = null;
            }
        }

        // Notify all contents update
        public static void NotifyContentUpdate(EAction action)
        {
            // Raises the event once for each cached entry, in array order and with the same
            // action. Nothing happens while the cache is empty or nothing has subscribed.
            if (AllContent == null || AllContent.Length == 0)
            {
                return;
            }

            if (m_ContentUpdateEvent == null)
            {
                return;
            }

            foreach (var content in AllContent)
            {
                m_ContentUpdateEvent(content, action);
            }
        }

        /// <summary>
        /// Raises the event for one cached entry. An empty id, an empty cache, no subscribers or an
        /// id missing from the cache all return without raising it.
        /// </summary>
        public static void NotifyContentUpdate(string contentid, EAction action)
        {
            if (string.IsNullOrEmpty(contentid))
            {
                return;
            }

            if (AllContent == null || AllContent.Length == 0)
            {
                return;
            }

            if (m_ContentUpdateEvent == null)
            {
                return;
            }

            Content content = GetContentById(contentid);
            if (content != null)
            {
                m_ContentUpdateEvent(content, action);
            }
        }
    }
}
