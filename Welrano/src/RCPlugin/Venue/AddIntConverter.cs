/*
 * Adds an integer converter parameter to an integer bound value and returns the sum as a boxed
 * int. Either input may be a boxed int or a string parsed with the invariant culture. A null input
 * or any other type returns DependencyProperty.UnsetValue, so the binding uses its fallback.
 * ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Welrano.RCPlugin.Venue
{
    public class AddIntConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return DependencyProperty.UnsetValue;
            }

            Type valueType = value.GetType();
            // IsAssignableFrom against int accepts only a boxed int, so a long, short or double
            // value returns UnsetValue instead of being converted.
            if (!typeof(int).IsAssignableFrom(valueType) 
                && !typeof(string).IsAssignableFrom(valueType))
            {
                return DependencyProperty.UnsetValue;
            }

            Type parameterType = parameter.GetType();
            if (!typeof(int).IsAssignableFrom(parameterType)
                && !typeof(string).IsAssignableFrom(parameterType))
            {
                return DependencyProperty.UnsetValue;
            }

            int sourceValue;
            if (value is string)
            {
                // Only non-string types are filtered above, so text such as "abc" or "3000000000"
                // reaches Int32.Parse and throws FormatException or OverflowException.
                sourceValue = Int32.Parse((string)value, NumberFormatInfo.InvariantInfo);
            }
            else
            {
                sourceValue = (int)value;
            }

            int parameterValue;
            if (parameter is string)
            {
                parameterValue = Int32.Parse((string)parameter, NumberFormatInfo.InvariantInfo);
            }
            else
            {
                parameterValue = (int)parameter;
            }

            // For example, value "5" with parameter 3 gives 8.
            return sourceValue + parameterValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion
    }
}
