/*
 * Settings enums saved with user data: platform, screenshot resolution, calibration unit, keyboard
 * language, safe zone size and audio gain control status.
 */
namespace VRMeeting.SavedData
{
    public enum DataSavedPlatform
    {
        Pc = 0,
        Mobile,
        Cosmos,
        AndroidViewer,
        OculusQuest,
        Sunrise,
        IosViewer,
        Hubble,
        Eyra,
        /// <summary>
        /// Size is 9, the count of platforms above it.
        /// </summary>
        Size
    }

    public enum ScreenshotResolutionType
    {
        _1080P,
        _2K,
        _4K,
    }

    public enum CalibrationUnit
    {
        Imperial,
        Metric
    }

    public enum KeyboardLanguageType
    {
        English,
        ChineseZhuyin,
        ChinesePinyin
    }

    public enum SafeZoneSizeType
    {
        Personal,
        Social,
    }

    /// <summary>
    /// Default is -1; None and AGC are aliases equal to Off (0) and On (1).
    /// </summary>
    public enum PhotonAudioAgcStatus
    {
        Default = -1,
        Off,
        On,
        None = Off,
        AGC = On
    }
}
