namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks whether the host locked sharing. </summary>
    public class PDSContentWindowUiRequestShareStatusEvent
    {
        /// <summary>
        /// No payload; it only asks and carries no lock state of its own.
        /// </summary>
        public PDSContentWindowUiRequestShareStatusEvent()
        {
        }
    }
}
