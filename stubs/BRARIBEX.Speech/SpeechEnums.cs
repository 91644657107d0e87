// Stand-in for the status enums of the BRARIBEX speech (caption AI) SDK, BRARIBEX.Speech.
namespace BRARIBEX.Speech
{
    public enum MeetingStatus
    {
        Closed = 0,
        Opened = 1,
    }

    public enum MeetingStatusChangedReason
    {
        None = 0,
        UserRequest = 1,
        SessionExpired = 2,
    }

    public enum SttStatus
    {
        Idle = 0,
        Transcribing = 1,
    }

    public enum SilenceDetectorStatus
    {
        Off = 0,
        On = 1,
    }

    public enum MicStatus
    {
        Mute = 0,
        NoiseSuppression = 1,
    }

    // Reasons the SDK asks the app to mute the local mic (mute requester ids).
    public static class AutoMuteReason
    {
        public const int SilenceDetector = 1 << 10;
    }
}
