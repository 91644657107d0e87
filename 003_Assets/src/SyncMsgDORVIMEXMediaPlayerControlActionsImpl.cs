/*
 * Keeps one media player in step across a multiplayer room by sending each local action as a full
 * state snapshot and replaying actions received from others. Local calls such as PlayPause or Next
 * update a single shared nowMsgData and pass it to the multiplayer manager. Received events are
 * filtered by media type, replace nowMsgData, and are applied to mediaPlayerControl. When another
 * user joins, the stored state is sent only to that user, and only while playing. The serialized
 * mediaPlayerControl must be set before Awake, because Awake reads its media type.
 */
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;

public class SyncMsgDORVIMEXMediaPlayerControlActionsImpl : IBNPMediaPlayerControlActionsImpl {
    /// <summary>
    /// Says which player a message targets. On receive, All is accepted whatever this control's own
    /// type is, and Undefined is the default value of a new message's field.
    /// </summary>
    public enum MediaPlayerControlMediaType
    {
        Undefined,
        Music,
        Video,
        All
    }
    /// <summary>
    /// Picks which control call a received message replays. Volume is sent by both VolumeUp and
    /// VolumeDown with an absolute level, not a step.
    /// </summary>
    public enum MediaPlayerControlActionType
    {
        Undefined,
        PlayPause,
        Stop,
        Next,
        Pre,
        Mute,
        Volume
    }

    [System.Serializable]
    public class MediaPlayerControlMsgData {
        public MediaPlayerControlMediaType mediaType;
        public MediaPlayerControlActionType actionType;
        public int mediaIdx;
        public bool isPlay;
        public float playTime;
        public bool isMute;
        public float volume;

        public override string ToString() {
            return base.ToString() +  $"mediaType: {this.mediaType}, actionType:{this.actionType}, mediaIdx:{this.mediaIdx}, isPlay{this.isPlay}, playTime:{this.playTime}, isMute:{this.isMute}, volume:{this.volume}";
        }
    }

    #region Sync MediaPlayer
    private const string TAG = "SyncMsgDORVIMEXMediaPlayerControlActionsImpl";

    [SerializeField]
    private DORVIMEXMediaPlayerControl mediaPlayerControl;

    /// <summary>
    /// There is one shared instance. Each local action changes it in place and sends it, and a
    /// received event replaces it, so it holds the last state set locally or received.
    /// </summary>
    private MediaPlayerControlMsgData nowMsgData = new MediaPlayerControlMsgData();
    
    /// <summary>
    /// Default state: index 1, paused at time 0, unmuted, full volume. The media type comes from
    /// the control, so an unassigned mediaPlayerControl fails here.
    /// </summary>
    private void Awake() {
        Debug.Log("SyncMsgDORVIMEXMediaPlayerControlActionsImpl:Awake init msg data");
        this.nowMsgData.mediaType = this.mediaPlayerControl.GetMediaType();
        this.nowMsgData.mediaIdx = 1;
        this.nowMsgData.isPlay = false;
        this.nowMsgData.playTime = 0f;
        this.nowMsgData.isMute = false;
        this.nowMsgData.volume = 1.0f;
    }
    #endregion

    public void OnReciveBMediaControlEvent(VRMeetingMultiplayerDORVIMEXDemoMediaControlEvent nowEvent) {
        Debug.Log("SyncMsgDORVIMEXMediaPlayerControlActionsImpl:OnReciveBMediaControlEvent $" + nowEvent.ToString());
        // Example: a control of type Video ignores a Music event but applies a Video or an All
        // event.
        if (this.mediaPlayerControl.GetMediaType() != nowEvent.mediaType && nowEvent.mediaType != MediaPlayerControlMediaType.All) {
            return;
        }

        // The event replaces the stored state rather than merging with it, so the sender's isPlay
        // and index overwrite the local values that OnOtherPlayerJoinedRoom later checks and
        // sends.
        nowMsgData = nowEvent.ToMediaPlayerControlMsgData();

        if (nowMsgData.actionType == MediaPlayerControlActionType.PlayPause) {
            // Volume is applied together with play state because every message carries the
            // sender's current volume.
            mediaPlayerControl.PlayPause(nowMsgData.mediaIdx, nowMsgData.isPlay, nowMsgData.playTime, false);
            mediaPlayerControl.SetVolume(nowMsgData.volume);
        } else if (nowMsgData.actionType == MediaPlayerControlActionType.Stop) {
            mediaPlayerControl.Stop(false);
        } else if (nowMsgData.actionType == MediaPlayerControlActionType.Next) {
            mediaPlayerControl.Next(false);
        } else if (nowMsgData.actionType == MediaPlayerControlActionType.Pre) {
            mediaPlayerControl.Pre(false);
        } else if (nowMsgData.actionType == MediaPlayerControlActionType.Mute) {
            mediaPlayerControl.Mute(false, true, nowMsgData.isMute);
        } else if (nowMsgData.actionType == MediaPlayerControlActionType.Volume) {
            mediaPlayerControl.SetVolume(nowMsgData.volume);
        }
    }

    /// <summary>
    /// Sends only while the stored state says playing; after a Stop or a received pause, the new
    /// user gets nothing. The play time is read live from the player so the joiner lands at the
    /// current position, and the message is addressed to the joiner's id rather than the empty
    /// target used below.
    /// </summary>
    public void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent inEvent)
    {
        Debug.Log($"{TAG}:OnOtherPlayerJoinedRoom Other user joined room, send this media info to this user {nowMsgData.mediaType}");
        if (nowMsgData.isPlay)
        {
            nowMsgData.actionType = MediaPlayerControlActionType.PlayPause;
            nowMsgData.playTime = this.mediaPlayerControl.GetPlayTime();
            VRMeetingMultiplayerManager.instance.SendDORVIMEXDemoSyncMessage(nowMsgData, inEvent.userId);
        }
    }

    /// <summary>
    /// Each action method re-reads the media type before sending, so the outgoing message carries
    /// this control's type even if a received All event was stored.
    /// </summary>
    public override void PlayPause(int idx, float playTime, bool isPlay) {
        Debug.Log($"{TAG}:PlayPause idx:{idx}, palyTime:{playTime}, isPlay:{isPlay}");
        this.nowMsgData.mediaType = this.mediaPlayerControl.GetMediaType();
        this.nowMsgData.actionType = MediaPlayerControlActionType.PlayPause;
        this.nowMsgData.mediaIdx = idx;
        this.nowMsgData.isPlay = isPlay;
        this.nowMsgData.playTime = playTime;
        VRMeetingMultiplayerManager.instance.SendDORVIMEXDemoSyncMessage(nowMsgData, "");
    }
    /// <summary>
    /// Only actionType and isPlay change, so the sent message keeps the last index, time and
    /// volume.
    /// </summary>
    public override void Stop() {
        Debug.Log($"{TAG}:Stop idx:{this.nowMsgData.mediaIdx}");
        this.nowMsgData.mediaType = this.mediaPlayerControl.GetMediaType();
        this.nowMsgData.actionType = MediaPlayerControlActionType.Stop;
        this.nowMsgData.isPlay = false;
        VRMeetingMultiplayerManager.instance.SendDORVIMEXDemoSyncMessage(nowMsgData, "");
    }
    /// <summary>
    /// Next and Pre both mark the message as playing from time 0 at the given index, which keeps
    /// isPlay true for a later joiner.
    /// </summary>
    public override void Next(int idx) {
        Debug.Log($"{TAG}:Next idx:{idx}");
        this.nowMsgData.mediaType = this.mediaPlayerControl.GetMediaType();
        this.nowMsgData.actionType = MediaPlayerControlActionType.Next;
        this.nowMsgData.mediaIdx = idx;
        this.nowMsgData.isPlay = true;
        this.nowMsgData.playTime = 0f;
        VRMeetingMultiplayerManager.instance.SendDORVIMEXDemoSyncMessage(nowMsgData, "");
    }
    public override void Pre(int idx) {
        Debug.Log($"{TAG}:Pre idx:{idx}");
        this.nowMsgData.mediaType = this.mediaPlayerControl.GetMediaType();
        this.nowMsgData.actionType = MediaPlayerControlActionType.Pre;
        this.nowMsgData.mediaIdx = idx;
        this.nowMsgData.isPlay = true;
        this.nowMsgData.playTime = 0f;
        VRMeetingMultiplayerManager.instance.SendDORVIMEXDemoSyncMessage(nowMsgData, "");
    }
    public override void Mute(bool isMute) {
        Debug.Log($"{TAG}:Mute idx:{this.nowMsgData.mediaIdx}, Mute:{isMute}");
        this.nowMsgData.mediaType = this.mediaPlayerControl.GetMediaType();
        this.nowMsgData.actionType = MediaPlayerControlActionType.Mute;
        this.nowMsgData.isMute = isMute;
        VRMeetingMultiplayerManager.instance.SendDORVIMEXDemoSyncMessage(nowMsgData, "");
    }
    /// <summary>
    /// Both volume methods send the same Volume action with the value passed in, so the receiver
    /// just calls SetVolume and needs no direction.
    /// </summary>
    public override void VolumeUp(float volume) {
        Debug.Log($"{TAG}:VolumeUp volume:{volume}");
        this.nowMsgData.mediaType = this.mediaPlayerControl.GetMediaType();
        this.nowMsgData.actionType = MediaPlayerControlActionType.Volume;
        this.nowMsgData.volume = volume;
        VRMeetingMultiplayerManager.instance.SendDORVIMEXDemoSyncMessage(nowMsgData, "");
    }
    public override void VolumeDown(float volume) {
        Debug.Log($"{TAG}:VolumeDown volume:{volume}");
        this.nowMsgData.mediaType = this.mediaPlayerControl.GetMediaType();
        this.nowMsgData.actionType = MediaPlayerControlActionType.Volume;
        this.nowMsgData.volume = volume;
        VRMeetingMultiplayerManager.instance.SendDORVIMEXDemoSyncMessage(nowMsgData, "");
    }
}
