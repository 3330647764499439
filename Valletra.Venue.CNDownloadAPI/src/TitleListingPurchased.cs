namespace Valletra.Venue.CNDownloadAPI {
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Serializable()]
    public class TitleListingPurchased : TitleListing {
        
        private int episodeIDField;
        
        private int tvListingTitleIDField;
        
        private StreamAPIPurchaseType purchaseTypeField;
        
        private WatchStatus statusField;
        
        private string rentalPeriodField;
        
        private int passIDField;
        
        private StreamStatus playStatusField;
        
        private int startTimeSecondsField;
        
        
        /// <remarks/>
        public int EpisodeID {
            get {
                return this.episodeIDField;
            }
            set {
                this.episodeIDField = value;
            }
        }
        
        /// <remarks/>
        public int TvListingTitleID {
            get {
                return this.tvListingTitleIDField;
            }
            set {
                this.tvListingTitleIDField = value;
            }
        }
        
        /// <remarks/>
        public StreamAPIPurchaseType PurchaseType {
            get {
                return this.purchaseTypeField;
            }
            set {
                this.purchaseTypeField = value;
            }
        }
        
        /// <remarks/>
        public WatchStatus Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public string RentalPeriod {
            get {
                return this.rentalPeriodField;
            }
            set {
                this.rentalPeriodField = value;
            }
        }
        
        /// <remarks/>
        public int PassID {
            get {
                return this.passIDField;
            }
            set {
                this.passIDField = value;
            }
        }
        
        /// <remarks/>
        public StreamStatus PlayStatus {
            get {
                return this.playStatusField;
            }
            set {
                this.playStatusField = value;
            }
        }
        
        /// <remarks/>
        public int StartTimeSeconds {
            get {
                return this.startTimeSecondsField;
            }
            set {
                this.startTimeSecondsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Serializable()]
    public class TitleListingPurchased_IncludeShortDesc : TitleListing {
        
        private int episodeIDField;
        
        private int tvListingTitleIDField;
        
        private StreamAPIPurchaseType purchaseTypeField;
        
        private WatchStatus statusField;
        
        private string rentalPeriodField;
        
        private int passIDField;
        
        private StreamStatus playStatusField;
        
        private int startTimeSecondsField;
        
        private string shortDescriptionField;
        
        private string runTimeField;
        
        
        /// <remarks/>
        public int EpisodeID {
            get {
                return this.episodeIDField;
            }
            set {
                this.episodeIDField = value;
            }
        }
        
        /// <remarks/>
        public int TvListingTitleID {
            get {
                return this.tvListingTitleIDField;
            }
            set {
                this.tvListingTitleIDField = value;
            }
        }
        
        /// <remarks/>
        public StreamAPIPurchaseType PurchaseType {
            get {
                return this.purchaseTypeField;
            }
            set {
                this.purchaseTypeField = value;
            }
        }
        
        /// <remarks/>
        public WatchStatus Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public string RentalPeriod {
            get {
                return this.rentalPeriodField;
            }
            set {
                this.rentalPeriodField = value;
            }
        }
        
        /// <remarks/>
        public int PassID {
            get {
                return this.passIDField;
            }
            set {
                this.passIDField = value;
            }
        }
        
        /// <remarks/>
        public StreamStatus PlayStatus {
            get {
                return this.playStatusField;
            }
            set {
                this.playStatusField = value;
            }
        }
        
        /// <remarks/>
        public int StartTimeSeconds {
            get {
                return this.startTimeSecondsField;
            }
            set {
                this.startTimeSecondsField = value;
            }
        }
        
        /// <remarks/>
        public string ShortDescription {
            get {
                return this.shortDescriptionField;
            }
            set {
                this.shortDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public string RunTime {
            get {
                return this.runTimeField;
            }
            set {
                this.runTimeField = value;
            }
        }
    }
}
