/*
 * Returns Collapsed when the user-controlled Visibility in values[0..1] is Visible or when the
 * category flag says empty, and Visible otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Welrano.RCPlugin.Venue
{
    public class EmptyCategoryVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no length or UnsetValue check here, so a missing or unresolved input throws
            // at the index or the cast.
            bool isCategoryEmpty = (bool)values[0];
            Visibility visibleByUser = (Visibility)values[1];
            if (visibleByUser == Visibility.Visible)
                return Visibility.Collapsed;
            else
                return isCategoryEmpty ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(object values, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }
    }
}
