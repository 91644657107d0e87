/*
 * Event form of VRMeetingDORVIMEXDemoMediaControlMessage: the constructor copies the sender id and
 * seven media fields out of a message, and ToMediaPlayerControlMsgData turns them back into a
 * MediaPlayerControlMsgData. Together with the message's constructor, data goes to message, then
 * to event, then back to data, and every media field is kept.
 */
using UnityEngine;

namespace VRMeeting.Events.Multiplayer{
    public class VRMeetingMultiplayerDORVIMEXDemoMediaControlEvent : VRMeetingMultiplayerBaseEvent {
        public SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMediaType mediaType;
        public SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlActionType actionType;
        public int mediaIdx;
        public bool isPlay;
        public float playTime;
        public bool isMute;
        public float volume;

        /// <summary>
        /// Only the sender id and the seven media fields are taken from message; its serial number
        /// has no field here.
        /// </summary>
        public VRMeetingMultiplayerDORVIMEXDemoMediaControlEvent(VRMeetingDORVIMEXDemoMediaControlMessage message) : base(message.senderPlayerId){
            mediaType = message.mediaType;
            actionType = message.actionType;
            mediaIdx = message.mediaIdx;
            isPlay = message.isPlay;
            playTime = message.playTime;
            isMute = message.isMute;
            volume = message.volume;
        }

        public override string ToString() {
            return base.ToString() + 
                   string.Format("mediaType: {0}, actionType:{1}, mediaIdx:{2}, isPlay{3}, playTime:{4}, isMute:{5}, volume:{6}",
                    mediaType, actionType, mediaIdx, isPlay, playTime, isMute, volume);
        }

        /// <summary>
        /// Builds a new MediaPlayerControlMsgData from the current field values. The fields are
        /// public and writable, so any change made after construction appears in the result; for
        /// example mediaIdx 2 and volume 0.5 come back as 2 and 0.5.
        /// </summary>
        public SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMsgData ToMediaPlayerControlMsgData() {
            SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMsgData data = new()
            {
                mediaType = mediaType,
                actionType = actionType,
                mediaIdx = mediaIdx,
                isPlay = isPlay,
                playTime = playTime,
                isMute = isMute,
                volume = volume
            };
            return data;
        }
    }
}
