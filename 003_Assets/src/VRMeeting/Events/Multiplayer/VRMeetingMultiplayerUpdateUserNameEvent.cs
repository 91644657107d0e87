/*
 * Carries a new user name string as a readonly field beside the sender id, stored without trimming
 * or null checks.
 */
namespace VRMeeting.Events.Multiplayer
{
	public class VRMeetingMultiplayerUpdateUserNameEvent : VRMeetingMultiplayerBaseEvent
    {
		public readonly string userName;

		public VRMeetingMultiplayerUpdateUserNameEvent(string sendPlayerId,string userName): base(sendPlayerId)
        {
			this.userName = userName;
        }
    }
}
