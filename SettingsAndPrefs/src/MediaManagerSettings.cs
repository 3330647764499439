/*
 * Keeps the media library's settings in a name-to-value cache backed by a MediaManager key under
 * the current user's registry path from Settings. The first Get of a name reads the registry, with
 * the property's default replacing a null result, and caches the value; later reads and every Set
 * touch only the cache. Save writes every cached entry back, so values that were only read,
 * defaults included, are stored too. Booleans are held as 1 or 0 integers. AppGuid differs in that
 * a newly made identifier is written to the registry at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace SettingsAndPrefs
{
    /// <summary>
    /// Settings of the media library and its downloads. Values are read from the registry once,
    /// kept in memory, and written back by Save().
    /// </summary>
    public static class MediaManagerSettings
    {
        private const string KeyPath = Settings.RegistryKeyPath + @"\MediaManager";
        /// <summary>
        /// The dictionary is also the lock object, which keeps Get, Set and Save from interleaving.
        /// </summary>
        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        private static object Get(string name, object defaultValue)
        {
            lock (s_values)
            {
                object value;
                if (!s_values.TryGetValue(name, out value))
                {
                    // The registry is read while the lock is held, so two threads asking for the
                    // same name read it only once.
                    value = RegTool.GetRegistryValue(RegistryHive.CurrentUser, KeyPath, name, defaultValue) ?? defaultValue;
                    s_values[name] = value;
                }
                return value;
            }
        }

        private static void Set(string name, object value)
        {
            lock (s_values)
                s_values[name] = value;
        }

        private static bool GetBool(string name, bool defaultValue)
        {
            // The default is passed as 1 or 0, and any nonzero stored value means true. For
            // example, a missing NotifyEnabled yields 1 and therefore true, while a stored 0
            // yields false.
            return Convert.ToInt32(Get(name, defaultValue ? 1 : 0)) != 0;
        }

        /// <summary>Folder the videos are downloaded to.</summary>
        public static string MediaLoc
        {
            get { return (string)Get("MediaLoc", Path.Combine(Settings.ApplicationDataPath, "Media")); }
            set { Set("MediaLoc", value); }
        }

        /// <summary>Identifies this installation to the licence server.</summary>
        public static string AppGuid
        {
            get
            {
                // An empty string, whether read or the default, marks that no identifier exists
                // yet.
                string guid = (string)Get("AppGuid", String.Empty);
                if (guid.Length == 0)
                {
                    // The "B" format wraps the GUID in braces. Writing it at once and caching it
                    // keeps the same value on later calls without needing Save.
                    guid = Guid.NewGuid().ToString("B");
                    RegTool.SetRegistryValue(RegistryHive.CurrentUser, KeyPath, "AppGuid", guid, RegistryValueKind.String);
                    Set("AppGuid", guid);
                }
                return guid;
            }
        }

        public static bool AutoResumeDownload
        {
            get { return GetBool("AutoResumeDownload", true); }
            set { Set("AutoResumeDownload", value ? 1 : 0); }
        }

        public static bool NotifyEnabled
        {
            get { return GetBool("NotifyEnabled", true); }
            set { Set("NotifyEnabled", value ? 1 : 0); }
        }

        public static bool DeleteExpiredRentals
        {
            get { return GetBool("DeleteExpiredRentals", false); }
            set { Set("DeleteExpiredRentals", value ? 1 : 0); }
        }

        public static bool DownloadPortableFirst
        {
            get { return GetBool("DownloadPortableFirst", false); }
            set { Set("DownloadPortableFirst", value ? 1 : 0); }
        }

        /// <summary>True once the older program's library has been imported.</summary>
        public static bool JALLATRAImported
        {
            get { return GetBool("JALLATRAImported", false); }
            set { Set("JALLATRAImported", value ? 1 : 0); }
        }

        /// <summary>Writes the values held in memory to the registry.</summary>
        public static void Save()
        {
            lock (s_values)
            {
                foreach (KeyValuePair<string, object> pair in s_values)
                {
                    // Integer values, including the 1 and 0 used for booleans, are written as
                    // DWORD. Everything else, such as MediaLoc, is written as a string.
                    RegTool.SetRegistryValue(RegistryHive.CurrentUser, KeyPath, pair.Key, pair.Value,
                        pair.Value is int ? RegistryValueKind.DWord : RegistryValueKind.String);
                }
            }
        }
    }
}
