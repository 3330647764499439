using System.Configuration;

namespace SolneLia.Properties
{
    /// <summary>
    /// The program's user settings (plug-ins read them through ReadOnlySettings).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AcceptedEULA
        {
            get { return (bool)this["AcceptedEULA"]; }
            set { this["AcceptedEULA"] = value; }
        }

        /// <summary>The task shown at start; the store task until another tab is used.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("C4ABD52B-DF87-46d4-823F-3CC79D56DBC1")]
        public string LastActiveTaskID
        {
            get { return (string)this["LastActiveTaskID"]; }
            set { this["LastActiveTaskID"] = value; }
        }

        /// <summary>All zero (length 0) until the main window has been closed once.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<WINDOWPLACEMENT />")]
        public PersistWindowSettings_AppSettings.WINDOWPLACEMENT WindowPlacement
        {
            get { return (PersistWindowSettings_AppSettings.WINDOWPLACEMENT)this["WindowPlacement"]; }
            set { this["WindowPlacement"] = value; }
        }
    }
}
