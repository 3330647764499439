using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace SettingsAndPrefs
{
    /// <summary>
    /// Program-wide settings: folders, language, build and the values kept in the registry.
    /// </summary>
    public static class Settings
    {
        /// <summary>Registry key under HKEY_CURRENT_USER that holds the program's values.</summary>
        public const string RegistryKeyPath = @"Software\RNow";

        /// <summary>Space in GB that one disc needs.</summary>
        public const float RequiredSpaceFor1Disc = 4.7f;

        private static string s_applicationDataPath;

        /// <summary>The program's data folder (RNow under the user's application data).</summary>
        public static string ApplicationDataPath
        {
            get
            {
                if (s_applicationDataPath == null)
                    s_applicationDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RNow");
                return s_applicationDataPath;
            }
            set { s_applicationDataPath = value; }
        }

        /// <summary>Data folder of the older program whose library is imported once.</summary>
        public static string JALLATRAApplicationDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JALLATRA"); }
        }

        /// <summary>Three-letter language code of the user interface.</summary>
        public static string Language
        {
            get { return RegTool.GetStringValue(RegistryHive.CurrentUser, RegistryKeyPath, "Language", "ENU"); }
        }

        /// <summary>File version of the program.</summary>
        public static string BuildVersion
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion ?? assembly.GetName().Version.ToString();
            }
        }

        /// <summary>Full path of the program's executable.</summary>
        public static string InstallPath
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return assembly.Location;
            }
        }

        public static bool IsChromeless { get; set; }

        /// <summary>
        /// Values kept in the registry; a missing value is written with its default on first read.
        /// </summary>
        public static class Registry
        {
            public delegate void ChangedShowOnlyRentalDelegate(bool showOnlyRental);

            /// <summary>Raised when ShowOnlyRental is set.</summary>
            public static event ChangedShowOnlyRentalDelegate ChangedShowOnlyRental;

            private static string GetString(string name, string defaultValue)
            {
                return RegTool.GetStringValue(RegistryHive.CurrentUser, RegistryKeyPath, name, defaultValue) ?? defaultValue;
            }

            private static void SetString(string name, string value)
            {
                RegTool.SetRegistryValue(RegistryHive.CurrentUser, RegistryKeyPath, name, value ?? String.Empty, RegistryValueKind.String);
            }

            private static int GetInt(string name, int defaultValue)
            {
                try
                {
                    return Convert.ToInt32(RegTool.GetRegistryValue(RegistryHive.CurrentUser, RegistryKeyPath, name, defaultValue));
                }
                catch (FormatException)
                {
                    return defaultValue;
                }
            }

            private static void SetInt(string name, int value)
            {
                RegTool.SetRegistryValue(RegistryHive.CurrentUser, RegistryKeyPath, name, value, RegistryValueKind.DWord);
            }

            /// <summary>Partner code; names Brand\&lt;TLA&gt;.png and ends the version text.</summary>
            public static string TLA { get { return GetString("TLA", "RNW"); } }

            /// <summary>Time of the last logo update, MM-dd-yyyy.</summary>
            public static string LogosUpdateTime
            {
                get { return GetString("LogosUpdateTime", "01-01-2000"); }
                set { SetString("LogosUpdateTime", value); }
            }

            /// <summary>Date of the last box art clean-up, MM-dd-yyyy; empty before the first.</summary>
            public static string BoxartUpdateDate
            {
                get { return GetString("BoxartUpdateDate", String.Empty); }
                set { SetString("BoxartUpdateDate", value); }
            }

            public static string LastRemindDate
            {
                get { return GetString("LastRemindDate", String.Empty); }
                set { SetString("LastRemindDate", value); }
            }

            /// <summary>Overrides the logo manifest URL when not empty.</summary>
            public static string TestLogoUpdateUrl { get { return GetString("TestLogoUpdateUrl", String.Empty); } }

            /// <summary>Overrides the update manifest URL when not empty.</summary>
            public static string TestCustomUpdateUrl { get { return GetString("TestCustomUpdateUrl", String.Empty); } }

            public static string ErrorLogFile
            {
                get { return GetString("ErrorLogFile", Path.Combine(Path.Combine(ApplicationDataPath, "Log"), "error.log")); }
            }

            public static string BurnRightHDlocation { get { return GetString("BurnRightHDlocation", String.Empty); } }

            public static string HardDriveSpaceAllocated { get { return GetString("HardDriveSpaceAllocated", String.Empty); } }

            /// <summary>1: updates install without asking.</summary>
            public static int SilentUpdate { get { return GetInt("SilentUpdate", 0); } }

            /// <summary>1: the program's own update check is off.</summary>
            public static int DisableCustomUpdate
            {
                get { return GetInt("DisableCustomUpdate", 0); }
                set { SetInt("DisableCustomUpdate", value); }
            }

            public static int EnableErrorLog { get { return GetInt("EnableErrorLog", 0); } }

            /// <summary>1: the library shows rentals only.</summary>
            public static int ShowOnlyRental
            {
                get { return GetInt("ShowOnlyRental", 0); }
                set
                {
                    SetInt("ShowOnlyRental", value);
                    ChangedShowOnlyRentalDelegate handler = ChangedShowOnlyRental;
                    if (handler != null)
                        handler(value == 1);
                }
            }

            public static bool IsTouchSmart { get { return GetInt("IsTouchSmart", 0) == 1; } }
        }
    }
}
