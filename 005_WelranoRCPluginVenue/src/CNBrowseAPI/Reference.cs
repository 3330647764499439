namespace Welrano.RCPlugin.Venue.CNBrowseAPI {
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum AccessType {
        
        /// <remarks/>
        UNKNOWN,
        
        /// <remarks/>
        DOWNLOAD,
        
        /// <remarks/>
        STREAM,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum AudioProfile {
        
        /// <remarks/>
        Stereo_Standard,
        
        /// <remarks/>
        Dolby_Stereo_AC3,
        
        /// <remarks/>
        Dolby_Digital_Plus_Stereo,
        
        /// <remarks/>
        Dolby_Digital_Plus_51,
        
        /// <remarks/>
        DTS_Express_Stereo,
        
        /// <remarks/>
        DTS_Express_51,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum BonusAssetType {
        
        /// <remarks/>
        Trailer,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum DRMProvider {
        
        /// <remarks/>
        UNKNOWN,
        
        /// <remarks/>
        WMDRM_10,
        
        /// <remarks/>
        TIVO_DRM,
        
        /// <remarks/>
        WIDEVINE,
        
        /// <remarks/>
        WMDRM_7,
        
        /// <remarks/>
        WMDRM_9,
        
        /// <remarks/>
        FLUX,
        
        /// <remarks/>
        DIVX,
        
        /// <remarks/>
        Intel_MV,
        
        /// <remarks/>
        RTMPE,
        
        /// <remarks/>
        FLASH_ACCESS,
        
        /// <remarks/>
        PLAY_READY,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum FileExtension {
        
        /// <remarks/>
        AUTOPOPULATE,
        
        /// <remarks/>
        UNKNOWN,
        
        /// <remarks/>
        WMV,
        
        /// <remarks/>
        MPEG,
        
        /// <remarks/>
        MP4,
        
        /// <remarks/>
        FLUX,
        
        /// <remarks/>
        AVI,
        
        /// <remarks/>
        QT,
        
        /// <remarks/>
        FLV,
        
        /// <remarks/>
        RM,
        
        /// <remarks/>
        DIVX,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum FileProfile {
        
        /// <remarks/>
        UNKNOWN,
        
        /// <remarks/>
        STANDARD,
        
        /// <remarks/>
        HIGH_DEFINITION,
        
        /// <remarks/>
        PORTABLE,
        
        /// <remarks/>
        PORTABLE_STANDARD,
        
        /// <remarks/>
        TEMP5,
        
        /// <remarks/>
        PORTABLE_WIDE,
        
        /// <remarks/>
        STANDARD_DEFINITION_3D,
        
        /// <remarks/>
        HIGH_DEFINITION_3D,
        
        /// <remarks/>
        STANDARD_DEFINITION_REALD_3D,
        
        /// <remarks/>
        HIGH_DEFINITION_REALD_3D,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum StreamAPIPurchaseType {
        
        /// <remarks/>
        rent,
        
        /// <remarks/>
        buy,
        
        /// <remarks/>
        any,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum TitleTypeFilter {
        
        /// <remarks/>
        any,
        
        /// <remarks/>
        tv,
        
        /// <remarks/>
        movies,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cinemanow.com/api/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public enum VideoFormat {
        
        /// <remarks/>
        UNKNOWN,
        
        /// <remarks/>
        WMV9,
        
        /// <remarks/>
        MPEG2_TIVO,
        
        /// <remarks/>
        MPEG2_Standard,
        
        /// <remarks/>
        VC1,
        
        /// <remarks/>
        DIVX,
        
        /// <remarks/>
        H264,
        
        /// <remarks/>
        FLUX,
    }
}
