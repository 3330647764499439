namespace VenuePluginFramework
{
    public delegate void VolumeChangedEventHandler();
    public delegate void ExitFullScreenEventHandler();
    /// <summary>True shows the player's controller, false hides it.</summary>
    public delegate void ControllerEventHandler(bool show);

    /// <summary>
    /// What the player screen asks of the media-player adapter: full-screen state, the mode, the
    /// player's version and the Ctrl key flag.
    /// </summary>
    public interface IPlayerSettings
    {
        void EnterNormalMode();
        bool isFullScreen();
        void setFullScreen();
        void setToNormal();
        void setToCompact();
        string getVersionInfo();
        bool ctrlButtonClicked { get; set; }
    }
}
