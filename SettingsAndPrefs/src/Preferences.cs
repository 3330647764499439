/*
 * Holds the user's download preferences: DownloadMode is stored in an XML file under the data
 * folder, and ShowOnlyRental is mirrored in a registry value through Settings.Registry.
 * CurrentPreferences creates one shared instance and restores it on first access. Restore resets
 * both values to their defaults before reading, and Save writes the file and then the registry
 * value.
 */
using System;
using System.IO;
using System.Xml;

namespace SettingsAndPrefs
{
    /// <summary>When a purchased title is downloaded; the settings dialog's list follows this order.</summary>
    public enum EnumDownloadMode
    {
        Always = 0,
        Ask = 1,
        Immediate = 2
    }

    /// <summary>
    /// The user's preferences, kept in SettingsAndPrefs\ClientPreferences.config under the data folder.
    /// </summary>
    public class Preferences
    {
        private static Preferences s_current;

        public static Preferences CurrentPreferences
        {
            get
            {
                if (s_current == null)
                {
                    // s_current is assigned only after Restore returns, so if Restore throws, the
                    // next access builds and restores a fresh instance.
                    Preferences preferences = new Preferences();
                    preferences.Restore();
                    s_current = preferences;
                }
                return s_current;
            }
        }

        public static string FilePath
        {
            get { return Path.Combine(Path.Combine(Settings.ApplicationDataPath, "SettingsAndPrefs"), "ClientPreferences.config"); }
        }

        public EnumDownloadMode DownloadMode { get; set; }

        public bool ShowOnlyRental { get; set; }

        public Preferences()
        {
            DownloadMode = EnumDownloadMode.Ask;
        }

        /// <summary>Reloads the saved values; missing or unreadable ones keep their defaults.</summary>
        public void Restore()
        {
            // Resetting first means a second Restore discards in-memory changes even when the file
            // is missing.
            DownloadMode = EnumDownloadMode.Ask;
            // Only a stored 1 means true; any other value gives false.
            ShowOnlyRental = Settings.Registry.ShowOnlyRental == 1;
            if (!File.Exists(FilePath))
                return;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FilePath);
                XmlNode mode = doc.SelectSingleNode("Preferences/DownloadMode");
                // IsDefined with a string matches exact, case-sensitive names. "Immediate" is
                // accepted, but "immediate" or "2" leave the mode at Ask.
                if (mode != null && Enum.IsDefined(typeof(EnumDownloadMode), mode.InnerText))
                    DownloadMode = (EnumDownloadMode)Enum.Parse(typeof(EnumDownloadMode), mode.InnerText);
            }
            catch (XmlException e)
            {
                Framework.UTrace.TraceOut.Error(e);
            }
        }

        /// <summary>Writes the file; ShowOnlyRental goes to the registry value the library listens to.</summary>
        public void Save()
        {
            // Creating the folder first keeps doc.Save from failing when no preferences have been
            // saved yet.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Preferences");
            doc.AppendChild(root);
            // The mode is written as its name, which is the form that Restore's IsDefined check
            // accepts.
            root.AppendChild(doc.CreateElement("DownloadMode")).InnerText = DownloadMode.ToString();
            doc.Save(FilePath);
            Settings.Registry.ShowOnlyRental = ShowOnlyRental ? 1 : 0;
        }
    }
}
