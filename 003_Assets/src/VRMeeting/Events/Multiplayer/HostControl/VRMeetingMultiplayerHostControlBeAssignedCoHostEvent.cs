/*
 * Carries a host code alongside the sender's player id. The code is set once in the constructor
 * and read-only afterwards, while the sender id goes to the base event.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    /// <summary>
    /// 被指派用Host權限準備用共乘API做的Event
    /// </summary>
    
    public class VRMeetingMultiplayerHostControlBeAssignedCoHostEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string HostCode;
        public VRMeetingMultiplayerHostControlBeAssignedCoHostEvent(string inSenderPlayerId,string inHostCode) : base(inSenderPlayerId)
        {
            HostCode = inHostCode;
        }
    }
}
