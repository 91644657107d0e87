using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.SpeechToText;
using VRPrototype.VoiceRecognition;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRPrototype.VoiceRecognition.Utilities;

namespace VRMeeting.PDS.Tool.Annotation
{
    // Speech to text recording of a new annotation held on the hand: starts and stops the recognition
    // and keeps the note in front of the hand or controller until it is released.
    public class PDSNewAnnotationRecordingBehaviorHelper : MonoBehaviour
    {
        private const float ControllerFollowDistance = 0.15f;
        private const float HandFollowDistance = 0.1f;

        private PDSNewAnnotationMenuController annotationController;
        private Transform followingTransform = null;
        private Transform cachedTrans;

        private bool isHandTracking = false;
        public bool IsHandTracking
        {
            get { return this.isHandTracking; }
            set { this.isHandTracking = value; }
        }

        private bool isRecording = false;

        private void Awake()
        {
            Initialize();
        }

        public void Initialize()
        {
            Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][Initialize]");
            cachedTrans = transform;
            // An already assigned controller is kept when Initialize runs again.
            if (null == annotationController)
            {
                annotationController = gameObject.GetComponent<PDSNewAnnotationMenuController>();
            }
            if (null == annotationController)
            {
                Debug.LogError("[PDSNewAnnotationRecordingBehaviorHelper][Initialize] annotationController is null, please put this script with the PDSNewAnnotationMenuController");
            }
        }

        /// <summary>
        /// Placement runs in LateUpdate, after the followed transform has moved this frame.
        /// </summary>
        private void LateUpdate()
        {
            // With nothing to follow the note keeps its current pose.
            if (null == followingTransform)
            {
                return;
            }
            // The note sits ahead of the hand or controller along its forward: 0.1 units for
            // hands, 0.15 for controllers, then tilts 60 degrees about its own X axis.
            float tempDistance = isHandTracking ? HandFollowDistance : ControllerFollowDistance;
            cachedTrans.rotation = followingTransform.rotation;
            cachedTrans.position = followingTransform.position + followingTransform.forward * tempDistance;
            cachedTrans.Rotate(new Vector3(60f, 0f, 0f));
        }

        public void SetFollowingTransform(Transform inTrans)
        {
            if (null != inTrans)
            {
                Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][SetFollowingTransform] inTrans : " + inTrans.name);
            }
            else
            {
                Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][SetFollowingTransform] set following transform to null");
            }
            // LateUpdate uses cachedTrans, so it is filled here too in case this runs before
            // Initialize.
            if (null == cachedTrans)
            {
                cachedTrans = transform;
            }
            followingTransform = inTrans;
        }

        public Transform GetFollowingTransform()
        {
            return followingTransform;
        }

        public void StartRecording()
        {
            Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][StartRecording][Enter]");
            if (null == annotationController)
            {
                Debug.LogError("[PDSNewAnnotationRecordingBehaviorHelper][StartRecording] annotationController is null");
                return;
            }
            // Set only once a controller exists, so a stop without a controller does nothing.
            isRecording = true;
            annotationController.IsRegisterLastRecogCb = false;

            SetMyIsRecording(true);

            EventBus.TriggerEvent<LocalStartSpeechToTextEventEx>(
                new LocalStartSpeechToTextEventEx(
                    annotationController.OnSpeechToTextRecognize,
                    annotationController.OnSpeechToTextProcessingNotify,
                    annotationController.LanguageCode,
                    null
                    )
                );
            EventBus.TriggerEvent<AnnotationStartRecordingEvent>(new AnnotationStartRecordingEvent());

            // No drag and scale while recording
            annotationController.SetEnableDragAndScale(false);
            Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][StartRecording][Leave]");
        }

        public void StopRecording()
        {
            Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][StopRecording][Enter]");
            // Only a recording begun by StartRecording can be stopped here, so repeated stops send
            // the events once.
            if (!isRecording)
            {
                Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][StopRecording][Leave] not recording");
                return;
            }
            isRecording = false;

            // Non-Streaming recognition gives its result after the stop, so the last result goes to the controller
            bool tempIsNonStreaming = false;
            // Any registered machine with a non-streaming handler counts, so one such machine is
            // enough to send the stop with the last-result callbacks.
            foreach (var item in SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance.RegisteredMachines)
            {
                if (item.Value.RecognitionHandler is NonStreamingSpeechToTextHandler)
                {
                    tempIsNonStreaming = true;
                    break;
                }
            }
            Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][StopRecording] tempIsNonStreaming : " + tempIsNonStreaming);

            if (tempIsNonStreaming && (null != annotationController))
            {
                // Set before the stop event is sent; StartRecording sets it back to false for the
                // next recording.
                annotationController.IsRegisterLastRecogCb = true;
                EventBus.TriggerEvent<LocalStopSpeechToTextEvent>(
                    new LocalStopSpeechToTextEvent(
                        annotationController.OnLastSpeechToTextRecognize,
                        annotationController.OnSpeechToTextProcessingNotify
                        )
                    );
            }
            else
            {
                EventBus.TriggerEvent<LocalStopSpeechToTextEvent>(new LocalStopSpeechToTextEvent());
            }

            EventBus.TriggerEvent<AnnotationStopRecordingEvent>(new AnnotationStopRecordingEvent());
            SetMyIsRecording(false);
            Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][StopRecording][Leave]");
        }

        public void ForceStopRecording()
        {
            Debug.Log("[PDSNewAnnotationRecordingBehaviorHelper][ForceStopRecording]");
            // Unlike StopRecording this sends the stop without callbacks, even for non-streaming
            // recognition, and the note stops following the hand.
            isRecording = false;
            followingTransform = null;
            EventBus.TriggerEvent<LocalStopSpeechToTextEvent>(new LocalStopSpeechToTextEvent());
            EventBus.TriggerEvent<AnnotationStopRecordingEvent>(new AnnotationStopRecordingEvent());
            SetMyIsRecording(false);
        }

        private void OnDestroy()
        {
            // Stop events are sent on destroy only while recording.
            if (isRecording)
            {
                ForceStopRecording();
            }
        }

        private void SetMyIsRecording(bool inIsRecording)
        {
            // Update the recording status to NetworkManager
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(inIsRecording);
            // Read after the data manager is updated, then sent to the network.
            CommonComponent.PlayerInfo tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);
        }
    }
}
