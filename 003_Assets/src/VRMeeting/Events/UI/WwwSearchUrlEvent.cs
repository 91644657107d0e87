namespace VRMeeting.Events.UI
{
    // The user entered a web address (or search words) in the web search menu.
    public class WwwSearchUrlEvent
    {
        public readonly string Url;

        /// <summary>
        /// Stored exactly as given; nothing here trims or checks it.
        /// </summary>
        public WwwSearchUrlEvent(string url)
        {
            this.Url = url;
        }
    }
}
