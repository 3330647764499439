/*
 * Moves keyboard focus to the neighbouring element with the arrow keys, through two static
 * handlers with the KeyEventHandler signature. One is for combo boxes and one for text boxes. Each
 * takes its control from the sender and calls MoveFocus with a TraversalRequest in the arrow's
 * direction. They hold no state. A key is marked handled only where the control's own use of it
 * should be suppressed. The combo box keeps Up/Down for its open list and opens a closed list on
 * Return. The text box keeps Left/Right for the caret unless it is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PelvaNia.Framework
{
    /// <summary>
    /// This class allows the arrow keys to be used for navigation thoughout the interface.
    /// 
    /// Example:
    /// When a textbox has focus and the arrow- keys are pressed, it will move the focus
    /// when one of the arrow keys are pressed to allow easier navigation using the keyboard.
    /// </summary>
    public class ArrowKeyNavigator
    {
        public static void ComboBoxPreviewArrowKeyDown(Object sender, KeyEventArgs e)
        {
            // The cast requires the sender to be a ComboBox; any other sender throws
            // InvalidCastException.
            ComboBox cmbx = (ComboBox)sender;

            switch (e.Key)
            {
                case Key.Left:
                    if (!cmbx.IsDropDownOpen)
                    {
                        cmbx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                    }

                    // Left/Right are consumed even while the drop-down is open, so the combo box
                    // never sees them; focus moves only when it is closed.
                    e.Handled = true;
                    break;

                case Key.Right:
                    if (!cmbx.IsDropDownOpen)
                    {
                        cmbx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                    }

                    e.Handled = true;
                    break;

                case Key.Up:
                    if (!cmbx.IsDropDownOpen)
                    {
                        cmbx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                        // Handled only when the list is closed; while it is open, Up/Down pass on
                        // to the combo box's own handling.
                        e.Handled = true;
                    }

                    break;

                case Key.Down:
                    if (!cmbx.IsDropDownOpen)
                    {
                        cmbx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                        e.Handled = true;
                    }

                    break;

                case Key.Return:
                    if (!cmbx.IsDropDownOpen)
                    {
                        // Return opens a closed drop-down and is consumed; with the list already
                        // open it passes through untouched.
                        cmbx.IsDropDownOpen = true;
                        e.Handled = true;
                    }

                    break;
            }
        }

        public static void TextBoxPreviewArrowKeyDown(Object sender, KeyEventArgs e)
        {
            TextBox box = sender as TextBox;

            switch (e.Key)
            {
                case Key.Up:
                    // Up/Down always leave the text box, whatever its content.
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    e.Handled = true;
                    break;

                case Key.Down:
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    e.Handled = true;
                    break;

                case Key.Left:
                    // Left/Right leave the box only when it is empty; otherwise they stay
                    // unhandled so the caret can move inside the text.
                    if (box.Text == String.Empty)
                    {
                        box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                        e.Handled = true;
                    }

                    break;

                case Key.Right:
                    if (box.Text == String.Empty)
                    {
                        box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                        e.Handled = true;
                    }
                    break;
            }
        }
    }
}
