/*
 * Telemetry categories are given explicit numbers; for rooms, Unknown is two, not zero.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public enum RoomCategory
    {
        General = 0,
        PersonalSpace = 1,
        Unknown = 2
    }

    public enum TelemetryProfileImageLocation
    {
        ALTATRO_Menu = 0
    }

    public enum TelemetrySharingTarget
    {
        BigScreen = 0,
        PublicPanel = 1
    }
}
