namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Another user changed what a big screen shows. </summary>
    public class PDSOtherUserChangeBigScreenStatusEvent
    {
        /// <summary>
        /// Index of the big screen whose content another user changed.
        /// </summary>
        public readonly int ScreenIndex;

        public PDSOtherUserChangeBigScreenStatusEvent(int screenIndex)
        {
            this.ScreenIndex = screenIndex;
        }
    }
}
