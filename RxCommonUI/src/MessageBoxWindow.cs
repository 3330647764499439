/*
 * Builds a message box entirely in code: a DockPanel holds a row of buttons along the bottom, an
 * icon at the left and wrapped text filling the rest. Setting ButtonStyle rebuilds the button row,
 * and setting ImageStyle converts a system icon into the image source. Each button's click records
 * its result and closes the window, so MessageBoxResult keeps its default None when the window is
 * closed any other way.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace Valletra.WPF.Windows
{
    /// <summary>
    /// Message box as a window: MessageText, the buttons of ButtonStyle and the system icon of
    /// ImageStyle. MessageBoxResult holds the pressed button, or None if the window was closed.
    /// </summary>
    public class MessageBoxWindow : Window
    {
        private TextBlock text = new TextBlock();
        private Image image = new Image();
        private StackPanel buttons = new StackPanel();
        private MessageBoxButton buttonStyle;
        private MessageBoxImage imageStyle;

        public MessageBoxWindow()
        {
            ResizeMode = ResizeMode.NoResize;
            // The order of the Add calls matters: buttons is docked bottom first, the image then
            // takes the default left dock, and the text is last and fills the remaining space.
            DockPanel panel = new DockPanel();
            panel.Margin = new Thickness(12);
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            DockPanel.SetDock(buttons, Dock.Bottom);
            image.Margin = new Thickness(0, 0, 12, 0);
            image.VerticalAlignment = VerticalAlignment.Top;
            text.TextWrapping = TextWrapping.Wrap;
            text.MaxWidth = 400;
            panel.Children.Add(buttons);
            panel.Children.Add(image);
            panel.Children.Add(text);
            Content = panel;
            // The constructor starts with a single OK button, so a window whose ButtonStyle is
            // never set still has a way to close it.
            ButtonStyle = MessageBoxButton.OK;
        }

        public MessageBoxResult MessageBoxResult { get; private set; }

        public string MessageText
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        public MessageBoxButton ButtonStyle
        {
            get { return buttonStyle; }
            set
            {
                buttonStyle = value;
                // Clearing first lets the style be changed more than once without buttons piling
                // up. This also lets AddButton treat the first button added as the default.
                buttons.Children.Clear();
                // For example, YesNoCancel gives Yes, No, Cancel; OKCancel gives OK, Cancel; and
                // OK gives a single OK.
                if (value == MessageBoxButton.YesNo || value == MessageBoxButton.YesNoCancel)
                {
                    AddButton(MessageBoxResult.Yes);
                    AddButton(MessageBoxResult.No);
                }
                else
                {
                    AddButton(MessageBoxResult.OK);
                }
                if (value == MessageBoxButton.OKCancel || value == MessageBoxButton.YesNoCancel)
                {
                    AddButton(MessageBoxResult.Cancel);
                }
            }
        }

        public MessageBoxImage ImageStyle
        {
            get { return imageStyle; }
            set
            {
                imageStyle = value;
                // In WPF, Error and Stop share Hand's value, Warning shares Exclamation's, and
                // Information shares Asterisk's, so they get those icons. None and other values
                // leave the image empty.
                Icon icon = value == MessageBoxImage.Hand ? SystemIcons.Hand
                    : value == MessageBoxImage.Question ? SystemIcons.Question
                    : value == MessageBoxImage.Exclamation ? SystemIcons.Exclamation
                    : value == MessageBoxImage.Asterisk ? SystemIcons.Asterisk : null;
                // Int32Rect.Empty converts the whole icon rather than a cut-out part.
                image.Source = icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        private void AddButton(MessageBoxResult result)
        {
            Button button = new Button();
            // The label is the enum name, such as "OK" or "Yes".
            button.Content = result.ToString();
            button.MinWidth = 75;
            button.Margin = new Thickness(6, 12, 0, 0);
            // Only the first button in the row, Yes or OK, answers the Enter key.
            button.IsDefault = buttons.Children.Count == 0;
            // A Cancel button also answers Escape, which sets the result to Cancel.
            button.IsCancel = result == MessageBoxResult.Cancel;
            button.Click += delegate
            {
                // Each button's handler captures its own result argument, so the value recorded is
                // the one the button was created for.
                MessageBoxResult = result;
                Close();
            };
            buttons.Children.Add(button);
        }
    }
}
