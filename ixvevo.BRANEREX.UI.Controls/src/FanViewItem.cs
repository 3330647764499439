/*
 * Represents one selectable entry of a follower list. Its position is kept in a plain Index field,
 * and its selection state is kept in an IsSelected dependency property that starts out false. The
 * constructor hooks a Loaded handler whose body is empty.
 */
namespace ixvevo.BRANEREX.UI.Controls {
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows;

    /// <summary>
    /// Represents an item within a <see cref="FanView"/>.
    /// </summary>
    public class FanViewItem : System.Windows.Controls.ContentControl, INotifyPropertyChanged {
        /// <summary>
        /// The metadata sets the default to false, so an item reads as unselected until something
        /// sets the property, and styles can trigger on it directly.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
                DependencyProperty.Register("IsSelected",
                                    typeof(bool),
                                    typeof(FanViewItem),
                                    new FrameworkPropertyMetadata(false));

        public FanViewItem() {
            this.Loaded += new RoutedEventHandler(FanViewItem_Loaded);
        }

        private void FanViewItem_Loaded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Defaults to 0 and accepts any int, negative values included; setting it raises no change
        /// notification, so bindings see a new value only when they are re-evaluated.
        /// </summary>
        private int _index = 0;

        /// <summary>
        /// Gets or sets the index of this item.
        /// </summary>
        public int Index {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the item is selected.
        /// </summary>
        public bool IsSelected {
            // The unboxing cast never meets null, because the property is registered as bool with
            // a default of false.
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }        

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property) {
            if (this.PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }    
}
