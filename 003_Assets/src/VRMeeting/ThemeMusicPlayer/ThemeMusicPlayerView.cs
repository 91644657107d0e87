using System;
using UniRx;
using UnityEngine;

namespace VRMeeting.ThemeMusicPlayer
{
    /// <summary>
    /// The theme music player: plays one clip of its list in a loop, switches clips by index,
    /// and reports its button clicks and its playing position (normalized time).
    /// </summary>
    public class ThemeMusicPlayerView : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip[] musicClips = new AudioClip[0];
        [SerializeField] private float reportNormalTimePeriod = 1.0f;

        private readonly Subject<Unit> playerButtonClicked = new Subject<Unit>();
        private readonly Subject<float> normalTimeChanged = new Subject<float>();
        /// <summary>
        /// -1 means no clip chosen yet, so the first valid SwitchClipByIndex always starts playing.
        /// </summary>
        private int currentIndex = -1;
        private float reportTimer = 0f;

        public IObservable<Unit> onPlayerButtonClicked => playerButtonClicked;
        public IObservable<float> onNormalTimeChanged => normalTimeChanged;

        private void Awake()
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
        }

        private void OnDestroy()
        {
            playerButtonClicked.OnCompleted();
            normalTimeChanged.OnCompleted();
        }

        private void Update()
        {
            if (audioSource == null || audioSource.clip == null || !audioSource.isPlaying)
            {
                return;
            }
            // The timer only runs while a clip is playing, so paused time does not count toward
            // the next report.
            reportTimer += Time.deltaTime;
            if (reportTimer >= reportNormalTimePeriod)
            {
                // Reset to zero, not reduced by the period, so leftover time is dropped and at
                // most one report is sent per frame.
                reportTimer = 0f;
                normalTimeChanged.OnNext(GetNormalTime());
            }
        }

        /// <summary> Called by the player's button. </summary>
        public void OnPlayerButtonClicked()
        {
            playerButtonClicked.OnNext(Unit.Default);
        }

        public int GetNextMusicPresetIndex(int currentPresetIndex)
        {
            if (musicClips.Length == 0)
            {
                return 0;
            }
            // Wraps around the list: with 3 clips, index 2 gives 0 and index -2 gives 2.
            return (int)Mathf.Repeat(currentPresetIndex + 1, musicClips.Length);
        }

        public void SwitchClipByIndex(int index)
        {
            // Asking for the clip already chosen returns early, so it is not restarted from its
            // beginning.
            if (audioSource == null || index < 0 || index >= musicClips.Length || index == currentIndex)
            {
                return;
            }
            currentIndex = index;
            audioSource.clip = musicClips[index];
            audioSource.loop = true;
            audioSource.Play();
        }

        /// <summary> Moves the playing position near the given normalized time (0 to 1). </summary>
        public void SeekToNormalTimeApprox(float normalTime)
        {
            if (audioSource == null || audioSource.clip == null || audioSource.clip.length <= 0f)
            {
                return;
            }
            float target = Mathf.Clamp01(normalTime) * audioSource.clip.length;
            // Seeks only when the clip is off by more than one report period. For a 120 s clip,
            // 0.5 targets 60 s, and a position of 59.4 s is left alone.
            if (Mathf.Abs(audioSource.time - target) > reportNormalTimePeriod)
            {
                audioSource.time = target;
            }
        }

        private float GetNormalTime()
        {
            // A clip of length zero reports 0 instead of dividing by zero.
            return audioSource.clip.length > 0f ? audioSource.time / audioSource.clip.length : 0f;
        }
    }
}
