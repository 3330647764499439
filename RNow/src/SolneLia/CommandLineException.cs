using System;

namespace SolneLia
{
    /// <summary>
    /// A command line App.ParseCommandLine rejects; ShowUsage asks for the usage text in the log.
    /// </summary>
    public class CommandLineException : Exception
    {
        public CommandLineException(bool showUsage)
            : base("Invalid command line")
        {
            ShowUsage = showUsage;
        }

        public bool ShowUsage { get; private set; }
    }
}
