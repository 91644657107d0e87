using CommonComponent;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.Multiplayer
{
    // Sync of the DORVIMEX demo media player: play, pause, seek, mute and volume of the shared media.
    // A target user id sends to that user only, else to all the others.
    public partial class VRMeetingMultiplayerManager
    {
        public void SendDORVIMEXDemoSyncMessage(SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMsgData inControlMsgData, string inTargetUserId)
        {
            // The whole control data goes in one message; the receiver turns it into an event
            // without checking the action.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDORVIMEXDemoMediaControl, new VRMeetingDORVIMEXDemoMediaControlMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inControlMsgData), inTargetUserId);
        }

        partial void DispatchDORVIMEXDemoMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageDORVIMEXDemoMediaControl:
                    {
                        VRMeetingDORVIMEXDemoMediaControlMessage m = SerializationHelper<VRMeetingDORVIMEXDemoMediaControlMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerDORVIMEXDemoMediaControlEvent(m));
                        // Bytes that do not deserialize leave the message not handled.
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
