using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welrano.PluginFramework;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace PelvaNia.Framework
{
    /// <summary>
    /// Base of a task's screen; PluginMgr creates it and sets TaskInfo. ActivateCommand and
    /// DeactivateCommand are the very objects in PluginCommands, so a screen's bindings receive
    /// what the host executes.
    /// </summary>
    public class TaskUI : UserControl, INotifyPropertyChanged
    {
        public static readonly RoutedCommand ActivateCommand = PluginCommands.ActivateCommand;
        public static readonly RoutedCommand DeactivateCommand = PluginCommands.DeactivateCommand;

        protected bool _NeedsAttention;

        public event PropertyChangedEventHandler PropertyChanged;

        public Task TaskInfo { get; set; }

        public virtual bool NeedsAttention
        {
            get
            {
                return _NeedsAttention;
            }
            set
            {
                _NeedsAttention = value;
                NotifyPropertyChanged("NeedsAttention");
            }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public enum TaskUIState
    {
        Normal,
        ErrorAtStart,
        ErrorDuringProgress
    }

    public class ErrorInfo
    {
    }
}
