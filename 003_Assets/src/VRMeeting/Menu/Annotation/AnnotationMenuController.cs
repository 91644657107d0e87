/*
 * Drives one floating voice-annotation note in a shared meeting: it wires the note's drag and
 * scale helpers to callbacks, turns speech-to-text notifications into note content and status, and
 * keeps the stored record, the web service and the other participants in step. The start of a drag
 * or scale is announced to peers with a UTC millisecond timestamp. While the local user holds the
 * note, Update streams position or corner values every quarter second, and the end of a gesture
 * saves the transform to the server before the final values are announced. A note without a GUID
 * is still being recorded; on release the code waits for a terminal recognition status, then
 * publishes the note once, or closes it if it has no content. Closing with a GUID deletes the
 * server record first and only then raises the local close event; the isDestroyed and isDisabled
 * flags let late callbacks return without touching a dead object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using CommonComponent.Popup;
using VRMeeting.Events;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using VRPrototype.VoiceRecognition;
using VRPrototype.VoiceRecognition.Definitions;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using SpeechToTextService = VRPrototype.VoiceRecognition.SpeechToTextService;
using UnityEngine;

namespace VRMeeting.Menu.Annotation
{
    public class AnnotationMenuController : MonoBehaviour
    {
        #region --Variable--

        /// <summary>
        /// Hand reported by a dragger when a ray drag starts; it goes out with the start-drag
        /// message and is the right hand until the first drag arrives.
        /// </summary>
        private Hand draggingHand = Hand.RIGHT;

        // [SpeechToText] Const
        private readonly float draggingSendOutInfoPeriod = 0.25f;                   // period to send out dragging info to others
        /// <summary>
        /// Both broadcast periods are in seconds of unscaled time, so a paused Time.timeScale does
        /// not stop the dragging or scaling stream sent from Update.
        /// </summary>
        private readonly float scalingSendOutInfoPeriod = 0.25f;                    // period to send out scaling info to others

        // [Speech To Text] Status for Callback
        private SpeechToTextHandlerProcessingStatus currentSpeechToTextProcStatus =
            SpeechToTextHandlerProcessingStatus.LastMessageNotSupport;

        // [SpeechToText] Const
        private readonly DateTime timeOf1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);  // Convert UnixTime in this application
        #endregion

        /// <summary>
        /// SET the scaler objects.
        /// </summary>
        [SerializeField]
        private AnnotationCanScaleTrigger[] scaleTriggers;
        /// <summary>
        /// Set the dragger object,  you can drag this annotation anywhere you want (or you didn't enable scaler function).
        /// </summary>
        [SerializeField]
        private AnnotationDragHelper dragHelper;
        /// <summary>
        /// Set the dragger object, the dragger will face the HMD automatically
        /// </summary>
        [SerializeField]
        private FaceHmdDraggable faceHmdDragHelper;
        /// <summary>
        /// Set the dragger object, the dragger will like it tracked along with a sphere outside the user avatar.
        /// </summary>
        [SerializeField]
        private ObjUserSphereDragHelper objUserSphereDragger;
        /// <summary>
        /// Set the background object of annotation
        /// </summary>
        [SerializeField]
        private Transform bgTransform;

        /// <summary>
        /// Selects the PDS path: SetReleased uses PdsWaitForStatusThenSendRequest instead of the
        /// publishing coroutine, and a final speech result raises PDSAnnotationRecordingFinalEvent
        /// instead of releasing the note.
        /// </summary>
        private bool isControlledByPds = false;                 // Is this annotation = Slide PDS
        /// <summary>
        /// Set only while a server delete is in flight for a note with GUID and content; further
        /// Close calls do nothing until a delete callback clears it.
        /// </summary>
        private bool isClosing = false;
        /// <summary>
        /// Holds the SingleAnnotationData record; almost every method reads guid and content from
        /// it, so it must be found in Awake before any drag, scale or speech callback arrives.
        /// </summary>
        private AnnotationMenuModel dataModel = null;
        private AnnotationMenuView menuView = null;
        /// <summary>
        /// Checked when the note is released or recognition ends with no text: a current note is
        /// only recoloured, a non-current one is closed.
        /// </summary>
        private bool isCurrent = false;                         // Only true when it's recording, only current one works
        /// <summary>
        /// Unity instance ID cached in Awake; every event raised for this note (close, content,
        /// status, visibility) carries it so listeners can find the right note.
        /// </summary>
        private int gameObjectId;
        /// <summary>
        /// Invoked when a recorded note is released by drag end or is about to be published with
        /// content; it is left null unless another object assigns it.
        /// </summary>
        public Action ResetGenieBtnCb = null;
        /// <summary>
        /// Speech-to-text language, en_US until set through the property, a language button or
        /// LoadLanguageCodeFromSettings.
        /// </summary>
        private LanguageCode languageCode = LanguageCode.en_US;

        // for drag and scale by others
        private bool isDraggingByOther = false;
        /// <summary>
        /// Set from outside when a peer announces a drag; while true, a local drag start is
        /// cancelled and dragging and scaling are switched off.
        /// </summary>
        public bool IsDraggingByOther
        {
            get { return isDraggingByOther; }
            set { isDraggingByOther = value; }
        }
        // for drag and scale by self
        private bool isDraggingBySelf = false;
        /// <summary>
        /// Clearing this flag also zeroes the start timestamp, so a stale start time never outlives
        /// the drag; setting it true leaves the timestamp as it was.
        /// </summary>
        public bool IsDraggingBySelf
        {
            get { return isDraggingBySelf; }
            set
            {
                isDraggingBySelf = value;
                if (!isDraggingBySelf)
                {
                    startDragBySelfTimeStamp = 0;
                }
            }
        }
        /// <summary>
        /// Milliseconds since the Unix epoch (UTC) at which the local drag started, or 0 when no
        /// local drag is active; only the public setter writes a non-zero value.
        /// </summary>
        private long startDragBySelfTimeStamp = 0;                  // Timestamp when start drag annotation by self
        public long StartDragBySelfTimeStamp
        {
            get { return startDragBySelfTimeStamp; }
            set { startDragBySelfTimeStamp = value; }
        }
        /// <summary>
        /// Set from outside when a peer announces a scale; OnStartScale refuses a local scale on a
        /// note with a GUID while this is true.
        /// </summary>
        private bool isScalingByOther = false;
        public bool IsScalingByOther
        {
            get { return isScalingByOther; }
            set { isScalingByOther = value; }
        }
        /// <summary>
        /// Same pattern as the drag flag: clearing it zeroes startScaleBySelfTimeStamp, and Update
        /// broadcasts corner values only while it is true.
        /// </summary>
        private bool isScalingBySelf = false;
        public bool IsScalingBySelf
        {
            get { return isScalingBySelf; }
            set
            {
                isScalingBySelf = value;
                if (!isScalingBySelf)
                {
                    startScaleBySelfTimeStamp = 0;
                }
            }
        }
        private long startScaleBySelfTimeStamp = 0;                 // Timestamp when start scale annotation by self
        public long StartScaleBySelfTimeStamp
        {
            get { return startScaleBySelfTimeStamp; }
            set { startScaleBySelfTimeStamp = value; }
        }
        /// <summary>
        /// Both counters gather unscaled seconds in Update and give back one period each time they
        /// pass it, so any leftover time counts toward the next broadcast.
        /// </summary>
        private float draggingTimeCounter = 0f;                     // A counter for recording send out dragging info period
        private float scalingTimeCounter = 0f;                      // A counter for recording send out scaling info period
        /// <summary>
        /// Cached in Awake; world position, world Euler angles and local scale are read from it and
        /// written to it.
        /// </summary>
        private Transform cachedTrans;
        /// <summary>
        /// Created by SetIsControlledByPds(true) and destroyed when PDS control is turned off;
        /// PdsStartRecording and PdsStopRecording do nothing while it is null.
        /// </summary>
        private AnnotationPdsRecordingBehaviorHelper pdsRecordingHelper;

        /// <summary>
        /// Guards PublishNewAnnotationDataToServer so a recorded note is published at most once; it
        /// is set before the request is sent, not when it succeeds.
        /// </summary>
        private bool isPublished = false;
        /// <summary>
        /// True from the moment a delete request is sent until its success callback runs; a second
        /// Close in that window only logs an error.
        /// </summary>
        private bool isSendingDelRequest = false;                       // Whether the note is calling delete API request
        /// <summary>
        /// Holds the running status-wait coroutine so SetReleased and WaitForVoiceDetected can stop
        /// an earlier wait before starting a new one, and OnDestroy can stop it.
        /// </summary>
        private Coroutine waitForStatusCoroutine = null;
        private Coroutine waitForVoiceDetectedCoroutine = null;

        /// <summary>
        /// Plain accessor; writing it does not recolour the outline or close anything, because
        /// those choices are made only in the release and result paths.
        /// </summary>
        public bool IsCurrent
        {
            get { return isCurrent; }
            set { isCurrent = value; }
        }

        /// <summary>
        /// Get the game object ID.
        /// </summary>
        public int GameObjId { get { return gameObjectId; } }

        /// <summary>
        /// Set the language code of the note.
        /// </summary>
        public LanguageCode LanguageCode
        {
            get { return languageCode; }
            // Besides storing the code, the setter fetches the view on first use so it works even
            // before Awake has cached it, then shows the selection on the view.
            set
            {
                languageCode = value;
                if (null == menuView)
                {
                    menuView = GetComponent<AnnotationMenuView>();
                }
                if (null != menuView)
                {
                    menuView.LanguageCode = languageCode;
                    menuView.SelectLanguage(languageCode);
                }
            }
        }

        private CallbackDefs.VoidDelegate waitForStatusCb = null;
        /// <summary>
        /// Holds the fallback close coroutine started after a failed delete; a newer failure stops
        /// the old one before starting again.
        /// </summary>
        private Coroutine waitForCanCloseStatusCoroutine = null;
        /// <summary>
        /// Set in OnDestroy; web and speech callbacks that arrive after destruction check it and
        /// return early.
        /// </summary>
        private bool isDestroyed = false;
        /// <summary>
        /// Set in OnDisable and not cleared anywhere in this class, so once the component has been
        /// disabled OnSpeechToTextProcessingNotify ignores every later notification.
        /// </summary>
        private bool isDisabled = false;

        public bool IsPublished
        {
            get { return isPublished; }
            set { isPublished = value; }
        }

        /// <summary>
        /// Caches the instance ID, model, view and transform, leaves only the HMD-facing and
        /// user-sphere draggers active, and switches every child HoverInteractable to ray input.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[AnnotationMenuController][Awake][Enter] GOID : " + gameObject.GetInstanceID());
            gameObjectId = gameObject.GetInstanceID();
            dataModel = GetComponent<AnnotationMenuModel>();
            menuView = GetComponent<AnnotationMenuView>();
            cachedTrans = transform;

            Debug.Log("[AnnotationMenuController][Awake] use faceHmdDragHelper, GOID : " + gameObjectId);
            // destroy useless dragger
            if (null != dragHelper)
            {
                // Disabled before DestroyImmediate so it gets no more updates; after this,
                // IsDragging and SetEnableDraggerCollider see a null dragHelper and fall through
                // to the other draggers.
                dragHelper.enabled = false;
                DestroyImmediate(dragHelper);
                dragHelper = null;
            }
            // enable faceHmdDragHelper
            if (null != faceHmdDragHelper)
            {
                faceHmdDragHelper.enabled = true;
            }

            // enable objUserSphere dragger
            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.enabled = true;
            }
            // Paired with the MenuLeaveFocusEvent raised in OnDestroy, using the GameObject name
            // as the key.
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));

            // All buttons under this note are forced to Raycast control, so they answer a pointer
            // ray rather than any other control way.
            HoverInteractable[] tempInteractionBtns = GetComponentsInChildren<HoverInteractable>();
            if (null != tempInteractionBtns)
            {
                for (int i = 0; i < tempInteractionBtns.Length; i++)
                {
                    tempInteractionBtns[i].userControlWay = UserSelectedControlWay.Raycast;
                }
            }
            Debug.Log("[AnnotationMenuController][Awake][Leave] GOID : " + gameObjectId);
        }

        /// <summary>
        /// Hooks the drag start/end callbacks of both draggers and the scale start/end callbacks of
        /// every non-null scale trigger; OnDisable removes the same set, so enable and disable must
        /// stay symmetric.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[AnnotationMenuController][OnEnable][Enter] GOID : " + gameObject.GetInstanceID());

            Debug.Log("[AnnotationMenuController][OnEnable] Register OnStartDrag and OnDragEnd3Dof callbacks, GOID : " + gameObject.GetInstanceID());
            if (null != faceHmdDragHelper)
            {
                faceHmdDragHelper.AddStartDraggingWithHandCb(new CallbackDefs.ObjDelegate(OnStartDragByRay));
                faceHmdDragHelper.AddEndDraggingNotInPressDownWithHandCb(new CallbackDefs.ObjDelegate(OnEndDragByRay));
            }

            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.AddStartDraggingWithHandCb(new CallbackDefs.ObjDelegate(OnStartDragByRay));
                objUserSphereDragger.AddEndDraggingWithHandCb(new CallbackDefs.ObjDelegate(OnEndDragByRay));
            }

            for (int i = 0; i < scaleTriggers.Length; ++i)
            {
                if (null != scaleTriggers[i])
                {
                    scaleTriggers[i].RegisterStartScaleWithHandCb(new CallbackDefs.ObjDelegate(OnStartScale));
                    scaleTriggers[i].RegisterEndScaleWithHandCb(new CallbackDefs.ObjDelegate(OnEndScale));
                }
            }

            Debug.Log("[AnnotationMenuController][OnEnable][Leave] GOID : " + gameObject.GetInstanceID());
        }

        /// <summary>
        /// When the dragger disable, make sure to close the register
        /// </summary>
        private void OnDisable()
        {
            // Removes exactly the callbacks added in OnEnable, using the same methods and the same
            // helper calls, and then marks the controller as disabled.
            Debug.Log("[AnnotationMenuController][OnDisable][Enter] GOID : " + gameObject.GetInstanceID());

            if (null != faceHmdDragHelper)
            {
                faceHmdDragHelper.RemoveStartDraggingWithHandCb(new CallbackDefs.ObjDelegate(OnStartDragByRay));
                faceHmdDragHelper.RemoveEndDraggingNotInPressDownWithHandCb(new CallbackDefs.ObjDelegate(OnEndDragByRay));
            }

            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.RemoveStartDraggingWithHandCb(new CallbackDefs.ObjDelegate(OnStartDragByRay));
                objUserSphereDragger.RemoveEndDraggingWithHandCb(new CallbackDefs.ObjDelegate(OnEndDragByRay));
            }

            for (int i = 0; i < scaleTriggers.Length; ++i)
            {
                if (null != scaleTriggers[i])
                {
                    scaleTriggers[i].UnRegisterStartScaleWithHandCb(new CallbackDefs.ObjDelegate(OnStartScale));
                    scaleTriggers[i].UnRegisterEndScaleWithHandCb(new CallbackDefs.ObjDelegate(OnEndScale));
                }
            }

            // From here on, speech processing notifications are ignored for this instance.
            isDisabled = true;

            Debug.Log("[AnnotationMenuController][OnDisable][Leave] GOID : " + gameObjectId);
        }

        /// <summary>
        /// Called by either dragger with the hand as a boxed Hand; it realigns the draggers and
        /// then decides whether the local user may own this drag.
        /// </summary>
        private void OnStartDragByRay(object inHand)
        {
            draggingHand = (Hand)inHand;
            Debug.Log("[AnnotationMenuController][OnStartDragByRay][Enter] guid : " + dataModel.GetData().guid + ", dragging hand : " + draggingHand.ToString() + ", GOID: " + gameObjectId);

            // Vector from the note to the user's head; for example, a head at (0,1.6,0) and a note
            // at (0,1.6,2) give (0,0,-2), which both draggers receive as their reset offset.
            var tempOffset = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - cachedTrans.position;

            if (null != faceHmdDragHelper)
            {
                faceHmdDragHelper.ResetPosition(tempOffset);
            }
            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.ResetPosition(tempOffset);
            }
            // A note without a GUID exists only locally while recording, so the drag is taken with
            // no conflict check and no network message.
            if (string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                // No guid, no need to tell others this annotation has been dragging
                IsDraggingBySelf = true;
                Debug.Log("[AnnotationMenuController][OnStartDragByRay] This note has no GUID, no need to inform others it's started dragging, GOID : " + gameObjectId);
            }
            else if (IsDraggingByOther)
            {
                // Somebody has dragging this one, cancel this drag
                Debug.Log("[AnnotationMenuController][OnStartDragByRay] This note is dragging by other, GUID : " + GetGuid() + ", GOID : " + gameObjectId);
                // A peer already owns the note through a drag or a scale, so the local drag is
                // refused by disabling dragging and scaling on this note.
                ForceCancelDrag();
                SetEnableDragAndScale(false);
            }
            else if (IsScalingByOther)
            {
                // Somebody has scaling this one, cancel this drag
                Debug.Log("[AnnotationMenuController][OnStartDragByRay] This note is scaling by other, GUID : " + GetGuid() + ", GOID : " + gameObjectId);
                ForceCancelDrag();
                SetEnableDragAndScale(false);
            }
            else
            {
                // Tell others you're dragging this one
                IsDraggingBySelf = true;
                // Claims the drag for the local user; the timestamp in milliseconds since the Unix
                // epoch lets receivers order competing start messages.
                VRMeetingMultiplayerManager.instance.SendStartDragAnnotationMessage(dataModel.GetData().guid, GetTimeStampInMiliSec(), draggingHand);
            }

            Debug.Log("[AnnotationMenuController][OnStartDragByRay][Leave] GOID : " + gameObjectId);
        }

        /// <summary>
        /// Ends a ray drag: a local drag of a saved note is persisted and then announced; a
        /// recording note with text is released; an unexpected end still announces the final pose.
        /// </summary>
        private void OnEndDragByRay(object inHand)
        {
            Debug.Log("[AnnotationMenuController][OnEndDragByRay][Enter] GOID : " + gameObjectId);
            Hand tempHand = (Hand)inHand;
            // Only a drag that OnStartDragByRay accepted reaches this branch; a refused drag falls
            // to the else branch below.
            if (IsDraggingBySelf)
            {
                // Make sure to make this object will follow next time when user open genie
                SetupOffsetWithGenie();

                // The server update runs first; the callback then records the pose and sends the
                // final dragging and end-drag messages, and it runs on request failure as well as
                // on success.
                if (!string.IsNullOrEmpty(dataModel.GetData().guid))
                {
                    // Send new transform of the annotation to server
                    UpdateAnnotationTransformDataToServer(() =>
                    {
                        RecordTransformToData();
                        VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(dataModel.GetData().guid,
                            dataModel.GetData().posX,
                            dataModel.GetData().posY,
                            dataModel.GetData().posZ,
                            dataModel.GetData().rotEulerX,
                            dataModel.GetData().rotEulerY,
                            dataModel.GetData().rotEulerZ);
                        // Tell others you stop dragging this one
                        VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(dataModel.GetData().guid, GetTimeStampInMiliSec(), tempHand);
                    });
                }
                else if(!string.IsNullOrEmpty(dataModel.GetData().content))
                {
                    //no guid, currently recording, publish as new anno
                    //note that this new anno will be added to boardCont on Request Success

                    if (null != ResetGenieBtnCb)
                    {
                        // A recording note (no GUID but with text) dropped by the user is handed
                        // back through this callback and the release event, and it stops following
                        // the genie.
                        ResetGenieBtnCb();
                    }

                    EventBus.TriggerEvent(new ReleaseCurrentAnnotationEvent());
                    SetCanFollowGenie(false);
                }
                else
                {
                    Debug.Log("[AnnotationMenuController][OnEndDragByRay] it has no result and GUID, just end drag");
                }
            }
            else
            {
                // Not dragging by self, but trigger OnEndDrag event, that's impossible case
                Debug.LogError("[AnnotationMenuController][OnEndDragByRay] not dragging by self, but end drag callback triggered, should be force cancelled drag(drag with others in the same time), GOID : " + gameObjectId);
                // Try to inform others end drag, make sure they will cancel futher dragging to this annotaiton
                RecordTransformToData();
                // This branch still sends the current pose and an end-drag message, so peers do
                // not stay locked on a drag that was cancelled locally.
                VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(dataModel.GetData().guid,
                    dataModel.GetData().posX,
                    dataModel.GetData().posY,
                    dataModel.GetData().posZ,
                    dataModel.GetData().rotEulerX,
                    dataModel.GetData().rotEulerY,
                    dataModel.GetData().rotEulerZ);

                VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(dataModel.GetData().guid, GetTimeStampInMiliSec(), tempHand);
            }

            // Always cleared at the end, which also resets StartDragBySelfTimeStamp to 0 through
            // the property setter.
            IsDraggingBySelf = false;

            Debug.Log("[AnnotationMenuController][OnEndDragByRay][Leave] GOID : " + gameObjectId);
        }

        /// <summary>
        /// Streams live drag and scale values to peers while the local user holds a saved note; a
        /// note without a model, data or GUID sends nothing.
        /// </summary>
        private void Update()
        {
            if (null == dataModel)
            {
                return;
            }
            if(null == dataModel.GetData())
            {
                return;
            }
            // A missing GUID means the note is still being recorded locally, so there is nothing
            // for peers to track yet.
            if (string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                // It's still in recording current, no need to inform other people
                return;
            }
            if (IsDraggingBySelf)
            {
                // With 0.1 s frames the counter reads 0.1, 0.2 and then 0.3; 0.3 passes 0.25, so
                // the pose is sent and 0.05 carries over to the next interval.
                draggingTimeCounter += Time.unscaledDeltaTime;
                if (draggingTimeCounter > draggingSendOutInfoPeriod)
                {
                    draggingTimeCounter -= draggingSendOutInfoPeriod;
                    // Record things.
                    RecordTransformToData();
                    // Inform other people this one has beeen dragging
                    VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(dataModel.GetData().guid,
                        dataModel.GetData().posX,
                        dataModel.GetData().posY,
                        dataModel.GetData().posZ,
                        dataModel.GetData().rotEulerX,
                        dataModel.GetData().rotEulerY,
                        dataModel.GetData().rotEulerZ);
                }
            }
            // Works like the drag stream but sends only the background corner coordinates that
            // RecordTransformToData has just read from the view.
            if (IsScalingBySelf)
            {
                scalingTimeCounter += Time.unscaledDeltaTime;
                if (scalingTimeCounter > scalingSendOutInfoPeriod)
                {
                    scalingTimeCounter -= scalingSendOutInfoPeriod;
                    // Record things.
                    RecordTransformToData();
                    // Inform other people this one has beeen scaling
                    VRMeetingMultiplayerManager.instance.SendScalingAnnotationMessage(dataModel.GetData().guid,
                        dataModel.GetData().upperLeftCornerX,
                        dataModel.GetData().upperLeftCornerY,
                        dataModel.GetData().bottomRightCornerX,
                        dataModel.GetData().bottomRightCornerY);
                }
            }
        }

        /// <summary>
        /// Callback when start scale with certain hand. Tell other users you started scale.
        /// </summary>
        /// <param name="inObj"></param>
        private void OnStartScale(object inObj)
        {
            Hand tempHand = (Hand)inObj;
            Debug.Log("[AnnotationMenuController][OnStartScale][Enter] GOID : " + gameObjectId + ", guid : " + dataModel.GetData().guid + ", hand : " + tempHand.ToString());

            // Only a note with a GUID is shared; if a peer is already scaling it, the local scale
            // is cancelled and the local flag stays false.
            if (!string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                // It has guid, tell other users you started scale
                if (IsScalingByOther)
                {
                    // Other people have scaling this one, you can not scale this one, cancel this scaling.
                    ForceCancelScale();
                    // Kept false so Update sends no scaling messages and OnEndScale treats the
                    // coming end callback as not owned.
                    IsScalingBySelf = false;
                }
                else
                {
                    // Tell others you're scaling this one
                    IsScalingBySelf = true;
                    VRMeetingMultiplayerManager.instance.SendStartScaleAnnotationMessage(dataModel.GetData().guid, GetTimeStampInMiliSec(), tempHand);
                }
            }
            else
            {
                // No guid, no scaling update, just scaling normally, you can scale this one no matter anybody is scaling this one.
                IsScalingBySelf = true;
            }
            Debug.Log("[AnnotationMenuController][OnStartScale][Leave] GOID : " + gameObjectId + ", guid : " + dataModel.GetData().guid);
        }

        private void OnEndScale(object inObj)
        {
            Hand tempHand = (Hand)inObj;
            Debug.Log("[AnnotationMenuController][OnEndScale][Enter] GOID : " + gameObjectId + ", guid : " + dataModel.GetData().guid + ", hand : " + tempHand.ToString());
            if (IsScalingBySelf)
            {
                // As with drag end, the callback runs after the server request whatever its
                // outcome and then sends the final corners and an end-scale message.
                if(!string.IsNullOrEmpty(dataModel.GetData().guid))
                {
                    // Send new transform of the annotation to server
                    UpdateAnnotationScaleDataToServer(() =>
                    {
                        RecordTransformToData();
                        VRMeetingMultiplayerManager.instance.SendScalingAnnotationMessage(dataModel.GetData().guid,
                            dataModel.GetData().upperLeftCornerX,
                            dataModel.GetData().upperLeftCornerY,
                            dataModel.GetData().bottomRightCornerX,
                            dataModel.GetData().bottomRightCornerY);
                        VRMeetingMultiplayerManager.instance.SendEndScaleAnnotationMessage(dataModel.GetData().guid, tempHand);
                    });
                }
                else
                {
                    Debug.Log("[AnnotationMenuController][OnEndScale] it has no GUID, just end scale");
                }
            }
            else
            {
                // Not scaling by self, but trigger OnEndScale event, that's impossible case
                Debug.Log("[AnnotationMenuController][OnEndScale] not scale by self, but end scale callback triggered, impossible case, GOID : " + gameObjectId);
            }
            // Not scaling, set scaling flag to false
            IsScalingBySelf = false;

            Debug.Log("[AnnotationMenuController][OnEndScale][Leave] GOID : " + gameObjectId + ", guid : " + dataModel.GetData().guid);
        }

        /// <summary>
        /// Switches both dragging and scale-trigger colliders together; it is the single switch
        /// used to lock or unlock the note during conflicts and pending server calls.
        /// </summary>
        public void SetEnableDragAndScale(bool inEnable)
        {
            Debug.Log("[AnnotationMenuController][SetEnableDragAndScale] inEnable : " + inEnable + ", GOID : " + gameObjectId);
            SetCanDrag(inEnable);
            SetEnableScalerCollider(inEnable);
        }

        /// <summary>
        /// Asks the view to recompute its offset to the genie, so a note moved by the user keeps
        /// its new place the next time the genie opens.
        /// </summary>
        public void SetupOffsetWithGenie()
        {
            if (null != menuView)
            {
                menuView = GetComponent<AnnotationMenuView>();
            }
            if (null != menuView)
            {
                menuView.SetupOffsetWithGenie();
            }
        }

        /// <summary>
        /// Show the note. Automatically be called when release and also call by others.
        /// </summary>
        public void ShowNote()
        {
            // Shows or hides only the background object through the view; the controller and its
            // state stay active.
            menuView.ShowBgGo(true);
        }

        /// <summary>
        /// Hide the note.
        /// </summary>
        public void HideNote()
        {
            menuView.ShowBgGo(false);
        }

        /// <summary>
        /// Closes the note: local-only notes close at once, notes with a GUID but no content close
        /// without a server call, and others are deleted on the server first.
        /// </summary>
        public void Close()
        {
            Debug.Log("[AnnotationMenuController::Close] isClosing : " + isClosing + " goid : " + gameObjectId + ", guid : " + dataModel.GetData().guid);
            // Without a GUID there is no server record, so the close event alone removes the note,
            // even while isClosing is set.
            if (string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                EventBus.TriggerEvent(new CloseAnnotationEvent(gameObjectId));
                return;
            }
            if (!isClosing)
            {
                // Empty content means nothing worth deleting remotely, so the note closes locally
                // without setting isClosing.
                if (string.IsNullOrEmpty(dataModel.GetData().content))
                {
                    Debug.Log("[AnnotationMenuController::Close] This annotation has no content data, just close it, GOID : " + gameObjectId);
                    EventBus.TriggerEvent(new CloseAnnotationEvent(gameObjectId));
                    return;
                }
                // Set before the request so that repeated Close calls during the delete return at
                // the isClosing check.
                isClosing = true;
                if (!isSendingDelRequest)
                {
                    isSendingDelRequest = true;
                    Debug.Log("[AnnotationMenuController::Close] isWaitingDelCb : " + isSendingDelRequest + ", GOID: " + gameObjectId);
                    VrMeetingWebServiceHelperForAnnotation tempHelper = new VrMeetingWebServiceHelperForAnnotation();
                    // The GameObject is not closed here; OnDeleteAnnotationComplete raises the
                    // close event, or OnDeleteAnnotationError starts the fallback close.
                    tempHelper.DeleteAnnotationDataRequest(dataModel.GetData(), OnDeleteAnnotationComplete, OnDeleteAnnotationError);
                }
                else
                {
                    Debug.LogError("[AnnotationMenuController][Close] detected to call del multiple times in same time, isSendingDelRequest : " + isSendingDelRequest + ", GOID: " + gameObjectId);
                }
            }
        }

        /// <summary>
        /// Raises the local close event without deleting the server record or messaging peers;
        /// isClosing is only logged.
        /// </summary>
        public void CloseWithoutInformServer()
        {
            Debug.Log("[AnnotationMenuController::CloseWithoutInformServer] isClosing : " + isClosing + " goid : " + gameObjectId);
            EventBus.TriggerEvent(new CloseAnnotationEvent(gameObjectId));
        }

        /// <summary>
        /// Runs after the server has deleted the record: the note closes locally and peers get the
        /// refresh message; both flags are cleared.
        /// </summary>
        private void OnDeleteAnnotationComplete(string inStr)
        {
            Debug.Log("[AnnotationMenuController::OnDeleteAnnotationComplete] Delete annotation request complete, GOID : " + gameObjectId);
            isClosing = false;
            EventBus.TriggerEvent(new CloseAnnotationEvent(gameObjectId));
            // After record is ready, need to send other users that one has been released
            VRMeetingMultiplayerManager.instance.SendAnnotationMessage(NetworkTargets.OTHERS);
            isSendingDelRequest = false;
        }

        /// <summary>
        /// After a failed delete the note is hidden at once and then closed through
        /// WaitForCanCloseStatusThenClose, so the user does not see it stay after asking to close
        /// it.
        /// </summary>
        private void OnDeleteAnnotationError(string inStr)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // this check and the gameObject check catch callbacks that arrive after destruction.
            if (null == (this))
            {
                Debug.LogError("[AnnotationMenuController][OnDeleteAnnotationError] this is null");
                return;
            }

            if (null == gameObject)
            {
                Debug.LogError("[AnnotationMenuController][OnDeleteAnnotationError] gameObject is null");
                return;
            }

            if (isDestroyed)
            {
                Debug.LogError("[AnnotationMenuController][OnDeleteAnnotationError] Destroyed, GOID : " + gameObjectId);
                return;
            }
            Debug.LogError("[AnnotationMenuController::OnDeleteAnnotationError] Err : " + inStr + ", GOID : " + gameObjectId);
            menuView.SetVisible(false);
            isClosing = false;
            EventBus.TriggerEvent(new SetAnnotationUiVisibleEvent(false, gameObjectId));
            // Any earlier fallback close is stopped first so that only one coroutine raises the
            // close event.
            if (null != waitForCanCloseStatusCoroutine)
            {
                StopCoroutine(waitForCanCloseStatusCoroutine);
                waitForCanCloseStatusCoroutine = null;
            }
            waitForCanCloseStatusCoroutine = StartCoroutine(WaitForCanCloseStatusThenClose());
        }

        private void OnRemoveAnnotationComplete(string inStr)
        {
            Debug.Log("[AnnotationMenuController::OnRemoveAnnotationComplete] inStr : " + inStr + ", GOID : " + gameObjectId);
            isClosing = false;
            // After record is ready, need to send other users that one has been released
            VRMeetingMultiplayerManager.instance.SendAnnotationMessage(NetworkTargets.OTHERS);
            isSendingDelRequest = false;
        }

        private void OnRemoveAnnotationError(string inStr)
        {
            if (isDestroyed)
            {
                return;
            }
            Debug.LogError("[AnnotationMenuController::OnRemoveAnnotationError] Error : " + inStr + ", GOID : " + gameObjectId);
        }

        /// <summary>
        /// Called when the user lets go of a recording note; it freezes the current size and pose,
        /// then keeps, closes, or waits on the note according to the last speech status.
        /// </summary>
        public void SetReleased(bool inNeedWaitStatus = true)
        {
            Debug.Log("[AnnotationMenuController::SetReleased] go : " + gameObjectId + " status : " + currentSpeechToTextProcStatus + ", is current : " + isCurrent + ", GOID : " + gameObjectId + ", isControlledByPds : " + isControlledByPds);

            // The minimum background size is recorded before the pose, so RecordTransformToData
            // writes the new minimum corners into the data.
            menuView.RecordMinBgSize();

            RecordTransformToData();

            menuView.IsReleased = true;

            // These statuses mean recognition ended or never produced text; for example,
            // ForceStopRecording leaves LastMessageNotSupport, so a release after it goes through
            // this branch.
            if (SpeechToTextHandlerProcessingStatus.LastMessageNotSupport == currentSpeechToTextProcStatus ||
                SpeechToTextHandlerProcessingStatus.Initial == currentSpeechToTextProcStatus ||
                SpeechToTextHandlerProcessingStatus.RecognizingNoResult == currentSpeechToTextProcStatus ||
                SpeechToTextHandlerProcessingStatus.RecognizingError == currentSpeechToTextProcStatus ||
                SpeechToTextHandlerProcessingStatus.NotEnoughAudioToProcess == currentSpeechToTextProcStatus)
            {
                // A current note is kept with a normal outline, so the recording slot is not lost;
                // a note that is not current is closed.
                if (isCurrent)
                {
                    // If it's current, then never destroy this one. As it never has any throughout the recent session.
                    menuView.SetOutlineToNormalColor();
                }
                else
                {
                    Debug.Log("[AnnotationMenuController::SetReleased] Status is " + currentSpeechToTextProcStatus + ", and it's not current, close it, GOID : " + gameObject.GetInstanceID());
                    // Not current, not in progress status, close it
                    Close();
                }
            }
            else if (SpeechToTextHandlerProcessingStatus.VoiceDetected != currentSpeechToTextProcStatus)
            {
                // This branch is reached for statuses such as Recognizing or
                // RecognizingFinalAndSuccess; VoiceDetected skips it, and inNeedWaitStatus false
                // skips the wait entirely.
                if (inNeedWaitStatus)
                {
                    // A release in progress is restarted rather than run twice, so only one
                    // coroutine can publish or close the note.
                    if (null != waitForStatusCoroutine)
                    {
                        StopCoroutine(waitForStatusCoroutine);
                        waitForStatusCoroutine = null;
                    }

                    // The PDS callback only logs, so drag and scale stay disabled as
                    // SetIsControlledByPds left them; the normal path re-enables them and resizes
                    // the frame to the text.
                    if (isControlledByPds)
                    {
                        waitForStatusCoroutine = StartCoroutine(PdsWaitForStatusThenSendRequest(() =>
                        {
                            Debug.Log("[AnnotationMenuController::SetReleased] PdsWaitForStatusThenSendRequest callback called");

                        }));
                    }
                    else
                    {
                        waitForStatusCoroutine = StartCoroutine(WaitForStatusThenSendRequest(() =>
                        {
                            Debug.Log("[AnnotationMenuController::SetReleased] WaitForStatusThenSendRequest callback called");
                            SetEnableDragAndScale(true);
                            menuView.ResizeFrameBgBasedOnContentText(menuView.IsReleased);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Sets AllowDrag on every dragger that is present; a missing HMD-facing dragger is logged
        /// but does not stop the sphere dragger from being updated.
        /// </summary>
        public void SetCanDrag(bool inCanDrag)
        {
            Debug.Log("[AnnotationMenuController][SetCanDrag] inCanDrag : " + inCanDrag);
            if (null != faceHmdDragHelper)
            {
                faceHmdDragHelper.AllowDrag = inCanDrag;
            }
            else
            {
                Debug.Log("[AnnotationMenuController][SetCanDrag] The faceHmdDragHelper is null, GOID : " + gameObjectId);
            }

            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.AllowDrag = inCanDrag;
            }
        }

        /// <summary>
        /// Copies the live state into the model: room token, world position, world Euler angles,
        /// local scale, current background corners and minimum background corners.
        /// </summary>
        public void RecordTransformToData()
        {
            // The data is written back with SetData at the end, so callers read the refreshed
            // values through GetData afterward.
            SingleAnnotationData tempData = dataModel.GetData();
            // Update belong room
            tempData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // update currentData with the transform
            tempData.posX = cachedTrans.position.x;
            tempData.posY = cachedTrans.position.y;
            tempData.posZ = cachedTrans.position.z;
            tempData.rotEulerX = cachedTrans.eulerAngles.x;
            tempData.rotEulerY = cachedTrans.eulerAngles.y;
            tempData.rotEulerZ = cachedTrans.eulerAngles.z;
            // Scale is stored as local scale while position and rotation are world values;
            // SetupData applies them in the same spaces.
            tempData.scaleX = cachedTrans.localScale.x;
            tempData.scaleY = cachedTrans.localScale.y;
            tempData.scaleZ = cachedTrans.localScale.z;
            // Update corners
            tempData.upperLeftCornerX = menuView.GetBgUpperLeftCorner().x;
            // Each corner getter is called once per axis; both come from the view's current
            // background rectangle in its own 2D coordinates.
            tempData.upperLeftCornerY = menuView.GetBgUpperLeftCorner().y;
            tempData.bottomRightCornerX = menuView.GetBgBottomRightCorner().x;
            tempData.bottomRightCornerY = menuView.GetBgBottomRightCorner().y;
            // Mini size
            tempData.minUpperLeftX = menuView.GetMinBgUpperLeft().x;
            // Minimum corners are the ones last saved by RecordMinBgSize or SetMinBgSize, which
            // lets peers and reloads keep the same lower size bound.
            tempData.minUpperLeftY = menuView.GetMinBgUpperLeft().y;
            tempData.minBottomRightX = menuView.GetMinBgBottomRight().x;
            tempData.minBottomRightY = menuView.GetMinBgBottomRight().y;
            // Because every path that saves or broadcasts calls this first, the room token always
            // reflects the current session room at that moment.
            dataModel.SetData(tempData);
        }

        /// <summary>
        /// Polls each frame until recognition reaches a terminal status, then closes, keeps, or
        /// publishes the note and reports through inCb.
        /// </summary>
        private IEnumerator WaitForStatusThenSendRequest(CallbackDefs.VoidDelegate inCb)
        {
            float tempTimer = 0;
            while (true)
            {
                // RecognizingFinalAndSuccess is terminal here but not in SetReleased's first
                // group, so a successful note gets here and goes on to the publish step.
                if (currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.LastMessageNotSupport ||
                    currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.NotEnoughAudioToProcess ||
                    currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.RecognizingError ||
                    currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess ||
                    currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.RecognizingNoResult)
                {
                    // Conditions are enough to send data to server
                    Debug.Log("[AnnotationMenuController::WaitForStatusThenSendRequest] Ready to send data to server, status : " + currentSpeechToTextProcStatus + ", GOID : " + gameObjectId);
                    break;
                }
                else
                {
                    Debug.Log("[AnnotationMenuController::WaitForStatusThenSendRequest] status : " + currentSpeechToTextProcStatus + ", GOID : " + gameObjectId);

                    tempTimer += Time.unscaledDeltaTime;
                    // After more than 1.5 s of unscaled time in a non-terminal status the status
                    // is forced to RecognizingNoResult, which ends the loop on the next frame.
                    if (tempTimer > 1.5f)
                    {
                        // Force change status, otherwise it will stuck here forever
                        currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.RecognizingNoResult;
                        Debug.LogError("[AnnotationMenuController::WaitForStatusThenSendRequest] Wait status change for 1.5s, force status to : " + currentSpeechToTextProcStatus + ", GOID : " + gameObjectId);
                    }
                }
                yield return null;
            }

            Debug.Log("[AnnotationMenuController::WaitForStatusThenSendRequest] Try to send UpdateAnnotationRequest to server, GOID : " + gameObjectId);
            new VrMeetingWebServiceHelper();
            SingleAnnotationData tempData = dataModel.GetData();
            // Stamps the app version on the record before any publish or close decision.
            tempData.version = Version.GetFullVersion();

            // No text after recognition: a current note only returns to the normal outline, and a
            // note that is not current is closed; inCb runs in both cases.
            if (string.IsNullOrEmpty(tempData.content))
            {
                // Maybe user canceled it?
                Debug.Log("[AnnotationMenuController::WaitForStatusThenSendRequest] isCurrent :" + IsCurrent + ", GOID : " + gameObjectId);
                if (isCurrent)
                {
                    menuView.SetOutlineToNormalColor();
                }
                else
                {
                    // Delete note that has empty content
                    Debug.Log("[AnnotationMenuController::WaitForStatusThenSendRequest] This annotation has no data and is not current, close it, GOID : " + gameObjectId);
                    Close();
                }
                if (null != inCb)
                {
                    inCb();
                }
            }
            else
            {
                if (null != ResetGenieBtnCb)
                {
                    ResetGenieBtnCb();
                }
                // Check if it's from empty => not empty
                if (!isPublished)
                {
                    // The flag is set before the request and drag/scale stay locked until the
                    // publish callback, which runs on success and on failure.
                    isPublished = true;
                    SetEnableDragAndScale(false);
                    PublishNewAnnotationDataToServer(() =>
                    {
                        SetEnableDragAndScale(true);
                        EnableLaserPenCollider(true);
                        menuView.SetupOwnerName();
                        if (null != inCb)
                        {
                            inCb();
                        }
                    });
                }
                else
                {
                    // In this branch inCb is not called, so callers that re-enable drag or resize
                    // the frame in it are skipped.
                    Debug.LogError("[AnnotationMenuController][WaitForStatusThenSendRequest] This one is already published");
                }
            }
        }

        /// <summary>
        /// Waits exactly like WaitForStatusThenSendRequest, including the 1.5 s force to
        /// RecognizingNoResult, but never publishes: a note with content just calls inCb.
        /// </summary>
        private IEnumerator PdsWaitForStatusThenSendRequest(CallbackDefs.VoidDelegate inCb)
        {
            float tempTimer = 0;
            while (true)
            {
                if (currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.LastMessageNotSupport ||
                    currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.NotEnoughAudioToProcess ||
                    currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.RecognizingError ||
                    currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess ||
                    currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.RecognizingNoResult)
                {
                    // Conditions are enough to send data to server
                    Debug.Log("[AnnotationMenuController::PdsWaitForStatusThenSendRequest] Ready to send data to server, status : " + currentSpeechToTextProcStatus + ", GOID : " + gameObjectId);
                    break;
                }
                else
                {
                    Debug.Log("[AnnotationMenuController::PdsWaitForStatusThenSendRequest] status : " + currentSpeechToTextProcStatus + ", GOID : " + gameObjectId);

                    tempTimer += Time.unscaledDeltaTime;
                    if (tempTimer > 1.5f)
                    {
                        // Force change status, otherwise it will stuck here forever
                        currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.RecognizingNoResult;
                        Debug.LogError("[AnnotationMenuController::PdsWaitForStatusThenSendRequest] Wait status change for 1.5s, force status to : " + currentSpeechToTextProcStatus + ", GOID : " + gameObjectId);
                    }
                }
                yield return null;
            }
            // Empty content after the wait leads to the same rule as the normal path: a current
            // note is recoloured, any other note is closed.
            if (string.IsNullOrEmpty(dataModel.GetData().content))
            {
                // Maybe user canceled it?
                Debug.Log("[AnnotationMenuController::PdsWaitForStatusThenSendRequest] isCurrent :" + IsCurrent + ", GOID : " + gameObjectId);
                if (isCurrent)
                {
                    menuView.SetOutlineToNormalColor();
                }
                else
                {
                    // Delete note that has empty content
                    Debug.LogError("[AnnotationMenuController::PdsWaitForStatusThenSendRequest] This annotation has no data and is not current, close it, GOID : " + gameObjectId);
                    Close();
                }
                if (null != inCb)
                {
                    inCb();
                }
            }
            else
            {
                Debug.Log("[AnnotationMenuController::PdsWaitForStatusThenSendRequest] has content : " + dataModel.GetData().content);
                if (null != inCb)
                {
                    inCb();
                }
            }
        }

        /// <summary>
        /// Waits 3 s of unscaled time, then acts only if the note is no longer current: a note
        /// still in VoiceDetected is closed, otherwise the normal status wait and publish begin.
        /// </summary>
        private IEnumerator WaitForVoiceDetected()
        {
            Debug.Log("[AnnotationMenuController::WaitForVoiceDetected] go : " + gameObjectId + ", GOID : " + gameObjectId);
            float tempTimer = 0;
            while (tempTimer < 3f)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            if (!isCurrent)
            {
                // VoiceDetected lasting through the whole 3 s with the note released means no
                // recognition result followed, so the note is dropped.
                if (currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.VoiceDetected)
                {
                    Debug.Log("[AnnotationMenuController::WaitForVoiceDetected] User released this annotation, and it's in voice detected status for a while, close it, GOID : " + gameObjectId);
                    Close();
                }
                else
                {
                    // Already released this one, now, wait for active status then send request!
                    if (null != waitForStatusCoroutine)
                    {
                        StopCoroutine(waitForStatusCoroutine);
                        waitForStatusCoroutine = null;
                    }
                    // Replaces any running status wait; its callback only unlocks drag and scale,
                    // unlike SetReleased's, which also resizes the frame.
                    waitForStatusCoroutine = StartCoroutine(WaitForStatusThenSendRequest(() =>
                    {
                        SetEnableDragAndScale(true);
                    }));
                }
            }
        }

        /// <summary>
        /// Hands the same offset to every dragger present so they agree on the note's position
        /// before the next drag.
        /// </summary>
        public void ResetDraggerPos(Vector3 inPos)
        {
            if (null != faceHmdDragHelper)
            {
                faceHmdDragHelper.ResetPosition(inPos);
            }

            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.ResetPosition(inPos);
            }
        }

        #region Web api
        /// <summary>
        /// Creates the server record for a recorded note; it refuses a note that already has a GUID
        /// and calls inCb after success or failure.
        /// </summary>
        public void PublishNewAnnotationDataToServer(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[AnnotationMenuController][PublishNewAnnotationDataToServer] GOID : " + gameObjectId);

            RecordTransformToData();
            SingleAnnotationData tempData = dataModel.GetData();
            tempData.version = Version.GetFullVersion();
            // The owner name is taken from the local user's profile, so the published note is
            // credited to the person who recorded it.
            tempData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            Debug.Log("[AnnotationMenuController][PublishNewAnnotationDataToServer] Try to update data : " + tempData.ToString() + ", GOID : " + gameObjectId);
            if (!string.IsNullOrEmpty(tempData.guid))
            {
                Debug.LogError("[AnnotationMenuController][PublishNewAnnotationDataToServer] publish new note, but it has GUID already! GUID : " + tempData.guid);
                return;
            }
            VrMeetingWebServiceHelperForAnnotation tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            // On success the record returned by the server replaces the local data, and peers are
            // told through SendAnnotationMessage.
            tempHelper.UpdateAnnotationDataRequest(tempData, (tempReturnData) =>
            {
                EventBus.TriggerEvent(new AnnotationTelemetryPublishEvent());
                OnUpdateAnnotationScaleDataComplete(tempReturnData);
                VRMeetingMultiplayerManager.instance.SendAnnotationMessage(NetworkTargets.OTHERS);
                if (null != inCb)
                {
                    inCb();
                }
            }, (tempErr) =>
            {
                OnUpdateAnnotationDataError(tempErr);
                if (null != inCb)
                {
                    inCb();
                }
            });
        }

        /// <summary>
        /// Saves the current pose to the server; on success only the model is replaced with the
        /// returned record, and inCb runs whatever the outcome.
        /// </summary>
        public void UpdateAnnotationTransformDataToServer(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[AnnotationMenuController::UpdateAnnotationTransformDataToServer] GOID : " + gameObjectId);

            RecordTransformToData();
            SingleAnnotationData tempData = dataModel.GetData();
            tempData.version = Version.GetFullVersion();
            Debug.Log("[AnnotationMenuController::UpdateAnnotationTransformDataToServer] Try to update data : " + tempData.ToString() + ", GOID : " + gameObjectId);
            VrMeetingWebServiceHelperForAnnotation tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            tempHelper.UpdateAnnotationDataRequest(tempData, (tempReturnData) =>
            {
                OnUpdateAnnotationTransformDataComplete(tempReturnData);
                if (null != inCb)
                {
                    inCb();
                }
            }, (tempErr) =>
            {
                OnUpdateAnnotationDataError(tempErr);
                if (null != inCb)
                {
                    inCb();
                }
            });
        }

        /// <summary>
        /// Saves the current pose and corners; on success the returned record replaces the model
        /// and peers get a refresh message, and inCb runs after either outcome.
        /// </summary>
        public void UpdateAnnotationScaleDataToServer(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[AnnotationMenuController::UpdateAnnotationScaleDataToServer] GOID : " + gameObjectId);
            RecordTransformToData();
            SingleAnnotationData tempData = dataModel.GetData();
            tempData.version = Version.GetFullVersion();
            Debug.Log("[AnnotationMenuController::UpdateAnnotationScaleDataToServer] Try to update data : " + tempData.ToString() + ", GOID : " + gameObjectId);
            VrMeetingWebServiceHelperForAnnotation tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            tempHelper.UpdateAnnotationDataRequest(tempData, (tempReturnData) =>
            {
                OnUpdateAnnotationScaleDataComplete(tempReturnData);
                if (null != inCb)
                {
                    inCb();
                }
            }, (tempError) =>
            {
                OnUpdateAnnotationDataError(tempError);
                if (null != inCb)
                {
                    inCb();
                }
            });
        }

        /// <summary>
        /// Fallback close after a failed delete: waits while recognition is still Recognizing, up
        /// to just over 3 s, then closes locally and notifies peers.
        /// </summary>
        private IEnumerator WaitForCanCloseStatusThenClose()
        {
            float tempTimer = 0;
            // For example, if the status stays Recognizing, the timer passes 3 after about 3 s and
            // the loop breaks, so the close always happens.
            while (SpeechToTextHandlerProcessingStatus.Recognizing == currentSpeechToTextProcStatus)
            {
                tempTimer += Time.unscaledDeltaTime;

                if (tempTimer > 3f)
                {
                    break;
                }

                yield return null;
            }
            EventBus.TriggerEvent(new CloseAnnotationEvent(gameObjectId));
            VRMeetingMultiplayerManager.instance.SendAnnotationMessage(NetworkTargets.OTHERS);
        }

        /// <summary>
        /// Stores the server's copy of the record; unlike the scale variant it sends nothing to
        /// peers, because the drag-end callback broadcasts the pose itself.
        /// </summary>
        private void OnUpdateAnnotationTransformDataComplete(SingleAnnotationData inData)
        {
            Debug.Log("[AnnotationMenuController::OnUpdateAnnotationTransformDataComplete] GOID : " + gameObjectId);
            if (null != dataModel)
            {
                dataModel.SetData(inData);
            }
        }

        /// <summary>
        /// The model is updated before the refresh message so peers that read the record see the
        /// server's values.
        /// </summary>
        private void OnUpdateAnnotationScaleDataComplete(SingleAnnotationData inData)
        {
            Debug.Log("[AnnotationMenuController::OnUpdateAnnotationScaleDataComplete] GOID : " + gameObjectId);
            // Update data first, then update UI
            if (null != dataModel)
            {
                dataModel.SetData(inData);
                // After record is ready, need to send other users that data has been updated
                VRMeetingMultiplayerManager.instance.SendAnnotationMessage(NetworkTargets.OTHERS);
            }
        }

        /// <summary>
        /// Only logs the error, and is silent after destruction; the callers still run their inCb
        /// after it.
        /// </summary>
        private void OnUpdateAnnotationDataError(string inData)
        {
            if (isDestroyed || null == gameObject)
            {
                Debug.LogError("[AnnotationMenuController][OnUpdateAnnotationDataError] Destroyed");
                return;
            }
            Debug.LogError("[AnnotationMenuController::OnUpdateAnnotationDataError] Err: " + inData + ", GOID : " + gameObjectId);
        }
        #endregion

        // Api Callback
        public void OnSpeechToTextRecognize(SpeechToTextService.SpeechToTextRecognizeResult inEvent)
        {
            // Unity reports a destroyed component as null, so a speech result that arrives after
            // destruction is dropped here.
            if (null == this)
            {
                return;
            }
            if (null == gameObject)
            {
                Debug.LogError("[AnnotationMenuController::OnSpeechToTextRecognize] Game Object is already destroyed");
                return;
            }

            if (isDestroyed)
            {
                Debug.LogError("[AnnotationMenuController::OnSpeechToTextRecognize] Game Object is already destroyed");

                return;
            }
            Debug.Log("[AnnotationMenuController::OnSpeechToTextRecognize] GOID : " + gameObjectId +
                 " final : " + inEvent.final + ", result : " +
                 (inEvent.alternatives != null && inEvent.alternatives.Length > 0 ? inEvent.alternatives[0].text : string.Empty));
            // A final result appends text and ends recording; an interim result replaces the
            // displayed text, so partial hypotheses do not pile up.
            if (inEvent.final)
            {
                // Final recognize result
                SetOutlineToNormalColor();
                if (inEvent.alternatives != null &&
                    inEvent.alternatives.Length > 0 &&
                    !string.IsNullOrEmpty(inEvent.alternatives[0].text))
                {
                    // After the text is appended, the recording helper is removed and language UI
                    // and genie following are turned off, so the note cannot record again.
                    EventBus.TriggerEvent(new AppendAnnotationContentEvent(gameObjectId, inEvent.alternatives[0].text));
                    DestroyRecordHelper();
                    menuView.ShowLanguageSelectionUi(false);
                    menuView.ShowSelectLanguageBtn(false);
                    SetCanFollowGenie(false);
                    // PDS notes only signal that they are ready to publish; normal notes release
                    // themselves through ReleaseCurrentAnnotationEvent.
                    if (isControlledByPds)
                    {
                        Debug.Log("[[AnnotationMenuController::OnSpeechToTextRecognize] It's ready to be published");
                        EventBus.TriggerEvent(new PDSAnnotationRecordingFinalEvent());
                    }
                    else
                    {
                        EventBus.TriggerEvent(new ReleaseCurrentAnnotationEvent());
                    }
                }
                else
                {
                    Debug.LogError("[AnnotationMenuController::OnSpeechToTextRecognize] No result! , GOID : " + gameObjectId);
                }
            }
            else
            {
                // Interim events with no alternatives are ignored; an alternative with empty text
                // counts as the end of recognition.
                if (inEvent.alternatives != null &&
                       inEvent.alternatives.Length > 0)
                {
                    if (String.IsNullOrEmpty(inEvent.alternatives[0].text))
                    {
                        menuView.SetOutlineToNormalColor();
                        // If the result is empty, but there is result => treat it as recognizing finished

                        if (!string.IsNullOrEmpty(menuView.GetContentText()))
                        {
                            // Text already on the view means earlier interim results hold the
                            // content, so the note is finished as if a final result had come.
                            Debug.LogError("[AnnotationMenuController][OnSpeechToTextRecognize] The result is empty, but there was result already record to content text, treat it as recording finished");
                            DestroyRecordHelper();
                            menuView.ShowLanguageSelectionUi(false);
                            menuView.ShowSelectLanguageBtn(false);
                            SetCanFollowGenie(false);
                            // Setting RecognizingFinalAndSuccess directly lets a waiting status
                            // coroutine stop polling and go on to publish.
                            currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess;
                            if (!isControlledByPds)
                            {
                                EventBus.TriggerEvent(new ReleaseCurrentAnnotationEvent());
                            }
                        }
                        else
                        {
                            // A PDS note that gets empty text and has nothing on display is
                            // released and closed; a normal note in the same case is left as is.
                            if (isControlledByPds)
                            {
                                // Empty string with the result => game over
                                Debug.LogError("[AnnotationMenuController][OnSpeechToTextRecognize] No result, and this one is PDS, close this one");
                                EventBus.TriggerEvent(new ReleaseCurrentAnnotationEvent());
                                Close();
                            }
                        }
                    }
                    else
                    {
                        // Interim text replaces the content rather than appending to it, because
                        // each interim hypothesis covers the whole utterance so far.
                        EventBus.TriggerEvent(new ReplaceAnnotationContentEvent(gameObjectId, inEvent.alternatives[0].text));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the recording behaviour at once, so a GetComponent call later in the same frame
        /// no longer finds it.
        /// </summary>
        public void DestroyRecordHelper()
        {
            AnnotationRecordingBehaviorHelper tempBehaviorHelper = base.gameObject.GetComponent<AnnotationRecordingBehaviorHelper>();
            if (null != tempBehaviorHelper)
            {
                tempBehaviorHelper.enabled = false;
                // DestroyImmediate rather than Destroy, so the helper is gone before this call
                // returns and not at the end of the frame.
                DestroyImmediate(tempBehaviorHelper);
                Debug.Log("[AnnotationMenuController][DestroyRecordHelper] Destroy recording helper, GOID : " + gameObjectId);
            }
        }

        /// <summary>
        /// Works only when a recording helper is attached; it stops that helper and sets a status
        /// that SetReleased treats as no result.
        /// </summary>
        public void ForceStopRecording()
        {
            Debug.Log("[AnnotationMenuController][ForceStopRecording]");
            AnnotationRecordingBehaviorHelper tempBehaviorHelper = base.gameObject.GetComponent<AnnotationRecordingBehaviorHelper>();
            if (null != tempBehaviorHelper)
            {
                tempBehaviorHelper.ForceStopRecording();
                currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.LastMessageNotSupport;
            }
        }

        public SpeechToTextHandlerProcessingStatus CurrentSpeechToTextProcStatus
        {
            get { return currentSpeechToTextProcStatus; }
        }

        // If it's voice detect or other error message, show info to user
        public void OnSpeechToTextProcessingNotify(SpeechToTextHandlerProcessingResponse inEvent)
        {
            // Stores each processing status, shows its localized text on the note, and unlocks
            // drag and scale when recognition ends with no result.
            if (null == this)
            {
                return;
            }
            // A disabled controller keeps its last status; later notifications are dropped without
            // updating the view.
            if (isDisabled)
            {
                return;
            }
            if (null != gameObject)
            {
                // Update information to console card
                currentSpeechToTextProcStatus = inEvent.reason;
                Debug.Log("[AnnotationMenuController::OnSpeechToTextProcessingNotify] GOID : " + gameObjectId + ", status : " + currentSpeechToTextProcStatus);
                // A fresh response object holding only the reason is used to produce the localized
                // status text for UpdateAnnotationStatusEvent.
                string tempShowStr = new SpeechToTextHandlerProcessingResponse
                {
                    reason = currentSpeechToTextProcStatus
                }.ToL10NString();
                EventBus.TriggerEvent(new UpdateAnnotationStatusEvent(gameObjectId, tempShowStr));
                // With no result there will be no final text to wait for, so the note becomes
                // movable again and its recording outline is cleared.
                if (SpeechToTextHandlerProcessingStatus.RecognizingNoResult == currentSpeechToTextProcStatus)
                {
                    SetEnableDragAndScale(true);
                    menuView.SetOutlineToNormalColor();
                }
            }
        }

        /// <summary>
        /// Set up the data for current menu: transform, background corners, content and minimum size.
        /// </summary>
        /// <param name="inData"></param>
        public void SetupData(SingleAnnotationData inData)
        {

            // Applies a stored record to the note, the reverse of RecordTransformToData: pose and
            // scale on the transform, corners on background and outline, text through an event,
            // and the minimum size.
            Debug.Log("[AnnotationMenuController::SetupData] data : " + inData.ToString() + ", GOID : " + gameObjectId);
            // Cache data
            dataModel.SetData(inData);

            // Set up transform
            // Position
            cachedTrans.position = new Vector3(inData.posX, inData.posY, inData.posZ);
            // Rotation
            cachedTrans.eulerAngles = new Vector3(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
            // Scale
            cachedTrans.localScale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);
            // Set up background object
            Vector2 tempUpperLeft = new Vector2(inData.upperLeftCornerX, inData.upperLeftCornerY);
            Vector2 tempBottomRight = new Vector2(inData.bottomRightCornerX, inData.bottomRightCornerY);
            // Background and outline frame get the same rectangle so the border matches the
            // background after a load or a peer update.
            menuView.SetBgCorner(tempUpperLeft, tempBottomRight);
            menuView.SetOutlineFrameCorner(tempUpperLeft, tempBottomRight, true);
            // Show content on menu
            EventBus.TriggerEvent(new UpdateAnnotationContentEvent(gameObjectId, inData.content));
            // Set Mini bg size
            menuView.SetMinBgSize(new Vector2(inData.minUpperLeftX, inData.minUpperLeftY), new Vector2(inData.minBottomRightX, inData.minBottomRightY));
        }

        /// <summary>
        /// Forwards to the view, which places and sizes the content text to fit the background.
        /// </summary>
        public void AdjustContentTextPosAndSizeBaseOnBg()
        {
            if (null != menuView)
            {
                menuView.AdjustContentTextPosAndSizeBaseOnBgWithDelay();
            }
        }

        /// <summary>
        /// Returns an empty string when the model is missing; otherwise the stored GUID, which is
        /// empty while the note is still being recorded.
        /// </summary>
        public string GetGuid()
        {
            if (null == dataModel)
            {
                Debug.LogError("[AnnotationMenuController::GetGuid] No data inside it!, GOID : " + gameObjectId);
                return string.Empty;
            }
            return dataModel.GetData().guid;
        }

        #region Button events
        /// <summary>
        /// Toggles the language panel by flipping the view's own visibility state.
        /// </summary>
        public void OnLanguageSelectionBtnClick()
        {
            menuView.ShowLanguageSelectionUi(!menuView.IsLanguageSelectionUiShow());
        }

        public void OnLanguageBtnClick(SpchToTextLangSelectionBtnHelper inBtn)
        {
            // Assigns the field directly instead of using the property; the view is updated in the
            // lines below, and the choice is broadcast through AnnotationSelectLanguageEvent.
            languageCode = inBtn.BtnLanguageCode;
            Debug.Log("[AnnotationMenuController][OnLanguageBtnClick] language : " + languageCode.ToString() + ", GOID : " + gameObjectId);
            menuView.SelectLanguage(languageCode);
            menuView.ShowLanguageSelectionUi(false);
            EventBus.TriggerEvent(new AnnotationSelectLanguageEvent(languageCode));
        }
        #endregion

        #region Setting Outline Color
        /// <summary>
        /// Set color to record color, call by others
        /// </summary>
        public void SetOutlineToRecordingColor()
        {
            // Fetches the view on first use, so this works even when called before Awake has
            // cached it.
            if (null == menuView)
            {
                menuView = this.gameObject.GetComponent<AnnotationMenuView>();
            }
            if (null != menuView)
            {
                menuView.SetOutlineToRecordingColor();
            }
        }

        /// <summary>
        /// Set color to normal color.
        /// </summary>
        public void SetOutlineToNormalColor()
        {
            if (null == menuView)
            {
                menuView = this.gameObject.GetComponent<AnnotationMenuView>();
            }
            if (null != menuView)
            {
                menuView.SetOutlineToNormalColor();
            }
        }

        /// <summary>
        /// Check wether the annotation is scaling now.
        /// </summary>
        /// <returns></returns>
        public bool IsScaling()
        {
            return false;
        }

        /// <summary>
        /// Check wether the annotation is dragging now.
        /// </summary>
        /// <returns></returns>
        public bool IsDragging()
        {
            // Since Awake destroys dragHelper, in practice this reports the HMD-facing dragger
            // when present, else the sphere dragger, else false.
            if (null != dragHelper)
            {
                return dragHelper.IsDragging;
            }
            else if (null != faceHmdDragHelper)
            {
                return faceHmdDragHelper.IsDragging;
            }
            else if (null != objUserSphereDragger)
            {
                return objUserSphereDragger.IsDragging;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Set wether the scaler, except one specify, can response collision or not
        /// </summary>
        /// <param name="inEnable">true: can collide with scaler, false: can not collide with scaler</param>
        /// <param name="inExcept">The scaler will be skipped</param>
        public void SetEnableScalerCollider(bool inEnable, GameObject inExcept = null)
        {
            // Applies the enable flag to every non-null scale trigger except the one whose
            // GameObject matches inExcept; with the default null, no trigger is skipped.
            for (int i = 0; i < scaleTriggers.Length; ++i)
            {
                if (null != scaleTriggers[i])
                {
                    if (inExcept != scaleTriggers[i].gameObject)
                    {
                        scaleTriggers[i].SetEnableCollider(inEnable);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while dragHelper still exists and is enabled; after Awake it is null, so this
        /// call changes nothing.
        /// </summary>
        public void SetEnableDraggerCollider(bool inEnable)
        {
            if (null != dragHelper && dragHelper.enabled)
            {
                dragHelper.SetEnableCollider(inEnable);
            }
        }

        /// <summary>
        /// Sets the view's CanFollowGenie flag; drag end and final recognition pass false so a
        /// finished note stays where it is.
        /// </summary>
        public void SetCanFollowGenie(bool inCanFollow)
        {
            Debug.Log("[AnnotationMenuController][SetCanFollowGenie] inCanFollow : " + inCanFollow);
            if (null != menuView)
            {
                menuView = GetComponent<AnnotationMenuView>();
            }
            if (null != menuView)
            {
                menuView.CanFollowGenie = inCanFollow;
            }
        }

        /// <summary>
        /// Returns the serialized background transform as is; GetBgScale reads its local scale.
        /// </summary>
        public Transform GetBgTransform()
        {
            return bgTransform;
        }

        public Vector3 GetBgScale()
        {
            return bgTransform.localScale;
        }

        /// <summary>
        /// Load selecting language from personal setting (Speech to text language)
        /// </summary>
        private void LoadLanguageCodeFromSettings()
        {
            // Maps the saved preferred-language string to a LanguageCode; a missing setting at any
            // level, or an unknown string, gives en_US.
            if(null == VRMeetingDataManager.instance.PersonalSavedData ||
                null == VRMeetingDataManager.instance.PersonalSavedData.CurrentData ||
                null == VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting ||
                string.IsNullOrEmpty(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage))
            {
                languageCode = LanguageCode.en_US;
                Debug.Log("[AnnotationMenuController][LoadLanguageCodeFromSettings] Early return, languageCode : " + languageCode + " , GOID : " + gameObjectId);
                return;
            }
            Debug.Log("[AnnotationMenuController][LoadLanguageCodeFromSettings] preferedLanguage : " + VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage + ", GOID : " + gameObjectId);
            // For example "ja-JP" gives ja_JP, while an unlisted value such as "es-ES" falls
            // through to the default en_US.
            switch (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage)
            {
                case "zh-TW":
                    languageCode = LanguageCode.zh_TW;
                    break;
                case "zh-CN":
                    languageCode = LanguageCode.zh_CN;
                    break;
                case "de-DE":
                    languageCode = LanguageCode.de_DE;
                    break;
                case "fr-FR":
                    languageCode = LanguageCode.fr_FR;
                    break;
                case "ja-JP":
                    languageCode = LanguageCode.ja_JP;
                    break;
                case "ko-KR":
                    languageCode = LanguageCode.ko_KR;
                    break;
                case "ru-RU":
                    languageCode = LanguageCode.ru_RU;
                    break;
                case "en-US":
                default:
                    languageCode = LanguageCode.en_US;
                    break;
            }
            Debug.Log("[AnnotationMenuController][LoadLanguageCodeFromSettings] Load language from settings, languageCode : " + languageCode + ", GOID : " + gameObjectId);
        }

        /// <summary>
        /// Marks the controller destroyed for pending callbacks, leaves menu focus, and stops the
        /// voice-detected and status-wait coroutines.
        /// </summary>
        private void OnDestroy()
        {
            isDestroyed = true;
            // The focus-leave event is raised only while VRSystem and its right controller manager
            // exist, so nothing is sent when they are already gone.
            if(null != VRSystem.instance && null != VRSystem.instance.RightControllerManager)
            {
                EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            }
            if (null != waitForVoiceDetectedCoroutine)
            {
                StopCoroutine(waitForVoiceDetectedCoroutine);
                waitForVoiceDetectedCoroutine = null;
            }

            if (null != waitForStatusCoroutine)
            {
                StopCoroutine(waitForStatusCoroutine);
                waitForStatusCoroutine = null;
            }
        }

        /// <summary>
        /// Reads the content straight from the model; it is empty until recognition text is stored
        /// there.
        /// </summary>
        public string GetContent()
        {
            return dataModel.GetData().content;
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC; for example, one second after the epoch gives 1000.
        /// Drag and scale start messages carry this value.
        /// </summary>
        private long GetTimeStampInMiliSec()
        {
            return (long)((DateTime.UtcNow) - timeOf1970).TotalMilliseconds;
        }

        // For dragging and scaling by others
        public void ForceCancelDrag()
        {
            // Cancelling is done by locking the note: both drag and scale are disabled until
            // something calls SetEnableDragAndScale(true).
            SetEnableDragAndScale(false);
        }

        public void ForceCancelScale()
        {
            SetEnableDragAndScale(false);
        }

        // For Update transform properties by others
        public void UpdateTransformByOtherUsers(float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ)
        {
            // Changes only position and rotation in the model, then reapplies the whole record
            // through SetupData, so scale and corners come from the stored data.
            dataModel.UpdateTransformData(inPosX, inPosY, inPosZ, inRotX, inRotY, inRotZ);
            SetupData(dataModel.GetData());
        }

        public void UpdateCornerByOtherUsers(float inUpperLeftCornerX, float inUpperLeftCornerY, float inBottomRightCornerX, float inBottomRightCornerY)
        {
            // Same pattern for the background corners: the model is updated, then SetupData
            // rebuilds the view from the full record.
            dataModel.UpdateCornerData(inUpperLeftCornerX, inUpperLeftCornerY, inBottomRightCornerX, inBottomRightCornerY);
            SetupData(dataModel.GetData());
        }

        /// <summary>
        /// Fetches the view on first use; published notes call this with true once the server has
        /// accepted them.
        /// </summary>
        public void EnableLaserPenCollider(bool inEnable)
        {
            if (null == menuView)
            {
                menuView = GetComponent<AnnotationMenuView>();
            }
            if (null != menuView)
            {
                menuView.EnableLaserPen(inEnable);
            }
        }

        /// <summary>
        /// Show and hide go directly to the view, so a missing view throws here rather than being
        /// fetched.
        /// </summary>
        public void SetVisible(bool inVisible)
        {
            menuView.SetVisible(inVisible);
        }

        public bool IsVisible()
        {
            return menuView.IsVisible();
        }

        public void SetFollowingTransform(Transform inTrans)
        {
            if (null != menuView)
            {
                menuView.SetFollowingTransform(inTrans);
            }
        }

        #region PDS Behavior

        /// <summary>
        /// Switches the note between manual and PDS recording: PDS mode hides the language button,
        /// removes the manual recording helper, locks drag and scale, and adds one PDS recording
        /// helper.
        /// </summary>
        public void SetIsControlledByPds(bool inValue, Hand inHand = Hand.RIGHT)
        {
            isControlledByPds = inValue;
            Debug.Log("[AnnotationMenuController][SetIsControlledByPds] isControlledByPds : " + isControlledByPds + ", GO : " + gameObject.GetInstanceID());
            if (isControlledByPds)
            {
                menuView.ShowSelectLanguageBtn(false);
                DestroyRecordHelper();
                SetEnableDragAndScale(false);

                // The helper is added only if none is held, so repeated calls with true do not
                // stack components.
                if (null == pdsRecordingHelper)
                {
                    Debug.Log("[AnnotationMenuController][SetIsControlledByPds] Try to add AnnotationPdsRecordingBehaviorHelper");
                    pdsRecordingHelper = gameObject.AddComponent<AnnotationPdsRecordingBehaviorHelper>();
                }
            }
            else if(null != pdsRecordingHelper)
            {
                Debug.Log("[AnnotationMenuController][SetIsControlledByPds] Try to destroy AnnotationPdsRecordingBehaviorHelper");
                // Destroy is deferred to the end of the frame; Unity's null check on the field
                // turns true afterward, so a later switch back to PDS adds a new helper.
                Destroy(pdsRecordingHelper);
            }
        }

        public bool GetIsControlledByPds()
        {
            return isControlledByPds;
        }

        /// <summary>
        /// Both PDS recording calls act only while the PDS helper exists, that is, after
        /// SetIsControlledByPds(true).
        /// </summary>
        public void PdsStartRecording()
        {
            if (null != pdsRecordingHelper)
            {
                pdsRecordingHelper.StartRecording();
            }
        }

        public void PdsStopRecording()
        {
            if (null != pdsRecordingHelper)
            {
                pdsRecordingHelper.StopRecording();
            }
        }
        #endregion
    }
}
