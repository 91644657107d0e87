namespace VRMeeting.Events.Assistant
{
    public class WaitResponseStatusEvent
    {
        /// <summary>
        /// True to show the waiting status, false to hide it.
        /// </summary>
        public readonly bool isShow;

        public WaitResponseStatusEvent(bool inIsShow)
        {
            isShow = inIsShow;
        }
    }
}
