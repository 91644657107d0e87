/*
 * Location setting choices; Unknown is zero, so an unset value reads as Unknown.
 */
namespace VRMeeting
{
    public enum LocationSettingOption
    {
        Unknown = 0,
        Allow,
        Never,
    }
}
