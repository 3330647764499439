#pragma warning disable 1591

namespace Welrano.RCPlugin.Venue.CNBrowseAPI {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Valletra.Venue.CNDownloadAPI;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StandardResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StreamDeviceRequestSettings))]
    [System.Web.Services.WebServiceBindingAttribute(Name="RealTimeBrowseSoap", Namespace="https://www.evbetec.com/api/")]
    public class RealTimeBrowse : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private DeviceSettings deviceSettingsValueField;
        
        private System.Threading.SendOrPostCallback getNavigationOperationCompleted;
        
        private System.Threading.SendOrPostCallback searchForTitleDetailOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTitlesByNavigationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTitleListingOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRecommendedTitlesOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public RealTimeBrowse() {
            this.Url = Welrano.RCPlugin.Venue.Properties.Settings.Default.EvbeTecStore_CNBrowseAPI_RealTimeBrowse;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public DeviceSettings DeviceSettingsValue {
            get {
                return this.deviceSettingsValueField;
            }
            set {
                this.deviceSettingsValueField = value;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event getNavigationCompletedEventHandler getNavigationCompleted;
        
        /// <remarks/>
        public event searchForTitleDetailCompletedEventHandler searchForTitleDetailCompleted;
        
        /// <remarks/>
        public event getTitlesByNavigationCompletedEventHandler getTitlesByNavigationCompleted;
        
        /// <remarks/>
        public event getTitleListingCompletedEventHandler getTitleListingCompleted;
        
        /// <remarks/>
        public event getRecommendedTitlesCompletedEventHandler getRecommendedTitlesCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getNavigation", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenreRequest getNavigation() {
            object[] results = this.Invoke("getNavigation", new object[0]);
            return ((GenreRequest)(results[0]));
        }
        
        /// <remarks/>
        public void getNavigationAsync() {
            this.getNavigationAsync(null);
        }
        
        /// <remarks/>
        public void getNavigationAsync(object userState) {
            if ((this.getNavigationOperationCompleted == null)) {
                this.getNavigationOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetNavigationOperationCompleted);
            }
            this.InvokeAsync("getNavigation", new object[0], this.getNavigationOperationCompleted, userState);
        }
        
        private void OngetNavigationOperationCompleted(object arg) {
            if ((this.getNavigationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getNavigationCompleted(this, new getNavigationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/searchForTitleDetail", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetTitlesResponse searchForTitleDetail(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType) {
            object[] results = this.Invoke("searchForTitleDetail", new object[] {
                        Query,
                        ItemsPerPage,
                        CurrentPageNumber,
                        PurchaseType,
                        TitleType});
            return ((GetTitlesResponse)(results[0]));
        }
        
        /// <remarks/>
        public void searchForTitleDetailAsync(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType) {
            this.searchForTitleDetailAsync(Query, ItemsPerPage, CurrentPageNumber, PurchaseType, TitleType, null);
        }
        
        /// <remarks/>
        public void searchForTitleDetailAsync(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType, object userState) {
            if ((this.searchForTitleDetailOperationCompleted == null)) {
                this.searchForTitleDetailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsearchForTitleDetailOperationCompleted);
            }
            this.InvokeAsync("searchForTitleDetail", new object[] {
                        Query,
                        ItemsPerPage,
                        CurrentPageNumber,
                        PurchaseType,
                        TitleType}, this.searchForTitleDetailOperationCompleted, userState);
        }
        
        private void OnsearchForTitleDetailOperationCompleted(object arg) {
            if ((this.searchForTitleDetailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.searchForTitleDetailCompleted(this, new searchForTitleDetailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getTitlesByNavigation", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetTitlesResponse getTitlesByNavigation(int GenreID, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType) {
            object[] results = this.Invoke("getTitlesByNavigation", new object[] {
                        GenreID,
                        CurrentPageNumber,
                        ItemsPerPage,
                        PurchaseType});
            return ((GetTitlesResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getTitlesByNavigationAsync(int GenreID, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType) {
            this.getTitlesByNavigationAsync(GenreID, CurrentPageNumber, ItemsPerPage, PurchaseType, null);
        }
        
        /// <remarks/>
        public void getTitlesByNavigationAsync(int GenreID, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType, object userState) {
            if ((this.getTitlesByNavigationOperationCompleted == null)) {
                this.getTitlesByNavigationOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTitlesByNavigationOperationCompleted);
            }
            this.InvokeAsync("getTitlesByNavigation", new object[] {
                        GenreID,
                        CurrentPageNumber,
                        ItemsPerPage,
                        PurchaseType}, this.getTitlesByNavigationOperationCompleted, userState);
        }
        
        private void OngetTitlesByNavigationOperationCompleted(object arg) {
            if ((this.getTitlesByNavigationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTitlesByNavigationCompleted(this, new getTitlesByNavigationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getTitleListing", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TitleListingResponse getTitleListing(int TitleID) {
            object[] results = this.Invoke("getTitleListing", new object[] {
                        TitleID});
            return ((TitleListingResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getTitleListingAsync(int TitleID) {
            this.getTitleListingAsync(TitleID, null);
        }
        
        /// <remarks/>
        public void getTitleListingAsync(int TitleID, object userState) {
            if ((this.getTitleListingOperationCompleted == null)) {
                this.getTitleListingOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTitleListingOperationCompleted);
            }
            this.InvokeAsync("getTitleListing", new object[] {
                        TitleID}, this.getTitleListingOperationCompleted, userState);
        }
        
        private void OngetTitleListingOperationCompleted(object arg) {
            if ((this.getTitleListingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTitleListingCompleted(this, new getTitleListingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getRecommendedTitles", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RecommendedTitlesResponse getRecommendedTitles(int TitleId) {
            object[] results = this.Invoke("getRecommendedTitles", new object[] {
                        TitleId});
            return ((RecommendedTitlesResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getRecommendedTitlesAsync(int TitleId) {
            this.getRecommendedTitlesAsync(TitleId, null);
        }
        
        /// <remarks/>
        public void getRecommendedTitlesAsync(int TitleId, object userState) {
            if ((this.getRecommendedTitlesOperationCompleted == null)) {
                this.getRecommendedTitlesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetRecommendedTitlesOperationCompleted);
            }
            this.InvokeAsync("getRecommendedTitles", new object[] {
                        TitleId}, this.getRecommendedTitlesOperationCompleted, userState);
        }
        
        private void OngetRecommendedTitlesOperationCompleted(object arg) {
            if ((this.getRecommendedTitlesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getRecommendedTitlesCompleted(this, new getRecommendedTitlesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

#pragma warning restore 1591
