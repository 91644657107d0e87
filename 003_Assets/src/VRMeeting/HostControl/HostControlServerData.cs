/*
 * Plain record of an id, room token and host-control text.
 */
namespace VRMeeting.HostControl
{
    public class HostControlServerData
    {
        public long id;
        public string roomToken;
        public string hostControlData;
    }
}
