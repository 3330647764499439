/*
 * Checks the settings layer against the shared current-user registry key and the preferences file.
 * A preferences save must raise the show-only-rental event and write the registry value, and a
 * fresh Restore must read the saved values back. MediaManagerSettings must reach the registry only
 * on Save, and RegTool must cope with missing values. Tests that change shared values put them
 * back afterwards.
 */
using System;
using System.IO;
using Microsoft.Win32;
using SettingsAndPrefs;
using Xunit;

namespace RNow.Tests
{
    [Collection("MediaService")] // LibraryTests moves Settings.ApplicationDataPath
    public class SettingsTests
    {
        [Fact]
        public void PreferencesSaveReachesTheLibraryRegistryValueAndRestores()
        {
            bool? raised = null;
            // The handler stores the flag it receives. Null then means the event never fired,
            // which tells it apart from firing with false.
            Settings.Registry.ChangedShowOnlyRentalDelegate handler = delegate(bool on) { raised = on; };
            Settings.Registry.ChangedShowOnlyRental += handler;
            try
            {
                Preferences preferences = Preferences.CurrentPreferences;
                preferences.DownloadMode = EnumDownloadMode.Immediate;
                preferences.ShowOnlyRental = true;
                preferences.Save();

                // Assert.True on a bool? passes only for true, so a missing event (null) fails
                // here too.
                Assert.True(raised);
                Assert.Equal(1, Settings.Registry.ShowOnlyRental);
                // A new instance that calls Restore checks what was persisted, not the in-memory
                // CurrentPreferences singleton.
                Preferences reread = new Preferences();
                reread.Restore();
                Assert.Equal(EnumDownloadMode.Immediate, reread.DownloadMode);
                Assert.True(reread.ShowOnlyRental);
            }
            finally
            {
                // Unsubscribe first, so the static event keeps no delegate from this test once the
                // test ends.
                Settings.Registry.ChangedShowOnlyRental -= handler;
                Preferences.CurrentPreferences.ShowOnlyRental = false;
                // Ask is also what CorruptPreferencesFileKeepsDefaults expects from a fresh
                // Preferences.
                Preferences.CurrentPreferences.DownloadMode = EnumDownloadMode.Ask;
                Preferences.CurrentPreferences.Save();
            }
        }

        [Fact]
        public void CorruptPreferencesFileKeepsDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Preferences.FilePath));
            // Unclosed elements make the XML unparsable. Restore must not throw, and DownloadMode
            // must keep its default.
            File.WriteAllText(Preferences.FilePath, "<Preferences><DownloadMode>");
            Preferences preferences = new Preferences();
            preferences.Restore();
            Assert.Equal(EnumDownloadMode.Ask, preferences.DownloadMode);
            File.Delete(Preferences.FilePath);
        }

        [Fact]
        public void MediaManagerSettingsPersistOnlyOnSave()
        {
            string key = Settings.RegistryKeyPath + @"\MediaManager";
            bool original = MediaManagerSettings.DeleteExpiredRentals;
            MediaManagerSettings.DeleteExpiredRentals = !original;
            // Before Save the registry still holds the old value. If original is true, the value
            // read is still 1 even though the property is now false.
            Assert.Equal(original ? 1 : 0, Convert.ToInt32(RegTool.GetRegistryValue(RegistryHive.CurrentUser, key, "DeleteExpiredRentals")));
            MediaManagerSettings.Save();
            // After Save the flipped value is stored, so with original true the value read is 0.
            Assert.Equal(original ? 0 : 1, Convert.ToInt32(RegTool.GetRegistryValue(RegistryHive.CurrentUser, key, "DeleteExpiredRentals")));
            MediaManagerSettings.DeleteExpiredRentals = original;
            MediaManagerSettings.Save();
        }

        [Fact]
        public void RegToolMissingValueWithNullDefaultAndDeleteOfMissingValue()
        {
            string key = Settings.RegistryKeyPath + @"\RegToolTest";
            // A missing value with a null default comes back as "", not null.
            Assert.Equal("", RegTool.GetStringValue(RegistryHive.CurrentUser, key, "Missing", null));
            // Deleting a value that does not exist must not throw; the test passes only if no
            // exception escapes.
            RegTool.DeleteRegistryValue(RegistryHive.CurrentUser, key, "Missing");
        }
    }
}
