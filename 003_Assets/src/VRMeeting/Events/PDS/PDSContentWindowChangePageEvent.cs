using UnityEngine;

namespace VRMeeting.Events.PDS
{
    /// <summary> A window changed its page. </summary>
    public class PDSContentWindowChangePageEvent
    {
        public readonly GameObject pdsWindowGo;
        /// <summary>
        /// The page is sent as text rather than a number, so the sender sets its format.
        /// </summary>
        public readonly string pageText;

        public PDSContentWindowChangePageEvent(GameObject pdsWindowGo, string pageText)
        {
            this.pdsWindowGo = pdsWindowGo;
            this.pageText = pageText;
        }
    }
}
