using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Multiplayer;
using VRMeeting.Multiplayer.InworldAvatar;
using VRMeeting.PDS.UI.Panel;
using TMPro;
using VRMeeting.Events.Multiplayer;
using SmartLocalization;
using VRMeeting.Menu;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.Popup;
using VRMeeting.AR.ScenePerception;
using UnityEngine.EventSystems;

namespace VRMeeting.PDS.UI
{
    public class PDSStatusBarBaseController : MonoBehaviour
    {
        [SerializeField]
        private FaceHmdDraggable faceHmdDragger = null;

        [SerializeField]
        private ObjLocalSpacePlanarDragHelper planarDragger = null;

        [SerializeField]
        private ObjUserSphereDragHelper sphereDragger = null;
        

        [SerializeField]
        protected PDSUiStackObj parentUiStackObj = null;

        public PDSUiStackObj ParentUiStackObj
        {
            get
            {
                return parentUiStackObj;
            }
        }

        

        [SerializeField]
        protected PDSStatusBarBaseView statusBarView = null;
        public PDSStatusBarBaseView StatusBarView
        {
            get
            {
                return statusBarView;
            }
        }

		[SerializeField]
        protected VRMeetingUpsellDialogHandler upsellDialogHandler = null;


        [SerializeField]
        protected RectTransform panelRoot = null;

        

        [SerializeField]
        protected PDSStatusBarCoOwnerIconController coOwnerIcon = null;
        public PDSStatusBarCoOwnerIconController CoOwnerIcon
        {
            get
            {
                return coOwnerIcon;
            }
        }

        private Hand draggingHand = Hand.RIGHT;

        [SerializeField]
        protected IVRWidget[] draggerWidgets = null;

        [SerializeField]
        protected GameObject customCursorForDragging = null;

        [SerializeField]
        protected float customCursorZOffset = -0.006f;

        [SerializeField]
        protected TextMeshProUGUI customCursorHintText = null;

        [SerializeField]
        protected GameObject[] hidedGoWhenDragging = null;

        private readonly float draggingSendOutInfoPeriod = 0.25f;
        private float draggingTimeCounter = 0f;

        private bool isDraggingByOther = false;
        public bool IsDraggingByOther
        {
            get
            {
                return isDraggingByOther;
            }
            set
            {
                isDraggingByOther = value;
            }
        }

        private bool isDraggingBySelf = false;
        public bool IsDraggingBySelf
        {
            get
            {
                return isDraggingBySelf;
            }
            set
            {
                isDraggingBySelf = value;
                if (!isDraggingBySelf)
                {
                    StartDragBySelfTimeStamp = 0L;
                }
            }
        }

        private long startDragBySelfTimeStamp = 0L;
        public long StartDragBySelfTimeStamp
        {
            get
            {
                return startDragBySelfTimeStamp;
            }
            set
            {
                startDragBySelfTimeStamp = value;
            }
        }

        [SerializeField]
        private PDSStackUiHandTrackingController handTrackingController = null;
        private bool isLockShare = false;
        public bool IsLockShare
        {
            get
            {
                return isLockShare;
            }
        }

        [SerializeField]
        private PDSArObjIntersectDetector arObjIntersectDetector = null;
        private GameObject arPlaneDockingHint = null;

        /// <summary>
        /// Offset with VRSystem.instance.CameraRigRoot.transform
        /// </summary>
        Vector3 offsetWithCameraRig = Vector3.zero;

        System.DateTime timeOf1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        public bool IsWindowCoOwner = false;

        #region Unity built-in func
        protected virtual void Awake()
        {
            if (null == faceHmdDragger)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][Awake] faceHmdDragger is null"));
            }
            else
            {
                faceHmdDragger.AddStartDraggingWithHandCb(OnStartDragByRay);
                faceHmdDragger.AddEndDraggingNotInPressDownWithHandCb(OnEndDragByRay);
            }
            if (null == planarDragger)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][Awake] planarDragger is null"));
            }
            else
            {
                planarDragger.AddStartDraggingWithHandCb(OnStartDragByRay);
                planarDragger.AddEndDraggingWithHandCb(OnEndDragByRay);
            }
            if (null != sphereDragger)
            {
                sphereDragger.AddStartDraggingWithHandCb(OnStartDragByRay);
                sphereDragger.AddEndDraggingWithHandCb(OnEndDragByRay);
            }
            if(null != customCursorHintText)
            {
                if(VRSystem.instance.IsNonVRMode)
                {
                    customCursorHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_TransformBarMoveBtn_HintText");
                }
                else
                {
                    customCursorHintText.text = LanguageManager.Instance.GetTextValue("STRING_CursorHint_MoveOrRotate");
                }
            }

#if UNITY_STANDALONE_OSX
            if(null != customCursorForDragging)
            {
                customCursorForDragging.SetActive(false);
            }
#endif

            EventBus.StartListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShare);
            EventBus.StartListeningEvent<PDSContentWindowUiUpdateShareStatusEvent>(OnPDSContentWindowUiUpdateShareStatus);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);
            EventBus.TriggerEvent(new PDSContentWindowUiRequestShareStatusEvent());
        }

        // Start is called before the first frame update
        protected virtual void Start()
        {
            
        }

        protected virtual void OnDestroy()
        {
            if (null != faceHmdDragger)
            {
                faceHmdDragger.RemoveStartDraggingWithHandCb(OnStartDragByRay);
                faceHmdDragger.RemoveEndDraggingWithHandCb(OnEndDragByRay);
            }
            if (null != planarDragger)
            {
                planarDragger.RemoveStartDraggingWithHandCb(OnStartDragByRay);
                planarDragger.RemoveEndDraggingWithHandCb(OnEndDragByRay);
            }
            if (null != sphereDragger)
            {
                sphereDragger.RemoveStartDraggingWithHandCb(OnStartDragByRay);
                sphereDragger.RemoveEndDraggingWithHandCb(OnEndDragByRay);
            }

            if (null != handTrackingController)
            {
                handTrackingController.RemoveStartDraggingWithHandCb(OnStartDragByRay);
                handTrackingController.RemoveEndDraggingWithHandCb(OnEndDragByRay);
                Destroy(handTrackingController.gameObject);
                handTrackingController = null;
            }
            if(null != arPlaneDockingHint)
            {
                Destroy(arPlaneDockingHint);
                arPlaneDockingHint = null;
            }
            EventBus.TriggerEvent<PDSCloseChildMirrorWindowEvent>(new PDSCloseChildMirrorWindowEvent(parentUiStackObj));

            EventBus.StopListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShare);
            EventBus.StopListeningEvent<PDSContentWindowUiUpdateShareStatusEvent>(OnPDSContentWindowUiUpdateShareStatus);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);
        }

        private void OnEnable()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnEnable]"));
            if (null != handTrackingController)
            {
                handTrackingController.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnDisable]"));
            if (null != handTrackingController)
            {
                handTrackingController.gameObject.SetActive(false);
            }
        }
        #endregion region

        #region Btn callback
        protected virtual void OnStartDragByRay(object inHand)
        {
            if (null != parentUiStackObj)
            {
                parentUiStackObj.IsFocus = true; // UI being clicked
            }

            draggingHand = (Hand)inHand;

            if (null != draggerWidgets)
            {
                for (int i = 0; i < draggerWidgets.Length; ++i)
                {
                    if (null != draggerWidgets[i])
                    {
                        draggerWidgets[i].SetHideCursor(true);
                    }
                }
            }
            if (null != customCursorForDragging)
            {
                float tempParentScale = parentUiStackObj.transform.localScale.x;
                if (0f == tempParentScale) // Avoid zero-divide
                {
                    tempParentScale = 1f;
                }
                customCursorForDragging.transform.localScale = new Vector3(0.07f / tempParentScale, 0.07f / tempParentScale, 0.07f / tempParentScale);
                customCursorForDragging.SetActive(true);
            }
            if (null != hidedGoWhenDragging && hidedGoWhenDragging.Length > 0)
            {
                for (int i = 0; i < hidedGoWhenDragging.Length; ++i)
                {
                    if (null != hidedGoWhenDragging[i])
                    {
                        if(hidedGoWhenDragging[i].activeSelf)
                        {
                            hidedGoWhenDragging[i].SetActive(false);
                        }
                    }
                }
            }

            Vector3 tempHeadToUiCenter = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - parentUiStackObj.transform.position;
            if (null != faceHmdDragger)
            {
                faceHmdDragger.ResetPosition(tempHeadToUiCenter);
            }
            if (null != sphereDragger)
            {
                sphereDragger.ResetPosition(tempHeadToUiCenter);
            }
            
            if (null != parentUiStackObj)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][OnStartDragByRay] draggingHand : {0}, UI obj instance id : {1}", draggingHand.ToString(), parentUiStackObj.gameObject.GetInstanceID()));
                if (null != planarDragger)
                {
                    PDSUiObjStackData tempUiFoundData = parentUiStackObj.SearchUiInWhichStack();
                    if (null != tempUiFoundData)
                    {
                        if (tempUiFoundData.UiStack.Count > 1)
                        {
                            planarDragger.MoveTowardDistanceWhenStartDragging = 0.08f;
                        }
                        else
                        {
                            planarDragger.MoveTowardDistanceWhenStartDragging = 0f;
                        }
                    }
                    else
                    {
                        planarDragger.MoveTowardDistanceWhenStartDragging = 0f;
                    }
                }
                if (null != sphereDragger)
                {
                    PDSUiObjStackData tempUiFoundData = parentUiStackObj.SearchUiInWhichStack();
                    if (null != tempUiFoundData)
                    {
                        if (tempUiFoundData.UiStack.Count > 1)
                        {
                            sphereDragger.MoveTowardDistanceWhenStartDragging = 0.08f;
                        }
                        else
                        {
                            sphereDragger.MoveTowardDistanceWhenStartDragging = 0f;
                        }
                    }
                    else
                    {
                        sphereDragger.MoveTowardDistanceWhenStartDragging = 0f;
                    }
                }

                if (null != handTrackingController)
                {
                    RaycastHit tempHitInfo = handTrackingController.GetRayCastHit();
                    if (tempHitInfo.distance > 0f)
                    {
                        customCursorForDragging.transform.position = tempHitInfo.point;
                        customCursorForDragging.transform.rotation = tempHitInfo.transform.rotation;
                        customCursorForDragging.transform.localPosition += new Vector3(0f, 0f, customCursorZOffset);
                    }
                }

                EventBus.TriggerEvent(new PDSStartDraggingStackUiEvent(parentUiStackObj, draggingHand));
            }
            else
            {
                Debug.LogError(string.Format("[PDSStatusBarBaseController][OnStartDragByRay] parentUiStackObj is null"));
                return;
            }

            IsDraggingBySelf = true;
            if (null != parentUiStackObj.MyPublishedContentWindowData)
            {
                if (string.IsNullOrEmpty(parentUiStackObj.MyPublishedContentWindowData.guid))
                {
                    parentUiStackObj.IsPublished = false;
                    Debug.Log(string.Format("[PDSStatusBarBaseController][OnStartDragByRay] This content window has no GUID, means not published, no need to inform others it's started dragging"));
                    return;
                }
                if (IsDraggingByOther)
                {
                    Debug.LogError(string.Format("[PDSStatusBarBaseController][OnStartDragByRay] This note is dragging by other, GUID : {0}", parentUiStackObj.MyPublishedContentWindowData.guid));
                    // change to disable drgging
                    this.SetEnableDrag(false);
                    return;
                }
                parentUiStackObj.RecordTransformAndUpdateToPublishedContentWindowData();

                
                VRMeetingMultiplayerManager.instance.SendStartDragContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, this.GetTimeStampInMiliSec(), draggingHand);
            }
        }

        protected virtual void OnEndDragByRay(object inHand)
        {
            draggingHand = (Hand)inHand;
            if (null != arObjIntersectDetector)
            {
                Vector3 tempHandPos = Vector3.zero;
                if (Hand.RIGHT == draggingHand)
                {
                    tempHandPos = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                }
                else
                {
                    tempHandPos = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                }
                Vector3 tempOutArCenter = Vector3.zero;
                Vector3 tempOutArNormal = Vector3.zero;
                PlaneLabel tempOutArLabel = PlaneLabel.Unknown;
                if (arObjIntersectDetector.CalcUiTransformAlignWithArScenePlaneObjects(tempHandPos, parentUiStackObj.transform, out tempOutArCenter, out tempOutArNormal, out tempOutArLabel))
                {
                    Debug.Log(string.Format("[PDSStatusBarBaseController][OnEndDragByRay] Align UI to AR plane"));
                    if (PlaneLabel.Desk == tempOutArLabel ||
                        PlaneLabel.Floor == tempOutArLabel)
                    {
                        parentUiStackObj.transform.position = tempOutArCenter;
                        if (parentUiStackObj.transform.rotation.eulerAngles.x != 90f || parentUiStackObj.transform.rotation.eulerAngles.x != -90f)
                        {
                            parentUiStackObj.transform.eulerAngles = new Vector3(90f,
                                parentUiStackObj.transform.rotation.eulerAngles.y,
                                parentUiStackObj.transform.rotation.eulerAngles.z);
                        }
                    }
                    else
                    {
                        parentUiStackObj.transform.position = tempOutArCenter;
                        parentUiStackObj.transform.rotation = Quaternion.LookRotation(-tempOutArNormal, Vector3.up);
                    }
                    
                }
            }

            if (null != draggerWidgets)
            {
                for (int i = 0; i < draggerWidgets.Length; ++i)
                {
                    if (null != draggerWidgets[i])
                    {
                        draggerWidgets[i].SetHideCursor(false);
                    }
                }
            }
            if (null != customCursorForDragging)
            {
                customCursorForDragging.SetActive(false);
            }
            if (null != hidedGoWhenDragging && hidedGoWhenDragging.Length > 0)
            {
                for (int i = 0; i < hidedGoWhenDragging.Length; ++i)
                {
                    if (null != hidedGoWhenDragging[i])
                    {
                        if(!hidedGoWhenDragging[i].activeSelf)
                        {
                            hidedGoWhenDragging[i].SetActive(true);
                        }
                    }
                }
            }

            if (null != parentUiStackObj)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][OnEndDragByRay] draggingHand : {0}, UI obj instance id : {1}", draggingHand.ToString(), parentUiStackObj.gameObject.GetInstanceID()));
                EventBus.TriggerEvent(new PDSStopDraggingStackUiEvent(parentUiStackObj, draggingHand));
            }
            else
            {
                Debug.LogError(string.Format("[PDSStatusBarBaseController][OnEndDragByRay] parentUiStackObj is null"));
            }

            if (IsDraggingBySelf)
            {
                this.SetupOffsetWithGenie();
                if (null != parentUiStackObj.MyPublishedContentWindowData)
                {
                    if (!string.IsNullOrEmpty(parentUiStackObj.MyPublishedContentWindowData.guid))
                    {
                        parentUiStackObj.RecordTransformAndUpdateToPublishedContentWindowData();
                        UpdateContentWindowDataToServer(() =>
                        {
                            Debug.Log(string.Format("[PDSStatusBarBaseController][OnEndDragByRay] window guid : {0}, trans : {1}", parentUiStackObj.MyPublishedContentWindowData.guid, parentUiStackObj.MyPublishedContentWindowData.PrintTransformInfo()));

                            // in the middle, not end yet
                            VRMeetingMultiplayerManager.instance.SendDraggingContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid,
                                parentUiStackObj.MyPublishedContentWindowData.posX, parentUiStackObj.MyPublishedContentWindowData.posY, parentUiStackObj.MyPublishedContentWindowData.posZ,
                                parentUiStackObj.MyPublishedContentWindowData.rotEulerX, parentUiStackObj.MyPublishedContentWindowData.rotEulerY, parentUiStackObj.MyPublishedContentWindowData.rotEulerZ);

                            // drag end
                            VRMeetingMultiplayerManager.instance.SendEndDragContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid,
                                this.GetTimeStampInMiliSec(), draggingHand,
                                parentUiStackObj.MyPublishedContentWindowData.posX, parentUiStackObj.MyPublishedContentWindowData.posY, parentUiStackObj.MyPublishedContentWindowData.posZ,
                        parentUiStackObj.MyPublishedContentWindowData.rotEulerX, parentUiStackObj.MyPublishedContentWindowData.rotEulerY, parentUiStackObj.MyPublishedContentWindowData.rotEulerZ);
                        }, (string inErr) =>
                        {
                            Debug.LogError(string.Format("[PDSStatusBarBaseController][OnEndDragByRay] Error : {0}", inErr));
                        });
                    }
                    else
                    {
                        Debug.LogError(string.Format("[PDSStatusBarBaseController][OnStartDragByRay] This window has no GUID"));
                    }
                }
            }
            else
            {
                if(null != parentUiStackObj.MyPublishedContentWindowData)
                {
                    Debug.LogError(string.Format("[PDSStatusBarBaseController][OnEndDragByRay] not dragging by self, but end drag callback triggered, should be force cancelled drag(drag with others in the same time)"));
                    
                    parentUiStackObj.RecordTransformAndUpdateToPublishedContentWindowData();

                    // in the middle, not end yet
                    VRMeetingMultiplayerManager.instance.SendDraggingContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid,
                        parentUiStackObj.MyPublishedContentWindowData.posX, parentUiStackObj.MyPublishedContentWindowData.posY, parentUiStackObj.MyPublishedContentWindowData.posZ,
                        parentUiStackObj.MyPublishedContentWindowData.rotEulerX, parentUiStackObj.MyPublishedContentWindowData.rotEulerY, parentUiStackObj.MyPublishedContentWindowData.rotEulerZ);

                    // drag end
                    VRMeetingMultiplayerManager.instance.SendEndDragContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid,
                        this.GetTimeStampInMiliSec(), draggingHand,
                        parentUiStackObj.MyPublishedContentWindowData.posX, parentUiStackObj.MyPublishedContentWindowData.posY, parentUiStackObj.MyPublishedContentWindowData.posZ,
                parentUiStackObj.MyPublishedContentWindowData.rotEulerX, parentUiStackObj.MyPublishedContentWindowData.rotEulerY, parentUiStackObj.MyPublishedContentWindowData.rotEulerZ);
                    
                }
            }

            this.IsDraggingBySelf = false;
            if (null != planarDragger)
            {
                planarDragger.MoveTowardDistanceWhenStartDragging = 0f;
            }
            if (null != sphereDragger)
            {
                sphereDragger.MoveTowardDistanceWhenStartDragging = 0f;
            }
        }

        private void Update()
        {
            if (this.IsDraggingBySelf)
            {
                if (null != parentUiStackObj && null != parentUiStackObj.MyPublishedContentWindowData
                    && !string.IsNullOrEmpty(parentUiStackObj.MyPublishedContentWindowData.guid))
                {
                    draggingTimeCounter += Time.unscaledDeltaTime;
                    if (draggingTimeCounter > draggingSendOutInfoPeriod)
                    {
                        draggingTimeCounter -= draggingSendOutInfoPeriod;

                        parentUiStackObj.RecordTransformAndUpdateToPublishedContentWindowData();
                        // in the middle, not end yet
                        VRMeetingMultiplayerManager.instance.SendDraggingContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid,
                            parentUiStackObj.MyPublishedContentWindowData.posX, parentUiStackObj.MyPublishedContentWindowData.posY, parentUiStackObj.MyPublishedContentWindowData.posZ,
                            parentUiStackObj.MyPublishedContentWindowData.rotEulerX, parentUiStackObj.MyPublishedContentWindowData.rotEulerY, parentUiStackObj.MyPublishedContentWindowData.rotEulerZ);
                    }
                }
                ShowIntersectArPlaneDockingHint(draggingHand);
            }
            else
            {
                HideIntersectArPlaneDockingHint();
            }
        }

        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
            if(null != handTrackingController && handTrackingController.IsDragging)
            {
                return;
            }

            if (draggingHand == inHand && customCursorForDragging.activeSelf)
            {
                ControllerInfo tempHandControl;
                if (inHand == Hand.RIGHT)
                {
                    tempHandControl = inInfo.RightControl;
                }
                else
                {
                    tempHandControl = inInfo.LeftControl;
                }
                if (tempHandControl.raycastHit != null)
                {
                    customCursorForDragging.transform.position = tempHandControl.raycastHit.Value.point;
                    customCursorForDragging.transform.rotation = tempHandControl.raycastHit.Value.transform.rotation;
                    customCursorForDragging.transform.localPosition += new Vector3(0f, 0f, customCursorZOffset);
                }
            }
        }

        protected virtual void UpdateContentWindowDataToServer(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            
        }

        protected virtual void UnPublishContentWindowDataToServer(CallbackDefs.VoidDelegate inCb)
        {

        }

        public virtual void OnCloseBtnClick()
        {

        }
        public virtual void OnPublishBtnClick()
        {

        }

        public virtual void OnUnPublishBtnClick()
        {

        }

        public virtual void OnPublishBtnForUpSellClick()
        {

        }

        public virtual void OnCastToScreenBtnForUpSellClick()
        {

        }

        public virtual void On05XBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][On05XBtnClick]"));

            if (null != parentUiStackObj)
            {
                parentUiStackObj.ScaleUiSize(PDSStatusBarBaseView.UiScaleRatio.ZERO_POINT_FIVE);
                statusBarView.ReEnableTitleText();
                statusBarView.ReEnableOwnerName();
            }

            this.SendScaleInfoToServerAndInformOthers(parentUiStackObj.transform.localScale.x, parentUiStackObj.transform.localScale.y, parentUiStackObj.transform.localScale.z);
        }

        public virtual void On1XBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][On1XBtnClick]"));

            if (null != parentUiStackObj)
            {
                parentUiStackObj.ScaleUiSize(PDSStatusBarBaseView.UiScaleRatio.ONE);
                statusBarView.ReEnableTitleText();
                statusBarView.ReEnableOwnerName();
            }

            this.SendScaleInfoToServerAndInformOthers(parentUiStackObj.transform.localScale.x, parentUiStackObj.transform.localScale.y, parentUiStackObj.transform.localScale.z);
        }

        public virtual void On2XBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][On2XBtnClick]"));

            if (null != parentUiStackObj)
            {
                parentUiStackObj.ScaleUiSize(PDSStatusBarBaseView.UiScaleRatio.TWO);
                statusBarView.ReEnableTitleText();
                statusBarView.ReEnableOwnerName();
            }

            this.SendScaleInfoToServerAndInformOthers(parentUiStackObj.transform.localScale.x, parentUiStackObj.transform.localScale.y, parentUiStackObj.transform.localScale.z);
        }

        public virtual void On4XBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][On4XBtnClick]"));

            if (null != parentUiStackObj)
            {
                parentUiStackObj.ScaleUiSize(PDSStatusBarBaseView.UiScaleRatio.FOUR);
                statusBarView.ReEnableTitleText();
                statusBarView.ReEnableOwnerName();
            }

            this.SendScaleInfoToServerAndInformOthers(parentUiStackObj.transform.localScale.x, parentUiStackObj.transform.localScale.y, parentUiStackObj.transform.localScale.z);
        }

        public virtual void On8XBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][On8XBtnClick]"));

            if (null != parentUiStackObj)
            {
                parentUiStackObj.ScaleUiSize(PDSStatusBarBaseView.UiScaleRatio.EIGHT);
                statusBarView.ReEnableTitleText();
                statusBarView.ReEnableOwnerName();
            }

            this.SendScaleInfoToServerAndInformOthers(parentUiStackObj.transform.localScale.x, parentUiStackObj.transform.localScale.y, parentUiStackObj.transform.localScale.z);
        }

        public virtual void SetScale(float changedScale)
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][SetScale]"));

            if (null != parentUiStackObj)
            {
                parentUiStackObj.ScaleUiSize(changedScale);
                statusBarView.ReEnableTitleText();
                statusBarView.ReEnableOwnerName();
            }

            this.SendScaleInfoToServerAndInformOthers(parentUiStackObj.transform.localScale.x, parentUiStackObj.transform.localScale.y, parentUiStackObj.transform.localScale.z);
        }

        public virtual void OnRequestControlBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnRequestControlBtnClick][Enter]"));

            parentUiStackObj.SendRequestControlMessage();
            parentUiStackObj.ShowWaitingRequestControlUi(true);

            Debug.Log(string.Format("[PDSStatusBarBaseController][OnRequestControlBtnClick][Leave]"));
        }
        public virtual void OnUnrequestControlBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnUnrequestControlBtnClick][Enter]"));

            parentUiStackObj.SendUnrequestControlMessage();

            Debug.Log(string.Format("[PDSStatusBarBaseController][OnUnrequestControlBtnClick][Leave]"));
        }
        public virtual void OnOpenTutorialCardBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnOpenTutorialCardBtnClick][Enter]"));
            
            PDSSettingsUtils.ResetFirstTimeTutorialCard(true);

            Debug.Log(string.Format("[PDSStatusBarBaseController][OnOpenTutorialCardBtnClick][Leave]"));
        }
        

        public virtual void OnLockedBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnLockedBtnClick][Enter]"));
            if(null == parentUiStackObj)
            {
                Debug.LogError(string.Format("[PDSStatusBarBaseController][OnLockedBtnClick][Leave] parentUiStackObj is null"));
                return;
            }
            parentUiStackObj.SetBlockerActive(true);
            parentUiStackObj.SetDecoLocked(true, ()=> {
                parentUiStackObj.SetBlockerActive(false);
            }, (string inErr) =>
            {
                parentUiStackObj.SetBlockerActive(false);
            });
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnLockedBtnClick][Leave]"));
        }
        public virtual void OnUnLockedBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnUnLockedBtnClick][Enter]"));
            if (null == parentUiStackObj)
            {
                Debug.LogError(string.Format("[PDSStatusBarBaseController][OnLockedBtnClick][Leave] parentUiStackObj is null"));
                return;
            }
            parentUiStackObj.SetBlockerActive(true);
            parentUiStackObj.SetDecoLocked(false, () => {
                parentUiStackObj.SetBlockerActive(false);
            }, (string inErr) =>
            {
                parentUiStackObj.SetBlockerActive(false);
            });
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnUnLockedBtnClick][Leave]"));
        }
        public virtual void OnSetFlatBtnClick()
        {
        }
        public virtual void OnSetUnFlatBtnClick()
        {

        }
        public virtual void OnLockTransformBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnLockTransformBtnClick][Enter]"));

            parentUiStackObj.SetBlockerActive(true);
            parentUiStackObj.LockTransform((string inStr) =>
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][OnLockTransformBtnClick] LockTransform complete"));
                PublishedContentWindowData tempRetData = null;
                try
                {
                    tempRetData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
                }
                catch (Exception inEx)
                {
                    Debug.LogError(string.Format("[PDSStatusBarBaseController][OnLockTransformBtnClick] Parse data exception : {0}, raw : {1}", inEx.Message, inStr));
                }

                if (null != tempRetData)
                {

                    VRMeetingMultiplayerManager.instance.SendSetLockTransformContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, true);

                    parentUiStackObj.SetupPublishedContentWindowData(tempRetData);
                    parentUiStackObj.SetupStatusBar();
                    parentUiStackObj.SetEnableDrag(false);
                    statusBarView.SetPublishBtnEnable(false);
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        statusBarView.SetOpenTransformBarBtnEnable(false);
                    }
                    statusBarView.SetCastRootBtnEnable(false);

                    // close the scale menu
                    statusBarView.OnCloseScaleMenuBtnClick();
                    statusBarView.SetOpenScaleMenuBtnEnable(false);

                    if (parentUiStackObj.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                    {
                        Debug.Log(string.Format("[PDSStatusBarBaseController][OnLockTransformBtnClick] Local client is co-owner"));
                        statusBarView.ShowCastToBigScreenBtn(false);
                        statusBarView.ShowUnPublishBtn(false);
                        statusBarView.SetOpenScaleMenuBtnEnable(false);
                    }
                }
                parentUiStackObj.SetBlockerActive(false);
            }, (string inErr) =>
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][OnLockTransformBtnClick] LockTransform failed, inErr : {0}", inErr));
                parentUiStackObj.SetBlockerActive(false);
            });

            Debug.Log(string.Format("[PDSStatusBarBaseController][OnLockTransformBtnClick][Leave]"));
        }
        public virtual void OnUnlockTransformBtnClick()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnUnlockTransformBtnClick][Enter]"));

            parentUiStackObj.SetBlockerActive(true);
            parentUiStackObj.UnlockTransform((string inStr) =>
            {
                PublishedContentWindowData tempRetData = null;
                try
                {
                    tempRetData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
                }
                catch (Exception inEx)
                {
                    Debug.LogError(string.Format("[PDSStatusBarBaseController][OnUnlockTransformBtnClick] Parse data exception : {0}, raw : {1}", inEx.Message, inStr));
                }

                if (null != tempRetData)
                {
                    VRMeetingMultiplayerManager.instance.SendSetLockTransformContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, false);

                    parentUiStackObj.SetupPublishedContentWindowData(tempRetData);
                    parentUiStackObj.SetupStatusBar();
                    parentUiStackObj.SetEnableDrag(true);
                    statusBarView.SetPublishBtnEnable(true);
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        statusBarView.SetOpenTransformBarBtnEnable(true);
                    }
                    statusBarView.SetCastRootBtnEnable(true);
                    statusBarView.SetOpenScaleMenuBtnEnable(true);
                }

                if (parentUiStackObj.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                {
                    Debug.Log(string.Format("[PDSStatusBarBaseController][OnUnlockTransformBtnClick] Local client is co-owner"));
                    statusBarView.ShowCastToBigScreenBtn(false);
                    statusBarView.ShowUnPublishBtn(false);
                    statusBarView.SetOpenScaleMenuBtnEnable(true);
                }
                parentUiStackObj.SetBlockerActive(false);
            }, (string inErr) =>
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][OnUnlockTransformBtnClick] UnLockTransform failed, inErr : {0}", inErr));
                parentUiStackObj.SetBlockerActive(false);
            });

            Debug.Log(string.Format("[PDSStatusBarBaseController][OnUnlockTransformBtnClick][Leave]"));
        }

        private void SendScaleInfoToServerAndInformOthers(float inScaleX, float inScaleY, float inScaleZ)
        {
            if (null != parentUiStackObj.MyPublishedContentWindowData)
            {
                if (string.IsNullOrEmpty(parentUiStackObj.MyPublishedContentWindowData.guid))
                {
                    parentUiStackObj.IsPublished = false;
                    Debug.Log(string.Format("[PDSStatusBarBaseController][SendScaleInfoToServerAndInformOthers] This content window has no GUID, means not published, no need to inform others it's re-scaled"));
                    return;
                }
                parentUiStackObj.RecordTransformAndUpdateToPublishedContentWindowData();
                if (parentUiStackObj.IsPublished)
                {
                    parentUiStackObj.SetBlockerActive(true);
                    UpdateContentWindowDataToServer(() =>
                    {
                        Debug.Log(string.Format("[PDSStatusBarBaseController][SendScaleInfoToServerAndInformOthers] UpdateContentWindowDataToServer completed, try to send message to others"));
                        VRMeetingMultiplayerManager.instance.SendScaleContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, inScaleX, inScaleY, inScaleZ);

                        parentUiStackObj.SetBlockerActive(false);
                    }, (string inErr) =>
                    {
                        Debug.Log(string.Format("[PDSStatusBarBaseController][SendScaleInfoToServerAndInformOthers] Error : {0}", inErr));
                        parentUiStackObj.SetBlockerActive(false);
                    });
                }
                else
                {
                    Debug.Log(string.Format("[PDSStatusBarBaseController][SendScaleInfoToServerAndInformOthers] not a published window, no need to send info to server"));
                }
            }
        }

        public void SetEnableDrag(bool inEnable)
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][SetEnableDrag] inEnable : {0}", inEnable));

            if (null != parentUiStackObj)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][SetEnableDrag] GOID : {0}", parentUiStackObj.gameObject.GetInstanceID()));

                if (null != parentUiStackObj.MyPublishedContentWindowData)
                {
                    Debug.Log(string.Format("[PDSStatusBarBaseController][SetEnableDrag] window guid : {0}, owner : {1}, self id : {2}", parentUiStackObj.MyPublishedContentWindowData.guid, parentUiStackObj.MyPublishedContentWindowData.ownerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id));
                }
            }

            if (null != faceHmdDragger)
            {
                faceHmdDragger.AllowDrag = inEnable;
            }

            if(null != planarDragger)
            {
                planarDragger.SetAllowDrag(inEnable);
            }

            if (null != sphereDragger)
            {
                sphereDragger.AllowDrag = inEnable;
            }

            if (null != handTrackingController)
            {
                handTrackingController.SetEnable(inEnable);
                handTrackingController.AllowDrag = inEnable;
            }
        }

        public virtual void SetOwnerControlableBtns(bool inEnable)
        {
            if (null != statusBarView)
            {
                statusBarView.SetOwnerControlableBtnsEnable(inEnable);
            }
        }

        public void SetupBtnsBasedOnOwnershipBigScrn()
        {
            if (null != statusBarView)
            {
                statusBarView.SetupBtnsBasedOnOwnershipBigScrn();
            }
        }

        public virtual void ShowOwnerVisibleUis(bool inShow = true)
        {
            if (null != statusBarView)
            {
                statusBarView.ShowOwnerVisibleUis(inShow);
            }
        }

        public virtual void SetToCastToBigScreenMode()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][SetToCastToBigScreenMode]"));

            statusBarView.OnCloseScaleMenuBtnClick();
            statusBarView.OnCloseCastToBigScreenSubMenuClick();
            statusBarView.SetOpenScaleMenuBtnEnable(false);
            statusBarView.SetOpenTransformBarBtnEnable(false);
            statusBarView.SetUnPublishBtnEnable(false);
            statusBarView.ShowNumberLimitWarn(false);
            statusBarView.ReEnableTitleText();
        }

        public virtual void ReverseSetToCastToBigScreenMode()
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][UnSetToCastToBigScreenMode]"));

            statusBarView.SetOpenScaleMenuBtnEnable(true);
            statusBarView.SetOpenTransformBarBtnEnable(true);
            statusBarView.SetUnPublishBtnEnable(true);
            statusBarView.ShowNumberLimitWarn(true);
            statusBarView.ReEnableTitleText();
        }

        public void SetupOffsetWithGenie()
        {
            offsetWithCameraRig = this.transform.position - VRSystem.instance.CameraRigRoot.transform.position;
        }

        public long GetTimeStampInMiliSec()
        {
            return (long)(System.DateTime.UtcNow - timeOf1970).TotalMilliseconds;
        }

        public bool IsDragging()
        {
            bool ret = false;
            if(null != sphereDragger)
            {
                ret |= sphereDragger.IsDragging;
            }
            if(null != handTrackingController)
            {
                ret |= handTrackingController.IsDragging;
            }
            return ret;
        }

        public void StopDragging()
        {
            if (null != sphereDragger)
            {
                sphereDragger.StopDragging(sphereDragger.CurrentDraggingHand);
            }
            if(null != handTrackingController)
            {
                handTrackingController.ForceStopDragging();
            }
        }

        public void SetAllowDrag(bool inAllow)
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][SetAllowDrag]"));

            if (null != sphereDragger)
            {
                sphereDragger.AllowDrag = inAllow;
            }
            if(null != handTrackingController)
            {
                handTrackingController.SetEnable(inAllow);
                handTrackingController.AllowDrag = inAllow;
            }
        }

        public bool GetAllowDrag()
        {
            return (null != sphereDragger && sphereDragger.AllowDrag);
        }

        public void ReAssignDragOffset(Vector3 inOffset)
        {
            sphereDragger.DragPositionOffset = inOffset;
        }

        public Vector3 GetDragGrabPositionOffset()
        {
            if(null != sphereDragger)
            {
                return sphereDragger.DragPositionOffset;
            }
            return Vector3.zero;
        }

        public virtual void RemoveCoOwner(string inCoOwnerId, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][RemoveCoOwner][Enter] inCoOwnerId : {0}", inCoOwnerId));
            if(null == parentUiStackObj)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][RemoveCoOwner] window is null"));
                return;
            }
            if(parentUiStackObj.IsDestroyed)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][RemoveCoOwner] window is destroyed"));
                return;
            }
            if (parentUiStackObj.IsUnPublishing)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][RemoveCoOwner] window is unpublishing"));
                return;
            }
            if (null != parentUiStackObj && null != parentUiStackObj.MyPublishedContentWindowData)
            {
                parentUiStackObj.SetBlockerActive(true);
                string tempWindowGuid = parentUiStackObj.MyPublishedContentWindowData.guid;
                string tempWindowOwnerId = parentUiStackObj.MyPublishedContentWindowData.ownerId;
                parentUiStackObj.MyPublishedContentWindowData.RemoveCoOwnerId(inCoOwnerId);
                VrMeetingWebServiceHelper tempWebServiceHelper = new VrMeetingWebServiceHelper();
                tempWebServiceHelper.UpdateContentWindowDataRequest(parentUiStackObj.MyPublishedContentWindowData, (string inStr) =>
                {
                    Debug.Log(string.Format("[PDSStatusBarBaseController][RemoveCoOwner] tempWindowGuid : {0}, tempWindowOwnerId : {1}, requesterId : {2}, reason : reject", tempWindowGuid, tempWindowOwnerId, inCoOwnerId));
                    VRMeetingMultiplayerManager.instance.SendPDSAskToRefreshPublishedContentWindowDataMessage();
                    parentUiStackObj.SetBlockerActive(false);
                    if (null != inCb)
                    {
                        inCb(inStr);
                    }
                }, (string inErr) =>
                {
                    Debug.LogError(string.Format("[PDSStatusBarBaseController][RemoveCoOwner] Send web request error : {0}", inErr));
                    parentUiStackObj.SetBlockerActive(false);
                    if (null != inErrCb)
                    {
                        inErrCb(inErr);
                    }
                });
            }
            else
            {
                Debug.LogError(string.Format("[PDSStatusBarBaseController][RemoveCoOwner] parentUiStackObj or its MyPublishedContentWindowData is null"));
            }

            Debug.Log(string.Format("[PDSStatusBarBaseController][RemoveCoOwner][Leave]"));
        }

        public void ShowOpenTutorialCardBtn(bool inShow)
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][ShowOpenTutorialCardBtn][Enter] inShow : {0}", inShow));
            statusBarView.ShowOpenTutorialCardBtn(inShow);
            if (parentUiStackObj.IsSizeAsBigScreen())
            {
                statusBarView.ShowOpenTutorialCardBtn(false);
            }
            Debug.Log(string.Format("[PDSStatusBarBaseController][ShowOpenTutorialCardBtn][Leave]"));
        }

        private void OnHostControlBeRequestedToLockShare(HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnHostControlBeRequestedToLockShare][Enter] lock : {0}", inEvent.isLock));
            isLockShare = inEvent.isLock;
            if (isLockShare)
            {
                if (null != parentUiStackObj && null != parentUiStackObj.MyPublishedContentWindowData)
                {
                    if (parentUiStackObj.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                    {
                        Debug.Log(string.Format("[PDSStatusBarBaseController][OnHostControlBeRequestedToLockShare] Local client is co-owner of this window, try to give up the control"));
                        parentUiStackObj.MyPublishedContentWindowData.RemoveCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                        OnUnrequestControlBtnClick();
                        statusBarView.SetRequestControlBtnEnable(false);
                    }
                    else
                    {
                        if(parentUiStackObj.IsShowingWaitingRequestControlUi())
                        {
                            parentUiStackObj.ForceCancelWaitingRequestControl();
                        }
                        statusBarView.SetRequestControlBtnEnable(false);
                    }
                }
            }
            else
            {
                if (null != parentUiStackObj && null != parentUiStackObj.MyPublishedContentWindowData
                    && parentUiStackObj.MyPublishedContentWindowData.IsCoOwnerEmpty())
                {
                    Debug.Log(string.Format("[PDSStatusBarBaseController][OnHostControlBeRequestedToLockShare] Unlock sharing, and this window has no co-owner"));
                    statusBarView.SetRequestControlBtnEnable(true);
                }
            }
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnHostControlBeRequestedToLockShare][Leave]"));
        }

        private void OnPDSContentWindowUiUpdateShareStatus(PDSContentWindowUiUpdateShareStatusEvent inEvent)
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnPDSContentWindowUiUpdateShareStatus][Enter] lock : {0}", inEvent.isLock));
            isLockShare = inEvent.isLock;
            if (isLockShare)
            {
                if (null != parentUiStackObj && null != parentUiStackObj.MyPublishedContentWindowData)
                {
                    if (parentUiStackObj.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                    {
                        Debug.Log(string.Format("[PDSStatusBarBaseController][OnPDSContentWindowUiUpdateShareStatus] Local client is co-owner of this window, try to give up the control"));
                        parentUiStackObj.MyPublishedContentWindowData.RemoveCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                        OnUnrequestControlBtnClick();
                        statusBarView.SetRequestControlBtnEnable(false);
                    }
                    else
                    {
                        statusBarView.SetRequestControlBtnEnable(false);
                    }
                }
            }
            else
            {
                statusBarView.SetRequestControlBtnEnable(true);
            }
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnPDSContentWindowUiUpdateShareStatus][Leave]"));
        }

        public virtual void OnOpenMirrorWindowBtnClick()
        {
            
        }

        public virtual void OnCloseMirrorWindowBtnClick()
        {

        }

        public virtual void OnClosePresentationWindowBtnClick()
        {
            
        }

        public void ForceRemoveCoOwner()
        {
            if(null != coOwnerIcon)
            {
                coOwnerIcon.OnRemoveCoOwnerBtnClick();
            }
        }

        private void OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent(VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent inEvent)
        {
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Enter]"));
            if (null == parentUiStackObj || null == parentUiStackObj.MyPublishedContentWindowData)
            {
                Debug.Log(string.Format("[PDSStatusBarBaseController][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Leave] no published window data"));
                return;
            }
            string tempWinType = parentUiStackObj.MyPublishedContentWindowData.contentType.ToLower();
            bool tempIsPermanent = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows; // isPermanent defines whether public windows & second monitors stay after everyone leaves
            bool tempIsPersonalOffice = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice; // isPersonalOffice defines the permission to manage room host
            bool tempIsCoOwner = false;
            if(!string.IsNullOrEmpty(parentUiStackObj.MyPublishedContentWindowData.coOwnerIds))
            {
                tempIsCoOwner = parentUiStackObj.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            }
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent] tempWinType : {0}, tempIsPermanent : {1}, tempIsPersonalOffice : {2}, tempIsCoOwner : {3}", tempWinType, tempIsPermanent, tempIsPersonalOffice, tempIsCoOwner));
            if (tempIsCoOwner) // this local player is co-owner
            {
                bool tempNeedUnRequestControl = false;
                if (tempIsPermanent) // this room is permanent
                {
                    if(tempIsPersonalOffice) // this is the host's personal office
                    {
                        tempNeedUnRequestControl = true;
                    }
                    else
                    {
                        if("pic" == tempWinType) // we can set screen as public window, only need response public images
                        {
                            tempNeedUnRequestControl = true;
                        }
                    }
                }
                Debug.Log(string.Format("[PDSStatusBarBaseController][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent] tempNeedUnRequestControl : {0}", tempNeedUnRequestControl));

                // need to give up control
                if (tempNeedUnRequestControl)
                {
                    this.OnUnrequestControlBtnClick();
                }
            }
            Debug.Log(string.Format("[PDSStatusBarBaseController][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Leave]"));
        }
        #endregion

        private void ShowIntersectArPlaneDockingHint(Hand inHand)
        {
            if (null == arObjIntersectDetector)
            {
                return;
            }

            if (arObjIntersectDetector.gameObject.activeSelf)
            {
                arObjIntersectDetector.gameObject.SetActive(false);
            }
        }

        private void HideIntersectArPlaneDockingHint()
        {
            if (null != arPlaneDockingHint && arPlaneDockingHint.gameObject.activeSelf)
            {
                arPlaneDockingHint.gameObject.SetActive(false);
            }
        }

        public void SetupHandTrackingController(PDSStackUiHandTrackingController handTrackingController)
        {
            this.handTrackingController = handTrackingController;
            handTrackingController.AddStartDraggingWithHandCb(OnStartDragByRay);
            handTrackingController.AddEndDraggingWithHandCb(OnEndDragByRay);
            handTrackingController.SetupDraggerWidget(draggerWidgets);

            if(null != sphereDragger)
            {
                sphereDragger.DisableDragByHandTracking = true;
            }
        }

        public void SetTransformBarActive(bool bActive)
        {
            if (bActive)
            {
                OnStartDragByRay(Hand.RIGHT);
            }
            else
            {
                OnEndDragByRay(Hand.RIGHT);
            }
        }
    }
}
