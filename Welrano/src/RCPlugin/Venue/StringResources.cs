/*
 * Maps the library's text keys to English format strings that callers fill with String.Format.
 * GetString returns the key itself when no entry exists, so a missing text shows its key instead
 * of throwing.
 */
using System.Collections.Generic;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// The library's texts (notices and rental status), by key; an unknown key gives the key.
    /// </summary>
    public static class StringResources
    {
        /// <summary>
        /// Lookups use the dictionary's default comparer, which is case-sensitive, so a key must
        /// match exactly in spelling and case. Entries with {0:g} expect a DateTime and print it in
        /// the general date-time pattern.
        /// </summary>
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "textCommon.titleApplication", "RNow" },
            { "Notification.StartingDownlaod", "Downloading {0}." },
            { "Notification.StoppedDownloading", "Stopped downloading {0}." },
            { "Notification.FinishedDownloading", "{0} is downloaded." },
            { "Notification.BeginWatching", "{0} is ready to watch." },
            { "Notification.NewVideo", "{0} is new in your library." },
            { "ControlPanelView.msgExpiredMovieRental", "Rental expired {0:g}" },
            { "ControlPanelView.msgAlmostExpiredMovieRental", "Rental expires {0:g}" },
            { "ControlPanelView.msgViewingHoursRental", "{0} hours to watch once started" },
            { "Library.ReadyToWatchDay1", "Ready to watch in {0} day {1} h" },
            { "Library.ReadyToWatchDays", "Ready to watch in {0} days {1} h" },
            { "Library.ReadyToWatchHour1", "Ready to watch in {0} hour {1} min" },
            { "Library.ReadyToWatchHours", "Ready to watch in {0} hours {1} min" },
            { "Library.ReadyToWatchMinute1", "Ready to watch in {0} minute {1} s" },
            { "Library.ReadyToWatchMinutes", "Ready to watch in {0} minutes {1} s" },
            { "Library.ReadyToWatchSeconds", "Ready to watch in {0} s" }
        };

        public static string GetString(string key)
        {
            string text;
            // For example, "Library.ReadyToWatchHours" gives "Ready to watch in {0} hours {1}
            // min", while an unknown "Foo.Bar" gives "Foo.Bar". A null key makes TryGetValue
            // throw.
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
