using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Multiplayer;

// Media control of the demo: plays the media list on its player. What the local user does is passed to the
// actions impl (synced to the others); what comes from the others is applied with isSync false.
// Media numbers start at 1.
public class DORVIMEXMediaPlayerControl : MonoBehaviour {
    private const string TAG = "DORVIMEXMediaPlayerControl";

    [SerializeField] private SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMediaType mediaType = SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMediaType.Video;
    [SerializeField] private IBNPMediaPlayer mediaPlayer;
    [SerializeField] private IBNPMediaPlayerControlActionsImpl actionsImpl;
    [SerializeField] private List<string> mediaPaths = new List<string>();
    [SerializeField] private float volumeStep = 0.1f;

    /// <summary>
    /// Media numbers are 1-based: nowIdx 1 plays mediaPaths[0].
    /// </summary>
    private int nowIdx = 1;
    private bool isPlaying = false;
    private bool isMute = false;

    private void OnEnable() {
        // Only the sync impl is hooked to the bus; other impls get no remote events from here.
        SyncMsgDORVIMEXMediaPlayerControlActionsImpl syncImpl = this.actionsImpl as SyncMsgDORVIMEXMediaPlayerControlActionsImpl;
        if (syncImpl != null) {
            EventBus.StartListeningEvent<VRMeetingMultiplayerDORVIMEXDemoMediaControlEvent>(syncImpl.OnReciveBMediaControlEvent);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(syncImpl.OnOtherPlayerJoinedRoom);
        }
    }

    private void OnDisable() {
        SyncMsgDORVIMEXMediaPlayerControlActionsImpl syncImpl = this.actionsImpl as SyncMsgDORVIMEXMediaPlayerControlActionsImpl;
        if (syncImpl != null) {
            EventBus.StopListeningEvent<VRMeetingMultiplayerDORVIMEXDemoMediaControlEvent>(syncImpl.OnReciveBMediaControlEvent);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(syncImpl.OnOtherPlayerJoinedRoom);
        }
    }

    public SyncMsgDORVIMEXMediaPlayerControlActionsImpl.MediaPlayerControlMediaType GetMediaType() {
        return this.mediaType;
    }

    public float GetPlayTime() {
        return this.mediaPlayer != null ? (float)this.mediaPlayer.GetCurrentTime() : 0f;
    }

    private bool OpenMedia(int idx) {
        // Rejects numbers outside 1..Count: a list of 3 takes 1, 2 or 3 only.
        if (this.mediaPlayer == null || idx < 1 || idx > this.mediaPaths.Count) {
            Debug.LogWarning($"{TAG}:OpenMedia no media {idx}");
            return false;
        }
        // The current media is closed before the new one opens. The result is whether the new one
        // can play.
        this.mediaPlayer.CloseMedia();
        this.mediaPlayer.OpenMedia(this.mediaPaths[idx - 1], false);
        this.nowIdx = idx;
        return this.mediaPlayer.CanPlay();
    }

    // Button: play or pause the current media
    public void PlayPause() {
        this.PlayPause(this.nowIdx, !this.isPlaying, this.GetPlayTime(), true);
    }

    public void PlayPause(int idx, bool isPlay, float playTime, bool isSync) {
        if (this.mediaPlayer == null) {
            return;
        }
        // Reopens only when the number changed or the player cannot play; otherwise the open media
        // is reused.
        if ((idx != this.nowIdx || !this.mediaPlayer.CanPlay()) && !this.OpenMedia(idx)) {
            return;
        }
        // Seeks before play or pause, so a remote command resumes at the sender's time.
        this.mediaPlayer.Seek(playTime);
        if (isPlay) {
            this.mediaPlayer.Play();
        } else {
            this.mediaPlayer.Pause();
        }
        this.isPlaying = isPlay;
        // isSync is false for commands from the others, so they are not sent back out.
        if (isSync && this.actionsImpl != null) {
            this.actionsImpl.PlayPause(idx, playTime, isPlay);
        }
    }

    public void Stop(bool isSync) {
        if (this.mediaPlayer != null) {
            this.mediaPlayer.Stop();
        }
        this.isPlaying = false;
        if (isSync && this.actionsImpl != null) {
            this.actionsImpl.Stop();
        }
    }

    public void Next(bool isSync) {
        if (this.mediaPaths.Count == 0) {
            return;
        }
        // Wraps forward: with 3 media, 3 goes to 1 and 1 goes to 2.
        this.PlayFrom(this.nowIdx % this.mediaPaths.Count + 1);
        if (isSync && this.actionsImpl != null) {
            // nowIdx here is already the new number set by PlayFrom.
            this.actionsImpl.Next(this.nowIdx);
        }
    }

    public void Pre(bool isSync) {
        if (this.mediaPaths.Count == 0) {
            return;
        }
        // Wraps back: from 1 it goes to the last media.
        this.PlayFrom(this.nowIdx <= 1 ? this.mediaPaths.Count : this.nowIdx - 1);
        if (isSync && this.actionsImpl != null) {
            this.actionsImpl.Pre(this.nowIdx);
        }
    }

    private void PlayFrom(int idx) {
        if (this.OpenMedia(idx)) {
            this.mediaPlayer.Seek(0);
            this.mediaPlayer.Play();
            this.isPlaying = true;
        }
    }

    // useValue false toggles the mute, else sets it to isMute
    public void Mute(bool isSync, bool useValue, bool isMute) {
        bool newMute = useValue ? isMute : !this.isMute;
        // No change means no player call and nothing sent.
        if (newMute == this.isMute) {
            return;
        }
        this.isMute = newMute;
        if (this.mediaPlayer != null) {
            this.mediaPlayer.MuteAudio(this.isMute);
        }
        if (isSync && this.actionsImpl != null) {
            this.actionsImpl.Mute(this.isMute);
        }
    }

    public void SetVolume(float volume) {
        if (this.mediaPlayer != null) {
            this.mediaPlayer.SetVolume(Mathf.Clamp01(volume));
        }
    }

    public void VolumeUp() {
        if (this.mediaPlayer == null) {
            return;
        }
        // Clamped to 0..1: at 0.95 with step 0.1 the volume becomes 1. Unlike the other commands,
        // the change is always passed to actionsImpl.
        float volume = Mathf.Clamp01(this.mediaPlayer.GetVolume() + this.volumeStep);
        this.mediaPlayer.SetVolume(volume);
        if (this.actionsImpl != null) {
            this.actionsImpl.VolumeUp(volume);
        }
    }

    public void VolumeDown() {
        if (this.mediaPlayer == null) {
            return;
        }
        float volume = Mathf.Clamp01(this.mediaPlayer.GetVolume() - this.volumeStep);
        this.mediaPlayer.SetVolume(volume);
        if (this.actionsImpl != null) {
            this.actionsImpl.VolumeDown(volume);
        }
    }
}
