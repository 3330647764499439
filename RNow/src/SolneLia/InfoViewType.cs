namespace SolneLia
{
    /// <summary>
    /// information view size
    /// </summary>
    public enum InfoViewType
    {
        /// <summary>
        /// Large starts at 1, so the later members take 2 to 4 in order.
        /// </summary>
        None=0,    // N/A
        Large = 1,     // Large size
        Wide,          // Wide size
        Medium,        // Medium size
        Small          // Small size
    };
}
