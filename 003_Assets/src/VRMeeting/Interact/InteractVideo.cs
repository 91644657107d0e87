/*
 * Plays a VideoPlayer as a timeline reaction and reports its position so late joiners can resume
 * at the same point. Playback is driven through the time-aware action, so a local start begins at
 * 0 while a remote resume seeks first. Stopping restores the object's active state as it was
 * recorded when the source was set up.
 */
using UnityEngine;
using UnityEngine.Video;

namespace VRMeeting.Interact
{
    public class InteractVideo : InteractReactionBase
    {
        public VideoPlayer sourceVideo;
        private bool bOpenDefault = false;
        private bool isExecuting = false;

        protected override bool IsExecuting()
        {
            return isExecuting;
        }

        /// <summary>
        /// The time is reported only while playing; a stopped or missing video reports 0.
        /// </summary>
        protected override double GetPlayingTime()
        {
            if (sourceVideo != null)
            {
                if (isExecuting)
                {
                    return sourceVideo.time;
                }

                return 0;
            }

            return 0;
        }

        public void SetupSource(VideoPlayer video)
        {
            Debug.Log("[InteractVideo]:[SetupSource]");
            sourceVideo = video;
            // The initial active state is recorded here so StopVideo can return the object to it,
            // hidden or shown, instead of always hiding it.
            bOpenDefault = sourceVideo.gameObject.activeSelf;
            SetActions(null, PlayVideo, StopVideo);
        }

        private void PlayVideo(double time)
        {
            Debug.Log($"[InteractVideo]:[PlayVideo]: time : {time}");
            if (sourceVideo == null) return;

            // Any running playback is stopped before seeking, so a repeat call restarts from the
            // requested time.
            if (sourceVideo.isPlaying)
                sourceVideo.Stop();

            // The object is activated before setting time and calling Play.
            sourceVideo.gameObject.SetActive(true);
            sourceVideo.time = time;
            sourceVideo.Play();
            isExecuting = true;
        }

        private void StopVideo()
        {
            Debug.Log("[InteractVideo]:[StopVideo]");
            if (sourceVideo == null) return;

            sourceVideo.Stop();
            sourceVideo.gameObject.SetActive(bOpenDefault);
            isExecuting = false;
        }
    }
} // namespace VRMeeting.Interact
