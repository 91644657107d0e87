namespace VRMeeting.Events.PersonalOffice
{
    /// <summary>
    /// Asks the personal office state for the RTM handler it uses to ask the office owner; answered by ReturnOfficeRTMGhostHandlerEvent.
    /// </summary>
    public class RetrieveOfficeRTMGhostHandlerEvent
    {
    }
}
