/*
 * Holds the state of a progress screen for data binding: a message, percent done, time left, drive
 * text, a current and target speed with derived text and ratio, and whether cancel is enabled.
 * Setters store the value and raise PropertyChanged for the property and for each read-only
 * property computed from it, because those have no setters of their own. Nothing here validates or
 * clamps values, and the shared CancelCommand is run by whatever view binds to it.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;

namespace PelvaNia.Framework
{
    public class ProgressInfo : INotifyPropertyChanged
    {
        public ProgressInfo() : base() { }

        #region Commands
        public static RoutedCommand CancelCommand = new RoutedCommand("CancelCommand", typeof(ProgressInfo));
        #endregion

        #region DependencyProperty
        private string _Text = String.Empty;
        public string Text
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

        private int _SecondsLeft = 0;
        public int SecondsLeft
        {
            get
            {
                return _SecondsLeft;
            }
            set
            {
                _SecondsLeft = value;

                // Notify change
                NotifyPropertyChanged("SecondsLeft");
            }
        }

        private int _Percent = 0;
        public int Percent
        {
            get
            {
                return _Percent;
            }
            set
            {
                this._Percent = value;

                // Notify change
                NotifyPropertyChanged("Percent");
                // PercentText is computed from _Percent, so it must be announced here; for
                // example, setting 42 makes it "42%", and values above 100 are not clamped.
                NotifyPropertyChanged("PercentText");
            }
        }
        public string PercentText
        {
            get
            {
                return String.Format("{0}%", _Percent);
            }
        }

        /// <summary>
        /// Unlike Text, AdditionalText and DriveText start null.
        /// </summary>
        private string _AdditionalText;
        public string AdditionalText
        {
            get
            {
                return _AdditionalText;
            }
            set
            {
                _AdditionalText = value;

                // Notify change
                NotifyPropertyChanged("AdditionalText");
            }
        }

        /// <summary>
        /// Never assigned in the constructor, so it starts at the enum's zero value,
        /// Visibility.Visible.
        /// </summary>
        private Visibility _SpeedValuesVisibility;
        public Visibility SpeedValuesVisibility
        {
            get
            {
                return _SpeedValuesVisibility;
            }
            set
            {
                _SpeedValuesVisibility = value;

                // Notify change
                NotifyPropertyChanged("SpeedValuesVisibility");
            }
        }

        private double _CurrentSpeed = 0;
        public double CurrentSpeed
        {
            get
            {
                return _CurrentSpeed;
            }
            set
            {
                // Both speeds feed SpeedRatio and their own text, so each speed setter announces
                // three names.
                _CurrentSpeed = value;

                // Notify change
                NotifyPropertyChanged("SpeedRatio");
                NotifyPropertyChanged("CurrentSpeed");
                NotifyPropertyChanged("CurrentSpeedText");
            }
        }

        private double _TargetSpeed = 0;
        public double TargetSpeed
        {
            get
            {
                return _TargetSpeed;
            }
            set
            {
                _TargetSpeed = value;

                // Notify change
                NotifyPropertyChanged("SpeedRatio");
                NotifyPropertyChanged("TargetSpeed");
                NotifyPropertyChanged("TargetSpeedText");
            }
        }

        /// <summary>
        /// Empty for zero so the label vanishes instead of showing "0.00x".
        /// </summary>
        public string CurrentSpeedText
        {
            get
            {
                // Don't show zero
                if (_CurrentSpeed == 0)
                {
                    return String.Empty;
                }
                else
                {
                    // 450 gives "4.50x" and 405 gives "4.05x".
                    return String.Format("{0:D}.{1:D2}x", ((int)(CurrentSpeed / 100)), ((int)(CurrentSpeed % 100)));
                }
            }
        }

        /// <summary>
        /// Same rules as CurrentSpeedText. The fraction is truncated, not rounded: 412.7 gives 4
        /// and (int)12.7 = 12, so the result is "4.12x".
        /// </summary>
        public string TargetSpeedText
        {
            get
            {
                // Don't show zero
                if (_TargetSpeed == 0)
                {
                    return String.Empty;
                }
                else
                {
                    return String.Format("{0:D}.{1:D2}x", ((int)(TargetSpeed / 100)), ((int)(TargetSpeed % 100)));
                }
            }
        }

        private string _DriveText;
        public string DriveText
        {
            get
            {
                return _DriveText;
            }
            set
            {
                _DriveText = value;

                // Notify change
                NotifyPropertyChanged("DriveText");
            }
        }

        /// <summary>
        /// Guarded so a missing target gives 0 instead of infinity or NaN; otherwise current 450
        /// over target 600 gives 0.75. The ratio is not capped at 1.
        /// </summary>
        public double SpeedRatio
        {
            get
            {
                // Avoid divide by zero
                if (TargetSpeed <= 0)
                {
                    return 0;
                }
                return CurrentSpeed / TargetSpeed;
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

        /// <summary>
        /// Starts true, so cancel is available before anything is set.
        /// </summary>
        private bool _IsCancelEnabled = true;
        public bool IsCancelEnabled
        {
            get
            {
                return _IsCancelEnabled;
            }
            set
            {
                this._IsCancelEnabled = value;
                // Notify change
                NotifyPropertyChanged("IsCancelEnabled");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged once per call; the string must match the property name exactly
        /// for a binding to refresh.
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
