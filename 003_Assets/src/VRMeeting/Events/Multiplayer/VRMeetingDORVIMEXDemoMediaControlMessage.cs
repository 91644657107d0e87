/*
 * Wraps a MediaPlayerControlMsgData in a [Serializable] message that also carries the sender id
 * and serial number passed on to VRMeetingMultiplayerBaseMessage. The seven media fields are
 * public and writable. VRMeetingMultiplayerDORVIMEXDemoMediaControlEvent reads these fields back
 * one by one.
 */
using System;
using VRMeeting.Multiplayer;

namespace VRMeeting.Events.Multiplayer {
    [Serializable]
    public class VRMeetingDORVIMEXDemoMediaControlMessage : VRMeetingMultiplayerBaseMessage {
        public SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMediaType mediaType;
        public SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlActionType actionType;
        public int mediaIdx;
        public bool isPlay;
        public float playTime;
        public bool isMute;
        public float volume;
        
        /// <summary>
        /// Copies each of the seven fields from controlMsgData as given, with no range checks, so a
        /// volume of 1.5 or a negative playTime is stored unchanged.
        /// </summary>
        public VRMeetingDORVIMEXDemoMediaControlMessage(string senderPlayerId, int serialNum, SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMsgData controlMsgData) : base(senderPlayerId, serialNum){
            mediaType = controlMsgData.mediaType;
            actionType = controlMsgData.actionType;
            mediaIdx = controlMsgData.mediaIdx;
            isPlay = controlMsgData.isPlay;
            playTime = controlMsgData.playTime;
            isMute = controlMsgData.isMute;
            volume = controlMsgData.volume;
        }
        
        /// <summary>
        /// Appends the seven media fields after the text the base class's ToString returns.
        /// </summary>
        public override string ToString() {
            return base.ToString() + 
                   String.Format("mediaType: {0}, actionType:{1}, mediaIdx:{2}, isPlay{3}, playTime:{4}, isMute:{5}, volume:{6}",
                    mediaType, actionType, mediaIdx, isPlay, playTime, isMute, volume);
        }
    }
}
