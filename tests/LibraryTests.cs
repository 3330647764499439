/*
 * Tests the library model (VideoListCache and Videos), device sync and the burn-drive space check
 * against a VenueServer started per test. The constructor starts the server with the Grants
 * service and points ApplicationDataPath at the test folder. Dispose signs out, stops the server,
 * resets the path and deletes the folder. Pump runs the current thread's Dispatcher until a
 * condition holds, so that work the library model queues to the dispatcher actually runs on the
 * test thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using MediaManager;
using Valletra.Venue;
using VenueServer;
using Welrano.RCPlugin.Venue;
using Xunit;

namespace RNow.Tests
{
    // The library model (Videos, VideoListCache) against the stand-in server. MMTaskUI and the
    // converters are WPF (PresentationFramework), which Mono lacks: they are built, not run.
    [Collection("MediaService")]
    public class LibraryTests : IDisposable
    {
        // Test-only: grants passes straight away (the stand-in's purchases are never paid).
        class Grants : DownloadService
        {
            public int Grant(string user, int titleId, string name, bool rent)
            {
                // Every grant uses sku id 5; the last argument chooses a rental or a purchase.
                return AddGrant(user, 5, titleId, name, rent);
            }
        }

        readonly VenueServer.VenueServer server = new VenueServer.VenueServer();
        readonly Grants grants = new Grants();
        readonly string dir = Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"));
        readonly AuthenticationService auth = AuthenticationService.Instance;

        public LibraryTests()
        {
            // The server and folder setup from DownloadApiTests is reused, with this class's
            // Grants service.
            DownloadApiTests.StartServer(server, dir, grants);
            SettingsAndPrefs.Settings.ApplicationDataPath = dir;
        }

        public void Dispose()
        {
            auth.SignOut();
            server.Stop();
            // Resetting the path keeps later tests from writing into the deleted folder.
            SettingsAndPrefs.Settings.ApplicationDataPath = null;
            try
            {
                Directory.Delete(dir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Each round queues a Background-priority callback that ends a nested frame, then pushes
        /// that frame. PushFrame therefore returns once the dispatcher reaches that callback after
        /// its other queued work. The loop waits up to 300 rounds of about 100 ms before asserting
        /// the condition.
        /// </summary>
        internal static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(o => { frame.Continue = false; return null; }), null);
                try
                {
                    Dispatcher.PushFrame(frame);
                }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException.Message.Contains("PresentationCore"))
                {
                    // Mono has no WPF: the thumbnail check (BitmapDecoder) after a list update fails.
                }
                // The pause gives background threads time to post further work before the next
                // round.
                Thread.Sleep(100);
            }
            Assert.True(done());
        }

        [Fact]
        public void MyVideosArePagedThenKnownTitlesStopARefreshAndMissingOnesAreRemovedButNotOnAFailedPage()
        {
            Assert.Equal(0, auth.CreateAccount("pager", "pw", "", "", "F", "", "pager@example.org"));
            // There are 30 titles, 100..129, and the even-numbered ones are rentals.
            for (int i = 0; i < 30; i++)
                grants.Grant("pager", 100 + i, "T" + i, i % 2 == 0);
            List<int> pages = new List<int>();
            int removed = -1;
            AutoResetEvent end = new AutoResetEvent(false);
            VideoListCache cache = new VideoListCache();
            // ListChanged receives either an added array or, with added null, the removed array;
            // page sizes and the removed count are recorded.
            cache.ListChanged = (added, gone) => { if (added != null) pages.Add(added.Length); else removed = gone.Length; };
            cache.VideoListUpdateEnd += (o, e) => end.Set();

            cache.StartRefreshVideoList();
            Assert.True(end.WaitOne(10000));
            // Thirty titles come in pages of at most 25, giving 25 then 5, and the first refresh
            // removes nothing.
            Assert.Equal(new[] { 25, 5 }, pages);
            Assert.Equal(0, removed);

            pages.Clear();
            grants.Grant("pager", 150, "New", false);
            cache.StartRefreshVideoList();
            Assert.True(end.WaitOne(10000));
            // After one new grant, the refresh stops at the first title it already holds: one page
            // of one item, and UpdateCount is 1.
            Assert.Equal(new[] { 1 }, pages);
            Assert.Equal(1, cache.UpdateCount);

            auth.SignOut();
            Assert.Equal(0, auth.CreateAccount("other", "pw", "", "", "F", "", "other@example.org"));
            grants.Grant("other", 200, "Other", false);
            pages.Clear();
            cache.StartRefreshVideoList();
            Assert.True(end.WaitOne(10000));
            // After switching user, the other user's one title is added and all 31 of pager's (30
            // plus the new one) are removed.
            Assert.Equal(new[] { 1 }, pages);
            Assert.Equal(31, removed);

            // With the server stopped, the page request fails, and removed staying at -1 shows
            // that a failed refresh removes nothing.
            server.Stop();
            removed = -1;
            cache.StartRefreshVideoList();
            Assert.True(end.WaitOne(10000));
            Assert.Equal(-1, removed);
        }

        [Fact]
        public void CloudRentalDownloadsBecomesPlayableStartsItsClockAtFirstPlayAndIsDeleted()
        {
            Assert.Equal(0, auth.CreateAccount("lib", "pw", "", "", "F", "", "lib@example.org"));
            // Only title 88 has a media file to download; title 89 stays remote.
            File.WriteAllBytes(Path.Combine(dir, "media", "t88.wmv"), new byte[50000]);
            // The name is stored with an XML entity, and the assertion below expects the video to
            // show it decoded once.
            int rental = grants.Grant("lib", 88, "Night &amp; Day", true);
            grants.Grant("lib", 89, "Bought", false);
            ContentManager.MediaLoc = Path.Combine(dir, "library");
            ContentManager.ContentLocation = Path.Combine(dir, "content.xml");
            ContentManager.PassLocation = Path.Combine(dir, "pass.xml");
            ContentManager.MetadataLocation = Path.Combine(dir, "metadata");
            ContentManager.BoxartLocation = Path.Combine(dir, "res");
            ContentManager.LoadAllMedia();

            Videos videos = new Videos();
            videos.Init();
            Pump(() => videos.Count == 2);
            Video video = videos.Single(v => v.PassID == rental);
            Assert.Equal("Night & Day", video.TitleName);
            // A rental shows its 48-hour viewing time; a purchase has no limit (int.MaxValue).
            Assert.Equal(48, video.ViewingTime);
            Assert.Equal(int.MaxValue, videos.Single(v => v.PassID != rental).ViewingTime);
            Assert.False(video.IsLocal);

            videos.Download(video);
            Pump(() => video.Status == EStatus.Complete);
            Assert.True(video.IsPlayable);
            // A rental's expiry is open (DateTime.MaxValue) until it is first played.
            Assert.Equal(DateTime.MaxValue, video.ExpireTime);

            MediaService.Instance.SaveFirstPlay(video.Premium.ProviderMovieID);
            Pump(() => video.ExpireTime != DateTime.MaxValue);
            // After the first play, the expiry becomes 48 hours from that moment; the small window
            // allows for the time spent pumping.
            Assert.InRange(video.ExpireTime, DateTime.Now.AddHours(47.9), DateTime.Now.AddHours(48));

            string file = video.Premium.FileName;
            videos.Delete(video);
            Assert.Equal(EStatus.NotOnThisLaptop, video.Status);
            Assert.False(File.Exists(file));
            videos.Uninit();
        }

        [Fact]
        public void ArrivingPlayerGetsEachPortableFileOnThisPcInTurnAndAnErrorPutsTheRowBack()
        {
            string device = Path.Combine(dir, "device");
            Directory.CreateDirectory(device);
            // The sync code copies files into the folder named by RN_DEVICE_FOLDER, and the test
            // checks that folder for the copies.
            Environment.SetEnvironmentVariable("RN_DEVICE_FOLDER", device);
            Videos videos = new Videos();
            for (int i = 0; i < 3; i++)
            {
                string file = Path.Combine(dir, "p" + i + ".wmv");
                // Each file has a different size (300000 + i), so p0's copy can be checked by its
                // length.
                File.WriteAllBytes(file, new byte[300000 + i]);
                // Video 1 is still queued rather than complete, so sync must skip it and never
                // copy p1.
                videos.Add(new Video { PassID = i, Portable = new VideoFile { FileName = file, DownloadStatus = i == 1 ? EDownloadStatus.Queued : EDownloadStatus.Complete } });
            }
            // post sends a message numbered 0x0400 (WM_USER) plus an offset through
            // DeviceManager.WndProc and returns the video being synced after it is handled.
            Func<int, int, Video> post = (msg, value) => { bool handled = false; DeviceManager.WndProc(IntPtr.Zero, 0x0400 + msg, IntPtr.Zero, (IntPtr)value, ref handled); return SyncService.CurrentSyncVideo; };
            // Listen is private and static, so it is invoked by reflection to attach the sync
            // service to this list.
            typeof(SyncService).GetMethod("Listen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { videos });
            try
            {
                // Message 100 with DEVICE_ARRIVED makes the first portable-complete video the
                // current sync video.
                Assert.Same(videos[0], post(100, (int)EPortableDeviceEvent.DEVICE_ARRIVED));
                Assert.Equal(EStatus.ContactingPlayer, videos[0].Status);
                Pump(() => DeviceManager.GetSyncProgress() == 100 && File.Exists(Path.Combine(device, "p0.wmv")));
                // Message 101 reports progress, which moves the row to DownloadingContent at 100
                // %.
                post(101, 0);
                Assert.Equal(EStatus.DownloadingContent, videos[0].Status);
                Assert.Equal(100, videos[0].Percent);

                // Finishing p0 marks it SyncComplete and moves on to videos[2], skipping the
                // queued videos[1].
                Assert.Same(videos[2], post(102, (int)ESynchError.SYNCH_ERR_SYNCH_COMPLETE));
                Assert.Equal(EStatus.SyncComplete, videos[0].Status);
                Assert.Equal(300000, new FileInfo(Path.Combine(device, "p0.wmv")).Length);
                // An out-of-space error ends the sync with no current video and puts videos[2]
                // back to PortableComplete.
                Assert.Null(post(102, (int)ESynchError.SYNCH_ERR_NOT_ENOUGH_SPACE));
                Assert.Equal(EStatus.PortableComplete, videos[2].Status);
                Assert.False(File.Exists(Path.Combine(device, "p1.wmv")));
            }
            finally
            {
                // Stopping in finally keeps the sync service from outliving a failed assertion.
                SyncService.Stop();
                Environment.SetEnvironmentVariable("RN_DEVICE_FOLDER", null);
            }
        }

        [Fact]
        public void BurnLocationOnADriveNotPresentHasNoRoom()
        {
            // The burn location is set to a drive letter that is expected not to exist, so the
            // space check must report no room.
            SettingsAndPrefs.RegTool.SetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, SettingsAndPrefs.Settings.RegistryKeyPath, "BurnRightHDlocation", @"Q:\", Microsoft.Win32.RegistryValueKind.String);
            try
            {
                float required = 1;
                Assert.False(ValsavanDriveInfoManager.CheckDiskSpace(ref required));
            }
            finally
            {
                // The registry value is emptied afterwards so that the setting does not carry over
                // to later runs.
                SettingsAndPrefs.RegTool.SetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, SettingsAndPrefs.Settings.RegistryKeyPath, "BurnRightHDlocation", "", Microsoft.Win32.RegistryValueKind.String);
            }
        }
    }
}
