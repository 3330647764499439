using Framework;

namespace MediaManager
{
    /// <summary>
    /// 内容更新操作
    /// </summary>
    public enum EAction
    {
        None = 0,
        AddOrUpdate = 1,
        Remove = 2,
        UPDATE_ADDED = AddOrUpdate
    }

    /// <summary>
    /// The declared uint backing keeps the values within unsigned 32-bit range; the numbering has
    /// gaps (3 to 15, 16 to 31), so values cannot be treated as a continuous range.
    /// </summary>
    public enum EDownloadStatus : uint
    {
        COMPLETE = 0,
        DOWNLOADING = 1,
        PENDING = 2,
        PAUSED = 3,
        NOT_SURE = 15,
        CANCELLED_BY_USER_REQUEST = 16,
        UNKNOWN_STATE = 31,
        HEADER_COMPLETE = 32,
        STOPPED = 33,
        PROGRESS_UPDATE = 34,
        TARGETFILESIZE_RETRIEVED = 35,
        STARTED = 36,
        STOPPPING = 37,
        // Alternative names; the last four are states of their own.
        PAUSING = PENDING, Downloaded = COMPLETE, Downloading = DOWNLOADING, Stop = PAUSED,
        DLD_INPROGRESS = DOWNLOADING, DLD_COMPLETE = COMPLETE, DLD_PAUSED = PAUSED, DLD_ENQUEUED = PENDING,
        DLD_DELETED = CANCELLED_BY_USER_REQUEST, DLD_INVALIDSOMETHING = UNKNOWN_STATE, Queued = PENDING, Complete = COMPLETE,
        DLD_NONE = 38, DLD_BLOCKED = 39, Error = 40, Waiting = 41
    };

    /// <summary>
    /// 设备
    /// </summary>
    public enum EDevice
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// The values are not contiguous; 7 and 8 must keep their numbers wherever device codes are
        /// stored or exchanged.
        /// </summary>
        Premium = 1,
        Flux = 7,
        /// <summary>
        /// 便携设备
        /// </summary>
        Portable = 8,
        DEV_MC_HELIOS = Premium,
        DEV_MC_MELIOS = Portable
    }

    public enum EListType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 下载队列
        /// </summary>
        DownloadQueue = 1,
        /// <summary>
        /// 视频库
        /// </summary>
        Library = 2
    }

    /// <summary>
    /// Premium states are 2 to 6 and portable states 7 to 11, in the same order, so a portable
    /// state is its premium counterpart plus 5; for example PremiumDownloadPaused 4 maps to
    /// PortableDownloadPaused 9.
    /// </summary>
    public enum EStatus : uint
    {
        /// <summary>
        /// 无效状态
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// 无状态
        /// </summary>
        None = 1,
        /// <summary>
        /// premium下载中
        /// </summary>
        PremiumDownloading = 2,
        /// <summary>
        /// premium下载挂起
        /// </summary>
        PremiumDownloadPending = 3,
        /// <summary>
        /// premium下载暂停
        /// </summary>
        PremiumDownloadPaused = 4,
        /// <summary>
        /// premium下载完成
        /// </summary>
        PremiumDownloadComplete = 5,
        /// <summary>
        /// premium下载失败
        /// </summary>
        PremiumDownloadError = 6,
        /// <summary>
        /// portable下载中
        /// </summary>
        PortableDownloading = 7,
        /// <summary>
        /// portable下载挂起
        /// </summary>
        PortableDownloadPending = 8,
        /// <summary>
        /// portable下载暂停
        /// </summary>
        PortableDownloadPaused = 9,
        /// <summary>
        /// portable下载完成
        /// </summary>
        PortableDownloadComplete = 10,
        /// <summary>
        /// portable下载失败
        /// </summary>
        PortableDownloadError = 11,
        /// <summary>
        /// 开始同步
        /// </summary>
        SyncStarting = 12,
        /// <summary>
        /// 同步中
        /// </summary>
        Syncing = 13,
        /// <summary>
        /// 同步完成
        /// </summary>
        SyncComplete = 14,
        // Alternative names; from NotOnThisLaptop on they are states of their own.
        ES_NOTHING = None, Downloading = PremiumDownloading, DownloadQueued = PremiumDownloadPending,
        DownloadPaused = PremiumDownloadPaused, Complete = PremiumDownloadComplete, DownloadError = PremiumDownloadError,
        PortableDownloadQueued = PortableDownloadPending, PortableComplete = PortableDownloadComplete,
        NotOnThisLaptop = 15, DownloadingLicense, DownloadingContent, SyncPaused, ContactingPlayer,
        DownloadWaiting, PortableDownloadWaiting, Locked, UpdatingMetaData
    };
}
