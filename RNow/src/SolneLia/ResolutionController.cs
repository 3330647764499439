/*
 * Checks at start that the primary screen is at least 1280 by 690; if it is smaller, it shows a
 * localized OK-only dialog and returns false.
 */
using System.Windows;

namespace SolneLia
{
    /// <summary>
    /// Start check: the primary screen must hold the main window's minimum size (1280 x 690).
    /// </summary>
    public static class ResolutionController
    {
        public static bool CheckMinimumDisplayRequirement()
        {
            // Both sizes must meet the minimum, so 1366 x 680 fails on height.
            if (SystemParameters.PrimaryScreenWidth >= 1280 && SystemParameters.PrimaryScreenHeight >= 690)
                return true;

            Application app = Application.Current;
            new DialogBase()
            {
                Title = app.FindResource("RcsAppTitle") as string,
                showCancelButton = false,
                okButtonText = app.FindResource("TextCommon.Ok") as string,
                msgAbstractText = app.FindResource("ResolutionDlg.msg1") as string,
                messageText = app.FindResource("ResolutionDlg.msg2") as string,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            }.ShowDialog();
            // Returned only after the user closes the modal dialog.
            return false;
        }
    }
}
