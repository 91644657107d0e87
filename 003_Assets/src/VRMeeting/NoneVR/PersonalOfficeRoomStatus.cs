/*
 * Presence states of a personal office room, Available (0) through Unknown (4).
 */
namespace VRMeeting.NoneVR
{
    public enum PersonalOfficeRoomStatus
    {
        Available = 0,

        Busy,

        DoNotDisturb,

        Offline,

        Unknown
    }
}
