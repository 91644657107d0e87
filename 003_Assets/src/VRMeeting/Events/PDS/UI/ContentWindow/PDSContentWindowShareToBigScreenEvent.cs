namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Casts a window to the big screen. </summary>
    public class PDSContentWindowShareToBigScreenEvent
    {
        /// <summary>
        /// Carries no screen index; the WithIndex variant picks a specific screen.
        /// </summary>
        public readonly int goId;

        public PDSContentWindowShareToBigScreenEvent(int goId)
        {
            this.goId = goId;
        }
    }
}
