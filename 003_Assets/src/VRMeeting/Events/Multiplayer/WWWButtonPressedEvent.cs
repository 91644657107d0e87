namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the web (WWW) button is pressed.
    /// </summary>
    public class WWWButtonPressedEvent
    {
    }
}
