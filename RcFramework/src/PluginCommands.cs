/*
 * Declares the routed commands that the host window and the task screens exchange, two alias
 * classes, and small argument holders. Each command is created once, when the class is first used,
 * by Create, which gives it its field's name and PluginCommands as its owner type. RcCommands and
 * FlickCommands hold references to the same command objects, so a binding made for one name also
 * handles the command raised under the other. All argument classes except
 * ChangeBackVisibilityCommandArgs fix their values in the constructor.
 */
using System.Windows;
using System.Windows.Input;

namespace PelvaNia.Framework
{
    /// <summary>
    /// Commands between the host window and the task screens.
    /// </summary>
    public static class PluginCommands
    {
        public static readonly RoutedCommand ShowDialogCommand = Create("ShowDialogCommand");
        public static readonly RoutedCommand HideDialogCommand = Create("HideDialogCommand");
        public static readonly RoutedCommand ActivateCommand = Create("ActivateCommand");
        public static readonly RoutedCommand DeactivateCommand = Create("DeactivateCommand");
        public static readonly RoutedCommand BackCommand = Create("BackCommand");
        public static readonly RoutedCommand HomeCommand = Create("HomeCommand");
        public static readonly RoutedCommand Refresh = Create("Refresh");
        public static readonly RoutedCommand SwitchCmd = Create("SwitchCmd");
        public static readonly RoutedCommand TutorialCommand = Create("TutorialCommand");
        public static readonly RoutedCommand LaunchToPlay = Create("LaunchToPlay");
        public static readonly RoutedCommand DownloadAndBurn = Create("DownloadAndBurn");
        public static readonly RoutedCommand SelectMovie = Create("SelectMovie");
        public static readonly RoutedCommand CurrentInfoViewChangedCommand = Create("CurrentInfoViewChangedCommand");
        public static readonly RoutedCommand FlickCommand = Create("FlickCommand");
        public static readonly RoutedCommand GestureCommand = Create("GestureCommand");
        public static readonly RoutedCommand ChangeBackVisibilityCommand = Create("ChangeBackVisibilityCommand");
        public static readonly RoutedCommand FullScreenOrNormalModeCommand = Create("FullScreenOrNormalModeCommand");
        public static readonly RoutedCommand SettingsCommand = Create("SettingsCommand");

        /// <summary>
        /// Every command shares the owner type PluginCommands, so the commands differ only in the
        /// name passed here.
        /// </summary>
        private static RoutedCommand Create(string name)
        {
            return new RoutedCommand(name, typeof(PluginCommands));
        }
    }

    /// <summary>
    /// Other names for PluginCommands' activate and deactivate commands (same objects).
    /// </summary>
    public static class RcCommands
    {
        /// <summary>
        /// Reading PluginCommands.ActivateCommand runs PluginCommands' static initializer first, so
        /// these fields get the created commands rather than null.
        /// </summary>
        public static readonly RoutedCommand Activate = PluginCommands.ActivateCommand;
        public static readonly RoutedCommand Deactivate = PluginCommands.DeactivateCommand;
    }

    /// <summary>
    /// Other name for PluginCommands.FlickCommand (same object).
    /// </summary>
    public static class FlickCommands
    {
        /// <summary>
        /// This is the same instance as PluginCommands.FlickCommand, so a CommandBinding for either
        /// name matches it.
        /// </summary>
        public static readonly RoutedCommand Flick = PluginCommands.FlickCommand;
    }

    public class FlickCommandArgs
    {
        public FlickCommandArgs(FlickInfo flickInfo)
        {
            FlickInfo = flickInfo;
        }

        /// <summary>
        /// The private setter means only the constructor assigns this value.
        /// </summary>
        public FlickInfo FlickInfo { get; private set; }
    }

    public class PlayCommandArgs
    {
        /// <summary>
        /// Both values are stored as given, with no check for null, empty or range.
        /// </summary>
        public PlayCommandArgs(string moviePath, int viewMode)
        {
            MoviePath = moviePath;
            ViewMode = viewMode;
        }

        public string MoviePath { get; private set; }
        public int ViewMode { get; private set; }
    }

    public class MovieInfoArgs
    {
        /// <summary>
        /// Both identifiers are stored unchanged, and a null or empty value is not rejected.
        /// </summary>
        public MovieInfoArgs(string providerID, string movieId)
        {
            ProviderID = providerID;
            MovieId = movieId;
        }

        public string ProviderID { get; private set; }
        public string MovieId { get; private set; }
    }

    public class ChangeBackVisibilityCommandArgs
    {
        /// <summary>
        /// This is the only settable argument, and it starts as Visibility.Visible, the enum's zero
        /// value.
        /// </summary>
        public Visibility Visibility { get; set; }
    }
}
