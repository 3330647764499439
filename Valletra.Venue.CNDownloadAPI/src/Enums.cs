// The enums of the download/account web service's schema. The browse client uses the same ones:
// StreamAPIPurchaseType and TitleTypeFilter carry the values of both services.
namespace Valletra.Venue.CNDownloadAPI
{
    using System.Xml.Serialization;

    /// <summary>
    /// XmlSerializer reads and writes each member by its exact name in the schema namespace.
    /// Renaming a member changes the XML, while the order only sets the numeric value.
    /// default(AccessType) is UNKNOWN.
    /// </summary>
    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum AccessType { UNKNOWN, DOWNLOAD, STREAM }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum AudioProfile { Stereo_Standard, Dolby_Stereo_AC3, Dolby_Digital_Plus_Stereo, Dolby_Digital_Plus_51, DTS_Express_Stereo, DTS_Express_51 }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum BonusAssetType { Trailer }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum DRMProvider { UNKNOWN, WMDRM_10, TIVO_DRM, WIDEVINE, WMDRM_7, WMDRM_9, FLUX, DIVX, Intel_MV, RTMPE, FLASH_ACCESS, PLAY_READY }

    /// <summary>
    /// AUTOPOPULATE is value 0, so a FileExtension left unset reads as AUTOPOPULATE, not UNKNOWN.
    /// </summary>
    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum FileExtension { AUTOPOPULATE, UNKNOWN, WMV, MPEG, MP4, FLUX, AVI, QT, FLV, RM, DIVX }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum FileProfile { UNKNOWN, STANDARD, HIGH_DEFINITION, PORTABLE, PORTABLE_STANDARD, TEMP5, PORTABLE_WIDE, STANDARD_DEFINITION_3D, HIGH_DEFINITION_3D, STANDARD_DEFINITION_REALD_3D, HIGH_DEFINITION_REALD_3D }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum VideoFormat { UNKNOWN, WMV9, MPEG2_TIVO, MPEG2_Standard, VC1, DIVX, H264, FLUX }

    /// <summary>
    /// Names are matched case-sensitively, so lowercase any and the capitalized members are
    /// separate values. XML that holds a name not listed here fails to deserialize.
    /// </summary>
    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum StreamAPIPurchaseType { rent, buy, any, Purchase, PurchaseRental }

    /// <summary>
    /// any and All are two distinct values on the wire.
    /// </summary>
    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum TitleTypeFilter { any, tv, movies, All }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum WatchStatus { New }

    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum StreamStatus { None }

    /// <summary>
    /// ok is pinned at 0, so a default ConditionCode reads as ok.
    /// </summary>
    [XmlType(Namespace = "http://www.cinemanow.com/api/")]
    public enum ConditionCode { ok = 0 }
}
