/*
 * Checks three separate behaviours: the thumbnail cleaner removes a file in the Thumbnail folder
 * under Settings.ApplicationDataPath once it is 90 days old but keeps one of 89 days;
 * TextFormatter.WrapInlines puts plain text between two hyperlinks in its own Run; and every
 * MellaLorWrapper query answers false.
 */
using System;
using System.IO;
using SettingsAndPrefs;
using SolneLia;
using Welrano.RCPlugin.Venue;
using Xunit;

namespace RNow.Tests
{
    /// <summary>
    /// Sharing the collection keeps xUnit from running these tests alongside that class, so the
    /// path stays put while the thumbnail test uses it.
    /// </summary>
    [Collection("MediaService")] // LibraryTests moves Settings.ApplicationDataPath
    public class AppTests
    {
        [Fact]
        public void ThumbnailCleanerDeletesFilesOf90DaysAndKeepsNewerOnes()
        {
            string folder = Path.Combine(Settings.ApplicationDataPath, "Thumbnail");
            Directory.CreateDirectory(folder);
            string old = Path.Combine(folder, Guid.NewGuid() + ".jpg");
            string recent = Path.Combine(folder, Guid.NewGuid() + ".jpg");
            File.WriteAllText(old, "");
            File.WriteAllText(recent, "");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-90));
            File.SetLastWriteTime(recent, DateTime.Now.AddDays(-89));

            new ThumbnailCleaner().Clean();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            File.Delete(recent);
        }

        [Fact]
        public void MessageTextBetweenTwoLinksBecomesItsOwnRun()
        {
            string a = "<Hyperlink NavigateUri='a'>x</Hyperlink>", b = "<Hyperlink NavigateUri='b'>y</Hyperlink>";
            // The Run carries xml:space='preserve' so that the spaces around ' or ' survive.
            Assert.Equal(a + "<Run xml:space='preserve'> or </Run>" + b, TextFormatter.WrapInlines(a + " or " + b));
        }

        [Fact]
        public void LicensingWrapperRefusesEverything()
        {
            Assert.False(MellaLorWrapper.W_IsActivated("RNow", "Player"));
            Assert.False(MellaLorWrapper.W_IsRegistered("RNow"));
            Assert.False(MellaLorWrapper.W_IsTrailVersionCanRun("Player", IntPtr.Zero));
            Assert.False(MellaLorWrapper.W_LaunchProductPermission("RNow", "ENU"));
            Assert.False(MellaLorWrapper.W_IsFeatureEnabled("Download"));
            Assert.False(MellaLorWrapper.W_InvokeUpdate("RNow", "ENU", true));
        }
    }
}
