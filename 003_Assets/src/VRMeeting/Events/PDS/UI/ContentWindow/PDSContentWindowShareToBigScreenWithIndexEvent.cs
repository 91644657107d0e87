namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Casts a window to one of the big screens. </summary>
    public class PDSContentWindowShareToBigScreenWithIndexEvent
    {
        public readonly int goId;
        /// <summary>
        /// Which big screen to use. The constructor does not check its range.
        /// </summary>
        public readonly int screenIndex;

        public PDSContentWindowShareToBigScreenWithIndexEvent(int goId, int screenIndex)
        {
            this.goId = goId;
            this.screenIndex = screenIndex;
        }
    }
}
