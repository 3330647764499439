/*
 * Scales a bound number by a percentage given as the converter parameter; value 200 with parameter
 * "25" yields 50.0. Both inputs may be a double or a string parsed with the invariant culture. A
 * null input or any other type returns DependencyProperty.UnsetValue, so the binding uses its
 * fallback. ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Welrano.RCPlugin.Venue
{
    public class PercentageConverter : IValueConverter   
    
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return DependencyProperty.UnsetValue;
            }

            Type parameterType = parameter.GetType();
            // A boxed int or float fails this check, so the parameter must arrive as a double or
            // as a string such as "25".
            if (!typeof(double).IsAssignableFrom(parameterType)
                && !typeof(string).IsAssignableFrom(parameterType))
            {
                return DependencyProperty.UnsetValue;
            }

            Type valueType = value.GetType();
            if (!typeof(double).IsAssignableFrom(valueType)
                && !typeof(string).IsAssignableFrom(valueType))
            {
                return DependencyProperty.UnsetValue;
            }

            double sourceValue;
            if (value is string)
            {
                sourceValue = Double.Parse((string)value, NumberFormatInfo.InvariantInfo);
            }
            else
            {
                sourceValue = (double)value;
            }

            double p;
            if (parameter is string)
            {
                // Invariant parsing reads "12.5" as twelve and a half whatever the UI culture;
                // text that does not parse throws FormatException.
                p = Double.Parse((string)parameter, NumberFormatInfo.InvariantInfo);
            }
            else
            {
                p = (double)parameter;
            }

            // The multiplication runs before the division: 200 * 25 / 100 = 50.
            return sourceValue * p / 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        #endregion
    }
}
