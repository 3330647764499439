/*
 * Builds the status line for a video from six bound values: expiration, viewing hours, expired
 * flag, remaining playback seconds, downloaded flag and media type. The checks run in priority
 * order. A video that is not downloaded gets an empty string, then come the expired message, a
 * countdown from the remaining seconds, the expiration date and finally the viewing hours. Each
 * message is a localized StringResources format filled with the chosen numbers.
 */
using System;
using System.Text;
using System.Windows.Data;
using Welrano.RCPlugin.Venue;
using System.Windows;
using MediaManager;

namespace Welrano.RCPlugin.Venue
{
    public class VideoStatusTextConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 6)
            {
                 throw new Exception("Invalid Arguements!");
            }
            
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be string!");
            }
             // Only the first four inputs are checked for UnsetValue; an unset downloaded flag or
             // media type still throws at its cast.
             if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue
                || values[2] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue)
             {
                 return "";
             }
            DateTime Expiration = (DateTime)values[0];
            int ViewingHours = (int)values[1];
            bool IsExpired = (bool)values[2];
            uint remainingPlaybackSeconds = (uint)values[3];
            bool bIsDownloaded  =(bool)values[4];
            EMediaType mediaType = (EMediaType)values[5];

            // This check runs after all six casts, so every input must be valid even for a video
            // that is not downloaded.
            if (bIsDownloaded == false)
                return "";

            if (IsExpired)
            {
                return String.Format(StringResources.GetString("ControlPanelView.msgExpiredMovieRental"), Expiration);
            }
            // Both 0 and uint.MaxValue skip the countdown and fall through to the expiration and
            // viewing-hours checks.
            if (remainingPlaybackSeconds > 0 && remainingPlaybackSeconds != uint.MaxValue)
            {
                TimeSpan remTimespan = TimeSpan.FromSeconds(remainingPlaybackSeconds);
                // The largest non-zero unit picks the format and the next unit fills its second
                // slot. For example, 90061 seconds is 1 day and 1 hour, so ReadyToWatchDay1 gets 1
                // and 1, while 7200 seconds selects ReadyToWatchHours with 2 and 0. Under a
                // minute, only the seconds are passed.
                if (remTimespan.Days == 1)
                    return String.Format(StringResources.GetString("Library.ReadyToWatchDay1"), remTimespan.Days, remTimespan.Hours);
                else if (remTimespan.Days > 1)
                    return String.Format(StringResources.GetString("Library.ReadyToWatchDays"), remTimespan.Days, remTimespan.Hours);
                else if (remTimespan.Hours == 1)
                    return String.Format(StringResources.GetString("Library.ReadyToWatchHour1"), remTimespan.Hours, remTimespan.Minutes);
                else if (remTimespan.Hours > 1)
                    return String.Format(StringResources.GetString("Library.ReadyToWatchHours"), remTimespan.Hours, remTimespan.Minutes);
                else if (remTimespan.Minutes == 1)
                    return String.Format(StringResources.GetString("Library.ReadyToWatchMinute1"), remTimespan.Minutes, remTimespan.Seconds);
                else if (remTimespan.Minutes > 1)
                    return String.Format(StringResources.GetString("Library.ReadyToWatchMinutes"), remTimespan.Minutes, remTimespan.Seconds);
                else
                    return String.Format(StringResources.GetString("Library.ReadyToWatchSeconds"), remTimespan.Seconds);
            }
                
            // An expiration other than DateTime.MaxValue takes precedence over viewing hours.
            if (Expiration != DateTime.MaxValue)
            {
                return String.Format(StringResources.GetString("ControlPanelView.msgAlmostExpiredMovieRental"), Expiration);
            }
            // Viewing hours are shown only when they differ from Int32.MaxValue.
            if (ViewingHours != Int32.MaxValue)
            {
                return String.Format(StringResources.GetString("ControlPanelView.msgViewingHoursRental"), ViewingHours);
            }
            // With no expiration, no viewing hours and no countdown, the status line is empty.
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion
    }
}
