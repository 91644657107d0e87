namespace VRMeeting.Events.MeetingMinutes
{
    /// <summary>
    /// Carries no payload; the request is fully expressed by the type.
    /// </summary>
    public class MeetingMinutesRetrieveAnnotationLangCodeEvent
    {
        public MeetingMinutesRetrieveAnnotationLangCodeEvent()
        {
        }
    }
}
