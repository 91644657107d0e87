namespace VRMeeting.Events.PersonalOffice
{
    /// <summary>
    /// Asks the office list to read the personal offices again.
    /// </summary>
    public class PersonalOfficeRefreshEvent
    {
    }
}
