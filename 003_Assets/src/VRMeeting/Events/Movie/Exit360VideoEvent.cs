namespace VRMeeting.Events.Movie
{
    /// <summary>
    /// A marker event with no fields; it is paired with Enter360VideoEvent.
    /// </summary>
    public class Exit360VideoEvent
    {
    }
}
