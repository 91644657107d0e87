/*
 * Marker event for stopping STS; it holds no fields or data.
 */
namespace VRMeeting.Events.Caption
{
    public class CaptionStopSTSEvent
    {
        public CaptionStopSTSEvent()
        { }
    }
}
