/*
 * A fieldless audio manipulation marker and an event carrying the local user's new UserStatus.
 */
using VRMeeting.Users;

namespace VRMeeting.Events
{
    public class AudioManipulationEvent
    {
    }

    public class LocalUserStatusChangedEvent
    {
        public readonly UserStatus status;

        public LocalUserStatusChangedEvent(UserStatus status)
        {
            this.status = status;
        }
    }
}
