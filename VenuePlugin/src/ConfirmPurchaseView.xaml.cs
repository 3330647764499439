/*
 * Code-behind for a WPF page that confirms a single purchase or rental of a title. The constructor
 * picks the product whose purchase type matches the request and records its SKU, price and whether
 * it offers a portable asset. On load, the page reads the prepaid balance and fills three bound
 * message properties. A purchase click disables the button and runs the sign-in check, purchase
 * call and download steps on a background thread. That thread reaches the UI through the
 * Dispatcher, both for modal dialogs and to restore the button on every exit path.
 */
using Framework;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using Valletra.Venue.CNDownloadAPI;
using Valletra.Venue;
using PelvaNia.Framework;
using Welrano.PluginFramework;
using Welrano.RCPlugin.Venue.CNBrowseAPI;

namespace Welrano.RCPlugin.Venue
{
	/// <summary>
	/// Interaction logic for ConfirmPurchaseView.xaml
	/// </summary>
	public partial class ConfirmPurchaseView : System.Windows.Controls.Page
	{
        #region UI
        /// <summary>
        /// Bound headline text, built by InitializeMessages from the purchase-type word and
        /// SkuPrice. Its default is "" so bindings show nothing before Loaded runs.
        /// </summary>
        public static readonly DependencyProperty PurchaseMessageProperty =
            DependencyProperty.Register("PurchaseMessage", typeof(string), typeof(ConfirmPurchaseView),
            new UIPropertyMetadata(""));
        /// <summary>
        /// Bound payment-method text. It is rebuilt by InitializeMessages on load and again after
        /// the billing form closes in UpdateBillingInfo.
        /// </summary>
        public static readonly DependencyProperty CCMessageProperty =
            DependencyProperty.Register("CCMessage", typeof(string), typeof(ConfirmPurchaseView),
            new UIPropertyMetadata(""));

        /// <summary>
        /// Bound rating warning. It stays empty unless the listing's rating is "R", "NC17" or "NR".
        /// </summary>
        public static readonly DependencyProperty RatingWarningProperty = DependencyProperty.Register(
             "RatingWarning", typeof(string), typeof(ConfirmPurchaseView), new UIPropertyMetadata(""));
        #endregion

        /// <summary>
        /// Prepaid balance in currency units, set only in the Loaded handler and only when the
        /// service reports a positive balance. It stays 0 if the call throws, so the page falls
        /// back to the single-button layout.
        /// </summary>
        private decimal m_balance;
        /// <summary>
        /// Set at the start of each purchase click and read by the worker thread to choose the
        /// "yes" or "no" argument of doPurchaseSavedbilling.
        /// </summary>
        private bool m_IsPayWithGiftCode;
		
        /// <summary>
        /// Parameterless constructor that only builds the visual tree. It leaves PurchaseData null
        /// and hooks no Loaded handler, so InitializeMessages and GetThumbnail never run and all
        /// messages keep their empty defaults.
        /// </summary>
        public ConfirmPurchaseView() : base()
        {
            InitializeComponent();
        }

		public ConfirmPurchaseView(PurchaseData data) : base()
		{
            // The product scan below reads PurchaseData, so it must be assigned first.
            this.PurchaseData = data;

            // SkuID 0 means no matching product. PurchaseButton_Click tests for this and shows the
            // generic error instead of buying.
            SkuID = 0;
            SkuPrice = 0;
            HasPortable = false;
            if (this.PurchaseData != null)
            {
                foreach (ProductListing product in this.PurchaseData.TitleListing.AvailableProducts)
                {
                    // Only the first product whose PurchaseType equals the requested one is used,
                    // and the break stops the scan there. For example, with a buy product listed
                    // before a rent product and a rent request, the buy entry is skipped and the
                    // rent SKU and price are taken.
                    if (product.PurchaseType == this.PurchaseData.PurchaseType)
                    {
                        SkuID = product.SkuID;
                        SkuPrice = product.Price;
                        // HasPortable becomes true if any asset of the chosen product is PORTABLE.
                        // Later it decides whether a portable copy is fetched right after
                        // purchase.
                        foreach (FileProfile profile in product.AvailableAssets)
                        {
                            if (profile == FileProfile.PORTABLE)
                            {
                                HasPortable = true;
                            }
                        }
                        break;
                    }
                }
            }
			// Loaded triggers the balance lookup and message setup, which need the named controls
			// and resources to exist.
			this.Loaded += new RoutedEventHandler(ConfirmPurchaseView_Loaded);
            this.Unloaded += new RoutedEventHandler(ConfirmPurchaseView_Unloaded);
			
            InitializeComponent();

            // Both logos are optional. A null image leaves the XAML default Source in place.
            System.Windows.Media.Imaging.BitmapImage img = SettingsAndPrefs.PartnerBrandLoader.GetPartnerLogo(SettingsAndPrefs.Settings.Registry.TLA);
            if (img != null)
            {
                PartnerLogo.Source = img;
            }
            img = SettingsAndPrefs.PartnerBrandLoader.GetBrandLogo();
            if (img != null)
            {
                BrandLogo.Source = img;
            }
        }

        #region Spinner

        /// <summary>
        /// Set only through the constructor. Null when the page is built with the parameterless
        /// constructor.
        /// </summary>
        public PurchaseData PurchaseData
        {
            get;
            private set;
        }

        /// <summary>
        /// Runs each time the page is loaded. It fetches the thumbnail, then the balance, and only
        /// after that builds the messages, because InitializeMessages chooses its layout from
        /// m_balance.
        /// </summary>
        private void ConfirmPurchaseView_Loaded(object sender, RoutedEventArgs e)
        {
            GetThumbnail();
            try
            {
                PPCardBalanceResponse ppbalance = AuthenticationService.DownloadAPI.showPrePaidCardBalance();
                // The service balance is divided by 100.0, so a reported 1250 becomes 12.5. Zero
                // or negative values leave m_balance unchanged.
                if (ppbalance.Balance > 0)
                {
                    m_balance = (decimal)(ppbalance.Balance / 100.0);
                }
            }
            catch (Exception ex)
            {
                UTrace.TraceOut.Critical(ex);
            }
            InitializeMessages();
            _PurchaseButton.IsEnabled = true;
            _PurchaseButton.Focus();
        }

        private void ConfirmPurchaseView_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Uses BeginInvoke, so the worker thread can toggle the spinner without waiting for the UI
        /// thread. Requests queue in call order, which keeps a show followed by a hide in sequence.
        /// </summary>
        private void ShowBusySpinner(bool show)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
            {
                BusySpinner.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                Spinner.AutoShow = show;
                return null;
            }), null);
        }
        #endregion

        /// <summary>
        /// Builds the three bound messages from PurchaseData, m_balance and the saved billing info.
        /// With no PurchaseData all three are cleared.
        /// </summary>
        private void InitializeMessages()
        {
            if (this.PurchaseData != null)
            {
                string purchaseMsgTemplate = TryFindResource("Confirm.PurchaseMessage") as string;
                string purchaseType = TryFindResource("Confirm.Buy") as string;
                // The purchase-type word defaults to the Confirm.Buy resource. The rent type
                // switches it to Confirm.Rent, and every other type stays on Buy.
                if (PurchaseData.PurchaseType == StreamAPIPurchaseType.rent)
                    purchaseType = TryFindResource("Confirm.Rent") as string;
                PurchaseMessage = string.Format(purchaseMsgTemplate, purchaseType, SkuPrice);

                // A positive balance swaps the layout: the plain purchase button is hidden and the
                // credit and gift-code buttons are shown. The text then lists the balance, plus
                // the last-four line when the balance is below SkuPrice.
                if (m_balance > 0)
                {
                    _PurchaseButton.Visibility = Visibility.Collapsed;
                    _PuchaseWithCreditButton.Visibility = Visibility.Visible;
                    _PuchaseWithGiftCodeButton.Visibility = Visibility.Visible;
                    // Balance equal to the price counts as enough. For example, a balance of 3.99
                    // against a price of 3.99 takes this branch and shows no ShortMoney line.
                    if (m_balance >= SkuPrice)
                    {
                        CCMessage = TryFindResource("Confirm.PaymentMethod") + "\n"
                            + string.Format(TryFindResource("Confirm.Balance") as string, m_balance);
                    }
                    else
                    {
                        BillingInfo billingInfo = null;
                        // The return code of GetBillingInfo is ignored here. Only a null
                        // billingInfo drops the ShortMoney line, whereas the branch below also
                        // requires a result of 0.
                        AuthenticationService.Instance.GetBillingInfo(out billingInfo);
                        string payment = (null != billingInfo)
                            ? string.Format(TryFindResource("Confirm.ShortMoney") as string, billingInfo.CCLastFour)
                            : String.Empty;
                        CCMessage = TryFindResource("Confirm.PaymentMethod") + "\n"
                            + string.Format(TryFindResource("Confirm.Balance") as string, m_balance) + "\n"
                            + payment;
                    }
                }
                else
                {
                    string ccMsgTemplate = TryFindResource("Confirm.CCMessage") as string;
                    BillingInfo billingInfo = null;
                    int result = AuthenticationService.Instance.GetBillingInfo(out billingInfo);
                    // Only a zero result with non-null billing info produces the card text. Any
                    // other result leaves CCMessage empty.
                    if ((result == 0) && (null != billingInfo))
                    {
                        CCMessage = string.Format(ccMsgTemplate, billingInfo.CCLastFour);
                    }
                    else
                    {
                        CCMessage = String.Empty;
                    }
                }

                // Rating strings are compared exactly and case-sensitively. Any value other than
                // "R", "NC17" or "NR" clears the warning.
                if ((PurchaseData.TitleListing.MPAARating == "R") ||
                    (PurchaseData.TitleListing.MPAARating == "NC17"))
                {
                    RatingWarning = TryFindResource("Confirm.Warn_Rating") as string;
                }
                else if (PurchaseData.TitleListing.MPAARating == "NR")
                {
                    RatingWarning = TryFindResource("Confirm.Warn_Unrated") as string;
                }
                else
                {
                    RatingWarning = String.Empty;
                }
            }
            else
            {
                PurchaseMessage = String.Empty;
                CCMessage = String.Empty;
                RatingWarning = String.Empty;
            }
        }

        /// <summary>
        /// Both PurchaseData and its TitleListing must be present. Otherwise the thumbnail control
        /// is left as declared in XAML.
        /// </summary>
        private void GetThumbnail()
        {
            if ((null != PurchaseData) && (null != PurchaseData.TitleListing))
            {
                ThumbnailCacheVenue cache = new ThumbnailCacheVenue(PurchaseData.TitleListing);
                cache.SetThumbnail(thumbnail);
            }
        }

        public string PurchaseTitle
        {
            // Joins the title name and rating with the rating in parentheses. A name "Title" with
            // rating "R" gives "Title (R)".
            get { return String.Format("{0} ({1})", this.PurchaseData.TitleListing.TitleName, this.PurchaseData.TitleListing.MPAARating);}
        }
        
        public string PurchaseMessage
        {
            get { return (string)GetValue(PurchaseMessageProperty); }
            set { SetValue(PurchaseMessageProperty, value); }
        }

        public string CCMessage
        {
            get { return (string)GetValue(CCMessageProperty); }
            set { SetValue(CCMessageProperty, value); }
        }

        public string RatingWarning
        {
            get { return (string)GetValue(RatingWarningProperty); }
            set { SetValue(RatingWarningProperty, value); }
        }

        /// <summary>
        /// Zero until a matching product is found in the constructor. It is the SKU sent to
        /// doPurchaseSavedbilling.
        /// </summary>
        int SkuID { get; set; }

        /// <summary>
        /// Shown in the purchase message and compared against m_balance to decide whether the
        /// ShortMoney line appears.
        /// </summary>
        decimal SkuPrice { get; set; }

        bool HasPortable
        {
            get;
            set;
        }

        private MessageDialog _MessageDialog;
        /// <summary>
        /// Holds the dialog content only while ShowDialog is showing it, and is reset to null once
        /// the dialog returns.
        /// </summary>
        private MessageDialog MessageDialog
        {
            get { return _MessageDialog; }
            set { _MessageDialog = value; }
        }

        /// <summary>
        /// Every text argument is a resource key, not display text. The method runs synchronously
        /// on the UI thread through Dispatcher.Invoke, so a worker-thread caller blocks until the
        /// user closes the dialog and then receives the dialog's result. Callers treat 0 as
        /// declining and any other value as going ahead.
        /// </summary>
        private int ShowDialog(string title, string mainInstruction, string message, string message2, string button1Text, string button2Text, bool showButton2, MessageDialog.ButtonBehaviors buttonBehaviors)
        {
            // Returned unchanged as -1 only if the dispatched callback never assigns it.
            int result = -1;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
            {
                MessageDialog = new MessageDialog();
                // An empty mainInstruction or message2 key skips the lookup, so those dialog
                // fields keep their defaults.
                if (!String.IsNullOrEmpty(mainInstruction))
                {
                    MessageDialog.MainInstruction = TryFindResource(mainInstruction) as string;
                }
                MessageDialog.Message = TryFindResource(message) as string;
                if (!String.IsNullOrEmpty(message2))
                {
                    MessageDialog.Message2 = TryFindResource(message2) as string;
                }
                MessageDialog.Button1Text = TryFindResource(button1Text) as string;
                MessageDialog.Button2Text = TryFindResource(button2Text) as string;
                MessageDialog.ShowButton2 = showButton2;
                // With a single button, the behavior is forced to Button1IsCancel whatever the
                // caller passed.
                MessageDialog.ButtonBehavior = showButton2 ? buttonBehaviors : MessageDialog.ButtonBehaviors.Button1IsCancel;

                DialogTask dialog = new DialogTask();
                dialog.Style = TryFindResource("DialogTask") as Style;
                dialog.Content = MessageDialog;
                dialog.Title = TryFindResource(title) as string;

                result = dialog.ShowDialog();

                // Detaching the content and clearing the field lets the next call build a fresh
                // MessageDialog.
                dialog.Content = null;
                MessageDialog = null;

                return null;
            }), null);
            return result;
        }

        /// <summary>
        /// A one-button error dialog with the fixed error title and OK text. Only the message key
        /// varies.
        /// </summary>
        private int ShowError(string errorResourceString)
        {
            return ShowDialog("Confirm.ErrorTitle", String.Empty, errorResourceString, String.Empty, "TextCommon.Ok", String.Empty, false, MessageDialog.ButtonBehaviors.Button1IsCancel);
        }

        /// <summary>
        /// Maps an exception message to title and body keys by substring. Text containing "The
        /// remote name" gives the not-connected pair, text containing "clocks" gives the clock
        /// pair, and anything else keeps the timeout pair. All three share the cannot-contact main
        /// instruction.
        /// </summary>
        private int ShowExceptionError(string message)
        {
            string title = "Store.Error_TimeoutTitle";
            string body = "Store.Error_TimeoutExplain";
            if (message.Contains("The remote name"))
            {
                title = "Store.Error_NotConnectedTitle";
                body = "Store.Error_NotConnectedExplain";
            }
            else if (message.Contains("clocks"))
            {
                title = "Store.Error_ClockTitle";
                body = "Store.Error_ClockExplain";
            }
            return ShowDialog(title, "Store.Error_CannotContact", body, String.Empty, "TextCommon.Ok", String.Empty, false,
                              MessageDialog.ButtonBehaviors.Button1IsCancel);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the previous page without any purchase call.
            this.NavigationService.GoBack();
        }

        /// <summary>
        /// Shared by the purchase buttons. The UI-thread part checks preconditions and disables the
        /// button. The rest runs on a background thread so network calls and modal dialogs do not
        /// freeze the page, and each path ends by re-enabling and focusing the button.
        /// </summary>
        private void PurchaseButton_Click(object sender, RoutedEventArgs e)
        {
            bool downloading = false;                  // set to true if we initiate a download, in which case we don't tell user we can't download

            // The button's Content is compared with the gift-code button's resource text. Any
            // other content sets the flag to false, so the purchase call sends "no".
            Button button = (Button)sender;
            string purchaseWithGiftCode = TryFindResource("Confirm.PurchaseWithGiftCodeButton") as string;
            if (button.Content.Equals(purchaseWithGiftCode))
            {
                m_IsPayWithGiftCode = true;
            }
            else
            {
                m_IsPayWithGiftCode = false;
            }

            // A missing SKU or missing purchase data stops here with the generic error, before the
            // button is disabled.
            if ((SkuID == 0) || (null == PurchaseData))
            {
                ShowError("Confirm.Error_Generic");
                return;
            }

            // Disabled before the worker starts, which blocks a second click from launching a
            // parallel purchase.
            _PurchaseButton.IsEnabled = false;

            // Selecting the sign-in task happens on the UI thread before the worker starts. The
            // worker checks IsSignedIn again and, if the user is still not signed in, skips
            // straight to re-enabling the button.
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                EvbeTecStore.Instance.SelectTask(EvbeTecStore.Instance.VenueSignInKey);
            }

            Thread thread = new Thread(delegate()
            {
                bool bPurchased;
                BillingInfo billingInfo;
                if (AuthenticationService.Instance.IsSignedIn)
                {
                    ShowBusySpinner(true);
                    try
                    {
                        // Checks whether the title was already bought. The spinner is hidden while
                        // the already-purchased dialog is up and shown again if the user picks Buy
                        // Again.
                        bPurchased = AuthenticationService.DownloadAPI.checkForPurchasedTitle(PurchaseData.TitleListing.TitleID);
                        if (bPurchased)
                        {
                            ShowBusySpinner(false);
                            // Result 0 is the first button, Confirm.Cancel, which ends the attempt
                            // and restores the button. Any other result continues to the billing
                            // lookup.
                            if (ShowDialog("Confirm.Title_Purchased", "Confirm.Warn_MainInstruction", "Confirm.Warn_Message", String.Empty, "Confirm.Cancel", "Confirm.BuyAgain", true,
                                            MessageDialog.ButtonBehaviors.Button1IsCancel) == 0)
                            {
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
                                {
                                    _PurchaseButton.IsEnabled = true;
                                    _PurchaseButton.Focus();
                                    return null;
                                }), null);
                                return;
                            }
                            else
                            {
                                ShowBusySpinner(true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UTrace.TraceOut.Error(ex.Message);
                        ShowBusySpinner(false);
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
                        {
                            _PurchaseButton.IsEnabled = true;
                            _PurchaseButton.Focus();
                            return null;
                        }), null);
                        if (ex.InnerException != null)
                        {
                            UTrace.TraceOut.Error(ex.InnerException.Message);
                        }
                        ShowExceptionError(ex.Message);
                        return;
                    }

                    // The billing-info result selects the path below: 0 with data leads to the
                    // purchase call; 1, 2, 3 and 4 lead to specific dialogs; -2 is reported as a
                    // connection failure; anything else gets the generic error.
                    int result = AuthenticationService.Instance.GetBillingInfo(out billingInfo);
                    if ((0 == result) && (null != billingInfo))
                    {
                        try
                        {
                            PurchaseResponse purchaseResponse = null;
                            if (m_IsPayWithGiftCode)
                            {
                                // The third argument is "yes" only when the gift-code button was
                                // clicked. Both calls pass an empty second argument.
                                purchaseResponse = AuthenticationService.DownloadAPI.doPurchaseSavedbilling(SkuID, "", "yes");
                            }
                            else
                            {
                                purchaseResponse = AuthenticationService.DownloadAPI.doPurchaseSavedbilling(SkuID, "", "no");
                            }

                            if (0 == purchaseResponse.ResponseCode)
                            {
                                // A queued download is started when the preference is Always or
                                // Ask, or for any rental whatever the preference.
                                bool checkPortables = false;
                                if ((SettingsAndPrefs.EnumDownloadMode.Always == SettingsAndPrefs.Preferences.CurrentPreferences.DownloadMode) ||
                                    (SettingsAndPrefs.EnumDownloadMode.Ask == SettingsAndPrefs.Preferences.CurrentPreferences.DownloadMode))
                                {
                                    checkPortables = true;
                                }

                                if (checkPortables || (StreamAPIPurchaseType.rent == PurchaseData.PurchaseType))
                                {
                                    downloading = true;
                                    ListDownloadsAwaitingDeliveryByDeviceResponse listDownloadResponse;
                                    // Queueing the pass must succeed before polling. The delivered
                                    // items are handed to StartDownload together with HasPortable,
                                    // and a queue failure shows an error dialog.
                                    AssignPassToDownloadDestinationResponse assignResponse = AuthenticationService.DownloadAPI.queueDownload(purchaseResponse.PassID);
                                    if (0 == assignResponse.ResponseCode)
                                    {
                                        listDownloadResponse = AuthenticationService.DownloadAPI.pollForDownloads();
                                        // A non-zero poll response skips StartDownload without
                                        // showing any dialog.
                                        if (0 == listDownloadResponse.ResponseCode)
                                        {
                                            AuthenticationService.Instance.StartDownload(listDownloadResponse.ContentItems, HasPortable);
                                        }
                                    }
                                    else
                                    {
                                        ShowError("Confirm.Error_DownloadQueue");
                                    }
                                }

                                // In Immediate mode a title that has a portable asset is fetched
                                // straight away by pass ID. For example, with mode Immediate, a
                                // purchase type other than rent and HasPortable false, neither
                                // branch runs, downloading stays false and the NoPortable dialog
                                // appears.
                                if (HasPortable && (SettingsAndPrefs.Preferences.CurrentPreferences.DownloadMode == SettingsAndPrefs.EnumDownloadMode.Immediate))
                                {
                                    downloading = true;
                                    AuthenticationService.Instance.GetPortableByPass(purchaseResponse.PassID);
                                }
                                if (!downloading)
                                {
                                    ShowDialog("Confirm.NoPortable_Title", "Confirm.NoPortable_MainInstruction", "Confirm.NoPortable_Message", String.Empty,
                                        "TextCommon.Ok", String.Empty, false, MessageDialog.ButtonBehaviors.Button1IsCancel);
                                }

                                // back up out of details
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
                                {
                                    // Runs on the UI thread after a successful purchase. It goes
                                    // home, selects the library task, sends Back to it, and
                                    // refreshes the library only when no download was started.
                                    System.Windows.Input.RoutedCommand cmd = PluginCommands.HomeCommand;
                                    cmd.Execute(null, EvbeTecStore.Instance);

                                    TaskUI taskUI = EvbeTecStore.Instance.SelectTask(EvbeTecStore.Instance.VenueLibraryKey);
                                    cmd = PluginCommands.BackCommand;
                                    cmd.Execute(null, taskUI);
                                    if (!downloading)
                                    {
                                        cmd = PluginCommands.Refresh;
                                        cmd.Execute(null, taskUI);
                                    }
                                    return null;
                                }), null);
                            }
                            else if (1 == purchaseResponse.ResponseCode)
                            {
                                ShowDialog("Confirm.Error_Failed_Title", "Confirm.Error_Failed_MI", "Confirm.Error_Failed_Message", "Confirm.Error_Failed_Message2",
                                           "TextCommon.Ok", String.Empty, false, MessageDialog.ButtonBehaviors.Button1IsCancel);
                            }
                            else if (2 == purchaseResponse.ResponseCode)
                            {
                                ShowDialog("Confirm.Error_Failed_Title", "Confirm.Error_Failed_MI", "Confirm.Error_InvalidUser_Message", "Confirm.Error_InvalidUser_Message2",
                                           "TextCommon.Ok", String.Empty, false, MessageDialog.ButtonBehaviors.Button1IsCancel);
                                AuthenticationService.Instance.SignOut();
                            }
                            else if (((3 <= purchaseResponse.ResponseCode) && (5 >= purchaseResponse.ResponseCode)) ||
                                       (7 == purchaseResponse.ResponseCode) || (10 == purchaseResponse.ResponseCode))
                            {
                                if (0 != ShowDialog("Confirm.Error_CCDenied_Title", "Confirm.Error_CCDenied_MI", "Confirm.Error_CCDenied_Message", "Confirm.Error_CCDenied_Message2",
                                           "TextCommon.Cancel", "TextCommon.Ok", true, MessageDialog.ButtonBehaviors.Button1IsCancel))
                                {
                                    UpdateBillingInfo();
                                }
                            }
                            else if (6 == purchaseResponse.ResponseCode)
                            {
                                if (0 != ShowDialog("Confirm.Error_CCExpired_Title", "Confirm.Error_CCExpired_MI", "Confirm.Error_CCExpired_Message", "Confirm.Error_CCExpired_Message2", 
                                    "TextCommon.Cancel", "TextCommon.Ok", true, MessageDialog.ButtonBehaviors.Button1IsCancel))
                                {
                                    UpdateBillingInfo();
                                }
                            }
                            else if ((8 == purchaseResponse.ResponseCode) || 
                                     (9 == purchaseResponse.ResponseCode))
                            {
                                if (0 != ShowDialog("Confirm.Error_CCDenied_Title", "Confirm.Error_CCDenied_MI", "Confirm.Error_CCSpending_Message", "Confirm.Error_CCSpending_Message2",
                                           "TextCommon.Cancel", "TextCommon.Ok", true, MessageDialog.ButtonBehaviors.Button1IsCancel))
                                {
                                    UpdateBillingInfo();
                                }
                            }
                            else if ((11 == purchaseResponse.ResponseCode) ||
                                     (12 == purchaseResponse.ResponseCode))
                            {
                                if (0 != ShowDialog("Confirm.Error_NoCCOnFile_Title", "Confirm.Error_NoCCOnFile_MI", "Confirm.Error_NoCCOnFile_Message", "Confirm.Error_NoCCOnFile_Message2",
                                           "TextCommon.Cancel", "TextCommon.Ok", true, MessageDialog.ButtonBehaviors.Button1IsCancel))
                                {
                                    UpdateBillingInfo();
                                }
                            }
                        }
                        catch (Exception xe)
                        {
                            UTrace.TraceOut.Error(xe.Message);
                            ShowBusySpinner(false);
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
                            {
                                _PurchaseButton.IsEnabled = true;
                                _PurchaseButton.Focus();
                                return null;
                            }), null);
                            if (xe.InnerException != null)
                            {
                                UTrace.TraceOut.Error(xe.InnerException.Message);
                            }
                            ShowExceptionError(xe.Message);
                            return;
                        }
                    }
                    else if (1 == result)
                    {
                        ShowDialog("Confirm.Error_Failed_Title", "Confirm.Error_Failed_MI", "Confirm.Error_InvalidUser_Message", "Confirm.Error_InvalidUser_Message2",
                                   "TextCommon.Ok", String.Empty, false, MessageDialog.ButtonBehaviors.Button1IsCancel);
                        AuthenticationService.Instance.SignOut();
                    }
                    else if (2 == result)
                    {
                        if (0 != ShowDialog("Confirm.Error_NoCCOnFile_Title", "Confirm.Error_NoCCOnFile_MI", "Confirm.Error_NoCCOnFile_Message", "Confirm.Error_NoCCOnFile_Message2",
                                                "TextCommon.Cancel", "TextCommon.Ok", true, MessageDialog.ButtonBehaviors.Button1IsCancel))
                        {
                            UpdateBillingInfo();
                        }
                    }
                    else if (3 == result)
                    {
                        if (0 != ShowDialog("Confirm.Error_CCDenied_Title", "Confirm.Error_CCDenied_MI", "Confirm.Error_CCDenied_Message", "Confirm.Error_CCDenied_Message2",
                                               "TextCommon.Cancel", "TextCommon.Ok", true, MessageDialog.ButtonBehaviors.Button1IsCancel))
                        {
                            UpdateBillingInfo();
                        }
                    }
                    else if (4 == result)
                    {
                        if (0 != ShowDialog("Confirm.Error_CCExpired_Title", "Confirm.Error_CCExpired_MI", "Confirm.Error_CCExpired_Message", "Confirm.Error_CCExpired_Message2",
                                               "TextCommon.Cancel", "TextCommon.Ok", true, MessageDialog.ButtonBehaviors.Button1IsCancel))
                        {
                            UpdateBillingInfo();
                        }
                    }
                    else if (-2 == result)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
                        {
                            _PurchaseButton.IsEnabled = true;
                            _PurchaseButton.Focus();
                            return null;
                        }), null);
                        ShowBusySpinner(false);
                        ShowExceptionError("The remote name");
                        return;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
                        {
                            _PurchaseButton.IsEnabled = true;
                            _PurchaseButton.Focus();
                            return null;
                        }), null);
                        ShowBusySpinner(false);
                        ShowError("Confirm.Error_Generic");
                        return;
                    }
                    
                }
                // Shared exit for every path that did not return early. This includes the
                // not-signed-in case, successful purchases and each error dialog above.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback((o) =>
                {
                    _PurchaseButton.IsEnabled = true;
                    _PurchaseButton.Focus();
                    return null;
                }), null);
                ShowBusySpinner(false);
            });
            thread.Priority = ThreadPriority.Normal;
            // As a background thread it does not keep the process alive if the application exits
            // while a purchase is in progress.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Shows the billing form modally on the UI thread. Because Invoke is synchronous, the
        /// worker thread waits until the form closes. Afterwards InitializeMessages rebuilds the
        /// messages so a new card on file is shown, though m_balance is not fetched again.
        /// </summary>
        private void UpdateBillingInfo()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Threading.DispatcherOperationCallback(delegate(object o)
            {
                CreateAccountView_Step3 billingForm = new CreateAccountView_Step3();
                billingForm.Width = 800;
                billingForm.StandaloneMode = true;
                CreateAccountInfo accountInfo = new CreateAccountInfo();
                // The form's data context is marked as an existing account before the form is
                // shown.
                accountInfo.IsAccountCreated = true;
                billingForm.DataContext = accountInfo;
                DialogTask dialog = new DialogTask();
                dialog.Style = TryFindResource("DialogTask") as Style;
                dialog.Content = billingForm;
                dialog.Title = billingForm.Title as string;
                dialog.ShowDialog();
                dialog.Content = null;
                InitializeMessages();
                return null;
            }), null);
        }
    }
}
