/*
 * Host control commands and user roles each use minus one for an unset value, so zero maps to
 * AssignCoHost and Owner, and later members count upward from there.
 */
namespace VRMeeting.HostControl
{
    /// <summary>
    /// HostControlCommand definition
    /// </summary>
    public enum HostControlCommand
    {
        None = -1,
        AssignCoHost = 0,
        LockAll,
        LockCamera,
        LockDrawing,
        LockLaser,
        LockTeamNote,
        LockEmoji,
        LockTeleport,
        LockToSeat,
        LockUseMic,
        LockShare,
        FreeToRoam
    }

    /// <summary>
    /// RoomRoleType definition
    /// </summary>
    public enum UserRoles
    {
        Unknown = -1,
        Owner = 0,
        CoOwner,
        Member,
        Guest,
        ExternalGuest
    }
}
