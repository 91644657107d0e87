/*
 * Plays preset video clips chosen by dictionary key, drawing frames onto a renderer's material and
 * sending the clip's first audio track to a separate AudioSource. Playback, seeking and current
 * time go through the VideoPlayer. Volume and mute act only on the AudioSource, with the same
 * saved-volume restore and 0.01 mute threshold as the audio-only player.
 */
using UnityEngine;
using UnityEngine.Video;


public class UnityNativeDORVIMEXMediaPlayer : IBNPMediaPlayer {
    [System.Serializable] class SourceClipDictionary : SerializableDictionary<string, VideoClip> { }

    [SerializeField] SourceClipDictionary sourceClips = new SourceClipDictionary();
    [SerializeField] Renderer videoRenderer;
    [SerializeField] VideoPlayer mediaPlayer;
    [SerializeField] AudioSource audioSource;

    private bool isOpenMedia = false;
    private float nowVolume = 1f;
    public override bool CanPlay() {
        return this.isOpenMedia;
    }
    /// <summary>
    /// Unknown keys are ignored, leaving any earlier clip open. The renderer is attached again on
    /// every open because CloseMedia detaches it.
    /// </summary>
    public override void OpenMedia(string path, bool autoPlay = true) {
        if (this.sourceClips.ContainsKey(path))
        {
            this.mediaPlayer.clip = this.sourceClips[path];
            this.mediaPlayer.SetTargetAudioSource(0, this.audioSource);
            this.mediaPlayer.targetMaterialRenderer = this.videoRenderer;
            this.isOpenMedia = true;
            if (autoPlay) {
                this.mediaPlayer.Play();
            }
        }
    }
    public override void CloseMedia() {
        this.mediaPlayer.Stop();
        // Detaching the renderer stops the VideoPlayer writing frames to its material until
        // OpenMedia assigns it again.
        this.mediaPlayer.targetMaterialRenderer = null;
        this.isOpenMedia = false;
    }
    public override void Pause() {
        this.mediaPlayer.Pause();
    }
    public override void Play() {
        this.mediaPlayer.Play();
    }
    public override void Seek(double time) {
        // Seconds on the VideoPlayer, whose time is a double, so nothing is narrowed here as it is
        // in the audio-only player.
        this.mediaPlayer.time = (double)time ;
    }
    public override void SetVolume(float volume) {
        this.audioSource.volume = volume;
    }
    public override float GetVolume() {
        return this.audioSource.volume;
    }
    public override void Stop() {
        this.mediaPlayer.Stop();
    }
    public override bool IsMuted() {
        return this.audioSource.volume <= 0.01f;
    }
    /// <summary>
    /// Mutes through the AudioSource volume rather than the VideoPlayer, so GetVolume returns 0 and
    /// IsMuted returns true while muted.
    /// </summary>
    public override void MuteAudio(bool isMute) {
        if (isMute) {
            nowVolume = this.audioSource.volume;
            this.audioSource.volume = 0f;
        }else{
            this.audioSource.volume = nowVolume;
        }
    }
    public override double GetCurrentTime() {
        return this.mediaPlayer.time;
    }
}
