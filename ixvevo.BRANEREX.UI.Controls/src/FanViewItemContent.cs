/*
 * Holds the display data for one entry of a follower list as a content control, so a template can
 * bind to its picture, name, id, button caption, latest update, time stamp, count and follow text.
 * Most values live in WPF dependency properties registered at the end of the class, and their
 * wrappers only forward to GetValue and SetValue. Date alone is a plain field that announces its
 * changes through the PropertyChanged event.
 */
namespace ixvevo.BRANEREX.UI.Controls {
    using System.ComponentModel;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows;

    /// <summary>
    /// Represents the <see cref="FanView"/> content.
    /// </summary>
    public class FanViewItemContent : System.Windows.Controls.ContentControl, INotifyPropertyChanged {
        /// <summary>
        /// Starts as null; nothing here parses or checks the text, so any string, including an
        /// empty one, is stored exactly as given.
        /// </summary>
        private string _date = null;
        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        public string Date {
            get { return _date; }
            // The event is raised on every set, even when the new text equals the old one, so
            // listeners may refresh without a real change.
            set {
                _date = value;
                this.NotifyPropertyChanged("Date");
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// If no handler is attached the event field is null and the call returns without raising
        /// anything.
        /// </summary>
        private void NotifyPropertyChanged(string property) {
            if (this.PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
        /// <summary>
        /// Changes to this and the other dependency-backed values are reported by the WPF property
        /// system rather than by PropertyChanged, so bindings to them update without
        /// NotifyPropertyChanged.
        /// </summary>
        public ImageSource ImgPath {
            get {
                // SetValue accepts only an ImageSource or null for this property, so the as cast
                // yields null only when no picture has been set.
                return this.GetValue(ImgPathProperty) as ImageSource; }
            set {
                this.SetValue(ImgPathProperty, value);
               
            }
        }
        /// <summary>
        /// As with the other wrappers, XAML and bindings read and write the value through the
        /// property system directly, so any logic added to this getter or setter would be skipped
        /// there.
        /// </summary>
        public string TxtUserName
        {
            get
            {
                return this.GetValue(TxtUserNameProperty) as string;
            }
            set
            {
                this.SetValue(TxtUserNameProperty, value);

            }
        }
        public string TxtUserID
        {
            get
            {
                return this.GetValue(TxtUserIDProperty) as string;
            }
            set
            {
                this.SetValue(TxtUserIDProperty, value);

            }
        }
        public string BtnText
        {
            get
            {
                return this.GetValue(BtnTextProperty) as string;
            }
            set
            {
                this.SetValue(BtnTextProperty, value);

            }
        }
        public string TxtLatestUpdate
        {
            get
            {
                return this.GetValue(TxtLatestUpdateProperty) as string;
            }
            set
            {
                this.SetValue(TxtLatestUpdateProperty, value);

            }
        }
        public string TxtCount
        {
            get
            {
                return this.GetValue(TxtCountProperty) as string;
            }
            set
            {
                this.SetValue(TxtCountProperty, value);

            }
        }
        public string TxtTimeStamp
        {
            get
            {
                return this.GetValue(TxtTimeStampProperty) as string;
            }
            set
            {
                this.SetValue(TxtTimeStampProperty, value);

            }
        }
        public string TxtFollow
        {
            get
            {
                return this.GetValue(TxtFollowProperty) as string;
            }
            set
            {
                this.SetValue(TxtFollowProperty, value);

            }
        }
        public string TxtFollowFollowingInfo
        {
            get
            {
                return this.GetValue(TxtFollowFollowingInfoProperty) as string;
            }
            set
            {
                this.SetValue(TxtFollowFollowingInfoProperty, value);

            }
        }
        /// <summary>
        /// The value is registered as a string rather than as a Visibility, and the property system
        /// rejects values of any other type in SetValue.
        /// </summary>
        public string ImgDMVisibility
        {
            get
            {
                return this.GetValue(ImgDMVisibilityProperty) as string;
            }
            set
            {
                this.SetValue(ImgDMVisibilityProperty, value);

            }
        }
        /// <summary>
        /// No metadata is passed to any of these registrations, so every value defaults to null
        /// until set; each registered name must match its wrapper so that XAML resolves both to the
        /// same property.
        /// </summary>
        public static DependencyProperty ImgPathProperty = DependencyProperty.Register("ImgPath", typeof(ImageSource), typeof(FanViewItemContent));
        public static DependencyProperty TxtUserNameProperty = DependencyProperty.Register("TxtUserName", typeof(string), typeof(FanViewItemContent));
        public static DependencyProperty TxtUserIDProperty = DependencyProperty.Register("TxtUserID", typeof(string), typeof(FanViewItemContent));
        public static DependencyProperty BtnTextProperty = DependencyProperty.Register("BtnText", typeof(string), typeof(FanViewItemContent));
        public static DependencyProperty TxtLatestUpdateProperty = DependencyProperty.Register("TxtLatestUpdate", typeof(string), typeof(FanViewItemContent));
        public static DependencyProperty TxtCountProperty = DependencyProperty.Register("TxtCount", typeof(string), typeof(FanViewItemContent));
        public static DependencyProperty TxtTimeStampProperty = DependencyProperty.Register("TxtTimeStamp", typeof(string), typeof(FanViewItemContent));
        public static DependencyProperty TxtFollowProperty = DependencyProperty.Register("TxtFollow", typeof(string), typeof(FanViewItemContent));
        public static DependencyProperty TxtFollowFollowingInfoProperty = DependencyProperty.Register("TxtFollowFollowingInfo", typeof(string), typeof(FanViewItemContent));
        public static DependencyProperty ImgDMVisibilityProperty = DependencyProperty.Register("ImgDMVisibility", typeof(string), typeof(FanViewItemContent));
    }
}
