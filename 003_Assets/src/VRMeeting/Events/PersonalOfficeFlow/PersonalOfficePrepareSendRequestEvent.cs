namespace VRMeeting.Events.PersonalOfficeFlow
{
    /// <summary>
    /// Sent when the user asks the office owner to let him in.
    /// </summary>
    public class PersonalOfficePrepareSendRequestEvent
    {
    }
}
