/*
 * Drives the tray icon through its private menu items. It checks that the two toggles flip
 * MediaManagerSettings and switch their captions between resource strings. It also checks that
 * resuming a download of a title already complete on disk queues a finish message. The second test
 * points the static ContentManager locations at a temp library and fills MediaService.Instance, so
 * this class shares the MediaService collection with other tests that touch that state. Settings
 * changed here are put back by clicking again or in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MediaManager;
using SettingsAndPrefs;
using Xunit;

namespace RNow.Tests
{
    [Collection("MediaService")]
    public class TrayIconTests
    {
        // The menu items and the message queue are private fields; the tray has no other way in.
        static T Field<T>(TrayIcon.TrayIcon t, string name)
        {
            // If the field name changes, GetField returns null and GetValue throws, so a rename
            // fails the test at once.
            return (T)typeof(TrayIcon.TrayIcon).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t);
        }

        static string Res(string key)
        {
            // Expected captions come from the tray's own resources, so the assertions follow
            // whatever localized text the component uses.
            return new ComponentResourceManager(typeof(TrayIcon.TrayIcon)).GetString(key);
        }

        [Fact]
        public void MenuTogglesFlipTheirSettingAndText()
        {
            // The starting values are kept so each assertion can work in either initial state.
            bool resume = MediaManagerSettings.AutoResumeDownload, notify = MediaManagerSettings.NotifyEnabled;
            using (TrayIcon.TrayIcon t = new TrayIcon.TrayIcon())
            {
                Field<MenuItem>(t, "autoResumeDownload").PerformClick();
                Field<MenuItem>(t, "notification").PerformClick();
                Assert.Equal(!resume, MediaManagerSettings.AutoResumeDownload);
                Assert.Equal(!notify, MediaManagerSettings.NotifyEnabled);
                // After one click each item offers the opposite action. With resume true at the
                // start, the setting is now false and the caption should be
                // ENABLE_AUTO_RESUME_DOWNLOAD.
                Assert.Equal(Res(resume ? "ENABLE_AUTO_RESUME_DOWNLOAD" : "DISABLE_AUTO_RESUME_DOWNLOAD"), Field<MenuItem>(t, "autoResumeDownload").Text);
                Assert.Equal(Res(notify ? "ENABLE_NOTIFICATION" : "DISABLE_NOTIFICATION"), Field<MenuItem>(t, "notification").Text);
                // Clicking a second time puts both settings back, which also serves as this test's
                // cleanup.
                Field<MenuItem>(t, "autoResumeDownload").PerformClick();
                Field<MenuItem>(t, "notification").PerformClick();
                Assert.Equal(resume, MediaManagerSettings.AutoResumeDownload);
                Assert.Equal(notify, MediaManagerSettings.NotifyEnabled);
            }
        }

        [Fact]
        public void ResumeReachesMediaServiceAndTheFinishedDownloadIsQueued()
        {
            // A directory named with a fresh GUID keeps parallel or repeated runs from sharing
            // files.
            string dir = Path.Combine(Path.GetTempPath(), "trayicon-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            bool notify = MediaManagerSettings.NotifyEnabled;
            try
            {
                // A library holding one title whose file is already whole on disk.
                ContentManager.MediaLoc = dir;
                ContentManager.ContentLocation = Path.Combine(dir, "content.xml");
                ContentManager.PassLocation = Path.Combine(dir, "pass.xml");
                ContentManager.MetadataLocation = Path.Combine(dir, "metadata");
                ContentManager.BoxartLocation = Path.Combine(dir, "res");
                // Loaded only after every location points into the temp directory, so the library
                // is read from there.
                ContentManager.LoadAllMedia();
                string file = Path.Combine(dir, "t", "t.wmv");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Three bytes match TargetFileSize = 3, so the download counts as already
                // finished.
                File.WriteAllBytes(file, new byte[3]);
                // The same id links the pass's Sku.ContentId to the content's ContentID.
                string id = Guid.NewGuid().ToString();
                Pass p = new Pass();
                // 7 is reused as the content's PassID and TitleID, tying the pass, metadata and
                // content records together.
                p.PassId = 7;
                p.PurchaseType = EPurchaseType.Buy;
                p.Sku = new SkuInfo();
                p.Sku.ContentId = id;
                p.Sku.LicenseUrl = "";
                Metadata m = new Metadata();
                m.TitleId = 7;
                m.TitleName = "Film";
                m.ImageFiles = new List<Metadata.ImgFile>();
                m.TitleRule = new Metadata.TitleRules();
                Content c = new Content();
                c.ContentID = id;
                c.FileName = "t.wmv";
                c.PassID = 7;
                c.TitleID = 7;
                c.DLInfo = new Content.DownloadInfo();
                // A file URI of the local copy keeps the download off the network.
                c.DLInfo.Url = new Uri(file).AbsoluteUri;
                c.DLInfo.TargetFileSize = 3;
                MediaService.Instance.InsertPass(p);
                MediaService.Instance.InsertMetadata(m);
                MediaService.Instance.InsertContent(c);
                MediaService.Instance.LoadAllMedia();

                // Notifications must be on, or no finish message would be queued.
                MediaManagerSettings.NotifyEnabled = true;
                using (TrayIcon.TrayIcon t = new TrayIcon.TrayIcon())
                {
                    MenuItem downloading = Field<MenuItem>(t, "downloading");
                    // The caption is set to the resume text before the click, so the item starts
                    // in its resume state.
                    downloading.Text = Res("RESUME_DOWNLOAD");
                    downloading.PerformClick();
                    // Exactly one message is expected: the FINISH_DOWNLOAD text followed by the
                    // title name "Film".
                    Assert.Equal(new[] { Res("FINISH_DOWNLOAD") + "Film" }, Field<Queue<string>>(t, "m_strMsgQueue"));
                    downloading.PerformClick();
                    // After a second click the caption must show the resume text again.
                    Assert.Equal(Res("RESUME_DOWNLOAD"), downloading.Text);
                }
            }
            finally
            {
                MediaManagerSettings.NotifyEnabled = notify;
                Directory.Delete(dir, true);
            }
        }
    }
}
