/*
 * Holds one message string, assigned by the constructor without any null check.
 */
namespace VRMeeting
{
    public class SelectChatRoomMemberFullEvent
    {
        public string theMessage;

        public SelectChatRoomMemberFullEvent(string message)
        {
            theMessage = message;
        }
    }
}
