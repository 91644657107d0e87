namespace VRMeeting.Events.Movie
{
    /// <summary>
    /// A marker event with no fields; it is paired with Exit360VideoEvent.
    /// </summary>
    public class Enter360VideoEvent
    {
    }
}
