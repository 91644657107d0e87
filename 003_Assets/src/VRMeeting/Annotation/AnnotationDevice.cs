/*
 * Runs the local side of shared sticky notes in a meeting room. While enabled it subscribes to
 * many EventBus events, fetches note data from the web service and hands it to a layout handler
 * that owns every note controller. Local tool events move a per-hand note tool from recording to
 * publishing and back to recording. Messages from other users lock, move, scale, edit or close
 * notes, and start time stamps decide which user wins a conflict. Shared flags hold the host lock,
 * the speech language, hand tracking versus controller, and the other tools on each hand that
 * block grabbing. A delayed coroutine clears editors who have gone offline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using VRMeeting.TransformPose;
using VRPrototype.VoiceRecognition;
using VRPrototype.VoiceRecognition.Definitions;
using SpeechToTextService = VRPrototype.VoiceRecognition.SpeechToTextService;
using VRMeeting.Events.MultiLangKeyboard;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.HandTracking;
using VRMeeting.PDS.Tool.Annotation;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.MeetingMinutes;
using VRMeeting.Altatro.Events;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.PlacedObjects;
using VRMeeting.Events.TelemetryEvents;
using SmartLocalization;
using VRMeeting.Events.WebRequest;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.SpeechToText;
using VRMeeting.TimeUtils;
// The PDS and NORVATEC notes share one layout handler.
using PDSNewAnnotationsLayoutHandler = VRMeeting.NORVATEC.Tool.Annotation.NORVATECNewAnnotationsLayoutHandler;

namespace VRMeeting.Annotation
{
    /// <summary>
    /// Handlers are wired in OnEnable and removed in OnDisable. The class keeps no note data of its
    /// own. Every lookup by GUID goes through the layout handler, so a remote message for an
    /// unknown GUID only logs and returns.
    /// </summary>
    public class AnnotationDevice : MonoBehaviour
    {
        [SerializeField] TransformPoseData transformPoseData;
        Vector3 microphoneInitPos = new Vector3(0, 0, -0.2f);
        Vector3 microphoneInitRot = new Vector3(90, 0, 0);

        const string microPhoneTriggerPoseName = "MicPose";


        Vector3 initAnnotationOffset = new Vector3(0, 0f, 0.5f);

        /// <summary>
        /// Offsets used only while hand tracking: the hint sits 0.08 units above the followed hand
        /// ray and is pitched by -50 degrees. With a controller both offsets are set to zero.
        /// </summary>
        Vector3 handTrackingAnnoHintOffset = new Vector3(0, 0.08f, 0);
        Vector3 handTrackingAnnoHintRotOffset = new Vector3(-50, 0, 0);


        /// <summary>
        /// Added in OnEnable when missing and kept after that. It creates, finds, shows, hides,
        /// releases and closes notes, so nearly every handler here depends on it being set.
        /// </summary>
        PDSNewAnnotationsLayoutHandler annotationsLayoutHandler;
        bool isCreatedOneAnnotation = false;

        TransformPoseDetector rightHandPoseDetector;
        TransformPoseDetector leftHandPoseDetector;

        bool isLeftHandCreateAnn = false;
        bool isRightHandCreateAnn = false;

        /// <summary>
        /// Set and cleared by the personal note record buttons. While it is true, the create-empty,
        /// tool and show-or-create handlers return at once, so a team note cannot begin at the same
        /// time.
        /// </summary>
        bool isPersonalNoteRecording = false;

        /// <summary>
        /// Set while the keyboard records. Only OnPDSShowOrCreateAnnotationEvent reads it, so it
        /// blocks starting a note recording but not opening or closing the tool.
        /// </summary>
        bool isKeyboardRecording = false;

        GameObject microphoneGo;


        /// <summary>
        /// Host lock state. When true it hides notes and blocks the editor, and it is passed to the
        /// layout handler on every data update. It is also the answer to lock-state queries.
        /// </summary>
        bool isHostControlLockAnnotation = false;

        /// <summary>
        /// Plain object created with new when the tool opens. It is destroyed when the tool closes
        /// or this component is destroyed, and Update forwards frames to it while it exists.
        /// </summary>
        AnnotationPdsToolController annotationPdsTool;
        AnnotationPdsOptionMenuController annotationPdsOptionMenuController;
        /// <summary>
        /// Instantiated the first time the hint is shown and only deactivated between uses. It is
        /// destroyed when the tool closes.
        /// </summary>
        AnnotationPdsRecordingHintView annotationPdsRecordingHint;

        /// <summary>
        /// Holds one indicator per remote user id. Each entry is created on first use and reused
        /// after that, and this class never removes entries.
        /// </summary>
        Dictionary<string, AnnotationOperateIndicatorPair> otherUsersOperateAnnoIndicators = new Dictionary<string, AnnotationOperateIndicatorPair>();

        /// <summary>
        /// At most one editor exists at a time. Opening another one closes the current editor
        /// without saving, and the lock, leave-room and web-error paths also close it.
        /// </summary>
        PDSNewAnnotationEditorUiController annotationEditorUiController;
        /// <summary>
        /// Speech language applied to notes when they are created or start recording.
        /// SetupDefaultLanguage, the language select event and the settings change event write it.
        /// </summary>
        LanguageCode userSelectedLang = LanguageCode.en_US;
        /// <summary>
        /// Shared across handlers. The hint, tool-open and show-or-create handlers each rewrite it
        /// for the hand in their event. The tool's register and unregister calls reuse whatever
        /// value was written last, so the two calls only match if nothing rewrote it in between.
        /// </summary>
        bool isUsingHandTracking = false;

        /// <summary>
        /// Per-hand flags for the drawing pen, laser pen and emoji tools. Any one set on a hand
        /// blocks grabbing notes with that hand.
        /// </summary>
        bool isDrawingPenToolOnRightHand = false;
        bool isDrawingPenToolOnLeftHand = false;

        bool isLaserPenToolOnRightHand = false;
        bool isLaserPenToolOnLeftHand = false;

        bool isEmojiToolOnRightHand = false;
        bool isEmojiToolOnLeftHand = false;
        /// <summary>
        /// True until the first empty note is created. That first note reloads the default language
        /// before the language is applied.
        /// </summary>
        bool isFirstNewNote = true;

        /// <summary>
        /// Callbacks queued by GetAnnotationDataFromServer and combined with +=. They run once
        /// after the next successful fetch and are then cleared. So if two fetches go out before
        /// the first reply, both callbacks run on that first reply.
        /// </summary>
        CallbackDefs.VoidDelegate getAnnotationDataExtraCb;

        /// <summary>
        /// Most subscriptions here are removed one by one in OnDisable. A new listener needs its
        /// own matching removal line there.
        /// </summary>
        private void OnEnable()
        {
            // The fetch is issued before the layout handler is added and before the
            // InformCreateAnnotationsEvent listener is registered. The fetched data therefore
            // reaches the layout only if the reply arrives after this method returns.
            GetAnnotationDataFromServer();

            // Runs on every enable, so the language is reset to the settings and country default
            // each time the component is re-enabled.
            SetupDefaultLanguage();

            // Reused across disable and enable. Only the first enable adds the component to this
            // GameObject.
            if (null == annotationsLayoutHandler)
            {
                annotationsLayoutHandler = gameObject.AddComponent<PDSNewAnnotationsLayoutHandler>();
            }

            // The fetch reply raises this event, and this component handles it itself to rebuild
            // the layout.
            EventBus.StartListeningEvent<InformCreateAnnotationsEvent>(BeRequestedToCreateAnnotations);

            // An update message from another user only triggers a full refetch. The event's own
            // content is not read.
            EventBus.StartListeningEvent<VRMeetingMultiplayerAnnotationEvent>(OnRequestedToUpdateAnnotations);

            EventBus.StartListeningEvent<StartRecordingButtonClickEvent>(OnPersonalNoteStartRecordingEvent);
            EventBus.StartListeningEvent<StopRecordingButtonClickEvent>(OnPersonalNoteStopRecordingEvent);

            EventBus.StartListeningEvent<ShowEmptyAnnotationEvent>(OnCreateEmptyAnnotationEvent);
            EventBus.StartListeningEvent<PDSCreateAnnotationToolEvent>(OnPDSCreateAnnotationToolEvent);
            EventBus.StartListeningEvent<PDSShowOrCreateAnnotationEvent>(OnPDSShowOrCreateAnnotationEvent);
            EventBus.StartListeningEvent<PDSStopAnnotationRecordingEvent>(OnPDSStopAnnotationRecordingEvent);
            EventBus.StartListeningEvent<PDSAnnotationRecordingFinalEvent>(OnPDSAnnotationFinalEvent);

            EventBus.StartListeningEvent<PDSAnnotationRequestPublishEvent>(OnPDSAnnotationRequestPublishEvent);
            EventBus.StartListeningEvent<PDSOpenAnnotationOptionMenuEvent>(OnPDSOpenAnnotationOptionMenuEvent);
            EventBus.StartListeningEvent<PDSCloseAnnotationOptionMenuEvent>(OnPDSCloseAnnotationOptionMenuEvent);
            EventBus.StartListeningEvent<PDSAnnotationOptionMenuRetrieveLangCodeEvent>(OnPDSAnnotationOptionMenuRetrieveLangCodeEvent);
            EventBus.StartListeningEvent<PDSShowAnnotationRecordingHintEvent>(OnPDSShowAnnotationRecordingHintEvent);
            EventBus.StartListeningEvent<PDSCreateAnnotationFromTextFileEvent>(OnPDSCreateAnnotationFromTextFileEvent);
            EventBus.StartListeningEvent<PDSOpenAnnotationEditorEvent>(OnPDSOpenAnnotationEditorEvent);
            EventBus.StartListeningEvent<PDSCloseAnnotationEditorEvent>(OnPDSCloseAnnotationEditorEvent);
            EventBus.StartListeningEvent<ReleaseCurrentAnnotationEvent>(OnReleaseCurrentAnnotation);
            EventBus.StartListeningEvent<ClearAllLocalAnnotationEvent>(OnClearAllLocalAnnotation);
            EventBus.StartListeningEvent<ClearAllSelfAnnotationsEvent>(OnClearAllSelfAnnotations);

            // Drag, scale and delete messages from other users. Each carries a note GUID, and the
            // start messages also carry a time stamp that is compared with the local user's own
            // operation.
            EventBus.StartListeningEvent<VRMeetingMultiplayerStartDragAnnotationEvent>(OnReceiveOtherUserStartDragAnnotation);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateAnnotationTransformEvent>(OnReceiveOtherUserUpdateAnnoTransform);
            EventBus.StartListeningEvent<VRMeetingMultiplayerEndDragAnnotationEvent>(OnReceiveOtherUserEndDragAnnotation);

            EventBus.StartListeningEvent<VRMeetingMultiplayerStartScaleAnnotationEvent>(OnReceiveOtherUserStartScaleAnnotation);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateAnnotationScaleEvent>(OnReceiveOtherUserUpdateAnnoScale);
            EventBus.StartListeningEvent<VRMeetingMultiplayerEndScaleAnnotationEvent>(OnReceiveOtherUserEndScaleAnnotation);

            EventBus.StartListeningEvent<VRMeetingMultiplayerDelAnnotationEvent>(OnReceiveOtherUserDelUpdateAnno);

            EventBus.StartListeningEvent<AnnotationSelectLanguageEvent>(OnAnnotationSelectLanguageEvent);

            EventBus.StartListeningEvent<HostControlBeRequestedToLockTeamNoteEvent>(OnHostControlBeRequestedToLockTeamNoteEvent);

            EventBus.StartListeningEvent<MeetingMinutesRetrieveAnnotationLangCodeEvent>(OnMeetingMinutesRetrieveAnnotationLangCodeEvent);

            EventBus.StartListeningEvent<PDSDraw3DDeviceEnableEvent>(OnPDSDraw3DDeviceEnableEvent);

            EventBus.StartListeningEvent<CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StartListeningEvent<DestroySelfLaserPenEvent>(OnDestroySelfLaserPenEvent);

            EventBus.StartListeningEvent<EnableSelfEmojiEvent>(OnEnableSelfEmojiEvent);

            EventBus.StartListeningEvent<KeyboardStartRecordingEvent>(OnKeyboardStartRecordingEvent);
            EventBus.StartListeningEvent<KeyboardStopRecordingEvent>(OnKeyboardStopRecordingEvent);

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            EventBus.StartListeningEvent<VRMeetingMultiplayerStartUploadAnnotationAsTxtFileEvent>(OnReceiveOtherUserStartUploadAsTxtFile);
            EventBus.StartListeningEvent<VRMeetingMultiplayerEndUploadAnnotationAsTxtFileEvent>(OnReceiveOtherUserEndUploadAsTxtFile);

            EventBus.StartListeningEvent<VRMeetingMultiplayerStartEditingAnnotationEvent>(OnReceiveOtherUserStartEditingAnnotation);
            EventBus.StartListeningEvent<VRMeetingMultiplayerEndEditingAnnotationEvent>(OnReceiveOtherUserEndEditingAnnotation);

            EventBus.StartListeningEvent<AnnotationDisplayerQueryLockStateEvent>(OnAnnotationDisplayerQueryLockStateEvent);

            EventBus.StartListeningEvent<ViverseCreateArSampleAnnotationEvent>(OnViverseCreateArSampleAnnotationEvent);

            // Players leaving trigger the offline-editor sweep. Web request error and success
            // events tear down or reload notes, but only in the user's personal office.
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoomEvent);
            EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoomEvent);
            EventBus.StartListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);

            EventBus.StartListeningEvent<PDSQueryPublishedSelfAnnotationNumEvent>(OnPDSQueryPublishedSelfAnnotationNumEvent);

            EventBus.StartListeningEvent<RetrieveAnnotationPlacedInfosEvent>(OnRetrievePlacedAnnotationInfosEvent);
            EventBus.StartListeningEvent<RemovePlacedAnnotationEvent>(OnRemovePlacedAnnotationEvent);

            EventBus.StartListeningEvent<TelemetryRetrieveAnnotationNumberEvent>(OnTelemetryRetrieveAnnotationNumberEvent);

            EventBus.StartListeningEvent<VRMeetingMultiplayerRequestReloadAnnotationEvent>(OnVRMeetingMultiplayerRequestReloadAnnotationEvent);
        }

        /// <summary>
        /// Settles a remote drag start against any local drag or scale on the same note. A local
        /// operation counts only when its flag is set and its start stamp is above zero. The
        /// earlier stamp wins, and a tie goes to the other user. Example: local drag at 1000 and
        /// remote at 1200 keeps the local drag; a local stamp of 1300 force-cancels it and marks
        /// the note as dragged by the other user.
        /// </summary>
        void OnReceiveOtherUserStartDragAnnotation(VRMeetingMultiplayerStartDragAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartDragAnnotation] note GUID : " + inEvent.AnnotationGuid + ", start drag time stamp : " + inEvent.StartDragTimeStamp.ToString());

            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.AnnotationGuid);

            if(null == tempNote)
            {
                Debug.LogError("[AnnotationDevice][OnReceiveOtherUserStartDragAnnotation] unable to find the annotation, GUID : " + inEvent.AnnotationGuid);
                return;
            }
            
            // Operator precedence groups this as (drag flag and positive drag stamp) or (scale
            // flag and positive scale stamp).
            if(true == tempNote.IsDraggingBySelf && 0 < tempNote.StartDragBySelfTimeStamp ||
               true == tempNote.IsScalingBySelf && 0 < tempNote.StartScaleBySelfTimeStamp)
            {
                if(true == tempNote.IsDraggingBySelf)
                {
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartDragAnnotation] self start drag time stamp : " + 
                        tempNote.StartDragBySelfTimeStamp.ToString() + ", other start drag time stamp : " + inEvent.StartDragTimeStamp.ToString());
                    
                    if(tempNote.StartDragBySelfTimeStamp < inEvent.StartDragTimeStamp)
                    {
                        tempNote.IsDraggingBySelf = true;
                        tempNote.IsDraggingByOther = false;
                    }
                    else
                    {
                        Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartDragAnnotation] Other user drag it first, force cancel dragging");
                        tempNote.ForceCancelDrag();
                        tempNote.IsDraggingBySelf = false;
                        tempNote.IsDraggingByOther = true;
                    }
                }

                // A local scale is weighed against the remote drag start in the same way. When the
                // local user loses here, IsDraggingByOther is set, because the remote action is a
                // drag.
                if(true == tempNote.IsScalingBySelf)
                {
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartDragAnnotation] self start scale time stamp : " + 
                        tempNote.StartScaleBySelfTimeStamp.ToString() + ", other start drag time stamp : " + inEvent.StartDragTimeStamp.ToString());
                    
                    if(tempNote.StartScaleBySelfTimeStamp < inEvent.StartDragTimeStamp)
                    {
                        tempNote.IsScalingBySelf = true;
                        tempNote.IsDraggingByOther = false;
                    }
                    else
                    {
                        Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartDragAnnotation] Other user drag it first, force cancel scaling");
                        tempNote.ForceCancelScale();
                        tempNote.IsScalingBySelf = false;
                        tempNote.IsDraggingByOther = true;
                    }
                }
            }
            else
            {
                // No local operation, so the remote user takes the note. Local drag and scale stay
                // disabled until the end-drag message. The sender's indicator is shown only on
                // this branch, not after a conflict.
                tempNote.IsDraggingByOther = true;
                tempNote.IsDraggingBySelf = false;
                tempNote.SetEnableDragAndScale(false);
                ShowOtherUserOperateAnnotationIndicator(inEvent.senderPlayerId, inEvent.handId, true);
            }
        }

        /// <summary>
        /// Applies a remote pose unless the note is being dragged locally. A pose that arrives with
        /// neither drag flag set adopts the sender as the dragger and then applies the pose.
        /// </summary>
        void OnReceiveOtherUserUpdateAnnoTransform(VRMeetingMultiplayerUpdateAnnotationTransformEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoTransform] note GUID : " + inEvent.AnnotationGuid);

            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.AnnotationGuid);

            if(null == tempNote)
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoTransform] unable to find the annotation, GUID : " + inEvent.AnnotationGuid);
                return;
            }

            if(true == tempNote.IsDraggingByOther)
            {
                tempNote.UpdateTransformByOtherUsers(inEvent.PosX, inEvent.PosY, inEvent.PosZ, inEvent.RotX, inEvent.RotY, inEvent.RotZ);
            }
            else
            {
                // A local drag takes priority over remote updates, so this update is dropped.
                if(true == tempNote.IsDraggingBySelf)
                {
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoTransform] this note is dragging by self, but other users send update transform message");
                    return;
                }

                Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoTransform] This note is NOT dragging by self or others, but other users send update transform message");
                tempNote.IsDraggingByOther = true;
                tempNote.UpdateTransformByOtherUsers(inEvent.PosX, inEvent.PosY, inEvent.PosZ, inEvent.RotX, inEvent.RotY, inEvent.RotZ);
            }
        }

        /// <summary>
        /// Clears only the remote flag and re-enables local drag and scale. The note keeps the pose
        /// last applied by UpdateTransformByOtherUsers.
        /// </summary>
        void OnReceiveOtherUserEndDragAnnotation(VRMeetingMultiplayerEndDragAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserEndDragAnnotation] note GUID : " + inEvent.AnnotationGuid);

            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.AnnotationGuid);

            if(null == tempNote)
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserEndDragAnnotation] unable to find the annotation, GUID : " + inEvent.AnnotationGuid);
                return;
            }

            tempNote.IsDraggingByOther = false;
            tempNote.SetEnableDragAndScale(true);
            ShowOtherUserOperateAnnotationIndicator(inEvent.senderPlayerId, inEvent.handId, false);
        }

        /// <summary>
        /// Uses the same time stamp rule as the remote drag start. When the local user loses, both
        /// drag and scale are force-cancelled, and local drag and scale stay disabled until the
        /// end-scale message. Example: a local scale stamp of 500 against a remote 400 means the
        /// remote user started first, so the local scale is cancelled.
        /// </summary>
        void OnReceiveOtherUserStartScaleAnnotation(VRMeetingMultiplayerStartScaleAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartScaleAnnotation] Note GUID : " + inEvent.AnnotationGuid);
            
            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.AnnotationGuid);

            if(null == tempNote)
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartScaleAnnotation] unable to find the annotation, GUID : " + inEvent.AnnotationGuid);
                return;
            }    

            if(true == tempNote.IsDraggingBySelf && 0 < tempNote.StartDragBySelfTimeStamp ||
               true == tempNote.IsScalingBySelf && 0 < tempNote.StartScaleBySelfTimeStamp)
            {
                if(true == tempNote.IsDraggingBySelf)
                {
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartScaleAnnotation] self start drag time stamp : " + 
                        tempNote.StartDragBySelfTimeStamp.ToString() + ", other start scale time stamp : " + inEvent.StartScaleTimeStamp.ToString());
                    
                    if(tempNote.StartDragBySelfTimeStamp < inEvent.StartScaleTimeStamp)
                    {
                        tempNote.IsDraggingBySelf = true;
                        tempNote.IsScalingByOther = false;
                    }
                    else
                    {
                        tempNote.IsDraggingBySelf = false;
                        tempNote.IsScalingByOther = true;
                        tempNote.ForceCancelDrag();
                        tempNote.ForceCancelScale();
                        tempNote.SetEnableDragAndScale(false);
                    }
                }

                if(true == tempNote.IsScalingBySelf)
                {
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartScaleAnnotation] self start scale time stamp : " + 
                        tempNote.StartScaleBySelfTimeStamp.ToString() + ", other start scale time stamp : " + inEvent.StartScaleTimeStamp.ToString());
                    
                    if(tempNote.StartScaleBySelfTimeStamp < inEvent.StartScaleTimeStamp)
                    {
                        tempNote.IsScalingBySelf = true;
                        tempNote.IsScalingByOther = false;
                    }
                    else
                    {
                        tempNote.IsScalingBySelf = false;
                        tempNote.IsScalingByOther = true;
                        tempNote.ForceCancelDrag();
                        tempNote.ForceCancelScale();
                        tempNote.SetEnableDragAndScale(false);
                    }
                }
            }
            else
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartScaleAnnotation] Start to scale by other user, GUID : " + inEvent.AnnotationGuid);
                tempNote.IsScalingBySelf = false;
                tempNote.IsScalingByOther = true;
                tempNote.SetEnableDragAndScale(false);
                ShowOtherUserOperateAnnotationIndicator(inEvent.senderPlayerId, inEvent.handId, true);
            }
        }

        /// <summary>
        /// Corners arrive as upper-left and bottom-right X/Y pairs. An update with neither scale
        /// flag set adopts the sender as the scaler and disables local drag and scale first. A
        /// local scale in progress drops the update.
        /// </summary>
        void OnReceiveOtherUserUpdateAnnoScale(VRMeetingMultiplayerUpdateAnnotationScaleEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoScale] Note GUID : " + inEvent.AnnotationGuid);
            
            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.AnnotationGuid);

            if(null == tempNote)
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoScale] unable to find the annotation, GUID : " + inEvent.AnnotationGuid);
                return;
            }

            if(true == tempNote.IsScalingByOther)
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoScale] Update scale UpperLeftCornerX : " + inEvent.UpperLeftCornerX.ToString() + ", GUID : " + inEvent.AnnotationGuid);
                tempNote.UpdateCornerByOtherUsers(inEvent.UpperLeftCornerX, inEvent.UpperLeftCornerY, inEvent.BottomRightCornerX, inEvent.BottomRightCornerY);
            }
            else
            {
                if(true == tempNote.IsScalingBySelf)
                {
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoScale] this note is scaling by self, but other users send update scale message");
                    return;
                }
                
                tempNote.IsScalingByOther = true;
                tempNote.SetEnableDragAndScale(false);
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserUpdateAnnoScale] Update scale UpperLeftCornerX : " + inEvent.UpperLeftCornerX.ToString() + ", GUID : " + inEvent.AnnotationGuid);
                tempNote.UpdateCornerByOtherUsers(inEvent.UpperLeftCornerX, inEvent.UpperLeftCornerY, inEvent.BottomRightCornerX, inEvent.BottomRightCornerY);
            }
        }

        /// <summary>
        /// Mirrors the end-drag handler for scaling. It clears the remote flag, re-enables drag and
        /// scale, and hides the sender's indicator for that hand.
        /// </summary>
        void OnReceiveOtherUserEndScaleAnnotation(VRMeetingMultiplayerEndScaleAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserEndScaleAnnotation] Note GUID : " + inEvent.AnnotationGuid);
            
            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.AnnotationGuid);

            if(null == tempNote)
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserEndScaleAnnotation] unable to find the annotation, GUID : " + inEvent.AnnotationGuid);
                return;
            }

            tempNote.IsScalingByOther = false;
            tempNote.SetEnableDragAndScale(true);
            ShowOtherUserOperateAnnotationIndicator(inEvent.senderPlayerId, inEvent.handId, false);
        }

        /// <summary>
        /// Local drag or scale is cancelled before the close, and the note is disabled for both.
        /// The delete time stamp is only logged. The close itself is done by raising
        /// CloseAnnotationEvent with the note's GameObjId.
        /// </summary>
        void OnReceiveOtherUserDelUpdateAnno(VRMeetingMultiplayerDelAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserDelUpdateAnno] Note GUID : " + inEvent.AnnotationGuid + ", time stamp : " + inEvent.DeleteTimeStamp.ToString());
            
            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.AnnotationGuid);

            if(null == tempNote)
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserDelUpdateAnno] unable to find the annotation, GUID : " + inEvent.AnnotationGuid);
                return;
            }

            if (tempNote.IsDraggingBySelf)
                tempNote.ForceCancelDrag();

            if (tempNote.IsScalingBySelf)
                tempNote.ForceCancelScale();

            tempNote.SetEnableDragAndScale(false);
            EventBus.TriggerEvent(new CloseAnnotationEvent(tempNote.GameObjId));
        }

        /// <summary>
        /// Read when a note is created or starts recording, so notes that are already published are
        /// not changed here.
        /// </summary>
        void OnAnnotationSelectLanguageEvent(AnnotationSelectLanguageEvent inEvent)
        {
            userSelectedLang = inEvent.languageCode;
            Debug.Log("[AnnotationDevice][OnAnnotationSelectLanguageEvent] User selected language : " + userSelectedLang.ToString());
        }

        void BindTransformPoseDetectorToController(Transform inControllerTrans, ref TransformPoseDetector inPoseDetector)
        {
            if(null == inControllerTrans)
            {
                Debug.LogError("[AnnotationDevice::BindTransformPoseDetectorToController] Input transform is null");
                return;
            }

            // Bind transform pose detector to controller
            if(null == inPoseDetector)
            {
                inPoseDetector = inControllerTrans.gameObject.GetComponent<TransformPoseDetector>();
            }

            if (null == inPoseDetector)
            {
                inPoseDetector = inControllerTrans.gameObject.AddComponent<TransformPoseDetector>();
            }
        }

        /// <summary>
        /// Lock tears down local note activity in this order. It closes the keyboard and editor,
        /// broadcasting end-editing with stamp 0 if the user was editing. It then hides all notes,
        /// force-stops and closes the unpublished note without telling the server, and cancels all
        /// drag and scale. Unlock discards an unpublished note that is still hidden, then shows all
        /// notes and re-enables their draggers and scalers.
        /// </summary>
        void OnHostControlBeRequestedToLockTeamNoteEvent(HostControlBeRequestedToLockTeamNoteEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnHostControlBeRequestedToLockTeamNoteEvent][Enter] lock : " + inEvent.isLock);

            isHostControlLockAnnotation = inEvent.isLock;

            if (true == inEvent.isLock)
            {
                if(null != annotationEditorUiController)
                {
                    Debug.Log("[AnnotationDevice][OnHostControlBeRequestedToLockTeamNoteEvent] Editing UI existed, close it and close keyboard");
                    // The keyboard is keyed by the editor GameObject's instance id. It is closed
                    // first, while the editor still exists to supply that id.
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(annotationEditorUiController.gameObject.GetInstanceID());
                    
                    if(null != annotationEditorUiController.ParentAnnotation && true == annotationEditorUiController.ParentAnnotation.IsEditingBySelf)
                    {
                        Debug.Log("[AnnotationDevice][OnHostControlBeRequestedToLockTeamNoteEvent] Send message to other user for end editing annotation");
                        // Other users unlock a note when they receive the end-editing message, so
                        // it is sent before the local editor closes. The time stamp passed is 0.
                        VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(annotationEditorUiController.ParentAnnotation.DataModel.GetData().guid, 0);
                    }
                    annotationEditorUiController.CloseWithoutUpdateContentToServer();
                }

                annotationsLayoutHandler.SetAllAnnotationsVisible(false);

                PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetNonPublishedAnnotation();

                if(null != tempNote)
                {
                    tempNote.ForceStopRecording();
                    tempNote.CloseWithoutInformServer();
                }
                else
                {
                    Debug.Log("[AnnotationDevice][OnHostControlBeRequestedToLockTeamNoteEvent] There's no non-published annotation");
                }

                annotationsLayoutHandler.CancelAllDragAndScale();
            }
            else
            {
                PDSNewAnnotationMenuController tempNonPublishedNote = annotationsLayoutHandler.GetNonPublishedAnnotation();

                // An unpublished note that is not visible at unlock is stopped and closed rather
                // than being shown again by SetAllAnnotationsVisible.
                if (null != tempNonPublishedNote && false == tempNonPublishedNote.IsVisible())
                {
                    Debug.Log("[AnnotationDevice][OnHostControlBeRequestedToLockTeamNoteEvent] There's a non-published annotation and not visible, force close it");
                    tempNonPublishedNote.ForceStopRecording();
                    tempNonPublishedNote.CloseWithoutInformServer();
                }

                annotationsLayoutHandler.SetAllAnnotationsVisible(true);
                annotationsLayoutHandler.EnableAllDraggerAndScaler();
            }

            Debug.Log("[AnnotationDevice][OnHostControlBeRequestedToLockTeamNoteEvent][Leave]");
        }

        void OnPDSAnnotationOptionMenuRetrieveLangCodeEvent(PDSAnnotationOptionMenuRetrieveLangCodeEvent inEvent)
        {
            // Answers with the enum value. The meeting minutes query, by contrast, gets a string
            // code.
            EventBus.TriggerEvent(new AnnotationReturnsLangCodeEvent(userSelectedLang));
        }

        /// <summary>
        /// Shows or hides the press-trigger recording hint for one hand. Any hand other than RIGHT
        /// is treated as left. The hint follows the hand ray when that hand is tracked and the
        /// controller otherwise, and isUsingHandTracking is rewritten to match. The hint is
        /// instantiated once and reused. If the prefab lacks AnnotationPdsRecordingHintView, the
        /// instance is destroyed and nothing is shown.
        /// </summary>
        void OnPDSShowAnnotationRecordingHintEvent(PDSShowAnnotationRecordingHintEvent inEvent)
        {
            if (inEvent.show)
            {
                Transform tempFollowTrans = null;

                if (Hand.RIGHT == inEvent.hand)
                {
                    if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                    {
                        isUsingHandTracking = true;
                        tempFollowTrans = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform;
                    }
                    else
                    {
                        isUsingHandTracking = false;
                        tempFollowTrans = VRSystem.instance.RightControllerManager.ControllerObj.transform;
                    }
                }
                else
                {
                    if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                    {
                        isUsingHandTracking = true;
                        tempFollowTrans = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform;
                    }
                    else
                    {
                        isUsingHandTracking = false;
                        tempFollowTrans = VRSystem.instance.LeftControllerManager.ControllerObj.transform;
                    }
                }

                if (null == annotationPdsRecordingHint)
                {
                    GameObject tempGo = GameObject.Instantiate(VRMeetingPrefabManager.instance.IndicatorPrefabsCategory.annotationPdsRecordingHintPrefab);

                    if (null != tempGo)
                    {
                        // Detached from any parent, so the local values set next are world values.
                        // Actual placement comes from SetFollowingTransform.
                        tempGo.transform.SetParent(null);
                        tempGo.transform.localPosition = Vector3.zero;
                        tempGo.transform.localRotation = Quaternion.identity;
                        tempGo.transform.localScale = Vector3.one;
                        annotationPdsRecordingHint = tempGo.GetComponent<AnnotationPdsRecordingHintView>();

                        if (null != annotationPdsRecordingHint)
                        {
                            // The hint text is looked up by its localization key, so it follows
                            // the current UI language.
                            annotationPdsRecordingHint.SetHintText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Annotation_PressTriggerRecording_Hint"));
                        }
                        else
                        {
                            Debug.LogError("[AnnotationDevice][OnPDSShowAnnotationRecordingHintEvent] Unable to create recording hint");
                            GameObject.Destroy(tempGo);
                        }
                    }
                    else
                    {
                        Debug.LogError("[AnnotationDevice][OnPDSShowAnnotationRecordingHintEvent] Unable to create recording hint game object");
                    }
                }

                if (null != annotationPdsRecordingHint)
                {
                    if (true == isUsingHandTracking)
                    {
                        annotationPdsRecordingHint.SetFollowingPosOffset(handTrackingAnnoHintOffset);
                        annotationPdsRecordingHint.SetFollowingRotOffset(handTrackingAnnoHintRotOffset);
                    }
                    else
                    {
                        annotationPdsRecordingHint.SetFollowingPosOffset(Vector3.zero);
                        annotationPdsRecordingHint.SetFollowingRotOffset(Vector3.zero);
                    }

                    annotationPdsRecordingHint.SetFollowingTransform(tempFollowTrans);

                    if (false == annotationPdsRecordingHint.gameObject.activeSelf)
                    {
                        annotationPdsRecordingHint.gameObject.SetActive(true);
                    }

                    // If the note on hand already reports Recognizing or VoiceDetected, the hint
                    // that was just shown is hidden again. It does not stay up while speech is
                    // being detected or recognized.
                    PDSNewAnnotationMenuController tempAnnotationMenuController = annotationsLayoutHandler.GetCurrentOnHandAnnotation();

                    if ((null != tempAnnotationMenuController) && 
                        ((SpeechToTextService.SpeechToTextHandlerProcessingStatus.Recognizing == tempAnnotationMenuController.CurrentSpeechToTextProcStatus ||
                        SpeechToTextService.SpeechToTextHandlerProcessingStatus.VoiceDetected == tempAnnotationMenuController.CurrentSpeechToTextProcStatus) && 
                        annotationPdsRecordingHint.gameObject.activeSelf)) 
                    {
                        annotationPdsRecordingHint.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // Hiding only deactivates the hint. It is destroyed when the tool closes.
                if (null != annotationPdsRecordingHint)
                {
                    if (annotationPdsRecordingHint.gameObject.activeSelf)
                    {
                        annotationPdsRecordingHint.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a note at the event's pose with the local user's profile name as owner. It then
        /// loads the text file's contents into the note by filename.
        /// </summary>
        void OnPDSCreateAnnotationFromTextFileEvent(PDSCreateAnnotationFromTextFileEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPDSCreateAnnotationFromTextFileEvent][Enter] filename : " + inEvent.filename);

            if(null == annotationsLayoutHandler)
            {
                Debug.LogError("[AnnotationDevice][OnPDSCreateAnnotationFromTextFileEvent][Leave] annotationsLayoutHandler is null");
                return;
            }

            PDSNewAnnotationMenuController tempAnnoCtrl = annotationsLayoutHandler.CreateAnnotationByTextFile(
                inEvent.filename,
                VRMeetingDataManager.instance.UsersData.Me.Profile.Name,
                inEvent.position,
                inEvent.rotation);

            tempAnnoCtrl.GetTextFileDataAndSetup(inEvent.filename);
            
            Debug.Log("[AnnotationDevice][OnPDSCreateAnnotationFromTextFileEvent][Leave]");
        }

        /// <summary>
        /// Maps the selected language to the string the meeting minutes side expects. Most values
        /// are hyphenated locale codes, but zh_CN maps to plain "zh". For example, zh_TW gives
        /// "zh-TW" and zh_CN gives "zh". Any other enum value falls back to "en-US".
        /// </summary>
        void OnMeetingMinutesRetrieveAnnotationLangCodeEvent(MeetingMinutesRetrieveAnnotationLangCodeEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnMeetingMinutesRetrieveAnnotationLangCodeEvent][Enter]");

            string tempLangCode = "en-US";

            switch (userSelectedLang)
            {
                case LanguageCode.en_US:
                    tempLangCode = "en-US";
                    break;
                case LanguageCode.zh_CN:
                    tempLangCode = "zh";
                    break;
                case LanguageCode.zh_TW:
                    tempLangCode = "zh-TW";
                    break;
                case LanguageCode.de_DE:
                    tempLangCode = "de-DE";
                    break;
                case LanguageCode.fr_FR:
                    tempLangCode = "fr-FR";
                    break;
                case LanguageCode.ja_JP:
                    tempLangCode = "ja-JP";
                    break;
                case LanguageCode.ko_KR:
                    tempLangCode = "ko-KR";
                    break;
                case LanguageCode.ru_RU:
                    tempLangCode = "ru-RU";
                    break;
                default:
                    tempLangCode = "en-US";
                    break;
            }

            Debug.Log("[AnnotationDevice][OnMeetingMinutesRetrieveAnnotationLangCodeEvent] tempLangCode : " + tempLangCode);
            EventBus.TriggerEvent(new AnnotationReturnsLangCodeInStrEvent(tempLangCode));

            Debug.Log("[AnnotationDevice][OnMeetingMinutesRetrieveAnnotationLangCodeEvent][Leave]");
        }

        private void OnDisable()
        {
            // Speech to text is stopped before the listeners are removed. Any recording started
            // through these handlers ends while the component is off.
            EventBus.TriggerEvent(new LocalStopSpeechToTextEvent());

            EventBus.StopListeningEvent<InformCreateAnnotationsEvent>(BeRequestedToCreateAnnotations);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAnnotationEvent>(OnRequestedToUpdateAnnotations);

            EventBus.StopListeningEvent<ShowEmptyAnnotationEvent>(OnCreateEmptyAnnotationEvent);
            EventBus.StopListeningEvent<PDSCreateAnnotationToolEvent>(OnPDSCreateAnnotationToolEvent);
            EventBus.StopListeningEvent<PDSShowOrCreateAnnotationEvent>(OnPDSShowOrCreateAnnotationEvent);
            EventBus.StopListeningEvent<PDSStopAnnotationRecordingEvent>(OnPDSStopAnnotationRecordingEvent);
            EventBus.StopListeningEvent<PDSAnnotationRecordingFinalEvent>(OnPDSAnnotationFinalEvent);

            EventBus.StopListeningEvent<PDSAnnotationRequestPublishEvent>(OnPDSAnnotationRequestPublishEvent);
            EventBus.StopListeningEvent<PDSOpenAnnotationOptionMenuEvent>(OnPDSOpenAnnotationOptionMenuEvent);
            EventBus.StopListeningEvent<PDSCloseAnnotationOptionMenuEvent>(OnPDSCloseAnnotationOptionMenuEvent);
            EventBus.StopListeningEvent<PDSAnnotationOptionMenuRetrieveLangCodeEvent>(OnPDSAnnotationOptionMenuRetrieveLangCodeEvent);
            EventBus.StopListeningEvent<PDSShowAnnotationRecordingHintEvent>(OnPDSShowAnnotationRecordingHintEvent);
            EventBus.StopListeningEvent<PDSCreateAnnotationFromTextFileEvent>(OnPDSCreateAnnotationFromTextFileEvent);
            EventBus.StopListeningEvent<PDSOpenAnnotationEditorEvent>(OnPDSOpenAnnotationEditorEvent);
            EventBus.StopListeningEvent<PDSCloseAnnotationEditorEvent>(OnPDSCloseAnnotationEditorEvent);
            EventBus.StopListeningEvent<ReleaseCurrentAnnotationEvent>(OnReleaseCurrentAnnotation);
            EventBus.StopListeningEvent<ClearAllLocalAnnotationEvent>(OnClearAllLocalAnnotation);
            EventBus.StopListeningEvent<ClearAllSelfAnnotationsEvent>(OnClearAllSelfAnnotations);

            EventBus.StopListeningEvent<VRMeetingMultiplayerStartDragAnnotationEvent>(OnReceiveOtherUserStartDragAnnotation);            
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateAnnotationTransformEvent>(OnReceiveOtherUserUpdateAnnoTransform);
            EventBus.StopListeningEvent<VRMeetingMultiplayerEndDragAnnotationEvent>(OnReceiveOtherUserEndDragAnnotation);

            EventBus.StopListeningEvent<VRMeetingMultiplayerStartScaleAnnotationEvent>(OnReceiveOtherUserStartScaleAnnotation);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateAnnotationScaleEvent>(OnReceiveOtherUserUpdateAnnoScale);
            EventBus.StopListeningEvent<VRMeetingMultiplayerEndScaleAnnotationEvent>(OnReceiveOtherUserEndScaleAnnotation);

            EventBus.StopListeningEvent<VRMeetingMultiplayerDelAnnotationEvent>(OnReceiveOtherUserDelUpdateAnno);

            EventBus.StopListeningEvent<AnnotationSelectLanguageEvent>(OnAnnotationSelectLanguageEvent);

            EventBus.StopListeningEvent<HostControlBeRequestedToLockTeamNoteEvent>(OnHostControlBeRequestedToLockTeamNoteEvent);

            EventBus.StopListeningEvent<MeetingMinutesRetrieveAnnotationLangCodeEvent>(OnMeetingMinutesRetrieveAnnotationLangCodeEvent);

            EventBus.StopListeningEvent<PDSDraw3DDeviceEnableEvent>(OnPDSDraw3DDeviceEnableEvent);

            EventBus.StopListeningEvent<CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StopListeningEvent<DestroySelfLaserPenEvent>(OnDestroySelfLaserPenEvent);

            EventBus.StopListeningEvent<EnableSelfEmojiEvent>(OnEnableSelfEmojiEvent);

            EventBus.StopListeningEvent<KeyboardStartRecordingEvent>(OnKeyboardStartRecordingEvent);
            EventBus.StopListeningEvent<KeyboardStopRecordingEvent>(OnKeyboardStopRecordingEvent);

            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerStartUploadAnnotationAsTxtFileEvent>(OnReceiveOtherUserStartUploadAsTxtFile);
            EventBus.StopListeningEvent<VRMeetingMultiplayerEndUploadAnnotationAsTxtFileEvent>(OnReceiveOtherUserEndUploadAsTxtFile);

            EventBus.StopListeningEvent<VRMeetingMultiplayerStartEditingAnnotationEvent>(OnReceiveOtherUserStartEditingAnnotation);
            EventBus.StopListeningEvent<VRMeetingMultiplayerEndEditingAnnotationEvent>(OnReceiveOtherUserEndEditingAnnotation);

            EventBus.StopListeningEvent<AnnotationDisplayerQueryLockStateEvent>(OnAnnotationDisplayerQueryLockStateEvent);

            EventBus.StopListeningEvent<ViverseCreateArSampleAnnotationEvent>(OnViverseCreateArSampleAnnotationEvent);

            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoomEvent);
            EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoomEvent);
            EventBus.StopListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);

            EventBus.StopListeningEvent<PDSQueryPublishedSelfAnnotationNumEvent>(OnPDSQueryPublishedSelfAnnotationNumEvent);

            EventBus.StopListeningEvent<RetrieveAnnotationPlacedInfosEvent>(OnRetrievePlacedAnnotationInfosEvent);
            EventBus.StopListeningEvent<RemovePlacedAnnotationEvent>(OnRemovePlacedAnnotationEvent);

            EventBus.StopListeningEvent<TelemetryRetrieveAnnotationNumberEvent>(OnTelemetryRetrieveAnnotationNumberEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerRequestReloadAnnotationEvent>(OnVRMeetingMultiplayerRequestReloadAnnotationEvent);
        }

        /// <summary>
        /// The tool is created with new rather than added as a component. It gets its per-frame
        /// call from here, and only while it exists.
        /// </summary>
        private void Update()
        {
            if (null != annotationPdsTool)
            {
                annotationPdsTool.OnUpdate();
            }
        }

        /// <summary>
        /// Runs when fetched data arrives. Grab permission for each hand is the inverse of that
        /// hand's other-tool flags, so rebuilt notes cannot be grabbed by a hand holding a drawing
        /// pen, laser pen or emoji tool. The host lock is passed along so rebuilt notes respect it.
        /// </summary>
        void BeRequestedToCreateAnnotations(InformCreateAnnotationsEvent inData)
        {
            Debug.Log("[AnnotationDevice::BeRequestedToCreateAnnotations]");

            bool isRightAllowDrag = !IsOtherToolOnRightHand();
            bool isLeftAllowDrag = !IsOtherToolOnLeftHand();

            annotationsLayoutHandler.UpdateAnnotationsBasedOnData(inData.annotationsData, isHostControlLockAnnotation, isRightAllowDrag, isLeftAllowDrag);
        }

        void OnRequestedToUpdateAnnotations(VRMeetingMultiplayerAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice::OnRequestedToUpdateAnnotations]");
            GetAnnotationDataFromServer();
        }

        /// <summary>
        /// Reuses and shows the note on hand if there is one. Otherwise it releases the current
        /// note, creates a new one, makes it current and assigns the language. Nothing happens
        /// while a personal note records.
        /// </summary>
        void OnCreateEmptyAnnotationEvent(ShowEmptyAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice::OnCreateEmptyAnnotationEvent]");

            if (true == isPersonalNoteRecording)
            {
                return;
            }

            PDSNewAnnotationMenuController tempCurNote = annotationsLayoutHandler.GetCurrentOnHandAnnotation();

            if (null != tempCurNote)
            {
                Debug.Log("[AnnotationDevice::OnCreateEmptyAnnotationEvent] There's a current note, just show the existed not published note");
                tempCurNote.ShowNote();
            }
            else
            {
                Debug.Log("[AnnotationDevice::OnCreateEmptyAnnotationEvent] There's no current note, create a new one");
                annotationsLayoutHandler.ReleaseCurrentAnnotation(true);

                PDSNewAnnotationMenuController tempMenu = annotationsLayoutHandler.CreateAnnotation();

                if (null != tempMenu)
                {
                    annotationsLayoutHandler.SetCurrentAnnotation(tempMenu);

                    // The first new note reloads the default from settings and country. This
                    // replaces any language picked earlier through the select or settings events.
                    if (true == isFirstNewNote)
                    {
                        Debug.Log("[AnnotationDevice::OnCreateEmptyAnnotationEvent] First create team note, try to load default language");
                        SetupDefaultLanguage();
                        tempMenu.LanguageCode = userSelectedLang;
                        isFirstNewNote = false;
                    }
                    else
                    {
                        Debug.Log("[AnnotationDevice::OnCreateEmptyAnnotationEvent] User selected languageCode : " + userSelectedLang.ToString());
                        tempMenu.LanguageCode = userSelectedLang;
                    }
                }
                else
                {
                    Debug.LogError("[AnnotationDevice::OnCreateEmptyAnnotationEvent] tempMenu is null");
                }
            }
        }

        /// <summary>
        /// Open creates the tool for the event's hand only if none exists; a tool already open is
        /// kept and only re-registered. It then picks hand tracking or controller for that hand,
        /// registers the recording command in that mode, and for hand tracking switches the pinch
        /// indicator to the note style. Close stops recording on the note on hand, destroys the
        /// tool and hint, and turns off the note pinch indicator.
        /// </summary>
        void OnPDSCreateAnnotationToolEvent(PDSCreateAnnotationToolEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][PDSCreateAnnotationToolEvent] hand : " + inEvent.hand.ToString() + " open : " + inEvent.open.ToString());

            if (true == isPersonalNoteRecording)
            {
                return;
            }

            if (true == inEvent.open)
            {
                if (null == annotationPdsTool)
                {
                    Debug.Log("[AnnotationDevice][PDSCreateAnnotationToolEvent] Try to create tool for hand : " + inEvent.hand.ToString());
                    annotationPdsTool = new AnnotationPdsToolController(inEvent.hand);
                }

                if (null != annotationPdsTool)
                {
                    if (Hand.RIGHT == inEvent.hand)
                    {
                        if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                        {
                            isUsingHandTracking = true;
                        }
                        else
                        {
                            isUsingHandTracking = false;
                        }
                    }
                    else
                    {
                        if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                        {
                            isUsingHandTracking = true;
                        }
                        else
                        {
                            isUsingHandTracking = false;
                        }
                    }

                    // The recording command is replaced by the publish command once a recording is
                    // final, and restored when publishing is requested.
                    annotationPdsTool.RegisterRecordingCmd(isUsingHandTracking);
                }

                if (true == isUsingHandTracking)
                {
                    Debug.Log("[AnnotationDevice][PDSCreateAnnotationToolEvent] Show tool ball for annotation");
                    VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorStyle(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.Note, Color.white, Color.cyan, inEvent.hand);
                    VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.Note, inEvent.hand, true);
                }
            }
            else
            {
                PDSNewAnnotationMenuController tempCurNote = annotationsLayoutHandler.GetCurrentOnHandAnnotation();

                if (null != tempCurNote)
                {
                    Debug.Log("[AnnotationDevice][PDSCreateAnnotationToolEvent] There's an annotation on hand, stop recording and release it");                    
                    // Raised through the EventBus rather than called directly. The stop therefore
                    // goes through OnPDSStopAnnotationRecordingEvent, which stops, removes the
                    // record helper and releases the note.
                    EventBus.TriggerEvent(new PDSStopAnnotationRecordingEvent());
                }

                if (null != annotationPdsTool)
                {
                    Debug.Log("[AnnotationDevice][PDSCreateAnnotationToolEvent] Try to destroy tool");
                    annotationPdsTool.Destroy();
                    annotationPdsTool = null;
                }

                if (null != annotationPdsRecordingHint)
                {
                    GameObject.Destroy(annotationPdsRecordingHint.gameObject);
                    annotationPdsRecordingHint = null;
                }

                // Turned off for the event's hand whatever the tracking mode was.
                VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.Note, inEvent.hand, false);
            }
        }

        /// <summary>
        /// Starts recording into a note that follows the chosen hand. It reuses the note on hand,
        /// or releases the current one and creates a new one. Steps run in this order: set the
        /// follow target and tracking mode, make the note current and give it the language, call
        /// InitPdsRecordingBev before PdsStartRecording, and finally set grab permission per hand
        /// from the other-tool flags.
        /// </summary>
        void OnPDSShowOrCreateAnnotationEvent(PDSShowOrCreateAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice::OnPDSShowOrCreateAnnotationEvent] inEvent : " + inEvent.hand.ToString() + ", isPersonalNoteRecording : " + isPersonalNoteRecording.ToString());

            if(true == isPersonalNoteRecording)
            {
                return;
            }

            if(true == isKeyboardRecording)
            {
                Debug.Log("[AnnotationDevice][OnPDSShowOrCreateAnnotationEvent] isKeyboardRecording : " + isKeyboardRecording.ToString());
                return;
            }

            PDSNewAnnotationMenuController tempCurNote = annotationsLayoutHandler.GetCurrentOnHandAnnotation();

            if (null == tempCurNote)
            {
                annotationsLayoutHandler.ReleaseCurrentAnnotation(true);
                Debug.Log("[AnnotationDevice::OnPDSShowOrCreateAnnotationEvent] There's no current note, create a new one");
                tempCurNote = annotationsLayoutHandler.CreateAnnotation();
            }

            Transform tempFollowTrans = null;

            if (Hand.RIGHT == inEvent.hand)
            {
                if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                {
                    tempFollowTrans = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform;
                    isUsingHandTracking = true;
                }
                else
                {
                    tempFollowTrans = VRSystem.instance.RightControllerManager.ControllerObj.transform;
                    isUsingHandTracking = false;
                }
            }
            else
            {
                if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                {
                    tempFollowTrans = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform;
                    isUsingHandTracking = true;
                }
                else
                {
                    tempFollowTrans = VRSystem.instance.LeftControllerManager.ControllerObj.transform;
                    isUsingHandTracking = false;
                }
            }

            if (null != tempCurNote)
            {
                if(true == isUsingHandTracking)
                {
                    Debug.Log("[AnnotationDevice][OnPDSShowOrCreateAnnotationEvent] Found tempFollowTrans, it's should be using hand tracking");
                    tempCurNote.SetIsHandTracking(true);
                }
                else
                {
                    Debug.Log("[AnnotationDevice][OnPDSShowOrCreateAnnotationEvent] Didn't found tempFollowTrans, it's should be using controller");
                    tempFollowTrans = (inEvent.hand == Hand.RIGHT) ? VRSystem.instance.RightControllerManager.ControllerObj.transform : VRSystem.instance.LeftControllerManager.ControllerObj.transform;
                    tempCurNote.SetIsHandTracking(false);
                }

                tempCurNote.SetFollowingTransform(tempFollowTrans);

                annotationsLayoutHandler.SetCurrentAnnotation(tempCurNote);
                tempCurNote.LanguageCode = userSelectedLang;
                tempCurNote.InitPdsRecordingBev();
                tempCurNote.PdsStartRecording();

                bool isAllowGrabRight = !IsOtherToolOnRightHand();
                bool isAllowGrabLeft = !IsOtherToolOnLeftHand();

                tempCurNote.SetAllowGrabForHand(Hand.RIGHT, isAllowGrabRight);
                tempCurNote.SetAllowGrabForHand(Hand.LEFT, isAllowGrabLeft);
            }
            else
            {
                Debug.LogError("[AnnotationDevice::OnPDSShowOrCreateAnnotationEvent] tempCurNote is null");
            }
        }

        /// <summary>
        /// Stops recording, destroys the record helper and releases the note on hand. With no note
        /// on hand it only logs an error.
        /// </summary>
        void OnPDSStopAnnotationRecordingEvent(PDSStopAnnotationRecordingEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPDSStopAnnotationRecordingEvent][Enter]");
            PDSNewAnnotationMenuController tempAnno = annotationsLayoutHandler.GetCurrentOnHandAnnotation();

            if (null != tempAnno)
            {
                Debug.Log("[AnnotationDevice::OnPDSStopAnnotationRecordingEvent] Try to stop recording");
                tempAnno.PdsStopRecording();
                tempAnno.DestroyRecordHelper();
                annotationsLayoutHandler.ReleaseCurrentAnnotation(true);
            }
            else
            {
                Debug.LogError("[AnnotationDevice][OnPDSStopAnnotationRecordingEvent] tempAnno is null");
            }

            Debug.Log("[AnnotationDevice][OnPDSStopAnnotationRecordingEvent][Leave]");
        }

        /// <summary>
        /// Recording is final, so the tool's trigger switches from the recording command to the
        /// publish command. Both use the tracking mode last written to isUsingHandTracking.
        /// </summary>
        void OnPDSAnnotationFinalEvent(PDSAnnotationRecordingFinalEvent inEvent)
        {
            if (null != annotationPdsTool)
            {
                annotationPdsTool.UnregisterRecordingCmd(isUsingHandTracking);
                annotationPdsTool.RegisterPublishCmd(isUsingHandTracking);
            }
        }

        /// <summary>
        /// Swaps the publish command back to the recording command so another note can be recorded,
        /// and detaches the note from the hand. It publishes only if
        /// PreProcessingBeforePublishNewAnno returns true. Drag and scale, the published flag and
        /// the release with false are applied only in the server callback. When pre-processing
        /// returns false, this method only logs.
        /// </summary>
        void OnPDSAnnotationRequestPublishEvent(PDSAnnotationRequestPublishEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPDSAnnotationRequestPublishEvent]");

            annotationPdsTool.UnregisterPublishCmd(isUsingHandTracking);
            PDSNewAnnotationMenuController tempCurNote = annotationsLayoutHandler.GetCurrentOnHandAnnotation();

            if(null != tempCurNote)
            {
                tempCurNote.SetFollowingTransform(null);
                Debug.Log("[AnnotationDevice][OnPDSAnnotationRequestPublishEvent] Annotation recording finished, trying to publish, so we can register command to do another recording now");
                annotationPdsTool.RegisterRecordingCmd(isUsingHandTracking);

                if (true == tempCurNote.PreProcessingBeforePublishNewAnno())
                {
                    // The lambda captures tempCurNote, so these flags land on this note even if
                    // another note has become current by the time the server replies.
                    tempCurNote.PublishNewAnnotationDataToServer(() => {
                        tempCurNote.SetEnableDragAndScale(true);
                        tempCurNote.IsPublished = true;
                        annotationsLayoutHandler.ReleaseCurrentAnnotation(false);
                        Debug.Log("[AnnotationDevice][OnPDSAnnotationRequestPublishEvent] PublishNewAnnotationDataToServer comeplte");
                    });
                }
                else
                {
                    Debug.LogError("[AnnotationDevice][OnPDSAnnotationRequestPublishEvent] no content, try to auto close it, GOID : " + tempCurNote.GameObjId);
                }
            }
            else
            {
                Debug.LogError("[AnnotationDevice][OnPDSAnnotationRequestPublishEvent] No cureent annotation to publish");
            }
        }

        /// <summary>
        /// Instantiates a fresh menu at the event's position, rotation and scale on each open, and
        /// announces it under the comment menu name. If the prefab lacks
        /// AnnotationPdsOptionMenuController, it is destroyed at once. The field holds the most
        /// recently opened menu, which is the one the close event destroys.
        /// </summary>
        void OnPDSOpenAnnotationOptionMenuEvent(PDSOpenAnnotationOptionMenuEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPDSOpenAnnotationOptionMenuEvent] Tool hand : " + inEvent.toolHand + ", optoin hand : " + inEvent.optionMenuOpenHand + ", pos : " + inEvent.position + ", rot : " + inEvent.rotation);

            if (null == VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.pdsAnnotationOptionMenuPrefab)
            {
                Debug.LogError("[AnnotationDevice][OnPDSOpenAnnotationOptionMenuEvent] pdsAnnotationOptionMenuPrefab is null, please assign the prefab");
                return;
            }

            GameObject tempGo = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.pdsAnnotationOptionMenuPrefab);

            if(null != tempGo)
            {
                annotationPdsOptionMenuController = tempGo.GetComponent<AnnotationPdsOptionMenuController>();

                if (null != annotationPdsOptionMenuController)
                {
                    tempGo.transform.position = inEvent.position;
                    tempGo.transform.rotation = inEvent.rotation;
                    tempGo.transform.localScale = inEvent.scale;

                    EventBus.TriggerEvent(new PDSOpenOptionMenuEvent(PDSOpenOptionMenuEvent.CommentOptionMenuName));
                }
                else
                {
                    Debug.LogError("[AnnotationDevice][OnPDSOpenAnnotationOptionMenuEvent] Unable to create annotation option menu");
                    GameObject.Destroy(tempGo);                    
                }
            }
            else
            {
                Debug.LogError("[AnnotationDevice][OnPDSOpenAnnotationOptionMenuEvent] Unable to create annotation option menu game object");
            }

        }

        /// <summary>
        /// Destroys the stored menu and announces the close under the same comment menu name. With
        /// no stored menu, nothing is raised.
        /// </summary>
        void OnPDSCloseAnnotationOptionMenuEvent(PDSCloseAnnotationOptionMenuEvent inEvent)
        {
            if (null != annotationPdsOptionMenuController)
            {
                GameObject.Destroy(annotationPdsOptionMenuController.gameObject);
                annotationPdsOptionMenuController = null;

                EventBus.TriggerEvent(new PDSCloseOptionMenuEvent(PDSOpenOptionMenuEvent.CommentOptionMenuName));
            }
        }

        /// <summary>
        /// Starts from the saved setting. It overrides that with zh_CN when the IP country code is
        /// "cn" in any letter case, or, when there is no country code, when the profile reports a
        /// location in China. Example: saved "fr-FR" with country "CN" gives zh_CN, and saved
        /// "fr-FR" with country "DE" keeps fr_FR. A null country code makes the ?. lookup null,
        /// which fails the first test and passes IsNullOrEmpty.
        /// </summary>
        void SetupDefaultLanguage()
        {
            LanguageCode tempLocalLangCode = LoadLanguageCodeFromSettings();

            if ("cn" == VRMeetingDataManager.instance.IPData.CountryCode?.ToLower())
            {
                Debug.Log("[AnnotationDevice::SetupDefaultLanguage] User is from china, default use CN");
                tempLocalLangCode = LanguageCode.zh_CN;
            }
            else if (String.IsNullOrEmpty(VRMeetingDataManager.instance.IPData.CountryCode))
            {
                if (VRMeetingDataManager.instance.UsersData.Me.Profile.IsLocationChina())
                {
                    Debug.Log("[AnnotationDevice::SetupDefaultLanguage] User is from china, default use CN");
                    tempLocalLangCode = LanguageCode.zh_CN;
                }
            }
            else
            {
                Debug.Log("[AnnotationDevice::SetupDefaultLanguage] Default languageCode : " + tempLocalLangCode);
            }

            userSelectedLang = tempLocalLangCode;
        }


        void OnReleaseCurrentAnnotation(ReleaseCurrentAnnotationEvent inEvent)
        {
            annotationsLayoutHandler.ReleaseCurrentAnnotation(true);
        }

        void OnClearAllLocalAnnotation(ClearAllLocalAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnClearAllLocalAnnotation]");
            annotationsLayoutHandler.CloseAllLocalAnnotationsExcepCurrent();
        }

        void OnClearAllSelfAnnotations(ClearAllSelfAnnotationsEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnClearAllSelfAnnotations]");
            annotationsLayoutHandler.CloseAllSelfAnnotations();
        }

        bool IsLeftCreateAnnotationBtnsPressDown()
        {
            if ((VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, Hand.LEFT) && VRSystem.instance.Input.GetPress(ButtonId.TOUCH_PAD, Hand.LEFT)) ||
                    (VRSystem.instance.Input.GetPress(ButtonId.TRIGGER, Hand.LEFT) && VRSystem.instance.Input.GetPressDown(ButtonId.TOUCH_PAD, Hand.LEFT)))
            {
                return true;
            }

            return false;
        }

        bool IsRightCreateAnnotationBtnsPressDown()
        {
            if ((VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, Hand.RIGHT) && VRSystem.instance.Input.GetPress(ButtonId.TOUCH_PAD, Hand.RIGHT)) ||
                    (VRSystem.instance.Input.GetPress(ButtonId.TRIGGER, Hand.RIGHT) && VRSystem.instance.Input.GetPressDown(ButtonId.TOUCH_PAD, Hand.RIGHT)))
            {
                return true;
            }

            return false;
        }



        bool IsLeftCreateAnnotationBtnsRelease()
        {
            if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT) ||
                    VRSystem.instance.Input.GetPressUp(ButtonId.TOUCH_PAD, Hand.LEFT))
            {
                return true;
            }

            return false;
        }

        bool IsRightCreateAnnotationBtnsRelease()
        {
            if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT) ||
                    VRSystem.instance.Input.GetPressUp(ButtonId.TOUCH_PAD, Hand.RIGHT))
            {
                return true;
            }

            return false;
        }

        void OnPersonalNoteStartRecordingEvent(StartRecordingButtonClickEvent inEvent)
        {
            // The personal note record buttons toggle this flag, and it gates the team note
            // creation handlers.
            isPersonalNoteRecording = true;
            Debug.Log("[AnnotationDevice::OnPersonalNoteStartRecordingEvent] isPersonalNoteRecording : " + isPersonalNoteRecording.ToString());
        }

        void OnPersonalNoteStopRecordingEvent(StopRecordingButtonClickEvent inEvent)
        {
            isPersonalNoteRecording = false;
            Debug.Log("[AnnotationDevice::OnPersonalNoteStopRecordingEvent] isPersonalNoteRecording : " + isPersonalNoteRecording.ToString());
        }

        /// <summary>
        /// Reads preferedLanguage from saved settings and maps locale strings to LanguageCode. Any
        /// missing object on the path, or an empty string, returns en_US early. Unlisted strings
        /// also give en_US: "ko-KR" gives ko_KR while "es-ES" gives en_US. The string switch is
        /// case-sensitive, so "ja-jp" also falls back.
        /// </summary>
        LanguageCode LoadLanguageCodeFromSettings()
        {
            LanguageCode tempRet = LanguageCode.en_US;

            if (null == VRMeetingDataManager.instance.PersonalSavedData ||
                null == VRMeetingDataManager.instance.PersonalSavedData.CurrentData ||
                null == VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting ||
                String.IsNullOrEmpty(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage))
            {
                tempRet = LanguageCode.en_US;
                Debug.Log("[AnnotationsLayoutHandler][LoadLanguageCodeFromSettings] Early return, languageCode : " + tempRet);
                return tempRet;
            }
            
            Debug.Log("[AnnotationsLayoutHandler][LoadLanguageCodeFromSettings] preferedLanguage : " + VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage);
            switch (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage)
            {
                case ("zh-TW"):
                    tempRet = LanguageCode.zh_TW;
                    break;
                case ("zh-CN"):
                    tempRet = LanguageCode.zh_CN;
                    break;
                case ("de-DE"):
                    tempRet = LanguageCode.de_DE;
                    break;
                case ("fr-FR"):
                    tempRet = LanguageCode.fr_FR;
                    break;
                case ("ja-JP"):
                    tempRet = LanguageCode.ja_JP;
                    break;
                case ("ko-KR"):
                    tempRet = LanguageCode.ko_KR;
                    break;
                case ("ru-RU"):
                    tempRet = LanguageCode.ru_RU;
                    break;
                case ("en-US"):
                default:
                    tempRet = LanguageCode.en_US;
                    break;
            }

            Debug.Log("[AnnotationsLayoutHandler][LoadLanguageCodeFromSettings] Load language from settings, languageCode : " + tempRet);
            return tempRet;
        }

        /// <summary>
        /// Shows or hides a remote user's operate indicator for one hand. The first call for a user
        /// instantiates the prefab under this GameObject, resets its local transform, names it
        /// after the user and stores it; later calls reuse it. A stored null entry makes the call
        /// do nothing. A missing prefab or component returns with an error and stores nothing.
        /// </summary>
        void ShowOtherUserOperateAnnotationIndicator(string inUserId, Hand inHand, bool inShow)
        {
            Debug.Log("[AnnotationDevice][ShowOtherUserOperateAnnotationIndicator] user : " + inUserId + ", hand : " + inHand + ", show : " + inShow.ToString());

            if(true == otherUsersOperateAnnoIndicators.ContainsKey(inUserId))
            {
                if(null != otherUsersOperateAnnoIndicators[inUserId])
                {
                    otherUsersOperateAnnoIndicators[inUserId].AssignToUser(inUserId);
                    otherUsersOperateAnnoIndicators[inUserId].Show(inShow, inHand);
                }
            }
            else
            {
                if(null == VRMeetingPrefabManager.instance.IndicatorPrefabsCategory.operateAnnotationIndicatorPrefab)
                {
                    Debug.LogError("[AnnotationDevice][ShowOtherUserOperateAnnotationIndicator] prefab is null, please assing it");
                    return;
                }

                GameObject tempIndicatorGo = GameObject.Instantiate(VRMeetingPrefabManager.instance.IndicatorPrefabsCategory.operateAnnotationIndicatorPrefab, this.gameObject.transform);

                if(null == tempIndicatorGo)
                {
                    Debug.LogError("[AnnotationDevice][ShowOtherUserOperateAnnotationIndicator] The tempIndicatorGo is null, cannot instantiate indicator");
                    return;
                }

                AnnotationOperateIndicatorPair tempIndicator = tempIndicatorGo.GetComponent<AnnotationOperateIndicatorPair>();

                if(null == tempIndicator)
                {
                    Debug.LogError("[AnnotationDevice][ShowOtherUserOperateAnnotationIndicator] The tempIndicator is null, cannot instantiate indicator");
                    return;
                }

                tempIndicator.transform.localPosition = Vector3.zero;
                tempIndicator.transform.localRotation = Quaternion.identity;
                tempIndicator.transform.localScale = Vector3.one;

                tempIndicator.gameObject.name = "AnnotationOperateIndicator_" + inUserId;
                otherUsersOperateAnnoIndicators.Add(inUserId, tempIndicator);

                tempIndicator.AssignToUser(inUserId);
                tempIndicator.Show(inShow, inHand);
            }
        }

        /// <summary>
        /// Updates the drawing pen flag for one hand and recomputes grab permission for all notes
        /// on that hand. A hand other than left or right only logs an error.
        /// </summary>
        void OnPDSDraw3DDeviceEnableEvent(PDSDraw3DDeviceEnableEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPDSDraw3DDeviceEnableEvent] hand : " + inEvent.hand + ", enable : " + inEvent.isEnable.ToString());

            if(Hand.RIGHT == inEvent.hand)
            {
                isDrawingPenToolOnRightHand = inEvent.isEnable;

                bool isAllowGrabRight = !IsOtherToolOnRightHand();
                annotationsLayoutHandler.SetAllAnnotationAllowGrab(inEvent.hand, isAllowGrabRight);
            }
            else if (Hand.LEFT == inEvent.hand)
            {
                isDrawingPenToolOnLeftHand = inEvent.isEnable;

                bool isAllowGrabLeft = !IsOtherToolOnLeftHand();
                annotationsLayoutHandler.SetAllAnnotationAllowGrab(inEvent.hand, isAllowGrabLeft);
            }
            else
            {
                Debug.LogError("[AnnotationDevice][OnPDSDraw3DDeviceEnableEvent] Unknown hand : " + inEvent.hand);
            }
        }

        /// <summary>
        /// Marks a laser pen on the target hand and recomputes grabbing there. The flag is cleared
        /// only by the destroy event.
        /// </summary>
        void OnCreateSelfLaserPenEvent(CreateSelfLaserPenEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnCreateSelfLaserPenEvent] hand : " + inEvent.targetHand);

            if (Hand.RIGHT == inEvent.targetHand)
            {
                isLaserPenToolOnRightHand = true;

                bool isAllowGrabRight = !IsOtherToolOnRightHand();
                annotationsLayoutHandler.SetAllAnnotationAllowGrab(inEvent.targetHand, isAllowGrabRight);
            }
            else if (Hand.LEFT == inEvent.targetHand)
            {
                isLaserPenToolOnLeftHand = true;

                bool isAllowGrabLeft = !IsOtherToolOnLeftHand();
                annotationsLayoutHandler.SetAllAnnotationAllowGrab(inEvent.targetHand, isAllowGrabLeft);
            }
            else
            {
                Debug.LogError("[AnnotationDevice][OnCreateSelfLaserPenEvent] Unknown hand : " + inEvent.targetHand);
            }
        }

        /// <summary>
        /// Clears the laser flag on both hands, then recomputes each hand from its remaining tools.
        /// Example: with the emoji tool still on the right hand, right-hand grabbing stays blocked,
        /// while the left hand becomes grabbable if it holds nothing else.
        /// </summary>
        void OnDestroySelfLaserPenEvent(DestroySelfLaserPenEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnDestroySelfLaserPenEvent]");

            isLaserPenToolOnRightHand = false;
            isLaserPenToolOnLeftHand = false;

            bool isAllowGrabRight = !IsOtherToolOnRightHand();
            annotationsLayoutHandler.SetAllAnnotationAllowGrab(Hand.RIGHT, isAllowGrabRight);

            bool isAllowGrabLeft = !IsOtherToolOnLeftHand();
            annotationsLayoutHandler.SetAllAnnotationAllowGrab(Hand.LEFT, isAllowGrabLeft);
        }

        /// <summary>
        /// Same pattern as the drawing pen handler, for the emoji tool. The flag takes the event's
        /// enable value.
        /// </summary>
        void OnEnableSelfEmojiEvent(EnableSelfEmojiEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnEnableSelfEmojiEvent] hand : " + inEvent.handId + ", enable :" + inEvent.enable);

            if(Hand.RIGHT == inEvent.handId)
            {
                isEmojiToolOnRightHand = inEvent.enable;

                bool isAllowGrabRight = !IsOtherToolOnRightHand();
                annotationsLayoutHandler.SetAllAnnotationAllowGrab(inEvent.handId, isAllowGrabRight);
            }
            else if(Hand.LEFT == inEvent.handId)
            {
                isEmojiToolOnLeftHand = inEvent.enable;

                bool isAllowGrabLeft = !IsOtherToolOnLeftHand();
                annotationsLayoutHandler.SetAllAnnotationAllowGrab(inEvent.handId, isAllowGrabLeft);
            }
            else
            {
                Debug.LogError("[AnnotationDevice][OnEnableSelfEmojiEvent] Unknown hand : " + inEvent.handId);
            }
        }

        /// <summary>
        /// True when the drawing pen, laser pen or emoji flag is set for the right hand. Callers
        /// invert it to get grab permission.
        /// </summary>
        bool IsOtherToolOnRightHand()
        {
            bool tempToolOnRightHand = isDrawingPenToolOnRightHand || isLaserPenToolOnRightHand || isEmojiToolOnRightHand;
            Debug.Log("[AnnotationDevice][IsOtherToolOnRightHand] tempToolOnRightHand : " + tempToolOnRightHand.ToString());
            return tempToolOnRightHand;
        }

        bool IsOtherToolOnLeftHand()
        {
            bool tempToolOnLeftHand = isDrawingPenToolOnLeftHand || isLaserPenToolOnLeftHand || isEmojiToolOnLeftHand;
            Debug.Log("[AnnotationDevice][IsOtherToolOnLeftHand] tempToolOnLeftHand : " + tempToolOnLeftHand.ToString());
            return tempToolOnLeftHand;
        }

        /// <summary>
        /// The tool is created with new, so it is destroyed explicitly here if it still exists.
        /// </summary>
        private void OnDestroy()
        {
            if (null != microphoneGo)
            {
                GameObject.Destroy(microphoneGo);
                microphoneGo = null;
            }

            if (null != annotationPdsTool)
            {
                Debug.Log("[AnnotationDevice][OnDestroy] Try to destroy tool");
                annotationPdsTool.Destroy();
                annotationPdsTool = null;
            }
        }

        void OnKeyboardStartRecordingEvent(KeyboardStartRecordingEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnKeyboardStartRecordingEvent][Enter]");
            // Only OnPDSShowOrCreateAnnotationEvent reads this flag.
            isKeyboardRecording = true;
            Debug.Log("[AnnotationDevice][OnKeyboardStartRecordingEvent][Leave]");
        }

        void OnKeyboardStopRecordingEvent(KeyboardStopRecordingEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnKeyboardStopRecordingEvent][Enter]");
            isKeyboardRecording = false;
            Debug.Log("[AnnotationDevice][OnKeyboardStopRecordingEvent][Leave]");
        }

        /// <summary>
        /// Reacts only to the sticky note language item. The new value's string is parsed by
        /// Enum.TryParse against the LanguageCode member names, such as "ja_JP". A hyphenated form
        /// like "ja-JP" fails to parse, is logged, and leaves the current language in place.
        /// </summary>
        void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (SettingsItemId.StickyNoteLanguage == inEvent.settingItemId)
            {
                string tempLanguageStr = inEvent.newSettingValue.ToString();
                Debug.Log("[AnnotationDevice][OnPDSSettingsChangedEvent] Settings changed the VoT language, data : " + tempLanguageStr);

                LanguageCode tempLanguageCode = LanguageCode.en_US;
                if (Enum.TryParse(tempLanguageStr, out tempLanguageCode))
                {
                    userSelectedLang = tempLanguageCode;
                    Debug.Log("[AnnotationDevice][OnPDSSettingsChangedEvent] Settings changed the VoT language : " + userSelectedLang.ToString());
                }
                else
                {
                    Debug.LogError("[AnnotationDevice][OnPDSSettingsChangedEvent] Unknown language string : " + tempLanguageStr);
                }
            }
        }

        /// <summary>
        /// While another user uploads the note as a text file, the note is locked locally. The lock
        /// icon turns on, the close button turns off, drag and scale are disabled, blockers are
        /// shown and operation buttons are turned off.
        /// </summary>
        void OnReceiveOtherUserStartUploadAsTxtFile(VRMeetingMultiplayerStartUploadAnnotationAsTxtFileEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartUploadAsTxtFile] guid : " + inEvent.annoGuid);

            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.annoGuid);

            if(null == tempNote)
            {
                Debug.LogError("[AnnotationDevice][OnReceiveOtherUserStartUploadAsTxtFile] unable to find the annotation, GUID : " + inEvent.annoGuid);
                return;
            }

            tempNote.MenuView.ShowLockIconGo(true);
            tempNote.MenuView.ShowCloseBtn(false);

            tempNote.SetEnableDragAndScale(false);
            tempNote.MenuView.ShowBlackBlockers(true);
            tempNote.MenuView.SetOperationBtnsActivate(false);
        }

        /// <summary>
        /// Turns the lock icon and blockers off and re-enables drag, scale and the operation
        /// buttons.
        /// </summary>
        void OnReceiveOtherUserEndUploadAsTxtFile(VRMeetingMultiplayerEndUploadAnnotationAsTxtFileEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserEndUploadAsTxtFile] guid : " + inEvent.annoGuid);

            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.annoGuid);

            if (null == tempNote)
            {
                Debug.LogError("[AnnotationDevice][OnReceiveOtherUserEndUploadAsTxtFile] unable to find the annotation, GUID : " + inEvent.annoGuid);
                return;
            }

            tempNote.MenuView.ShowLockIconGo(false);
            tempNote.SetEnableDragAndScale(true);
            tempNote.MenuView.ShowBlackBlockers(false);
            tempNote.MenuView.SetOperationBtnsActivate(true);
        }

        /// <summary>
        /// Grants the remote edit only if CheckOtherUserCanDoEditing allows it. The note is then
        /// locked as during an upload, and any local edit, drag or scale is cancelled. A local edit
        /// in progress is closed without sending its content to the server, and its keyboard is
        /// closed. When the check fails, only the remote flag is cleared.
        /// </summary>
        void OnReceiveOtherUserStartEditingAnnotation(VRMeetingMultiplayerStartEditingAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartEditingAnnotation] note GUID : " + inEvent.annoGuid + ", start editing by other, time stamp : " + inEvent.timeStamp);

            PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.annoGuid);

            if (null == tempNote)
            {
                Debug.LogError("[AnnotationDevice][OnReceiveOtherUserStartEditingAnnotation] Unable to find note guid : " + inEvent.annoGuid);
                return;
            }

            if(true == CheckOtherUserCanDoEditing(tempNote, inEvent.timeStamp))
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartEditingAnnotation] CheckOtherUserCanDoAction true");

                tempNote.IsEditingByOther = true;
                tempNote.MenuView.ShowLockIconGo(true);
                tempNote.MenuView.ShowCloseBtn(false);
                tempNote.SetEnableDragAndScale(false);
                tempNote.MenuView.ShowBlackBlockers(true);
                tempNote.MenuView.SetOperationBtnsActivate(false);

                if (true == tempNote.IsEditingBySelf)
                {
                    tempNote.IsEditingBySelf = false;
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartEditingAnnotation] Other user edit annotation before self, cancel self editing");

                    if (null != annotationEditorUiController)
                    {
                        annotationEditorUiController.CloseWithoutUpdateContentToServer();
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(annotationEditorUiController.gameObject.GetInstanceID());
                    }
                }
                if (true == tempNote.IsDraggingBySelf)
                {
                    tempNote.IsDraggingBySelf = false;
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartEditingAnnotation] Other user edit annotation before self drag, cancel dragging");
                    tempNote.ForceCancelDrag();
                }
                if (true == tempNote.IsScalingBySelf)
                {
                    tempNote.IsScalingBySelf = false;
                    Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartEditingAnnotation] Other user edit annotation before self scale, cancel scaling");
                    tempNote.ForceCancelScale();
                }
            }
            else
            {
                Debug.Log("[AnnotationDevice][OnReceiveOtherUserStartEditingAnnotation] CheckOtherUserCanDoAction false");
                tempNote.IsEditingByOther = false;
            }
        }

        /// <summary>
        /// Unlocks only after a full refetch completes, so the note shows the other user's saved
        /// content before it can be used again. Without session room data no fetch is sent and the
        /// callback is dropped, so the note stays locked. After a fetch error, the callback waits
        /// for the next successful fetch.
        /// </summary>
        void OnReceiveOtherUserEndEditingAnnotation(VRMeetingMultiplayerEndEditingAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnReceiveOtherUserEndEditingAnnotation] note GUID : " + inEvent.annoGuid + ", end editing by other, time stamp : " + inEvent.timeStamp);

            PDSNewAnnotationMenuController tempNoteController = annotationsLayoutHandler.GetAnnotationControllerByGuid(inEvent.annoGuid);

            if (null == tempNoteController)
            {
                Debug.LogError("[AnnotationDevice][OnReceiveOtherUserStartEditingAnnotation] Unable to find note guid : " + inEvent.annoGuid);
                return;
            }

            GetAnnotationDataFromServer(() =>
            {
                if(null != tempNoteController)
                {
                    tempNoteController.IsEditingByOther = false;
                    tempNoteController.MenuView.ShowLockIconGo(false);
                    tempNoteController.SetEnableDragAndScale(true);
                    tempNoteController.MenuView.ShowBlackBlockers(false);
                    tempNoteController.MenuView.SetOperationBtnsActivate(true);
                }
            });
        }

        /// <summary>
        /// Checked in order. A note being dragged or scaled by another user cannot be edited.
        /// Otherwise a local edit, drag or scale with a positive start stamp strictly earlier than
        /// the remote stamp wins. Example: a local drag at 900 against a remote edit at 1000
        /// returns false. A local 1000 against a remote 1000 returns true, since ties go to the
        /// remote user. A local stamp of 0 is ignored.
        /// </summary>
        bool CheckOtherUserCanDoEditing(PDSNewAnnotationMenuController inAnnoController, long inActionTimeStamp)
        {
            if(true == inAnnoController.IsDraggingByOther || true == inAnnoController.IsScalingByOther)
            {
                Debug.Log("[AnnotationDevice][CheckOtherUserCanDoEditing] This annotation is under dragging or scaling by other user, cannot do editing");
                return false;
            }

            if (true == inAnnoController.IsEditingBySelf && 0 < inAnnoController.StartEditingBySelfTimeStamp && inAnnoController.StartEditingBySelfTimeStamp < inActionTimeStamp)
            {
                Debug.Log("[AnnotationDevice][CheckOtherUserCanDoEditing] self user edit earlier before other user do action");
                return false;
            }

            if (true == inAnnoController.IsDraggingBySelf && 0 < inAnnoController.StartDragBySelfTimeStamp && inAnnoController.StartDragBySelfTimeStamp < inActionTimeStamp)
            {
                Debug.Log("[AnnotationDevice][CheckOtherUserCanDoEditing] self user drag earlier before other user do action");
                return false;
            }

            if(true == inAnnoController.IsScalingBySelf && 0 < inAnnoController.StartScaleBySelfTimeStamp && inAnnoController.StartScaleBySelfTimeStamp < inActionTimeStamp)
            {
                Debug.Log("[AnnotationDevice][CheckOtherUserCanDoEditing] self user scale earlier before other user do action");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects null events. Under the host lock it closes any open editor without saving
        /// instead of opening one. Otherwise it closes any open editor without saving and
        /// instantiates a new one at the scene root. The new editor is bound to the note, placed in
        /// front of the headset, and then shows the keyboard filled with the note's content, in
        /// that order.
        /// </summary>
        void OnPDSOpenAnnotationEditorEvent(PDSOpenAnnotationEditorEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPDSOpenAnnotationEditorEvent][Enter]");
            
            if(null == inEvent || null == inEvent.annotation)
            {
                Debug.LogError("[AnnotationDevice][OnPDSOpenAnnotationEditorEvent] event or target annotation is null");
                return;
            }

            if(true == isHostControlLockAnnotation)
            {
                Debug.LogError("[AnnotationDevice][OnPDSOpenAnnotationEditorEvent] isHostControlLockAnnotation : " + isHostControlLockAnnotation);

                if (null != annotationEditorUiController)
                {
                    Debug.Log("[AnnotationDevice][OnPDSOpenAnnotationEditorEvent] The editor UI is opening now, close it first");
                    annotationEditorUiController.CloseWithoutUpdateContentToServer();
                    annotationEditorUiController = null;
                }

                return;
            }

            if(null != annotationEditorUiController)
            {
                Debug.Log("[AnnotationDevice][OnPDSOpenAnnotationEditorEvent] The editor UI is opening now, close it first");
                annotationEditorUiController.CloseWithoutUpdateContentToServer();
                annotationEditorUiController = null;
            }

            if (null == annotationEditorUiController)
            {
                Debug.Log("[AnnotationDevice][OnPDSOpenAnnotationEditorEvent] Try to create the editor UI");
                GameObject tempGo = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.pdsNewAnnotationEditorUiPrefab, null);

                if (null != tempGo)
                {
                    annotationEditorUiController = tempGo.GetComponent<PDSNewAnnotationEditorUiController>();

                    if (null != annotationEditorUiController)
                    {
                        annotationEditorUiController.SetParentAnnotation(inEvent.annotation);
                        annotationEditorUiController.ShowInFrontOfHmd();
                        annotationEditorUiController.ShowKeyboard();
                        annotationEditorUiController.SetParentAnnoContentToKeyboard();
                    }
                }
            }
        }

        void OnPDSCloseAnnotationEditorEvent(PDSCloseAnnotationEditorEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPDSCloseAnnotationEditorEvent][Enter]");

            if (null == annotationEditorUiController)
            {
                return;
            }

            // DestroyImmediate removes the editor object at once, before the field is cleared and
            // before later code in the same frame can find it.
            GameObject.DestroyImmediate(annotationEditorUiController.gameObject);
            annotationEditorUiController = null;

            Debug.Log("[AnnotationDevice][OnPDSCloseAnnotationEditorEvent][Leave]");
        }

        /// <summary>
        /// Asks the web service for the current room's notes, using the file room's id and token.
        /// Without session or file room data nothing is sent and inCb is dropped. Each call builds
        /// a new helper. Replies arrive in OnGetAnnotationStateResult or
        /// OnGetAnnotationStateResultError.
        /// </summary>
        public void GetAnnotationDataFromServer(CallbackDefs.VoidDelegate inCb = null)
        {
            if (VRMeetingDataManager.instance.SessionData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                Debug.Log("[AnnotationDevice][GetAnnotationDataFromServer]");
                getAnnotationDataExtraCb += inCb;

                VrMeetingWebServiceHelperForAnnotation tempWebRequestHelper = new VrMeetingWebServiceHelperForAnnotation();

                RetrieveContentRoomData requestData = new RetrieveContentRoomData();
                requestData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                requestData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                tempWebRequestHelper.GetAnnotationDataRequest(
                    requestData,
                    OnGetAnnotationStateResult, 
                    OnGetAnnotationStateResultError);
            }
        }

        /// <summary>
        /// Raises InformCreateAnnotationsEvent, which this component handles to rebuild notes. It
        /// schedules an offline-editor sweep one second later, then runs and clears the queued
        /// callbacks, so those callbacks run after the event has been raised.
        /// </summary>
        void OnGetAnnotationStateResult(AnnotationsData inData)
        {
            Debug.Log("[AnnotationDevice][OnGetAnnotationStateResult]");

            EventBus.TriggerEvent(new InformCreateAnnotationsEvent(inData));

            StartToSearchOfflineEditorAndForceCancelEditing(1.0f);

            if (null != getAnnotationDataExtraCb)
            {
                getAnnotationDataExtraCb();
                getAnnotationDataExtraCb = null;
            }
        }

        void OnGetAnnotationStateResultError(string inData)
        {
            // Errors are only logged. Queued callbacks are neither run nor cleared, so they wait
            // for the next successful fetch.
            Debug.LogError("[AnnotationDevice][OnGetAnnotationStateResultError] ret: " + inData);
        }

        void OnAnnotationDisplayerQueryLockStateEvent(AnnotationDisplayerQueryLockStateEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnAnnotationDisplayerQueryLockStateEvent]");
            // Answers with the current host lock flag.
            EventBus.TriggerEvent(new AnnotationDeviceReturnLockStateEvent(isHostControlLockAnnotation));
        }

        #region SDKs Exposed Functions

        /// <summary>
        /// Creates a note with an empty filename at the event's position and Euler rotation, owned
        /// by the local profile name. It fills the note with the event's content and publishes it,
        /// then returns the note GameObject's instance id through an event. With no layout handler,
        /// nothing is created.
        /// </summary>
        void OnViverseCreateArSampleAnnotationEvent(ViverseCreateArSampleAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnViverseCreateArSampleAnnotationEvent][Enter]");

            if (null == annotationsLayoutHandler)
            {
                Debug.LogError("[AnnotationDevice][OnViverseCreateArSampleAnnotationEvent][Leave] annotationsLayoutHandler is null");
                return;
            }

            PDSNewAnnotationMenuController tempAnnoController = annotationsLayoutHandler.CreateAnnotationByTextFile(
                "",
                VRMeetingDataManager.instance.UsersData.Me.Profile.Name,
                inEvent.position,
                inEvent.euler);

            if (null != tempAnnoController)
            {
                tempAnnoController.GenerateDataThenPublish(inEvent.content);
                EventBus.TriggerEvent(new ViverseInformArSampleAnnotationGoIdEvent(tempAnnoController.gameObject.GetInstanceID()));
            }
            else
            {
                Debug.LogError("[AnnotationDevice][OnViverseCreateArSampleAnnotationEvent] tempAnnoController is null, failed to create annotation");
            }

            Debug.Log("[AnnotationDevice][OnViverseCreateArSampleAnnotationEvent][Leave]");
        }

        #endregion SDKs Exposed Functions

        #region Offline Handler : user don't leave from annotation before offline

        void OnOtherPlayerLeftRoomEvent(OtherPlayerLeftRoomEvent inEvent)
        {
            // Each client waits a random 5 to 8 seconds before sweeping for notes whose editor
            // went offline. The leaving user's id is only logged.
            Debug.Log("[AnnotationDevice][OnOtherPlayerLeftRoom] Someone left the room, user :" + inEvent.user.Profile.Id + ", help to force cancel editing annotation of this user");
            float tempDelay = UnityEngine.Random.Range(5f, 8f);
            StartToSearchOfflineEditorAndForceCancelEditing(tempDelay);
        }

        /// <summary>
        /// Restarts the sweep. Any pending sweep is stopped first, so only the latest request runs.
        /// Example: a fetch reply schedules a sweep in 1 second, and a player leaving half a second
        /// later replaces it with one due 5 to 8 seconds after that.
        /// </summary>
        void StartToSearchOfflineEditorAndForceCancelEditing(float inDelay = 10f)
        {
            Debug.Log("[AnnotationDevice][StartToSearchOfflineEditorAndForceCancelEditing][Enter]");

            if (null != searchOfflineEditorCoroutine)
            {
                StopCoroutine(searchOfflineEditorCoroutine);
            }

            searchOfflineEditorCoroutine = StartCoroutine(SearchOfflineEditorAndForceCancelEditing(inDelay));

            Debug.Log("[AnnotationDevice][StartToSearchOfflineEditorAndForceCancelEditing][Leave]");
        }

        /// <summary>
        /// Handle of the pending sweep. It is used only to stop that sweep when a new one starts.
        /// </summary>
        Coroutine searchOfflineEditorCoroutine = null;

        /// <summary>
        /// Waits inDelay seconds of unscaled time, so changes to Time.timeScale do not stretch the
        /// wait. It then asks the layout handler for notes whose editor is offline and sends one
        /// clear-editor request per frame. Success and failure are handled the same way: the note
        /// is looked up again by GUID and unlocked locally, and an end-editing message with stamp 0
        /// is broadcast.
        /// </summary>
        IEnumerator SearchOfflineEditorAndForceCancelEditing(float inDelay)
        {
            Debug.Log("[AnnotationDevice][SearchOfflineEditor][Enter]");
            float tempTimer = 0;
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }

            PDSNewAnnotationMenuController[] tempOfflineEditorAnnos = annotationsLayoutHandler.GetAnnotationsWhichEditorOffline();

            if(null != tempOfflineEditorAnnos)
            {
                if(0 < tempOfflineEditorAnnos.Length)
                {
                    for(int i=0; i<tempOfflineEditorAnnos.Length; ++i)
                    {
                        SetAnnotationEditingUserIdInputData tempClearEditorData = new SetAnnotationEditingUserIdInputData();
                        tempClearEditorData.belongRoomToken = tempOfflineEditorAnnos[i].DataModel.GetData().belongRoomToken;
                        tempClearEditorData.guid = tempOfflineEditorAnnos[i].GetGuid();
                        // The clear request sends an empty string as the editing user id.
                        tempClearEditorData.editingUserId = "";

                        Debug.Log("[AnnotationDevice][SearchOfflineEditor] Try to clear editor information of annotation : " + tempClearEditorData.guid + 
                            ", original editor : " + tempOfflineEditorAnnos[i].DataModel.GetData().editingUserId);
                        
                        // The GUID is copied into a loop-local string, so each callback looks up
                        // its own note when its reply arrives.
                        string tempEditorOfflineAnnoGuid = tempClearEditorData.guid;
                        
                        VrMeetingWebServiceHelperForAnnotation tempWebRequestAnnoHelper = new VrMeetingWebServiceHelperForAnnotation();
                        tempWebRequestAnnoHelper.ForceClearAnnotationEditingUserRequest(
                            tempClearEditorData,
                            (SingleAnnotationData inData) => {
                                
                                PDSNewAnnotationMenuController tempOfflineEditingAnno = annotationsLayoutHandler.GetAnnotationControllerByGuid(tempEditorOfflineAnnoGuid);

                                if (null != tempOfflineEditingAnno)
                                {
                                    tempOfflineEditingAnno.IsEditingByOther = false;
                                    tempOfflineEditingAnno.MenuView.ShowLockIconGo(false);
                                    tempOfflineEditingAnno.SetEnableDragAndScale(true);
                                    tempOfflineEditingAnno.MenuView.ShowBlackBlockers(false);
                                    tempOfflineEditingAnno.MenuView.SetOperationBtnsActivate(true);
                                }
                                else
                                {
                                    Debug.LogError("[AnnotationDevice][SearchOfflineEditor] Unable to find the target annotation");
                                }

                                // Skipped when the GUID is empty, since the message is keyed by
                                // it.
                                if (false == String.IsNullOrEmpty(tempEditorOfflineAnnoGuid))
                                {
                                    VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(tempEditorOfflineAnnoGuid, 0);
                                }
                            },
                            (string inErr) =>
                            {
                                Debug.LogError("[AnnotationDevice][SearchOfflineEditor] inErr : " + inErr);

                                PDSNewAnnotationMenuController tempOfflineEditingAnno = annotationsLayoutHandler.GetAnnotationControllerByGuid(tempEditorOfflineAnnoGuid);

                                if (null != tempOfflineEditingAnno)
                                {
                                    tempOfflineEditingAnno.IsEditingByOther = false;
                                    tempOfflineEditingAnno.MenuView.ShowLockIconGo(false);
                                    tempOfflineEditingAnno.SetEnableDragAndScale(true);
                                    tempOfflineEditingAnno.MenuView.ShowBlackBlockers(false);
                                    tempOfflineEditingAnno.MenuView.SetOperationBtnsActivate(true);
                                }
                                else
                                {
                                    Debug.LogError("[AnnotationDevice][SearchOfflineEditor] Unable to find the target annotation");
                                }

                                if (false == String.IsNullOrEmpty(tempEditorOfflineAnnoGuid))
                                {
                                    VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(tempEditorOfflineAnnoGuid, 0);
                                }
                            }
                            );
                        yield return null;
                    }
                }
            }


            Debug.Log("[AnnotationDevice][SearchOfflineEditor][Leave]");
        }

        /// <summary>
        /// When the local user leaves, an open editor is closed without saving. If the user was
        /// editing, other users are told the edit ended.
        /// </summary>
        void OnPlayerLeftRoomEvent(PlayerLeftRoomEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPlayerLeftRoomEvent][Enter] self client leave the room, if editing any annotation, cancel editing.");

            if (null != annotationEditorUiController)
            {
                Debug.Log("[AnnotationDevice][OnPlayerLeftRoomEvent] Editing UI existed, close it and close keyboard");
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(annotationEditorUiController.gameObject.GetInstanceID());

                if (null != annotationEditorUiController.ParentAnnotation && true == annotationEditorUiController.ParentAnnotation.IsEditingBySelf)
                {
                    Debug.Log("[AnnotationDevice][OnPlayerLeftRoomEvent] Send message to other user for end editing annotation");
                    VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(annotationEditorUiController.ParentAnnotation.DataModel.GetData().guid, 0);
                }
                annotationEditorUiController.CloseWithoutUpdateContentToServer();
            }

            Debug.Log("[AnnotationDevice][OnPlayerLeftRoomEvent][Leave]");
        }

        /// <summary>
        /// Only in the user's own personal office. It runs the same teardown as the host lock:
        /// close the editor, hide notes, discard the unpublished note, cancel drag and scale. It
        /// then destroys all notes. The success event reloads them through
        /// GetAnnotationDataFromServer.
        /// </summary>
        void OnWebRequestEncounterErrorEvent(WebRequestEncounterErrorEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnWebRequestEncounterErrorEvent][Enter]");

            if (true == IsInSelfPersonalOffice())
            {

                if (null != annotationEditorUiController)
                {
                    Debug.Log("[AnnotationDevice][OnWebRequestEncounterErrorEvent] Editing UI existed, close it and close keyboard");
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(annotationEditorUiController.gameObject.GetInstanceID());

                    if (null != annotationEditorUiController.ParentAnnotation && true == annotationEditorUiController.ParentAnnotation.IsEditingBySelf)
                    {
                        Debug.Log("[AnnotationDevice][OnWebRequestEncounterErrorEvent] Send message to other user for end editing annotation");
                        VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(annotationEditorUiController.ParentAnnotation.DataModel.GetData().guid, 0);
                    }
                    annotationEditorUiController.CloseWithoutUpdateContentToServer();
                }

                annotationsLayoutHandler.SetAllAnnotationsVisible(false);

                PDSNewAnnotationMenuController tempNote = annotationsLayoutHandler.GetNonPublishedAnnotation();

                if (null != tempNote)
                {
                    tempNote.ForceStopRecording();
                    tempNote.CloseWithoutInformServer();
                }
                else
                {
                    Debug.Log("[AnnotationDevice][OnHostControlBeRequestedToLockTeamNoteEvent] There's no non-published annotation");
                }

                annotationsLayoutHandler.CancelAllDragAndScale();

                if (null != annotationsLayoutHandler)
                {
                    annotationsLayoutHandler.ForceDestroyAllAnnotations();
                }
            }

            Debug.Log("[AnnotationDevice][OnWebRequestEncounterErrorEvent][Leave]");
        }

        void OnWebRequestCheckWebRequestSuccessEvent(WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnWebRequestCheckWebRequestSuccessEvent][Enter]");

            if (true == IsInSelfPersonalOffice())
            {
                GetAnnotationDataFromServer();
            }

            Debug.Log("[AnnotationDevice][OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }

        /// <summary>
        /// True only when all of these hold: session and file room data exist, the room is a
        /// personal office, its custom scene equals the join manager's personal office scene, and
        /// SocialManager reports the room creator as the signed-in account.
        /// </summary>
        bool IsInSelfPersonalOffice()
        {
            return (null != VRMeetingDataManager.instance.SessionData &&
                        null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData &&
                        VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice == true &&
                        ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
                        SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator) == true);
        }

        /// <summary>
        /// Returns the count of the user's published notes, or 0 when there is no layout handler.
        /// </summary>
        void OnPDSQueryPublishedSelfAnnotationNumEvent(PDSQueryPublishedSelfAnnotationNumEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnPDSQueryPublishedSelfAnnotationNumEvent][Enter]");

            int tempNum = 0;
            if(null != annotationsLayoutHandler)
            {
                tempNum = annotationsLayoutHandler.GetSelfPublishedAnnotationNum();
            }

            EventBus.TriggerEvent(new PDSReturnPublishedSelfAnnotationNumEvent(tempNum));
            Debug.Log("[AnnotationDevice][OnPDSQueryPublishedSelfAnnotationNumEvent][Leave] tempNum : " + tempNum.ToString());
        }

        #endregion Offline Handler

        /// <summary>
        /// Builds one info entry per note for the placed objects list and returns them all in one
        /// event. Each entry is named "Sticky Note: " plus the start of the content. Ownership
        /// compares the note's owner id with the local profile id. With no layout handler, no reply
        /// is raised.
        /// </summary>
        void OnRetrievePlacedAnnotationInfosEvent(RetrieveAnnotationPlacedInfosEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnRetrievePlacedAnnotationControllers]");
            if (annotationsLayoutHandler == null)
                return;

            List<PDSNewAnnotationMenuController> annotationControllers = annotationsLayoutHandler.GetAllAnnotationControllers();

            var allAnnotationInfos = new List<PlacedObjectInfo>();

            annotationControllers.ForEach(x =>
            {
                var data = x.DataModel.GetData();
                var createTime = data.createTime;
                // A missing create time shows as "NA". Otherwise the stamp is converted to local
                // time and formatted with a 12-hour clock and an AM/PM designator.
                var createTimeString = (createTime == null) ? "NA" :
                        TimeUtility.GetDateTimeFromTimeStamp(createTime.Value).ToLocalTime().ToString("yyyy/MM/dd hh:mm tt");
                var isOwner = (data.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                var typeString = "Sticky Note";
                // Takes at most four characters and always appends an ellipsis, even to short
                // content. "Hello" becomes "Hell…" and "Hi" becomes "Hi…".
                var content = data.content.Substring(0, Mathf.Min(data.content.Length, 4)) + "…";

                var itemNameString = string.Join(": ", new string[] { typeString, content });

                var annoInfo = new AnnotationPlacedInfo(
                    itemNameString,
                    data.ownerId,
                    data.ownerName,
                    createTimeString,
                    isOwner,
                    data.guid,
                    -1,
                    0
                    );

                allAnnotationInfos.Add(annoInfo);
            });

            EventBus.TriggerEvent(new ReturnAnnotationPlacedInfosEvent(allAnnotationInfos));
        }

        /// <summary>
        /// Closes the note with the given GUID through the layout handler. It does nothing when
        /// there is no handler.
        /// </summary>
        void OnRemovePlacedAnnotationEvent(RemovePlacedAnnotationEvent e)
        {
            Debug.Log("[AnnotationDevice][OnRemovePlacedAnnotation]");
            if (annotationsLayoutHandler == null)
                return;

            annotationsLayoutHandler.CloseAnnotationByGuid(e.guid);
        }

        /// <summary>
        /// Counts all note controllers, reporting 0 when the handler or its list is missing.
        /// </summary>
        void OnTelemetryRetrieveAnnotationNumberEvent(TelemetryRetrieveAnnotationNumberEvent theEvent)
        {
            Debug.Log("[AnnotationDevice][OnTelemetryRetrieveAnnotationNumberEvent]");
            int tempAnnotationNum = 0;
            if (annotationsLayoutHandler != null)
            {
                List<PDSNewAnnotationMenuController> tempAnnoControllers = annotationsLayoutHandler.GetAllAnnotationControllers();

                if (null != tempAnnoControllers)
                {
                    tempAnnotationNum = tempAnnoControllers.Count;
                }
            }

            EventBus.TriggerEvent(new TelemetryReturnAnnotationNumberEvent(tempAnnotationNum));
        }

        /// <summary>
        /// A reload request from another user triggers a full refetch, including its offline-editor
        /// sweep.
        /// </summary>
        void OnVRMeetingMultiplayerRequestReloadAnnotationEvent(VRMeetingMultiplayerRequestReloadAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationDevice][OnVRMeetingMultiplayerRequestReloadAnnotationEvent]");

            GetAnnotationDataFromServer();
        }
    }
}
