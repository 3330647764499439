namespace SolneLia
{
    /// <summary>
    /// touch smart state
    /// </summary>
    public enum TouchSmartState
    {
        /// <summary>
        /// Idle state (Docked windows)
        /// </summary>
        Idle,
        /// <summary>
        /// Minimized state (WinAlt+Tab)
        /// </summary>
        Minimized,
        /// <summary>
        /// Normal state (when TouchSmart has focus)
        /// </summary>
        Normal
    };
}
