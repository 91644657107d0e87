using System;
using UnityEngine;
using UnityEngine.Events;

namespace JalveVik
{
    /// <summary>
    /// A video shown on screen objects: owns the media player, keeps the play state and tells listeners
    /// about buffering, the first rendered frame, the end of the video and errors.
    /// </summary>
    public class MovieTexture : MonoBehaviour
    {
        /// <summary>
        /// UninitSource means no source is set, and Update does nothing in it. SetVideoUrl moves to
        /// Prepared; StopImmediatelyAndClear returns here.
        /// </summary>
        public enum State
        {
            UninitSource,
            Prepared,
            Start,
            Pause,
            Ended,
        }

        public EventHandler<bool> OnBufferingChanged;
        public EventHandler OnVideoEnded;
        public EventHandler OnResetVideoUrl;

        private IMediaPlayer mediaPlayer;
        private State state = State.UninitSource;
        private bool isBuffering = false;
        private bool isEndNotified = false;
        private bool isLooping = false;
        private float volume = 100f;
        private bool isMute = false;
        private string assetId = string.Empty;
        /// <summary>
        /// Listeners are kept here as well as on the player, so they can be attached to a player
        /// created later by Init and detached all at once.
        /// </summary>
        private readonly System.Collections.Generic.List<UnityAction> firstFrameListeners = new System.Collections.Generic.List<UnityAction>();
        private readonly System.Collections.Generic.List<EventHandler<IMediaPlayer.ErrorCode>> errorListeners = new System.Collections.Generic.List<EventHandler<IMediaPlayer.ErrorCode>>();

        public IMediaPlayer MediaPlayer { get { return mediaPlayer; } }
        public string AssetId { get { return assetId; } }

        /// <summary>
        /// Runs only once: later calls are ignored, even with another protocol. Listeners and
        /// settings stored before this call are applied to the new player.
        /// </summary>
        public void Init(IMediaPlayer.StreamProtocol protocol)
        {
            if (mediaPlayer != null)
            {
                return;
            }
            mediaPlayer = IMediaPlayer.CreateInstance(gameObject, gameObject.name, this, protocol);
            mediaPlayer.Init();
            foreach (UnityAction listener in firstFrameListeners)
            {
                mediaPlayer.onRenderFirstFrame.AddListener(listener);
            }
            foreach (EventHandler<IMediaPlayer.ErrorCode> listener in errorListeners)
            {
                mediaPlayer.onError += listener;
            }
            mediaPlayer.SetVolume(volume);
            mediaPlayer.SetMute(isMute);
            mediaPlayer.SetLooping(isLooping);
        }

        public State GetState()
        {
            return state;
        }

        /// <summary>
        /// Called by the media player when it changes the play state by itself
        /// </summary>
        public void onStateChange(State newState)
        {
            // Repeated states are ignored, so the log and the end-flag reset happen only on a real
            // change.
            if (state == newState)
            {
                return;
            }
            Debug.Log("[MovieTexture::onStateChange] " + state + " -> " + newState);
            state = newState;
            // Leaving Ended clears the flag, so the next end of the video is reported again.
            if (newState != State.Ended)
            {
                isEndNotified = false;
            }
        }

        public void SetVideoUrl(string url, bool fileStream, string assetId, bool onlyAudio = false)
        {
            // The asset id is stored even when the player is not initialized yet. A null id
            // becomes empty.
            this.assetId = assetId ?? string.Empty;
            isEndNotified = false;
            if (mediaPlayer == null)
            {
                Debug.LogError("[MovieTexture::SetVideoUrl] not initialized");
                return;
            }
            // Read before onStateChange(Prepared) changes the state. The reset event fires only
            // when a source was set before.
            bool isReset = state != State.UninitSource;
            mediaPlayer.SetVideoUrl(url, fileStream, onlyAudio);
            onStateChange(State.Prepared);
            if (isReset)
            {
                OnResetVideoUrl?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetTextureToVideoTexture(GameObject displayObj)
        {
            if (mediaPlayer != null && displayObj != null)
            {
                mediaPlayer.SetTextureToVideoTexture(displayObj);
            }
        }

        public void RemoveVideoTexture(GameObject displayObj)
        {
            if (mediaPlayer != null && displayObj != null)
            {
                mediaPlayer.RemoveDisplayObj(displayObj);
            }
        }

        public Texture2D GetTexture()
        {
            return mediaPlayer != null ? mediaPlayer.GetTexture() : null;
        }

        public void Play()
        {
            if (mediaPlayer == null)
            {
                return;
            }
            mediaPlayer.Play();
            onStateChange(State.Start);
        }

        public void Pause(float msec = -1)
        {
            PauseInternal(msec);
        }

        public void PauseInternal(float msec)
        {
            if (mediaPlayer == null)
            {
                return;
            }
            mediaPlayer.Pause(msec);
            onStateChange(State.Pause);
        }

        public void Resume()
        {
            if (mediaPlayer == null)
            {
                return;
            }
            mediaPlayer.Resume();
            onStateChange(State.Start);
        }

        public void Stop()
        {
            if (mediaPlayer == null)
            {
                return;
            }
            mediaPlayer.Stop();
            // There is no stopped state: a stopped video reports Pause.
            onStateChange(State.Pause);
        }

        /// <summary>
        /// Stop without waiting for the player's callbacks
        /// </summary>
        public void StopImmediately()
        {
            Stop();
            // Clears buffering now, so listeners get false without waiting for the next Update.
            SetBuffering(false);
        }

        /// <summary>
        /// Stop and drop the source and the screens that show it
        /// </summary>
        public void StopImmediatelyAndClear()
        {
            StopImmediately();
            if (mediaPlayer != null)
            {
                mediaPlayer.RemoveAllDisplayObj();
            }
            assetId = string.Empty;
            // Set directly rather than through onStateChange, so nothing is logged. Update then
            // stays idle until a new URL is set.
            state = State.UninitSource;
        }

        public void Seek(float msec, bool isFast = false)
        {
            if (mediaPlayer == null)
            {
                return;
            }
            // Clears the end flag, so reaching the end again after a seek raises OnVideoEnded
            // again.
            isEndNotified = false;
            mediaPlayer.Seek(msec, isFast);
        }

        public float GetDuration()
        {
            return mediaPlayer != null ? mediaPlayer.GetDuration() : 0f;
        }

        public float GetCurrentPosition()
        {
            return mediaPlayer != null ? mediaPlayer.GetCurrentPosition() : 0f;
        }

        /// <summary>
        /// Volume from 0 to 100
        /// </summary>
        public void SetVolume(float newVolume)
        {
            // Clamped and cached, so Init can apply it later. For example, 150 becomes 100 and -5
            // becomes 0.
            volume = Mathf.Clamp(newVolume, 0f, 100f);
            if (mediaPlayer != null)
            {
                mediaPlayer.SetVolume(volume);
            }
        }

        public float GetVolume()
        {
            // Before Init this returns the cached value.
            return mediaPlayer != null ? mediaPlayer.GetVolume() : volume;
        }

        public void SetMute(bool mute)
        {
            isMute = mute;
            if (mediaPlayer != null)
            {
                mediaPlayer.SetMute(mute);
            }
        }

        public void SetLooping(bool loop)
        {
            isLooping = loop;
            if (mediaPlayer != null)
            {
                mediaPlayer.SetLooping(loop);
            }
        }

        public bool IsBuffering()
        {
            return isBuffering;
        }

        public bool IsGetFirstFrame()
        {
            return mediaPlayer != null && mediaPlayer.IsGetFirstFrame();
        }

        public void addRenderFirstFrameEvent(UnityAction listener)
        {
            // Null and duplicate listeners are ignored, so each one is attached to the player only
            // once.
            if (listener == null || firstFrameListeners.Contains(listener))
            {
                return;
            }
            firstFrameListeners.Add(listener);
            if (mediaPlayer != null && mediaPlayer.onRenderFirstFrame != null)
            {
                mediaPlayer.onRenderFirstFrame.AddListener(listener);
            }
        }

        public void removeRenderFirstFrameEvent(UnityAction listener)
        {
            firstFrameListeners.Remove(listener);
            if (mediaPlayer != null && mediaPlayer.onRenderFirstFrame != null)
            {
                mediaPlayer.onRenderFirstFrame.RemoveListener(listener);
            }
        }

        public void RemoveAllRenderFirstFrameEvent()
        {
            firstFrameListeners.Clear();
            if (mediaPlayer != null && mediaPlayer.onRenderFirstFrame != null)
            {
                mediaPlayer.onRenderFirstFrame.RemoveAllListeners();
            }
        }

        public void AddErrorEvent(EventHandler<IMediaPlayer.ErrorCode> listener)
        {
            if (listener == null)
            {
                return;
            }
            errorListeners.Add(listener);
            if (mediaPlayer != null)
            {
                mediaPlayer.onError += listener;
            }
        }

        public void RemoveAllErrorEvent()
        {
            // Detaches the listeners from the player before forgetting them. Otherwise the player
            // would keep calling them.
            if (mediaPlayer != null)
            {
                foreach (EventHandler<IMediaPlayer.ErrorCode> listener in errorListeners)
                {
                    mediaPlayer.onError -= listener;
                }
            }
            errorListeners.Clear();
        }

        private void SetBuffering(bool buffering)
        {
            // Fires OnBufferingChanged only when the value actually flips.
            if (isBuffering == buffering)
            {
                return;
            }
            isBuffering = buffering;
            OnBufferingChanged?.Invoke(this, isBuffering);
        }

        private void Update()
        {
            if (mediaPlayer == null || state == State.UninitSource)
            {
                return;
            }

            // Buffering is reported only while playing. In Pause, Prepared or Ended it reads
            // false.
            SetBuffering(state == State.Start && mediaPlayer.IsBuffering());

            // A looping video never ends here. The flag limits OnVideoEnded to once per end, until
            // a seek, a new URL or a change of state clears it.
            if (state == State.Start && !isLooping && mediaPlayer.IsEOF() && !isEndNotified)
            {
                isEndNotified = true;
                onStateChange(State.Ended);
                OnVideoEnded?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnDestroy()
        {
            // Drops every listener so that nothing is called back after the object is destroyed.
            RemoveAllErrorEvent();
            RemoveAllRenderFirstFrameEvent();
            OnBufferingChanged = null;
            OnVideoEnded = null;
            OnResetVideoUrl = null;
        }
    }
}
