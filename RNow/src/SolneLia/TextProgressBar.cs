/*
 * Extends the WPF progress bar with a bindable string Text property and gives the control its own
 * default style.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneLia {

public class TextProgressBar : ProgressBar
{
    // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
    public static DependencyProperty TextProperty =
        DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(TextProgressBar),
            new PropertyMetadata());


    static TextProgressBar()
    {
        // Without this override, WPF would apply ProgressBar's default style instead of looking up
        // one keyed by this type.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TextProgressBar), new FrameworkPropertyMetadata(typeof(TextProgressBar)));
    }

    public string Text
    {
        // The metadata sets no default, so an unset Text returns null.
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
}
}
