namespace Valletra.Venue.CNDownloadAPI {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeviceSettings))]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class StreamDeviceRequestSettings : System.Web.Services.Protocols.SoapHeader {
        
        private string aPIKeyField;
        
        private string destinationUniqueIDField;
        
        private int destinationTypeIDField;
        
        private string authTokenField;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        /// <remarks/>
        public string APIKey {
            get {
                return this.aPIKeyField;
            }
            set {
                this.aPIKeyField = value;
            }
        }
        
        /// <remarks/>
        public string DestinationUniqueID {
            get {
                return this.destinationUniqueIDField;
            }
            set {
                this.destinationUniqueIDField = value;
            }
        }
        
        /// <remarks/>
        public int DestinationTypeID {
            get {
                return this.destinationTypeIDField;
            }
            set {
                this.destinationTypeIDField = value;
            }
        }
        
        /// <remarks/>
        public string AuthToken {
            get {
                return this.authTokenField;
            }
            set {
                this.authTokenField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.cinemanow.com/api/", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceSettings : StreamDeviceRequestSettings {
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class NameAndValue {
        
        private string keyNameField;
        
        private string keyValueField;
        
        /// <remarks/>
        public string KeyName {
            get {
                return this.keyNameField;
            }
            set {
                this.keyNameField = value;
            }
        }
        
        /// <remarks/>
        public string KeyValue {
            get {
                return this.keyValueField;
            }
            set {
                this.keyValueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FileType {
        
        private DRMProvider file_DRMProviderField;
        
        private AccessType file_AccessTypeField;
        
        private FileProfile file_FileProfileField;
        
        private VideoFormat file_VideoFormatField;
        
        private FileExtension file_FileExtensionField;
        
        /// <remarks/>
        public DRMProvider File_DRMProvider {
            get {
                return this.file_DRMProviderField;
            }
            set {
                this.file_DRMProviderField = value;
            }
        }
        
        /// <remarks/>
        public AccessType File_AccessType {
            get {
                return this.file_AccessTypeField;
            }
            set {
                this.file_AccessTypeField = value;
            }
        }
        
        /// <remarks/>
        public FileProfile File_FileProfile {
            get {
                return this.file_FileProfileField;
            }
            set {
                this.file_FileProfileField = value;
            }
        }
        
        /// <remarks/>
        public VideoFormat File_VideoFormat {
            get {
                return this.file_VideoFormatField;
            }
            set {
                this.file_VideoFormatField = value;
            }
        }
        
        /// <remarks/>
        public FileExtension File_FileExtension {
            get {
                return this.file_FileExtensionField;
            }
            set {
                this.file_FileExtensionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AlternateFile {
        
        private int assetIDField;
        
        private string downloadURLField;
        
        private int cDNIDField;
        
        private string licenseURLField;
        
        private string customDataField;
        
        private FileType filePropertiesField;
        
        /// <remarks/>
        public int AssetID {
            get {
                return this.assetIDField;
            }
            set {
                this.assetIDField = value;
            }
        }
        
        /// <remarks/>
        public string DownloadURL {
            get {
                return this.downloadURLField;
            }
            set {
                this.downloadURLField = value;
            }
        }
        
        /// <remarks/>
        public int CDNID {
            get {
                return this.cDNIDField;
            }
            set {
                this.cDNIDField = value;
            }
        }
        
        /// <remarks/>
        public string LicenseURL {
            get {
                return this.licenseURLField;
            }
            set {
                this.licenseURLField = value;
            }
        }
        
        /// <remarks/>
        public string CustomData {
            get {
                return this.customDataField;
            }
            set {
                this.customDataField = value;
            }
        }
        
        /// <remarks/>
        public FileType FileProperties {
            get {
                return this.filePropertiesField;
            }
            set {
                this.filePropertiesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TitleRulesInfo {
        
        private string expiredateField;
        
        private string browseexpiredateField;
        
        /// <remarks/>
        public string browseexpiredate {
            get {
                return this.browseexpiredateField;
            }
            set {
                this.browseexpiredateField = value;
            }
        }
        
        /// <remarks/>
        public string expiredate {
            get {
                return this.expiredateField;
            }
            set {
                this.expiredateField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImageInfo {
        
        private string urlField;
        
        private string sxField;
        
        private string targetField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sx {
            get {
                return this.sxField;
            }
            set {
                this.sxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string target {
            get {
                return this.targetField;
            }
            set {
                this.targetField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MetaDataInfo {
        
        private string titletypeField;
        
        private string nameField;
        
        private string descshortField;
        
        private string desclongField;
        
        private string boxartField;
        
        private string ratingField;
        
        private string clipauthorField;
        
        private string keywordsField;
        
        private string copyrightField;
        
        private string userratingField;
        
        private string runtimeField;
        
        private string releasedateField;
        
        private string aspectratioField;
        
        private string genreField;
        
        private string directorsField;
        
        private string actorsField;
        
        private string producersField;
        
        private string writersField;

        private string versionField;
        
        /// <remarks/>
        public string titletype {
            get {
                return this.titletypeField;
            }
            set {
                this.titletypeField = value;
            }
        }
        
        /// <remarks/>
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string descshort {
            get {
                return this.descshortField;
            }
            set {
                this.descshortField = value;
            }
        }
        
        /// <remarks/>
        public string desclong {
            get {
                return this.desclongField;
            }
            set {
                this.desclongField = value;
            }
        }
        
        /// <remarks/>
        public string boxart {
            get {
                return this.boxartField;
            }
            set {
                this.boxartField = value;
            }
        }
        
        /// <remarks/>
        public string rating {
            get {
                return this.ratingField;
            }
            set {
                this.ratingField = value;
            }
        }
        
        /// <remarks/>
        public string clipauthor {
            get {
                return this.clipauthorField;
            }
            set {
                this.clipauthorField = value;
            }
        }
        
        /// <remarks/>
        public string keywords {
            get {
                return this.keywordsField;
            }
            set {
                this.keywordsField = value;
            }
        }
        
        /// <remarks/>
        public string copyright {
            get {
                return this.copyrightField;
            }
            set {
                this.copyrightField = value;
            }
        }
        
        /// <remarks/>
        public string userrating {
            get {
                return this.userratingField;
            }
            set {
                this.userratingField = value;
            }
        }
        
        /// <remarks/>
        public string runtime {
            get {
                return this.runtimeField;
            }
            set {
                this.runtimeField = value;
            }
        }
        
        /// <remarks/>
        public string releasedate {
            get {
                return this.releasedateField;
            }
            set {
                this.releasedateField = value;
            }
        }
        
        /// <remarks/>
        public string aspectratio {
            get {
                return this.aspectratioField;
            }
            set {
                this.aspectratioField = value;
            }
        }
        
        /// <remarks/>
        public string genre {
            get {
                return this.genreField;
            }
            set {
                this.genreField = value;
            }
        }
        
        /// <remarks/>
        public string directors {
            get {
                return this.directorsField;
            }
            set {
                this.directorsField = value;
            }
        }
        
        /// <remarks/>
        public string actors {
            get {
                return this.actorsField;
            }
            set {
                this.actorsField = value;
            }
        }
        
        /// <remarks/>
        public string producers {
            get {
                return this.producersField;
            }
            set {
                this.producersField = value;
            }
        }
        
        /// <remarks/>
        public string writers {
            get {
                return this.writersField;
            }
            set {
                this.writersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TitleInfo {
        
        private MetaDataInfo metadataField;
        
        private ImageInfo[] filesField;
        
        private TitleRulesInfo titlerulesField;
        
        private int titleidField;

        /// <remarks/>
        public MetaDataInfo metadata {
            get {
                return this.metadataField;
            }
            set {
                this.metadataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("image", IsNullable=false)]
        public ImageInfo[] files {
            get {
                return this.filesField;
            }
            set {
                this.filesField = value;
            }
        }
        
        /// <remarks/>
        public TitleRulesInfo titlerules {
            get {
                return this.titlerulesField;
            }
            set {
                this.titlerulesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int titleid {
            get {
                return this.titleidField;
            }
            set {
                this.titleidField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TitleData {
        
        private int titleidField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int titleid {
            get {
                return this.titleidField;
            }
            set {
                this.titleidField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SkuData {
        
        private TitleData titleField;
        
        private int dqidField;
        
        private int skuidField;
        
        /// <remarks/>
        public TitleData title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        public int dqid {
            get {
                return this.dqidField;
            }
            set {
                this.dqidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int skuid {
            get {
                return this.skuidField;
            }
            set {
                this.skuidField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PassInfo {
        
        private SkuData skuField;
        
        private string firstplayField;
        
        private int amtofunitsField;
        
        private string unitField;
        
        private int typeField;
        
        private int autodeleteField;

        private int licAvailableCSSBurnField;
        
        private int pidField;
        
        /// <remarks/>
        public SkuData sku {
            get {
                return this.skuField;
            }
            set {
                this.skuField = value;
            }
        }
        
        /// <remarks/>
        public string firstplay {
            get {
                return this.firstplayField;
            }
            set {
                this.firstplayField = value;
            }
        }
        
        /// <remarks/>
        public int amtofunits {
            get {
                return this.amtofunitsField;
            }
            set {
                this.amtofunitsField = value;
            }
        }
        
        /// <remarks/>
        public string unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
        
        /// <remarks/>
        public int type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        public int autodelete {
            get {
                return this.autodeleteField;
            }
            set {
                this.autodeleteField = value;
            }
        }

        /// <remarks/>
        public int LicAvailableCSSBurn {
            get {
                return this.licAvailableCSSBurnField;
            }
            set {
                this.licAvailableCSSBurnField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pid {
            get {
                return this.pidField;
            }
            set {
                this.pidField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LicenseInfo {
        
        private string urlField;
        
        private string customDataField;
        
        /// <remarks/>
        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }
        
        /// <remarks/>
        public string customData {
            get {
                return this.customDataField;
            }
            set {
                this.customDataField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AudioInfo {
        
        private string urlField;
        
        private string filenameField;
        
        private string crcField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string filename {
            get {
                return this.filenameField;
            }
            set {
                this.filenameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string crc {
            get {
                return this.crcField;
            }
            set {
                this.crcField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DownloadInfo {
        
        private string urlField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FileData {
        
        private DownloadInfo dlField;
        
        private AudioInfo audioField;
        
        private int burnField;
        
        private int intelMVField;
        
        private string filenameField;
        
        private int pidField;
        
        private int bitrateField;
        
        private int audiobitrateField;
        
        private int deviceField;
        
        private int titleidField;

        /// <remarks/>
        public DownloadInfo dl {
            get {
                return this.dlField;
            }
            set {
                this.dlField = value;
            }
        }
        
        /// <remarks/>
        public AudioInfo audio {
            get {
                return this.audioField;
            }
            set {
                this.audioField = value;
            }
        }
        
        /// <remarks/>
        public int burn {
            get {
                return this.burnField;
            }
            set {
                this.burnField = value;
            }
        }
        
        /// <remarks/>
        public int IntelMV {
            get {
                return this.intelMVField;
            }
            set {
                this.intelMVField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string filename {
            get {
                return this.filenameField;
            }
            set {
                this.filenameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pid {
            get {
                return this.pidField;
            }
            set {
                this.pidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int bitrate {
            get {
                return this.bitrateField;
            }
            set {
                this.bitrateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int audiobitrate {
            get {
                return this.audiobitrateField;
            }
            set {
                this.audiobitrateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int device {
            get {
                return this.deviceField;
            }
            set {
                this.deviceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int titleid {
            get {
                return this.titleidField;
            }
            set {
                this.titleidField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FileInfo {
        
        private FileData fileField;
        
        private LicenseInfo licenseField;
        
        private string renewurlField;
        
        private string purchaseurlField;
        
        private string reportAProblemURLField;
        
        private string storeURLField;
        
        private string friendlystorenameField;

        /// <remarks/>
        public FileData file {
            get {
                return this.fileField;
            }
            set {
                this.fileField = value;
            }
        }
        
        /// <remarks/>
        public LicenseInfo license {
            get {
                return this.licenseField;
            }
            set {
                this.licenseField = value;
            }
        }
        
        /// <remarks/>
        public string renewurl {
            get {
                return this.renewurlField;
            }
            set {
                this.renewurlField = value;
            }
        }
        
        /// <remarks/>
        public string purchaseurl {
            get {
                return this.purchaseurlField;
            }
            set {
                this.purchaseurlField = value;
            }
        }
        
        /// <remarks/>
        public string ReportAProblemURL {
            get {
                return this.reportAProblemURLField;
            }
            set {
                this.reportAProblemURLField = value;
            }
        }
        
        /// <remarks/>
        public string StoreURL {
            get {
                return this.storeURLField;
            }
            set {
                this.storeURLField = value;
            }
        }
        
        /// <remarks/>
        public string friendlystorename {
            get {
                return this.friendlystorenameField;
            }
            set {
                this.friendlystorenameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class contentitem {
        
        private FileInfo contentField;
        
        private PassInfo passField;
        
        private TitleInfo titleField;

        private AlternateFile[] alternateFilesField;
        
        /// <remarks/>
        public FileInfo Content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
            }
        }
        
        /// <remarks/>
        public PassInfo pass {
            get {
                return this.passField;
            }
            set {
                this.passField = value;
            }
        }
        
        /// <remarks/>
        public TitleInfo title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        public AlternateFile[] AlternateFiles {
            get {
                return this.alternateFilesField;
            }
            set {
                this.alternateFilesField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AudioFile {
        
        private int assetAudioIDField;
        
        private string fileLocationField;
        
        private bool containsVideoField;
        
        private AudioProfile audioAssetProfileField;
        
        /// <remarks/>
        public int AssetAudioID {
            get {
                return this.assetAudioIDField;
            }
            set {
                this.assetAudioIDField = value;
            }
        }
        
        /// <remarks/>
        public string FileLocation {
            get {
                return this.fileLocationField;
            }
            set {
                this.fileLocationField = value;
            }
        }
        
        /// <remarks/>
        public bool ContainsVideo {
            get {
                return this.containsVideoField;
            }
            set {
                this.containsVideoField = value;
            }
        }
        
        /// <remarks/>
        public AudioProfile AudioAssetProfile {
            get {
                return this.audioAssetProfileField;
            }
            set {
                this.audioAssetProfileField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ProductListing {
        
        private int skuIDField;
        
        private StreamAPIPurchaseType purchaseTypeField;
        
        private decimal priceField;
        
        private FileProfile[] availableAssetsField;
        
        private System.DateTime expireDateField;
        
        private AudioFile[] availableAudioProfilesField;
        
        private int rentalPeriodField;
        
        /// <remarks/>
        public int SkuID {
            get {
                return this.skuIDField;
            }
            set {
                this.skuIDField = value;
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
        public decimal Price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        /// <remarks/>
        public FileProfile[] AvailableAssets {
            get {
                return this.availableAssetsField;
            }
            set {
                this.availableAssetsField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime ExpireDate {
            get {
                return this.expireDateField;
            }
            set {
                this.expireDateField = value;
            }
        }
        
        /// <remarks/>
        public AudioFile[] AvailableAudioProfiles {
            get {
                return this.availableAudioProfilesField;
            }
            set {
                this.availableAudioProfilesField = value;
            }
        }
        
        /// <remarks/>
        public int RentalPeriod {
            get {
                return this.rentalPeriodField;
            }
            set {
                this.rentalPeriodField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BonusAsset {
        
        private int bonusAssetIDField;
        
        private FileProfile profileField;
        
        private BonusAssetType bonusTypeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int BonusAssetID {
            get {
                return this.bonusAssetIDField;
            }
            set {
                this.bonusAssetIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FileProfile Profile {
            get {
                return this.profileField;
            }
            set {
                this.profileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BonusAssetType BonusType {
            get {
                return this.bonusTypeField;
            }
            set {
                this.bonusTypeField = value;
            }
        }

    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TitleListingPurchased))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TitleListingPurchased_IncludeShortDesc))]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TitleListing {
        
        private int titleIDField;
        
        private string titleNameField;
        
        private string boxArtPrefixField;
        
        private short titlePositionField;
        
        private int episodeNumberField;
        
        private BonusAsset[] bonusAssetsField;
        
        private bool isTvListingField;

        private string mPAARatingField;
        
        private ProductListing[] availableProductsField;
        
        private bool isTHXMediaDirectorEnabledField;
        
        private bool isTHXMediaDirectorEnabledForTrailerField;
        
        private string cHVRSRatingField;
        
        private string loyaltyPointsForBuyField;

        private string loyaltyPointsForRentField;
        
        /// <remarks/>
        public int TitleID {
            get {
                return this.titleIDField;
            }
            set {
                this.titleIDField = value;
            }
        }
        
        /// <remarks/>
        public string TitleName {
            get {
                return this.titleNameField;
            }
            set {
                this.titleNameField = value;
            }
        }
        
        /// <remarks/>
        public string BoxArtPrefix {
            get {
                return this.boxArtPrefixField;
            }
            set {
                this.boxArtPrefixField = value;
            }
        }
        
        /// <remarks/>
        public short TitlePosition {
            get {
                return this.titlePositionField;
            }
            set {
                this.titlePositionField = value;
            }
        }
        
        /// <remarks/>
        public int EpisodeNumber {
            get {
                return this.episodeNumberField;
            }
            set {
                this.episodeNumberField = value;
            }
        }
        
        /// <remarks/>
        public BonusAsset[] BonusAssets {
            get {
                return this.bonusAssetsField;
            }
            set {
                this.bonusAssetsField = value;
            }
        }
        
        /// <remarks/>
        public bool IsTvListing {
            get {
                return this.isTvListingField;
            }
            set {
                this.isTvListingField = value;
            }
        }
        
        /// <remarks/>
        public string MPAARating {
            get {
                return this.mPAARatingField;
            }
            set {
                this.mPAARatingField = value;
            }
        }
        
        /// <remarks/>
        public ProductListing[] AvailableProducts {
            get {
                return this.availableProductsField;
            }
            set {
                this.availableProductsField = value;
            }
        }
        
        /// <remarks/>
        public bool IsTHXMediaDirectorEnabled {
            get {
                return this.isTHXMediaDirectorEnabledField;
            }
            set {
                this.isTHXMediaDirectorEnabledField = value;
            }
        }
        
        /// <remarks/>
        public bool IsTHXMediaDirectorEnabledForTrailer {
            get {
                return this.isTHXMediaDirectorEnabledForTrailerField;
            }
            set {
                this.isTHXMediaDirectorEnabledForTrailerField = value;
            }
        }
        
        /// <remarks/>
        public string CHVRSRating {
            get {
                return this.cHVRSRatingField;
            }
            set {
                this.cHVRSRatingField = value;
            }
        }
        
        /// <remarks/>
        public string LoyaltyPointsForBuy {
            get {
                return this.loyaltyPointsForBuyField;
            }
            set {
                this.loyaltyPointsForBuyField = value;
            }
        }
        
        /// <remarks/>
        public string LoyaltyPointsForRent {
            get {
                return this.loyaltyPointsForRentField;
            }
            set {
                this.loyaltyPointsForRentField = value;
            }
        }
    }
}
