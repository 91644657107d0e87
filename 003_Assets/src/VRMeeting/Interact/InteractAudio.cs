/*
 * Wraps an AudioSource as an interact reaction. SetupSource hands PlayAudio and StopAudio to the
 * base class, and IsExecuting and GetPlayingTime report whether the source is playing and its
 * position in seconds.
 */
using UnityEngine;

namespace VRMeeting.Interact
{
    public class InteractAudio : InteractReactionBase
    {
        public AudioSource sourceAudio;

        protected override bool IsExecuting()
        {
            if (sourceAudio != null && sourceAudio.isPlaying)
            {
                return true;
            }
            return false;
        }

        protected override double GetPlayingTime()
        {
            if (sourceAudio != null && sourceAudio.isPlaying)
            {
                // Position in seconds; a paused or stopped source reports 0.
                return sourceAudio.time;
            }
            return 0;
        }

        public void SetupSource(AudioSource audio)
        {
            Debug.Log("[InteractAudio][SetupSource]");

            sourceAudio = audio;
            SetActions(null, PlayAudio, StopAudio);
        }

        /// <summary>
        /// dTime is in seconds, e.g. 3.5 starts 3.5 seconds into the clip. A source that is already
        /// playing is stopped and restarted from that point.
        /// </summary>
        public void PlayAudio(double dTime)
        {
            Debug.Log("[InteractAudio][PlayAudio]");

            if (sourceAudio == null)
            {
                Debug.LogError("[InteractAudio][PlayAudio] source audio is null");
                return;
            }

            if (sourceAudio.clip == null)
            {
                Debug.LogError("[InteractAudio][PlayAudio] Can't find audio clip");
                return;
            }

            if (sourceAudio.isPlaying)
            {
                sourceAudio.Stop();
            }

            sourceAudio.gameObject.SetActive(true);
            sourceAudio.time = (float)dTime;
            sourceAudio.Play();
        }

        private void StopAudio()
        {
            Debug.Log("[InteractAudio][StopAudio]");

            if (sourceAudio == null)
            {
                return;
            }
            sourceAudio.Stop();
        }
    }
}
