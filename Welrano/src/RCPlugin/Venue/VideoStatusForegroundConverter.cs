/*
 * Chooses a status text brush for a video from an expired flag and its remaining playback seconds.
 * The brush is red (209, 46, 37) when the video is expired or when the remaining seconds are
 * neither 0 nor uint.MaxValue. It is grey in all other cases, including an unset input. As a side
 * effect, it asks MMTaskUI.theInstance to refresh its licenses-remaining text, so re-evaluating
 * the binding also drives that refresh.
 */
using System;
using System.Windows.Data;
using Welrano.RCPlugin.Venue;
using System.Windows;
using System.Drawing;

namespace Welrano.RCPlugin.Venue
{
    public class VideoStatusForegroundConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 2)
            {
                throw new Exception("Invalid Arguements!");
            }

            if (targetType != typeof(System.Windows.Media.Brush))
            {
                throw new InvalidOperationException("The target must be Brush!");
            }
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                // The Gray from System.Drawing is copied by its RGB channels into a WPF colour,
                // because the two Color types are distinct.
                Color tmpColor = Color.Gray;
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(tmpColor.R, tmpColor.G, tmpColor.B));
            }
            bool IsExpired = (bool)values[0];
            uint remainingPlaybackSeconds = (uint)values[1];

            // Both 0 and uint.MaxValue fall to the grey branch; a value such as 3600 with no
            // expiry gives red.
            if (IsExpired || (remainingPlaybackSeconds > 0 && remainingPlaybackSeconds != uint.MaxValue))
            {
                // In the red branch, the refresh runs only when these seconds equal the current
                // video's SecondsToPlayback; the grey branch refreshes whenever the instance
                // exists.
                if (MMTaskUI.theInstance != null && MMTaskUI.theInstance.CurrentVideo != null && MMTaskUI.theInstance.CurrentVideo.SecondsToPlayback == remainingPlaybackSeconds)
					{    MMTaskUI.theInstance.setLicensesRemainingText();}               

                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 209, 46, 37));
            }
            else
            {
                if (MMTaskUI.theInstance != null)
                    MMTaskUI.theInstance.setLicensesRemainingText();

                Color tmpColor = Color.Gray;
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(tmpColor.R, tmpColor.G, tmpColor.B));
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion
    }
}
