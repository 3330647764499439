/*
 * Tests MediaService, the singleton that stores the library (content, passes, metadata) and
 * downloads its titles, together with HttpDownloader and the library files on disk. The static
 * constructor runs once for the class. It starts a local HttpListener that serves one media
 * buffer, subscribes to the service's download and message events, and starts the service on an
 * empty temporary folder. Queue stores a title the way a real download would be stored. Tests then
 * start, stop or delete it and watch the recorded events and files through Saw, WaitFor and
 * FileOf. All tests share one library, so each uses its own title id between 101 and 114.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;
using MediaManager;
using SettingsAndPrefs;
using Welrano.RCPlugin.Venue;
using Xunit;

namespace RNow.Tests
{
    [Collection("MediaService")]
    public class MediaServiceTests
    {
        /// <summary>
        /// A new GUID-named folder means the service always starts on an empty library.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "mediaservice-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The bytes are (i × 7) mod 256 over 400000 bytes, a pattern that differs from
        /// LibraryTests' media, so a wrong or shifted range fails the comparison.
        /// </summary>
        static readonly byte[] Media = Enumerable.Range(0, 400000).Select(i => (byte)(i * 7)).ToArray();
        static readonly MediaService Service = MediaService.Instance;
        /// <summary>
        /// These lists are filled from the service's event threads and read by tests, always under
        /// a lock on the list itself.
        /// </summary>
        static readonly List<KeyValuePair<string, EDownloadStatus>> Updates = new List<KeyValuePair<string, EDownloadStatus>>();
        static readonly List<string> Messages = new List<string>();
        static readonly string Url;
        /// <summary>
        /// The content count right after Start, before any test has queued a title.
        /// </summary>
        static readonly int StartCount;
        /// <summary>
        /// Holds the last Range header seen for each request path, so the resume test can check the
        /// offset the client asked for.
        /// </summary>
        static readonly Dictionary<string, string> Ranges = new Dictionary<string, string>();

        // One media file over HTTP with Content-Length and Range; paths with "slow" trickle it,
        // those with "fail" break off half way.
        static MediaServiceTests()
        {
            HttpListener listener = new HttpListener();
            // Url is assigned inside this expression so that the prefix and the URL the tests use
            // are the same string.
            listener.Prefixes.Add(Url = string.Format("http://127.0.0.1:{0}/", DownloadApiTests.FreePort()));
            listener.Start();
            // Requests are accepted on a background thread and served on pool threads, so a slow
            // download does not hold up others and the thread does not keep the process alive.
            new Thread(() => { while (true) { HttpListenerContext c = listener.GetContext(); ThreadPool.QueueUserWorkItem(o => Serve(c)); } }) { IsBackground = true }.Start();
            Service.DownloadUpdate += e => { lock (Updates) Updates.Add(new KeyValuePair<string, EDownloadStatus>(e.Item.ContentId, e.Item.DownloadState)); };
            Service.MessageUpdate += (type, file) => { lock (Messages) Messages.Add(file); };
            // Start creates the library files and folders under Dir if they are missing, as
            // StartOnEmptyFolderCreatesTheLibrary checks.
            Service.Start(Dir + @"\media", Dir + @"\data\content.xml", Dir + @"\data\pass.xml", Dir + @"\data\metadata\", Dir + @"\data\metadata\res");
            StartCount = Service.GetAllContent().Length;
        }

        /// <summary>
        /// Serve answers any path with the media buffer, or with its tail when a Range header is
        /// present.
        /// </summary>
        static void Serve(HttpListenerContext c)
        {
            try
            {
                int from = 0;
                string range = c.Request.Headers["Range"];
                if (range != null)
                {
                    lock (Ranges) Ranges[c.Request.Url.AbsolutePath] = range;
                    // A header of the form "bytes=N-" is parsed by skipping the six characters
                    // "bytes=" and trimming the dash. For example, "bytes=123456-" gives from =
                    // 123456, status 206, Content-Range "bytes 123456-399999/400000" and a length
                    // of 276544.
                    from = int.Parse(range.Substring(6).TrimEnd('-'));
                    c.Response.StatusCode = 206;
                    c.Response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, Media.Length - 1, Media.Length));
                }
                c.Response.ContentLength64 = Media.Length - from;
                // The body goes out in 8192-byte chunks; on a slow path each chunk is followed by
                // 50 ms, about 2.5 s for the whole file.
                for (int i = from; i < Media.Length; i += 8192)
                {
                    c.Response.OutputStream.Write(Media, i, Math.Min(8192, Media.Length - i));
                    if (c.Request.Url.AbsolutePath.Contains("slow")) Thread.Sleep(50);
                    // On a fail path, the first chunk start above 200000 is 204800, so the
                    // connection is aborted after 212992 bytes.
                    if (c.Request.Url.AbsolutePath.Contains("fail") && i > Media.Length / 2)
                    {
                        c.Response.Abort();
                        return;
                    }
                }
                c.Response.Close();
            }
            catch (Exception) { }
        }

        // Stores a title the way AuthenticationService.StartDownload does; the pass id is the title id.
        static string Queue(int titleId, string url, EPurchaseType type, int daysSinceDownload, int bitrate = 1500)
        {
            // The content id is a new GUID, and the pass id equals the title id, which the tests
            // rely on when looking up passes and metadata.
            string id = Guid.NewGuid().ToString();
            // The pass is a 48-hour pass with auto-delete on; the sku's Downloaded date is set
            // daysSinceDownload days back for the expiry test.
            Service.InsertPass(new Pass { PassId = titleId, AmtofUnits = 48, Unit = "h", PurchaseType = type, AutoDelete = 1,
                Sku = new SkuInfo { ContentId = id, SkuId = 1, DqId = 2, LicenseUrl = Url + "licence", Downloaded = DateTime.Now.AddDays(-daysSinceDownload) } });
            Service.InsertMetadata(new Metadata { TitleId = titleId, TitleName = "Film", ImageFiles = new List<Metadata.ImgFile>(),
                TitleRule = new Metadata.TitleRules { ExpireDate = DateTime.MaxValue } });
            // DLInfo carries the URL; tests treat DLInfo becoming null as the sign that the
            // download finished.
            Service.InsertContent(new Content { ContentID = id, FileName = "t" + titleId + ".wmv", PassID = titleId, TitleID = titleId,
                Bitrate = bitrate, Device = EDevice.Premium, DLInfo = new Content.DownloadInfo { Url = url } });
            return id;
        }

        static bool Saw(string id, EDownloadStatus state)
        {
            lock (Updates) return Updates.Contains(new KeyValuePair<string, EDownloadStatus>(id, state));
        }

        /// <summary>
        /// Polls up to 300 × 100 ms = 30 s, then asserts, so a timeout fails with the condition
        /// still false.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        static string FileOf(string id)
        {
            // The file's location comes from the stored content, so it follows a change of media
            // location.
            Content c = Service.GetContent(id);
            return Path.Combine(c.FilePath, c.FileName);
        }

        [Fact]
        public void StartOnEmptyFolderCreatesTheLibrary()
        {
            // The library was empty when the service started, and Start wrote content.xml with a
            // Content node and pass.xml with a PassLib root.
            Assert.Equal(0, StartCount);
            XmlDocument doc = new XmlDocument();
            doc.Load(ContentManager.ContentLocation);
            Assert.NotNull(doc.SelectSingleNode("ContentLib/Content"));
            doc.Load(ContentManager.PassLocation);
            Assert.NotNull(doc.SelectSingleNode("PassLib"));
        }

        [Fact]
        public void QueuedTitleIsDownloadedAndMarkedDownloaded()
        {
            string id = Queue(101, Url + "t101.wmv", EPurchaseType.Buy, 0);
            Service.StartDownload(id);
            WaitFor(() => Service.GetContent(id).DLInfo == null);
            Assert.Equal(Media, File.ReadAllBytes(FileOf(id)));
            // A full download must pass through DOWNLOADING, HEADER_COMPLETE and COMPLETE, and
            // afterwards it is no longer in the download queue.
            Assert.True(Saw(id, EDownloadStatus.DOWNLOADING) && Saw(id, EDownloadStatus.HEADER_COMPLETE) && Saw(id, EDownloadStatus.COMPLETE));
            Assert.Null(Service.GetDownloadItem(id));
        }

        [Fact]
        public void StoppedDownloadResumesWhereItStopped()
        {
            string id = Queue(102, Url + "slow/t102.wmv", EPurchaseType.Buy, 0);
            Service.StartDownload(id);
            // The slow path keeps the transfer running long enough to stop it after the header but
            // before the end.
            WaitFor(() => Saw(id, EDownloadStatus.HEADER_COMPLETE));
            Service.StopDownload();
            WaitFor(() => Saw(id, EDownloadStatus.PAUSED));
            long partial = new System.IO.FileInfo(FileOf(id)).Length;
            // The partial file must be neither empty nor complete for the resume to be meaningful.
            Assert.InRange(partial, 1, Media.Length - 1);

            Service.StartDownload(id);
            WaitFor(() => Service.GetContent(id).DLInfo == null);
            // Resuming must ask for exactly the bytes already on disk, as "bytes=<partial>-".
            lock (Ranges) Assert.Equal("bytes=" + partial + "-", Ranges["/slow/t102.wmv"]);
            Assert.Equal(Media, File.ReadAllBytes(FileOf(id)));
        }

        [Fact]
        public void LibraryRowShowsProgressPauseAndFailureAndTheTrayOneStartPerDownload()
        {
            string id = Queue(110, Url + "slow/t110.wmv", EPurchaseType.Buy, 0);
            string failing = Queue(111, Url + "slow/fail/t111.wmv", EPurchaseType.Buy, 0);
            // NotifyEnabled is switched on so that the tray icon records its messages, and the old
            // value is put back in finally.
            bool notify = MediaManagerSettings.NotifyEnabled;
            MediaManagerSettings.NotifyEnabled = true;
            // The signed-in list holds every pass and the local files join it (a new local entry
            // would load box art through WPF, which Mono lacks).
            Videos videos = new Videos();
            // One row per stored pass, so the service's local titles join existing rows rather
            // than creating new ones.
            foreach (Content c in Service.GetAllContent())
                videos.Add(new Video { PassID = c.PassID });
            videos.Init();
            try
            {
                using (TrayIcon.TrayIcon tray = new TrayIcon.TrayIcon())
                {
                    Video video = videos.Single(v => v.PassID == 110);
                    Service.StartDownload(id);
                    // Progress must be strictly between 0 and 100 while the download is running.
                    LibraryTests.Pump(() => video.Status == EStatus.Downloading && video.Percent > 0 && video.Percent < 100);
                    // The title behind it has not started: queued at 0 %, not paused.
                    Video queued = videos.Single(v => v.PassID == 111);
                    Assert.Equal(Tuple.Create(EStatus.DownloadQueued, 0), Tuple.Create(queued.Status, queued.Percent));
                    Service.StopDownload();
                    LibraryTests.Pump(() => video.Status == EStatus.DownloadPaused);
                    System.ComponentModel.ComponentResourceManager res = new System.ComponentModel.ComponentResourceManager(typeof(TrayIcon.TrayIcon));
                    // The tray message queue is private and is read by reflection; each message is
                    // a resource string followed by the title name "Film" from Queue. Exactly one
                    // start and one stop message are expected.
                    Assert.Equal(new[] { res.GetString("START_DOWNLOAD") + "Film", res.GetString("STOP_DOWNLOAD") + "Film" },
                        (Queue<string>)typeof(TrayIcon.TrayIcon).GetField("m_strMsgQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tray));
                }

                Video broken = videos.Single(v => v.PassID == 111);
                Service.StartDownload(failing);
                // The fail path breaks off mid-transfer; the row must reach DownloadError, and the
                // service reports the file path as a message.
                LibraryTests.Pump(() => broken.Status == EStatus.DownloadError);
                lock (Messages) Assert.Contains(FileOf(failing), Messages);
            }
            finally
            {
                videos.Uninit();
                // Uninit leaves the list listening for sign-in; the library tests sign in later.
                Valletra.Venue.AuthenticationService.Instance.IsSignedInChanged -= (Valletra.Venue.IsSignedInChangedEventHandler)
                    Delegate.CreateDelegate(typeof(Valletra.Venue.IsSignedInChangedEventHandler), videos, "AuthenticationService_IsSignedInChanged");
                MediaManagerSettings.NotifyEnabled = notify;
                // Both titles are deleted so that they do not leak into the shared library used by
                // later tests.
                Service.DeleteContent(id);
                Service.DeleteContent(failing);
            }
        }

        [Fact]
        public void DownloaderRunsAgainAndIsCancelledFromAnotherThread()
        {
            // Run twice on one instance (a retry), from a URL with a query and no saved name.
            string folder = Path.Combine(Dir, "downloader");
            // The file name is taken from the URL path without its query, which gives d.wmv in the
            // given folder.
            HttpDownloader download = new HttpDownloader(folder, Url + "d.wmv?k=1");
            int percent = 0;
            download.OnDownloadProgressChanged += p => percent = p.Percentage;
            // A second DoDownload on the same instance must again produce the whole file and
            // report 100 %.
            download.DoDownload();
            download.DoDownload();
            Assert.Equal(Tuple.Create(Path.Combine(folder, "d.wmv"), 100), Tuple.Create(download.FileLocation, percent));
            Assert.Equal(Media, File.ReadAllBytes(download.FileLocation));

            HttpDownloader cancelled = new HttpDownloader(folder, Url + "c.wmv");
            bool failed = false;
            cancelled.OnDownloadError += e => failed = true;
            // Cancelling from another thread inside the first progress event, and joining that
            // thread, cancels before any more data is handled. No error may be raised and no file
            // may be left.
            cancelled.OnDownloadProgressChanged += p => { Thread t = new Thread(() => cancelled.CancelDownload()); t.Start(); t.Join(); };
            cancelled.DoDownload();
            Assert.False(failed || File.Exists(cancelled.FileLocation));
        }

        [Fact]
        public void DeletedTitleLeavesLibraryPassAndDisk()
        {
            string id = Queue(103, Url + "t103.wmv", EPurchaseType.Buy, 0);
            string folder = Service.GetContent(id).FilePath;
            Directory.CreateDirectory(folder);
            // A partial file in the title's folder checks that deletion also removes the folder
            // from disk.
            File.WriteAllText(FileOf(id), "part");

            Service.DeleteContent(id);
            Assert.Null(Service.GetContent(id));
            Assert.Null(Service.GetDownloadItem(id));
            Assert.Null(Service.GetMetadata(103));
            Assert.False(Directory.Exists(folder));
            // Passes are stored as elements named p followed by the pass id, so no "p103" text
            // means the pass is gone from pass.xml.
            Assert.DoesNotContain("p103", File.ReadAllText(ContentManager.PassLocation));

            // Two bitrates on one pass: the pass and the metadata go with the last of them.
            string a = Queue(112, Url + "t112.wmv", EPurchaseType.Buy, 0), b = Queue(112, Url + "t112.wmv", EPurchaseType.Buy, 0, 700);
            Service.DeleteContent(a);
            Service.DeleteContent(b);
            Assert.DoesNotContain("p112", File.ReadAllText(ContentManager.PassLocation));
            Assert.Null(Service.GetMetadata(112));
        }

        [Fact]
        public void TitleWhosePassIsNotStoredIsStillQueued()
        {
            string id = Guid.NewGuid().ToString();
            Service.InsertContent(new Content { ContentID = id, FileName = "t114.wmv", PassID = 114, TitleID = 114,
                DLInfo = new Content.DownloadInfo { Url = Url + "t114.wmv" } });
            // A content item whose pass was never stored still gets a download item.
            Assert.NotNull(Service.GetDownloadItem(id));
            Service.DeleteContent(id);
        }

        [Fact]
        public void AutoDeleteRemovesRentalsDownloadedOver30DaysAgo()
        {
            string expired = Queue(104, Url + "t104.wmv", EPurchaseType.Rent, 40);
            string fresh = Queue(105, Url + "t105.wmv", EPurchaseType.Rent, 1);
            // Right after this call, the rental downloaded 40 days ago is gone and the one from 1
            // day ago is kept.
            Service.StartDeleteExpired(false);
            Assert.Null(Service.GetContent(expired));
            Assert.NotNull(Service.GetContent(fresh));
        }

        [Fact]
        public void NewMediaLocationTakesUnfinishedTitles()
        {
            string id = Queue(106, Url + "t106.wmv", EPurchaseType.Buy, 0);
            string old = Service.GetContent(id).FilePath;
            Directory.CreateDirectory(old);
            File.WriteAllText(FileOf(id), "part");
            string dest = Path.Combine(Dir, "moved");
            // A finished title stays where it is, and so does a same-named folder at the destination.
            ContentManager.MarkContentAsDownloaded(Queue(113, Url + "t113.wmv", EPurchaseType.Buy, 0));
            Directory.CreateDirectory(Path.Combine(dest, "t113"));
            File.WriteAllText(Path.Combine(dest, "t113", "keep"), "");

            Service.SetMediaLocation(dest);
            Assert.True(File.Exists(Path.Combine(dest, "t113", "keep")));
            Assert.Equal(dest, Service.GetMediaLocation());
            // The unfinished title moves to a folder named t plus its title id under the new
            // location, keeping its partial file, and its old folder is removed.
            Assert.Equal(Path.Combine(dest, "t106"), Service.GetContent(id).FilePath);
            Assert.Equal("part", File.ReadAllText(FileOf(id)));
            Assert.False(Directory.Exists(old));
        }

        [Fact]
        public void OlderLibraryFolderIsImported()
        {
            string old = Path.Combine(Dir, "old"), id = Guid.NewGuid().ToString();
            Directory.CreateDirectory(Path.Combine(old, "metadata"));
            // The content, pass and metadata files are written in the format the import reads,
            // with the title's id in its element names.
            File.WriteAllText(Path.Combine(old, "content.xml"), string.Format("<ContentLib><Content><f{0}><video><filename>t107.wmv</filename>" +
                "<path>{1}</path><id>{0}</id><pid>107</pid><bitrate>1500</bitrate><device>1</device><titleid>107</titleid></video><alt><titleid>107</titleid></alt></f{0}></Content></ContentLib>", id, old));
            File.WriteAllText(Path.Combine(old, "pass.xml"), string.Format("<PassLib><p107 pid=\"107\"><type>2</type>" +
                "<s{0} skuid=\"1\" dqid=\"2\"><downloaded>{1}</downloaded></s{0}></p107></PassLib>", id, DateTime.Now));
            // The name is entity-encoded twice, and the assertion below expects the title to come
            // out fully decoded.
            File.WriteAllText(Path.Combine(old, "metadata", "107"), "<title><metadata><name>Old &amp;amp; New</name></metadata></title>");

            Assert.True(Service.ImportJALLATRAVideos(old));
            // Metadata appears some time after the import returns, so the test polls for it.
            WaitFor(() => Service.GetMetadata(107) != null);
            Assert.Equal("Old & New", Service.GetMetadata(107).TitleName);
            Assert.Equal(EPurchaseType.Buy, Service.GetContent(id).PurchaseType);
            // The imported content must appear exactly once in the library.
            Assert.Single(Service.GetAllContent(), c => c.ContentID == id);
        }

        [Fact]
        public void LicenceFetchIsRefused()
        {
            string id = Queue(108, Url + "t108.wmv", EPurchaseType.Rent, 0);
            // No licence is held for the rental, and fetching one from the Url + "licence" address
            // fails.
            Assert.False(LicenseManager.HaveLicense(id));
            Assert.False(LicenseManager.GetLicense(id));
        }

        [Fact]
        public void MissingOrCorruptLibraryFilesAreSkipped()
        {
            // The library locations are saved, then restored in finally and reloaded, so later
            // tests see the shared library again.
            string saved = ContentManager.ContentLocation, pass = ContentManager.PassLocation, meta = ContentManager.MetadataLocation;
            string other = Path.Combine(Dir, "other");
            try
            {
                ContentManager.ContentLocation = Path.Combine(other, "content.xml");
                // With content.xml missing, loading gives an empty library and creates the file
                // again.
                Service.LoadAllMedia();
                Assert.Empty(Service.GetAllContent());
                Assert.Contains("<Content", File.ReadAllText(ContentManager.ContentLocation));

                // A truncated content.xml also loads as an empty library rather than throwing.
                File.WriteAllText(ContentManager.ContentLocation, "<ContentLib><Cont");
                Service.LoadAllMedia();
                Assert.Empty(Service.GetAllContent());

                // Each of two titles reads the corrupt pass and metadata files, and skips them.
                ContentManager.PassLocation = Path.Combine(other, "pass.xml");
                ContentManager.MetadataLocation = other;
                File.WriteAllText(ContentManager.PassLocation, "<PassLib><p1");
                File.WriteAllText(Path.Combine(other, "1"), "<title><meta");
                // Two contents, a and b, share pass 1 and title 1, and both meet the corrupt pass
                // and metadata files.
                File.WriteAllText(ContentManager.ContentLocation, "<ContentLib><Content><fa><video><id>a</id><pid>1</pid><titleid>1</titleid></video></fa>" +
                    "<fb><video><id>b</id><pid>1</pid><titleid>1</titleid></video></fb></Content></ContentLib>");
                Service.LoadAllMedia();
                // Both contents load even though their pass and metadata cannot be read, and no
                // metadata is kept.
                Assert.Equal(2, Service.GetAllContent().Length);
                Assert.Null(Service.GetMetadata(1));
            }
            finally
            {
                ContentManager.ContentLocation = saved;
                ContentManager.PassLocation = pass;
                ContentManager.MetadataLocation = meta;
                Service.LoadAllMedia();
            }
        }

        [Fact]
        public void UnreachableUrlIsReportedAsMessage()
        {
            // The port comes from FreePort and nothing listens on it, so the connection is
            // refused.
            string id = Queue(109, string.Format("http://127.0.0.1:{0}/t109.wmv", DownloadApiTests.FreePort()), EPurchaseType.Buy, 0);
            try
            {
                Service.StartDownload(id);
                // The message list is checked with no wait, so the failure is expected to be
                // reported by the time StartDownload returns.
                lock (Messages) Assert.Contains(FileOf(id), Messages);
            }
            finally
            {
                Service.DeleteContent(id);
            }
        }
    }
}
