namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> The data of a big screen was cleared. </summary>
    public class PDSForcedClearBigScreenDataEvent
    {
        /// <summary>
        /// Index of the cleared screen. The constructor does not check its range.
        /// </summary>
        public readonly int screenIndex;

        public PDSForcedClearBigScreenDataEvent(int screenIndex)
        {
            this.screenIndex = screenIndex;
        }
    }
}
