/*
 * Declares a templated control with one bool dependency property, AutoShow, for its template to
 * bind to. ThemeInfo tells WPF to look up the default style in this assembly's generic theme
 * dictionary.
 */
using System.Windows;
using System.Windows.Controls;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace ixvevo.BRANEREX.UI.Controls
{
    /// <summary>
    /// Busy spinner; it turns while AutoShow is true (template in Themes/Generic.xaml).
    /// </summary>
    public class LayoutChangeWaitAnimation : Control
    {
        /// <summary>
        /// Registered without metadata, so AutoShow defaults to false.
        /// </summary>
        public static readonly DependencyProperty AutoShowProperty =
            DependencyProperty.Register("AutoShow", typeof(bool), typeof(LayoutChangeWaitAnimation));

        static LayoutChangeWaitAnimation()
        {
            // Makes WPF use the style keyed by this type. Without a matching style in the theme
            // dictionary, the control has no template and shows nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutChangeWaitAnimation), new FrameworkPropertyMetadata(typeof(LayoutChangeWaitAnimation)));
        }

        public bool AutoShow
        {
            get { return (bool)GetValue(AutoShowProperty); }
            set { SetValue(AutoShowProperty, value); }
        }
    }
}
