// SOAP 1.1 client of the download/account web service, with only the operations the program calls.
// Its address is the appSettings key "DownloadAPIUrl"; every call carries the DeviceSettings header.
namespace Valletra.Venue.CNDownloadAPI
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// With SoapDocumentMethod and no explicit action, each call's SOAP action is this namespace
    /// plus the method name, so the method names and this namespace must match the server's
    /// operations exactly.
    /// </summary>
    [WebServiceBinding(Name = "DownloadAPISoap", Namespace = "http://www.cinemanow.com/api/")]
    public class DownloadAPIService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Each SoapHeader attribute names this public field, so renaming it breaks every call;
        /// AuthenticationService.SetToken fills its token and destination id.
        /// </summary>
        public DeviceSettings DeviceSettingsValue = new DeviceSettings();

        public event getBonusAssetURLCompletedEventHandler getBonusAssetURLCompleted;

        public DownloadAPIService()
        {
            // When the key is missing the client keeps its default Url; the one shared instance
            // reads the key once, when AuthenticationService is first used.
            string url = ConfigurationManager.AppSettings["DownloadAPIUrl"];
            if (url != null)
                this.Url = url;
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public SignInResponse signIn(string username, string password)
        {
            // Invoke returns the reply's values with the return value at index 0; the arguments
            // are written as child elements named after the parameters, so renaming a parameter
            // changes the request.
            return (SignInResponse)Invoke("signIn", new object[] { username, password })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public StandardResponse signOut()
        {
            // Calls without parameters pass an empty array, not null.
            return (StandardResponse)Invoke("signOut", new object[0])[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public SignInResponse createAccount(string username, string password, string firstName, string lastName, string gender, string nickname, string email)
        {
            return (SignInResponse)Invoke("createAccount", new object[] { username, password, firstName, lastName, gender, nickname, email })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public StandardResponse sendNewsletters(string newsletters)
        {
            return (StandardResponse)Invoke("sendNewsletters", new object[] { newsletters })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public BillingInfoResponse getBillingInfo()
        {
            return (BillingInfoResponse)Invoke("getBillingInfo", new object[0])[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public StandardResponse setBillingInfo(string ccNumber, string ccExpiry, string name, string address, string address2, string city, string state, string country, string zip, string email)
        {
            return (StandardResponse)Invoke("setBillingInfo", new object[] { ccNumber, ccExpiry, name, address, address2, city, state, country, zip, email })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public StandardResponse updateDownloadStatus(int dqId, int status)
        {
            // status is the integer value of DownloadUpdateStatus, sent in order by
            // AuthenticationService.UpdateStatusToServer.
            return (StandardResponse)Invoke("updateDownloadStatus", new object[] { dqId, status })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public GetMyVideosResponse getMyVideos(int page, int pageSize, StreamAPIPurchaseType purchaseType, TitleTypeFilter titleType, WatchStatus watchStatus)
        {
            // page and pageSize select one page of the user's titles; the enum arguments are
            // serialized as XML enum text.
            return (GetMyVideosResponse)Invoke("getMyVideos", new object[] { page, pageSize, purchaseType, titleType, watchStatus })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public RentalExpirationResponse checkRentalExpiration(int passId)
        {
            return (RentalExpirationResponse)Invoke("checkRentalExpiration", new object[] { passId })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public AssignPassToDownloadDestinationResponse queueDownload(int passId)
        {
            return (AssignPassToDownloadDestinationResponse)Invoke("queueDownload", new object[] { passId })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public ListDownloadsAwaitingDeliveryByDeviceResponse pollForDownloads()
        {
            // Same reply shape as getPortableByPass, whose items
            // AuthenticationService.StartDownload stores in the library.
            return (ListDownloadsAwaitingDeliveryByDeviceResponse)Invoke("pollForDownloads", new object[0])[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public ListDownloadsAwaitingDeliveryByDeviceResponse getPortableByPass(int passId)
        {
            return (ListDownloadsAwaitingDeliveryByDeviceResponse)Invoke("getPortableByPass", new object[] { passId })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public BonusAssetURLResponse getBonusAssetURL(int bonusAssetId)
        {
            return (BonusAssetURLResponse)Invoke("getBonusAssetURL", new object[] { bonusAssetId })[0];
        }

        /// <summary>
        /// InvokeAsync looks up getBonusAssetURL by name and uses that method's header and SOAP
        /// settings; the callback is posted through the synchronization context captured at the
        /// call, so it runs on the UI thread when started from one.
        /// </summary>
        public void getBonusAssetURLAsync(int bonusAssetId, object userState)
        {
            InvokeAsync("getBonusAssetURL", new object[] { bonusAssetId }, delegate(object arg)
            {
                InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)arg;
                // With no subscriber the reply, including any error, is dropped.
                if (getBonusAssetURLCompleted != null)
                {
                    getBonusAssetURLCompleted(this, new getBonusAssetURLCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                }
            }, userState);
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public PPCardBalanceResponse showPrePaidCardBalance()
        {
            return (PPCardBalanceResponse)Invoke("showPrePaidCardBalance", new object[0])[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public bool checkForPurchasedTitle(int titleId)
        {
            // The return value is unboxed directly to bool.
            return (bool)Invoke("checkForPurchasedTitle", new object[] { titleId })[0];
        }

        [SoapHeader("DeviceSettingsValue"), SoapDocumentMethod]
        public PurchaseResponse doPurchaseSavedbilling(int skuId, string promoCode, string usePrepaidBalance)
        {
            // usePrepaidBalance travels as text, not as a boolean.
            return (PurchaseResponse)Invoke("doPurchaseSavedbilling", new object[] { skuId, promoCode, usePrepaidBalance })[0];
        }
    }

    public delegate void getBonusAssetURLCompletedEventHandler(object sender, getBonusAssetURLCompletedEventArgs e);

    public class getBonusAssetURLCompletedEventArgs : ServiceCompletedEventArgs<BonusAssetURLResponse>
    {
        /// <summary>
        /// Internal, so only this client creates these arguments.
        /// </summary>
        internal getBonusAssetURLCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState) { }
    }

    /// <summary>The reply of an asynchronous web method, for this client and the browse client.</summary>
    public class ServiceCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        /// <summary>
        /// The raw reply values; index 0 is the web method's return value.
        /// </summary>
        private object[] results;

        protected ServiceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public T Result
        {
            get
            {
                // Throws an InvalidOperationException if the call was cancelled, or a
                // TargetInvocationException wrapping Error if it failed, so results is read only
                // after success.
                RaiseExceptionIfNecessary();
                return (T)results[0];
            }
        }
    }

    /// <summary>
    /// The XML namespace must equal the service namespace, or the serializer will not map the reply
    /// elements to this type.
    /// </summary>
    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class StandardResponse
    {
        /// <summary>
        /// 0 means success for every caller in AuthenticationService; other values are codes
        /// specific to each operation.
        /// </summary>
        public int ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class SignInResponse : StandardResponse
    {
        /// <summary>
        /// Copied into the header by AuthenticationService.SetToken only when ResponseCode is 0.
        /// </summary>
        public string AuthToken { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class BillingInfo
    {
        public string CCLastFour { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class BillingInfoResponse : StandardResponse
    {
        public BillingInfo BillingInfo { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class GetMyVideosResponse
    {
        public TitleListingPurchased[] Titles { get; set; }
        public int TotalItems { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class RentalExpirationResponse : StandardResponse
    {
        public int HoursRemaining { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class AssignPassToDownloadDestinationResponse : StandardResponse
    {
        public int TotalDownloads { get; set; }
        public int TotalLicenses { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class ListDownloadsAwaitingDeliveryByDeviceResponse : StandardResponse
    {
        public contentitem[] ContentItems { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class BonusAssetURLResponse
    {
        /// <summary>
        /// Unlike most replies this type does not derive from StandardResponse, and its code is a
        /// ConditionCode rather than an int.
        /// </summary>
        public ConditionCode ResponseCode { get; set; }
        public string URL { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class PPCardBalanceResponse
    {
        public int Balance { get; set; }
    }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public class PurchaseResponse : StandardResponse
    {
        public int PassID { get; set; }
    }
}
