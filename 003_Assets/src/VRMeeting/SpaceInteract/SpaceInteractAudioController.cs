/*
 * Drives an AudioSource found by name in the scene, playing it from a given time or stopping it.
 * SetSource has to run first: it records the controller id, parents this object and resolves the
 * AudioSource. SetPlay and SetStop then reuse that id when calling SetControllerActions. SetPlay
 * registers PlayAudio and StopAudio as the play and stop actions, and SetStop registers StopAudio
 * as the plain action. While enabled, the object also listens on the event bus for CloseAudioEvent
 * and stops playback when it arrives. IsExecuting and GetPlayingTime report the playing flag and
 * the clip position in seconds.
 */
using UnityEngine;
using common=CommonComponent;

namespace VRMeeting.SpaceInteract
{
    /// <summary>
    /// Carries no data. Publishing it on the event bus stops each enabled
    /// SpaceInteractAudioController.
    /// </summary>
    public class CloseAudioEvent
    {
    }

    public class SpaceInteractAudioController : SpaceInteractObjectBase
    {
        private string audioSourceName;
        private AudioSource audioSource;
        private float time = Mathf.NegativeInfinity;
        private bool isExecuting = false;

        private void OnEnable()
        {
            // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
            // controller from receiving the event.
            common.EventBus.StartListeningEvent<CloseAudioEvent>(OnCloseAudioEvent);
        }

        private void OnDisable()
        {
            common.EventBus.StopListeningEvent<CloseAudioEvent>(OnCloseAudioEvent);
        }

        protected override bool IsExecuting()
        {
            return isExecuting;
        }

        /// <summary>
        /// Reports 0 both when no source is bound and when the source is not playing, so callers
        /// cannot tell a stopped clip from one at its start.
        /// </summary>
        protected override double GetPlayingTime()
        {
            if(audioSource != null)
            {
                if (audioSource.isPlaying == true)
                {
                    return audioSource.time;
                }
                else
                {
                    return 0.0;
                }
            }
            else
            {
                return 0.0;
            }
        }

        private void OnCloseAudioEvent(CloseAudioEvent evt)
        {
            Debug.Log("[SpaceInteractAudioController][OnCloseAudioEvent][Enter]");
            StopAudio();
            Debug.Log("[SpaceInteractAudioController][OnCloseAudioEvent][Leave]");
        }

        public void SetSource(int nId, string sourceName, Transform parent)
        {
            Debug.Log("[SpaceInteractAudioController][SetSource][Enter]");
            if(string.IsNullOrEmpty(sourceName))
            {
                Debug.LogError("[SpaceInteractAudioController][SetSource][Leave]: Audio name is null or empty");
                return;
            }

            // The id is stored before the name lookups, so SetPlay and SetStop still get it when a
            // lookup below fails.
            controllerId = nId.ToString();
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            
            audioSourceName = sourceName;

            GameObject go = GameObject.Find(sourceName);
            if (go == null)
            {
                Debug.LogError("[SpaceInteractAudioController][SetSource][Leave] cannot find " + sourceName);
                return;
            }

            audioSource = go.GetComponent<AudioSource>();
            if (audioSource== null)
            {
                Debug.LogError("[SpaceInteractAudioController][SetSource][Leave] cannot find AudioSource on " + sourceName);
                return;
            }
            Debug.Log("[SpaceInteractAudioController][SetSource][Leave]");
        }

        public void SetTime(string parameter)
        {
            Debug.Log("[SpaceInteractVideoController][SetTime][Enter] parameter: " + parameter);
            // On failure, float.TryParse leaves time at 0 instead of negative infinity.
            if (float.TryParse(parameter, out this.time))
            {
                Debug.Log("[SpaceInteractVideoController][SetTime] time: " + this.time.ToString());
            }
            else
            {
                Debug.LogError("[SpaceInteractVideoController][SetTime][Leave] float.TryParse error");
            }
            Debug.Log("[SpaceInteractVideoController][SetTime][Leave]");
        }

        /// <summary>
        /// Uses the id stored by SetSource, so SetSource has to run before this.
        /// </summary>
        public void SetPlay(GameObject goButton)
        {
            Debug.Log("[SpaceInteractAudioController][SetPlay][Enter]");
            SetControllerActions(controllerId, null, PlayAudio, StopAudio);
            SetBtnClickListener(goButton);
            Debug.Log("[SpaceInteractAudioController][SetPlay][Leave]");
        }

        public void SetStop(GameObject goButton)
        {
            Debug.Log("[SpaceInteractAudioController][SetStop][Enter]");
            SetControllerActions(controllerId, StopAudio, null, null);
            SetBtnClickListener(goButton);
            Debug.Log("[SpaceInteractAudioController][SetStop][Leave]");
        }

        public void PlayAudio(double dTime)
        {
            Debug.Log("[SpaceInteractAudioController][PlayAudio][Enter]");
            if (audioSource == null)
            {
                Debug.LogError("[SpaceInteractVideoController][PlayAudio][Leave] audioSource is null");
                return;
            }

            if (audioSource.clip == null)
            {
                Debug.LogError("[SpaceInteractVideoController][PlayAudio][Leave] Can't find audio clip");
                return;
            }

            // Stopping first makes a repeat call restart the clip from dTime instead of carrying
            // on.
            if (audioSource.isPlaying == true)
            {
                audioSource.Stop();
            }


            // dTime is in seconds, so 2.5 starts the clip two and a half seconds in.
            audioSource.time = (float)dTime;
            audioSource.Play();
            isExecuting = true;
            
            Debug.Log("[SpaceInteractAudioController][PlayAudio][Leave]");
        }

        /// <summary>
        /// With no AudioSource bound, the method returns before clearing isExecuting.
        /// </summary>
        private void StopAudio()
        {
            Debug.Log("[SpaceInteractAudioController][StopAudio][Enter]");
            if (audioSource == null)
            {
                return;
            }

            isExecuting = false;
            audioSource.Stop();
            Debug.Log("[SpaceInteractAudioController][StopAudio][Leave]");
        }
    }
}
