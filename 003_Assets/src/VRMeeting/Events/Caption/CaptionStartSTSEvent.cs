/*
 * Marker event for starting STS; it holds no fields or data.
 */
namespace VRMeeting.Events.Caption
{
    public class CaptionStartSTSEvent
    {
        public CaptionStartSTSEvent()
        { }
    }
}
