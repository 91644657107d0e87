using UnityEngine;

// Base of the players the media control drives: a player opens one media at a time by its path.
public abstract class IBNPMediaPlayer : MonoBehaviour {
    public abstract bool CanPlay();
    /// <summary>
    /// With autoPlay true, playback starts as soon as the media opens.
    /// </summary>
    public abstract void OpenMedia(string path, bool autoPlay = true);
    public abstract void CloseMedia();
    public abstract void Play();
    public abstract void Pause();
    public abstract void Stop();
    /// <summary>
    /// Seek and GetCurrentTime use the same time unit.
    /// </summary>
    public abstract void Seek(double time);
    public abstract double GetCurrentTime();
    public abstract void SetVolume(float volume);
    public abstract float GetVolume();
    public abstract bool IsMuted();
    /// <summary>
    /// true mutes and false unmutes.
    /// </summary>
    public abstract void MuteAudio(bool isMute);
}
