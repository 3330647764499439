/*
 * Holds the state of a completion screen for data binding: four routed commands shared by all
 * instances, four flags for which of the matching buttons to show, a message text and a command
 * target element. Every setter stores the value and then raises PropertyChanged with the
 * property's name, even when the value is unchanged, so bound views re-read it. Nothing here acts
 * on the flags or runs the commands; a view bound to this object does both.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;

namespace PelvaNia.Framework
{
    public class CompleteInfo : INotifyPropertyChanged
    {
        public CompleteInfo() : base() { }

        #region Commands
        /// <summary>
        /// The commands are static and owned by CompleteInfo, so all instances and views share the
        /// same four command objects; their handlers come from command bindings in the element
        /// tree, not from this class.
        /// </summary>
        public static RoutedCommand DoneCommand = new RoutedCommand("DoneCommand", typeof(CompleteInfo));
        public static RoutedCommand MakeAnotherCommand = new RoutedCommand("MakeAnotherCommand", typeof(CompleteInfo));
        public static RoutedCommand DiscLabelerCommand = new RoutedCommand("DiscLabelerCommand", typeof(CompleteInfo));
        public static RoutedCommand SaveCommand = new RoutedCommand("SaveCommand", typeof(CompleteInfo));
        #endregion

        #region DependencyProperty

        /// <summary>
        /// Despite the region name these are plain fields behind CLR properties, not dependency
        /// properties; all four flags start false, so nothing is shown until a caller sets them.
        /// </summary>
        private Boolean _ShowDone = false;
        public Boolean ShowDone
        {
            get
            {
                return _ShowDone;
            }
            set
            {
                this._ShowDone = value;

                // Notify change
                NotifyPropertyChanged("ShowDone");
            }
        }

        private Boolean _ShowMakeAnother = false;
        public Boolean ShowMakeAnother
        {
            get
            {
                return _ShowMakeAnother;
            }
            set
            {
                this._ShowMakeAnother = value;

                // Notify change
                NotifyPropertyChanged("ShowMakeAnother");
            }
        }

        private Boolean _ShowDiscLabeler = false;
        public Boolean ShowDiscLabeler
        {
            get
            {
                return _ShowDiscLabeler;
            }
            set
            {
                this._ShowDiscLabeler = value;

                // Notify change
                NotifyPropertyChanged("ShowDiscLabeler");
            }
        }

        private Boolean _ShowSave = false;
        public Boolean ShowSave
        {
            get
            {
                return _ShowSave;
            }
            set
            {
                this._ShowSave = value;

                // Notify change
                NotifyPropertyChanged("ShowSave");
            }
        }

        private String _Text = String.Empty;
        public String Text
        {
            get
            {
                return _Text;
            }
            set
            {
                this._Text = value;

                // Notify change
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Any UIElement or null is accepted; it is only stored and announced.
        /// </summary>
        private UIElement _CommandTarget;
        public UIElement CommandTarget
        {
            get
            {
                return _CommandTarget;
            }
            set
            {
                this._CommandTarget = value;

                // Notify change
                NotifyPropertyChanged("CommandTarget");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The string must match the property's name exactly, or a binding to that property will
        /// not refresh.
        /// </summary>
        private void NotifyPropertyChanged(String strName)
        {
            // If someone subscribed
            if (PropertyChanged != null)
            {
                // Turn around and publish
                PropertyChanged(this, new PropertyChangedEventArgs(strName));
            }
        }
        #endregion
    }
}
