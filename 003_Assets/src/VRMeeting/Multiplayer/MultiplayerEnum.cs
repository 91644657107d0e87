/*
 * Room roles, online states and server choice; NotSelected is zero, so a default server value
 * means none has been picked.
 */
using ExitGames.Client.Photon;

namespace VRMeeting.Multiplayer
{
    public enum RoomUserRole
    {
        Owner = 0,
        Guest = 1
    }

    public enum UserOnlineStatus
    {
        Available = 0,
        Busy = 1,
        Unknown = 2
    }

    public enum MultiplayerServer
    {
        NotSelected,
        OfficialServer,
        LocalYellowZoneServer,
    }
}
