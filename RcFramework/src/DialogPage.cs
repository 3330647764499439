/*
 * Base content control for dialog pages. It adds a title and two close-button settings as
 * dependency properties for a template to bind to, and a helper that puts keyboard focus back
 * inside the page. DialogTask builds on it and calls SetFocus once the page has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace PelvaNia.Framework
{
    public class DialogPage : ContentControl
    {
        #region DependecyProperty
        public static DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof(String),
                typeof(DialogPage));

        public String Title
        {
            get
            {
                return (String)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so the default is Visibility.Visible; DialogTask lets
        /// Escape close the dialog only while this is Visible.
        /// </summary>
        public static DependencyProperty CloseButtonVisibilityProperty =
            DependencyProperty.Register(
                "CloseButtonVisibility",
                typeof(Visibility),
                typeof(DialogPage));

        public Visibility CloseButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(CloseButtonVisibilityProperty);
            }
            set
            {
                SetValue(CloseButtonVisibilityProperty, value);
            }
        }

        /// <summary>
        /// No metadata is given, so this defaults to false.
        /// </summary>
        public static DependencyProperty CloseButtonIsEnabledProperty =
            DependencyProperty.Register(
                "CloseButtonIsEnabled",
                typeof(Boolean),
                typeof(DialogPage));

        public Boolean CloseButtonIsEnabled
        {
            get
            {
                return (Boolean)GetValue(CloseButtonIsEnabledProperty);
            }
            set
            {
                SetValue(CloseButtonIsEnabledProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// The page itself takes no focus and is skipped by Tab, so focus lands on its content.
        /// </summary>
        public DialogPage() : base()
        {
            Focusable = false;
            IsTabStop = false;
        }

        #region Methods

        /// <summary>
        /// First asks for the element recorded as focused on this page, which is set when the page
        /// is a focus scope as DialogTask.ShowDialog makes it, and focuses that. Otherwise it moves
        /// focus one step forward from the element that has keyboard focus, returning false when no
        /// UIElement has it.
        /// </summary>
        public bool SetFocus()
        {
            // Look for current focused element
            IInputElement e = FocusManager.GetFocusedElement(this);
            if (e != null)
            {
                return e.Focus();
            }

            // Get current focused element and attempt to move focus
            var focusedElement = Keyboard.FocusedElement as UIElement;
            var tr = new TraversalRequest(FocusNavigationDirection.Next);

            return (focusedElement != null && focusedElement.MoveFocus(tr));
        }
        #endregion
    }
}
