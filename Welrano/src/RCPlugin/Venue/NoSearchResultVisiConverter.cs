/*
 * Shows an element only when the search result area is Visible and the bound boolean is true.
 * Every other combination collapses it. An input count other than two, or a target other than
 * Visibility, throws.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Welrano.RCPlugin.Venue
{
    public class NoSearchResultVisiConverter : IMultiValueConverter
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
            // Unlike the cancel-sync converter, this one has no UnsetValue check, so an unresolved
            // input throws InvalidCastException at these casts.
            var isSearchResultAreaVisible = (Visibility)values[0] == Visibility.Visible;
            var searchResult = (bool)values[1];


            // Hidden and Collapsed both count as not visible here.
            if (isSearchResultAreaVisible == true)
            {
                if (searchResult == true)
                    return Visibility.Visible;
            }

            return Visibility.Collapsed; 
        }

        public object[] ConvertBack(object values, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion
    
             
    }
}
