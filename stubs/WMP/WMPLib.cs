// Stand-in for the Windows Media Player type library (WMPLib): only the play states and the
// settings/controls/media members the player code calls. No media decoding.
namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsScanForward = 4,
        wmppsScanReverse = 5,
        wmppsReady = 10
    }

    public interface IWMPSettings
    {
        bool autoStart { get; set; }
        int volume { get; set; }
        bool mute { get; set; }
        double rate { get; set; }
    }

    public interface IWMPControls
    {
        double currentPosition { get; set; }
        void play();
        void pause();
        void stop();
        void previous();
        void next();
        void fastForward();
        void fastReverse();
    }

    public interface IWMPMedia
    {
        double duration { get; }
    }
}
