/*
 * Drives one voice-dictated note in a shared meeting space. It collects speech-to-text results
 * into the note's view, publishes the note to a web service after the user lets go of it, and
 * keeps other participants in step while the note is dragged, scaled, edited, uploaded as a text
 * file or deleted. Speech callbacks, the two release coroutines and the processing notifications
 * all lead into the same publish step, which the isPublishing and IsPublished flags guard. A
 * non-empty guid in the data model separates local-only handling from networked handling: a
 * guid-less note moves and scales silently, while a published one streams pose or corner updates
 * every 0.25 s, saves on release and broadcasts start and end messages. Transform, scale and
 * new-note saves first copy the transform and the view's background corners into the data model
 * through RecordTransformToData. Most server round trips disable dragging and scaling until their
 * callback turns them back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using VRPrototype.VoiceRecognition;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRMeeting.Dialog;
using VRMeeting.Events.Annotation;
using VRMeeting.AR.ScenePerception;
using VRMeeting.PDS.UI;
using VRMeeting.Multiplayer;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Session;
using VRMeeting.Events.UI;
using VRMeeting.Menu.Annotation;
// The PDS and NORVATEC notes share one view.
using PDSNewAnnotationMenuView = VRMeeting.NORVATEC.Tool.Annotation.NORVATECNewAnnotationMenuView;

namespace VRMeeting.PDS.Tool.Annotation
{
    /// <summary>
    /// Lives on the note's root GameObject. Other components reach the view, the data model, the
    /// background transform and the instance id through the read-only properties below, and they
    /// feed speech results in through the public S2T callbacks.
    /// </summary>
    public class PDSNewAnnotationMenuController : MonoBehaviour
    {
        /// <summary>
        /// The view draws the note's text, recording status, blockers and background. Most methods
        /// below call into it without a null check, so it has to be assigned in the inspector.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationMenuView menuView;
        public PDSNewAnnotationMenuView MenuView
        {
            get { return this.menuView; }
        }
        /// <summary>
        /// Holds the SingleAnnotationData for this note. Its guid is empty until the server accepts
        /// the note, and that emptiness is tested all over this class to choose between local and
        /// networked handling.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationMenuModel dataModel;
        public PDSNewAnnotationMenuModel DataModel
        {
            get { return this.dataModel; }
        }
        /// <summary>
        /// Recording is started, stopped, force-stopped and configured only through this helper.
        /// Each wrapper below logs an error and does nothing when it is not assigned.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationRecordingBehaviorHelper recordingBevHelper;
        /// <summary>
        /// Stored for other components to read and write. Nothing in this class consults it.
        /// </summary>
        private VRPrototype.VoiceRecognition.Definitions.LanguageCode languageCode;
        public VRPrototype.VoiceRecognition.Definitions.LanguageCode LanguageCode
        {
            get { return this.languageCode; }
            set { this.languageCode = value; }
        }
        /// <summary>
        /// Last known speech-to-text state. It starts at LastMessageNotSupport, is overwritten by
        /// OnSpeechToTextProcessingNotify and OnSpeechToTextRecognize, and is shown through
        /// menuView.ShowRecordingStatus.
        /// </summary>
        private SpeechToTextHandlerProcessingStatus currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.LastMessageNotSupport;
        public SpeechToTextHandlerProcessingStatus CurrentSpeechToTextProcStatus
        {
            get { return this.currentSpeechToTextProcStatus; }
        }
        /// <summary>
        /// Corner handles used for ray-based scaling. Their start and end callbacks are hooked up
        /// in OnEnable and their colliders are toggled by SetEnableScalerCollider.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationCanScaleTrigger[] scaleTriggers;
        /// <summary>
        /// Grab-based scale handles. Awake destroys every non-null entry and sets it to null, so
        /// the loops over this array that run later skip all of them.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationGrabScaleHelper[] grabScaleHelpers;
        /// <summary>
        /// Ray-based drag handle. Its AllowDrag flag is the switch that SetCanDrag and the
        /// grab-drag callbacks flip.
        /// </summary>
        [SerializeField]
        private ObjUserSphereDragHelper objUserSphereDragger;
        /// <summary>
        /// Grab-based move handle. Awake destroys it and clears the field, so the grab-drag
        /// branches guarded by a null check do nothing after wake-up.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationGrabMoveHelper grabMoveHelper;
        /// <summary>
        /// Exposed so other components can reach the note's background transform.
        /// </summary>
        [SerializeField]
        private Transform bgTransform;
        public Transform BgTransform
        {
            get { return this.bgTransform; }
        }
        /// <summary>
        /// Unity instance id of this GameObject, captured in Awake. It tags every log line and
        /// identifies the note in CloseAnnotationEvent.
        /// </summary>
        private int gameObjectId;
        public int GameObjId
        {
            get
            {
                return this.gameObjectId;
            }
        }
        /// <summary>
        /// True while the note is held by the user's hand. Clearing it is what starts the
        /// release-and-publish countdown.
        /// </summary>
        private bool isCurOnHand;
        public bool IsCurOnHand
        {
            get { return this.isCurOnHand; }
            // Every assignment of false starts a fresh ReleasedWaitResult coroutine, even if the
            // flag was already false. Assigning true starts nothing.
            set
            {
                this.isCurOnHand = value;
                if (!this.isCurOnHand)
                {
                    Debug.Log("[PDSNewAnnotationMenuController] isCurOnHand = false, wait for recog and notify callback execute for 6 secs" +
                        ", GOID : " + gameObjectId.ToString());
                    // The coroutine waits six seconds of unscaled time so late speech results can
                    // still reach the note, then publishes it or closes it.
                    StartCoroutine(ReleasedWaitResult());
                }
            }
        }
        /// <summary>
        /// Set to true only inside publish success callbacks. After that, late speech results
        /// re-save the transform instead of publishing again.
        /// </summary>
        private bool isPublished;
        public bool IsPublished
        {
            get { return this.isPublished; }
            set { this.isPublished = value; }
        }
        /// <summary>
        /// True from the moment a publish request is sent until its success or error callback. The
        /// coroutines and notifications check it so that they do not send a second create request
        /// while one is in flight.
        /// </summary>
        private bool isPublishing;
        /// <summary>
        /// Set from outside. When it is true and the note is no longer on hand, each speech result
        /// starts WaitToPublish.
        /// </summary>
        private bool isRegisterLastRecogCb;
        public bool IsRegisterLastRecogCb
        {
            get { return this.isRegisterLastRecogCb; }
            set { this.isRegisterLastRecogCb = value; }
        }

        /// <summary>
        /// Time accumulated since the last dragging broadcast. Update subtracts one period instead
        /// of resetting to zero, so the leftover carries into the next window.
        /// </summary>
        private float draggingTimeCounter;
        /// <summary>
        /// Dragging and scaling updates go out at most once per 0.25 s of unscaled time. Lowering
        /// this value raises network traffic proportionally.
        /// </summary>
        private readonly float draggingSendOutInfoPeriod = 0.25f;
        private float scalingTimeCounter;
        private readonly float scalingSendOutInfoPeriod = 0.25f;
        /// <summary>
        /// Set in OnDestroy. S2T callbacks and web-service error handlers can arrive after
        /// destruction and return early when they see it.
        /// </summary>
        private bool isDestroyed;
        /// <summary>
        /// The transform is cached once in Awake and used for every pose read and write.
        /// </summary>
        private Transform cachedTrans;
        /// <summary>
        /// Finds where a ray from the hand meets a scene plane. It is activated while this client
        /// drags or scales the note and deactivated otherwise.
        /// </summary>
        [SerializeField]
        private PDSArObjIntersectDetector arObjIntersectDetector;
        /// <summary>
        /// Created lazily from a prefab on the first drag or scale. It is not parented to the note,
        /// so OnDestroy destroys it explicitly.
        /// </summary>
        private PDSNewAnnotationIntersectArPlaneHintView arPlaneDockingHint;
        /// <summary>
        /// The hands that started the current drag or scale. They default to RIGHT and are sent
        /// with the start and end messages so other users can show the right indicator.
        /// </summary>
        private Hand draggingHand = Hand.RIGHT;
        private Hand scalingHand = Hand.RIGHT;

        /// <summary>
        /// Announces focus, then removes the grab-based move and scale helpers. After this, all
        /// grab branches throughout the class find null and are skipped.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[PDSNewAnnotationMenuController][Awake][Enter]");
            // Captured before anything else so all later logs and events carry the id.
            this.gameObjectId = this.gameObject.GetInstanceID();
            this.cachedTrans = this.transform;

            // The menu is focused
            CommonComponent.EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));

            // Destroy defers the object's removal to the end of the frame, so the field is also
            // set to null right away. OnEnable, which runs after Awake, then sees null and
            // registers no grab callbacks.
            if (null != grabMoveHelper)
            {
                GameObject.Destroy(grabMoveHelper.gameObject);
                grabMoveHelper = null;
            }

            for (int i = 0; i < grabScaleHelpers.Length; ++i)
            {
                if (null != grabScaleHelpers[i])
                {
                    GameObject.Destroy(grabScaleHelpers[i].gameObject);
                    grabScaleHelpers[i] = null;
                }
            }
            Debug.Log("[PDSNewAnnotationMenuController][Awake][Leave]");
        }
        /// <summary>
        /// Marks the script as destroyed before anything else so asynchronous callbacks that are
        /// still pending bail out, removes the separately instantiated docking hint, and sends the
        /// leave-focus event that pairs with the focus event from Awake.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnDestroy][Enter] GOID : " + this.gameObjectId.ToString());
            // Must be set first. S2T and web callbacks can fire after this point and rely on the
            // flag to do nothing.
            this.isDestroyed = true;
            // The hint was created with Instantiate and no parent, so it would outlive the note if
            // it were not destroyed here.
            if (null != this.arPlaneDockingHint)
            {
                GameObject.Destroy(this.arPlaneDockingHint.gameObject);
            }

            // The menu loses focus
            CommonComponent.EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            Debug.Log("[PDSNewAnnotationMenuController][OnDestroy][Leave]");
        }

        /// <summary>
        /// Subscribes the drag and scale callbacks. OnDisable removes exactly the same set, so the
        /// two methods must stay symmetric or callbacks would pile up across enable cycles.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnEnable][Enter]");
            if (null != this.objUserSphereDragger)
            {
                this.objUserSphereDragger.AddStartDraggingWithHandCb(OnStartDragByRay);
                this.objUserSphereDragger.AddEndDraggingWithHandCb(OnEndDragByRay);
            }
            if (null != this.grabMoveHelper)
            {
                this.grabMoveHelper.AddStartDraggingWithHandCb(OnStartDragByGrab);
                this.grabMoveHelper.AddEndDraggingWithHandCb(OnEndDragByGrab);
            }

            // Every non-null scale trigger reports to the same OnStartScale and OnEndScale, which
            // receive the hand as an object and cast it to Hand.
            for (int i = 0; i < scaleTriggers.Length; ++i)
            {
                if (null != scaleTriggers[i])
                {
                    scaleTriggers[i].RegisterStartScaleWithHandCb(OnStartScale);
                    scaleTriggers[i].RegisterEndScaleWithHandCb(OnEndScale);
                }
            }
            for (int i = 0; i < grabScaleHelpers.Length; ++i)
            {
                if (null != grabScaleHelpers[i])
                {
                    grabScaleHelpers[i].RegisterStartScaleWithHandCb(OnStartScale);
                    grabScaleHelpers[i].RegisterEndScaleWithHandCb(OnEndScale);
                }
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnEnable][Leave]");
        }
        /// <summary>
        /// Mirror of OnEnable. It unsubscribes the same delegates so a disabled note receives no
        /// drag or scale events.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnDisable][Enter]");
            if (null != this.objUserSphereDragger)
            {
                this.objUserSphereDragger.RemoveStartDraggingWithHandCb(OnStartDragByRay);
                this.objUserSphereDragger.RemoveEndDraggingWithHandCb(OnEndDragByRay);
            }
            if (null != this.grabMoveHelper)
            {
                this.grabMoveHelper.RemoveStartDraggingWithHandCb(OnStartDragByGrab);
                this.grabMoveHelper.RemoveEndDraggingWithHandCb(OnEndDragByGrab);
            }

            for (int i = 0; i < scaleTriggers.Length; ++i)
            {
                if (null != scaleTriggers[i])
                {
                    scaleTriggers[i].UnRegisterStartScaleWithHandCb(OnStartScale);
                    scaleTriggers[i].UnRegisterEndScaleWithHandCb(OnEndScale);
                }
            }
            for (int i = 0; i < grabScaleHelpers.Length; ++i)
            {
                if (null != grabScaleHelpers[i])
                {
                    grabScaleHelpers[i].UnRegisterStartScaleWithHandCb(OnStartScale);
                    grabScaleHelpers[i].UnRegisterEndScaleWithHandCb(OnEndScale);
                }
            }

            Debug.Log("[PDSNewAnnotationMenuController][OnDisable][Leave]");
        }

        /// <summary>
        /// Runs only for notes that already have a server guid. A guid-less note sends nothing and
        /// never shows the docking hint, because the early returns skip everything below.
        /// </summary>
        private void Update()
        {
            // Both checks guard the many GetData() dereferences further down.
            if ((null == dataModel) || (null == dataModel.GetData()))
            {
                return;
            }
            // A note without a guid does not exist on the server yet, so other users have nothing
            // to apply the updates to.
            if (string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                return;
            }

            // Dragging, send out the transform data to server periodically
            if (IsDraggingBySelf)
            {
                // Accumulates real time so pausing or slowing the game clock does not stall the
                // broadcasts. Example: with 0.1 s frames the counter reaches 0.3 on the third
                // frame, which is above 0.25, so one message is sent and 0.05 is kept.
                this.draggingTimeCounter += Time.unscaledDeltaTime;
                if (this.draggingTimeCounter > draggingSendOutInfoPeriod)
                {
                    // Subtracting the period instead of zeroing keeps the average rate at one
                    // message per 0.25 s even when frame times do not divide evenly.
                    this.draggingTimeCounter -= draggingSendOutInfoPeriod;
                    // The pose is copied from the transform into the data model first, so the
                    // message carries the current position and rotation rather than the last saved
                    // one.
                    RecordTransformToData();
                    VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(
                        dataModel.GetData().guid, dataModel.GetData().posX, dataModel.GetData().posY, dataModel.GetData().posZ,
                        dataModel.GetData().rotEulerX, dataModel.GetData().rotEulerY, dataModel.GetData().rotEulerZ);
                }
                // Moves the docking preview to where the note would land if released now, using
                // the ray from the dragging hand.
                ShowIntersectArPlaneDockingHint(draggingHand);
            }

            // Scaling, send out the scaling data to server periodically
            if (IsScalingBySelf)
            {
                // Same timing scheme as dragging, with its own counter, so a note that is dragged
                // and scaled at once sends both kinds of message.
                this.scalingTimeCounter += Time.unscaledDeltaTime;
                if (this.scalingTimeCounter > scalingSendOutInfoPeriod)
                {
                    // Scale messages carry only the four background corner values, which
                    // RecordTransformToData has just taken from the view.
                    this.scalingTimeCounter -= scalingSendOutInfoPeriod;
                    RecordTransformToData();
                    VRMeetingMultiplayerManager.instance.SendScalingAnnotationMessage(
                        dataModel.GetData().guid, dataModel.GetData().upperLeftCornerX, dataModel.GetData().upperLeftCornerY,
                        dataModel.GetData().bottomRightCornerX, dataModel.GetData().bottomRightCornerY);
                }
                ShowIntersectArPlaneDockingHint(scalingHand);
            }

            // When neither interaction runs, the hint is hidden and the intersect detector is
            // deactivated so it does no work between interactions.
            if ((!IsScalingBySelf) && (!IsDraggingBySelf))
            {
                HideIntersectArPlaneDockingHint();
                if ((null != arObjIntersectDetector) && (arObjIntersectDetector.gameObject.activeSelf))
                {
                    arObjIntersectDetector.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Stores the data in the model and redraws the view from it. Every path that replaces the
        /// note's data (remote updates, publish results, generated notes) goes through here.
        /// </summary>
        public void SetupData(SingleAnnotationData inData)
        {
            Debug.Log("[PDSNewAnnotationMenuController][SetupData] data : " + inData.ToString() + ", GOID : " + this.gameObjectId.ToString());
            this.dataModel.SetData(inData);
            menuView.SetupByData(inData);
        }
        /// <summary>
        /// Returns an empty string when there is no data model. Otherwise it returns whatever guid
        /// the current data holds, which is empty for notes not yet published.
        /// </summary>
        public string GetGuid()
        {
            if (null == dataModel)
            {
                Debug.LogError("[PDSNewAnnotationMenuController][GetGuid] No data inside it!, GOID : " + this.gameObjectId.ToString());
                return string.Empty;
            }
            return dataModel.GetData().guid;
        }

        /// <summary>
        /// Looks the helper up on this GameObject rather than using the serialized field. It
        /// disables the component and then destroys it immediately, so it stops within the current
        /// frame.
        /// </summary>
        public void DestroyRecordHelper()
        {
            PDSNewAnnotationRecordingBehaviorHelper tempRecordingBehaviorHelper = this.gameObject.GetComponent<PDSNewAnnotationRecordingBehaviorHelper>();

            if (null != tempRecordingBehaviorHelper)
            {
                tempRecordingBehaviorHelper.enabled = false;
                DestroyImmediate(tempRecordingBehaviorHelper);
                Debug.Log("[PDSNewAnnotationMenuController][DestroyRecordHelper] Destroy recording helper, GOID : " + this.gameObjectId.ToString());
            }

        }

        /// <summary>
        /// Applies a pose received from another user. The model is updated first and SetupData then
        /// pushes the whole data back through the view.
        /// </summary>
        public void UpdateTransformByOtherUsers(float inPosX, float inPosY, float inPosZ,
            float inRotX, float inRotY, float inRotZ)
        {
            dataModel.UpdateTransformData(inPosX, inPosY, inPosZ, inRotX, inRotY, inRotZ);
            SetupData(dataModel.GetData());
        }
        /// <summary>
        /// Counterpart for corner data received from another user's scaling. The same
        /// model-then-view order applies.
        /// </summary>
        public void UpdateCornerByOtherUsers(float inUpperLeftCornerX, float inUpperLeftCornerY, float inBottomRightCornerX, float inBottomRightCornerY)
        {
            dataModel.UpdateCornerData(inUpperLeftCornerX, inUpperLeftCornerY, inBottomRightCornerX, inBottomRightCornerY);
            SetupData(dataModel.GetData());
        }

        /// <summary>
        /// Forwards the transform that the recording helper should follow.
        /// </summary>
        public void SetFollowingTransform(Transform inTrans)
        {
            Debug.Log("[PDSNewAnnotationMenuController][SetFollowingTransform][Enter]");
            if (null != recordingBevHelper)
            {
                recordingBevHelper.SetFollowingTransform(inTrans);
            }
            Debug.Log("[PDSNewAnnotationMenuController][SetFollowingTransform][Leave]");
        }
        /// <summary>
        /// Returns the followed transform from the recording helper, or null when no helper is
        /// assigned.
        /// </summary>
        public Transform GetFollowingTransform()
        {
            Debug.Log("[PDSNewAnnotationMenuController][GetFollowingTransform][Enter]");
            if (null != recordingBevHelper)
            {
                Debug.Log("[PDSNewAnnotationMenuController][GetFollowingTransform][Leave]");
                return recordingBevHelper.GetFollowingTransform();
            }
            Debug.Log("[PDSNewAnnotationMenuController][GetFollowingTransform][Leave] no recordingBevHelper");
            return null;
        }

        /// <summary>
        /// The recording wrappers below only forward to recordingBevHelper. Without the helper they
        /// log an error, and nothing is recorded.
        /// </summary>
        public void InitPdsRecordingBev()
        {
            Debug.Log("[PDSNewAnnotationMenuController][InitPdsRecordingBev][Enter]");
            if (null != recordingBevHelper)
            {
                recordingBevHelper.Initialize();
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationMenuController][InitPdsRecordingBev] recordingBevHelper is null");
            }
            Debug.Log("[PDSNewAnnotationMenuController][InitPdsRecordingBev][Leave]");
        }
        /// <summary>
        /// Starts recording through the helper.
        /// </summary>
        public void PdsStartRecording()
        {
            Debug.Log("[PDSNewAnnotationMenuController][PdsStartRecording][Enter]");
            if (null != recordingBevHelper)
            {
                recordingBevHelper.StartRecording();
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationMenuController][PdsStartRecording] recordingBevHelper is null");
            }
            Debug.Log("[PDSNewAnnotationMenuController][PdsStartRecording][Leave]");
        }
        /// <summary>
        /// Stops recording through the helper in its normal way; ForceStopRecording is the hard
        /// stop.
        /// </summary>
        public void PdsStopRecording()
        {
            Debug.Log("[PDSNewAnnotationMenuController][PdsStopRecording][Enter]");
            if (null != recordingBevHelper)
            {
                recordingBevHelper.StopRecording();
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationMenuController][PdsStopRecording] recordingBevHelper is null");
            }
            Debug.Log("[PDSNewAnnotationMenuController][PdsStopRecording][Enter]");
        }

        /// <summary>
        /// Handles a speech result. A final result appends its text to the view, while a non-final
        /// one replaces the in-progress text and updates the status. If the note is already
        /// published, the transform is saved again and re-broadcast. Once the note has left the
        /// hand and the last-result callback is registered, each result also starts WaitToPublish.
        /// </summary>
        public void OnSpeechToTextRecognize(SpeechToTextRecognizeResult inEvent)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize][Enter] GOID : " + this.gameObjectId.ToString());
            #region Safety check
            // The speech engine can still call back after this object has been destroyed. The
            // recording is force-stopped so it does not keep sending results to a dead note, and
            // any exception from that is only logged.
            if (isDestroyed)
            {
                Debug.LogError("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize] The GO or script is destroyed, but callback called by the S2T core.");
                try
                {
                    Debug.LogError("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize][Leave] Try to stop recording.");
                    this.ForceStopRecording();
                }
                catch (System.Exception exc)
                {
                    Debug.LogError("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize] Exception : " + exc.Message);
                }
                return;
            }
            #endregion

            // Logged only when there is at least one alternative; the first alternative is the
            // text that is used everywhere below.
            if ((null != inEvent.alternatives) && (inEvent.alternatives.Length > 0))
            {
                Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize] GOID : " + this.gameObjectId.ToString() +
                    " final : " + inEvent.final.ToString() + ", result : " + inEvent.alternatives[0].text);
            }

            // Final results are appended, so several final sentences add up in the note. Non-final
            // results replace the text being dictated.
            if (inEvent.final)
            {
                // Got a final result (not incremental mode, so all is final)
                Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize] Has final result, update to UI");
                // Empty final text and a missing view are both skipped, so nothing is appended and
                // the published branch does not run.
                if ((null != inEvent.alternatives) && (inEvent.alternatives.Length > 0) &&
                    (string.IsNullOrEmpty(inEvent.alternatives[0].text) == false) &&
                    (null != menuView))
                {
                    // Append, not replace: a final result joins the text already in the note.
                    menuView.AppendContentText(inEvent.alternatives[0].text);

                    // A result that arrives after publishing has already changed the visible text.
                    // The save below re-uploads the data with the current pose and then tells
                    // other users where the note is.
                    if (this.IsPublished)
                    {
                        Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize] This note is already published, but the result back lately, GOID : " + this.gameObjectId.ToString());
                        // Drag and scale stay off until the save callback runs.
                        // UpdateAnnotationTransformDataToServer calls that callback on success and
                        // on error, so they are always turned back on.
                        this.SetEnableDragAndScale(false);
                        // The callback records the transform again after the save, then sends the
                        // pose followed by an end-drag message with the last dragging hand.
                        this.UpdateAnnotationTransformDataToServer(() =>
                        {
                            this.SetEnableDragAndScale(true);
                            RecordTransformToData();

                            // When dragging complete, try to move the annotation to the place which it should be
                            VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(
                                dataModel.GetData().guid, dataModel.GetData().posX, dataModel.GetData().posY, dataModel.GetData().posZ,
                                dataModel.GetData().rotEulerX, dataModel.GetData().rotEulerY, dataModel.GetData().rotEulerZ);

                            VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(
                                dataModel.GetData().guid, this.GetTimeStampInMiliSec(), this.draggingHand);
                        });
                    }
                }
            }
            else
            {
                Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize] No final result, check has text return or not");
                // Any non-final result first sets the error state. It is then refined to NoResult
                // for empty text or to Recognizing for non-empty text, and when there are no
                // alternatives the error state stays.
                currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.RecognizingError;
                menuView.ShowRecordingStatus(currentSpeechToTextProcStatus);
                if ((null != inEvent.alternatives) && (inEvent.alternatives.Length > 0))
                {
                    // Empty interim text leaves the content alone and only changes the status.
                    if (string.IsNullOrEmpty(inEvent.alternatives[0].text))
                    {
                        currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.RecognizingNoResult;
                        menuView.ShowRecordingStatus(currentSpeechToTextProcStatus);
                    }
                    else
                    {
                        // Interim text replaces the text shown while recording, so each partial
                        // hypothesis overwrites the previous one instead of adding to it.
                        menuView.ReplaceContentTextWhenRecording(inEvent.alternatives[0].text);

                        currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.Recognizing;
                        menuView.ShowRecordingStatus(currentSpeechToTextProcStatus);

                        // For some reason of the S2T procedure has finished, but S2T call back is delay back lately.
                        if (this.IsPublished)
                        {
                            Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize] This note is already published, but the result back lately, GOID : " + this.gameObjectId.ToString());
                            this.SetEnableDragAndScale(false);
                            this.UpdateAnnotationTransformDataToServer(() =>
                            {
                                this.SetEnableDragAndScale(true);
                                RecordTransformToData();

                                // When dragging complete, try to move the annotation to the place which it should be
                                VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(
                                    dataModel.GetData().guid, dataModel.GetData().posX, dataModel.GetData().posY, dataModel.GetData().posZ,
                                    dataModel.GetData().rotEulerX, dataModel.GetData().rotEulerY, dataModel.GetData().rotEulerZ);

                                VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(
                                    dataModel.GetData().guid, this.GetTimeStampInMiliSec(), this.draggingHand);
                            });
                        }
                    }
                }
            }

            // Only after the note has been released and the final-result callback is registered.
            // Each call starts another two-second wait, and the isPublishing and IsPublished
            // checks inside it decide whether any of them publishes.
            if ((!isCurOnHand) && isRegisterLastRecogCb)
            {
                // For the last time...
                StartCoroutine(WaitToPublish());
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextRecognize][Leave]");
        }

        /// <summary>
        /// Waits two seconds of unscaled time after a late speech result, then publishes the note
        /// if nothing else has done so. Unlike ReleasedWaitResult, it does not close the note when
        /// there is no content; it only logs.
        /// </summary>
        IEnumerator WaitToPublish()
        {
            Debug.Log("[PDSNewAnnotationMenuController][WaitToPublish][Enter]");
            var tempTimer = 0f;
            // A frame loop with unscaledDeltaTime, so the wait ignores Time.timeScale. Example: at
            // 60 fps the loop yields about 120 times.
            while (tempTimer < 2)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            // The flags are read after the wait. A publish that ReleasedWaitResult or a processing
            // notification started in the meantime makes this a no-op.
            if ((!isPublishing) && (!this.IsPublished))
            {
                if (PreProcessingBeforePublishNewAnno())
                {
                    // Set before the request goes out, so any other path that checks during the
                    // round trip sees the publish already running.
                    this.isPublishing = true;
                    this.SetEnableDragAndScale(false);
                    PublishNewAnnotationDataToServer(() =>
                    {
                        Debug.Log("[PDSNewAnnotationMenuController][WaitToPublish] PublishNewAnnotationDataToServer complete");
                        this.isPublishing = false;
                        this.SetEnableDragAndScale(true);
                        this.SetEnableLaserPenCollider(true);
                        menuView.SetupByData(dataModel.GetData());
                        menuView.HideRecordingStatus();
                        this.IsPublished = true;
                    });
                }
                else
                {
                    Debug.LogError("[PDSNewAnnotationMenuController][WaitToPublish] no content, try to auto close it, GOID : " + this.gameObjectId.ToString());
                }
            }
        }
        /// <summary>
        /// Reconciles the data content with the view text and reports whether there is anything to
        /// publish. Empty data content is filled from the view, the view is given the data content
        /// when the view text is shorter, and the result is true when the view text is not empty.
        /// It is called before every publish in this class.
        /// </summary>
        public bool PreProcessingBeforePublishNewAnno()
        {
            SingleAnnotationData tempData = dataModel.GetData();
            if (null == tempData)
            {
                Debug.LogError("[PDSNewAnnotationMenuController][PreProcessingBeforePublishNewAnno] data is null");
                return false;
            }
            // If the data has no content yet, the view's text is written into it. When the view is
            // also empty, both stay empty and the method returns false.
            if (string.IsNullOrEmpty(tempData.content))
            {
                Debug.LogError("[PDSNewAnnotationMenuController][PreProcessingBeforePublishNewAnno] content is null or empty");
                tempData.content = menuView.GetContentText();
            }

            // The longer text is taken as the more complete one. Example: data "hello world" (11
            // chars) and view "hello" (5 chars) give a view of "hello world" and a result of true.
            if (menuView.GetContentText().Length < tempData.content.Length)
            {
                Debug.LogError("[PDSNewAnnotationMenuController][PreProcessingBeforePublishNewAnno] UI content is fewer than data, use data content");
                menuView.ReplaceContentTextWhenRecording(tempData.content);
            }

            // The decision is based on the view text after reconciliation, not on the data
            // content.
            if (!string.IsNullOrEmpty(menuView.GetContentText()))
            {
                Debug.Log("[PDSNewAnnotationMenuController][PreProcessingBeforePublishNewAnno] Has content");
                return true;
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationMenuController][PreProcessingBeforePublishNewAnno] No content text");
                return false;
            }
        }

        /// <summary>
        /// Handles the final speech result at the end of a recording. The text is applied only if
        /// it is longer than what is shown. A published note is re-saved. An unpublished note is
        /// published, or it is closed locally when there is no text.
        /// </summary>
        public void OnLastSpeechToTextRecognize(SpeechToTextRecognizeResult inEvent)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize][Enter] GOID : " + this.gameObjectId.ToString());
            #region Safety check
            // Destroyed notes ignore the late callback; unlike OnSpeechToTextRecognize, no
            // recording is stopped here.
            if (isDestroyed)
            {
                Debug.LogError("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize][Leave] The GO or script is destroyed, but callback called by the S2T core.");
                return;
            }
            #endregion

            if (inEvent.final)
            {
                if ((null != inEvent.alternatives) && (inEvent.alternatives.Length > 0) && (string.IsNullOrEmpty(inEvent.alternatives[0].text) == false))
                {
                    // Replaces only when the final text is longer. Example: the view shows "meet
                    // at ten" (11) and the final text is "meet at ten tomorrow" (20), so it is
                    // replaced; a shorter final text leaves the view unchanged.
                    if (menuView.GetContentText().Length < inEvent.alternatives[0].text.Length)
                    {
                        Debug.Log("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize] Got last final result, replace the last text");
                        menuView.ReplaceContentTextWhenRecording(inEvent.alternatives[0].text);
                    }

                    // Same late-result handling as in OnSpeechToTextRecognize: the transform is
                    // saved, then the pose and an end-drag message are broadcast.
                    if (this.IsPublished)
                    {
                        Debug.Log("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize] This note is already published, but the result back lately, GOID : " + this.gameObjectId.ToString());
                        this.SetEnableDragAndScale(false);
                        this.UpdateAnnotationTransformDataToServer(() =>
                        {
                            this.SetEnableDragAndScale(true);
                            RecordTransformToData();

                            // When dragging complete, try to move the annotation to the place which it should be
                            VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(
                                dataModel.GetData().guid, dataModel.GetData().posX, dataModel.GetData().posY, dataModel.GetData().posZ,
                                dataModel.GetData().rotEulerX, dataModel.GetData().rotEulerY, dataModel.GetData().rotEulerZ);

                            VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(
                                dataModel.GetData().guid, this.GetTimeStampInMiliSec(), this.draggingHand);
                        });
                    }
                }
                else
                {
                    Debug.Log("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize] Got last final result, and it's empty, no need to update UI");
                }
            }
            else
            {
                Debug.Log("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize] Result is not final, do nothing");
            }


            // This part runs for final and non-final results alike. A note that still has no guid
            // is resolved here, either by publishing it or by closing it.
            if (string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                // Drag and scale are turned off before the decision. Only the publish success
                // callback turns them back on in this branch.
                this.SetEnableDragAndScale(false);
                // An empty note is closed locally through CloseAnnotationEvent, and nothing is
                // sent to the server.
                if (string.IsNullOrEmpty(menuView.GetContentText()))
                {
                    Debug.LogError("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize] Content is empty, no need to publish");
                    this.CloseWithoutInformServer();
                }
                else
                {
                    // Skips when another path is already publishing or has published, so the
                    // server does not receive a second create for the same note.
                    if ((false == this.isPublishing) && (false == this.IsPublished))
                    {
                        if (PreProcessingBeforePublishNewAnno())
                        {
                            this.isPublishing = true;
                            PublishNewAnnotationDataToServer(() =>
                            {
                                Debug.Log("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize] PublishNewAnnotationDataToServer complete");
                                this.isPublishing = false;
                                this.SetEnableDragAndScale(true);
                                this.SetEnableLaserPenCollider(true);
                                menuView.SetupByData(dataModel.GetData());
                                menuView.HideRecordingStatus();
                                this.IsPublished = true;
                            });
                        }
                        else
                        {
                            Debug.LogError("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize] no content, try to auto close it, GOID : " + this.gameObjectId.ToString());
                        }
                    }
                    else
                    {
                        Debug.LogError("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize] This one is publishing or published, no need to publish it again");
                    }
                }
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnLastSpeechToTextRecognize][Leave]");
        }
        /// <summary>
        /// Reacts to status notifications from the speech pipeline. The status is shown in the
        /// view, and for a note that is no longer on hand it decides whether to publish now. Only
        /// guid-less notes that pass PreProcessingBeforePublishNewAnno and are not already
        /// publishing or published are sent.
        /// </summary>
        public void OnSpeechToTextProcessingNotify(SpeechToTextHandlerProcessingResponse inEvent)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify][Enter] GOID : " + this.gameObjectId.ToString());
            #region Safety check
            if (isDestroyed)
            {
                Debug.LogError("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify][Leave] The GO or script is destroyed, but callback called by the S2T core.");
                return;
            }
            #endregion
            // The stored status drives both the view and the publish decision below.
            currentSpeechToTextProcStatus = inEvent.reason;
            Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify] GOID : " + this.gameObjectId.ToString() + ", notify : " + currentSpeechToTextProcStatus.ToString());
            if (null != menuView)
            {
                menuView.ShowRecordingStatus(currentSpeechToTextProcStatus);

                // While the note is on hand, notifications only update the status display;
                // publishing waits for the release.
                if (!this.isCurOnHand)
                {
                    Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify] This note is not on hand, try to publish it");
                    // Outcome by status: NotEnoughAudioToProcess is true; RecordingFinalAndSuccess
                    // is true only with non-empty data content; any other status is true only with
                    // non-empty data content. Example: NotEnoughAudioToProcess with empty content
                    // gives true, because the else branch never sets the value back to false.
                    bool tempNeedToPublish = false;

                    if (currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.NotEnoughAudioToProcess)
                    {
                        tempNeedToPublish = true;
                    }
                    // The final-success case depends on data content alone; the
                    // NotEnoughAudioToProcess check above plays no part in it.
                    if (currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess)
                    {
                        tempNeedToPublish = true;
                        if (string.IsNullOrEmpty(dataModel.GetData().content))
                        {
                            tempNeedToPublish = false;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(dataModel.GetData().content))
                        {
                            tempNeedToPublish = true;
                        }
                    }
                    Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify] tempNeedToPublish : " + tempNeedToPublish.ToString());

                    // A true value still has to pass the guid and content checks and the
                    // publishing flags before a request is sent.
                    if (tempNeedToPublish)
                    {
                        // PreProcessingBeforePublishNewAnno is evaluated only when the guid is
                        // empty, because && stops early. It can change the view or data text even
                        // when the publish flags then block the request.
                        if ((string.IsNullOrEmpty(dataModel.GetData().guid)) && PreProcessingBeforePublishNewAnno())
                        {
                            if ((false == this.isPublishing) && (false == this.IsPublished))
                            {
                                this.isPublishing = true;
                                this.SetEnableDragAndScale(false);
                                PublishNewAnnotationDataToServer(() =>
                                {
                                    Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify] PublishNewAnnotationDataToServer complete");
                                    this.isPublishing = false;
                                    this.SetEnableDragAndScale(true);
                                    this.SetEnableLaserPenCollider(true);
                                    menuView.SetupByData(dataModel.GetData());
                                    menuView.HideRecordingStatus();
                                    this.IsPublished = true;
                                });
                            }
                            else
                            {
                                Debug.LogError("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify] This one is publishing or published, no need to publish it again");
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify] no need to publish, GOID : " + this.GameObjId.ToString());
                    }
                }
                else
                {
                    Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify] isCurOnHand : " + this.isCurOnHand.ToString());
                }
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify] no menu view");
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnSpeechToTextProcessingNotify][Leave]");
        }

        /// <summary>
        /// Creates the note on the server. It copies the current transform and corners into the
        /// data, stamps the app version and the local user's name, and sends an update request. On
        /// success the returned data replaces the model and others are told. On error isPublishing
        /// is cleared and drag and scale are turned back on, so a later path can try again.
        /// </summary>
        public void PublishNewAnnotationDataToServer(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[PDSNewAnnotationMenuController][PublishNewAnnotationDataToServer] GOID : " + this.gameObjectId.ToString());
            // The pose must be copied from the transform before reading the data, or the server
            // would get a stale position.
            this.RecordTransformToData();
            SingleAnnotationData tempData = dataModel.GetData();
            // Version and owner name are written into the data object returned by GetData just
            // before it is sent.
            tempData.version = Version.GetFullVersion();
            tempData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;

            Debug.Log("[PDSNewAnnotationMenuController][PublishNewAnnotationDataToServer] Try to update data : " +
                tempData.ToString() + ", GOID : " + this.gameObjectId.ToString());
            // A note that already has a guid is treated as created; the method returns without a
            // request and without calling inCb.
            if (false == string.IsNullOrEmpty(tempData.guid))
            {
                Debug.LogError("[PDSNewAnnotationMenuController][PublishNewAnnotationDataToServer] publish new note, but it has GUID already! GUID : "
                    + tempData.guid);
                return;
            }
            // A new helper per request; the lambdas keep this controller alive in the closure
            // until the response arrives.
            var tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            // The success path raises a telemetry event once, stores the returned data through
            // OnUpdateAnnotationScaleDataComplete (which also messages other users), sends the
            // annotation message to others and runs inCb, which callers use to set IsPublished.
            tempHelper.UpdateAnnotationDataRequest(tempData,
                (tempReturnData) =>
                {
                    // Do the annotation track event here for once
                    CommonComponent.EventBus.TriggerEvent(new AnnotationTelemetryPublishEvent());
                    this.OnUpdateAnnotationScaleDataComplete(tempReturnData);
                    VRMeetingMultiplayerManager.instance.SendAnnotationMessage(CommonComponent.NetworkTargets.OTHERS);
                    if (null != inCb)
                    {
                        inCb();
                    }
                },
                (tempErr) =>
                {
                    // inCb is not called on error, so IsPublished stays false and the note remains
                    // eligible for another publish attempt.
                    this.OnUpdateAnnotationDataError(tempErr);
                    this.isPublishing = false;
                    this.SetEnableDragAndScale(true);
                });
        }
        /// <summary>
        /// Hard stop of the recording through the helper. OnSpeechToTextRecognize uses it when
        /// results arrive for a destroyed note.
        /// </summary>
        public void ForceStopRecording()
        {
            Debug.Log("[PDSNewAnnotationMenuController][ForceStopRecording][Enter]");
            if (null != recordingBevHelper)
            {
                recordingBevHelper.ForceStopRecording();
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationMenuController][ForceStopRecording] recordingBevHelper is null");
            }
            Debug.Log("[PDSNewAnnotationMenuController][ForceStopRecording][Leave]");
        }

        /// <summary>
        /// Asks whoever handles CloseAnnotationEvent to remove this note by instance id, with no
        /// server request. It is used for notes that were never published.
        /// </summary>
        public void CloseWithoutInformServer()
        {
            Debug.Log("[PDSNewAnnotationMenuController][CloseWithoutInformServer][Enter] goid : " + this.gameObjectId.ToString());
            // The event carries only the instance id; closing the note is left to the event's
            // handlers.
            CommonComponent.EventBus.TriggerEvent(new CloseAnnotationEvent(this.gameObjectId));
            Debug.Log("[PDSNewAnnotationMenuController][CloseWithoutInformServer][Leave] goid : " + this.gameObjectId.ToString());
        }

        /// <summary>
        /// False when there is no view; otherwise the view decides.
        /// </summary>
        public bool IsVisible()
        {
            return (null != menuView) && menuView.IsVisible();
        }
        public void ShowNote()
        {
            if (null != this.menuView)
            {
                this.menuView.SetVisible(true);
            }
        }
        public void HideNote()
        {
            if (null != this.menuView)
            {
                this.menuView.SetVisible(false);
            }
        }

        /// <summary>
        /// Unlike ShowNote and HideNote, this has no null check on the view.
        /// </summary>
        public void SetVisible(bool inVisible)
        {
            this.menuView.SetVisible(inVisible);
        }

        /// <summary>
        /// Turns the view's laser-pen collider on or off. Publish success callbacks turn it on.
        /// </summary>
        public void SetEnableLaserPenCollider(bool inEnable)
        {
            if (null != menuView)
            {
                menuView.SetLaserPenColliderEnable(inEnable);
            }
        }

        public void ShowInitSize()
        {
            if (null != menuView)
            {
                menuView.ShowInitSize();
            }
        }

        /// <summary>
        /// One switch for all manipulation: the ray drag flag, the grab move component, and the
        /// colliders of the scale triggers and grab scale helpers. Server round trips turn it off
        /// while a request is pending and back on in the callback.
        /// </summary>
        public void SetEnableDragAndScale(bool inEnable)
        {
            Debug.Log("[PDSNewAnnotationMenuController][SetEnableDragAndScale] inEnable : " + inEnable.ToString() +
                ", GOID : " + this.gameObjectId.ToString());
            SetCanDrag(inEnable);
            SetEnableScalerCollider(inEnable);
            SetEnableGrabScaleCollider(inEnable);
        }
        /// <summary>
        /// Tells other users that this client's drag has ended, if it was dragging, and then locks
        /// manipulation. It does not clear IsDraggingBySelf; callers do that.
        /// </summary>
        public void ForceCancelDrag()
        {
            Debug.Log("[PDSNewAnnotationMenuController][ForceCancelDrag]");
            // Read through the field, so the message goes out whenever the flag is set. In the
            // drag-start conflict paths the flag has just been set to true, so an end-drag message
            // is sent there as well.
            if (this.isDraggingBySelf)
            {
                Debug.Log("[PDSNewAnnotationMenuController][ForceCancelDrag] Dragging by self, need to inform other user to disable the dragging indicator");
                VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(
                    this.dataModel.GetData().guid, this.GetTimeStampInMiliSec(), this.draggingHand);
            }
            // Disabling also blocks new drags and scales until something turns them back on.
            this.SetEnableDragAndScale(false);
        }
        /// <summary>
        /// Scale counterpart of ForceCancelDrag. The end-scale message is sent only when this
        /// client was already scaling.
        /// </summary>
        public void ForceCancelScale()
        {
            Debug.Log("[PDSNewAnnotationMenuController][ForceCancelScale]");
            if (this.isScalingBySelf)
            {
                Debug.Log("[PDSNewAnnotationMenuController][ForceCancelScale] Scaling by self, need to inform other user to disable the scaling indicator");
                VRMeetingMultiplayerManager.instance.SendEndScaleAnnotationMessage(
                    this.dataModel.GetData().guid, this.scalingHand);
            }
            this.SetEnableDragAndScale(false);
        }
        /// <summary>
        /// Reports the ray dragger's own state, independent of the IsDraggingBySelf flag kept here.
        /// </summary>
        public bool IsDragging()
        {
            return (null != objUserSphereDragger) && (objUserSphereDragger.IsDragging);
        }
        /// <summary>
        /// The ray dragger is gated by its AllowDrag flag; the grab mover is gated by enabling or
        /// disabling the component.
        /// </summary>
        public void SetCanDrag(bool inCanDrag)
        {
            Debug.Log("[PDSNewAnnotationMenuController][SetCanDrag] inCanDrag : " + inCanDrag.ToString());
            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.AllowDrag = inCanDrag;
            }
            if (null != grabMoveHelper)
            {
                grabMoveHelper.enabled = inCanDrag;
            }
        }
        /// <summary>
        /// inExcept lets a caller leave one handle's collider untouched. With the default null
        /// nothing is skipped, because every handle has a GameObject.
        /// </summary>
        public void SetEnableScalerCollider(bool inEnable, GameObject inExcept = null)
        {
            Debug.Log("[PDSNewAnnotationMenuController][SetEnableScalerCollider] inEnable : " + inEnable.ToString());

            for (int i = 0; i < scaleTriggers.Length; ++i)
            {
                // Compares GameObjects, so the excluded handle is matched by the object it sits
                // on.
                if ((null != scaleTriggers[i]) && (inExcept != scaleTriggers[i].gameObject))
                {
                    scaleTriggers[i].SetEnableCollider(inEnable);
                }
            }

            for (int i = 0; i < grabScaleHelpers.Length; ++i)
            {
                if ((null != grabScaleHelpers[i]) && (inExcept != grabScaleHelpers[i].gameObject))
                {
                    grabScaleHelpers[i].SetEnableCollider(inEnable);
                }
            }
        }
        /// <summary>
        /// Toggles only the grab scale handles; SetEnableDragAndScale calls it after
        /// SetEnableScalerCollider, which has already set the same colliders.
        /// </summary>
        public void SetEnableGrabScaleCollider(bool inEnable)
        {
            Debug.Log("[PDSNewAnnotationMenuController][SetEnableGrabScaleCollider] inEnable : " + inEnable.ToString());

            for (int i = 0; i < grabScaleHelpers.Length; ++i)
            {
                if (null != grabScaleHelpers[i])
                {
                    grabScaleHelpers[i].SetEnableCollider(inEnable);
                }
            }
        }

        /// <summary>
        /// Start of a ray drag. It records the hand, switches the view to dragging visuals and
        /// blocks the grab mover. For a published note it then checks for conflicts with other
        /// users; a conflict cancels the drag and locks the note, otherwise the start is broadcast.
        /// </summary>
        private void OnStartDragByRay(object inHand)
        {
            // The dragger passes the hand as an object; it is kept for the start and end messages
            // and for aiming the docking hint.
            this.draggingHand = (Hand)inHand;
            Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByRay][Enter] dragging hand : " + this.draggingHand.ToString() +
                  ", GOID: " + this.gameObjectId.ToString());
            this.menuView.ShowDragEffect(true);
            this.menuView.SetTextToDraggingColor();
            this.menuView.ShowDraggingCursor(true);
            // Set before the conflict checks, so the periodic broadcast in Update and the end-drag
            // message in ForceCancelDrag both see a drag in progress.
            this.IsDraggingBySelf = true;

            // Prevents a grab drag from starting while the ray drag runs. OnEndDragByRay sets both
            // hands back to allowed.
            if (null != grabMoveHelper)
            {
                grabMoveHelper.AllowDragForRightHand = false;
                grabMoveHelper.AllowDragForLeftHand = false;
            }

            // Offset from the note to the headset camera (head position minus note position),
            // passed to the dragger when the drag starts.
            Vector3 tempNeedPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - cachedTrans.position;
            if (null != objUserSphereDragger)
            {
                // To let the drag helper can store this new local position
                objUserSphereDragger.ResetPosition(tempNeedPosition);
            }


            // A guid-less note has nothing to coordinate with others, so it is dragged locally
            // without messages.
            if (string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                this.IsDraggingBySelf = true;
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByRay] This note has no GUID, no need to inform others it's started dragging, GOID : " + this.gameObjectId.ToString());
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByRay][Leave] GOID : " + this.gameObjectId.ToString());
                return;
            }

            // Another user holds the note. The drag is cancelled, which also sends an end-drag
            // because the self flag is set, and manipulation stays locked until something turns it
            // back on.
            if (IsDraggingByOther)
            {
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByRay] This note is dragging by other, GUID : " + this.GetGuid()
                    + ", GOID : " + this.gameObjectId.ToString());
                // ForceCancelDrag runs before the flag is cleared, which is why it sends the
                // end-drag message.
                this.ForceCancelDrag();
                this.IsDraggingBySelf = false;
                this.SetEnableDragAndScale(false);
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByRay][Leave] GOID : " + this.gameObjectId.ToString());
                return;
            }
            // A note that someone else is scaling cannot be dragged either; it is handled the same
            // way as a drag by another user.
            if (IsScalingByOther)
            {
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByRay] This note is scaling by other, GUID : " + this.GetGuid()
                    + ", GOID : " + this.gameObjectId.ToString());
                this.ForceCancelDrag();
                this.IsDraggingBySelf = false;
                this.SetEnableDragAndScale(false);
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByRay][Leave] GOID : " + this.gameObjectId.ToString());
                return;
            }

            // The start timestamp in milliseconds lets receivers order start and end messages for
            // this guid.
            IsDraggingBySelf = true;
            VRMeetingMultiplayerManager.instance.SendStartDragAnnotationMessage(dataModel.GetData().guid, this.GetTimeStampInMiliSec(), this.draggingHand);

            // Informs sticky objects which hand started dragging this note. OnEndDragByRay raises
            // the matching stop event.
            CommonComponent.EventBus.TriggerEvent(new PDSStartDraggingInformStickyObjEvent(this.gameObject, this.draggingHand));

            Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByRay][Leave] GOID : " + this.gameObjectId.ToString());
        }
        /// <summary>
        /// Start of a grab drag. It follows the same conflict rules as the ray drag, but shows no
        /// cursor, does not reset the dragger's offset and raises no sticky-object event. Because
        /// Awake removes the grab mover, nothing hooks this up after wake-up.
        /// </summary>
        private void OnStartDragByGrab(object inHand)
        {
            this.draggingHand = (Hand)inHand;
            Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByGrab][Enter] dragging hand : " + this.draggingHand.ToString() +
                  ", GOID: " + this.gameObjectId.ToString());
            this.menuView.ShowDragEffect(true);
            this.menuView.SetTextToDraggingColor();
            IsDraggingBySelf = true;

            // Blocks ray dragging while the grab drag runs. OnEndDragByGrab allows it again.
            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.AllowDrag = false;
            }

            // Guid-less notes are dragged locally without any message.
            if (string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                this.IsDraggingBySelf = true;
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByGrab] This note has no GUID, no need to inform others it's started dragging, GOID : " + this.gameObjectId.ToString());
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByGrab][Leave] GOID : " + this.gameObjectId.ToString());
                return;
            }

            if (IsDraggingByOther)
            {
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByGrab] This note is dragging by other, GUID : " + this.GetGuid()
                    + ", GOID : " + this.gameObjectId.ToString());
                this.ForceCancelDrag();
                this.IsDraggingBySelf = false;
                this.SetEnableDragAndScale(false);
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByGrab][Leave] GOID : " + this.gameObjectId.ToString());
                return;
            }
            if (IsScalingByOther)
            {
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByGrab] This note is scaling by other, GUID : " + this.GetGuid()
                    + ", GOID : " + this.gameObjectId.ToString());
                this.ForceCancelDrag();
                this.IsDraggingBySelf = false;
                this.SetEnableDragAndScale(false);
                Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByGrab][Leave] GOID : " + this.gameObjectId.ToString());
                return;
            }

            IsDraggingBySelf = true;
            VRMeetingMultiplayerManager.instance.SendStartDragAnnotationMessage(dataModel.GetData().guid, this.GetTimeStampInMiliSec(), this.draggingHand);
            Debug.Log("[PDSNewAnnotationMenuController][OnStartDragByGrab][Leave] GOID : " + this.gameObjectId.ToString());
        }
        /// <summary>
        /// End of a ray drag. The note first snaps to an AR plane if the ray hits one, then the
        /// drag visuals are reset. For a published note the final pose is saved and broadcast with
        /// an end-drag message.
        /// </summary>
        private void OnEndDragByRay(object inHand)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnEndDragByRay][Enter] GOID : " + this.gameObjectId.ToString());
            var tempHand = (Hand)inHand;
            // Alignment comes before the save, so the pose that is recorded and sent is the one
            // snapped to the plane.
            AlignWithArPlane(tempHand);

            // Clearing the flag also zeroes the drag start timestamp and stops the periodic
            // broadcasts in Update.
            IsDraggingBySelf = false;
            this.menuView.ShowDragEffect(false);
            this.menuView.SetTextToNormalColor();
            this.menuView.ShowDraggingCursor(false);
            // Grab dragging is allowed again for both hands. SetAllowGrabForHand can restrict a
            // hand later.
            if (null != grabMoveHelper)
            {
                grabMoveHelper.AllowDragForRightHand = true;
                grabMoveHelper.AllowDragForLeftHand = true;
            }

            // Guid-less notes end the drag locally; they are saved when they are published.
            if (!string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                // Manipulation stays locked until the save callback, which runs on success and on
                // error.
                this.SetEnableDragAndScale(false);
                // After the save, the pose is recorded again and sent twice over: a dragging
                // message with the final pose, then an end-drag message with the hand captured at
                // the start of this method.
                this.UpdateAnnotationTransformDataToServer(() =>
                {
                    this.SetEnableDragAndScale(true);
                    RecordTransformToData();

                    // When dragging complete, try to move the annotation to the place which it should be
                    VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(
                        dataModel.GetData().guid, dataModel.GetData().posX, dataModel.GetData().posY, dataModel.GetData().posZ,
                        dataModel.GetData().rotEulerX, dataModel.GetData().rotEulerY, dataModel.GetData().rotEulerZ);

                    VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(
                        dataModel.GetData().guid, this.GetTimeStampInMiliSec(), tempHand);
                });

                // Raised right away, without waiting for the save, and it uses draggingHand rather
                // than the hand passed to this callback.
                CommonComponent.EventBus.TriggerEvent(new PDSStopDraggingInformStickyObjEvent(this.gameObject, this.draggingHand));
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnEndDragByRay][Leave] GOID : " + this.gameObjectId.ToString());
        }
        /// <summary>
        /// End of a grab drag. It matches OnEndDragByRay except that no AR-plane snapping is done
        /// and the ray dragger, not the grab mover, is allowed again.
        /// </summary>
        private void OnEndDragByGrab(object inHand)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnEndDragByGrab][Enter] GOID : " + this.gameObjectId.ToString());
            var tempHand = (Hand)inHand;
            IsDraggingBySelf = false;
            this.menuView.ShowDragEffect(false);
            this.menuView.SetTextToNormalColor();

            // Ray dragging was blocked in OnStartDragByGrab and is allowed again here.
            if (null != objUserSphereDragger)
            {
                objUserSphereDragger.AllowDrag = true;
            }

            // The same save-then-broadcast sequence as the ray drag end, using the hand passed to
            // this callback.
            if (!string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                SetEnableDragAndScale(false);
                this.UpdateAnnotationTransformDataToServer(() =>
                {
                    SetEnableDragAndScale(true);
                    RecordTransformToData();

                    // When dragging complete, try to move the annotation to the place which it should be
                    VRMeetingMultiplayerManager.instance.SendDraggingAnnotationMessage(
                        dataModel.GetData().guid, dataModel.GetData().posX, dataModel.GetData().posY, dataModel.GetData().posZ,
                        dataModel.GetData().rotEulerX, dataModel.GetData().rotEulerY, dataModel.GetData().rotEulerZ);

                    VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(
                        dataModel.GetData().guid, this.GetTimeStampInMiliSec(), tempHand);
                });
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnEndDragByGrab][Leave] GOID : " + this.gameObjectId.ToString());
        }
        /// <summary>
        /// Start of a scale from any handle. A published note that another user is scaling is
        /// cancelled; otherwise this client becomes the scaler, and for a published note the start
        /// is broadcast. Guid-less notes scale locally.
        /// </summary>
        private void OnStartScale(object inObj)
        {
            this.scalingHand = (Hand)inObj;
            Debug.Log("[PDSNewAnnotationMenuController][OnStartScale][Enter] GOID : " + this.gameObjectId.ToString() +
                ", scalingHand : " + this.scalingHand.ToString());
            // Unlike dragging, only a scale by another user blocks scaling; a drag by another user
            // does not.
            if (!string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                // ForceCancelScale sends an end-scale only if this client was already scaling. The
                // flag is then cleared and manipulation is left locked.
                if (this.IsScalingByOther)
                {
                    this.ForceCancelScale();
                    this.IsScalingBySelf = false;
                }
                else
                {
                    // Starts the periodic corner broadcasts in Update.
                    this.IsScalingBySelf = true;
                    VRMeetingMultiplayerManager.instance.SendStartScaleAnnotationMessage(dataModel.GetData().guid, this.GetTimeStampInMiliSec(), this.scalingHand);
                }
            }
            else
            {
                // Local scaling for notes without a guid.
                this.IsScalingBySelf = true;
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnStartScale][Leave] GOID : " + this.gameObjectId.ToString() +
                ", guid : " + dataModel.GetData().guid);

        }
        /// <summary>
        /// End of a scale. If this client was scaling, the note snaps to an AR plane and, for a
        /// published note, the corners are saved and broadcast. The self flag is cleared in every
        /// case.
        /// </summary>
        private void OnEndScale(object inObj)
        {
            this.scalingHand = (Hand)inObj;
            Debug.Log("[PDSNewAnnotationMenuController][OnEndScale][Enter] GOID : " + this.gameObjectId.ToString() +
                ", scalingHand : " + this.scalingHand.ToString());
            // Sometimes the IsScalingByMe attribute will set to false if some events like BC scene changed or other strange case
            // used like a flag not a real info, no code can check it really dragging.
            if (this.IsScalingBySelf)
            {
                // Snapping happens before the save, so the saved corners and pose reflect the
                // final placement.
                AlignWithArPlane(this.scalingHand);
                if (!string.IsNullOrEmpty(dataModel.GetData().guid))
                {
                    SetEnableDragAndScale(false);
                    // The callback runs on success and on error. It turns manipulation back on,
                    // re-records, and sends the final corners followed by end-scale, reading
                    // scalingHand when the callback runs.
                    this.UpdateAnnotationScaleDataToServer(() =>
                    {
                        SetEnableDragAndScale(true);
                        RecordTransformToData();

                        // When scaling complete, try to change to annotation size to what it should be
                        VRMeetingMultiplayerManager.instance.SendScalingAnnotationMessage(
                            dataModel.GetData().guid, dataModel.GetData().upperLeftCornerX, dataModel.GetData().upperLeftCornerY,
                            dataModel.GetData().bottomRightCornerX, dataModel.GetData().bottomRightCornerY);

                        VRMeetingMultiplayerManager.instance.SendEndScaleAnnotationMessage(
                            dataModel.GetData().guid, this.scalingHand);
                    });
                }
                else
                {
                    Debug.Log("[PDSNewAnnotationMenuController][OnEndScale] it has no GUID, just end scale");
                }
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationMenuController][OnEndScale] not scale by self, but end scale callback triggered, impossible case, GOID : " + this.gameObjectId.ToString());
            }
            // Cleared on both branches, which also zeroes the scale start timestamp.
            this.IsScalingBySelf = false;
            Debug.Log("[PDSNewAnnotationMenuController][OnEndScale][Leave] GOID : " + this.gameObjectId.ToString() +
               ", guid : " + dataModel.GetData().guid);
        }

        /// <summary>
        /// Set from outside when another user's drag messages arrive. This class only reads it, to
        /// refuse conflicting drags, scales and edits.
        /// </summary>
        private bool isDraggingByOther;
        public bool IsDraggingByOther
        {
            get { return isDraggingByOther; }
            set { isDraggingByOther = value; }
        }

        /// <summary>
        /// Whenever the flag is cleared, the start timestamp is set to zero, so a non-zero
        /// StartDragBySelfTimeStamp can only survive while this client is dragging.
        /// </summary>
        private bool isDraggingBySelf;
        public bool IsDraggingBySelf
        {
            get { return isDraggingBySelf; }
            set
            {
                this.isDraggingBySelf = value;
                if (false == this.isDraggingBySelf)
                {
                    this.startDragBySelfTimeStamp = 0;
                }
            }
        }

        /// <summary>
        /// Start time of this client's drag in milliseconds since the Unix epoch. This class only
        /// writes zero to it, through the setter of IsDraggingBySelf; other code sets real values.
        /// </summary>
        private long startDragBySelfTimeStamp;
        public long StartDragBySelfTimeStamp
        {
            get { return this.startDragBySelfTimeStamp; }
            set { this.startDragBySelfTimeStamp = value; }
        }

        #region Overrided and reload functions
        /// <summary>
        /// Set from outside for another user's scaling. This class reads it to cancel local drags
        /// and scales and to refuse editing.
        /// </summary>
        private bool isScalingByOther;
        public bool IsScalingByOther
        {
            get { return isScalingByOther; }
            set { isScalingByOther = value; }
        }

        /// <summary>
        /// Clearing the flag also zeroes StartScaleBySelfTimeStamp, as with dragging.
        /// </summary>
        private bool isScalingBySelf;
        public bool IsScalingBySelf
        {
            get { return isScalingBySelf; }
            set
            {
                this.isScalingBySelf = value;
                if (false == this.isScalingBySelf)
                {
                    this.startScaleBySelfTimeStamp = 0;
                }
            }
        }

        /// <summary>
        /// Start time of this client's scale in milliseconds since the Unix epoch; zero when the
        /// client is not scaling.
        /// </summary>
        private long startScaleBySelfTimeStamp;
        public long StartScaleBySelfTimeStamp
        {
            get { return this.startScaleBySelfTimeStamp; }
            set { this.startScaleBySelfTimeStamp = value; }
        }
        public bool IsScaling()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Set from outside when another user edits the note; OnEditBtnClick refuses to open the
        /// editor while it is true.
        /// </summary>
        private bool isEditingByOther;
        public bool IsEditingByOther
        {
            get { return isEditingByOther; }
            set { isEditingByOther = value; }
        }

        /// <summary>
        /// Clearing the flag also zeroes StartEditingBySelfTimeStamp. OnEditBtnClick sets the flag
        /// and then writes the timestamp, in that order.
        /// </summary>
        private bool isEditingBySelf;
        public bool IsEditingBySelf
        {
            get { return isEditingBySelf; }
            set
            {
                this.isEditingBySelf = value;
                if (false == this.isEditingBySelf)
                {
                    this.startEditingBySelfTimeStamp = 0;
                }
            }
        }

        /// <summary>
        /// Edit start time in milliseconds since the Unix epoch, written by OnEditBtnClick.
        /// </summary>
        private long startEditingBySelfTimeStamp;
        public long StartEditingBySelfTimeStamp
        {
            get { return this.startEditingBySelfTimeStamp; }
            set { this.startEditingBySelfTimeStamp = value; }
        }

        /// <summary>
        /// True from the upload button click until the upload finishes, fails or is refused for
        /// lack of storage.
        /// </summary>
        private bool isUploading;
        #region SDK Callback functions

        /// <summary>
        /// Copies the note's current state into the data model: the room token, world position,
        /// euler rotation and local scale from the transform, plus the background corners and
        /// minimum corners from the view. It runs before every transform or scale save and before
        /// each broadcast built from the model.
        /// </summary>
        public void RecordTransformToData()
        {
            Debug.Log("[PDSNewAnnotationMenuController][RecordTransformToData][Enter]");
            SingleAnnotationData tempData = dataModel.GetData();
            // The room token comes from the current session every time, so the note is saved under
            // whichever file room is active when this runs.
            tempData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempData.posX = this.cachedTrans.position.x;
            tempData.posY = this.cachedTrans.position.y;
            tempData.posZ = this.cachedTrans.position.z;
            tempData.rotEulerX = cachedTrans.eulerAngles.x;
            tempData.rotEulerY = cachedTrans.eulerAngles.y;
            tempData.rotEulerZ = cachedTrans.eulerAngles.z;
            tempData.scaleX = cachedTrans.localScale.x;
            tempData.scaleY = cachedTrans.localScale.y;
            tempData.scaleZ = cachedTrans.localScale.z;

            // The corners come from the view, not from the transform scale, so resizing the
            // background is what scale messages carry.
            tempData.upperLeftCornerX = menuView.GetBgUpperLeftCorner().x;
            tempData.upperLeftCornerY = menuView.GetBgUpperLeftCorner().y;
            tempData.bottomRightCornerX = menuView.GetBgBottomRightCorner().x;
            tempData.bottomRightCornerY = menuView.GetBgBottomRightCorner().y;

            tempData.minUpperLeftX = menuView.GetMinBgUpperLeft().x;
            tempData.minUpperLeftY = menuView.GetMinBgUpperLeft().y;
            tempData.minBottomRightX = menuView.GetMinBgBottomRight().x;
            tempData.minBottomRightY = menuView.GetMinBgBottomRight().y;
            // Writes the data back into the model after the edits.
            this.dataModel.SetData(tempData);
            Debug.Log("[PDSNewAnnotationMenuController][RecordTransformToData][Leave]");
        }

        /// <summary>
        /// Transform saves only store the server's reply; other users learn the pose from the
        /// dragging and end-drag messages sent in the caller's callback.
        /// </summary>
        private void OnUpdateAnnotationTransformDataComplete(SingleAnnotationData inData)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnUpdateAnnotationTransformDataComplete][Enter] GOID : " + this.gameObjectId.ToString());
            if (null != dataModel)
            {
                dataModel.SetData(inData);
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnUpdateAnnotationTransformDataComplete][Leave]");
        }
        /// <summary>
        /// Stores the server's reply and then tells other users. Scale saves, content saves and
        /// new-note publishes all use this handler.
        /// </summary>
        private void OnUpdateAnnotationScaleDataComplete(SingleAnnotationData inData)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnUpdateAnnotationScaleDataComplete][Enter] GOID : " + this.gameObjectId.ToString());
            if (null != dataModel)
            {
                dataModel.SetData(inData);
                // Send out annotation message to others, for synchronous reason.
                VRMeetingMultiplayerManager.instance.SendAnnotationMessage(CommonComponent.NetworkTargets.OTHERS);
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnUpdateAnnotationScaleDataComplete][Leave]");
        }
        /// <summary>
        /// Web errors can arrive after the note has been destroyed; the guard skips the rest in
        /// that case. Otherwise the error is only logged, and the caller's callback handles
        /// recovery.
        /// </summary>
        private void OnUpdateAnnotationDataError(string inData)
        {
            // Routine call. The client destroyed the annotation note and its parent which is this script, but delay callback
            if ((true == this.isDestroyed) || (null == this.gameObject))
            {
                Debug.LogError("[PDSNewAnnotationMenuController][OnUpdateAnnotationDataError] Destroyed");
                return;
            }

            Debug.LogError("[PDSNewAnnotationMenuController][OnUpdateAnnotationDataError] Err: " + inData +
                ", GOID : " + this.gameObjectId.ToString());
        }

        /// <summary>
        /// Saves the current pose and corners. inCb runs after both success and error, so callers
        /// can always turn manipulation back on and re-broadcast from it.
        /// </summary>
        public void UpdateAnnotationTransformDataToServer(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationTransformDataToServer][Enter] GOID : " + this.gameObjectId.ToString());
            this.RecordTransformToData();
            SingleAnnotationData tempData = dataModel.GetData();
            tempData.version = Version.GetFullVersion();

            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationTransformDataToServer] Try to update data : " +
                tempData.ToString() + ", GOID : " + this.gameObjectId.ToString());
            var tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            // Success stores the returned data in the model before inCb runs, so the callback
            // broadcasts the server's version of the data.
            tempHelper.UpdateAnnotationDataRequest(tempData,
                (tempReturnData) =>
                {
                    this.OnUpdateAnnotationTransformDataComplete(tempReturnData);
                    if (null != inCb)
                    {
                        inCb();
                    }
                },
                (tempErr) =>
                {
                    // Even on failure inCb runs, so the note is unlocked and the local pose is
                    // broadcast although the server kept the old one.
                    this.OnUpdateAnnotationDataError(tempErr);
                    if (null != inCb)
                    {
                        inCb();
                    }
                });
            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationTransformDataToServer][Leave]");
        }
        /// <summary>
        /// Same as the transform save, except that success goes through
        /// OnUpdateAnnotationScaleDataComplete, which also messages other users.
        /// </summary>
        public void UpdateAnnotationScaleDataToServer(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationScaleDataToServer][Enter] GOID : " + this.gameObjectId.ToString());
            this.RecordTransformToData();
            SingleAnnotationData tempData = dataModel.GetData();
            tempData.version = Version.GetFullVersion();

            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationScaleDataToServer] Try to update data : " +
                tempData.ToString() + ", GOID : " + this.gameObjectId.ToString());
            var tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            tempHelper.UpdateAnnotationDataRequest(tempData,
                (tempReturnData) =>
                {
                    this.OnUpdateAnnotationScaleDataComplete(tempReturnData);
                    if (null != inCb)
                    {
                        inCb();
                    }
                },
                (tempError) =>
                {
                    this.OnUpdateAnnotationDataError(tempError);
                    if (null != inCb)
                    {
                        inCb();
                    }
                });
            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationScaleDataToServer][Leave]");
        }
        /// <summary>
        /// Replaces the note's text in the view and in the data, then saves the data. The transform
        /// is not recorded first, so the pose last stored in the model is sent with the new
        /// content. inCb runs on success and on error.
        /// </summary>
        public void UpdateAnnotationContentsDataToServer(string inContent, CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationContentsDataToServer][Enter]");
            // The view is updated before the request, so the user sees the new text even if the
            // save fails.
            this.menuView.ReplaceContentText(inContent);

            SingleAnnotationData tempData = dataModel.GetData();
            tempData.content = inContent;
            tempData.version = Version.GetFullVersion();

            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationContentsDataToServer] Try to update data : " +
                tempData.ToString() + ", GOID : " + this.gameObjectId.ToString());
            var tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            // Success also messages other users through the scale-complete handler.
            tempHelper.UpdateAnnotationDataRequest(tempData,
                (tempReturnData) =>
                {
                    this.OnUpdateAnnotationScaleDataComplete(tempReturnData);
                    if (null != inCb)
                    {
                        inCb();
                    }
                },
                (tempError) =>
                {
                    this.OnUpdateAnnotationDataError(tempError);
                    if (null != inCb)
                    {
                        inCb();
                    }
                });
            Debug.Log("[PDSNewAnnotationMenuController][UpdateAnnotationContentsDataToServer][Leave]");
        }

        #endregion

        /// <summary>
        /// Hides the note and removes it. A guid-less note is closed locally at once. A published
        /// note first ends any drag or scale of this client for other users, locks manipulation,
        /// and asks the server to delete it; both the delete success and the delete error close the
        /// note locally.
        /// </summary>
        public void Close()
        {
            Debug.Log("[PDSNewAnnotationMenuController][Close] GOID : " + this.gameObjectId.ToString());
            // Hidden first so the note disappears at once while the delete request is pending.
            if (null != this.menuView)
            {
                this.menuView.SetVisible(false);
            }
            // Nothing exists on the server to delete, so only CloseAnnotationEvent is raised.
            if (string.IsNullOrEmpty(dataModel.GetData().guid))
            {
                Debug.LogError("[PDSNewAnnotationMenuController][Close] No guid, close it");
                CommonComponent.EventBus.TriggerEvent(new CloseAnnotationEvent(this.gameObjectId));
                return;
            }

            Debug.Log("[PDSNewAnnotationMenuController][Close] Try to delete it from server, guid :" + dataModel.GetData().guid);
            // Other users would otherwise keep showing this client's drag or scale indicator on a
            // note that no longer exists.
            if (isDraggingBySelf)
            {
                Debug.Log("[PDSNewAnnotationMenuController][Close] This one is dragging by self, need to send end drag message to other users");
                VRMeetingMultiplayerManager.instance.SendEndDragAnnotationMessage(
                    dataModel.GetData().guid, this.GetTimeStampInMiliSec(), this.draggingHand);
            }
            if (isScalingBySelf)
            {
                Debug.Log("[PDSNewAnnotationMenuController][Close] This one is scaling by self, need to send end scale message to other users");
                VRMeetingMultiplayerManager.instance.SendEndScaleAnnotationMessage(
                    dataModel.GetData().guid, this.scalingHand);
            }
            // Prevents new drags or scales from starting while the delete is in flight.
            this.SetEnableDragAndScale(false);

            // Update to server
            var tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            // Deletion goes by the whole data object; the outcome is handled by the two handlers
            // below.
            tempHelper.DeleteAnnotationDataRequest(dataModel.GetData(), OnDeleteAnnotationComplete, OnDeleteAnnotationError);
        }

        /// <summary>
        /// Tells other users and raises the local close event, which removes this note by instance
        /// id.
        /// </summary>
        private void OnDeleteAnnotationComplete(string inStr)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnDeleteAnnotationComplete] Delete annotation request complete, GOID : " + this.gameObjectId.ToString());
            VRMeetingMultiplayerManager.instance.SendAnnotationMessage(CommonComponent.NetworkTargets.OTHERS);
            CommonComponent.EventBus.TriggerEvent(new CloseAnnotationEvent(this.gameObjectId));
        }
        /// <summary>
        /// Unless the note has been destroyed, a failed delete still messages others, closes the
        /// note locally and hides it, so the user sees the same result as on success.
        /// </summary>
        private void OnDeleteAnnotationError(string inStr)
        {
            // Routine call. The client destroyed the annotation note and its parent which is this script, but delay callback
            if ((true == this.isDestroyed) || (null == this.gameObject))
            {
                Debug.LogError("[PDSNewAnnotationMenuController][OnDeleteAnnotationError] Destroyed, GOID : " + this.gameObjectId.ToString());
                return;
            }


            // The close event is raised even though the server may still hold the note.
            Debug.LogError("[PDSNewAnnotationMenuController][OnDeleteAnnotationError] Delete annotation request error, GOID : " + this.gameObjectId.ToString());
            VRMeetingMultiplayerManager.instance.SendAnnotationMessage(CommonComponent.NetworkTargets.OTHERS);
            CommonComponent.EventBus.TriggerEvent(new CloseAnnotationEvent(this.gameObjectId));


            Debug.LogError("[PDSNewAnnotationMenuController][OnDeleteAnnotationError] Err : " + inStr +
                ", GOID : " + this.gameObjectId.ToString());

            // Hides the view in case the close event handler leaves the object in place.
            this.SetVisible(false);
        }

        /// <summary>
        /// Started when the note leaves the hand. It locks manipulation, waits six seconds of
        /// unscaled time for trailing speech results, then publishes the note, or closes it locally
        /// when there is no content. If another path has published or is publishing, it does
        /// nothing.
        /// </summary>
        IEnumerator ReleasedWaitResult()
        {
            Debug.Log("[PDSNewAnnotationMenuController][ReleasedWaitResult][Enter] GOID : " + this.gameObjectId.ToString());
            // Locked right away so the released note cannot be moved while results are still
            // coming in.
            SetEnableDragAndScale(false);
            // Try to wait 6 secs, wait the rest result back
            var tempTimer = 0f;
            // Counts unscaled frame time so the wait does not depend on Time.timeScale. Example:
            // at 72 fps this is about 432 frames.
            while (tempTimer < 6)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            // Checked after the wait. If WaitToPublish or a processing notification published in
            // the meantime, this coroutine takes the else branch.
            if ((!isPublishing) && (!this.IsPublished))
            {
                if (PreProcessingBeforePublishNewAnno())
                {
                    this.isPublishing = true;
                    this.SetEnableDragAndScale(false);
                    PublishNewAnnotationDataToServer(() =>
                    {
                        Debug.Log("[PDSNewAnnotationMenuController][ReleasedWaitResult] PublishNewAnnotationDataToServer complete");
                        this.isPublishing = false;
                        this.SetEnableDragAndScale(true);
                        this.SetEnableLaserPenCollider(true);
                        menuView.SetupByData(dataModel.GetData());
                        menuView.HideRecordingStatus();
                        this.IsPublished = true;
                    });
                }
                else
                {
                    // PreProcessingBeforePublishNewAnno found no text in the view or data, so the
                    // note is dropped locally without a server call.
                    Debug.LogError("[PDSNewAnnotationMenuController][ReleasedWaitResult] no content, auto close it, GOID : " + this.gameObjectId.ToString());
                    this.SetEnableDragAndScale(false);
                    this.CloseWithoutInformServer();
                }
            }
            else
            {
                Debug.Log("[PDSNewAnnotationMenuController][ReleasedWaitResult] Already published, do nothing, GOID : " + this.gameObjectId.ToString());
            }
            Debug.Log("[PDSNewAnnotationMenuController][ReleasedWaitResult][Leave] GOID : " + this.gameObjectId.ToString());
        }

        #region Publish ways
        /// <summary>
        /// Opens the editor for a published note. It refuses while the note is being dragged or
        /// scaled by anyone, or edited by another user. Otherwise it locks the note, announces the
        /// edit, and asks the server to record this user as the editor. The editor opens only after
        /// the server agrees.
        /// </summary>
        public void OnEditBtnClick()
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnEditBtnClick][Enter] GOID : " + this.gameObjectId.ToString());
            // Any of the four manipulation flags blocks editing, for this client and for others.
            if (IsDraggingBySelf || IsScalingBySelf || IsDraggingByOther || IsScalingByOther)
            {
                Debug.LogWarning("[PDSNewAnnotationMenuController][OnEditBtnClick][Leave] This annotation is dragging or scaling, cannot be edited");
                return;
            }

            // The other user's edit lock is respected; no message is sent in this case.
            if (IsEditingByOther)
            {
                Debug.LogWarning("[PDSNewAnnotationMenuController][OnEditBtnClick][Leave] This annotation is editing by other user, cannot be edited");
                return;
            }

            // Blockers cover the note and manipulation is locked until the server replies.
            menuView.ShowBlackBlockers(true);
            this.SetEnableDragAndScale(false);

            // Other users are told before the server call, and the local flag and timestamp are
            // set right after.
            VRMeetingMultiplayerManager.instance.SendStartEditingAnnotationMessage(dataModel.GetData().guid, this.GetTimeStampInMiliSec());
            IsEditingBySelf = true;
            this.StartEditingBySelfTimeStamp = this.GetTimeStampInMiliSec();

            // The request carries the room token and guid from the data and the local user's id.
            SetAnnotationEditingUserIdInputData tempInputData = new SetAnnotationEditingUserIdInputData();
            tempInputData.belongRoomToken = dataModel.GetData().belongRoomToken;
            tempInputData.guid = dataModel.GetData().guid;
            tempInputData.editingUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            VrMeetingWebServiceHelperForAnnotation tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            tempHelper.SetAnnotationEditingUserRequest(tempInputData, OnSetAnnotationEditingUserComplete, OnSetAnnotationEditingUserError);
            Debug.Log("[PDSNewAnnotationMenuController][OnEditBtnClick][Leave] GOID : " + this.gameObjectId.ToString());
        }
        /// <summary>
        /// The server accepted this user as editor. The note is hidden, an event opens the editor
        /// with this controller, the blockers are removed and others receive the updated annotation
        /// message.
        /// </summary>
        private void OnSetAnnotationEditingUserComplete(SingleAnnotationData inData)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnSetAnnotationEditingUserComplete][Enter]");
            menuView.SetVisible(false);
            // The editor receives this controller, through which it can, for example, save content
            // with UpdateAnnotationContentsDataToServer.
            CommonComponent.EventBus.TriggerEvent(new PDSOpenAnnotationEditorEvent(this));
            menuView.ShowBlackBlockers(false);
            this.SetEnableDragAndScale(true);
            VRMeetingMultiplayerManager.instance.SendAnnotationMessage(CommonComponent.NetworkTargets.OTHERS);
            Debug.Log("[PDSNewAnnotationMenuController][OnSetAnnotationEditingUserComplete][Leave]");
        }
        /// <summary>
        /// The edit was refused or failed. The note is shown and unlocked again, the self-editing
        /// flag is cleared, and other users are told the edit has ended.
        /// </summary>
        private void OnSetAnnotationEditingUserError(string inErr)
        {
            Debug.LogError("[PDSNewAnnotationMenuController][OnSetAnnotationEditingUserError] Err : " + inErr);
            menuView.SetVisible(true);
            menuView.ShowBlackBlockers(false);
            this.SetEnableDragAndScale(true);
            this.IsEditingBySelf = false;
            VRMeetingMultiplayerManager.instance.SendEndEditingAnnotationMessage(this.dataModel.GetData().guid, this.GetTimeStampInMiliSec());
        }


        /// <summary>
        /// Uploads the note's text as a text file. It locks the note and its buttons, checks used
        /// storage against the limit, and then either shows a storage dialog and unlocks, or
        /// announces the upload and sends it. Each failure path unlocks the note and buttons again.
        /// </summary>
        public void OnUploadBtnClick()
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnUploadBtnClick][Enter] GOID : " + this.gameObjectId.ToString());

            // The note is locked before the size check, so the user cannot change it while the
            // check runs.
            this.isUploading = true;
            menuView.ShowBlackBlockers(true);
            menuView.ShowCircleGo(true);
            SetEnableDragAndScale(false);
            menuView.SetOperationBtnsActivate(false);

            // Two bytes per character is used as the size estimate. Example: 300 characters count
            // as 600.
            long tempContentSize = dataModel.GetData().content.Length * 2;
            VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
            // The storage check is asynchronous; everything that depends on it happens in these
            // callbacks.
            tempHelper.GetUploadedSize((inData) =>
            {
                // Refused when used plus estimated size exceeds the limit. Example: 1000 used +
                // 100 estimated = 1100 against a limit of 1050, so the dialog is shown.
                if ((inData.UploadedSize + tempContentSize) > inData.SizeLimit)
                {
                    Debug.LogError("[PDSNewAnnotationMenuController][OnUploadBtnClick] Storage not enough, used size : " + inData.UploadedSize.ToString() +
                        ", limit size : " + inData.SizeLimit.ToString() + ", content size : " + tempContentSize.ToString());
                    // The message key is picked by the size of the limit, and the two checks run
                    // in order so the larger threshold wins. Example: a limit of 2147483648 passes
                    // the first check but not the second, so the Pro key is used.
                    var tempMsgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Lite";
                    if (inData.SizeLimit >= 1073741824L)
                    {
                        tempMsgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Pro";
                    }
                    if (inData.SizeLimit >= 5368709120L)
                    {
                        tempMsgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Enterprise";
                    }
                    Debug.Log("[PDSNewAnnotationMenuController][OnUploadBtnClick] tempMsgL10nKey : " + tempMsgL10nKey);
                    VRMeetingDialogManager.instance.OpenDialog(VRMeetingDialogManager.DialogOption.DialogOptionOk, VRMeetingDialogManager.DialogPriority.Error,
                        VRMeetingDialogManager.DialogType.ViverseConfirm, "STRING_MessageMenu_Title_exceed_storage_limitation",
                        tempMsgL10nKey, "STRING_MessageMenu_Btn_OK", "", OnDialogConfirmed);

                    // The note and its buttons are unlocked again after the dialog is shown.
                    this.isUploading = false;
                    menuView.ShowBlackBlockers(false);
                    menuView.ShowCircleGo(false);
                    SetEnableDragAndScale(true);
                    menuView.SetOperationBtnsActivate(true);
                }
                else
                {
                    // The lock is applied again here, matching the state set before the check.
                    Debug.Log("[PDSNewAnnotationMenuController][OnUploadBtnClick] Storage is enough, try to upload, content size : " + tempContentSize.ToString());
                    this.isUploading = true;
                    menuView.ShowBlackBlockers(true);
                    menuView.ShowCircleGo(true);
                    SetEnableDragAndScale(false);
                    menuView.SetOperationBtnsActivate(false);

                    // Other users are told the upload has started before the request is sent. The
                    // success and error handlers each send the matching end message.
                    VRMeetingMultiplayerManager.instance.SendStartUploadingAnnotationAsTxtFileMessage(dataModel.GetData().guid, this.GetTimeStampInMiliSec());
                    UploadAsTxtFileInputData tempInputData = new UploadAsTxtFileInputData();
                    tempInputData.guid = dataModel.GetData().guid;
                    tempInputData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    var tempAnnotationHelper = new VrMeetingWebServiceHelperForAnnotation();
                    tempAnnotationHelper.UploadAsTxtFileRequest(tempInputData, UploadAsTxtFileRequestComplete, UploadAsTxtFileRequestError);
                }
            }, (inErr) =>
            {
                // The storage check itself failed; the note is unlocked and nothing is uploaded.
                Debug.LogError("[PDSNewAnnotationMenuController][OnUploadBtnClick] GetUploadedSize failed, err : " + inErr);
                this.isUploading = false;
                menuView.ShowBlackBlockers(false);
                menuView.ShowCircleGo(false);
                SetEnableDragAndScale(true);
                menuView.SetOperationBtnsActivate(true);
            });
            Debug.Log("[PDSNewAnnotationMenuController][OnUploadBtnClick][Leave] GOID : " + this.gameObjectId.ToString());
        }
        /// <summary>
        /// The end-upload message to others is sent only after the one-second confirmation
        /// finishes.
        /// </summary>
        private void UploadAsTxtFileRequestComplete(string inStr)
        {
            Debug.Log("[PDSNewAnnotationMenuController][UploadAsTxtFileRequestComplete][Enter]");
            // Run as a coroutine so the check mark stays visible for a moment before the note is
            // unlocked.
            base.StartCoroutine(ShowUploadCompleteForAWhile(() =>
            {
                VRMeetingMultiplayerManager.instance.SendEndUploadingAnnotationAsTxtFileMessage(dataModel.GetData().guid, this.GetTimeStampInMiliSec());
            }));
            Debug.Log("[PDSNewAnnotationMenuController][UploadAsTxtFileRequestComplete][Leave]");
        }

        /// <summary>
        /// Swaps the spinner for a check mark for one second, then removes the blockers, unlocks
        /// the note and buttons, clears isUploading and runs inCb.
        /// </summary>
        IEnumerator ShowUploadCompleteForAWhile(CallbackDefs.VoidDelegate inCb)
        {
            menuView.ShowCircleGo(false);
            menuView.ShowCheckGo(true);
            // WaitForSeconds uses scaled time, unlike the unscaled waits used elsewhere in this
            // class.
            yield return new WaitForSeconds(1f);
            menuView.ShowCheckGo(false);
            menuView.ShowBlackBlockers(false);
            SetEnableDragAndScale(true);
            menuView.SetOperationBtnsActivate(true);
            this.isUploading = false;
            if (null != inCb)
            {
                inCb();
            }
        }
        /// <summary>
        /// Clears all upload visuals at once, unlocks the note and buttons, and tells other users
        /// the upload has ended.
        /// </summary>
        private void UploadAsTxtFileRequestError(string inErr)
        {
            Debug.Log("[PDSNewAnnotationMenuController][UploadAsTxtFileRequestError][Enter] inErr : " + inErr);
            menuView.ShowCircleGo(false);
            menuView.ShowCheckGo(false);
            menuView.ShowBlackBlockers(false);
            this.SetEnableDragAndScale(true);
            menuView.SetOperationBtnsActivate(true);
            this.isUploading = false;
            VRMeetingMultiplayerManager.instance.SendEndUploadingAnnotationAsTxtFileMessage(dataModel.GetData().guid, this.GetTimeStampInMiliSec());
            Debug.Log("[PDSNewAnnotationMenuController][UploadAsTxtFileRequestError][Leave]");
        }
        #endregion

        /// <summary>
        /// Allows or blocks grab dragging and grab scaling for one hand. Values other than RIGHT
        /// and LEFT change nothing. After Awake the helpers are null, so this has no effect.
        /// </summary>
        public void SetAllowGrabForHand(Hand inHand, bool inAllow)
        {
            Debug.Log("[PDSNewAnnotationMenuController][SetAllowGrabForHand][Enter] GOID : " + this.gameObjectId.ToString() +
                ", hand : " + inHand.ToString() + ", allow : " + inAllow.ToString());
            // Each hand has its own flag, so blocking one hand leaves the other as it was.
            if (null != grabMoveHelper)
            {
                if (Hand.RIGHT == inHand)
                {
                    grabMoveHelper.AllowDragForRightHand = inAllow;
                }
                else if (Hand.LEFT == inHand)
                {
                    grabMoveHelper.AllowDragForLeftHand = inAllow;
                }
            }
            if (null != grabScaleHelpers)
            {
                for (int i = 0; i < grabScaleHelpers.Length; ++i)
                {
                    if (null != grabScaleHelpers[i])
                    {
                        if (Hand.RIGHT == inHand)
                        {
                            grabScaleHelpers[i].AllowScaleForRightHand = inAllow;
                        }
                        else if (Hand.LEFT == inHand)
                        {
                            grabScaleHelpers[i].AllowScaleForLeftHand = inAllow;
                        }
                    }
                }
            }
            Debug.Log("[PDSNewAnnotationMenuController][SetAllowGrabForHand][Leave] GOID : " + this.gameObjectId.ToString());
        }
        /// <summary>
        /// The Unix epoch in UTC, used as the zero point for message timestamps.
        /// </summary>
        private readonly System.DateTime timeOf1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        /// <summary>
        /// Milliseconds elapsed since the Unix epoch, truncated toward zero. Example: 1.5 s after
        /// the epoch gives 1500.
        /// </summary>
        private long GetTimeStampInMiliSec()
        {
            // UtcNow is used so timestamps from users in different time zones can be compared.
            var timeSpane = System.DateTime.UtcNow - timeOf1970;
            return (long)(timeSpane.TotalMilliseconds);
        }

        /// <summary>
        /// Forwards the input mode to the recording helper, or logs an error when there is none.
        /// </summary>
        public void SetIsHandTracking(bool inIsHandTracking)
        {
            if (null != recordingBevHelper)
            {
                recordingBevHelper.IsHandTracking = inIsHandTracking;
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationMenuController][SetIsHandTracking] recordingBevHelper is null");
            }
        }

        /// <summary>
        /// Builds a default-sized note with the given text at this object's pose, shows it, and
        /// sends it to the server. On success the returned data is applied and the note is unlocked
        /// and marked published. On error the note is unlocked and closed.
        /// </summary>
        public void GenerateDataThenPublish(string inContent)
        {
            Debug.Log("[PDSNewAnnotationMenuController][GenerateDataThenPublish][Enter]");
            // The view shows the note right away, before the server has answered.
            SetupData(CreateStandardAnnotationData(inContent));
            VrMeetingWebServiceHelperForAnnotation tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            // This path does not set or check isPublishing.
            tempHelper.UpdateAnnotationDataRequest(dataModel.GetData(),
                (inData) =>
                {
                    Debug.Log("[PDSNewAnnotationMenuController][GenerateDataThenPublish] Publish complete, then setup the data");
                    SetupData(inData);
                    menuView.SetupByData(dataModel.GetData());
                    menuView.ShowBlackBlockers(false);
                    this.SetEnableDragAndScale(true);
                    this.SetEnableLaserPenCollider(true);
                    menuView.HideRecordingStatus();
                    menuView.SetOperationBtnsActivate(true);
                    this.IsPublished = true;
                    VRMeetingMultiplayerManager.instance.SendAnnotationMessage(CommonComponent.NetworkTargets.OTHERS);
                }, (inErr) =>
                {
                    // Close chooses between a local close and a server delete based on the guid
                    // currently in the data.
                    Debug.LogError("[PDSNewAnnotationMenuController][GenerateDataThenPublish] Err : " + inErr);
                    menuView.ShowBlackBlockers(false);
                    this.SetEnableDragAndScale(true);
                    this.Close();
                });
            Debug.Log("[PDSNewAnnotationMenuController][GenerateDataThenPublish][Leave]");
        }
        /// <summary>
        /// Loads a text file by name from the server and turns its contents into a new published
        /// note. The note stays locked behind blockers until the load and the publish are done.
        /// </summary>
        public void GetTextFileDataAndSetup(string inFilename)
        {
            Debug.Log("[PDSNewAnnotationMenuController][GetTextFileDataAndSetup][Enter]");
            this.SetEnableDragAndScale(false);
            menuView.ShowBlackBlockers(true);

            // The request carries the current room token and the file name.
            GetAnnotationTxtInputData tempInputData = new GetAnnotationTxtInputData();
            tempInputData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempInputData.filename = inFilename;
            var tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            tempHelper.GetPrivateAnnotationTxtRequest(tempInputData, OnGetPrivateAnnotationTxtRequestComplete, OnGetPrivateAnnotationTxtRequestError);

            Debug.Log("[PDSNewAnnotationMenuController][GetTextFileDataAndSetup][Leave]");
        }
        /// <summary>
        /// Parses the reply as AnnotationTxtData and publishes its contents the same way
        /// GenerateDataThenPublish does. A null parse result closes the note.
        /// </summary>
        private void OnGetPrivateAnnotationTxtRequestComplete(string inStr)
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnGetPrivateAnnotationTxtRequestComplete][Enter]");
            // JsonUtility maps matching field names onto a new AnnotationTxtData; its contents
            // field supplies the note text.
            AnnotationTxtData tempData = JsonUtility.FromJson<AnnotationTxtData>(inStr);
            if (null != tempData)
            {
                // The parsed text is shown in the note before it is published.
                SetupData(CreateStandardAnnotationData(tempData.contents));
                Debug.Log("[PDSNewAnnotationMenuController][OnGetPrivateAnnotationTxtRequestComplete] Get annotation text data completed, then publish it");
                VrMeetingWebServiceHelperForAnnotation tempHelper = new VrMeetingWebServiceHelperForAnnotation();
                tempHelper.UpdateAnnotationDataRequest(dataModel.GetData(),
                    (inData) =>
                    {
                        Debug.Log("[PDSNewAnnotationMenuController][OnGetPrivateAnnotationTxtRequestComplete] Publish complete, then setup the data");
                        SetupData(inData);
                        menuView.SetupByData(dataModel.GetData());
                        menuView.ShowBlackBlockers(false);
                        this.SetEnableDragAndScale(true);
                        this.SetEnableLaserPenCollider(true);
                        menuView.HideRecordingStatus();
                        menuView.SetOperationBtnsActivate(true);
                        this.IsPublished = true;
                        VRMeetingMultiplayerManager.instance.SendAnnotationMessage(CommonComponent.NetworkTargets.OTHERS);
                    }, (inErr) =>
                    {
                        Debug.LogError("[PDSNewAnnotationMenuController][OnGetPrivateAnnotationTxtRequestComplete] Err : " + inErr);
                        menuView.ShowBlackBlockers(false);
                        this.SetEnableDragAndScale(true);
                        this.Close();
                    });
            }
            else
            {
                // The raw reply is logged to make failed parses easier to diagnose.
                Debug.LogError("[PDSNewAnnotationMenuController][OnGetPrivateAnnotationTxtRequestComplete] return data is incorrect, raw data : " + inStr);
                menuView.ShowBlackBlockers(false);
                this.SetEnableDragAndScale(true);
                this.Close();
            }
            Debug.Log("[PDSNewAnnotationMenuController][OnGetPrivateAnnotationTxtRequestComplete][Leave]");
        }
        /// <summary>
        /// The load failed; the blockers are removed and the note is closed.
        /// </summary>
        private void OnGetPrivateAnnotationTxtRequestError(string inErr)
        {
            Debug.LogError("[PDSNewAnnotationMenuController][OnGetPrivateAnnotationTxtRequestError] Err : " + inErr);
            menuView.ShowBlackBlockers(false);
            this.Close();
        }

        // Create a data for default standard size which is not complex
        private SingleAnnotationData CreateStandardAnnotationData(string inContents)
        {
            // Fills a new data object with the current room token, unit scale, this object's world
            // position and euler rotation, background corners at ±5, minimum corners at ±3, the
            // text and the local user's name. Example: the background spans 10 by 10 in corner
            // units and cannot shrink below 6 by 6.
            SingleAnnotationData tempData = new SingleAnnotationData();
            #region Common data, it's useless, but need to fill it
            tempData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            #endregion

            // Unit scale: the note's size comes from the corner values, not from the scale.
            tempData.scaleX = 1;
            tempData.scaleY = 1;
            tempData.scaleZ = 1;
            // Upper-left has negative x and positive y; bottom-right is the mirror image.
            tempData.upperLeftCornerX = -5;
            tempData.upperLeftCornerY = 5;
            tempData.bottomRightCornerX = 5;
            tempData.bottomRightCornerY = -5;
            tempData.posX = base.transform.position.x;
            tempData.posY = base.transform.position.y;
            tempData.posZ = base.transform.position.z;
            tempData.rotEulerX = base.transform.rotation.eulerAngles.x;
            tempData.rotEulerY = base.transform.rotation.eulerAngles.y;
            tempData.rotEulerZ = base.transform.rotation.eulerAngles.z;
            // Minimum corners limit how far the background can be shrunk when the note is scaled.
            tempData.minUpperLeftX = -3f;
            tempData.minUpperLeftY = 3f;
            tempData.minBottomRightX = 3f;
            tempData.minBottomRightY = -3f;

            tempData.content = inContents;

            // The local user's profile name is stored as the owner of the note.
            tempData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;

            return tempData;
        }

        /// <summary>
        /// Callback for the storage dialog; it only logs.
        /// </summary>
        private void OnDialogConfirmed()
        {
            Debug.Log("[PDSNewAnnotationMenuController][OnDialogConfirmed]");
        }

        #region Intersect check
        /// <summary>
        /// Snaps the note onto a scene plane hit by a ray from the given hand. The ray starts at
        /// the tracked hand's ray object, or at the controller when hand tracking is not detected.
        /// On a hit the note moves to the plane. On a desk or floor it is tilted to lie flat; on
        /// any other plane it faces out of the plane. Without a hit the note stays put.
        /// </summary>
        private void AlignWithArPlane(Hand inHand)
        {
            if (null == arObjIntersectDetector)
            {
                Debug.LogError("[PDSNewAnnotationMenuController][AlignWithArPlane] arObjIntersectDetector is null");
                return;
            }
            // The ray start depends on the input mode, so snapping follows whichever device the
            // user is pointing with.
            Vector3 tempRayStartPos;
            // Hands other than RIGHT take the left-side source.
            if (HandTrackingSystem.instance.IsDetectedHandTracking)
            {
                if (Hand.RIGHT == inHand)
                {
                    tempRayStartPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                }
                else
                {
                    tempRayStartPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                }
            }
            else
            {
                if (Hand.RIGHT == inHand)
                {
                    tempRayStartPos = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                }
                else
                {
                    tempRayStartPos = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                }

            }

            // Filled by the detector through out parameters; they are used only when it reports a
            // hit.
            Vector3 tempNewCentralPos = Vector3.zero;
            Vector3 tempNewForward = Vector3.zero;
            PlaneLabel tempPlaneTag = PlaneLabel.Unknown;
            // The detector gets the ray start and the note's transform and returns the plane
            // center, the plane's forward vector and the plane label.
            if (arObjIntersectDetector.CalcUiTransformAlignWithArScenePlaneObjects(tempRayStartPos, cachedTrans, out tempNewCentralPos, out tempNewForward, out tempPlaneTag))
            {
                Debug.Log("[PDSNewAnnotationMenuController][AlignWithArPlane] Align UI to AR plane");
                // The note is centered on the point returned for the plane.
                cachedTrans.position = tempNewCentralPos;
                // Horizontal surfaces: the x euler is set to 90 while y and z are kept, which lays
                // the note flat.
                if ((PlaneLabel.Desk == tempPlaneTag) || (PlaneLabel.Floor == tempPlaneTag))
                {
                    if ((cachedTrans.rotation.eulerAngles.x != 90) || (cachedTrans.rotation.eulerAngles.x != -90))
                    {
                        cachedTrans.eulerAngles = new Vector3(90, cachedTrans.rotation.eulerAngles.y, cachedTrans.rotation.eulerAngles.z);
                    }
                }
                else
                {
                    // Other planes: the note's forward points against the returned forward, with
                    // world up as the up direction.
                    cachedTrans.rotation = Quaternion.LookRotation(-tempNewForward, Vector3.up);
                }
            }
        }

        /// <summary>
        /// Shows a preview of where the note would dock if released now. It uses the same ray and
        /// plane calculation as AlignWithArPlane, but moves the hint instead of the note, and hides
        /// the hint when the ray hits nothing.
        /// </summary>
        private void ShowIntersectArPlaneDockingHint(Hand inHand)
        {
            if (null == arObjIntersectDetector)
            {
                return;
            }
            // The detector is activated here and deactivated in Update once neither drag nor scale
            // is running.
            if (!arObjIntersectDetector.gameObject.activeSelf)
            {
                arObjIntersectDetector.gameObject.SetActive(true);
            }

            // Create it when it doesn't exist
            if (null == arPlaneDockingHint)
            {
                // Created on first use from the shared prefab. It stays in the scene between drags
                // and is destroyed in OnDestroy.
                GameObject tempHintGo = GameObject.Instantiate(VRMeetingPrefabManager.instance.IndicatorPrefabsCategory.annotationIntersectArPlaneHintPrefab);
                if (null != tempHintGo)
                {
                    arPlaneDockingHint = tempHintGo.GetComponent<PDSNewAnnotationIntersectArPlaneHintView>();
                }
                else
                {
                    return;
                }
            }
            // The prefab may lack the hint component; in that case the hint is not shown.
            if (null == arPlaneDockingHint)
            {
                return;
            }
            // The hint is resized to the note's current background corners every frame, so it
            // keeps up with scaling.
            arPlaneDockingHint.SetBgCorner(menuView.GetBgUpperLeftCorner(), menuView.GetBgBottomRightCorner());

            // Same ray-start choice as in AlignWithArPlane, so the preview matches where the note
            // will actually snap.
            Vector3 tempRayStartPos;
            if (HandTrackingSystem.instance.IsDetectedHandTracking)
            {
                if (Hand.RIGHT == inHand)
                {
                    tempRayStartPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                }
                else
                {
                    tempRayStartPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                }
            }
            else
            {
                if (Hand.RIGHT == inHand)
                {
                    tempRayStartPos = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                }
                else
                {
                    tempRayStartPos = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                }

            }
            Vector3 tempNewCentralPos = Vector3.zero;
            Vector3 tempNewForward = Vector3.zero;
            PlaneLabel tempPlaneTag = PlaneLabel.Unknown;
            // Same detector call as AlignWithArPlane, applied to the hint's transform.
            if (arObjIntersectDetector.CalcUiTransformAlignWithArScenePlaneObjects(tempRayStartPos, cachedTrans, out tempNewCentralPos, out tempNewForward, out tempPlaneTag))
            {
                // The hint gets the pose the note would get on release: flat on desks and floors,
                // facing out of other planes.
                arPlaneDockingHint.transform.position = tempNewCentralPos;
                if ((PlaneLabel.Desk == tempPlaneTag) || (PlaneLabel.Floor == tempPlaneTag))
                {
                    if ((arPlaneDockingHint.transform.rotation.eulerAngles.x != 90) || (arPlaneDockingHint.transform.rotation.eulerAngles.x != -90))
                    {
                        arPlaneDockingHint.transform.eulerAngles = new Vector3(90, arPlaneDockingHint.transform.eulerAngles.y, arPlaneDockingHint.transform.eulerAngles.z);
                    }
                }
                else
                {
                    // Same facing rule as for the note in AlignWithArPlane.
                    arPlaneDockingHint.transform.rotation = Quaternion.LookRotation(-tempNewForward, Vector3.up);
                }

                if (!arPlaneDockingHint.gameObject.activeSelf)
                {
                    arPlaneDockingHint.gameObject.SetActive(true);
                }
            }
            else
            {
                // No plane is hit, so no preview is shown.
                HideIntersectArPlaneDockingHint();
            }
        }
        /// <summary>
        /// Deactivates the hint without destroying it, so it can be reused next time. It does
        /// nothing when there is no detector or no hint yet.
        /// </summary>
        private void HideIntersectArPlaneDockingHint()
        {
            if (null == arObjIntersectDetector)
            {
                return;
            }
            if (null == arPlaneDockingHint)
            {
                return;
            }
            // The activeSelf check avoids calling SetActive on every frame while the hint is
            // already hidden.
            if (arPlaneDockingHint.gameObject.activeSelf)
            {
                arPlaneDockingHint.gameObject.SetActive(false);
            }
        }
        #endregion
    }
}
