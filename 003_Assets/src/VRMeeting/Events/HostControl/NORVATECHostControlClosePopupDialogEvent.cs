namespace VRMeeting.Events.HostControl
{
    /// <summary>
    /// Carries no data; it is the counterpart of NORVATECHostControlOpenPopupDialogEvent.
    /// </summary>
    public class NORVATECHostControlClosePopupDialogEvent
    {
        public NORVATECHostControlClosePopupDialogEvent()
        {
        }
    }
}
