/*
 * Tests the client's sign-in, purchase, status-update and download paths against an in-process
 * VenueServer reached over HTTP on a loopback port. Each test calls StartServer with a
 * DownloadService, or a subclass that overrides one reply. StartServer gives the server that
 * service and points the shared AuthenticationService.DownloadAPI at the port. Every call the
 * AuthenticationService singleton makes then reaches this test's server. Dispose signs out, stops
 * the server and deletes the temporary folder, so the next test starts signed out against a new
 * server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Services.Protocols;
using MediaManager;
using Valletra.Venue;
using Valletra.Venue.CNDownloadAPI;
using VenueServer;
using Xunit;

namespace RNow.Tests
{
    /// <summary>
    /// xUnit never runs test classes in one collection in parallel, and this class shares the
    /// AuthenticationService and ContentManager statics with LibraryTests and MediaServiceTests.
    /// </summary>
    [Collection("MediaService")]
    public class DownloadApiTests : IDisposable
    {
        // Test-only: a store whose purchases are paid, granting a 48-hour rental of title 77.
        class PaidDownloads : DownloadService
        {
            /// <summary>
            /// The client's purchase call arrives here; the pass id from AddGrant is returned so
            /// the test can queue that pass.
            /// </summary>
            public override PurchaseResponse doPurchaseSavedbilling(string user, int skuId)
            {
                return new PurchaseResponse { PassID = AddGrant(user, skuId, 77, "Film", true) };
            }
        }

        // Test-only: an empty sign-in reply for "empty", and download statuses recorded as they are
        // handled, the first one slowly.
        class SlowStatuses : DownloadService
        {
            /// <summary>
            /// Server request threads append here under the lock below, while the test thread only
            /// polls Count and compares the list at the end.
            /// </summary>
            public System.Collections.Generic.List<int> Statuses = new System.Collections.Generic.List<int>();
            /// <summary>
            /// This counter is incremented with Interlocked, so exactly one call (the first)
            /// sleeps, even if two updates arrive at once.
            /// </summary>
            int calls;

            public override SignInResponse signIn(string username, string password)
            {
                // A null reply stands for an empty sign-in answer, for which the test expects
                // SignIn to return -1; every other name uses the normal sign-in.
                return username == "empty" ? null : base.signIn(username, password);
            }

            public override StandardResponse updateDownloadStatus(string user, int dqId, int status)
            {
                // The 300 ms delay on the first update means that, if the client sent both updates
                // at once, the second would be recorded first and the ordering assertion would
                // fail.
                if (Interlocked.Increment(ref calls) == 1)
                    Thread.Sleep(300);
                lock (Statuses)
                    Statuses.Add(status);
                return base.updateDownloadStatus(user, dqId, status);
            }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own server and its own
        /// GUID-named temporary folder.
        /// </summary>
        readonly VenueServer.VenueServer server = new VenueServer.VenueServer();
        readonly string dir = Path.Combine(Path.GetTempPath(), "downloadapi-" + Guid.NewGuid().ToString("N"));
        readonly AuthenticationService auth = AuthenticationService.Instance;

        internal static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port; the listener is stopped again
            // so the caller can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Starts the stand-in server on a free port with this download service and points the client at it.
        internal static void StartServer(VenueServer.VenueServer server, string dir, DownloadService download)
        {
            int port = FreePort();
            // The server is started on dir, and the tests place the files to download in its media
            // subfolder (t77.wmv here, t88.wmv in LibraryTests).
            Directory.CreateDirectory(Path.Combine(dir, "media"));
            server.Download = download;
            server.Start(port, dir);
            // DownloadAPI is static, so this redirects every later API call in the process to this
            // port until another test changes it.
            AuthenticationService.DownloadAPI.Url = string.Format("http://127.0.0.1:{0}/api/DownloadAPI.asmx", port);
        }

        public void Dispose()
        {
            // Signing out first leaves the shared AuthenticationService signed out for the next
            // test.
            auth.SignOut();
            server.Stop();
            // An IOException while deleting is swallowed, so a file still held open leaves the
            // folder behind rather than failing the test.
            try
            {
                Directory.Delete(dir, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void SignInAcceptsOnlyAccountsMadeThroughCreateAccount()
        {
            StartServer(server, dir, new DownloadService());
            bool? changed = null;
            // The handler keeps only the last NewValue, so each assertion below sees the most
            // recent change.
            auth.IsSignedInChanged += (o, e) => changed = e.NewValue;

            // No account exists yet, so sign-in fails, and a polling call made while signed out is
            // expected to throw SoapException.
            Assert.NotEqual(0, auth.SignIn("ann", "pw"));
            Assert.False(auth.IsSignedIn);
            Assert.ThrowsAny<SoapException>(() => AuthenticationService.DownloadAPI.pollForDownloads());

            // CreateAccount returning 0 also signs the user in, which raises IsSignedInChanged
            // with true.
            Assert.Equal(0, auth.CreateAccount("ann", "pw", "", "", "F", "", "ann@example.org"));
            Assert.True(changed);
            auth.SignOut();
            Assert.False(changed);
            Assert.NotEqual(0, auth.SignIn("ann", "wrong"));
            Assert.Equal(0, auth.SignIn("ann", "pw"));
            Assert.True(auth.IsSignedIn);
            Assert.Empty(AuthenticationService.DownloadAPI.pollForDownloads().ContentItems);
        }

        [Fact]
        public void EmptySignInReplyFailsAndDownloadStatusesReachTheServerInOrder()
        {
            SlowStatuses download = new SlowStatuses();
            StartServer(server, dir, download);
            // The SlowStatuses override makes sign-in as "empty" return null, and the client
            // reports that as -1.
            Assert.Equal(-1, auth.SignIn("empty", "pw"));
            Assert.False(auth.IsSignedIn);

            Assert.Equal(0, auth.CreateAccount("dee", "pw", "", "", "F", "", "dee@example.org"));
            // Client and server share this process's pool: enough threads that neither waits for the other.
            ThreadPool.SetMinThreads(8, 8);
            // Both updates use download queue id 9; the loop below polls for up to 50 × 100 ms = 5
            // s until both are recorded.
            AuthenticationService.UpdateStatusToServer(9, DownloadUpdateStatus.WatchAndDownload);
            AuthenticationService.UpdateStatusToServer(9, DownloadUpdateStatus.DownloadFinished);
            for (int i = 0; i < 50 && download.Statuses.Count < 2; i++)
                Thread.Sleep(100);
            Assert.Equal(new[] { (int)DownloadUpdateStatus.WatchAndDownload, (int)DownloadUpdateStatus.DownloadFinished }, download.Statuses);
        }

        [Fact]
        public void PurchaseAnswersUnpaidAndStartsNoDownload()
        {
            StartServer(server, dir, new DownloadService());
            Assert.Equal(0, auth.CreateAccount("bob", "pw", "", "", "M", "", "bob@example.org"));

            BillingInfo billing;
            // With no saved billing details, GetBillingInfo returns 2 and leaves billing null.
            Assert.Equal(2, auth.GetBillingInfo(out billing));
            Assert.Null(billing);
            Assert.NotEqual(0, auth.SetUserBillingInfo("4111111111111111", "0130", "Bob", "1 Road", "", "Town", "CA", "USA", "90000", "bob@example.org"));
            // The base DownloadService does not mark a purchase as paid, so the purchase, queueing
            // its pass, the poll and the rental list all come back failed or empty.
            PurchaseResponse purchase = AuthenticationService.DownloadAPI.doPurchaseSavedbilling(5, "", "no");
            Assert.NotEqual(0, purchase.ResponseCode);
            Assert.NotEqual(0, AuthenticationService.DownloadAPI.queueDownload(purchase.PassID).ResponseCode);
            Assert.Empty(AuthenticationService.DownloadAPI.pollForDownloads().ContentItems);
            Assert.Equal(0, AuthenticationService.DownloadAPI.getMyVideos(1, 25, StreamAPIPurchaseType.PurchaseRental, TitleTypeFilter.All, WatchStatus.New).TotalItems);
        }

        [Fact]
        public void PolledPaidRentalIsStoredInTheLibraryAndDownloaded()
        {
            StartServer(server, dir, new PaidDownloads());
            // The bytes run 0..255 repeatedly, so a missing or reordered chunk shows up in the
            // final byte comparison.
            byte[] media = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "media", "t77.wmv"), media);
            // ContentManager keeps its library paths in statics; they are pointed into this test's
            // folder before LoadAllMedia reads or creates the library there.
            ContentManager.MediaLoc = Path.Combine(dir, "library");
            ContentManager.ContentLocation = Path.Combine(dir, "content.xml");
            ContentManager.PassLocation = Path.Combine(dir, "pass.xml");
            ContentManager.MetadataLocation = Path.Combine(dir, "metadata");
            ContentManager.BoxartLocation = Path.Combine(dir, "res");
            ContentManager.LoadAllMedia();
            Assert.Equal(0, auth.CreateAccount("cy", "pw", "", "", "F", "", "cy@example.org"));

            // PaidDownloads grants title 77 as a rental, so the pass can be queued and is returned
            // by the next poll.
            int passId = AuthenticationService.DownloadAPI.doPurchaseSavedbilling(5, "", "no").PassID;
            Assert.Equal(0, AuthenticationService.DownloadAPI.queueDownload(passId).ResponseCode);
            contentitem[] items = AuthenticationService.DownloadAPI.pollForDownloads().ContentItems;
            auth.StartDownload(items, false);

            Content content = ContentManager.GetContentByTitleId(77).Single();
            Assert.Equal(passId, content.PassID);
            Assert.Equal(EPurchaseType.Rent, content.PurchaseType);
            // StartDownload must keep the queue id (dqid) from the polled item against the stored
            // content.
            Assert.Equal(items[0].pass.sku.dqid, MediaService.Instance.GetDownloadQueueId(content.ContentID));
            string file = Path.Combine(content.FilePath, content.FileName);
            // The download runs in the background; the loop waits up to 100 × 100 ms for the file
            // to reach its full length of 100000 bytes.
            for (int i = 0; i < 100 && !(File.Exists(file) && new System.IO.FileInfo(file).Length == media.Length); i++)
                Thread.Sleep(100);
            Assert.Equal(media, File.ReadAllBytes(file));
        }
    }
}
