#pragma warning disable 1591

namespace Welrano.RCPlugin.Venue.CNBrowseAPI {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StandardResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StreamDeviceRequestSettings))]
    [System.Web.Services.WebServiceBindingAttribute(Name="RealTimeBrowseSoap", Namespace="https://www.evbetec.com/api/")]
    public class RealTimeBrowse : Microsoft.Web.Services3.WebServicesClientProtocol {
        
        private DeviceSettings deviceSettingsValueField;
        
        private System.Threading.SendOrPostCallback getFileTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback getNavigationOperationCompleted;
        
        private System.Threading.SendOrPostCallback searchForTitleOperationCompleted;
        
        private System.Threading.SendOrPostCallback searchForTitleDetailOperationCompleted;
        
        private System.Threading.SendOrPostCallback searchForTitleDetail_IncludeShortDescOperationCompleted;
        
        private System.Threading.SendOrPostCallback getGenreLabelOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTitlesByNavigationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTitlesByNavigation_IncludeShortDescOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTitlesByGenreArrayOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTitleListingOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTitleListingByAssetOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTvEpisodeListByTitleIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTvEpisodeListingOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllTvEpisodeListingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback translateTivoExternalIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback translateSkuIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback shouldUpdateCacheOperationCompleted;
        
        private System.Threading.SendOrPostCallback getLastCacheLoadTimeUTCOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRecommendedTitlesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRecommendedTitles_SpecifyOutputOperationCompleted;
        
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
        public event getFileTypeCompletedEventHandler getFileTypeCompleted;
        
        /// <remarks/>
        public event getNavigationCompletedEventHandler getNavigationCompleted;
        
        /// <remarks/>
        public event searchForTitleCompletedEventHandler searchForTitleCompleted;
        
        /// <remarks/>
        public event searchForTitleDetailCompletedEventHandler searchForTitleDetailCompleted;
        
        /// <remarks/>
        public event searchForTitleDetail_IncludeShortDescCompletedEventHandler searchForTitleDetail_IncludeShortDescCompleted;
        
        /// <remarks/>
        public event getGenreLabelCompletedEventHandler getGenreLabelCompleted;
        
        /// <remarks/>
        public event getTitlesByNavigationCompletedEventHandler getTitlesByNavigationCompleted;
        
        /// <remarks/>
        public event getTitlesByNavigation_IncludeShortDescCompletedEventHandler getTitlesByNavigation_IncludeShortDescCompleted;
        
        /// <remarks/>
        public event getTitlesByGenreArrayCompletedEventHandler getTitlesByGenreArrayCompleted;
        
        /// <remarks/>
        public event getTitleListingCompletedEventHandler getTitleListingCompleted;
        
        /// <remarks/>
        public event getTitleListingByAssetCompletedEventHandler getTitleListingByAssetCompleted;
        
        /// <remarks/>
        public event getTvEpisodeListByTitleIDCompletedEventHandler getTvEpisodeListByTitleIDCompleted;
        
        /// <remarks/>
        public event getTvEpisodeListingCompletedEventHandler getTvEpisodeListingCompleted;
        
        /// <remarks/>
        public event getAllTvEpisodeListingsCompletedEventHandler getAllTvEpisodeListingsCompleted;
        
        /// <remarks/>
        public event translateTivoExternalIdCompletedEventHandler translateTivoExternalIdCompleted;
        
        /// <remarks/>
        public event translateSkuIdCompletedEventHandler translateSkuIdCompleted;
        
        /// <remarks/>
        public event shouldUpdateCacheCompletedEventHandler shouldUpdateCacheCompleted;
        
        /// <remarks/>
        public event getLastCacheLoadTimeUTCCompletedEventHandler getLastCacheLoadTimeUTCCompleted;
        
        /// <remarks/>
        public event getRecommendedTitlesCompletedEventHandler getRecommendedTitlesCompleted;
        
        /// <remarks/>
        public event getRecommendedTitles_SpecifyOutputCompletedEventHandler getRecommendedTitles_SpecifyOutputCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getFileType", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FileType getFileType() {
            object[] results = this.Invoke("getFileType", new object[0]);
            return ((FileType)(results[0]));
        }
        
        /// <remarks/>
        public void getFileTypeAsync() {
            this.getFileTypeAsync(null);
        }
        
        /// <remarks/>
        public void getFileTypeAsync(object userState) {
            if ((this.getFileTypeOperationCompleted == null)) {
                this.getFileTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetFileTypeOperationCompleted);
            }
            this.InvokeAsync("getFileType", new object[0], this.getFileTypeOperationCompleted, userState);
        }
        
        private void OngetFileTypeOperationCompleted(object arg) {
            if ((this.getFileTypeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getFileTypeCompleted(this, new getFileTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/searchForTitle", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetTitlesResponse searchForTitle(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType) {
            object[] results = this.Invoke("searchForTitle", new object[] {
                        Query,
                        ItemsPerPage,
                        CurrentPageNumber,
                        PurchaseType,
                        TitleType});
            return ((GetTitlesResponse)(results[0]));
        }
        
        /// <remarks/>
        public void searchForTitleAsync(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType) {
            this.searchForTitleAsync(Query, ItemsPerPage, CurrentPageNumber, PurchaseType, TitleType, null);
        }
        
        /// <remarks/>
        public void searchForTitleAsync(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType, object userState) {
            if ((this.searchForTitleOperationCompleted == null)) {
                this.searchForTitleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsearchForTitleOperationCompleted);
            }
            this.InvokeAsync("searchForTitle", new object[] {
                        Query,
                        ItemsPerPage,
                        CurrentPageNumber,
                        PurchaseType,
                        TitleType}, this.searchForTitleOperationCompleted, userState);
        }
        
        private void OnsearchForTitleOperationCompleted(object arg) {
            if ((this.searchForTitleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.searchForTitleCompleted(this, new searchForTitleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/searchForTitleDetail_IncludeShortDesc", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetTitlesResponse_IncludeShortDesc searchForTitleDetail_IncludeShortDesc(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType) {
            object[] results = this.Invoke("searchForTitleDetail_IncludeShortDesc", new object[] {
                        Query,
                        ItemsPerPage,
                        CurrentPageNumber,
                        PurchaseType,
                        TitleType});
            return ((GetTitlesResponse_IncludeShortDesc)(results[0]));
        }
        
        /// <remarks/>
        public void searchForTitleDetail_IncludeShortDescAsync(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType) {
            this.searchForTitleDetail_IncludeShortDescAsync(Query, ItemsPerPage, CurrentPageNumber, PurchaseType, TitleType, null);
        }
        
        /// <remarks/>
        public void searchForTitleDetail_IncludeShortDescAsync(string Query, int ItemsPerPage, int CurrentPageNumber, StreamAPIPurchaseType PurchaseType, TitleTypeFilter TitleType, object userState) {
            if ((this.searchForTitleDetail_IncludeShortDescOperationCompleted == null)) {
                this.searchForTitleDetail_IncludeShortDescOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsearchForTitleDetail_IncludeShortDescOperationCompleted);
            }
            this.InvokeAsync("searchForTitleDetail_IncludeShortDesc", new object[] {
                        Query,
                        ItemsPerPage,
                        CurrentPageNumber,
                        PurchaseType,
                        TitleType}, this.searchForTitleDetail_IncludeShortDescOperationCompleted, userState);
        }
        
        private void OnsearchForTitleDetail_IncludeShortDescOperationCompleted(object arg) {
            if ((this.searchForTitleDetail_IncludeShortDescCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.searchForTitleDetail_IncludeShortDescCompleted(this, new searchForTitleDetail_IncludeShortDescCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getGenreLabel", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetGenreLabelResponse getGenreLabel(int GenreID) {
            object[] results = this.Invoke("getGenreLabel", new object[] {
                        GenreID});
            return ((GetGenreLabelResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getGenreLabelAsync(int GenreID) {
            this.getGenreLabelAsync(GenreID, null);
        }
        
        /// <remarks/>
        public void getGenreLabelAsync(int GenreID, object userState) {
            if ((this.getGenreLabelOperationCompleted == null)) {
                this.getGenreLabelOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetGenreLabelOperationCompleted);
            }
            this.InvokeAsync("getGenreLabel", new object[] {
                        GenreID}, this.getGenreLabelOperationCompleted, userState);
        }
        
        private void OngetGenreLabelOperationCompleted(object arg) {
            if ((this.getGenreLabelCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getGenreLabelCompleted(this, new getGenreLabelCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getTitlesByNavigation_IncludeShortDesc", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetTitlesResponse_IncludeShortDesc getTitlesByNavigation_IncludeShortDesc(int GenreID, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType) {
            object[] results = this.Invoke("getTitlesByNavigation_IncludeShortDesc", new object[] {
                        GenreID,
                        CurrentPageNumber,
                        ItemsPerPage,
                        PurchaseType});
            return ((GetTitlesResponse_IncludeShortDesc)(results[0]));
        }
        
        /// <remarks/>
        public void getTitlesByNavigation_IncludeShortDescAsync(int GenreID, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType) {
            this.getTitlesByNavigation_IncludeShortDescAsync(GenreID, CurrentPageNumber, ItemsPerPage, PurchaseType, null);
        }
        
        /// <remarks/>
        public void getTitlesByNavigation_IncludeShortDescAsync(int GenreID, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType, object userState) {
            if ((this.getTitlesByNavigation_IncludeShortDescOperationCompleted == null)) {
                this.getTitlesByNavigation_IncludeShortDescOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTitlesByNavigation_IncludeShortDescOperationCompleted);
            }
            this.InvokeAsync("getTitlesByNavigation_IncludeShortDesc", new object[] {
                        GenreID,
                        CurrentPageNumber,
                        ItemsPerPage,
                        PurchaseType}, this.getTitlesByNavigation_IncludeShortDescOperationCompleted, userState);
        }
        
        private void OngetTitlesByNavigation_IncludeShortDescOperationCompleted(object arg) {
            if ((this.getTitlesByNavigation_IncludeShortDescCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTitlesByNavigation_IncludeShortDescCompleted(this, new getTitlesByNavigation_IncludeShortDescCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getTitlesByGenreArray", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetTitlesResponse[] getTitlesByGenreArray(int[] GenreIDs, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType) {
            object[] results = this.Invoke("getTitlesByGenreArray", new object[] {
                        GenreIDs,
                        CurrentPageNumber,
                        ItemsPerPage,
                        PurchaseType});
            return ((GetTitlesResponse[])(results[0]));
        }
        
        /// <remarks/>
        public void getTitlesByGenreArrayAsync(int[] GenreIDs, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType) {
            this.getTitlesByGenreArrayAsync(GenreIDs, CurrentPageNumber, ItemsPerPage, PurchaseType, null);
        }
        
        /// <remarks/>
        public void getTitlesByGenreArrayAsync(int[] GenreIDs, int CurrentPageNumber, int ItemsPerPage, StreamAPIPurchaseType PurchaseType, object userState) {
            if ((this.getTitlesByGenreArrayOperationCompleted == null)) {
                this.getTitlesByGenreArrayOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTitlesByGenreArrayOperationCompleted);
            }
            this.InvokeAsync("getTitlesByGenreArray", new object[] {
                        GenreIDs,
                        CurrentPageNumber,
                        ItemsPerPage,
                        PurchaseType}, this.getTitlesByGenreArrayOperationCompleted, userState);
        }
        
        private void OngetTitlesByGenreArrayOperationCompleted(object arg) {
            if ((this.getTitlesByGenreArrayCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTitlesByGenreArrayCompleted(this, new getTitlesByGenreArrayCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getTitleListingByAsset", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TitleListingResponse getTitleListingByAsset(int AssetID) {
            object[] results = this.Invoke("getTitleListingByAsset", new object[] {
                        AssetID});
            return ((TitleListingResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getTitleListingByAssetAsync(int AssetID) {
            this.getTitleListingByAssetAsync(AssetID, null);
        }
        
        /// <remarks/>
        public void getTitleListingByAssetAsync(int AssetID, object userState) {
            if ((this.getTitleListingByAssetOperationCompleted == null)) {
                this.getTitleListingByAssetOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTitleListingByAssetOperationCompleted);
            }
            this.InvokeAsync("getTitleListingByAsset", new object[] {
                        AssetID}, this.getTitleListingByAssetOperationCompleted, userState);
        }
        
        private void OngetTitleListingByAssetOperationCompleted(object arg) {
            if ((this.getTitleListingByAssetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTitleListingByAssetCompleted(this, new getTitleListingByAssetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getTvEpisodeListByTitleID", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TvEpisodeList getTvEpisodeListByTitleID(int TitleID) {
            object[] results = this.Invoke("getTvEpisodeListByTitleID", new object[] {
                        TitleID});
            return ((TvEpisodeList)(results[0]));
        }
        
        /// <remarks/>
        public void getTvEpisodeListByTitleIDAsync(int TitleID) {
            this.getTvEpisodeListByTitleIDAsync(TitleID, null);
        }
        
        /// <remarks/>
        public void getTvEpisodeListByTitleIDAsync(int TitleID, object userState) {
            if ((this.getTvEpisodeListByTitleIDOperationCompleted == null)) {
                this.getTvEpisodeListByTitleIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTvEpisodeListByTitleIDOperationCompleted);
            }
            this.InvokeAsync("getTvEpisodeListByTitleID", new object[] {
                        TitleID}, this.getTvEpisodeListByTitleIDOperationCompleted, userState);
        }
        
        private void OngetTvEpisodeListByTitleIDOperationCompleted(object arg) {
            if ((this.getTvEpisodeListByTitleIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTvEpisodeListByTitleIDCompleted(this, new getTvEpisodeListByTitleIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getTvEpisodeListing", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TitleListingResponse getTvEpisodeListing(int EpisodeID) {
            object[] results = this.Invoke("getTvEpisodeListing", new object[] {
                        EpisodeID});
            return ((TitleListingResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getTvEpisodeListingAsync(int EpisodeID) {
            this.getTvEpisodeListingAsync(EpisodeID, null);
        }
        
        /// <remarks/>
        public void getTvEpisodeListingAsync(int EpisodeID, object userState) {
            if ((this.getTvEpisodeListingOperationCompleted == null)) {
                this.getTvEpisodeListingOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTvEpisodeListingOperationCompleted);
            }
            this.InvokeAsync("getTvEpisodeListing", new object[] {
                        EpisodeID}, this.getTvEpisodeListingOperationCompleted, userState);
        }
        
        private void OngetTvEpisodeListingOperationCompleted(object arg) {
            if ((this.getTvEpisodeListingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTvEpisodeListingCompleted(this, new getTvEpisodeListingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getAllTvEpisodeListings", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TitleListingResponse[] getAllTvEpisodeListings(int TitleID) {
            object[] results = this.Invoke("getAllTvEpisodeListings", new object[] {
                        TitleID});
            return ((TitleListingResponse[])(results[0]));
        }
        
        /// <remarks/>
        public void getAllTvEpisodeListingsAsync(int TitleID) {
            this.getAllTvEpisodeListingsAsync(TitleID, null);
        }
        
        /// <remarks/>
        public void getAllTvEpisodeListingsAsync(int TitleID, object userState) {
            if ((this.getAllTvEpisodeListingsOperationCompleted == null)) {
                this.getAllTvEpisodeListingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllTvEpisodeListingsOperationCompleted);
            }
            this.InvokeAsync("getAllTvEpisodeListings", new object[] {
                        TitleID}, this.getAllTvEpisodeListingsOperationCompleted, userState);
        }
        
        private void OngetAllTvEpisodeListingsOperationCompleted(object arg) {
            if ((this.getAllTvEpisodeListingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllTvEpisodeListingsCompleted(this, new getAllTvEpisodeListingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/translateTivoExternalId", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TranslatedTivoExternalIdResponse translateTivoExternalId(string TivoExternalId) {
            object[] results = this.Invoke("translateTivoExternalId", new object[] {
                        TivoExternalId});
            return ((TranslatedTivoExternalIdResponse)(results[0]));
        }
        
        /// <remarks/>
        public void translateTivoExternalIdAsync(string TivoExternalId) {
            this.translateTivoExternalIdAsync(TivoExternalId, null);
        }
        
        /// <remarks/>
        public void translateTivoExternalIdAsync(string TivoExternalId, object userState) {
            if ((this.translateTivoExternalIdOperationCompleted == null)) {
                this.translateTivoExternalIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OntranslateTivoExternalIdOperationCompleted);
            }
            this.InvokeAsync("translateTivoExternalId", new object[] {
                        TivoExternalId}, this.translateTivoExternalIdOperationCompleted, userState);
        }
        
        private void OntranslateTivoExternalIdOperationCompleted(object arg) {
            if ((this.translateTivoExternalIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.translateTivoExternalIdCompleted(this, new translateTivoExternalIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/translateSkuId", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TranslateSkuIdResponse translateSkuId(int SkuId) {
            object[] results = this.Invoke("translateSkuId", new object[] {
                        SkuId});
            return ((TranslateSkuIdResponse)(results[0]));
        }
        
        /// <remarks/>
        public void translateSkuIdAsync(int SkuId) {
            this.translateSkuIdAsync(SkuId, null);
        }
        
        /// <remarks/>
        public void translateSkuIdAsync(int SkuId, object userState) {
            if ((this.translateSkuIdOperationCompleted == null)) {
                this.translateSkuIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OntranslateSkuIdOperationCompleted);
            }
            this.InvokeAsync("translateSkuId", new object[] {
                        SkuId}, this.translateSkuIdOperationCompleted, userState);
        }
        
        private void OntranslateSkuIdOperationCompleted(object arg) {
            if ((this.translateSkuIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.translateSkuIdCompleted(this, new translateSkuIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/shouldUpdateCache", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int shouldUpdateCache(string UTCTime) {
            object[] results = this.Invoke("shouldUpdateCache", new object[] {
                        UTCTime});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void shouldUpdateCacheAsync(string UTCTime) {
            this.shouldUpdateCacheAsync(UTCTime, null);
        }
        
        /// <remarks/>
        public void shouldUpdateCacheAsync(string UTCTime, object userState) {
            if ((this.shouldUpdateCacheOperationCompleted == null)) {
                this.shouldUpdateCacheOperationCompleted = new System.Threading.SendOrPostCallback(this.OnshouldUpdateCacheOperationCompleted);
            }
            this.InvokeAsync("shouldUpdateCache", new object[] {
                        UTCTime}, this.shouldUpdateCacheOperationCompleted, userState);
        }
        
        private void OnshouldUpdateCacheOperationCompleted(object arg) {
            if ((this.shouldUpdateCacheCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.shouldUpdateCacheCompleted(this, new shouldUpdateCacheCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getLastCacheLoadTimeUTC", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getLastCacheLoadTimeUTC() {
            object[] results = this.Invoke("getLastCacheLoadTimeUTC", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getLastCacheLoadTimeUTCAsync() {
            this.getLastCacheLoadTimeUTCAsync(null);
        }
        
        /// <remarks/>
        public void getLastCacheLoadTimeUTCAsync(object userState) {
            if ((this.getLastCacheLoadTimeUTCOperationCompleted == null)) {
                this.getLastCacheLoadTimeUTCOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetLastCacheLoadTimeUTCOperationCompleted);
            }
            this.InvokeAsync("getLastCacheLoadTimeUTC", new object[0], this.getLastCacheLoadTimeUTCOperationCompleted, userState);
        }
        
        private void OngetLastCacheLoadTimeUTCOperationCompleted(object arg) {
            if ((this.getLastCacheLoadTimeUTCCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getLastCacheLoadTimeUTCCompleted(this, new getLastCacheLoadTimeUTCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceSettingsValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.evbetec.com/api/getRecommendedTitles_SpecifyOutput", RequestNamespace="http://www.evbetec.com/api/", ResponseNamespace="http://www.evbetec.com/api/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RecommendedTitlesResponse getRecommendedTitles_SpecifyOutput(int TitleId, int NumberToFetch) {
            object[] results = this.Invoke("getRecommendedTitles_SpecifyOutput", new object[] {
                        TitleId,
                        NumberToFetch});
            return ((RecommendedTitlesResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getRecommendedTitles_SpecifyOutputAsync(int TitleId, int NumberToFetch) {
            this.getRecommendedTitles_SpecifyOutputAsync(TitleId, NumberToFetch, null);
        }
        
        /// <remarks/>
        public void getRecommendedTitles_SpecifyOutputAsync(int TitleId, int NumberToFetch, object userState) {
            if ((this.getRecommendedTitles_SpecifyOutputOperationCompleted == null)) {
                this.getRecommendedTitles_SpecifyOutputOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetRecommendedTitles_SpecifyOutputOperationCompleted);
            }
            this.InvokeAsync("getRecommendedTitles_SpecifyOutput", new object[] {
                        TitleId,
                        NumberToFetch}, this.getRecommendedTitles_SpecifyOutputOperationCompleted, userState);
        }
        
        private void OngetRecommendedTitles_SpecifyOutputOperationCompleted(object arg) {
            if ((this.getRecommendedTitles_SpecifyOutputCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getRecommendedTitles_SpecifyOutputCompleted(this, new getRecommendedTitles_SpecifyOutputCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
