/*
 * Extends ProgressBar with a bindable Text dependency property and sets its default style key to
 * its own type, so WPF applies the theme style keyed to TextProgressBar.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welrano.RCPlugin.Venue
{
    public class TextProgressBar : ProgressBar
    {
        public static DependencyProperty TextProperty;

        static TextProgressBar()
        {
            // With empty metadata, Text defaults to null.
            TextProperty            = DependencyProperty.Register("Text",
                                        typeof(string),
                                        typeof(TextProgressBar),
                                        new PropertyMetadata());

            // Without this override, the control would keep using ProgressBar's default style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TextProgressBar),
                                        new FrameworkPropertyMetadata(typeof(TextProgressBar)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
