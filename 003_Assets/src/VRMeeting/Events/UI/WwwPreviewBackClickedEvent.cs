namespace VRMeeting.Events.UI
{
    // The back button of the web preview was clicked: the bookmark menu comes back.
    public class WwwPreviewBackClickedEvent
    {
    }
}
