using System;
using UnityEngine;

namespace VRMeeting.Lofi
{
    /// <summary>
    /// Plays the tracks shipped with the app (audio clips) on an audio source; tells when a track has ended
    /// </summary>
    public class AudioSourceMusicController : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource = null;
        [SerializeField] private AudioClip[] audioClips = new AudioClip[0];

        public Action OnClipEnded;

        private bool isPlaying = false;
        private bool isPaused = false;

        private void Awake()
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
        }

        /// <summary>
        /// The clip whose name is the given name, or null
        /// </summary>
        public AudioClip FindClip(string clipName)
        {
            if (string.IsNullOrEmpty(clipName))
            {
                return null;
            }

            // The first clip with a matching name wins; null entries are skipped.
            foreach (var clip in audioClips)
            {
                if (clip != null && clip.name == clipName)
                {
                    return clip;
                }
            }
            return null;
        }

        public bool Play(AudioClip clip, float startTime = 0f)
        {
            if (audioSource == null || clip == null)
            {
                Debug.LogError("[AudioSourceMusicController][Play] audio source or clip is null");
                return false;
            }

            // Looping is off, so the source stops at the end of the clip, and Update reports that
            // stop as the end of the track.
            audioSource.clip = clip;
            audioSource.loop = false;
            audioSource.Play();
            // The time is set after Play and clamped to the clip length; for example, a startTime
            // of 300 on a 180 s clip becomes 180.
            audioSource.time = Mathf.Clamp(startTime, 0f, clip.length);
            isPlaying = true;
            isPaused = false;
            return true;
        }

        public void Pause()
        {
            // Only a track started by Play can be paused or resumed.
            if (audioSource != null && isPlaying)
            {
                audioSource.Pause();
                isPaused = true;
            }
        }

        public void Resume()
        {
            if (audioSource != null && isPlaying)
            {
                audioSource.UnPause();
                isPaused = false;
            }
        }

        public void Stop()
        {
            if (audioSource != null)
            {
                audioSource.Stop();
            }
            isPlaying = false;
            isPaused = false;
        }

        /// <summary>
        /// Volume from 0 to 100
        /// </summary>
        public void SetVolume(int volume)
        {
            if (audioSource != null)
            {
                // For example, 25 gives 0.25. Values outside 0..100 end up at 0 or 1.
                audioSource.volume = Mathf.Clamp01(volume / 100f);
            }
        }

        private void Update()
        {
            // A paused source also reports isPlaying false, hence the isPaused check. The flag is
            // cleared before the event, so OnClipEnded fires only once per track.
            if (isPlaying && !isPaused && audioSource != null && !audioSource.isPlaying)
            {
                isPlaying = false;
                OnClipEnded?.Invoke();
            }
        }
    }
}
