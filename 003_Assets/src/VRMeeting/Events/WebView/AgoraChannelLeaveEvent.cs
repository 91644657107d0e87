/*
 * Message carrying the id of the Agora channel being left.
 */
namespace VRMeeting.Events.WebView{
    public class AgoraChannelLeaveEvent{
        public readonly string channelId = "";

        public AgoraChannelLeaveEvent(string channelId){
            this.channelId = channelId;
        }
    }
}
