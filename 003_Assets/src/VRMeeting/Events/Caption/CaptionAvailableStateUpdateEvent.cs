/*
 * Marker event for a caption availability change; it carries no data.
 */
namespace VRMeeting.Events.Caption
{
    public class CaptionAvailableStateUpdateEvent
    {
        public CaptionAvailableStateUpdateEvent()
        { }
    }
}
