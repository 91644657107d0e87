/*
 * Prefab platform set: PC is zero and Mobile is one.
 */
namespace VRMeeting
{
    public enum VRMeetingPrefabPlatformSet
    {
        PC = 0,
        Mobile,
    }
}
