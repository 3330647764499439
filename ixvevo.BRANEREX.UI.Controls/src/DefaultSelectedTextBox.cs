using System.Windows.Controls;
using System.Windows.Input;

namespace ixvevo.BRANEREX.UI.Controls
{
    /// <summary>
    /// Text box that selects all its text when it gets focus, by keyboard or by a click.
    /// </summary>
    public class DefaultSelectedTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            SelectAll();
        }

        /// <summary>
        /// The first click only focuses, so the mouse does not replace the selection with a caret.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsKeyboardFocusWithin)
            {
                Focus();
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}
