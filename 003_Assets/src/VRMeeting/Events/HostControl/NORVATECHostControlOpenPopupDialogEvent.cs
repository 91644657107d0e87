namespace VRMeeting.Events.HostControl
{
    /// <summary>
    /// Carries no data; it is the counterpart of NORVATECHostControlClosePopupDialogEvent.
    /// </summary>
    public class NORVATECHostControlOpenPopupDialogEvent
    {
        public NORVATECHostControlOpenPopupDialogEvent()
        {
        }
    }
}
