namespace VRMeeting.Events.PersonalOfficeFlow
{
    /// <summary>
    /// Sent when the user goes back from the personal office prepare page.
    /// </summary>
    public class PersonalOfficePrepareBackEvent
    {
    }
}
