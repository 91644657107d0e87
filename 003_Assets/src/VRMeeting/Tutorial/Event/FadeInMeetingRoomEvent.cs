namespace VRMeeting.Tutorial.Event
{
    // The screen starts fading in to the meeting room after the user was spawned.
    public class FadeInMeetingRoomEvent
    {
        /// <summary>
        /// Carries no data: listeners react only to its being sent.
        /// </summary>
        public FadeInMeetingRoomEvent()
        {
        }
    }
}
