using System;
using System.IO;
using PelvaNia.Framework;
using Xunit;

namespace RNow.Tests
{
    public class UpdateTests : IDisposable
    {
        readonly VenueServer.VenueServer server = new VenueServer.VenueServer();
        readonly string dir = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));
        readonly string manifestUrl;

        public UpdateTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "update.xml"), "<Update><Version>1.2.0.0</Version><PatchUrl>patch.cmd</PatchUrl></Update>");
            File.WriteAllText(Path.Combine(dir, "patch.cmd"), "echo patched");
            // The port comes from DownloadApiTests.FreePort and is placed into the manifest URL.
            int port = DownloadApiTests.FreePort();
            server.Start(port, dir);
            manifestUrl = string.Format("http://127.0.0.1:{0}/update.xml", port);
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void NewerVersionIsFetchedAndSameVersionIsNot()
        {
            UpdateManager manager = new UpdateManager(manifestUrl, "1.0.0.0", Path.Combine(dir, "Update"));
            // The -1 start value means the final 100 can only come from a progress event.
            int percent = -1;
            manager.OnDownloadProgressChanged += p => percent = p.Percentage;
            Assert.True(manager.NeedUpdate());
            Assert.Equal("1.2.0.0", manager.NewVersion);
            manager.DownloadPatch();
            Assert.Equal(100, percent);
            Assert.Equal("echo patched", File.ReadAllText(manager.PatchLocation));
            Assert.False(new UpdateManager(manifestUrl, "1.2.0.0", dir).NeedUpdate());
        }

        [Fact]
        public void LostServerRaisesTheDownloadError()
        {
            UpdateManager manager = new UpdateManager(manifestUrl, "1.0.0.0", Path.Combine(dir, "Update"));
            ErrorType? error = null;
            manager.OnDownloadError += e => error = e;
            Assert.True(manager.NeedUpdate());
            // The server stops after NeedUpdate has read the manifest, so only the patch download
            // fails.
            server.Stop();
            manager.DownloadPatch();
            Assert.Equal(ErrorType.CommandFailed, error);
            // A failed download must leave no patch file behind.
            Assert.False(File.Exists(manager.PatchLocation));
        }

        [Fact]
        public void AppVersionHasFourParts()
        {
            // The version must have exactly four dot-separated numeric parts, such as 1.2.0.0.
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", CommonUtility.GetAppVersion());
        }
    }
}
