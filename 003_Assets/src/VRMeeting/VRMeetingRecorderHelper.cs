/*
 * Tells the voice chat system that the microphone recorder has started, one second after the
 * Photon voice for the recorder is created. Each creation restarts the delayed notice, so at most
 * one is pending, and destroying the component cancels it. The event reports a custom microphone
 * when the recorder's source type is Factory and a native one otherwise.
 */
using System.Collections;
using Photon.Voice.Unity;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.VoiceChat;

namespace VRMeeting
{
    public class VRMeetingRecorderHelper : MonoBehaviour
    {
        [SerializeField]
        private Recorder micRecorder;

        private Coroutine notifyRecorderStartCoroutine = null;

        private void OnDestroy()
        {
            if (notifyRecorderStartCoroutine != null)
            {
                StopCoroutine(notifyRecorderStartCoroutine);
                notifyRecorderStartCoroutine = null;
            }
        }

        //<--- Editor binding to micRecorder to trigger when PhotonVoice Created (means mic connected).
        private void PhotonVoiceCreated(PhotonVoiceCreatedParams p)
        {
            if (micRecorder == null)
            {
                Debug.Log("[VRMeetingRecorderHelper::PhotonVoiceCreated] Unexpected case, recorder is null.");
                return;
            }

            Debug.Log(string.Format("[VRMeetingRecorderHelper::PhotonVoiceCreated] Desc:{0}", p.AudioDesc));

            // A new voice creation replaces any notice still waiting, so one event is raised per
            // most recent creation.
            if (notifyRecorderStartCoroutine != null)
            {
                StopCoroutine(notifyRecorderStartCoroutine);
                notifyRecorderStartCoroutine = null;
            }

            notifyRecorderStartCoroutine = StartCoroutine(NotifyPhotonMicStartCoroutine());
        }

        private IEnumerator NotifyPhotonMicStartCoroutine()
        {
            Debug.Log("[VRMeetingRecorderHelper::NotifyPhotonMicStartCoroutine] Start.");

            // The source type is read after the delay, so it reflects the recorder's settings at
            // that moment.
            yield return new WaitForSeconds(1);
            // Notify voice chat component's recorder start event.
            if (micRecorder.SourceType == Recorder.InputSourceType.Factory) // Custom mic
            {
                EventBus.TriggerEvent(new VoiceChatRecorderStartEvent(IVoiceChat.MicrophoneType.Custom));
            }
            else // AudioInPUN (Native)
            {
                EventBus.TriggerEvent(new VoiceChatRecorderStartEvent(IVoiceChat.MicrophoneType.Native));
            }

            Debug.Log("[VRMeetingRecorderHelper::NotifyPhotonMicStartCoroutine] End.");
        }
    }
}
