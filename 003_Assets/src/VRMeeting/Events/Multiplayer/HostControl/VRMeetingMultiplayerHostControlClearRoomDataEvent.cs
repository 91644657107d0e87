/*
 * Holds nothing beyond the sender id, which the constructor hands to the base event.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
	public class VRMeetingMultiplayerHostControlClearRoomDataEvent : VRMeetingMultiplayerBaseEvent
	{
		public VRMeetingMultiplayerHostControlClearRoomDataEvent(string inSenderPlayerId) : base(inSenderPlayerId)
		{
		}
	}
}
