using System.Collections.Generic;
using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> The published windows, by guid; answers PDSRetrievePublishedWindowEvent. </summary>
    public class PDSReturnPublishedWindowEvent
    {
        /// <summary>
        /// A shared dictionary reference keyed by window guid. A listener that changes it also
        /// changes the sender's copy.
        /// </summary>
        public readonly Dictionary<string, PDSUiStackObj> publishedUis;

        public PDSReturnPublishedWindowEvent(Dictionary<string, PDSUiStackObj> publishedUis)
        {
            this.publishedUis = publishedUis;
        }
    }
}
