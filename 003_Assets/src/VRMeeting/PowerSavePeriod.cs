/*
 * Values are seconds, for example FiveMinute is 300; None is zero.
 */
namespace VRMeeting
{
    public enum PowerSavePeriod
    {
        None = 0,
        TenSecond = 10,
        ThirtySecond = 30,
        OneMinute = 60,
        FiveMinute = 300,
        TenMinute = 600,
        Never = 99999
    }
}
