/*
 * Caches the meeting-minutes recording status from return events received while enabled, and lets
 * callers request a new status through GetStatusData.
 */
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.MeetingMinutes;

namespace VRMeeting
{
    public class VrMeetingMeetingMinutesManager : ManagerComponent<VrMeetingMeetingMinutesManager>
    {
        private MeetingMinuteRoomStatusModelDb statusData;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<MeetingMinutesReturnRecordingStatusEvent>(OnMeetingMinutesReturnRecordingStatusEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<MeetingMinutesReturnRecordingStatusEvent>(OnMeetingMinutesReturnRecordingStatusEvent);
        }

        private void OnMeetingMinutesReturnRecordingStatusEvent(MeetingMinutesReturnRecordingStatusEvent inEvent)
        {
            statusData = inEvent.status;
        }

        /// <summary>
        /// Publishes a status query, then returns whatever statusData holds afterwards; it is null
        /// until a return event has been received.
        /// </summary>
        public MeetingMinuteRoomStatusModelDb GetStatusData()
        {
            EventBus.TriggerEvent(new MeetingMinutesQueryRecordingStatusEvent());
            return statusData;
        }
    }
}
