namespace VRMeeting.ObjectInteraction
{
    /// <summary>
    /// The basketball was let go by the player (thrown or dropped).
    /// </summary>
    public class ReleaseBasketballEvent
    {
    }
}
