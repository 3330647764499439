/*
 * Decides whether a cancel-sync control is shown from two multi-binding inputs, an EStatus and a
 * pass ID. The result is Visible only when SyncService.CurrentSyncVideo has that pass ID and the
 * status is DownloadingLicense, DownloadingContent or SyncPaused. Every other case collapses the
 * control, including an unset input. A wrong input count or a non-Visibility target throws
 * instead.
 */
using System;
using System.Windows.Data;
using System.Windows;
using MediaManager;

namespace Welrano.RCPlugin.Venue
{
    public class CancelSyncVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 2)
            {
                throw new Exception("Invalid Arguements!");
            }

            if (targetType != typeof(Visibility))
            {
                throw new InvalidOperationException("The target must be Visibility!");
            }
            // Unset inputs occur before the binding sources resolve; returning Collapsed here
            // keeps the unboxing casts below from throwing.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return Visibility.Collapsed;
            }
            
            EStatus currentStatus = (EStatus)values[0];
            int currentPassID = (int)values[1];
            // Only the video that is currently syncing can show the control, so a row for any
            // other pass ID stays collapsed whatever its status.
            if (SyncService.CurrentSyncVideo != null && SyncService.CurrentSyncVideo.PassID == currentPassID)
            {
                switch (currentStatus)
                {
                    case EStatus.DownloadingLicense:
                    case EStatus.DownloadingContent:
                    case EStatus.SyncPaused:
                        return Visibility.Visible;
                    default:
                        return Visibility.Collapsed;
                }
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object values, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion
    }
}
