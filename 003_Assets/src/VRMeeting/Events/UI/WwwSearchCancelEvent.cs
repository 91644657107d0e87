namespace VRMeeting.Events.UI
{
    // The web search menu was cancelled; IsCallFromBookMarkMenu tells whether the bookmark menu had opened it.
    public class WwwSearchCancelEvent
    {
        public readonly bool IsCallFromBookMarkMenu;

        /// <summary>
        /// Set only here and readonly, so each event keeps one flag value.
        /// </summary>
        public WwwSearchCancelEvent(bool isCallFromBookMarkMenu)
        {
            this.IsCallFromBookMarkMenu = isCallFromBookMarkMenu;
        }
    }
}
