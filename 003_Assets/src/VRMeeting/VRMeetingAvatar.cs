#if UNITY_EDITOR && ENABLE_SHARED_WORKSPACE_DEMO_MODE

#else
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Users;
using VRMeeting.NameCard;
using VRMeeting.HandTracking;
using VRMeeting.AvatarCollider;
using VRMeeting.FacialTracking;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Data;
using VRMeeting.Menu;
using VRMeeting.SafeZone;

using VRAvatar;
using VRAvatar.AvatarData;
using VRAvatar.AvatarCreator;
using VRAvatar.State;
using GestureType = VRAvatar.GestureType;

namespace VRMeeting
{
    /// <summary>
    /// VRMeeting アバター
    /// </summary>
    public class VRMeetingAvatar
    {
        private User AvatarUser
        {
            get
            {
                if(avatarUser == null)
                {
                    if(isLocal)
                    {
                        avatarUser = VRMeetingDataManager.instance.UsersData.Me;
                    }
                    else
                    {
                        avatarUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
                    }
                }

                return avatarUser;
            }
        }

        /// <summary>
        /// アバターのid
        /// </summary>
        public long? AvatarId
        {
            get
            {
                if(newAvatarData != null)
                {
                    return newAvatarData.Id;
                }
                else
                {
                    return avatarId;
                }
            }
        }

        /// <summary>
        /// NewGenAvatarData
        /// </summary>
        public VRAvatarData NewGenAvatarData
        {
            get { return newAvatarData; }
        }

        /// <summary>
        /// Avatar collider manager
        /// </summary>
        public AvatarColliderManager colliderManager
        {
            get { return avatarColliderManager; }
        }

        /// <summary>
        /// Hand pose tracker
        /// </summary>
        public AvatarHandPoseTracker HandPoseTracker
        {
            get { return handPoseTracker; }
        }

        /// <summary>
        /// 表示エフェクトを表示するかどうか
        /// </summary>
        public bool IsShowAppearVFX
        {
            get { return isShowAppearVFX; }
        }

        /// <summary>
        /// アバターの生成が開始されたかどうか
        /// </summary>
        public bool IsStartGeneratingAvatar
        {
            get { return isStartGeneratingAvatar; }
        }

        /// <summary>
        /// アバターの生成開始時刻
        /// </summary>
        public float AvatarGenerationStartTime
        {
            get { return avatarGenerationStartTime; }
        }

        /// <summary>
        /// アバターがロード済みかどうか
        /// </summary>
        public bool IsAvatarLoaded
        {
            get { return isAvatarLoaded; }
        }

        /// <summary>
        /// アバターデータの更新時刻
        /// </summary>
        public float UpdateTime
        {
            get
            {
                if(newAvatarData != null)
                {
                    return newAvatarData.UpdateTime;
                }
                else
                {
                    return 0f;
                }
            }
        }

        /// <summary>
        /// Is local user
        /// </summary>
        public bool isLocal;

        /// <summary>
        /// User ID
        /// </summary>
        public string userId;
        
        /// <summary>
        /// Avatar root
        /// </summary>
        public Transform root;
        
        /// <summary>
        /// Avatar rig
        /// </summary>
        public Transform rig;
        
        /// <summary>
        /// HMD transfrom
        /// </summary>
        public Transform hmd;
        
        /// <summary>
        /// Left controller transfrom
        /// </summary>
        public Transform leftController;
        
        /// <summary>
        /// Right controller transfrom
        /// </summary>
        public Transform rightController;

        /// <summary>
        /// Trackers dictionary
        /// </summary>
        public Dictionary<TrackedBodyPart, Transform> trackers;

        /// <summary>
        /// Left elbow position
        /// </summary>
        public Transform leftElbow;

        /// <summary>
        /// Right elbow position
        /// </summary>
        public Transform rightElbow;

        public Vector3? lastCameraRigPos;
        
        public Quaternion? lastCameraRigRot;

        /// <summary>
        /// Avatar GameObject
        /// </summary>
        public GameObject avatarObj;

        /// <summary>
        /// Avatar controller
        /// </summary>
        public VRAvatarController avatarController;

        /// <summary>
        /// 避免穿模
        /// </summary>
        public AvatarDynamicHandler avatarDynamicHandler = null;

        /// <summary>
        /// 名牌
        /// </summary>
        public NameCardController nameCardController;

        /// <summary>
        /// 新的avatar data
        /// </summary>
        private VRAvatarData newAvatarData = null;

        private long? avatarId = null;
        private int avatarIndex = 0;

        private bool isShowAppearVFX = false;
        private bool isPlaySpawnSound = false;
        private Vector3 spawnPosition;
        private Quaternion spawnRotation;

        private bool isCombineMesh = false;
        private bool isCombineShadowMesh = false;

        private VRMeetingAvatarSpeakingController avatarSpeakingController;
        private VRMeetingAvatarVoiceChatController avatarVoiceChatController;
        private VRMeetingAvatarEyeFocusController avatarEyeFocusController;
        private RecognitionExpressionController recognitionExpressionController;
        private VRMeetingFacialExpressionBlendShapeFollower blendShapeFollower;

        private Action<VRMeetingAvatar> onAvatarLoadedCallback;

        private bool isStartGeneratingAvatar;
        private float avatarGenerationStartTime;

        private bool isAvatarLoaded = false;
        private bool isAvatarDestroyed = false;
        private IEnumerator initAvatarCoroutine;
        private AvatarLoadingBoardMenuController loadingMenuController;
        private AvatarColliderManager avatarColliderManager;
        private VRMeetingAvatarHandshakeController handshakeController;
        private AvatarReplacedTransformData replacedTransformData;

        private AvatarHairHandler hairHandler;
        private ControllerPose leftControllerPose;
        private ControllerPose rightControllerPose;

        private AvatarHandPoseTracker handPoseTracker;
        private bool isPushElbowOffsetTowardOut;
        private bool isForcedBodyCollisionDetection;

        private bool isTryToLoadDefaultAvatar = false;
        private bool isTryToReLoadAvatar = false;

        private User avatarUser;
        private IEnumerator waitForJoinedRoomToSyncPoseStateChangeInfo;

        /// <summary>
        /// VRMeetingアバターのコンストラクター
        /// </summary>
        /// <param name="isLocal"></param>
        /// <param name="userId"></param>
        /// <param name="newAvatarData"></param>
        /// <param name="avatarId"></param>
        /// <param name="avatarIndex"></param>
        /// <param name="root"></param>
        /// <param name="rig"></param>
        /// <param name="hmd"></param>
        /// <param name="leftController"></param>
        /// <param name="rightController"></param>
        /// <param name="trackers"></param>
        /// <param name="isShowAppearVFX"></param>
        /// <param name="isPlaySpawnSound"></param>
        /// <param name="spawnPosition"></param>
        /// <param name="spawnRotation"></param>
        /// <param name="isCombineMesh"></param>
        /// <param name="isCombineShadowMesh"></param>
        /// <param name="onAvatarLoadedCallback"></param>
        /// <param name="isGenerateAvatarImmediately"></param>
        /// <param name="isPushElbowOffsetTowardOut"></param>
        /// <param name="isForcedBodyCollisionDetection"></param>
        /// <param name="avatarDynamicHandler"></param>
        public VRMeetingAvatar(bool isLocal, string userId, VRAvatarData newAvatarData, long? avatarId, int avatarIndex, Transform root, Transform rig, Transform hmd, Transform leftController, Transform rightController, Dictionary<TrackedBodyPart, Transform> trackers, bool isShowAppearVFX, bool isPlaySpawnSound, Vector3 spawnPosition, Quaternion spawnRotation, bool isCombineMesh, bool isCombineShadowMesh, Action<VRMeetingAvatar> onAvatarLoadedCallback, bool isGenerateAvatarImmediately, bool isPushElbowOffsetTowardOut, bool isForcedBodyCollisionDetection,
        AvatarDynamicHandler avatarDynamicHandler = null)
        {
            this.isLocal = isLocal;
            this.userId = userId;
            this.newAvatarData = newAvatarData;
            this.avatarId = avatarId;
            this.avatarIndex = avatarIndex;
            this.root = root;
            this.rig = rig;
            this.hmd = hmd;
            this.leftController = leftController;
            this.rightController = rightController;
            this.trackers = trackers;
            this.isShowAppearVFX = isShowAppearVFX;
            this.isPlaySpawnSound = isPlaySpawnSound;
            this.spawnPosition = spawnPosition;
            this.spawnRotation = spawnRotation;
            this.isCombineMesh = isCombineMesh;
            this.isCombineShadowMesh = isCombineShadowMesh;
            this.onAvatarLoadedCallback = onAvatarLoadedCallback;
            this.isAvatarLoaded = false;
            this.isAvatarDestroyed = false;
            this.isPushElbowOffsetTowardOut = isPushElbowOffsetTowardOut;
            this.isForcedBodyCollisionDetection = isForcedBodyCollisionDetection;
            this.avatarDynamicHandler = avatarDynamicHandler;

            if(isGenerateAvatarImmediately)
            {
                GenerateAvatar();
            }

            bool isToggleOn = true;
            if(!isLocal)
            {
                if(isToggleOn)
                {
                    GameObject loadingMenuObj = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.avatarLoadingMenuPrefab);
                    loadingMenuController = loadingMenuObj.GetComponent<AvatarLoadingBoardMenuController>();
                    User onlineUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
                    loadingMenuController.SetName(onlineUser == null ? "Other user" : onlineUser.Profile.Name);
                    loadingMenuController.SetFacingTarget(VRSystem.instance.HmdManager.CameraHeadObj.transform);
                    Vector3 floorPos = hmd.position;
                    floorPos.y = rig.position.y;
                    loadingMenuController.SetFloorPosition(floorPos);
                }
            }

            initAvatarDynamicHandler();
            initAvatarColliderManager();
        }

        /// <summary>
        /// アバターを生成する
        /// </summary>
        public void GenerateAvatar()
        {
            if(isStartGeneratingAvatar && !isTryToReLoadAvatar)
            {
                Debug.LogError("[VRMeetingAvatar::GenerateAvatar] Avatar generation has been started, so ignore it this time.");
                return;
            }

            isStartGeneratingAvatar = true;
            isTryToReLoadAvatar = false;
            avatarGenerationStartTime = Time.realtimeSinceStartup;

            try
            {
                if(newAvatarData != null)
                {
                    Debug.Log("[VRMeetingAvatar::GenerateAvatar] Create avatar by new avatar data. "
                        + "UserID: " + userId + (isLocal ? " (Local)" : string.Empty) + ", "
                        + "Name: " + SyncStringUtils.GetHideString(AvatarUser.Profile.Name, 1));
                    VRMeetingAvatarCreatorManager.instance.GenerateAvatar(newAvatarData, isLocal, spawnPosition, spawnRotation, OnAvatarLoaded, OnGenerateAvatarFail);
                }
                else if(avatarId != null)
                {
                    Debug.Log("[VRMeetingAvatar::GenerateAvatar] Create avatar by avatar ID. "
                        + "UserID: " + userId + (isLocal ? " (Local)" : string.Empty) + ", "
                        + "Name: " + SyncStringUtils.GetHideString(AvatarUser.Profile.Name, 1) + ", "
                        + "Avatar ID: " + avatarId.Value);
                    VRMeetingAvatarCreatorManager.instance.GenerateAvatarByAvatarId(avatarId.Value, isLocal, spawnPosition, spawnRotation, OnAvatarLoaded, OnGenerateAvatarFail);
                }
                else
                {
                    Debug.Log("[VRMeetingAvatar::GenerateAvatar] Create avatar by avatar index: " + avatarIndex + ". "
                        + "UserID: " + userId + (isLocal ? " (Local)" : string.Empty));
                    VRMeetingAvatarCreatorManager.instance.GenerateAvatarByAvatarIndex(avatarIndex, isLocal, spawnPosition, spawnRotation, OnAvatarLoaded, OnGenerateAvatarFail);
                }
            }
            catch(Exception e)
            {
                string errorMsg = e.ToString();
                Debug.LogError("[VRMeetingAvatar:GenerateAvatar] Exception: " + errorMsg);
                OnGenerateAvatarFail(errorMsg);
            }
        }

        private void OnGenerateAvatarFail(string errorString)
        {
            if(this == null || isAvatarDestroyed || isTryToLoadDefaultAvatar)
            {
                return;
            }

            if(errorString.Contains("Sharing violation"))
            {
                Debug.LogError("[VRMeetingAvatar:OnGenerateAvatarFail] Failed to generate avatar. Retry to generate avatar later. "
                    + "UserID: " + userId + (isLocal ? " (Local)" : string.Empty) + ", "
                    + "Name: " + SyncStringUtils.GetHideString(AvatarUser.Profile.Name, 1));
                
                isTryToReLoadAvatar = true;
                VRMeetingAvatarCreatorManager.instance.RetryGenerateAvatar(this);
            }
            else
            {
                Debug.LogError("[VRMeetingAvatar:OnGenerateAvatarFail] Failed to generate avatar. Fallback to generate default avatar. "
                    + "UserID: " + userId + (isLocal ? " (Local)" : string.Empty) + ", "
                    + "Name: " + SyncStringUtils.GetHideString(AvatarUser.Profile.Name, 1) + ", Error: " + errorString);

                try
                {
                    isTryToLoadDefaultAvatar = true; // 防止重复创建默认Avatar
                    VRMeetingAvatarCreatorManager.instance.GenerateDefaultAvatar(isLocal, spawnPosition, spawnRotation, OnAvatarLoaded, (msg) =>
                    {
                        Debug.LogError("[VRMeetingAvatar:OnGenerateAvatarFail] GenerateDefaultAvatar Failed: " + msg);
                    });
                }
                catch(Exception e)
                {
                    errorString = e.ToString();
                }
                finally
                {
                    Debug.LogError("[VRMeetingAvatar:OnGenerateAvatarFail] errorString: " + errorString);
                    EventBus.TriggerEvent(new LoadAvatarFailedEvent(isLocal, errorString));
                }
            }
        }

        private void OnAvatarLoaded(GameObject avatarObj, VRAvatarData avatarData)
        {
            if(isAvatarDestroyed)
            {
                Debug.LogError("[VRMeetingAvatar:OnAvatarLoaded] Avatar is loaded but user has been removed, so destroy avatar. UserID: " + userId + (isLocal ? " (Local)" : string.Empty));
                GameObject.Destroy(avatarObj);
            }
            else
            {
                this.newAvatarData = avatarData;
                initAvatarCoroutine = InitAvatarCoroutine(avatarObj);
                VRMeetingAvatarManager.instance.StartCoroutine(initAvatarCoroutine);
            }
        }

        private IEnumerator InitAvatarCoroutine(GameObject avatarObj)
        {
            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] InitAvatarCoroutine starts. "
                + "UserID: " + userId + (isLocal ? " (Local)" : "(Remote)") + ". "
                + "Avatar instance id: " + avatarObj.GetInstanceID());

            this.avatarObj = avatarObj;
            LayerUtils.SetLayerRecursively(avatarObj.transform, "Avatar");
            
            if(!isLocal)
            {
                leftElbow = new GameObject("Left Elbow").transform;
                rightElbow = new GameObject("Right Elbow").transform;
            }

            HandMode handMode = HandMode.NO_HAND;
            bool isViewer = false;
            switch(AvatarUser.HeadSetDevice)
            {
                case VRHeadSetDevice.Vive:
                case VRHeadSetDevice.VivePro:
                case VRHeadSetDevice.Horus:
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.VivePro2:
                case VRHeadSetDevice.Eyra:
                case VRHeadSetDevice.Sunrise15:
                    handMode = HandMode.NO_HAND;
                    break;
                case VRHeadSetDevice.Focus:
                case VRHeadSetDevice.Hubble:
                    if(AvatarUser.ControllerTrackingMethod == UserDeviceTrackingMethod._6DoFControllerTracking)
                    {
                        handMode = HandMode.NO_HAND;
                    }
                    else if(VRSystem.instance.RightControllerManager.isDominantHand)
                    {
                        handMode = HandMode.ONE_HAND;
                    }
                    else
                    {
                        handMode = HandMode.ONLY_ONE_HAND;
                    }
                    break;
                case VRHeadSetDevice.PurePc:
                case VRHeadSetDevice.PureAndroid:
                case VRHeadSetDevice.PureIos:
                case VRHeadSetDevice.PureMacOS:
                    handMode = HandMode.NO_HAND;
                    isViewer = true;
                    break;
                default:
                    handMode = HandMode.NO_HAND;
                    break;
            }

            avatarController = avatarObj.GetComponent<VRAvatarController>();

            bool bodyTracking = PDSSettingsUtils.GetBodyTracking();

            avatarController.OriginHmd = hmd;
            avatarController.OriginLeftController = leftController;
            avatarController.OriginRightController = rightController;
            avatarController.OriginTrackers = trackers;
            avatarController.IsEnableInputTimestampDetection = !isLocal;
            avatarController.EstimateElbows = isLocal;
            avatarController.LeftElbow = leftElbow;
            avatarController.RightElbow = rightElbow;
            avatarController.getARkitFacialTrackingDataCallback = VRMeetingFacialTrackingManager.instance.GetARKitDataFromNNModel;
            avatarController.getFaceMeshVerticesDataCallback = VRMeetingFacialTrackingManager.instance.GetFaceMeshVerticesFromNNModel;

            // Get SitHmdHeight
            User otherUserInitAvatar = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            float sitHmdHeight = isLocal ? VRMeetingAvatarManager.instance.SitPoseHmdHeight : (otherUserInitAvatar == null ?
                VRMeetingAvatarManager.instance.SitPoseHmdHeight : otherUserInitAvatar.SitPoseHmdHeight);
            avatarController.AvatarData.SitHeight = sitHmdHeight;
            avatarController.IsControlWayWASD = VRSystem.instance.IsNonVRMode;
            avatarController.IsLocal = isLocal;
            avatarController.UserId = userId;
            avatarController.HandMode = handMode;
            avatarController.IsForcedBodyCollisionDetection = isForcedBodyCollisionDetection;
            avatarController.IsPushElbowOffsetTowardOut = isPushElbowOffsetTowardOut;

            avatarController.ShouldLockHeadTilt = !isLocal && (AvatarUser.HeadSetDevice == VRHeadSetDevice.Horus);

            avatarController.IsGenerateHeadlessMesh = !VRSystem.instance.IsNonVRMode;

            float standHmdHeight = isLocal ? VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight : (otherUserInitAvatar == null ?
                VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight : otherUserInitAvatar.StandPoseHmdHeight);
            float armLength = isLocal ? VRMeetingDataManager.instance.UsersData.Me.ArmLength : (otherUserInitAvatar == null ?
                VRMeetingDataManager.instance.UsersData.Me.ArmLength : otherUserInitAvatar.ArmLength);

            bool hasPhone = isLocal &&
                (VRSystem.instance.LeftControllerManager.GetRenderModelType() == VRControllerRenderModelType.Phone ||
                    VRSystem.instance.RightControllerManager.GetRenderModelType() == VRControllerRenderModelType.Phone);

            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] Feed calibration data into avatar, Stand height: " + standHmdHeight + ", Sit height: " + sitHmdHeight);

            // 他ユーザーのIKタイプ
            if(!isLocal)
            {
                User otherUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
                if(otherUser != null)
                {
                    if(otherUser.AvatarInfo.IkType == IKType.ThreePointLocal)
                    {
                        otherUser.AvatarInfo.IkType = IKType.ThreePoint;
                    }
                    avatarController.IKType = otherUser.AvatarInfo.IkType;
                }
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] Set other avatar ik type: " + avatarController.IKType);

                if(avatarController.IKType == IKType.FullBody)
                {
                    avatarController.LocomotionType = LocomotionType.Tracker;
                    Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] Set other avatar locomotion type: " + avatarController.LocomotionType);
                }
            }

            // 他ユーザーのEyeTracking・LipSync情報
            if(!isLocal)
            {
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] eyetrackingtype: " + VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId).AvatarInfo.EyeTrackingType);
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] lipsynctype: " + VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId).AvatarInfo.LipSyncType);
                avatarController.EyeTrackingType = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId).AvatarInfo.EyeTrackingType;
                avatarController.LipSyncType = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId).AvatarInfo.LipSyncType;
                avatarController.AvatarPoseState = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId).UserAvatarPoseState;
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] Others EyeTrackingType:" + avatarController.EyeTrackingType + " LipSyncType:" + avatarController.LipSyncType);
            }

            // Deep facial tracking
            if(isLocal)
            {
                VRMeetingFacialTrackingManager facialTrackingManager = VRMeetingFacialTrackingManager.instance;
                if(facialTrackingManager != null && facialTrackingManager.IsEnabled && VRSystem.instance.IsNonVRMode)
                {
                    avatarController.isDeepFacialTrackingActive = true;
                }
            }

            yield return avatarController.Initialize(isShowAppearVFX, standHmdHeight, armLength, VRMeetingAvatarControllerAnchorUtils.GetAchorOffset(AvatarUser.HeadSetDevice, AvatarUser.ControllerTrackingMethod == UserDeviceTrackingMethod._6DoFControllerTracking, hasPhone));
            SetDefaultGesture();

            // Hand pose tracker
            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] AddComponent AvatarHandPoseTracker");
            handPoseTracker = avatarObj.AddComponent<AvatarHandPoseTracker>();
            handPoseTracker.Initialize(NewGenAvatarData.DataType);
            handPoseTracker.IsGetDataFromDevice = isLocal;

            // Local情報
            if(isLocal)
            {
                avatarController.StartListeningIkTypeChangedEvent(OnSelfAvatarIkTypeChanged);
                avatarController.StartListeningEyeTrackingTypeChangedEvent(OnSelfAvatarEyeTrackingTypeChanged);
                avatarController.StartListeningLipSyncTypeChangedEvent(OnSelfAvatarLipSyncTypeChanged);
                avatarController.StartListeningAvatarPoseStateChangedEvent(OnAvatarPoseStateChanged);

                VRMeetingDataManager.instance.UsersData.SetMyIkType(avatarController.IKType);
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] Self IkType:" + avatarController.IKType + " LipSyncType:" + avatarController.LipSyncType);

                VRMeetingDataManager.instance.UsersData.SetMyEyeTrackingType(avatarController.EyeTrackingType);
                VRMeetingDataManager.instance.UsersData.SetMyLipSyncType(avatarController.LipSyncType);
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] Self EyeTrackingType:" + avatarController.EyeTrackingType + " LipSyncType:" + avatarController.LipSyncType);

                EventBus.TriggerEvent(new SyncLocalAvatarInfoToNetworkEvent());
            }

            // Mic Clip
            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] new VRMeetingAvatarVoiceChatController");
            avatarVoiceChatController = new VRMeetingAvatarVoiceChatController();
            avatarVoiceChatController.Initialize(avatarController, isLocal);

            // Speaking
            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] new VRMeetingAvatarSpeakingController");
            avatarSpeakingController = new VRMeetingAvatarSpeakingController();
            avatarSpeakingController.Initialize(avatarController, isLocal);

            // Emotion recognized in the user's voice, on the face (an avatar whose face has its blend shapes)
            if (avatarController.HeadSkinnedMesh != null)
            {
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] AddComponent RecognitionExpressionController");
                recognitionExpressionController = avatarObj.AddComponent<RecognitionExpressionController>();
                recognitionExpressionController.AvatarController = avatarController;
                recognitionExpressionController.Initialize();
            }

            // Eye focus
            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] new VRMeetingAvatarEyeFocusController");
            avatarEyeFocusController = new VRMeetingAvatarEyeFocusController();
            avatarEyeFocusController.Initialize(this);

            if(avatarColliderManager == null)
            {
                // Collider Manager
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] new AvatarColliderManager");
                avatarColliderManager = new AvatarColliderManager();
                avatarColliderManager.Initialize(this, isLocal);
            }

            // Body Collider
            if(!isLocal)
            {
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] CreateBodyCollider");
                GameObject bodyColliderObj = avatarColliderManager.CreateBodyCollider("BodyCollider", "Avatar", 0.2f, hmd);
                if(bodyColliderObj != null)
                {
                    HoverInteractable hoverInteractCallbacks = bodyColliderObj.AddComponent<HoverInteractable>();
                    NameCardInteraction nameCardInteraction = bodyColliderObj.AddComponent<NameCardInteraction>();
                    nameCardInteraction.SetUserId(userId);
                    nameCardInteraction.RegisterCallbacks(hoverInteractCallbacks);
                }

                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] Create nonteleportable area.");
                GameObject nonTeleportableAreaObj = GameObject.Instantiate(VRMeetingAvatarManager.instance.NonTeleportableAreaPrefab);
                nonTeleportableAreaObj.transform.SetParent(avatarObj.transform);
                nonTeleportableAreaObj.transform.localPosition = Vector3.zero;
                nonTeleportableAreaObj.transform.localRotation = Quaternion.identity;
            }

            // Hand Collider
            if(!isViewer)
            {
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] CreateHandCollider");
                Animator animator = avatarObj.GetComponent<Animator>();
                Transform leftHand = animator.GetBoneTransform(HumanBodyBones.LeftMiddleProximal);
                Transform rightHand = animator.GetBoneTransform(HumanBodyBones.RightMiddleProximal);
                avatarColliderManager.CreateLeftHandCollider("LeftHandCollider", "AvatarHand", 0.15f, leftHand);
                avatarColliderManager.CreateRightHandCollider("RightHandCollider", "AvatarHand", 0.15f, rightHand);
            }

            // Handshake
            VRMeetingStateEnum curState = (VRMeetingStateEnum)VRMeetingStateManager.instance.GetCurStateId();
            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] Initial Avatar on state:" + curState);

            if(curState == VRMeetingStateEnum.OnlineRoomState)
            {
                Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] AddComponent VRMeetingAvatarHandshakeController");
                handshakeController = avatarObj.AddComponent<VRMeetingAvatarHandshakeController>();
                handshakeController.Initialize(this, avatarColliderManager);

                if(avatarController.IsLocal)
                {
                    // Hair handler 目前只移动端需要
                    if(NoneVRPlayerUtils.IsNoneVRDevice(VRSystem.instance.CurrentHeadSetDevice))
                    {
                        DynamicBone dynamicBone = avatarObj.GetComponentInChildren<DynamicBone>();
                        if(dynamicBone != null)
                        {
                            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] AddComponent AvatarHairHandler");
                            hairHandler = avatarObj.AddComponent<AvatarHairHandler>();
                            hairHandler.Initialize(dynamicBone);
                        }
                    }

                    // 傳送區域範圍監聽
                    if(!SafeZoneDevice.ForceDisableSafeZoneFeature)
                    {
                        Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] AddComponent SafeZoneSensor");
                        avatarObj.AddComponent<SafeZoneSensor>();
                    }
                }
                else // 其他用戶
                {
                    // 重定向的transform初始化
                    replacedTransformData = new AvatarReplacedTransformData(this);

                    DynamicBone dynamicBone = avatarObj.GetComponentInChildren<DynamicBone>();
                    if(dynamicBone != null)
                    {
                        Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] AddComponent AvatarHairHandler");
                        hairHandler = avatarObj.AddComponent<AvatarHairHandler>();
                        hairHandler.Initialize(dynamicBone);
                    }
                }
            }

            // ローカルプレイヤーがミュート中の場合、アバターもミュートにする
            if(isLocal && VRMeetingVoiceChatManager.instance.IsLocalPlayerMute())
            {
                avatarController.SetMute(true);
            }

            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] FacialExpressionType: " + avatarController.FacialExpressionType);

            if(avatarController.FacialExpressionType == FacialExpressionType.Tensorflow_ARKit51_LowPolyTeeth ||
                    avatarController.FacialExpressionType == FacialExpressionType.Tensorflow_ARKit51_LowPolyTeethJaw)
            {
                var headNode = avatarObj.transform.Find("Model/Head");
                var jawNode = avatarObj.transform.Find("Model/Jaw");

                SkinnedMeshRenderer headMesh = headNode && headNode.childCount > 0 ?
                headNode.GetChild(0).GetComponent<SkinnedMeshRenderer>() : null;
                
                SkinnedMeshRenderer teethMesh = headNode && headNode.childCount > 1 ?
                headNode.GetChild(1).GetComponent<SkinnedMeshRenderer>() : null;

                SkinnedMeshRenderer jawMesh = jawNode && jawNode.childCount > 0 ?
                jawNode.GetChild(0)?.GetComponent<SkinnedMeshRenderer>() : null;
                SkinnedMeshRenderer jawTeethMesh = jawNode && jawNode.childCount > 1 ?
                jawNode.GetChild(1).GetComponent<SkinnedMeshRenderer>() : null;

                blendShapeFollower = new VRMeetingFacialExpressionBlendShapeFollower(headMesh, teethMesh, jawMesh, jawTeethMesh);
            }

            if(loadingMenuController != null)
            {
                UnityEngine.Object.Destroy(loadingMenuController.gameObject, 0.8f);
            }

            isAvatarLoaded = true;

            initAvatarCoroutine = null;

            if(avatarDynamicHandler != null)
            {
                avatarDynamicHandler.SetAvatarObject(avatarObj);
            }

            Debug.Log("[VRMeetingAvatar::InitAvatarCoroutine] InitAvatarCoroutine finished. UserID: " + userId + (isLocal ? " (Local)" : string.Empty));
            onAvatarLoadedCallback?.Invoke(this);

            EventBus.TriggerEvent(new CreateAvatarEvent(userId, avatarObj, avatarController, isLocal, isPlaySpawnSound));
        }

        /// <summary>
        /// アバターのテレポートエフェクトを設定する
        /// </summary>
        /// <param name="isShowAppearVFX">表示エフェクトを設定する</param>
        /// <param name="isPlaySpawnSound">スポーン音を再生するかどうか</param>
        public void SetAvatarLoadedEffect(bool isShowAppearVFX, bool isPlaySpawnSound)
        {
            this.isShowAppearVFX = isShowAppearVFX;
            this.isPlaySpawnSound = isPlaySpawnSound;
        }

        /// <summary>
        /// アバターの位置を更新する
        /// </summary>
        /// <param name="rigData">アバターのRigのTransform</param>
        /// <param name="hmdData">アバターのHMDのTransform</param>
        /// <param name="leftControllerData">アバターの左手コントローラのTransform</param>
        /// <param name="rightControllerData">アバターの右手コントローラのTransform</param>
        /// <param name="trackerData">アバターのトラッカーのTransform</param>
        /// <param name="leftElbowPosition"></param>
        /// <param name="rightElbowPosition"></param>
        /// <param name="facialData">顔トラッキングのデータ</param>
        /// <param name="headLocalRotation">ローカルの頭部な回転</param>
        /// <param name="leftHandPoseData"></param>
        /// <param name="rightHandPoseData"></param>
        public void Update(TransformData rigData, TransformData hmdData, TransformData leftControllerData, TransformData rightControllerData, Dictionary<TrackedBodyPart, TransformData> trackerData, Vector3? leftElbowPosition, Vector3? rightElbowPosition, AvatarFacialData facialData, Quaternion headLocalRotation, AvatarHandPoseData leftHandPoseData, AvatarHandPoseData rightHandPoseData)
        {
            // アバターのロード中の場合、残り部分を無視する
            if(!isAvatarLoaded)
            {
                if(rigData != null)
                {
                    rig.position = rigData.position;
                    rig.rotation = rigData.rotation;
                }

                if(hmdData != null)
                {
                    hmd.position = hmdData.position;
                    hmd.rotation = hmdData.rotation;
                }

                if(leftControllerData != null)
                {
                    leftController.position = leftControllerData.position;
                    leftController.rotation = leftControllerData.rotation;
                }

                if(rightControllerData != null)
                {
                    rightController.position = rightControllerData.position;
                    rightController.rotation = rightControllerData.rotation;
                }
                
                if(loadingMenuController != null)
                {
                    Vector3 floorPos = hmd.position;
                    floorPos.y = rig.position.y;
                    loadingMenuController.SetFloorPosition(floorPos);
                }
                return;
            }

            // GameObjectにアバターが読み込んだ後、残り部分の処理
            if(rigData != null)
            {
                Vector3 rigPosition = rigData.position;
                Quaternion rigRotation = rigData.rotation;
                Quaternion rigRotationInv = Quaternion.Inverse(rigRotation);

                Vector3 nextRigPosition;
                Quaternion nextRigRotation;

                if(isLocal)
                {
                    nextRigPosition = rigPosition;
                    nextRigRotation = rigRotation;

                    if(lastCameraRigPos != null && lastCameraRigRot != null)
                    {
                        Vector3 rigPositionDiff = rigPosition - lastCameraRigPos.Value;
                        Quaternion rigRotationDiff = Quaternion.Inverse(lastCameraRigRot.Value) * rigRotation;

                        if(hairHandler != null && (rigPositionDiff.sqrMagnitude > 0 || rigRotationDiff != Quaternion.identity))
                        {
                            hairHandler.StartTeleporting();
                        }

                        avatarController.AddPlatformMotion(rigPositionDiff, rigRotationDiff, rigPosition);
                    }
                }
                else
                {
                    // 为了避免相机瞬间转动过大其他用户的相机计算时会出现的现象，减小自身身体的转动幅度
                    if(lastCameraRigRot != null && hmdData != null && Quaternion.Angle(lastCameraRigRot.Value, rigData.rotation) > 1.0f)
                    {
                        nextRigRotation = Quaternion.Slerp(lastCameraRigRot.Value, rigRotation, 0.15f);

                        Vector3 hmdToRigPositionDiffInHmdLocal = Quaternion.Inverse(hmdData.rotation) * (rigPosition - hmdData.position);
                        nextRigPosition = nextRigRotation * rigRotationInv * hmdData.rotation * hmdToRigPositionDiffInHmdLocal + hmdData.position;

                        if(hairHandler != null)
                        {
                            hairHandler.StartTeleporting();
                        }
                    }
                    else
                    {
                        nextRigRotation = rigRotation;
                        nextRigPosition = rigPosition;
                    }

                    if(lastCameraRigPos != null && lastCameraRigRot != null)
                    {
                        Vector3 rigPositionDiff;

                        if(hmdData != null && nextRigRotation != lastCameraRigRot.Value)
                        {
                            // 身体が旋回している場合、水平方向へのプラットフォーム移動とみなさず、頭部の水平移動にする
                            rigPositionDiff = hmdData.position - hmd.position;
                        }
                        else
                        {
                            // それ以外の場合、水平方向へのプラットフォーム移動とみなす
                            rigPositionDiff = rigPosition - lastCameraRigPos.Value;
                        }

                        if(hairHandler != null && rigPositionDiff.sqrMagnitude > 0)
                        {
                            hairHandler.StartTeleporting();
                        }

                        avatarController.AddPlatformMotion(rigPositionDiff, Quaternion.identity, nextRigPosition);
                    }
                }

                Vector3 avatarObjectPos = avatarObj.transform.position;
                avatarObjectPos.y = nextRigPosition.y; // 鉛直方向の位置同期、なんかの原因で下にめりこんだら、それを防ぐため
                avatarObj.transform.position = avatarObjectPos;

                lastCameraRigPos = nextRigPosition;
                lastCameraRigRot = nextRigRotation;

                rig.position = nextRigPosition;
                rig.rotation = nextRigRotation;

                if(hmdData != null)
                {
                    Vector3 position = rigRotationInv * (hmdData.position - rigPosition);
                    Quaternion rotation = rigRotationInv * hmdData.rotation;

                    hmd.position = nextRigRotation * position + nextRigPosition;
                    hmd.rotation = nextRigRotation * rotation;

                    if(!isLocal)
                    {
                        avatarController.HmdInputTransformData.Timestamp = hmdData.timestamp;
                    }
                }

                if(leftControllerData != null)
                {
                    Vector3 position = rigRotationInv * (leftControllerData.position - rigPosition);
                    Quaternion rotation = rigRotationInv * leftControllerData.rotation;

                    leftController.position = nextRigRotation * position + nextRigPosition;
                    leftController.rotation = nextRigRotation * rotation;

                    if(!isLocal)
                    {
                        avatarController.LeftControllerInputTransformData.Timestamp = leftControllerData.timestamp;
                    }
                }

                if(rightControllerData != null)
                {
                    Vector3 position = rigRotationInv * (rightControllerData.position - rigPosition);
                    Quaternion rotation = rigRotationInv * rightControllerData.rotation;

                    rightController.position = nextRigRotation * position + nextRigPosition;
                    rightController.rotation = nextRigRotation * rotation;

                    if(!isLocal)
                    {
                        avatarController.RightControllerInputTransformData.Timestamp = rightControllerData.timestamp;
                    }
                }

                if(trackerData != null)
                {
                    Vector3 pelvisPosition = rigRotationInv * (trackerData[TrackedBodyPart.Pelvis].position - rigPosition);
                    Quaternion pelvisRotation = rigRotationInv * trackerData[TrackedBodyPart.Pelvis].rotation;
                    trackers[TrackedBodyPart.Pelvis].position = nextRigRotation * pelvisPosition + nextRigPosition;
                    trackers[TrackedBodyPart.Pelvis].rotation = nextRigRotation * pelvisRotation;

                    Vector3 leftFootPosition = rigRotationInv * (trackerData[TrackedBodyPart.LeftFoot].position - rigPosition);
                    Quaternion leftFootRotation = rigRotationInv * trackerData[TrackedBodyPart.LeftFoot].rotation;
                    trackers[TrackedBodyPart.LeftFoot].position = nextRigRotation * leftFootPosition + nextRigPosition;
                    trackers[TrackedBodyPart.LeftFoot].rotation = nextRigRotation * leftFootRotation;

                    Vector3 leftKneePosition = rigRotationInv * (trackerData[TrackedBodyPart.LeftKnee].position - rigPosition);
                    Quaternion leftKneerotation = rigRotationInv * trackerData[TrackedBodyPart.LeftKnee].rotation;
                    trackers[TrackedBodyPart.LeftKnee].position = nextRigRotation * leftKneePosition + nextRigPosition;
                    trackers[TrackedBodyPart.LeftKnee].rotation = nextRigRotation * leftKneerotation;

                    Vector3 rightKneePosition = rigRotationInv * (trackerData[TrackedBodyPart.RightKnee].position - rigPosition);
                    Quaternion rightKneerotation = rigRotationInv * trackerData[TrackedBodyPart.RightKnee].rotation;
                    trackers[TrackedBodyPart.RightKnee].position = nextRigRotation * rightKneePosition + nextRigPosition;
                    trackers[TrackedBodyPart.RightKnee].rotation = nextRigRotation * rightKneerotation;
                }

                if(leftElbowPosition != null)
                {
                    Vector3 position = rigRotationInv * (leftElbowPosition.Value - rigPosition);

                    leftElbow.position = nextRigRotation * position + nextRigPosition;
                }

                if(rightElbowPosition != null)
                {
                    Vector3 position = rigRotationInv * (rightElbowPosition.Value - rigPosition);

                    rightElbow.position = nextRigRotation * position + nextRigPosition;
                }

                if(isLocal)
                {
                    // ハンドトラッキング中はController Positionを手の姿勢から更新
                    handPoseTracker.UpdatePalmOrientation();
                    if(HandTrackingSystem.instance.LeftHandManager.IsHandDetected == true)
                    {
                        UpdateControllerPositionFromHandPose(
                            handPoseTracker.LeftPoseTracker.PalmPosition,
                            handPoseTracker.LeftPoseTracker.PalmRotation,
                            avatarController.AvatarData.LeftHandToAnchorPosition,
                            avatarController.AvatarData.LeftHandToAnchorRotation,
                            rigPosition,
                            rigRotationInv,
                            nextRigPosition,
                            nextRigRotation,
                            leftController);
                    }

                    avatarController.ApplyLeftHandRotationLimit(HandTrackingSystem.instance.LeftHandManager.IsHandDetected == false);

                    if(HandTrackingSystem.instance.RightHandManager.IsHandDetected == true)
                    {
                        UpdateControllerPositionFromHandPose(
                            handPoseTracker.RightPoseTracker.PalmPosition,
                            handPoseTracker.RightPoseTracker.PalmRotation,
                            avatarController.AvatarData.RightHandToAnchorPosition,
                            avatarController.AvatarData.RightHandToAnchorRotation,
                            rigPosition,
                            rigRotationInv,
                            nextRigPosition,
                            nextRigRotation,
                            rightController);
                    }

                    avatarController.ApplyRightHandRotationLimit(HandTrackingSystem.instance.RightHandManager.IsHandDetected == false);
                }
                else
                {
                    // Left Hand pose
                    handPoseTracker.LeftHandPoseData = leftHandPoseData;
                    if(leftHandPoseData != null)
                    {
                        UpdateControllerPositionFromHandPose(
                            leftHandPoseData.palmPosition,
                            leftHandPoseData.palmRotation,
                            avatarController.AvatarData.LeftHandToAnchorPosition,
                            avatarController.AvatarData.LeftHandToAnchorRotation,
                            rigPosition,
                            rigRotationInv,
                            nextRigPosition,
                            nextRigRotation,
                            leftController);

                        avatarController.LeftControllerInputTransformData.Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }

                    if(replacedTransformData == null ||
                       !replacedTransformData.IsTransformReplaced(AvatarReplacedTransformData.ReplacedPart.LeftHand))
                    {
                        avatarController.ApplyLeftHandRotationLimit(handPoseTracker.LeftHandPoseData == null);
                    }

                    // Right Hand pose
                    handPoseTracker.RightHandPoseData = rightHandPoseData;
                    if(rightHandPoseData != null)
                    {
                        UpdateControllerPositionFromHandPose(
                            rightHandPoseData.palmPosition,
                            rightHandPoseData.palmRotation,
                            avatarController.AvatarData.RightHandToAnchorPosition,
                            avatarController.AvatarData.RightHandToAnchorRotation,
                            rigPosition,
                            rigRotationInv,
                            nextRigPosition,
                            nextRigRotation,
                            rightController);

                        avatarController.RightControllerInputTransformData.Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }

                    if(replacedTransformData == null ||
                       !replacedTransformData.IsTransformReplaced(AvatarReplacedTransformData.ReplacedPart.RightHand))
                    {
                        avatarController.ApplyRightHandRotationLimit(handPoseTracker.RightHandPoseData == null);
                    }
                }
            }

            if(facialData != null)
            {
                if(avatarController.EyeTrackingType == EyeTrackingType.SRanipal ||
                        avatarController.EyeTrackingType == EyeTrackingType.EyetrackingTensorflow ||
                        avatarController.EyeTrackingType == EyeTrackingType.Tensorflow)
                {
                    avatarController.LeftEyeGazeDirection = facialData.leftEyeGazeDirection;
                    avatarController.RightEyeGazeDirection = facialData.rightEyeGazeDirection;
                    avatarController.EyeWeightings = facialData.eyeWeightings;
                }
                if(avatarController.LipSyncType == LipSyncType.SRanipalAndIKJaw ||
                        avatarController.LipSyncType == LipSyncType.Tensorflow ||
                        avatarController.LipSyncType == LipSyncType.TensorflowAndIKJaw)
                {
                    avatarController.LipWeightings = facialData.lipWeightings;
                }

                if(avatarController.EyeTrackingType == EyeTrackingType.Tensorflow)
                {
                    avatarController.HeadLocalRotation = headLocalRotation;
                }
            }

            avatarEyeFocusController.UpdateEyeFocus();

            if(blendShapeFollower != null)
            {
                blendShapeFollower.UpdateBlendShapes();
            }

            if(isLocal)
            {
                if(VRSystem.instance.LeftControllerManager.GetRenderModelType() != VRControllerRenderModelType.Phone)
                {
                    leftControllerPose.isTouchPadTouched = VRSystem.instance.Input.GetTouch(ButtonId.TOUCH_PAD, Hand.LEFT);
                    leftControllerPose.triggerValue = VRSystem.instance.Input.GetTriggerValue(Hand.LEFT);
                    leftControllerPose.isGripPressed = VRSystem.instance.Input.GetPress(ButtonId.GRIP, Hand.LEFT);
                    avatarController.SetLeftControllerPose(leftControllerPose);
                }

                if(VRSystem.instance.RightControllerManager.GetRenderModelType() != VRControllerRenderModelType.Phone)
                {
                    rightControllerPose.isTouchPadTouched = VRSystem.instance.Input.GetTouch(ButtonId.TOUCH_PAD, Hand.RIGHT);
                    rightControllerPose.triggerValue = VRSystem.instance.Input.GetTriggerValue(Hand.RIGHT);
                    rightControllerPose.isGripPressed = VRSystem.instance.Input.GetPress(ButtonId.GRIP, Hand.RIGHT);
                    avatarController.SetRightControllerPose(rightControllerPose);
                }
            }
        }

        /// <summary>
        /// 追加更新全身跟踪
        /// </summary>
        /// <param name="fullBodyBoneData">全身跟踪數據</param>
        public void UpdateFullBodyBoneData(AvatarFullBodyBoneData fullBodyBoneData)
        {
            if(fullBodyBoneData != null)
            {
                avatarController.BoneTransformDatas = fullBodyBoneData.BoneTransformDatas;
            }
        }

        /// <summary>
        /// Avatarのリソースをすべて解放
        /// </summary>
        public void DestroyAvatar()
        {
            Debug.Log("[VRMeetingAvatar::DestroyAvatar] Destroy avatar. "
                + "UserID: " + userId + (isLocal ? " (Local)" : string.Empty));
            isAvatarDestroyed = true;

            EventBus.TriggerEvent(new DestroyAvatarEvent(avatarObj, isLocal));
            if(initAvatarCoroutine != null)
            {
                VRMeetingAvatarManager.instance.StopCoroutine(initAvatarCoroutine);
                initAvatarCoroutine = null;
            }

            if(loadingMenuController != null)
            {
                UnityEngine.Object.Destroy(loadingMenuController.gameObject);
                loadingMenuController = null;
            }

            // 破棄api Avatarが完成される前に、退出が発生した場合
            if(rig != null)
            {
                UnityEngine.Object.Destroy(rig.gameObject);
            }

            if(hmd != null)
            {
                UnityEngine.Object.Destroy(hmd.gameObject);
            }

            if(leftController != null)
            {
                UnityEngine.Object.Destroy(leftController.gameObject);
            }

            if(rightController != null)
            {
                UnityEngine.Object.Destroy(rightController.gameObject);
            }

            if(root != null)
            {
                UnityEngine.Object.Destroy(root.gameObject);
            }

            // Avatarが完成された場合、そのresourceを解放
            if(isAvatarLoaded)
            {
                avatarVoiceChatController.Deinitialize();
                avatarSpeakingController.Deinitialize();
                recognitionExpressionController?.Deinitialize();

                if(isLocal)
                {
                    avatarController.StopListeningIkTypeChangedEvent(OnSelfAvatarIkTypeChanged);
                    avatarController.StopListeningEyeTrackingTypeChangedEvent(OnSelfAvatarEyeTrackingTypeChanged);
                    avatarController.StopListeningLipSyncTypeChangedEvent(OnSelfAvatarLipSyncTypeChanged);
                }
            }

            if(handshakeController != null)
            {
                UnityEngine.Object.Destroy(handshakeController);
                handshakeController = null;
            }

            if(avatarColliderManager != null)
            {
                avatarColliderManager.Destroy();
                avatarColliderManager = null;
            }

            if(leftElbow != null)
            {
                UnityEngine.Object.Destroy(leftElbow.gameObject);
            }

            if(rightElbow != null)
            {
                UnityEngine.Object.Destroy(rightElbow.gameObject);
            }

            if(avatarObj != null)
            {
                UnityEngine.Object.Destroy(avatarObj);
            }
            
            if(avatarDynamicHandler != null)
            {
                avatarDynamicHandler.DestroyAvatarResources(false);
                avatarDynamicHandler = null;
            }
        }

        private void UpdateControllerPositionFromHandPose(Vector3 handPosition, Quaternion handRotation, Vector3 handToAnchorPosition, Quaternion handToAnchorRotation, Vector3 rigPosition, Quaternion rigRotationInv, Vector3 nextRigPosition, Quaternion nextRigRotation, Transform controllerTransform)
        {
            Vector3 controllerPos = MapFromHandToControllerPosition(handPosition, handRotation, handToAnchorPosition, handToAnchorRotation);
            Quaternion controllerRotaion = MapFromHandToControllerRotation(handRotation, handToAnchorRotation);

            Vector3 position = rigRotationInv * (controllerPos - rigPosition);
            Quaternion rotation = rigRotationInv * controllerRotaion;

            controllerTransform.position = nextRigRotation * position + nextRigPosition;
            controllerTransform.rotation = nextRigRotation * rotation;
        }

        /// <summary>
        /// 手の位置からコントローラーの位置にマッピング
        /// </summary>
        /// <param name="handPosition">手の位置</param>
        /// <param name="handRotation">手の回転</param>
        /// <param name="handToAnchorPosition">手からアンカーの位置</param>
        /// <param name="handToAnchorRotation">手からアンカーの回転</param>
        /// <returns>マッピングの結果</returns>
        private Vector3 MapFromHandToControllerPosition(Vector3 handPosition, Quaternion handRotation, Vector3 handToAnchorPosition, Quaternion handToAnchorRotation)
        {
            return handPosition + (handRotation * Quaternion.Inverse(handToAnchorRotation) * -handToAnchorPosition);
        }

        private Quaternion MapFromHandToControllerRotation(Quaternion handRotation, Quaternion handToAnchorRotation)
        {
            return handRotation * Quaternion.Inverse(handToAnchorRotation);
        }

        private void OnSelfAvatarIkTypeChanged(IKType ikType)
        {
            EventBus.TriggerEvent(new AvatarIkTypeChangeEvent(ikType));
        }

        private void OnSelfAvatarEyeTrackingTypeChanged(EyeTrackingType eyeTrackingType)
        {
            EventBus.TriggerEvent(new AvatarEyeTrackingTypeChangeEvent(eyeTrackingType));
        }

        private void OnSelfAvatarLipSyncTypeChanged(LipSyncType lipSyncType)
        {
            EventBus.TriggerEvent(new AvatarLipSyncTypeChangeEvent(lipSyncType));
        }

        private void OnAvatarPoseStateChanged(AvatarPoseState state)
        {
            // EnterRoomの最中にローカルユーザーの状態が変化した場合、まず状態変化を同期した上で、改めて状態変化を通知する
            EventBus.TriggerEvent(new AvatarPoseStateChangeEvent(state));

            if (waitForJoinedRoomToSyncPoseStateChangeInfo != null)
            {
                VRMeetingAvatarManager.instance.StopCoroutine(waitForJoinedRoomToSyncPoseStateChangeInfo);
            }
            waitForJoinedRoomToSyncPoseStateChangeInfo = WaitForJoinedRoomToSyncPoseStateChangeInfo(state);
            VRMeetingAvatarManager.instance.StartCoroutine(waitForJoinedRoomToSyncPoseStateChangeInfo);
        }

        private IEnumerator WaitForJoinedRoomToSyncPoseStateChangeInfo(AvatarPoseState state)
        {
            // 自分のアバター姿勢をルーム全員に同期した後で
            while (VRMeetingAvatarManager.PlayerAlreadyJoinedRoom == false)
            {
                yield return null;
            }

            // 相手のアバターが自分のアバターを生成した後で
            yield return null;

            // PoseStateの同期を行う
            EventBus.TriggerEvent(new AvatarPoseStateChangeEvent(state));
        }

        /// <summary>
        /// アバターのジェスチャーをデフォルトに設定する。
        /// </summary>
        public void SetDefaultGesture()
        {
            if(isLocal)
            {
                if(VRSystem.instance.LeftControllerManager.GetRenderModelType() == VRControllerRenderModelType.Phone &&
                    VRSystem.instance.LeftControllerManager.isDominantHand)
                {
                    avatarController.SetLeftGesture(GestureType.HOLD_PHONE);
                }
                else
                {
                    avatarController.SetLeftGesture(GestureType.POINT);
                }

                if(VRSystem.instance.RightControllerManager.GetRenderModelType() == VRControllerRenderModelType.Phone &&
                    VRSystem.instance.RightControllerManager.isDominantHand)
                {
                    avatarController.SetRightGesture(GestureType.HOLD_PHONE);
                }
                else
                {
                    avatarController.SetRightGesture(GestureType.POINT);
                }
            }
            else
            {
                avatarController.SetGesture(GestureType.POINT);
            }
        }

        /// <summary>
        /// HideAvatarModel with ModelRoot
        /// </summary>
        public void HideAvatarModel()
        {
            if (avatarObj == null)
            {
                return;
            }

            AvatarBase avatarBase = avatarObj.GetComponent<AvatarBase>();

            if (avatarBase != null)
            {
                avatarBase.ModelRoot.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// ミクロフォン情報を呼び出す
        /// </summary>
        public void RetrieveMicClip()
        {
            avatarVoiceChatController.ReRun();
        }

        /// <summary>
        /// 移植してここに呼ぶTransformを再登録する
        /// </summary>
        /// <param name="replacedPart"></param>
        /// <param name="replacedMethod"></param>
        /// <param name="replaceTransform"></param>
        public void AddReplaceTransformData(AvatarReplacedTransformData.ReplacedPart replacedPart, AvatarReplacedTransformData.ReplacedMethod replacedMethod, Transform replaceTransform)
        {
            if(replacedTransformData != null)
            {
                replacedTransformData.AddReplacedTransform(replacedPart, replacedMethod, replaceTransform);
            }
        }

        /// <summary>
        /// Transformを削除する
        /// </summary>
        /// <param name="replacedPart"></param>
        public void RemoveReplaceTransformData(AvatarReplacedTransformData.ReplacedPart replacedPart)
        {
            if(replacedTransformData != null)
            {
                replacedTransformData.RemoveReplacedTransform(replacedPart);
            }
        }

        /// <summary>
        /// Handshake control when carrying objects
        /// </summary>
        public Transform LeftHandshakeDummyTrans
        {
            get { return handshakeController != null ? handshakeController.LeftHandshakeDummyTrans : null; }
        }

        public Transform RightHandshakeDummyTrans
        {
            get { return handshakeController != null ? handshakeController.RightHandshakeDummyTrans : null; }
        }

        private void SetChairForcedHidden(bool isForcedHidden)
        {
            if(avatarController == null)
            {
                return;
            }

            avatarController.IsChairForcedHidden = isForcedHidden;
        }

        private void SetColliderForceHidden(bool isForcedHidden)
        {
            if(avatarColliderManager == null)
            {
                return;
            }

            // Collider を非表示にする
            bool isShow = !isForcedHidden;

            avatarColliderManager?.SetColliderEnabled(AvatarColliderType.DummyCollider, isShow); // アバター名牌を非表示にする
            avatarColliderManager?.SetColliderEnabled(AvatarColliderType.BodyCollider, isShow); // アバター身体を非表示にする
            avatarColliderManager?.SetColliderEnabled(AvatarColliderType.LeftHandCollider, isShow); // アバター左手を非表示にする
            avatarColliderManager?.SetColliderEnabled(AvatarColliderType.RightHandCollider, isShow); // アバター右手を非表示にする
        }

        /// <summary>
        /// ローカルユーザからみる他のユーザの姿を見せる・見せない
        /// </summary>
        /// <param name="isForcedHidden"></param>
        public void SetAvatarForceHidden(bool isForcedHidden)
        {
            if(isForcedHidden == false && avatarDynamicHandler != null)
            {
                // アバターの表示を強制的表示した後、他のユーザから表示状態を変えられる場合があるので、現在の表示状態に合わせる
                OnDynamicRendererStateChanged(avatarDynamicHandler.CurrentState);
            }
            else
            {
                // アバターの表示を強制的に変更する場合、該当表示をそのまま反映する
                SetChairForcedHidden(isForcedHidden);
                SetColliderForceHidden(isForcedHidden);
            }
        }

        /// <summary>
        /// AvatarDynamicHandlerを初期化する
        /// </summary>
        public void initAvatarDynamicHandler()
        {
            if(avatarDynamicHandler != null)
            {
                avatarDynamicHandler.isAvatarLoading = false;
                avatarDynamicHandler.SetRig(rig);
                avatarDynamicHandler.SetHmd(hmd);
                avatarDynamicHandler.SetOnDynamicRendererChangedListener(OnDynamicRendererStateChanged);
                
                AvatarPoseState poseState = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId).UserAvatarPoseState;
                avatarDynamicHandler.EnableSitPose(poseState == AvatarPoseState.Sitting ||
                                                      poseState == AvatarPoseState.SittingAction);
            }
        }

        /// <summary>
        /// 必要に応じて実行
        /// </summary>
        public void initAvatarColliderManager()
        {
            if(!isLocal) //自身の以外
            {
                avatarColliderManager = new AvatarColliderManager();
                avatarColliderManager.Initialize(this, isLocal);
            }

        }

        /// <summary>
        /// DynamicRendererStateが一緒なら
        /// </summary>
        /// <param name="va"></param>
        /// <returns></returns>
        public bool CompareOther(VRMeetingAvatar va)
        {
            return avatarDynamicHandler != null && va.avatarDynamicHandler != null && avatarDynamicHandler.CompareOther(va.avatarDynamicHandler);
        }

        /// <summary>
        /// 生み出す他ユーザーのAvatar的クローンAvatar
        /// </summary>
        /// <param name="_root"></param>
        /// <param name="_rig"></param>
        /// <param name="_hmd"></param>
        /// <param name="_leftController"></param>
        /// <param name="_rightController"></param>
        /// <returns></returns>
        public VRMeetingAvatar CloneOtherNewAvatar(Transform _root, Transform _rig, Transform _hmd, Transform _leftController, Transform _rightController)
        {
            if(isLocal) //自身規格外
            {
                return null;
            }

            //すでにキャッシュされたアバターのリソースを破棄する
            avatarDynamicHandler.WaitDestroyAvatarResources();
            avatarDynamicHandler.SetAvatarObject(null);
            avatarDynamicHandler.SetFakeShadow(null);

            //アバターを再度クローン
            VRMeetingAvatar newAvatar = new VRMeetingAvatar.Builder(false, userId, _root, _rig, _hmd, _leftController, _rightController, trackers, false, false, avatarObj.transform.position, avatarObj.transform.rotation, isCombineMesh, isCombineShadowMesh, isPushElbowOffsetTowardOut, isForcedBodyCollisionDetection, onAvatarLoadedCallback)
                .SetNewAvatarData(newAvatarData).SetAvatarDynamicHandler(avatarDynamicHandler).Create(false);

            // 新しく作ったアバターに、昔のアバターのNameCard情報を引き渡す
            newAvatar.nameCardController = nameCardController;
            Vector3 nameCardPos = nameCardController.gameObject.transform.position;
            Quaternion nameCardRot = nameCardController.gameObject.transform.rotation;
            nameCardController.gameObject.transform.parent = newAvatar.root;
            nameCardController.gameObject.transform.position = nameCardPos;
            nameCardController.gameObject.transform.rotation = nameCardRot;
            newAvatar.avatarDynamicHandler.SetNameCard(nameCardController);

            return newAvatar;
        }

        /// <summary>
        /// プレイヤー用のロードメニューのenable情報変化する
        /// </summary>
        /// <param name="enabled"></param>
        public void EnableLoadingMenuController(bool enabled)
        {
            Debug.Log("[VRMeetingAvatar::EnableLoadingMenuController] UserID: " + userId + " / " + enabled);
            if(loadingMenuController != null)
            {
                loadingMenuController.gameObject.SetActive(enabled);
            }
        }
        
        private void OnDynamicRendererStateChanged(AvatarDynamicHandler.AvatarDynamicState state)
        {
            Debug.Log("[VRMeetingAvatar::onAvatarDynamicStateChanged] userId="+userId+", state="+state);

            bool isOriginRenderOrSelfRender = state == AvatarDynamicHandler.AvatarDynamicState.Origin ||
                avatarDynamicHandler.IsOriginRender();

            // Collider 根据当前的状态设置开关
            avatarColliderManager?.SetColliderEnabled(AvatarColliderType.DummyCollider, nameCardController != null && !isOriginRenderOrSelfRender
                && (state != AvatarDynamicHandler.AvatarDynamicState.Invisible ||
                    AvatarDynamicUtils.otherAvatarSetting != AvatarDynamicUtils.OtherAvatarSettings.All_Disappeared)); // アバター名牌の開閉
            avatarColliderManager?.SetColliderEnabled(AvatarColliderType.BodyCollider, isOriginRenderOrSelfRender); // アバター身体の開閉
            avatarColliderManager?.SetColliderEnabled(AvatarColliderType.LeftHandCollider, isOriginRenderOrSelfRender); // アバター左手の開閉
            avatarColliderManager?.SetColliderEnabled(AvatarColliderType.RightHandCollider, isOriginRenderOrSelfRender); // アバター右手の開閉

            if(nameCardController != null)
            {
                // 名前カードはアバターがOrigin表示の状態からInvisibleの状態を切り替えた時だけ表示が更新されるが
                // アバター右消滅の設定に従って、最初から名前カードを表示しない
                nameCardController.enabled =
                    state != AvatarDynamicHandler.AvatarDynamicState.Invisible ||
                    AvatarDynamicUtils.otherAvatarSetting != AvatarDynamicUtils.OtherAvatarSettings.All_Disappeared;
            }

            // アバターの表示状態
            if(avatarObj != null)
            {
                if(avatarController.IsAvatarAppeared)
                {
                    // ユーザから見たらInvisibleだと判断しても、ユーザ間から見たらOrigin表示の判断によって、アバターを表示状態にする
                    if(isOriginRenderOrSelfRender && !avatarObj.activeSelf)
                    {
                        avatarObj.SetActive(true);
                        VRAvatarPoseModifier poseModifier = avatarObj.GetComponent<VRAvatarPoseModifier>();
                        if(poseModifier != null)
                        {
                            poseModifier.SetState((AvatarPoseState)poseModifier.GetCurStateId());
                        }
                    }
                    else
                    {
                        avatarObj.SetActive(isOriginRenderOrSelfRender);
                    }
                }
                else
                {
                    // 近距離表示などの種類の変化でInvisibleの表示になってしまうと、fadeで隠蔽されているアバターの可視性が丸見えになってしまう
                    // そのため、アバター出現のfade完了前に、アバターの可視性がInvisibleになると、アバターを強制的に非表示にする
                    avatarDynamicHandler.ForceInvokeCurrentStateChangedListener(1.0f);
                }
            }

            // 椅子表示をCapsuleとアバターの表示状態と同期する
            // あと、SafeZone中にユーザが表示状態を変えて椅子のenabled情報と競合する可能性がある、これも対応する
            SetChairForcedHidden(!isOriginRenderOrSelfRender);
        }

        /// <summary>
        /// 名前を設定する
        /// </summary>
        /// <param name="userName">名前</param>
        public void SetName(string userName)
        {
            if(nameCardController != null)
            {
                nameCardController.SetName(userName);
            }
        }

        public bool PlayEmojiAnimation(int animIdx)
        {
            if(avatarController == null)
            {
                return false;
            }

            return avatarController.PlayEmojiAnimation(animIdx);
        }

        public bool PlayEmojiBlendingAnimation(int animIdx, float blendingValue)
        {
            if(avatarController == null)
            {
                return false;
            }

            return avatarController.PlayEmojiBlendingAnimation(animIdx, blendingValue);
        }

        public bool PlayEmojiIKAnimation(int animIdx, IAvatarIKStateCallback stateCallback)
        {
            if(avatarController == null)
            {
                return false;
            }

            return avatarController.PlayEmojiIKAnimation(animIdx, stateCallback);
        }

        public void StopEmojiAnimation()
        {
            if(avatarController == null)
            {
                return;
            }

            avatarController.StopEmojiAnimation();
        }

        /// <summary>
        /// VRMeetingAvatarの生成呼び出し
        /// </summary>
        public class Builder
        {
            private bool isLocal;
            private string userId;
            private VRAvatarData newAvatarData; // AvatarSDKのアバター
            private long? avatarId; // アバターID
            private int avatarIndex; // 固定アバター
            private Transform root;
            private Transform rig;
            private Transform hmd;
            private Transform leftController;
            private Transform rightController;
            private Dictionary<TrackedBodyPart, Transform> trackers;
            private bool isShowAppearVFX;
            private bool isPlaySpawnSound;
            private Vector3 spawnPosition;
            private Quaternion spawnRotation;
            private bool isCombineMesh;
            private bool isCombineShadowMesh;
            private Action<VRMeetingAvatar> onAvatarLoadedCallback;
            private bool isPushElbowOffsetTowardOut;
            private bool isForcedBodyCollisionDetection;

            private AvatarDynamicHandler avatarDynamicHandler = null;

            public Builder(bool isLocal, string userId, Transform root, Transform rig, Transform hmd, Transform leftController, Transform rightController, Dictionary<TrackedBodyPart, Transform> trackers, bool isShowAppearVFX, bool isPlaySpawnSound, Vector3 spawnPosition, Quaternion spawnRotation, bool isCombineMesh, bool isCombineShadowMesh, bool isPushElbowOffsetTowardOut, bool isForcedBodyCollisionDetection, Action<VRMeetingAvatar> onAvatarLoadedCallback = null)
            {
                this.isLocal = isLocal;
                this.userId = userId;
                this.root = root;
                this.rig = rig;
                this.hmd = hmd;
                this.leftController = leftController;
                this.rightController = rightController;
                this.trackers = trackers;
                this.isShowAppearVFX = isShowAppearVFX;
                this.isPlaySpawnSound = isPlaySpawnSound;
                this.spawnPosition = spawnPosition;
                this.spawnRotation = spawnRotation;
                this.isCombineMesh = isCombineMesh;
                this.isCombineShadowMesh = isCombineShadowMesh;
                this.avatarIndex = -1;
                this.newAvatarData = null;
                this.onAvatarLoadedCallback = onAvatarLoadedCallback;
                this.isPushElbowOffsetTowardOut = isPushElbowOffsetTowardOut;
                this.isForcedBodyCollisionDetection = isForcedBodyCollisionDetection;
            }

            public Builder SetNewAvatarData(VRAvatarData avatarData)
            {
                this.newAvatarData = avatarData;
                return this;
            }

            public Builder SetAvatarDynamicHandler(AvatarDynamicHandler avatarDynamicHandler)
            {
                this.avatarDynamicHandler = avatarDynamicHandler;
                return this;
            }

            public Builder SetAvatarId(long avatarId)
            {
                this.avatarId = avatarId;
                return this;
            }

            public Builder SetAvatarIndex(int avatarIndex)
            {
                this.avatarIndex = avatarIndex;
                return this;
            }

            public VRMeetingAvatar Create(bool isGenerateAvatarImmediately = true)
            {
                return new VRMeetingAvatar(isLocal, userId, newAvatarData, avatarId, avatarIndex, root, rig, hmd, leftController, rightController, trackers, isShowAppearVFX, isPlaySpawnSound, spawnPosition, spawnRotation, isCombineMesh, isCombineShadowMesh, onAvatarLoadedCallback, isGenerateAvatarImmediately, isPushElbowOffsetTowardOut, isForcedBodyCollisionDetection, avatarDynamicHandler);
            }
        }
    }
}
#endif
