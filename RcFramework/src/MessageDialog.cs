/*
 * Builds a modal dialog in code: a StackPanel with a bold main instruction, two wrapped messages
 * and a right-aligned row of two buttons. Text blocks stay collapsed until set to non-empty text,
 * and the second button shows only when asked. ButtonBehavior marks one button as the cancel
 * button and gives it command parameter 0 and the other 1, which EndDialogCommand turns into the
 * result. The static ShowMessage overloads fill in the properties in one call and return that
 * result.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelvaNia.Framework
{
    /// <summary>
    /// Dialog with a main instruction, up to two messages and one or two buttons. Through
    /// EndDialogCommand the Cancel-role button (ButtonBehavior) ends the dialog with 0, as Escape
    /// and the close button do, and the other button with 1.
    /// </summary>
    public class MessageDialog : DialogTask
    {
        public enum ButtonBehaviors
        {
            Button1IsCancel,
            Button2IsCancel
        }

        private TextBlock mainInstruction = new TextBlock();
        private TextBlock message = new TextBlock();
        private TextBlock message2 = new TextBlock();
        private Button button1 = new Button();
        private Button button2 = new Button();

        public MessageDialog()
        {
            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(12);
            mainInstruction.FontWeight = FontWeights.Bold;
            // All three blocks share the same wrapping, 480 maximum width and bottom spacing, and
            // start collapsed so unset texts take no space.
            foreach (TextBlock block in new TextBlock[] { mainInstruction, message, message2 })
            {
                block.TextWrapping = TextWrapping.Wrap;
                block.MaxWidth = 480;
                block.Margin = new Thickness(0, 0, 0, 8);
                block.Visibility = Visibility.Collapsed;
                panel.Children.Add(block);
            }
            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            Button[] all = new Button[] { button1, button2 };
            for (int i = 0; i < all.Length; i++)
            {
                all[i].MinWidth = 75;
                all[i].Margin = new Thickness(6, 4, 0, 0);
                // Both buttons end the dialog through the same command; only their
                // CommandParameter, set by ButtonBehavior, tells them apart.
                all[i].Command = EndDialogCommand;
                buttons.Children.Add(all[i]);
            }
            panel.Children.Add(buttons);
            Content = panel;
            // Default for a dialog built directly: button 2 cancels (returns 0) and button 1
            // returns 1.
            ButtonBehavior = ButtonBehaviors.Button2IsCancel;
        }

        public string MainInstruction
        {
            get { return mainInstruction.Text; }
            set { SetText(mainInstruction, value); }
        }

        public string Message
        {
            get { return message.Text; }
            set { SetText(message, value); }
        }

        public string Message2
        {
            get { return message2.Text; }
            set { SetText(message2, value); }
        }

        public string Button1Text
        {
            get { return button1.Content as string; }
            set { button1.Content = value; }
        }

        public string Button2Text
        {
            get { return button2.Content as string; }
            set { button2.Content = value; }
        }

        public bool ShowButton2
        {
            get { return button2.Visibility == Visibility.Visible; }
            set { button2.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public ButtonBehaviors ButtonBehavior
        {
            // Derived from button2.IsCancel alone, which is valid because the setter always gives
            // exactly one button the cancel role.
            get { return button2.IsCancel ? ButtonBehaviors.Button2IsCancel : ButtonBehaviors.Button1IsCancel; }
            set
            {
                // Any value other than Button1IsCancel makes button 2 the cancel button.
                button1.IsCancel = value == ButtonBehaviors.Button1IsCancel;
                button2.IsCancel = !button1.IsCancel;
                // The cancel-role button gets 0 and the other gets 1. For example, Button2IsCancel
                // gives button1 a parameter of 1 and button2 a parameter of 0.
                button1.CommandParameter = button1.IsCancel ? 0 : 1;
                button2.CommandParameter = button2.IsCancel ? 0 : 1;
            }
        }

        private static void SetText(TextBlock block, string text)
        {
            block.Text = text;
            // Null and empty text both collapse the block, so passing null for a message hides its
            // row.
            block.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        public static int ShowMessage(string title, string mainInstruction, string message, string button1Text)
        {
            // With one button, that button is the cancel role, so clicking it returns 0, the same
            // result as Escape.
            return ShowMessage(title, mainInstruction, message, null, button1Text, null, ButtonBehaviors.Button1IsCancel);
        }

        public static int ShowMessage(string title, string mainInstruction, string message, string button1Text, string button2Text)
        {
            // With two buttons, button 1 returns 1 and button 2 returns 0.
            return ShowMessage(title, mainInstruction, message, null, button1Text, button2Text, ButtonBehaviors.Button2IsCancel);
        }

        /// <summary>
        /// Shows the dialog modally; a null button2Text shows one button. Returns 0 for the
        /// Cancel-role button (also for Escape or the close button), 1 for the other.
        /// </summary>
        public static int ShowMessage(string title, string mainInstruction, string message, string message2, string button1Text, string button2Text, ButtonBehaviors buttonBehavior)
        {
            MessageDialog dialog = new MessageDialog();
            dialog.Title = title;
            dialog.MainInstruction = mainInstruction;
            dialog.Message = message;
            dialog.Message2 = message2;
            dialog.Button1Text = button1Text;
            dialog.Button2Text = button2Text;
            // Only null hides the second button; an empty string still shows it, just with no
            // caption.
            dialog.ShowButton2 = button2Text != null;
            dialog.ButtonBehavior = buttonBehavior;
            return dialog.ShowDialog();
        }
    }
}
