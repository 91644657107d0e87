/*
 * Starts and stops speech-to-text recording for an annotation through direct calls rather than
 * touch-pad input, and removes the annotation when a non-streaming stop reports a failure.
 * StartRecording marks the local user as recording and pushes the player info to the network
 * manager. It then raises the start event, wired to the sibling AnnotationMenuController's
 * callbacks, and locks drag and scale. StopRecording first checks whether any registered
 * recognition machine uses a non-streaming handler. That decides whether the stop event carries
 * this helper's callbacks. It then raises the stop events and clears the recording flag.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Commands;
using VRMeeting.Events;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.SpeechToText;
using VRPrototype.VoiceRecognition;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRPrototype.VoiceRecognition.Utilities;

namespace VRMeeting.Menu.Annotation
{
    public class AnnotationPdsRecordingBehaviorHelper : MonoBehaviour
    {
        /// <summary>
        /// Sibling controller on the same GameObject, looked up once in Awake; its callbacks and
        /// language code are what the start event hands to recognition, and a missing one is only
        /// logged.
        /// </summary>
        private AnnotationMenuController annotationController;

        private void Awake()
        {
            // Get the AnnotationMenuController, which would be used later
            annotationController = gameObject.GetComponent<AnnotationMenuController>();
            if (null == annotationController)
            {
                Debug.LogError("[AnnotationPdsRecordingBehaviorHelper][Awake] annotationController is null, please put this script with the AnnotationMenuController");
            }
        }

        private Hand recordingByHand = Hand.RIGHT;

        public void StartRecording()
        {
            Debug.Log("[AnnotationPdsRecordingBehaviorHelper][StartRecording][Enter]");

            // Update the recording status to NetworkManager
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(true);
            // Player info is read after SetMyIsRecording so the info handed to the network manager
            // is taken after the recording flag has changed.
            CommonComponent.PlayerInfo tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);

            // Recognition results and processing notifications go to the controller's own
            // handlers, with its language code; the last argument is passed as null.
            EventBus.TriggerEvent<LocalStartSpeechToTextEventEx>(
                new LocalStartSpeechToTextEventEx(
                    annotationController.OnSpeechToTextRecognize,
                    annotationController.OnSpeechToTextProcessingNotify,
                    annotationController.LanguageCode,
                    null
                    )
                );
            // The annotation start event is raised only after the speech-to-text start event, so
            // listeners see recognition already requested.
            EventBus.TriggerEvent<AnnotationStartRecordingEvent>(new AnnotationStartRecordingEvent());

            // Disabling drag and scale keeps the annotation fixed while it is being recorded; the
            // outline colour marks it as recording.
            if (null != annotationController)
            {
                // Make the drag and scale be disabled
                annotationController.SetEnableDragAndScale(false);

                // Change the outline to recording color
                annotationController.SetOutlineToRecordingColor();
            }
            else
            {
                Debug.LogError("[AnnotationPdsRecordingBehaviorHelper][StartRecording] annotationController is null");
            }

            Debug.Log("[AnnotationPdsRecordingBehaviorHelper][StartRecording][Leave]");
        }

        public void StopRecording()
        {
            Debug.Log("[AnnotationPdsRecordingBehaviorHelper][StopRecording][Enter]");

            // Because the sdk, speechToText,
            // support to use the Streaming or Non-Streaming before the sdk Initializing,
            // We have to check the sdk setting to see which mode is used
            bool tempIsNonStreaming = false;
            // Checks every registered recognition machine and stops at the first non-streaming
            // handler; with no machines, or none non-streaming, the stop is treated as streaming.
            foreach (var item in SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance.RegisteredMachines)
            {
                if (item.Value.RecognitionHandler is NonStreamingSpeechToTextHandler)
                {
                    tempIsNonStreaming = true;
                    break;
                }
            }
            Debug.Log("[AnnotationPdsRecordingBehaviorHelper][StopRecording] tempIsNonStreaming : " + tempIsNonStreaming);

            // Only for Non-Streaming need to regist this callback
            // for Streaming, no need to do this.
            if (tempIsNonStreaming)
            {
                // In non-streaming mode the stop event carries this helper's two callbacks, so the
                // final result and the processing response of the stop reach the methods below.
                EventBus.TriggerEvent<LocalStopSpeechToTextEvent>(
                    new LocalStopSpeechToTextEvent(
                        OnLocalStopSpeechToTextRecgResult,
                        OnLocalStopSpeechToTextProcResp
                        )
                    );
            }
            else
            {
                // In streaming mode no stop callbacks are attached, so this helper receives
                // nothing from the stop itself.
                EventBus.TriggerEvent<LocalStopSpeechToTextEvent>(
                    new LocalStopSpeechToTextEvent()
                    );
            }


            EventBus.TriggerEvent<AnnotationStopRecordingEvent>(new AnnotationStopRecordingEvent());

            // Update the recording status to NetworkManager
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(false);
            CommonComponent.PlayerInfo tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);

            Debug.Log("[AnnotationPdsRecordingBehaviorHelper][StopRecording][Leave]");
        }


        /// <summary>
        /// Only logs the final flag and the number of alternatives; the alternatives array is read
        /// without a null check.
        /// </summary>
        private void OnLocalStopSpeechToTextRecgResult(SpeechToTextRecognizeResult inResult)
        {
            Debug.Log("[AnnotationPdsRecordingBehaviorHelper][OnLocalStopSpeechToTextRecgResult] final : " + inResult.final + ", alternatives: " + inResult.alternatives.Length);
        }
        private void OnLocalStopSpeechToTextProcResp(SpeechToTextHandlerProcessingResponse inResponse)
        {
            Debug.Log("[AnnotationPdsRecordingBehaviorHelper][OnLocalStopSpeechToTextProcResp] inResponse :" + inResponse.reason);
            // If the response status of the stop speech to text is error, we have to remove the annotation placed on the wall
            // Since the PDS is not working when the error occurred
            // But, we still have to wait the result when the status is normal
            if (SpeechToTextHandlerProcessingStatus.LastMessageNotSupport == inResponse.reason
                || SpeechToTextHandlerProcessingStatus.NotEnoughAudioToProcess == inResponse.reason
                || SpeechToTextHandlerProcessingStatus.RecognizingError == inResponse.reason
                || SpeechToTextHandlerProcessingStatus.RecognizingNoResult == inResponse.reason
                )
            {
                if (null != annotationController)
                {
                    // If the controller still reports Recognizing, a result may still come back,
                    // so the annotation is kept; otherwise the release event is raised before the
                    // controller is closed.
                    if (annotationController.CurrentSpeechToTextProcStatus != SpeechToTextHandlerProcessingStatus.Recognizing)
                    {
                        Debug.LogError("[AnnotationPdsRecordingBehaviorHelper][OnLocalStopSpeechToTextProcResp] No result, and this one is PDS, close this one");
                        EventBus.TriggerEvent<ReleaseCurrentAnnotationEvent>(new ReleaseCurrentAnnotationEvent());
                        if (null != annotationController)
                        {
                            annotationController.Close();
                        }
                    }
                    else
                    {
                        Debug.Log("[AnnotationPdsRecordingBehaviorHelper][OnLocalStopSpeechToTextProcResp] CurrentSpeechToTextProcStatus is Recognizing, do nothing, wait the result back");
                    }
                }
                else
                {
                    Debug.LogError("[AnnotationPdsRecordingBehaviorHelper][OnLocalStopSpeechToTextProcResp] annotationController is null");
                }
            }
        }
    }
}
