using UnityEngine;

// What the media control does after the local user acts on it (e.g. send it to the other users).
public abstract class IBNPMediaPlayerControlActionsImpl : MonoBehaviour {
    /// <summary>
    /// isPlay tells play from pause. playTime is the position at that moment.
    /// </summary>
    public abstract void PlayPause(int idx, float playTime, bool isPlay);
    public abstract void Stop();
    public abstract void Next(int idx);
    public abstract void Pre(int idx);
    public abstract void Mute(bool isMute);
    public abstract void VolumeUp(float volume);
    public abstract void VolumeDown(float volume);
}
