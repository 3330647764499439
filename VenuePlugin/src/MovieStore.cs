using System.Windows;
using System.Windows.Input;
using Welrano.RCPlugin.Venue.CNBrowseAPI;
using PelvaNia.Framework;

namespace Welrano.RCPlugin.Venue
{
    class MovieStore : EvbeTecStore
    {
        public MovieStore()
        {
            CommandBinding commandBinding = new CommandBinding(PluginCommands.SwitchCmd);
            commandBinding.Executed += new ExecutedRoutedEventHandler(cmd_Executed);
            CommandBindings.Add(commandBinding);

            // The shared instance is pointed at this store on creation and again on each switch
            // command, so EvbeTecStore.Instance follows whichever store is active.
            EvbeTecStore._instance = this;

            _LibraryView = new MovieLibraryView();
			_frame.Navigate(_LibraryView);
        }

        private void cmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EvbeTecStore._instance = this;
        }

        public override void cmdHome_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The library view is built again only when it is missing; otherwise the existing view
            // and its state are reused.
            if (_LibraryView == null)
            {
                _LibraryView = new MovieLibraryView();
            }
            _frame.Navigate(_LibraryView, true);
        }
    }
}
