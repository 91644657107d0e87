namespace VRMeeting.Tutorial.Event
{
    // Shows (or hides) the calendar while the tutorial teaches it.
    public class ShowCalendarForTutorialEvent
    {
        public readonly bool isShow;

        /// <summary>
        /// isShow is readonly, so a listener cannot change a sent event.
        /// </summary>
        public ShowCalendarForTutorialEvent(bool isShow)
        {
            this.isShow = isShow;
        }
    }
}
