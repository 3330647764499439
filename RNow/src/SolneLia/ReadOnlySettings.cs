namespace SolneLia
{
    /// <summary>
    /// Implementation for IReadOnlySettings
    /// </summary>
    class ReadOnlySettings : Welrano.PluginFramework.IReadOnlySettings
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReadOnlySettings()
        {
        }

        /// <summary>
        /// Retrieves 'R' Now setting based on lookup property.
        /// </summary>
        public object this[string property]
        {
            get
            {
                // Unknown property names are passed straight to the settings store, which decides
                // whether to throw; callers get no write access through this class.
                return SolneLia.Properties.Settings.Default[property];
            }

        }
    }
}
