/*
 * A serializable type with no fields, so only its type matters.
 */
namespace VRMeeting.Events.UI
{
    [System.Serializable]
    public class CloseModelMenuEvent
    {
        public CloseModelMenuEvent() { }
    }
}
