/*
 * Marker event asking to retrieve the mic clip; it carries no data.
 */
namespace VRMeeting.Events.LocalMic
{
    public class InformToRetrieveMicClipEvent
    {
        public InformToRetrieveMicClipEvent()
        {
        }
    }
}
