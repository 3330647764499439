/*
 * Keeps a map from pass ID to rental viewing hours and persists it as a text file of
 * space-separated pairs under the application data folder. Load merges the file's lines into the
 * map. Add and Get edit and read the map, and Save writes the whole map back, so changes stay in
 * memory until Save is called.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Welrano.RCPlugin.Venue.Utils
{
    /// <summary>
    /// Rental viewing hours per pass, kept in &lt;ApplicationDataPath&gt;\RentalViewingPeriods.txt,
    /// one "passID hours" pair a line.
    /// </summary>
    public class RentalViewingPeriods
    {
        /// <summary>
        /// Keyed by pass ID. A later entry for the same pass replaces the earlier one, both on Load
        /// and on Add.
        /// </summary>
        private Dictionary<int, int> hours = new Dictionary<int, int>();

        private static string FilePath
        {
            get { return Path.Combine(SettingsAndPrefs.Settings.ApplicationDataPath, "RentalViewingPeriods.txt"); }
        }

        /// <summary>
        /// Load does not clear the map first: entries already added stay, and a missing file leaves
        /// the map as it was.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(FilePath))
                return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                // A line is kept only if it splits into exactly two integers, so "12 48" gives
                // pass 12 → 48 hours, while "12  48" (two spaces) splits into three parts and is
                // skipped.
                string[] pair = line.Split(' ');
                int passID, h;
                if (pair.Length == 2 && Int32.TryParse(pair[0], out passID) && Int32.TryParse(pair[1], out h))
                    hours[passID] = h;
            }
        }

        public void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<int, int> kvp in hours)
                lines.Add(kvp.Key + " " + kvp.Value);
            // The folder is created first because File.WriteAllLines throws when the directory
            // does not exist, as on a first run.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines.ToArray());
        }

        public bool Contains(int passID)
        {
            return hours.ContainsKey(passID);
        }

        public void Add(int passID, int h)
        {
            hours[passID] = h;
        }

        public int Get(int passID)
        {
            // An unknown pass throws KeyNotFoundException, so callers check Contains first.
            return hours[passID];
        }
    }
}
