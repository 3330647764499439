/*
 * Two binding converters. The first builds a BitmapImage for a box-art ID and a size parameter.
 * The second joins two bound strings for rating display.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.Globalization;

/*
 *  This file provides a converter for the databinding to take a string boxart ID and convert
 *  it to an actual URI image file
 */
namespace Welrano.RCPlugin.Venue
{
    public class BoxArtConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value fills {0}, and parameter fills {1} twice, as the folder and as the file-name
            // suffix. For example, value "123" with parameter "L" gives file 123L.jpg in folder L.
            // A null value or parameter throws.
            string imagePath = string.Format("http://media-store.example/images/boxart/{1}/{0}{1}.jpg", 
                value.ToString(), parameter.ToString());

            // The properties are set between BeginInit and EndInit, and UriSource must be assigned
            // before EndInit.
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.Default;
            image.UriSource = new Uri(imagePath);
            image.EndInit();
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// This class will combine 2 string values together 
    /// if the second parameter is available
    /// </summary>
    public class RatingConverter : IMultiValueConverter
    {
        /// <summary>
        /// A single value yields its text alone. With two or more values only the first two are
        /// used, and the second is added in parentheses when both are non-empty, so "PG-13" and
        /// "Violence" give "PG-13 (Violence)". A null or empty array gives an empty string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string composite = string.Empty;
            if ((values != null) && (values.Length > 0))
            {
                if (values.Length == 1)
                {
                    composite = values[0].ToString();
                }
                else if (values.Length >= 2)
                {
                    string rating = values[0].ToString();
                    string description = System.Convert.ToString(values[1]);
                    composite = rating;
                    if (!string.IsNullOrEmpty(rating) && !string.IsNullOrEmpty(description))
                    {
                        composite = string.Format("{0} ({1})", rating, description);
                    }
                }
            }
            return composite;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
