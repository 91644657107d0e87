namespace VRMeeting.Altatro.Events
{
    // Raised when the room scene has finished loading.
    public class AltatroSceneLoadCompleteEvent
    {
    }
}
