/*
 * Plays preset audio clips through one AudioSource, picking a clip by its dictionary key instead
 * of loading a file from the path. OpenMedia must find the key before CanPlay reports true, and
 * CloseMedia stops playback and clears that flag. Volume, time and mute all act directly on the
 * AudioSource, and mute keeps the earlier volume in a field so it can be restored.
 */
using UnityEngine;

public class UnityNativeAudioClipDORVIMEXMediaPlayer : IBNPMediaPlayer {
    
    [System.Serializable] class SourceAudioClipDictionary : SerializableDictionary<string, AudioClip> { }
    [SerializeField] SourceAudioClipDictionary sourceClips = new SourceAudioClipDictionary();
    [SerializeField] AudioSource audioSource;

    private bool isOpenMedia = false;
    private float nowVolume = 1f;

    public override bool CanPlay() {
        return this.isOpenMedia;
    }
    /// <summary>
    /// An unknown key changes nothing, so any earlier clip and the open flag stay as they were.
    /// </summary>
    public override void OpenMedia(string path, bool autoPlay = true) {
        if (this.sourceClips.ContainsKey(path))
        {
            this.audioSource.clip = this.sourceClips[path];
            this.isOpenMedia = true;
            if (autoPlay) {
                this.audioSource.Play();
            }
        }
    }
    public override void CloseMedia() {
        this.audioSource.Stop();
        this.isOpenMedia = false;
    }
    public override void Pause() {
        this.audioSource.Pause();
    }
    public override void Play() {
        this.audioSource.Play();
    }
    public override void Seek(double time) {
        // Time is in seconds; the double is narrowed to float because AudioSource.time is a float.
        this.audioSource.time = (float)time ;
    }
    public override void SetVolume(float volume) {
        this.audioSource.volume = volume;
    }
    public override float GetVolume() {
        return this.audioSource.volume;
    }
    public override void Stop() {
        this.audioSource.Stop();
    }
    /// <summary>
    /// Any volume at or below 0.01 counts as muted. For example, 0.005 reports muted and 0.02 does
    /// not, so a very low set volume also reports muted.
    /// </summary>
    public override bool IsMuted() {
        return this.audioSource.volume <= 0.01f;
    }
    /// <summary>
    /// Muting saves the current volume in nowVolume and sets the volume to 0. Unmuting restores the
    /// saved value, which is 1 if mute was never set.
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
        return this.audioSource.time;
    }
}
