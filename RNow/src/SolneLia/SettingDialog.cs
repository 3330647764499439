/*
 * Settings dialog that loads the shared preferences and media-manager settings into its controls,
 * then validates and saves them on OK. It also offers license authorization and revocation for all
 * content the media manager knows. Slow work runs on background threads: moving the media
 * location, requesting licenses and deleting licenses. These threads show or hide a busy spinner
 * through the dispatcher, then switch to the UI thread to close the dialog or show a result
 * message. The dialog ends through EndDialogCommand, either right away or after that background
 * work finishes.
 */
#region Using directives

using Framework;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using SettingsAndPrefs;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using Welrano.RCPlugin.Venue;
using System.Threading;
using PelvaNia.Framework;
using MessageBox = Welrano.RCPlugin.Venue.MessageBox;
#endregion

namespace SolneLia
{
    /// <summary>
    /// Interaction logic for SettingDialog.xaml
    /// </summary>
    public partial class SettingDialog
    {
        #region Member variables

        /// <summary>
        /// Shared preferences instance. It is restored from storage when the dialog is built and
        /// saved back only when OK passes validation.
        /// </summary>
        private Preferences preference;

        #endregion

        #region Constructor and Destructor

        public SettingDialog()
        {
            // Restore runs before any control is filled from the preferences below, so the
            // controls show the stored values.
            preference = Preferences.CurrentPreferences;
            preference.Restore();
			InitializeComponent();

            string version = CommonUtility.GetAppVersion();
            version = version.Substring(0, version.LastIndexOf('.'));

			// build version
            VersionTextBlock.Text = version + "." + Settings.Registry.TLA;
			BuildTextBlock.Text = Settings.BuildVersion;

            // The combo box index is cast straight to the download mode enum, so the order of the
            // items must match the enum's numeric values.
            DownloadOptionsComboBox.SelectedIndex = (int)preference.DownloadMode;
            ShowOnlyRentalCheckBox.IsChecked = preference.ShowOnlyRental;

            // Update advanced settings
            DownloadLocationTextBox.Text = MediaManagerSettings.MediaLoc;
            DownloadPortableFirstCheckBox.IsChecked = MediaManagerSettings.DownloadPortableFirst;
            DeleteExpiredRentalsCheckBox.IsChecked = MediaManagerSettings.DeleteExpiredRentals;

            CancelButton.Focus();
        }
        #endregion

        /// <summary>
        /// Nothing is saved unless ValidateSettings passes. If the combo box has no selection (-1),
        /// the download mode falls back to the enum value 1. After saving, the expired-content
        /// deletion service is started or stopped to match the new flag. The media location is then
        /// either applied on a background thread, which ends the dialog when it finishes, or the
        /// dialog ends at once.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Validate the entered settings first
            if (!ValidateSettings())
                return;

            // Save preference
            preference.DownloadMode = (EnumDownloadMode)(DownloadOptionsComboBox.SelectedIndex != -1 ? DownloadOptionsComboBox.SelectedIndex : 1);
            // IsChecked is a nullable bool; an indeterminate (null) state leaves the stored
            // preference unchanged.
            if (ShowOnlyRentalCheckBox.IsChecked != null)
                preference.ShowOnlyRental = ShowOnlyRentalCheckBox.IsChecked.Value;
            preference.Save();

            //Save Advanced settings
            if (DownloadPortableFirstCheckBox.IsChecked != null)
                MediaManagerSettings.DownloadPortableFirst = DownloadPortableFirstCheckBox.IsChecked.Value;
            MediaManagerSettings.DeleteExpiredRentals = DeleteExpiredRentalsCheckBox.IsChecked.Value;
            MediaManagerSettings.Save();

            //Start or Stop the delete expired contents service based on new settings
            MediaManager.MediaService.Instance.StartDeleteExpired(MediaManagerSettings.DeleteExpiredRentals);

            // The entered path is normalized before it is compared. The location is reapplied when
            // it differs, ignoring case, from the stored setting. It is also reapplied when the
            // stored setting differs from the location the media service currently reports, so the
            // service is brought back in line even if the text did not change.
            string normalizedLocation = GetMediaLocation(DownloadLocationTextBox.Text);
            if (String.Compare(MediaManagerSettings.MediaLoc, normalizedLocation, true) != 0
                || String.Compare(MediaManagerSettings.MediaLoc, MediaManager.MediaService.Instance.GetMediaLocation(), true) != 0)
            {
                // Save the changes (after normalization) into the settings
                MediaManagerSettings.MediaLoc = normalizedLocation;
                // Worker sequence: show the spinner, apply the location to the media service off
                // the UI thread, then hide the spinner. It then uses a blocking Dispatcher.Invoke
                // to end the dialog, so the dialog is closed from its own thread.
                ThreadStart threadStart = delegate
                {
                    ShowBusySpinner(true);
                    MediaManager.MediaService.Instance.SetMediaLocation(MediaManagerSettings.MediaLoc);
                    ShowBusySpinner(false);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(
                        delegate
                        {
                            EndDialogCommand.Execute(0, this);
                            
                            return null;
                        }), null);
                };

                // As a background thread it does not keep the process alive if the application
                // exits before the location change finishes.
                Thread thread = new Thread(threadStart);
                thread.IsBackground = true;
                thread.Priority = ThreadPriority.Normal;
                thread.Start();
            }
            else
            {
                // Location unchanged and already in effect, so the dialog can end without any
                // background work.
                EndDialogCommand.Execute(0, this);
            }
        }

        ///<summary>
        /// Show/Hide the busy spinner
        ///</summary>
        ///<param name="show"></param>
        private void ShowBusySpinner(bool show)
        {
            // Safe to call from the worker threads because the change is queued on the UI thread
            // with BeginInvoke, which returns without waiting. The show and hide calls and the
            // worker's later Invoke all use Normal priority, so they run on the UI thread in the
            // order they were issued.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(
                delegate
                {
                    // One chained assignment gives IsCancel and CloseButtonIsEnabled the same
                    // value. While the spinner shows, Cancel no longer acts as the cancel button
                    // and the close button is disabled, so the dialog cannot be dismissed
                    // mid-operation.
                    CloseButtonIsEnabled = (CancelButton.IsCancel = !show);
                    BusySpinner.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                    Spinner.AutoShow = show;

                    return null;
                }), null);
        }


        ///<summary>
        /// Normalize the path string
        ///</summary>
        ///<param name="path"></param>
        ///<returns></returns>
        string GetMediaLocation(string path)
        {
            // Forward slashes become backslashes, then each run of backslashes collapses to one.
            // For example, "C:/Data//Media" becomes "C:\Data\\Media" and then "C:\Data\Media". The
            // UNC check looks at the slash-converted input, so both "\\srv\share" and
            // "//srv/share" count as UNC. After collapsing to "\srv\share", one backslash is put
            // back at the front. The normalized form is returned only if that directory exists;
            // otherwise the result is the slash-converted but uncollapsed input, trimmed.
            string normalizedPath = String.Empty;
            // Normalize            
            path = path.Replace(@"/", @"\");
            // Replace multiple occurrences with single '\'
            normalizedPath = System.Text.RegularExpressions.Regex.Replace(path, @"([\\]+)", @"\");

            //If the path is UNC transform it back
            if (path.StartsWith(@"\\"))
                normalizedPath = normalizedPath.Insert(0, @"\");

            //Cross check if the path is now valid
            if (Directory.Exists(normalizedPath))
                return normalizedPath.Trim();
            
            //Can't normalize to a valid directory path.            
            return path.Trim();
        }

        /// <summary>
        /// Checks the raw text box value, not its normalized form: first that the folder exists,
        /// then that it can be written to. On the first failure it shows the matching message and
        /// returns false, which keeps the dialog open with nothing saved.
        /// </summary>
        bool ValidateSettings()
        {
            string path = DownloadLocationTextBox.Text;

            if (!Directory.Exists(path))
            {
                MessageBox.ShowEx(this.FindResource("DownloadLoc.Title1") as String, this.FindResource("TextCommon.Ok") as String,
                                  new string[]{TextFormatter.CreateBold(this.TryFindResource("DownloadLoc.FolderInvalidHeader") as String), 
                                                                  this.FindResource("DownloadLoc.FolderInvalidBody1") as String,
                                                                  this.FindResource("DownloadLoc.FolderInvalidBody2") as String});
                return false;
            }

            if (!IsDirectoryWritable(path))
            {
                MessageBox.ShowEx(this.FindResource("DownloadLoc.Title2") as String, this.FindResource("TextCommon.Ok") as String,
                                  new string[]{TextFormatter.CreateBold(this.TryFindResource("DownloadLoc.FolderWriteProtectedHeader") as String), 
                                                                   this.FindResource("DownloadLoc.FolderWriteProtectedBody1") as String,
                                                                   this.FindResource("DownloadLoc.FolderWriteProtectedBody2") as String});
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests write access by creating and then deleting a file with a new GUID as its name, so
        /// it cannot clash with an existing file. Only access, security and unsupported-path
        /// exceptions are caught, logged and turned into false. Any other exception type passes up
        /// to the OK click handler.
        /// </summary>
        bool IsDirectoryWritable(string path)
        {
            bool fWritable = false;

            try
            {
                // Generate a non-existent file name
                string filePath = "";
                // A separator is added only when the path does not already end with one.
                if (path.EndsWith(@"\"))
                    filePath = path + Guid.NewGuid().ToString();
                else
                    filePath = path + @"\" + Guid.NewGuid().ToString();

                // Attempt to Create a file on the path
                FileInfo fi = new FileInfo(filePath);
                FileStream fs = fi.Create();
                fs.Close();
                fs.Dispose();
                // The stream is closed before the delete, so the test file is removed again. The
                // flag is set only after both the create and the delete have succeeded.
                fi.Delete();
                fWritable = true;
            }
            catch (UnauthorizedAccessException e)
            {
                UTrace.TraceOut.Error(e);
            }
            catch (System.Security.SecurityException e)
            {
                UTrace.TraceOut.Error(e);
            }
            catch (NotSupportedException e)
            {
                UTrace.TraceOut.Error(e);
            }

            return fWritable;
        }

        /// <summary>
        /// Opens the account settings page when the silent connectivity check passes. Otherwise it
        /// shows a two-button prompt; a true result calls this handler again with null arguments.
        /// This repeats until the connection works or the prompt returns false.
        /// </summary>
        private void AccountBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CommonUtility.SilentCheckInternet())
            {
                Uri Url = new Uri(UrlRedirectSettings.AccountSettingsURL);

                CommonUtility.BrowserNavigateTo(Url, TryFindResource("AccountSettings.Title") as String);
            }
            else if (MessageBox.ShowEx(this.FindResource("TextCommon.NoInternetHeader") as String, MessageBox.CancelButtonDirection.Left, false, true, true, this.FindResource("TextCommon.TryAgain") as String, this.FindResource("TextCommon.Cancel") as String,
                    TextFormatter.CreateBold(this.TryFindResource("TextCommon.NoInternet1") as String), 
                    this.FindResource("TextCommon.NoInternet2") as String))
            {
                AccountBtn_Click(null,null);
            }
        }

        /// <summary>
        /// Shows the legal notice RTF from the entry assembly's folder as a modal dialog with a
        /// single OK button and no handler.
        /// </summary>
        void LegalBtn_Click(object sender, RoutedEventArgs e)
        {
            ViewRtfDialog dlg = new ViewRtfDialog();
            dlg.Title = this.FindResource("LegalDlg.Title") as String;
            dlg.SetOkButton(this.FindResource("TextCommon.Ok") as String, null, true, true);
            dlg.RtfFileName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\ValletraNow_Legal.rtf";
            dlg.ShowDialog();
        }

        /// <summary>
        /// Same viewer and license file as the license window, but it only has an OK button, so
        /// viewing the file here records no acceptance.
        /// </summary>
        void EULABtn_Click(object sender, RoutedEventArgs e)
        {
            ViewRtfDialog dlg = new ViewRtfDialog();
            dlg.Title = this.FindResource("RcsEULATitle") as String;
            dlg.SetOkButton(this.FindResource("TextCommon.Ok") as String, null, true, true);
            dlg.RtfFileName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\ValletraNow.EULA.rtf";
            dlg.ShowDialog();
        }
        /// <summary>
        /// Ends the dialog without saving; values changed in the controls are not written to
        /// preferences or settings.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            EndDialogCommand.Execute(0, this);
        }

        /// <summary>
        /// Requests a license for each content item that does not already have one and counts how
        /// many requests succeed. It returns 0 when the content list is null or empty. The count
        /// starts at zero and only goes up, so the result is never negative.
        /// </summary>
        private int AuthorizeMachine()
        {
            // Get all the rentals from the media manager
            int iLicensesAuthorized = 0;  
           MediaManager.Content[] rentals = MediaManager.ContentManager.AllContent;
           if (rentals != null && rentals.Length > 0)
           {
               foreach (MediaManager.Content content in rentals)
               {
                    if (!MediaManager.LicenseManager.HaveLicense(content.ContentID)) 
                    {
                        if (MediaManager.LicenseManager.GetLicense(content.ContentID))
                            ++iLicensesAuthorized;
                    }
               }
           }

           return (iLicensesAuthorized);
        }

        /// <summary>
        /// Deletes the license of each content item that has one. Each call uses the license URL
        /// and pass ID of the pass looked up by content ID, plus the app GUID, the content file's
        /// full path and its assert type. Successful deletions are counted. Any exception stops the
        /// loop, is logged, and returns -1, even if some licenses were already deleted. Null or
        /// empty content gives 0.
        /// </summary>
        private int RevokeMachine()
        {
            int iLicensesRevoked = 0;
            MediaManager.Content[] rentals = MediaManager.ContentManager.AllContent;
            if (rentals != null && rentals.Length > 0)
            {
                long deleteLicensesStatus = -1;
                try
                {
                    foreach (MediaManager.Content content in rentals)
                    {
                        if (MediaManager.LicenseManager.HaveLicense(content.ContentID))  
                        {
                            MediaManager.Pass pass = MediaManager.ContentManager.GetPassByContentId(content.ContentID);
                            
                            if (MediaManager.LicenseManager.DeleteLicense(pass.Sku.LicenseUrl, pass.PassId,
                                MediaManagerSettings.AppGuid, Path.Combine(content.FilePath, content.FileName),
                                content.AssertType, out deleteLicensesStatus))
                                ++iLicensesRevoked;     
                        }
                    }
                }
                catch (Exception ex)
                {
                    UTrace.TraceOut.Error("delete license error: {0}",ex.Message);
                    return -1; 
                }
            }

            return iLicensesRevoked;
        }

        /// <summary>
        /// Shows a message and returns when offline; otherwise asks for Yes/No confirmation. After
        /// a Yes, it runs AuthorizeMachine on a background thread behind the spinner, then shows
        /// the result on the UI thread.
        /// </summary>
        private void AuthorizeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!CommonUtility.SilentCheckInternet())
            {
                // No internet. Inform user and bail out
                MessageBox.ShowEx(this.FindResource("TextCommon.NoInternetHeader") as String, this.FindResource("TextCommon.Ok") as String,
                    TextFormatter.CreateBold(this.TryFindResource("TextCommon.NoInternet1") as String), 
                    this.FindResource("TextCommon.NoInternet2") as String);
                return;
            }

            bool bResult = MessageBox.ShowEx(this.FindResource("SettingDlg.AuthorizeTitle") as String, MessageBox.CancelButtonDirection.Left, false, true, true, this.FindResource("TextCommon.Yes") as String, this.FindResource("TextCommon.No") as String,
                    TextFormatter.CreateBold(this.FindResource("SettingDlg.AuthorizeConfirmMsg1") as String),
                    this.FindResource("SettingDlg.AuthorizeConfirmMsg2") as String);

            if (!bResult) 
                return;

            new Thread(new ThreadStart(delegate
            {
                ShowBusySpinner(true);
                int nAuthorized = AuthorizeMachine();
                ShowBusySpinner(false);

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(
                    delegate
                    {
                        if (nAuthorized >= 0) 
                        {
                            // Success
                            string strLicenseText = "";																
                            // The follow-up text depends on the count: 0 and 1 use their own fixed
                            // strings, and larger counts are formatted in. For example, 3
                            // authorized puts "3" into the plural resource.
                            if (nAuthorized == 0)
                                strLicenseText = this.FindResource("SettingDlg.AuthorizeSuccessMsg2_zero") as String;
                            else if (nAuthorized == 1)
                                strLicenseText = this.FindResource("SettingDlg.AuthorizeSuccessMsg2_one") as String;									
                            else
                                strLicenseText = String.Format(this.FindResource("SettingDlg.AuthorizeSuccessMsg2") as String, nAuthorized.ToString());

                            MessageBox.ShowEx(this.FindResource("SettingDlg.AuthorizeTitle") as String, this.FindResource("TextCommon.Ok") as String,
                            TextFormatter.CreateBold(this.FindResource("SettingDlg.AuthorizeSuccessMsg1") as String),
                            strLicenseText);  
                        }
                        else 
                        {
                            // Failure
                            MessageBox.ShowEx(this.FindResource("SettingDlg.AuthorizeTitle") as String, this.FindResource("TextCommon.Ok") as String,
                               TextFormatter.CreateBold(this.FindResource("SettingDlg.AuthorizeFailMsg1") as String),
                               "");  
                           }

                        return null;
                    }), null);
            })) {IsBackground = true, Priority = ThreadPriority.Normal}.Start();
        }

        /// <summary>
        /// Same flow as authorization, but the confirmation prompt puts its cancel button on the
        /// right and passes true as the first flag. The worker runs RevokeMachine and then reports
        /// the result on the UI thread.
        /// </summary>
        private void RevokeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!CommonUtility.SilentCheckInternet())
            {
                // No internet. Inform user and bail out
                MessageBox.ShowEx(this.FindResource("TextCommon.NoInternetHeader") as String, this.FindResource("TextCommon.Ok") as String,
                    TextFormatter.CreateBold(this.TryFindResource("TextCommon.NoInternet1") as String), 
                    this.FindResource("TextCommon.NoInternet2") as String);
                return;
            }

            bool bResult = MessageBox.ShowEx(this.FindResource("SettingDlg.DeauthorizeTitle") as String,
                                             MessageBox.CancelButtonDirection.Right, true, true, true,
                                             this.FindResource("TextCommon.Yes") as String,
                                             this.FindResource("TextCommon.No") as String,
                                             TextFormatter.CreateBold(
                                                 this.FindResource("SettingDlg.DeauthorizeConfirmMsg1") as String),
                                             this.FindResource("SettingDlg.DeauthorizeConfirmMsg2") as String);

            if (!bResult) 
                return;

            new Thread(new ThreadStart(delegate
            {
                ShowBusySpinner(true);
                int nLicensesRevoked = RevokeMachine();
                ShowBusySpinner(false);

                // Take control back to the main UI thread and show a success/failure message
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(
                    delegate
                    {
                        string strDlgMessage = "";
                        string strDlgMessageContinued = "";

                        // Result mapping: -1 means failure, 0 means no licenses were found, and a
                        // positive count means success. Success adds singular or formatted plural
                        // follow-up text; for example, 4 formats "4" into the plural resource.
                        if (nLicensesRevoked == -1)
                            strDlgMessage = this.FindResource("SettingDlg.DeauthorizeFailure") as String;					
                        else if (nLicensesRevoked == 0) 							
                            strDlgMessage = this.FindResource("SettingDlg.DeauthorizeNoLicenses") as String;						
                        else if (nLicensesRevoked > 0) 
                        { 							
                            strDlgMessage = this.FindResource("SettingDlg.DeauthorizeSuccess1") as String;					
                            if (nLicensesRevoked == 1)
                                strDlgMessageContinued = this.FindResource("SettingDlg.DeauthorizeSuccess2_one") as String;
                            else
                                strDlgMessageContinued = String.Format(this.FindResource("SettingDlg.DeauthorizeSuccess2") as String, nLicensesRevoked.ToString());	
                        }
                        // For -1 and 0 the follow-up text stays empty, so the bold header line
                        // carries the whole message.
                        MessageBox.ShowEx(this.FindResource("SettingDlg.DeauthorizeTitle") as String, this.FindResource("TextCommon.Ok") as String,
                            TextFormatter.CreateBold(strDlgMessage),
                            strDlgMessageContinued);  
                        return null;
                    }), null);
            })) {IsBackground = true, Priority = ThreadPriority.Normal}.Start();
        }

        /// <summary>
        /// Arrow-key handling is passed to a shared helper so the combo box and text boxes move
        /// focus the same way.
        /// </summary>
        void DownloadOptionsComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ArrowKeyNavigator.ComboBoxPreviewArrowKeyDown(sender, e);
        }

        void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ArrowKeyNavigator.TextBoxPreviewArrowKeyDown(sender, e);
        }
    }
}
