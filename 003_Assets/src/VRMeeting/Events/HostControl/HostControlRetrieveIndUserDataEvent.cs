/*
 * Marker event with no fields; only its type carries meaning.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlRetrieveIndUserDataEvent
    {
        public HostControlRetrieveIndUserDataEvent()
        { }
    
    }
}
