namespace Welrano.RCPlugin.Venue
{
    /// <summary>Which file of a title a row shows (the status text converter's sixth value).</summary>
    public enum EMediaType
    {
        Premium,
        Portable
    }

    /// <summary>
    /// Portable-device sync state the library rows read: the title being synced, or null.
    /// </summary>
    public static class SyncService
    {
        public static Video CurrentSyncVideo { get; set; }
    }
}
