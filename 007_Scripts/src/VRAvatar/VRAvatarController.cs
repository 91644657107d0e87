/*
 * Drives one avatar's full VR rig. It is a MonoBehaviour whose Initialize coroutine spends several
 * frames building and wiring its sub-controllers: calibration, IK, bone sync, locomotion, lip
 * sync, eye tracking, pose and state modifiers, mesh culling and facial expression. Meshes stay
 * hidden and the Animator stays disabled during that work, and DelayShowAvatar finally re-enables
 * the renderers and marks the avatar as appeared. After initialization, each Update passes the
 * tracked HMD and controller transforms through InputModifier and LimbsMapping and then ticks
 * every active controller in a fixed order. The nested VRAvatarData class measures the skeleton
 * and computes head-to-HMD and hand-to-controller-anchor offsets, which the rest of the rig reads
 * through this controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ViveSR.anipal.Lip;
using ViveSR.anipal.Eye;
using VRAvatar.AvatarCreator;
using VRAvatar.VRMAvatar;
using RootMotion.FinalIK;
using VRAvatar.State;

namespace VRAvatar
{
    /// <summary>
    /// This class controls the overall behaviors and updates the relevant modules for avatar
    /// </summary>
    public class VRAvatarController : MonoBehaviour
    {
        /// <summary>
        /// Chooses which validation routine CheckValidationOfBlendShapes calls; V1 is handled by
        /// the default branch of that switch.
        /// </summary>
        private enum BlendShapeVersion
        {
            V1 = 0,
            V2 = 1
        }
        /// <summary>
        /// Exposed through EstimateElbows. That setter logs an error and keeps the old value once
        /// initializationState has left NotInitialized, so this flag can only be chosen before
        /// Initialize starts.
        /// </summary>
        [SerializeField]
        private bool estimateElbows = true;
        /// <summary>
        /// Raw tracked transforms. InputModifier and LimbsMapping derive modified, replaced and
        /// mapped transforms from them. The Origin* properties return them directly, and the other
        /// transform properties fall back to them while those helpers do not yet exist.
        /// </summary>
        [SerializeField]
        private Transform hmd;
        [SerializeField]
        private Transform leftController;
        [SerializeField]
        private Transform rightController;
        [SerializeField]
        private Dictionary<TrackedBodyPart, Transform> trackers;

        [SerializeField]
        private Transform leftElbow;
        [SerializeField]
        private Transform rightElbow;

        /// <summary>
        /// Only stored and exposed through MachineLearningAlgorithmPrefab.
        /// </summary>
        [SerializeField]
        private GameObject machineLearningAlgorithmPrefab;

        [SerializeField]
        protected AudioSource audioSource;
        /// <summary>
        /// Read by InitCullingController, DelayShowAvatar (BoneInitializer) and the blend-shape
        /// validation menu. AutoDetectReferences fills it from the child SkinnedMeshRenderer named
        /// "Head".
        /// </summary>
        [SerializeField]
        protected SkinnedMeshRenderer headSkinnedMesh;
        [SerializeField]
        private SkinnedMeshRenderer bodySkinnedMesh;
        /// <summary>
        /// Created inline so the inspector and OnDrawGizmos always have an instance; Initialize
        /// later calls avatarData.Init to bind it to this transform.
        /// </summary>
        [SerializeField]
        protected VRAvatarData avatarData = new VRAvatarData();
        /// <summary>
        /// Extra transforms added to the culling VFX list for a local avatar. When this array is
        /// non-empty, it also suppresses the all-mesh fallback in InitCullingController.
        /// </summary>
        [SerializeField]
        private Transform[] cameraCullingTransforms;
        /// <summary>
        /// Only matters for local avatars. It gates the creation of both the culling controller and
        /// the scene view controller, and it decides whether DelayShowAvatar hands the appear VFX
        /// to culling.
        /// </summary>
        [SerializeField]
        private bool cullSelfAvatarsHead = true;
        /// <summary>
        /// When true, InitCullingController adds the headless mesh list of non-realistic avatars to
        /// the culling VFX list.
        /// </summary>
        [SerializeField]
        private bool generateHeadlessMesh = true;
#region public flag
        /// <summary>
        /// Backed by isInTalkingPose, which SetTalkingPose sets for every pose except
        /// TalkingPose.Idle.
        /// </summary>
        public bool IsInTalkingPose
        {
            get { return isInTalkingPose; }
        }

        /// <summary>
        /// Starts at -1. The ChairIndex setter also asks the pose modifier's chair container to
        /// refresh.
        /// </summary>
        private int chairIndex = -1;
#endregion
        /// <summary>
        /// Default controller types. Initialize reads ikType and locomotionType directly. Lip and
        /// eye types can be rewritten by InitControllerTypes and by the VRM/non-VRM normalization
        /// in InitLipSync and InitEyeTracking.
        /// </summary>
        protected IKType ikType = IKType.VRMachineLearningIK;
        protected LocomotionType locomotionType = LocomotionType.AnimationBlend;
        protected LipSyncType lipSyncType = LipSyncType.None;
        protected EyeTrackingType eyeTrackingType = EyeTrackingType.None;
        protected FacialExpressionType facialType = FacialExpressionType.None;
        /// <summary>
        /// Holds the enum's zero value until the write-only CalibrationType property sets it. It
        /// must be set before Initialize, or before either public CalibrateAvatar call, to choose
        /// the calibration controller.
        /// </summary>
        protected CalibrationType calibrationType;

        protected AvatarBase avatarBase;
        /// <summary>
        /// Cached InputTransformData components, filled lazily on first access by the matching
        /// *InputTransformData properties.
        /// </summary>
        private InputTransformData hmdInputTransformData;
        private InputTransformData leftControllerInputTransformData;
        private InputTransformData rightControllerInputTransformData;

        /// <summary>
        /// Each sub-controller is an added component. When its type changes, the old one is
        /// deinitialized and destroyed and a new one is added. Update ticks them and OnDestroy
        /// deinitializes them.
        /// </summary>
        protected BaseIKController ikController;
        private BaseLocomotionController locomotionController;
        protected BaseLipSyncController lipSyncController;
        protected BaseEyeTrackingController eyeTrackingController;
        private BaseCalibrationController calibrationController;
        private BaseBoneSyncController boneSyncController;

        protected IKExecutionOrder ikExecutionOrder;
        protected VRAvatarIK vrAvatarIK;
        /// <summary>
        /// Added in InitIKComponents with zero weight. EyeFocusPosition and EyeFocusWeight only
        /// touch it while the eye tracking type is a LookAtIK variant.
        /// </summary>
        private LookAtIK lookAtIK;
        /// <summary>
        /// Read only in InitIKComponents. Setting it after Initialize has passed that step has no
        /// effect on which IK components are built.
        /// </summary>
        private bool needVrAvatarIkForFullBodyIk = false;
        private InputModifier inputModifier;
        private LimbsMapping limbsMapping;
        private AvatarMeshCullingController cullingController;
        private VRAvatarSceneViewController sceneViewController;
        private VRAvatarPoseModifier poseModifier;
        private VRAvatarStateModifier stateModifier;
        private VRAvatarPoseDetector poseDetector;
        protected VRAvatarFacialController facialController;
        protected Animator animator;
        /// <summary>
        /// Saved before Initialize switches the Animator to AlwaysAnimate, and restored at the end
        /// of Initialize for remote avatars only.
        /// </summary>
        private AnimatorCullingMode originAnimatorCullingMode;
        private bool isLocal;
        private string userId;
        private HandMode handMode;
        /// <summary>
        /// Buffers a pose state requested before stateModifier exists. Initialize applies it at its
        /// end, but only for remote avatars.
        /// </summary>
        private AvatarPoseState? avatarPoseStateTemp;

        /// <summary>
        /// Multicast delegates; the Start/StopListening* methods add and remove handlers.
        /// </summary>
        private System.Action<IKType> onIkTypeChangedListeners;
        private System.Action<EyeTrackingType> onEyeTrackingTypeChangedListeners;
        private System.Action<LipSyncType> onLipSyncTypeChangedListeners;
        private System.Action<AvatarPoseState> onAvatarPoseStateChangedListeners;

        public IKType IKType
        {
            get { return ikType; }
            set
            {
                // Listeners hear only real changes, and they are called before the field is
                // assigned, so a listener reading IKType still sees the old value.
                if (ikType != value)
                {
                    onIkTypeChangedListeners?.Invoke(value);
                }

                // The controller is rebuilt even when the value is unchanged. Before
                // initialization with no controller yet, only the field is stored and Initialize
                // later creates the controller from it.
                if (ikController != null || initializationState == InitializationState.Initialized)
                {
                    InitIK(value);
                }
                ikType = value;
            }
        }

        public LocomotionType LocomotionType
        {
            get { return locomotionType; }
            set
            {
                // Unlike the other type setters, this one calls InitLocomotion at once, even
                // before initialization.
                InitLocomotion(value);
                locomotionType = value;
            }
        }

        public LipSyncType LipSyncType
        {
            get { return lipSyncType; }
            set
            {
                if (lipSyncType != value)
                {
                    // Notifies only on change and before the field is updated, as with IKType.
                    onLipSyncTypeChangedListeners?.Invoke(value);
                }

                // Before Initialized, the type is only stored; Initialize runs InitControllerTypes
                // and then InitLipSync with it.
                if (initializationState == InitializationState.Initialized)
                {
                    InitLipSync(value);
                }
                lipSyncType = value;
            }
        }

        public EyeTrackingType EyeTrackingType
        {
            get { return eyeTrackingType; }
            set
            {
                if (eyeTrackingType != value)
                {
                    // Same pattern as LipSyncType: notify on change, and rebuild only once
                    // initialized.
                    onEyeTrackingTypeChangedListeners?.Invoke(value);
                }

                if (initializationState == InitializationState.Initialized)
                {
                    InitEyeTracking(value);
                }
                eyeTrackingType = value;
            }
        }

        public FacialExpressionType FacialExpressionType
        {
            get { return facialType; }
            // Read once, in DelayShowAvatar, to pick the facial controller. A change made after
            // that coroutine has run does not create another facial controller.
            set { facialType = value; }
        }

        /// <summary>
        /// Moves NotInitialized → Initializing at the start of Initialize, then → Initialized
        /// before DelayShowAvatar finishes. Start, Update and several setters branch on it.
        /// </summary>
        protected InitializationState initializationState = InitializationState.NotInitialized;

        /// <summary>
        /// Set true at the very end of DelayShowAvatar. RenderAllMesh and RestoreCulling do nothing
        /// until then.
        /// </summary>
        private bool isAvatarAppeared;
        private bool isControlWayWASD;
        private bool isForceToIdle;
        private bool isForceLeftHandToIdle;
        private bool isForceRightHandToIdle;
        private bool isEnableInputTimestampDetection;
        private bool isForcedBodyCollisionDetection;
        private bool isPushElbowOffsetTowardOut;
        private AvatarPoseMode poseMode;
        /// <summary>
        /// Cached so a value set before the culling controller exists is handed to it when
        /// InitCullingController creates it.
        /// </summary>
        private bool isForceCullingAllMeshes;
        private bool isChairForcedHidden;

        /// <summary>
        /// Write-only. It is consumed by CalibrateAvatar and Initialize.
        /// </summary>
        public CalibrationType CalibrationType { set { calibrationType = value; } }

        public IKExecutionOrder IkComponentExecutionOrder
        {
            get
            {
                return ikExecutionOrder;
            }
        }

        public VRAvatarIK VrAvatarIK
        {
            get
            {
                return vrAvatarIK;
            }
        }

        /// <summary>
        /// Write-only switch for InitIKComponents: it builds VRAvatarIK even under
        /// HardwareTrackerIK.
        /// </summary>
        public bool NeedVrAvatarIkForFullBodyIk
        {
            set
            {
                needVrAvatarIkForFullBodyIk = value;
            }
        }

        public LookAtIK VrLookAtIK
        {
            get
            {
                return lookAtIK;
            }
        }

        public Animator Animator
        {
            get
            {
                return animator;
            }
        }

        public AvatarBase AvatarBase
        {
            get
            {
                return avatarBase;
            }
        }

        public VRAvatarData AvatarData
        {
            get
            {
                return avatarData;
            }
        }

        public GameObject MachineLearningAlgorithmPrefab
        {
            get
            {
                return machineLearningAlgorithmPrefab;
            }
            set
            {
                machineLearningAlgorithmPrefab = value;
            }
        }

        public AudioSource LipSyncAudioSource {
            get
            {
                return audioSource;
            }
            set
            {
                audioSource = value;
            }
        }
        public SkinnedMeshRenderer HeadSkinnedMesh {
            get
            {
                return headSkinnedMesh;
            }
            set
            {
                headSkinnedMesh = value;
            }
        }
        public SkinnedMeshRenderer BodySkinnedMesh {
            get
            {
                return bodySkinnedMesh;
            }
            set
            {
                bodySkinnedMesh = value;
            }
        }

        public BaseLocomotionController LocomotionController
        {
            get
            {
                return locomotionController;
            }
        }

        /// <summary>
        /// Returns the LimbsMapping head once Initialize has created it (every IK type except
        /// HardwareTrackerIK), and the raw HMD otherwise.
        /// </summary>
        public Transform Head
        {
            get
            {
                if (limbsMapping != null)
                {
                    return limbsMapping.MappedHead;
                }
                else
                {
                    return OriginHmd;
                }
            }
        }

        public Transform LeftHand
        {
            get
            {
                if (limbsMapping != null)
                {
                    return limbsMapping.MappedLeftHand;
                }
                else
                {
                    return OriginLeftController;
                }
                
            }
        }

        public Transform RightHand
        {
            get
            {
                if (limbsMapping != null)
                {
                    return limbsMapping.MappedRightHand;
                }
                else
                {
                    return OriginRightController;
                }
            }
        }

        public InputModifier InputModifier
        {
            get
            {
                return inputModifier;
            }
        }

        /// <summary>
        /// Returns the transform the rig should follow. The replacement transform wins while
        /// IsReplaceInput is set; otherwise the modified transform is used, and the raw HMD is used
        /// before InputModifier exists.
        /// </summary>
        public Transform FinalHmd
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginHmd;
                }

                return !inputModifier.ReplacedHmd.IsReplaceInput ? inputModifier.ModifiedHmd : inputModifier.ReplacedHmd.ReplacedTransform;
            }
        }

        public Transform FinalLeftController
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginLeftController;
                }

                return !inputModifier.ReplacedLeftController.IsReplaceInput ? inputModifier.ModifiedLeftController : inputModifier.ReplacedLeftController.ReplacedTransform;
            }
        }

        public Transform FinalRightController
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginRightController;
                }

                return !inputModifier.ReplacedRightController.IsReplaceInput ? inputModifier.ModifiedRightController : inputModifier.ReplacedRightController.ReplacedTransform;
            }
        }

        public Transform OriginHmd
        {
            get
            {
                return hmd;
            }
            set
            {
                hmd = value;
            }
        }

        public Transform OriginLeftController
        {
            get
            {
                return leftController;
            }
            set
            {
                leftController = value;
            }
        }

        public Transform OriginRightController
        {
            get
            {
                return rightController;
            }
            set
            {
                rightController = value;
            }
        }

        public Dictionary<TrackedBodyPart, Transform> OriginTrackers
        {
            get
            {
                return trackers;
            }
            set
            {
                trackers = value;
            }
        }

        /// <summary>
        /// Returns InputModifier's adjusted transform, without considering replacement, and falls
        /// back to the raw transform when there is no modifier.
        /// </summary>
        public Transform ModifiedHmd
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginHmd;
                }
                return inputModifier.ModifiedHmd;
            }
        }

        public Transform ModifiedLeftController
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginLeftController;
                }
                return inputModifier.ModifiedLeftController;
            }
        }

        public Transform ModifiedRightController
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginRightController;
                }
                return inputModifier.ModifiedRightController;
            }
        }

        /// <summary>
        /// Returns ReplacedTransform whether or not IsReplaceInput is set; only the Final*
        /// properties check that flag.
        /// </summary>
        public Transform ReplacedHmd
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginHmd;
                }
                return inputModifier.ReplacedHmd.ReplacedTransform;
            }
        }

        public Transform ReplacedLeftController
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginLeftController;
                }
                return inputModifier.ReplacedLeftController.ReplacedTransform;
            }
        }

        public Transform ReplacedRightController
        {
            get
            {
                if (inputModifier == null)
                {
                    return OriginRightController;
                }
                return inputModifier.ReplacedRightController.ReplacedTransform;
            }
        }

        /// <summary>
        /// The first access finds or adds the component on the HMD and caches it. The result is
        /// null while hmd is unassigned.
        /// </summary>
        public InputTransformData HmdInputTransformData
        {
            get
            {
                LazyLoadInputTransformData(ref hmdInputTransformData, hmd);
                return hmdInputTransformData;
            }
        }

        public InputTransformData LeftControllerInputTransformData
        {
            get
            {
                LazyLoadInputTransformData(ref leftControllerInputTransformData, leftController);
                return leftControllerInputTransformData;
            }
        }

        public InputTransformData RightControllerInputTransformData
        {
            get
            {
                LazyLoadInputTransformData(ref rightControllerInputTransformData, rightController);
                return rightControllerInputTransformData;
            }
        }

        public Transform[] CameraCullingTransforms {
            set
            {
                cameraCullingTransforms = value;
            }
        }

        public bool ShouldLockHeadTilt { get; set; }

        /// <summary>
        /// Can only be changed before initialization starts; later attempts are logged and ignored.
        /// </summary>
        public bool EstimateElbows
        {
            get
            {
                return estimateElbows;
            }
            set
            {
                if (initializationState != InitializationState.NotInitialized)
                {
                    Debug.LogError("[VRAvatarController] You can only set EstimateElbows flag before initialization.");
                    return;
                }

                estimateElbows = value;
            }
        }

        public Transform LeftElbow
        {
            get
            {
                return leftElbow;
            }
            set
            {
                leftElbow = value;
            }
        }

        public Transform RightElbow
        {
            get
            {
                return rightElbow;
            }
            set
            {
                rightElbow = value;
            }
        }

        public LimbsMapping LimbsMapping
        {
            get
            {
                return limbsMapping;
            }
        }

        public bool IsLocal
        {
            get
            {
                return isLocal;
            }
            set
            {
                isLocal = value;
            }
        }

        public string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }

        public HandMode HandMode
        {
            get
            {
                return handMode;
            }
            set
            {
                handMode = value;
            }
        }

        public Color ClothColor { get; set; }

        /// <summary>
        /// Reads the current state id from the pose modifier as an AvatarPoseState. Without a pose
        /// modifier (HardwareTrackerIK, or before Initialize adds one), it reports FreeState.
        /// </summary>
        public AvatarPoseState AvatarPoseState {
            get {
                if (poseModifier == null)
                {
                    return AvatarPoseState.FreeState;
                }
                else
                {
                    return (AvatarPoseState)poseModifier.GetCurStateId();
                }
            }
            set
            {
                // Once stateModifier exists, the request goes straight to it and any buffered
                // value is dropped. Before that, the value waits in avatarPoseStateTemp.
                if (stateModifier != null)
                {
                    stateModifier.StateToChange = value;
                    avatarPoseStateTemp = null;
                }
                else
                {
                    avatarPoseStateTemp = value;
                }
            }
        }

        public bool IsControlWayWASD
        {
            get
            {
                return isControlWayWASD;
            }

            set
            {
                isControlWayWASD = value;
            }
        }

        public bool IsForceToIdle { 
            get
            {
                return isForceToIdle;
            }
            set
            {
                isForceToIdle = value;
            }
        }

        public bool IsForceLeftHandToIdle
        {
            get
            {
                return isForceLeftHandToIdle;
            }
            set
            {
                isForceLeftHandToIdle = value;
            }
        }

        public bool IsForceRightHandToIdle
        {
            get
            {
                return isForceRightHandToIdle;
            }
            set
            {
                isForceRightHandToIdle = value;
            }
        }

        public bool IsEnableInputTimestampDetection
        {
            get
            {
                return isEnableInputTimestampDetection;
            }
            set
            {
                isEnableInputTimestampDetection = value;
            }
        }

        public bool IsForcedBodyCollisionDetection
        {
            get
            {
                return isForcedBodyCollisionDetection;
            }
            set
            {
                isForcedBodyCollisionDetection = value;
            }
        }

        public bool IsPushElbowOffsetTowardOut
        {
            get
            {
                return isPushElbowOffsetTowardOut;
            }
            set
            {
                isPushElbowOffsetTowardOut = value;
            }
        }

        public AvatarPoseMode PoseMode
        {
            get
            {
                return poseMode;
            }
            set
            {
                poseMode = value;
            }
        }

        public int ChairIndex
        {
            get
            {
                return chairIndex;
            }
            set
            {
                chairIndex = value;
                // The new index is stored before the chair container refreshes, so UpdateChair
                // sees the new value.
                if (poseModifier != null)
                {
                    poseModifier.ChairContainer.UpdateChair();
                }
            }
        }

        public bool IsAvatarAppeared
        {
            get
            {
                return isAvatarAppeared;
            }
        }

        public bool IsCullSelfAvatarsHead
        {
            get
            {
                return cullSelfAvatarsHead;
            }
            set
            {
                cullSelfAvatarsHead = value;
            }
        }

        public bool IsGenerateHeadlessMesh
        {
            get
            {
                return generateHeadlessMesh;
            }
            set
            {
                generateHeadlessMesh = value;
            }
        }

        /// <summary>
        /// Returns the live culling controller's flag when there is one, else the cached value. The
        /// setter writes both, so the value survives until the controller is built.
        /// </summary>
        public bool IsForceCullingAllMeshes
        {
            get
            {
                if (cullingController != null)
                {
                    return cullingController.IsForceCullingAllMeshes;
                }

                return isForceCullingAllMeshes;
            }
            set
            {
                isForceCullingAllMeshes = value;
                if (cullingController != null)
                {
                    cullingController.IsForceCullingAllMeshes = isForceCullingAllMeshes;
                }
            }
        }

        /// <summary>
        /// Only SRanipalEyeTrackingV2Controller carries a gaze direction. Any other eye tracking
        /// type reads Vector3.forward, and writes are ignored.
        /// </summary>
        public Vector3 LeftEyeGazeDirection
        {
            get
            {
                SRanipalEyeTrackingV2Controller sRanipalEyeTrackingV2Controller = eyeTrackingController as SRanipalEyeTrackingV2Controller;
                if (sRanipalEyeTrackingV2Controller != null)
                {
                    return sRanipalEyeTrackingV2Controller.GazeDirection;
                }

                return Vector3.forward;
            }
            set
            {
                SRanipalEyeTrackingV2Controller sRanipalEyeTrackingV2Controller = eyeTrackingController as SRanipalEyeTrackingV2Controller;
                if (sRanipalEyeTrackingV2Controller != null)
                {
                    sRanipalEyeTrackingV2Controller.GazeDirection = value;
                }
            }
        }

        /// <summary>
        /// Both eyes share one gaze direction, so this property simply forwards to
        /// LeftEyeGazeDirection.
        /// </summary>
        public Vector3 RightEyeGazeDirection
        {
            get
            {
                return LeftEyeGazeDirection;
            }
            set
            {
                LeftEyeGazeDirection = value;
            }
        }

        /// <summary>
        /// Tries the SRanipal controller first, then the facial-tracking one. It returns null, and
        /// ignores writes, for any other eye tracking controller or when there is none.
        /// </summary>
        public Dictionary<EyeShape_v2, float> EyeWeightings
        {
            get
            {
                SRanipalEyeTrackingV2Controller sRanipalEyeTrackingV2Controller = eyeTrackingController as SRanipalEyeTrackingV2Controller;
                if (sRanipalEyeTrackingV2Controller != null)
                {
                    return sRanipalEyeTrackingV2Controller.EyeWeightings;
                }

                FacialTrackingEyeTrackingController facialTrackingEyeTrackingController = eyeTrackingController as FacialTrackingEyeTrackingController;
                if (facialTrackingEyeTrackingController != null)
                {
                    return facialTrackingEyeTrackingController.EyeWeightings;
                }

                return null;
            }
            set
            {
                SRanipalEyeTrackingV2Controller sRanipalEyeTrackingV2Controller = eyeTrackingController as SRanipalEyeTrackingV2Controller;
                if (sRanipalEyeTrackingV2Controller != null)
                {
                    sRanipalEyeTrackingV2Controller.EyeWeightings = value;
                    return;
                }

                FacialTrackingEyeTrackingController facialTrackingEyeTrackingController = eyeTrackingController as FacialTrackingEyeTrackingController;
                if (facialTrackingEyeTrackingController != null)
                {
                    facialTrackingEyeTrackingController.EyeWeightings = value;
                }
            }
        }

        /// <summary>
        /// Lip weights resolve the same way as EyeWeightings: SRanipal first, then facial tracking,
        /// otherwise null on read and a no-op on write.
        /// </summary>
        public Dictionary<LipShape_v2, float> LipWeightings
        {
            get
            {
                SRanipalLipSyncV2Controller sRanipalLipSyncV2Controller = lipSyncController as SRanipalLipSyncV2Controller;
                if (sRanipalLipSyncV2Controller != null)
                {
                    return sRanipalLipSyncV2Controller.LipWeightings;
                }

                FacialTrackingLipSyncController facialTrackingLipSyncController = lipSyncController as FacialTrackingLipSyncController;
                if (facialTrackingLipSyncController != null)
                {
                    return facialTrackingLipSyncController.LipWeightings;
                }

                return null;
            }
            set
            {
                SRanipalLipSyncV2Controller sRanipalLipSyncV2Controller = lipSyncController as SRanipalLipSyncV2Controller;
                if (sRanipalLipSyncV2Controller != null)
                {
                    sRanipalLipSyncV2Controller.LipWeightings = value;
                    return;
                }
                
                FacialTrackingLipSyncController facialTrackingLipSyncController = lipSyncController as FacialTrackingLipSyncController;
                if (facialTrackingLipSyncController != null)
                {
                    facialTrackingLipSyncController.LipWeightings = value;
                }
            }
        }

        /// <summary>
        /// Only the facial-tracking eye controller stores a head local rotation; for any other
        /// controller, reads give identity and writes are dropped.
        /// </summary>
        public Quaternion HeadLocalRotation
        {
            get
            {
                FacialTrackingEyeTrackingController facialTrackingEyeTrackingController = eyeTrackingController as FacialTrackingEyeTrackingController;
                if (facialTrackingEyeTrackingController != null)
                {
                    return facialTrackingEyeTrackingController.HeadLocalRotation;
                }

                return Quaternion.identity;
            }
            set
            {
                FacialTrackingEyeTrackingController facialTrackingEyeTrackingController = eyeTrackingController as FacialTrackingEyeTrackingController;
                if (facialTrackingEyeTrackingController != null)
                {
                    facialTrackingEyeTrackingController.HeadLocalRotation = value;
                }
            }
        }

        /// <summary>
        /// Only meaningful for LookAtIK eye tracking, where it reads or moves the LookAtIK solver
        /// target. Otherwise reads return Vector3.zero and writes are ignored.
        /// </summary>
        public Vector3 EyeFocusPosition
        {
            get
            {
                if (eyeTrackingType == EyeTrackingType.LookAtIK || eyeTrackingType == EyeTrackingType.LookAtIKForVRM)
                {
                    return lookAtIK.solver.IKPosition;
                }
                return Vector3.zero;
            }
            set
            {
                if (eyeTrackingType == EyeTrackingType.LookAtIK || eyeTrackingType == EyeTrackingType.LookAtIKForVRM)
                {
                    lookAtIK.solver.IKPosition = value;
                }
            }
        }

        /// <summary>
        /// Solver weight for LookAtIK eye tracking. InitIKComponents starts it at 0, so the eyes do
        /// not aim until something raises it; other eye types read 0.
        /// </summary>
        public float EyeFocusWeight
        {
            get
            {
                if (eyeTrackingType == EyeTrackingType.LookAtIK || eyeTrackingType == EyeTrackingType.LookAtIKForVRM)
                {
                    return lookAtIK.solver.IKPositionWeight;
                }
                return 0.0f;
            }
            set
            {
                if (eyeTrackingType == EyeTrackingType.LookAtIK || eyeTrackingType == EyeTrackingType.LookAtIKForVRM)
                {
                    lookAtIK.solver.IKPositionWeight = value;
                }
            }
        }

        /// <summary>
        /// Only has an effect under HardwareTrackerIK, because InitBoneSync creates
        /// boneSyncController for no other type. Otherwise reads return null and writes are
        /// dropped.
        /// </summary>
        public BoneTransformData[] BoneTransformDatas
        {
            get
            {
                if (boneSyncController != null)
                {
                    return boneSyncController.GetBoneTransforms();
                }
                return null;
            }
            set
            {
                if (boneSyncController != null)
                {
                    boneSyncController.ApplyBoneTransforms(value);
                }
            }
        }

        /// <summary>
        /// Returns early if a component is already cached or there is no transform. Otherwise it
        /// reuses an existing InputTransformData on that object before adding a new one, so
        /// repeated calls never stack components.
        /// </summary>
        private void LazyLoadInputTransformData(ref InputTransformData inputTransformData, Transform inputTransform)
        {
            if (inputTransformData != null || inputTransform == null)
            {
                return;
            }

            inputTransformData = inputTransform.GetComponent<InputTransformData>();
            if (inputTransformData == null)
            {
                inputTransformData = inputTransform.gameObject.AddComponent<InputTransformData>();
            }
        }

        /// <summary>
        /// Picks lip and eye tracking backends just before Initialize creates them, and overrides
        /// the serialized types for local avatars when a face-tracking source is available.
        /// </summary>
        private void InitControllerTypes()
        {
            // MediaPipe facial tracking takes priority over SRanipal for the local avatar and
            // replaces both types outright.
            if (isLocal && isDeepFacialTrackingActive)
            {
                lipSyncType = LipSyncType.FacialTrackingMediaPipe;
                eyeTrackingType = EyeTrackingType.FacialTrackingMediaPipe;
            }
            else
            {
                // SRanipal is chosen only for the local avatar, with self-facial and auto-enable
                // both on, and each part only when its framework reports WORKING.
                if (isLocal && VRAvatarManager.instance.IsEnableSelfAvatarFacial && VRAvatarManager.instance.IsAutoEnableSRanipal)
                {
                    if (VRAvatarManager.instance.IsEnableSRanipalFacialTracking && SRanipal_Lip_Framework.Status == SRanipal_Lip_Framework.FrameworkStatus.WORKING)
                    {
                        // Keeps the VRM flavour. For example, SalsaLipSyncForVRM becomes
                        // SRanipalForVRM, while any other current lip type becomes plain SRanipal;
                        // eye tracking maps LookAtIKForVRM the same way.
                        if (lipSyncType == LipSyncType.SalsaLipSyncForVRM)
                        {
                            lipSyncType = LipSyncType.SRanipalForVRM;
                        }
                        else
                        {
                            lipSyncType = LipSyncType.SRanipal;
                        }
                    }

                    if (VRAvatarManager.instance.IsEnableSRanipalEyeTracking && SRanipal_Eye_Framework.Status == SRanipal_Eye_Framework.FrameworkStatus.WORKING)
                    {
                        if (eyeTrackingType == EyeTrackingType.LookAtIKForVRM)
                        {
                            eyeTrackingType = EyeTrackingType.SRanipalForVRM;
                        }
                        else
                        {
                            eyeTrackingType = EyeTrackingType.SRanipal;
                        }
                    }
                }
            }

            if (isLocal)
            {
                Debug.Log("[VRAvatarController::InitControllerTypes] IsEnableSelfAvatarFacial: " + VRAvatarManager.instance.IsEnableSelfAvatarFacial + ", IsAutoEnableSRanipal: " + VRAvatarManager.instance.IsAutoEnableSRanipal + ", IsEnableSRanipalFacialTracking: " + VRAvatarManager.instance.IsEnableSRanipalFacialTracking + ", SRanipal_Lip_Framework.Status: " + SRanipal_Lip_Framework.Status + ", IsEnableSRanipalEyeTracking: " + VRAvatarManager.instance.IsEnableSRanipalEyeTracking + ", SRanipal_Eye_Framework.Status: " + SRanipal_Eye_Framework.Status + ", LipSyncType: " + lipSyncType + ", EyeTrackingType: " + eyeTrackingType);
            }
        }

        /// <summary>
        /// Forwards to the pose modifier's arm constraint switch; it does nothing apart from
        /// logging when there is no pose modifier.
        /// </summary>
        public void EnableOrDisableBodyTriggerConstraintDetection(bool enable)
        {
            Debug.Log("[VRAvatarController::EnableOrDisableBodyTriggerConstraintDetection] Enable: " + enable);
            if (poseModifier != null)
            {
                poseModifier.EnableOrDisableArmConstraint(enable);
            }
        }

        public void CalibrateAvatar(float targetHmdHeight)
        {
            Debug.Log("[VRAvatarController::CalibrateAvatar] Calibration type: " + calibrationType + " targetHmdHeight: " + targetHmdHeight);
            // Passes -1 as the arm length to the private overload.
            CalibrateAvatar(calibrationType, targetHmdHeight, -1);
        }

        /// <summary>
        /// Converts a head-top height into an HMD height with a per-skeleton offset, calibrates,
        /// and can reload the animator controller afterwards.
        /// </summary>
        public void CalibrateAvatar(float targetHeadTopHeight, bool applyHeightByLoadingAnimation)
        {
            Debug.Log("[VRAvatarController::CalibrateAvatar] Calibration type: " + calibrationType + " targetHeadTopHeight: " + targetHeadTopHeight);
            //-----use head top's height as calibration base-----
            float targetHmdHeight = targetHeadTopHeight;
            // Male subtracts 0.15 and VRM uses the height as given. Female subtracts 0.14 below
            // 1.7 and 0.13 from 1.7 up. For example, a female head top at 1.80 gives an HMD target
            // of 1.67. Any other skeleton type keeps the head-top height.
            switch (avatarData.AvatarSkeletonType)
            {
                case SkeletonType.Male:
                    targetHmdHeight = targetHeadTopHeight - 0.15f;
                    break;
                case SkeletonType.Female:
                    if (targetHeadTopHeight > 1.5f && targetHeadTopHeight < 1.7f)
                    {
                        targetHmdHeight = targetHeadTopHeight - 0.14f;
                    }
                    else if(targetHeadTopHeight <= 1.5f)
                    {
                        targetHmdHeight = targetHeadTopHeight - 0.14f;
                    }
                    else
                    {
                        targetHmdHeight = targetHeadTopHeight - 0.13f;
                    }
                    break;
                case SkeletonType.Vrm:
                    targetHmdHeight = targetHeadTopHeight;
                    break;
            }
            CalibrateAvatar(calibrationType, targetHmdHeight, -1);

            // Only skeleton-adjusting calibration reloads the animator controller. The Animator is
            // fetched lazily in case Initialize has not run yet, and the controller is loaded with
            // HandMode.Both rather than the current handMode.
            if ((calibrationType == CalibrationType.AvatarSkeletonAdjustment) & applyHeightByLoadingAnimation)
            {
                if (animator == null)
                {
                    animator = GetComponent<Animator>();
                }
                AvatarAnimationUtils.LoadAnimatorControllerIntoAnimator(animator, avatarData.AvatarSkeletonType, HandMode.Both);
            }
        }

        /// <summary>
        /// Creates a new calibration controller on every call, gives it this controller, and
        /// calibrates right away. None just clears the reference, and any other value leaves it as
        /// it was.
        /// </summary>
        private void CalibrateAvatar(CalibrationType type, float targetHeight, float targetArmLength)
        {
            switch (type)
            {
                case CalibrationType.AvatarSkeletonAdjustment:
                    calibrationController = new BoneAdjustedCalibrationController();
                    calibrationController.AvatarController = this;
                    calibrationController.Calibrate(targetHeight, targetArmLength);
                    break;
                case CalibrationType.UniformScale:
                    calibrationController = new UniformScaleCalibrationController();
                    calibrationController.AvatarController = this;
                    calibrationController.Calibrate(targetHeight, targetArmLength);
                    break;
                case CalibrationType.None:
                    calibrationController = null;
                    break;
            }
        }

        /// <summary>
        /// Removes any existing IK controller, then adds the component for the requested type and
        /// initializes it.
        /// </summary>
        private void InitIK(IKType type)
        {
            if (ikController != null)
            {
                // Deinitialize runs before Destroy. Unity's Destroy takes effect at the end of the
                // frame, so the old and new components briefly coexist on this GameObject.
                ikController.Deinitialize();
                Destroy(ikController);
            }

            switch (type)
            {
                // Each case sets the AvatarController back-reference before calling Initialize on
                // the new component.
                case IKType.VRIK:
                    ikController = gameObject.AddComponent<VRIKController>();
                    ikController.AvatarController = this;
                    ikController.Initialize();
                    break;
                case IKType.VRMachineLearningIK:
                    ikController = gameObject.AddComponent<VRIKMachineLearningController>();
                    ikController.AvatarController = this;
                    ikController.Initialize();
                    break;
                case IKType.VRAvatarIK:
                    ikController = gameObject.AddComponent<VRAvatarIKController>();
                    ikController.AvatarController = this;
                    ikController.Initialize();
                    break;
                case IKType.HardwareTrackerIK:
                    ikController = gameObject.AddComponent<WaveXRHumanoidTrackingIKController>();
                    ikController.AvatarController = this;
                    ikController.Initialize();
                    break;
                // None only clears the reference; the old component was already removed above.
                case IKType.None:
                    ikController = null;
                    break;
            }
        }

        /// <summary>
        /// Only HardwareTrackerIK gets a full-body bone sync component; any other type leaves
        /// boneSyncController null, which disables BoneTransformDatas.
        /// </summary>
        private void InitBoneSync(IKType type)
        {
            switch (type)
            {
                case IKType.HardwareTrackerIK:
                    boneSyncController = gameObject.AddComponent<FullBodyBoneSyncController>();
                    boneSyncController.AvatarController = this;
                    boneSyncController.Initialize();
                    break;
                default:
                    boneSyncController = null;
                    break;
            }
        }

        /// <summary>
        /// Mirrors InitIK for locomotion: the old component is deinitialized and destroyed before
        /// the new one is added.
        /// </summary>
        private void InitLocomotion(LocomotionType type)
        {
            if (locomotionController != null)
            {
                locomotionController.Deinitialize();
                Destroy(locomotionController);
            }

            switch (type)
            {
                case LocomotionType.VRAvatarIK:
                    locomotionController = gameObject.AddComponent<VRAvatarIKLocomotionController>();
                    locomotionController.AvatarController = this;
                    locomotionController.Initialize();
                    break;
                case LocomotionType.AnimationBlend:
                    locomotionController = gameObject.AddComponent<AnimBlendLocomotionController>();
                    locomotionController.AvatarController = this;
                    locomotionController.Initialize();
                    break;
                // HardwareTrackerIK gets a NoneLocomotionController component rather than null, so
                // Update and AddPlatformMotion still have a controller to call.
                case LocomotionType.HardwareTrackerIK:
                    locomotionController = gameObject.AddComponent<NoneLocomotionController>();
                    locomotionController.AvatarController = this;
                    locomotionController.Initialize();
                    break;
                case LocomotionType.None:
                    locomotionController = null;
                    break;
            }
        }

        /// <summary>
        /// Replaces the lip sync component. For each backend, the variant is chosen by the skeleton
        /// type, and lipSyncType is rewritten to match the component actually created.
        /// </summary>
        protected void InitLipSync(LipSyncType type)
        {
            if (lipSyncController != null)
            {
                lipSyncController.Deinitialize();
                Destroy(lipSyncController);
            }

            switch (type)
            {
                // On a VRM skeleton, both SalsaLipSync and SalsaLipSyncV2 become
                // SalsaLipSyncForVRM with the VRM component. Otherwise the matching non-VRM
                // component is used.
                case LipSyncType.SalsaLipSync:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        lipSyncType = LipSyncType.SalsaLipSyncForVRM;
                        lipSyncController = gameObject.AddComponent<SalsaLipSyncV2ForVRMController>();
                    }
                    else
                    {
                        lipSyncController = gameObject.AddComponent<SalsaLipSyncController>();
                    }
                    lipSyncController.AvatarController = this;
                    lipSyncController.Initialize();
                    break;
                case LipSyncType.SalsaLipSyncV2:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        lipSyncType = LipSyncType.SalsaLipSyncForVRM;
                        lipSyncController = gameObject.AddComponent<SalsaLipSyncV2ForVRMController>();
                    }
                    else
                    {
                        lipSyncController = gameObject.AddComponent<SalsaLipSyncV2Controller>();
                    }
                    lipSyncController.AvatarController = this;

                    lipSyncController.Initialize();
                    break;
                // SRanipal variants receive the availability and device-data callbacks at
                // creation. Those public callback fields must therefore be set before this runs,
                // or the controller keeps whatever values they held.
                case LipSyncType.SRanipal:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        lipSyncType = LipSyncType.SRanipalForVRM;
                        lipSyncController = gameObject.AddComponent<SRanipalLipSyncV2ForVRMController>();
                        lipSyncController.AvatarController = this;
                        (lipSyncController as SRanipalLipSyncV2ForVRMController).IsLipTrackingAvailableCallback = isLipTrackingAvailableCallback;
                        (lipSyncController as SRanipalLipSyncV2ForVRMController).GetDataFromDeviceCallback = getLipDataFromDeviceCallback;
                    }
                    else
                    {
                        lipSyncController = gameObject.AddComponent<SRanipalLipSyncV2Controller>();
                        lipSyncController.AvatarController = this;
                        (lipSyncController as SRanipalLipSyncV2Controller).IsLipTrackingAvailableCallback = isLipTrackingAvailableCallback;
                        (lipSyncController as SRanipalLipSyncV2Controller).GetDataFromDeviceCallback = getLipDataFromDeviceCallback;
                    }
                    lipSyncController.Initialize();
                    break;
                // The ForVRM request falls back to the plain variant, and rewrites the type, when
                // the skeleton is not VRM.
                case LipSyncType.SalsaLipSyncForVRM:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        lipSyncController = gameObject.AddComponent<SalsaLipSyncV2ForVRMController>();
                    }
                    else
                    {
                        lipSyncType = LipSyncType.SalsaLipSyncV2;
                        lipSyncController = gameObject.AddComponent<SalsaLipSyncV2Controller>();
                    }
                    lipSyncController.AvatarController = this;
                    lipSyncController.Initialize();
                    break;
                case LipSyncType.SRanipalForVRM:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        lipSyncController = gameObject.AddComponent<SRanipalLipSyncV2ForVRMController>();
                        lipSyncController.AvatarController = this;
                        (lipSyncController as SRanipalLipSyncV2ForVRMController).IsLipTrackingAvailableCallback = isLipTrackingAvailableCallback;
                        (lipSyncController as SRanipalLipSyncV2ForVRMController).GetDataFromDeviceCallback = getLipDataFromDeviceCallback;
                    }
                    else
                    {
                        lipSyncType = LipSyncType.SRanipal;
                        lipSyncController = gameObject.AddComponent<SRanipalLipSyncV2Controller>();
                        lipSyncController.AvatarController = this;
                        (lipSyncController as SRanipalLipSyncV2Controller).IsLipTrackingAvailableCallback = isLipTrackingAvailableCallback;
                        (lipSyncController as SRanipalLipSyncV2Controller).GetDataFromDeviceCallback = getLipDataFromDeviceCallback;
                    }
                    lipSyncController.Initialize();
                    break;
                // MediaPipe lip sync does not depend on the skeleton and gets only the ARKit-style
                // blendshape callback.
                case LipSyncType.FacialTrackingMediaPipe:
                    lipSyncController = gameObject.AddComponent<FacialTrackingLipSyncController>();
                    lipSyncController.AvatarController = this;
                    (lipSyncController as FacialTrackingLipSyncController).GetARkitFacialTrackingDataCallback = getARkitFacialTrackingDataCallback;
                    lipSyncController.Initialize();
                    break;
                case LipSyncType.None:
                    lipSyncController = null;
                    break;
            }
        }

        /// <summary>
        /// Replaces the eye tracking component with the same skeleton-driven rules as InitLipSync,
        /// and rewrites eyeTrackingType when the VRM or non-VRM variant differs from the request.
        /// </summary>
        protected void InitEyeTracking(EyeTrackingType type)
        {
            if (eyeTrackingController != null)
            {
                eyeTrackingController.Deinitialize();
                Destroy(eyeTrackingController);
            }

            switch (type)
            {
                case EyeTrackingType.LookAtIK:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        eyeTrackingType = EyeTrackingType.LookAtIKForVRM;
                        eyeTrackingController = gameObject.AddComponent<LookAtIKEyeTrackingForVRMController>();
                    }
                    else
                    {
                        eyeTrackingController = gameObject.AddComponent<LookAtIKEyeTrackingController>();
                    }
                    eyeTrackingController.AvatarController = this;
                    eyeTrackingController.Initialize();
                    break;
                case EyeTrackingType.SRanipal:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        eyeTrackingType = EyeTrackingType.SRanipalForVRM;
                        eyeTrackingController = gameObject.AddComponent<SRanipalEyeTrackingV2ForVRMController>();
                        eyeTrackingController.AvatarController = this;
                        (eyeTrackingController as SRanipalEyeTrackingV2ForVRMController).IsEyeTrackingAvailableCallback = isEyeTrackingAvailableCallback;
                        (eyeTrackingController as SRanipalEyeTrackingV2ForVRMController).GetDataFromDeviceCallback = getEyeDataFromDeviceCallback;
                    }
                    else
                    {
                        eyeTrackingController = gameObject.AddComponent<SRanipalEyeTrackingV2Controller>();
                        eyeTrackingController.AvatarController = this;
                        (eyeTrackingController as SRanipalEyeTrackingV2Controller).IsEyeTrackingAvailableCallback = isEyeTrackingAvailableCallback;
                        (eyeTrackingController as SRanipalEyeTrackingV2Controller).GetDataFromDeviceCallback = getEyeDataFromDeviceCallback;
                    }
                    eyeTrackingController.Initialize();
                    break;
                case EyeTrackingType.LookAtIKForVRM:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        eyeTrackingController = gameObject.AddComponent<LookAtIKEyeTrackingForVRMController>();
                    }
                    else
                    {
                        eyeTrackingType = EyeTrackingType.LookAtIK;
                        eyeTrackingController = gameObject.AddComponent<LookAtIKEyeTrackingController>();
                    }
                    eyeTrackingController.AvatarController = this;
                    eyeTrackingController.Initialize();
                    break;
                case EyeTrackingType.SRanipalForVRM:
                    if (avatarData.AvatarSkeletonType == SkeletonType.Vrm)
                    {
                        eyeTrackingController = gameObject.AddComponent<SRanipalEyeTrackingV2ForVRMController>();
                        eyeTrackingController.AvatarController = this;
                        (eyeTrackingController as SRanipalEyeTrackingV2ForVRMController).IsEyeTrackingAvailableCallback = isEyeTrackingAvailableCallback;
                        (eyeTrackingController as SRanipalEyeTrackingV2ForVRMController).GetDataFromDeviceCallback = getEyeDataFromDeviceCallback;
                    }
                    else
                    {
                        eyeTrackingType = EyeTrackingType.SRanipal;
                        eyeTrackingController = gameObject.AddComponent<SRanipalEyeTrackingV2Controller>();
                        eyeTrackingController.AvatarController = this;
                        (eyeTrackingController as SRanipalEyeTrackingV2Controller).IsEyeTrackingAvailableCallback = isEyeTrackingAvailableCallback;
                        (eyeTrackingController as SRanipalEyeTrackingV2Controller).GetDataFromDeviceCallback = getEyeDataFromDeviceCallback;
                    }
                    eyeTrackingController.Initialize();
                    break;
                // MediaPipe eye tracking gets both the blendshape callback and the face-mesh
                // vertices callback.
                case EyeTrackingType.FacialTrackingMediaPipe:
                    eyeTrackingType = EyeTrackingType.FacialTrackingMediaPipe;
                    eyeTrackingController = gameObject.AddComponent<FacialTrackingEyeTrackingController>();
                    eyeTrackingController.AvatarController = this;
                    (eyeTrackingController as FacialTrackingEyeTrackingController).GetARkitFacialTrackingDataCallback = getARkitFacialTrackingDataCallback;
                    (eyeTrackingController as FacialTrackingEyeTrackingController).GetFaceMeshVerticesDataCallback = getFaceMeshVerticesDataCallback;
                    eyeTrackingController.Initialize();
                    break;
                case EyeTrackingType.None:
                    eyeTrackingController = null;
                    break;
            }
        }

        /// <summary>
        /// Adds twist-smoothing components to the forearms of local avatars, or a wrist adjuster to
        /// remote ones. It requires vrAvatarIK, which InitIKComponents builds unless
        /// HardwareTrackerIK runs without the full-body flag.
        /// </summary>
        private void InitBoneAdjuster()
        {
            if (vrAvatarIK == null)
            {
                return;
            }

            if (isLocal)
            {
                // The hand's parent is not the forearm, so an extra bone sits between them. The
                // forearm relaxers then get a lighter 0.15 weight, and that in-between bone gets
                // its own relaxer.
                if (vrAvatarIK.references.leftHand.parent != vrAvatarIK.references.leftForearm)
                {
                    TwistRelaxer twistRelaxerLeftForearm = vrAvatarIK.references.leftForearm.gameObject.AddComponent<TwistRelaxer>();
                    twistRelaxerLeftForearm.ik = vrAvatarIK;
                    twistRelaxerLeftForearm.child = vrAvatarIK.references.leftHand;
                    twistRelaxerLeftForearm.weight = 0.15f;
                    TwistRelaxer twistRelaxerRightForearm = vrAvatarIK.references.rightForearm.gameObject.AddComponent<TwistRelaxer>();
                    twistRelaxerRightForearm.ik = vrAvatarIK;
                    twistRelaxerRightForearm.child = vrAvatarIK.references.rightHand;
                    twistRelaxerRightForearm.weight = 0.15f;

                    // These in-between relaxers get only the IK reference, with no child or weight
                    // set here.
                    TwistRelaxer twistRelaxerLeftHand = vrAvatarIK.references.leftHand.parent.gameObject.AddComponent<TwistRelaxer>();
                    twistRelaxerLeftHand.ik = vrAvatarIK;

                    TwistRelaxer twistRelaxerRightHand = vrAvatarIK.references.rightHand.parent.gameObject.AddComponent<TwistRelaxer>();
                    twistRelaxerRightHand.ik = vrAvatarIK;
                }
                else
                {
                    // Hand parented directly to the forearm: only the two forearm relaxers are
                    // added, at weight 0.25.
                    TwistRelaxer twistRelaxerLeftForearm = vrAvatarIK.references.leftForearm.gameObject.AddComponent<TwistRelaxer>();
                    twistRelaxerLeftForearm.ik = vrAvatarIK;
                    twistRelaxerLeftForearm.child = vrAvatarIK.references.leftHand;
                    twistRelaxerLeftForearm.weight = 0.25f;
                    TwistRelaxer twistRelaxerRightForearm = vrAvatarIK.references.rightForearm.gameObject.AddComponent<TwistRelaxer>();
                    twistRelaxerRightForearm.ik = vrAvatarIK;
                    twistRelaxerRightForearm.child = vrAvatarIK.references.rightHand;
                    twistRelaxerRightForearm.weight = 0.25f;
                }
            }
            else
            {
                // Remote avatars get a single wrist adjuster instead of twist relaxers.
                VRAvatarWristBoneAdjuster wristBoneAdjuster = gameObject.AddComponent<VRAvatarWristBoneAdjuster>();
                wristBoneAdjuster.Initialize(this);
            }
        }

        /// <summary>
        /// Adds a rotation limit to a humanoid bone and applies it after each VRAvatarIK solve.
        /// Initialize uses it on the head with the up axis, a 35° swing limit and a 15° twist
        /// limit.
        /// </summary>
        private void InitLimitAngle(HumanBodyBones bones, VRAvatarIK ik, Animator animator, Vector3 axis, float limit, float twistLimit)
        {
            RotationLimitAngle rotationLimit = animator.GetBoneTransform(bones).gameObject.AddComponent<RotationLimitAngle>();
            // Disabled so it does not act on its own; it runs only through the solver's
            // OnPostUpdate, after IK has placed the bone.
            rotationLimit.enabled = false;
            rotationLimit.axis = axis;
            rotationLimit.limit = limit;
            rotationLimit.twistLimit = twistLimit;

            // With no VRAvatarIK, nothing here applies the limit, and the component stays
            // disabled.
            if (ik != null)
            {
                ik.solver.OnPostUpdate += delegate { rotationLimit.Apply(); };
            }
        }

        /// <summary>
        /// Builds the head-culling setup only for a local avatar with cullSelfAvatarsHead set;
        /// remote avatars never get a culling controller.
        /// </summary>
        private void InitCullingController(Animator animator)
        {
            if (IsLocal)
            {
                if (cullSelfAvatarsHead)
                {
                    // Collects the transforms culling treats specially: the head mesh, the head
                    // bone, any extra culling transforms and, for stylised avatars, the headless
                    // mesh list.
                    List<Transform> vfxRenders = new List<Transform>();

                    if (HeadSkinnedMesh != null)
                    {
                        vfxRenders.Add(HeadSkinnedMesh.transform);
                    }

                    Transform headTransform = animator.GetBoneTransform(HumanBodyBones.Head);

                    if (headTransform != null)
                    {
                        vfxRenders.Add(headTransform);
                    }

                    if (cameraCullingTransforms != null && cameraCullingTransforms.Length > 0)
                    {
                        vfxRenders.AddRange(cameraCullingTransforms);
                    }

                    if (generateHeadlessMesh)
                    {
                        // Realistic, Realistic2Vrm and Null avatar types skip the headless mesh
                        // lookup entirely.
                        if (avatarBase.Type != AvatarType.Realistic && avatarBase.Type != AvatarType.Realistic2Vrm && avatarBase.Type != AvatarType.Null)
                        {
                            List<Renderer> headlessMeshList = AvatarVRMImporter.GetHeadlessMeshList(gameObject);
                            if (headlessMeshList == null || headlessMeshList.Count <= 0)
                            {
                                //VRM judge by head skinned mesh failed, to get all mesh instead
                                if (cameraCullingTransforms == null || cameraCullingTransforms.Length <= 0)
                                {
                                    // The all-mesh fallback is used only when no extra culling
                                    // transforms were supplied.
                                    headlessMeshList = AvatarVRMImporter.GetAllMeshList(gameObject);
                                }
                            }
                            if (headlessMeshList != null)
                            {
                                foreach (Renderer renderer in headlessMeshList)
                                {
                                    vfxRenders.Add(renderer.transform);
                                }
                            }
                        }
                    }

                    // Gathers the transform of every Renderer under this avatar, including those
                    // already in the VFX list. The culling controller receives both lists.
                    Renderer[] allRenderers = transform.GetComponentsInChildren<Renderer>();
                    var skinnedMeshRenderers = new List<Transform>();
                    foreach (Renderer renderer in allRenderers)
                    {
                        skinnedMeshRenderers.Add(renderer.transform);
                    }

                    cullingController = new AvatarMeshCullingController(this, skinnedMeshRenderers, vfxRenders);
                    // Applies a force-culling value that was set before this controller existed.
                    cullingController.IsForceCullingAllMeshes = isForceCullingAllMeshes;
                }
            }
        }

        private void InitSceneViewController()
        {
            // The scene view controller exists under the same conditions as head culling: a local
            // avatar with cullSelfAvatarsHead.
            if (isLocal && cullSelfAvatarsHead)
            {
                sceneViewController = gameObject.AddComponent<VRAvatarSceneViewController>();
                sceneViewController.Initialize(this);
            }
        }

        /// <summary>
        /// Moves the avatar with a moving platform, then lets locomotion and the pose modifier
        /// apply the same delta.
        /// </summary>
        public void AddPlatformMotion(Vector3 deltaPosition, Quaternion deltaRotation, Vector3 platformPivot)
        {
            // Translation is applied before rotation about the pivot. For example, with pivot at
            // the origin, position (1,0,0), zero delta and a 90° turn about Y, the avatar ends at
            // (0,0,-1) and its rotation turns by the same 90°.
            transform.position += deltaPosition;

            transform.position = platformPivot + deltaRotation * (transform.position - platformPivot);
            transform.rotation = deltaRotation * transform.rotation;

            if (locomotionController != null)
            {
                locomotionController.AddPlatformMotion(deltaPosition, deltaRotation, platformPivot);
            }

            if (poseModifier != null)
            {
                poseModifier.AddPlatformMotion(deltaPosition, deltaRotation, platformPivot);
            }
        }

        public void ToggleElbowVisualization(bool isActive)
        {
            // Only the machine-learning IK controller has elbow visualization; for other IK types
            // this is a no-op.
            VRIKMachineLearningController vrikMachineLearningController = ikController as VRIKMachineLearningController;
            if (vrikMachineLearningController != null)
            {
                vrikMachineLearningController.ToggleElbowVisualization(isActive);
            }
        }

        public void TogglePoseDetectVisualization(bool isActive)
        {
            poseDetector?.TogglePoseDetectVisualization(isActive);
        }

        /// <summary>
        /// Multi-frame setup; each yield return null spreads one stage over its own frame. The
        /// optional height, arm length and anchor values feed calibration and avatarData.Init, and
        /// -1 is the default for the first two.
        /// </summary>
        public virtual System.Collections.IEnumerator Initialize(bool isShowAppearVFX = false, float targetHeight = -1, float targetArmLength = -1, AnchorValues? anchorValues = null)
        {
            // Set first, so Start, which only checks for NotInitialized, does not launch a second
            // run.
            initializationState = InitializationState.Initializing;

            avatarBase = GetComponent<AvatarBase>();

            // Disable all meshes and restore after finishing some initialization to avoid rendering glitch.
            SetAllMeshesEnabled(false);

            animator = GetComponent<Animator>();
            // The Animator stays off until the controllers and IK exist, so it does not pose the
            // avatar halfway through setup.
            animator.enabled = false;
            yield return null;

            // HardwareTrackerIK gets no pose or state modifier, so pose states, gestures, emojis
            // and chairs are unavailable for it.
            if (ikType != VRAvatar.IKType.HardwareTrackerIK)
            {
                // Add VRAvatarPoseModifier, but deffer Initialize() and must be called after CalibrateAvatar()
                poseModifier = gameObject.AddComponent<VRAvatarPoseModifier>();
                // The hand-to-pelvis transform is recorded now, before CalibrateAvatar runs below.
                poseModifier.RecordHandToPelvisTransform(this, animator);

                // Add VRAvatarStateModifier, but deffer Initialize()
                stateModifier = gameObject.AddComponent<VRAvatarStateModifier>();
                stateModifier.AvatarController = this;
                stateModifier.PoseModifier = poseModifier;
            }
            yield return null;

            // Calibrate avatar height and arm length
            CalibrateAvatar(calibrationType, targetHeight, targetArmLength);
            yield return null;

            // Load animator controller depending the skeleton type
            AvatarAnimationUtils.LoadAnimatorControllerIntoAnimator(animator, avatarData.AvatarSkeletonType, handMode);
            // AlwaysAnimate keeps the Animator evaluating during setup even while every renderer
            // is hidden.
            originAnimatorCullingMode = animator.cullingMode;
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            // Detect hmd and controller anchor positions
            avatarData.Init(transform, this, anchorValues);

            // InputModifier and LimbsMapping are created after avatarData.Init has computed the
            // anchor offsets.
            if (ikType != VRAvatar.IKType.HardwareTrackerIK)
            {
                inputModifier = new InputModifier(transform, this);
                // They are updated once right away because Update skips them until initialization
                // ends, and UpdateAvatarInitPosition reads MappedHead a few steps below.
                inputModifier.Update();

                limbsMapping = new LimbsMapping(this);
                limbsMapping.Update();
            }
            yield return null;

            // The IK components must exist before InitIK and InitLimitAngle, which use vrAvatarIK
            // and ikExecutionOrder.
            InitIKComponents(avatarBase.Gender, avatarData.AvatarSkeletonType);
            yield return null;

            // Runs before InitLipSync and InitEyeTracking so the backends they create follow the
            // device checks.
            InitControllerTypes();

            // Stick an avatar to the center of the track position and rotate it with the HMD direction
            UpdateAvatarInitPosition();

            // Initialize pre-set IK controller
            InitIK(ikType);
            // Bone sync and locomotion follow the IK choice; locomotion is still initialized from
            // locomotionType.
            InitBoneSync(ikType);
            InitLocomotion(locomotionType);
            yield return null;

            // Limits head rotation through the VRAvatarIK post-update hook; see InitLimitAngle.
            InitLimitAngle(HumanBodyBones.Head, vrAvatarIK, animator, Vector3.up, 35, 15);
            yield return null;

            if (poseModifier != null)
            {
                // The pose modifier's Init is deferred to this point, after calibration and IK
                // setup, as the comment at its creation requires.
                poseModifier.Init(this, vrAvatarIK, animator);
            }

            //regiser IK State change callback
            if (poseModifier != null)
            {
                // The forwarding delegate reads the listener field each time it fires, so
                // listeners added later through StartListeningAvatarPoseStateChangedEvent still
                // receive events.
                poseModifier.OnAvatarPoseStateChangedListeners += delegate (AvatarPoseState state) {
                    onAvatarPoseStateChangedListeners?.Invoke(state);
                };
            }

            yield return null;

            InitLipSync(lipSyncType);
            yield return null;

            InitEyeTracking(eyeTrackingType);
            yield return null;

            InitCullingController(animator);
            InitSceneViewController();
            yield return null;

            // Post-initialize Animator and IK controllers
            if (ikExecutionOrder != null)
            {
                ikExecutionOrder.enabled = false; // Disable IK to prevent unexpected rendering glitch
            }

            // The Animator restarts while IK is still disabled. The pose-dependent measurements
            // below are taken with animation only.
            animator.enabled = true;

            yield return null;

            if (poseModifier != null)
            {
                poseModifier.InitHandPositionAdjuster();
            }

            // Re-measures height and limb lengths from the now-animated pose, before the sit pose
            // is sampled.
            avatarData.UpdateAvatarHeightFromCurrentPose();
            InitBoneAdjuster();
            // A zero-length crossfade snaps to the sit pose. After one frame, the sit height is
            // measured and the avatar snaps back to standing.
            animator.CrossFade("Base Layer.SitDefault", 0);
            yield return null;

            avatarData.UpdateAvatarSitHeightFromCurrentPose();
            animator.CrossFade("Base Layer.StandDefault", 0);

            if (ikExecutionOrder != null)
            {
                ikExecutionOrder.enabled = true;
            }

            // Remote avatars get their original culling mode back. Local avatars keep
            // AlwaysAnimate.
            if (!isLocal)
            {
                animator.cullingMode = originAnimatorCullingMode;
            }

            if (isLocal)
            {
                // Only the local avatar detects its own poses; remote avatars instead apply any
                // pose state that arrived during initialization.
                if (ikType != VRAvatar.IKType.HardwareTrackerIK)
                {
                    // Add VRAvatarPoseDetector and initialize
                    poseDetector = gameObject.AddComponent<VRAvatarPoseDetector>();
                    poseDetector.Init(this, poseModifier);
                }
            }
            else
            {
                if (avatarPoseStateTemp != null && stateModifier != null)
                {
                    stateModifier.StateToChange = avatarPoseStateTemp.Value;
                }
            }

            // DelayShowAvatar keeps running after initializationState becomes Initialized, so
            // Update starts ticking controllers while the meshes are still hidden.
            StartCoroutine(DelayShowAvatar(animator, isShowAppearVFX));
            initializationState = InitializationState.Initialized;
        }

        /// <summary>
        /// Subscription pairs for the four change events; removing a handler that was never added
        /// has no effect.
        /// </summary>
        public void StartListeningIkTypeChangedEvent(System.Action<IKType> listener)
        {
            onIkTypeChangedListeners += listener;
        }

        public void StopListeningIkTypeChangedEvent(System.Action<IKType> listener)
        {
            onIkTypeChangedListeners -= listener;
        }

        public void StartListeningEyeTrackingTypeChangedEvent(System.Action<EyeTrackingType> listener)
        {
            onEyeTrackingTypeChangedListeners += listener;
        }

        public void StopListeningEyeTrackingTypeChangedEvent(System.Action<EyeTrackingType> listener)
        {
            onEyeTrackingTypeChangedListeners -= listener;
        }

        public void StartListeningLipSyncTypeChangedEvent(System.Action<LipSyncType> listener)
        {
            onLipSyncTypeChangedListeners += listener;
        }

        public void StopListeningLipSyncTypeChangedEvent(System.Action<LipSyncType> listener)
        {
            onLipSyncTypeChangedListeners -= listener;
        }

        public void StartListeningAvatarPoseStateChangedEvent(System.Action<AvatarPoseState> listener)
        {
            onAvatarPoseStateChangedListeners += listener;
        }

        public void StopListeningAvatarPoseStateChangedEvent(System.Action<AvatarPoseState> listener)
        {
            onAvatarPoseStateChangedListeners -= listener;
        }

        /// <summary>
        /// Both culling calls do nothing until the avatar has appeared, so DelayShowAvatar's own
        /// RestoreCulling call sets the first visible state.
        /// </summary>
        public void RenderAllMesh()
        {
            if (cullingController != null && IsAvatarAppeared)
            {
                cullingController.RenderAllMesh();
            }
        }

        public void RestoreCulling()
        {
            if (cullingController != null && IsAvatarAppeared)
            {
                cullingController.RestoreCulling();
            }
        }

        /// <summary>
        /// Starts initialization automatically when nothing has called Initialize before the first
        /// frame. StartCoroutine runs the coroutine up to its first yield at once, so the state is
        /// already Initializing afterwards.
        /// </summary>
        private void Start()
        {
            if (initializationState != InitializationState.NotInitialized)
            {
                return;
            }

            //fail safe: start initialzing if Initialize() hasn't been called
            StartCoroutine(Initialize());
        }

        /// <summary>
        /// Skips everything until initialization completes. Input mapping is refreshed first, so
        /// the facial, IK, locomotion, lip and eye controllers all read this frame's transforms.
        /// </summary>
        protected virtual void Update()
        {
            if (initializationState != InitializationState.Initialized)
            {
                return;
            }

            if (inputModifier != null)
            {
                inputModifier.Update();
            }

            if (limbsMapping != null)
            {
                limbsMapping.Update();
            }

            facialController?.UpdateController();
            ikController?.UpdateController();
            locomotionController?.UpdateController();
            lipSyncController?.UpdateController();
            eyeTrackingController?.UpdateController();
        }

        private void LateUpdate()
        {
            if (limbsMapping != null)
            {
                // LimbsMapping also gets a late pass each frame. Unlike Update, this one is not
                // gated on initialization; it only needs the mapping to exist.
                limbsMapping.LateUpdate();
            }
        }

        /// <summary>
        /// Deinitializes every sub-controller and helper that was created; those never created are
        /// skipped by the null-conditional calls.
        /// </summary>
        private void OnDestroy()
        {
            facialController?.Deinitialize();
            ikController?.Deinitialize();
            locomotionController?.Deinitialize();
            lipSyncController?.Deinitialize();
            eyeTrackingController?.Deinitialize();
            cullingController?.Deinitialize();
            sceneViewController?.Deinitialize();
            inputModifier?.Deinitialize();
            limbsMapping?.Deinitialize();

            // Destroys the runtime animator controller that AvatarAnimationUtils loaded into this
            // Animator.
            if (animator != null && animator.runtimeAnimatorController != null)
            {
                Debug.Log("Destroy runtimeAnimatorController of animator");
                Destroy(animator.runtimeAnimatorController);
            }
        }

        /// <summary>
        /// An IK type of None forces locomotion to None when the component is edited in the
        /// inspector.
        /// </summary>
        private void OnValidate()
        {
            if (ikType == IKType.None)
            {
                locomotionType = LocomotionType.None;
            }
        }

        private void OnDrawGizmos()
        {
            avatarData.DrawEyeCenter();
        }

        /// <summary>
        /// Moves the avatar root under the head at the root's current height and turns it to the
        /// head's horizontal facing. For example, a head at (2,1.6,3) with the root at y=0 puts the
        /// root at (2,0,3).
        /// </summary>
        private void UpdateAvatarInitPosition()
        {
            Vector3 headPosition = limbsMapping == null ? hmd.position : limbsMapping.MappedHead.position;
            headPosition.y = transform.position.y;
            Vector3 headForward = limbsMapping == null ? hmd.forward : limbsMapping.MappedHead.forward;
            headForward.y = 0;
            transform.position = headPosition;
            transform.forward = headForward;
        }

        /// <summary>
        /// Builds the IK components and their execution order. LookAtIK is always added, and
        /// VRAvatarIK is added unless HardwareTrackerIK runs without the full-body flag.
        /// </summary>
        protected void InitIKComponents(AvatarGender avatarGender, SkeletonType avatarSkeletonType)
        {
            //initial LookAtIK component
            lookAtIK = gameObject.AddComponent<LookAtIK>();
            lookAtIK.solver.IKPositionWeight = 0;
            IK[] iks;

            if (ikType != IKType.HardwareTrackerIK || needVrAvatarIkForFullBodyIk)
            {
                // An existing VRAvatarIK on the object is reused as-is. Only a freshly added one
                // is auto-configured for the given gender and skeleton.
                vrAvatarIK = gameObject.GetComponent<VRAvatarIK>();
                if (vrAvatarIK == null)
                {
                    vrAvatarIK = gameObject.AddComponent<VRAvatarIK>();
                    vrAvatarIK.AutoDetectReferences();
                    vrAvatarIK.SetupDefaultParams(avatarGender, avatarSkeletonType);
                }

                iks = new IK[2];
                iks[0] = vrAvatarIK; // Avatar IK Solver runs in FIXED update mode
                iks[1] = lookAtIK; // LookAtIK runs in LATE update mode. This only solves eye rotation.
            }
            else
            {
                iks = new IK[1];
                iks[0] = lookAtIK;
            }

            // IKExecutionOrder receives the solvers in array order, with VRAvatarIK before
            // LookAtIK when both exist, plus the Animator.
            ikExecutionOrder = gameObject.AddComponent<IKExecutionOrder>();
            ikExecutionOrder.IKComponents = iks;
            ikExecutionOrder.animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Editor context action that fills head, controller anchors and head/body meshes from the
        /// hierarchy by bone and child names.
        /// </summary>
        [ContextMenu("Auto-detect References")]
        void AutoDetectReferences()
        {
            avatarData.DetectHead(transform);
            avatarData.DetectControllerAnchorPoints(transform);
            headSkinnedMesh = FindComponentInChildren<SkinnedMeshRenderer>("Head");
            bodySkinnedMesh = FindComponentInChildren<SkinnedMeshRenderer>("Body");
        }

        [ContextMenu("Check validation of BlendShapes")]
        void CheckValidationOfBlendShapes()
        {
            CheckValidationOfBlendShapes(BlendShapeVersion.V1);
        }

        [ContextMenu("Check validation of BlendShapes V2")]
        void CheckValidationOfBlendShapesV2()
        {
            CheckValidationOfBlendShapes(BlendShapeVersion.V2);
        }

        private void CheckValidationOfBlendShapes(BlendShapeVersion version)
        {
            // Without a head mesh there are no blend shape names to check, so it only logs.
            if (headSkinnedMesh == null)
            {
                Debug.LogError("Head skin mesh isn't assigned.");
                return;
            }

            // Reads every blend shape name of the shared mesh, by index, and passes the whole list
            // to the chosen validator.
            int shapeCount = headSkinnedMesh.sharedMesh.blendShapeCount;
            string[] shapeNames = new string[shapeCount];
            for (int i = 0; i < shapeCount; i++)
            {
                shapeNames[i] = headSkinnedMesh.sharedMesh.GetBlendShapeName(i);
            }

            switch (version)
            {
                case BlendShapeVersion.V2:
                    AvatarValidationCheckUtils.CheckValidationOfBlendShapesV2(shapeNames);
                    break;
                default:
                    AvatarValidationCheckUtils.CheckValidationOfBlendShapes(shapeNames);
                    break;
            }
        }

        [ContextMenu("Calculate Left Controller Anchor By Reflecting Right Anchor")]
        void CalculateLeftControllerAnchor()
        {
            avatarData.CalculateLeftControllerAnchor();
        }

        [ContextMenu("Set Anchor Position to Default Value for Vive Controller")]
        void SetAnchorValueToDefault()
        {
            avatarData.SetAnchorValueToDefault();
        }

        /// <summary>
        /// Returns the first child component of type T whose GameObject name matches exactly, or
        /// null when there is none.
        /// </summary>
        T FindComponentInChildren<T>(string name) where T : Component
        {

            foreach (var component in GetComponentsInChildren<T>())
            {
                if (component.name == name)
                {
                    return component;
                }
            }

            return null;
        }

        /// <summary>
        /// Reveals the avatar after a delay. Local avatars wait 0.5 s and remote ones 1.0 s, then
        /// the coroutine plays the optional appear effect, creates the facial controller,
        /// re-enables all meshes and restores culling.
        /// </summary>
        protected IEnumerator DelayShowAvatar(Animator animator, bool isShowAppearVFX)
        {
            if (isLocal)
            {
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
            }

            // Waiting for the end of the frame lets rendering for this frame finish before the VFX
            // spawns and the meshes are turned back on.
            yield return new WaitForEndOfFrame();

            if (isShowAppearVFX)
            {
                Vector3 appearPosition = animator.GetBoneTransform(HumanBodyBones.Hips).position;
                // The effect sits under the hips horizontally but at the avatar root's height.
                appearPosition.y = transform.position.y; //replace the position y with avatar's position y
                GameObject vfxObject = Instantiate(VRAvatarManager.instance.AvatarAppearVFXPrefab);
                vfxObject.transform.position = appearPosition;

                if (isLocal)
                {
                    // In this case cullingController exists, because InitCullingController builds
                    // it under exactly these conditions, so the effect is registered with culling.
                    if (cullSelfAvatarsHead)
                    {
                        List<Transform> vfxRenders = new List<Transform>();
                        vfxRenders.Add(vfxObject.transform);

                        cullingController.AddVfxRenderData(vfxRenders);
                    }
                }

                // While the effect plays, the meshes remain hidden.
                yield return new WaitForSeconds(1.5f);//wait for vfx playing
            }


            // Gives the head mesh a BoneInitializer tied to VRAvatarIK, with a 0.5 destroy time.
            if (headSkinnedMesh != null)
            {
                BoneInitializer boneInitializer = headSkinnedMesh.gameObject.AddComponent<BoneInitializer>();
                boneInitializer.IK = vrAvatarIK;
                boneInitializer.destroyTime = 0.5f;
            }

            switch (this.FacialExpressionType)
            {
                case FacialExpressionType.BlendShape:
                    facialController = gameObject.AddComponent<VRAvatarRandomFacialController>();
                    facialController.Initialize(this);
                    break;
                case FacialExpressionType.VRM:
                    // The VRM facial controller is skipped when SRanipal or MediaPipe drives the
                    // eyes or the lips, since those controllers already set the face.
                    if (eyeTrackingType != EyeTrackingType.SRanipalForVRM && lipSyncType != LipSyncType.SRanipalForVRM && eyeTrackingType != EyeTrackingType.FacialTrackingMediaPipe && lipSyncType != LipSyncType.FacialTrackingMediaPipe)
                    {
                        facialController = gameObject.AddComponent<VRAvatarVRMFacialController>();
                        facialController.Initialize(this);
                    }
                        
                    break;
            }

            // Meshes come back all at once, and RestoreCulling then hides again whatever culling
            // should hide, such as a local avatar's own head.
            SetAllMeshesEnabled(true);
            if (cullingController != null)
            {
                cullingController.RestoreCulling();
            }
            isAvatarAppeared = true;
        }

        protected void SetAllMeshesEnabled(bool isEnable)
        {
            // Passing true includes renderers on inactive children, so later activating them does
            // not bring a hidden mesh back during setup.
            var renderers = GetComponentsInChildren<Renderer>(true);
            foreach (var renderer in renderers)
            {
                renderer.enabled = isEnable;
            }
        }

        /// <summary>
        /// Hand rotation limits and gestures go through the pose modifier; without one (for example
        /// under HardwareTrackerIK) these calls do nothing.
        /// </summary>
        public void ApplyLeftHandRotationLimit(bool isEnable)
        {
            if (poseModifier == null)
            {
                return;
            }
            poseModifier.IsApplyLeftHandLimit = isEnable;
        }

        public void ApplyRightHandRotationLimit(bool isEnable)
        {
            if (poseModifier == null)
            {
                return;
            }
            poseModifier.IsApplyRightHandLimit = isEnable;
        }

        /// <summary>
        /// Applies the same gesture to both hands; each side is guarded separately.
        /// </summary>
        public void SetGesture(GestureType gesture)
        {
            SetLeftGesture(gesture);
            SetRightGesture(gesture);
        }

        public void SetLeftGesture(GestureType gesture)
        {
            if (poseModifier == null || poseModifier.GestureController == null)
            {
                return;
            }
            poseModifier.GestureController.LeftGesture = gesture;
        }

        public void SetRightGesture(GestureType gesture)
        {
            if (poseModifier == null || poseModifier.GestureController == null)
            {
                return;
            }
            poseModifier.GestureController.RightGesture = gesture;
        }

        public void SetLeftControllerPose(ControllerPose controllerPose)
        {
            if (poseModifier == null || poseModifier.GestureController == null)
            {
                return;
            }
            poseModifier.GestureController.LeftControllerPose = controllerPose;
        }

        public void SetRightControllerPose(ControllerPose controllerPose)
        {
            if (poseModifier == null || poseModifier.GestureController == null)
            {
                return;
            }
            poseModifier.GestureController.RightControllerPose = controllerPose;
        }

        bool isInTalkingPose = false;
        /// <summary>
        /// Forwards the pose to the talking animation controller and records whether the avatar is
        /// in any non-idle talking pose; nothing changes when that controller is missing.
        /// </summary>
        public virtual void SetTalkingPose(PoseType pose, TalkingPose talkingPose)
        {
            if (poseModifier == null || poseModifier.TalkingAnimationController == null)
            {
                return;
            }

            poseModifier.TalkingAnimationController.SetTalkinPose(pose, talkingPose);
            if (talkingPose != TalkingPose.Idle)
            {
                isInTalkingPose = true;
            }
            else {
                isInTalkingPose = false;
            }
        }

        public bool IsChairForcedHidden
        {
            get
            {
                return isChairForcedHidden;
            }
            set
            {
                // Stored even without a pose modifier. The chair container is updated only when
                // both it and the modifier exist.
                isChairForcedHidden = value;
                poseModifier?.ChairContainer?.SetForcedHidden(value);
            }
        }

        #region facial controller
        public void StartSpeaking()
        {
            // Without a facial controller (FacialExpressionType None, or before DelayShowAvatar
            // runs), speaking calls are ignored.
            facialController?.StartSpeaking();
        }

        public void StopSpeaking()
        {
            facialController?.StopSpeaking();
        }
        #endregion

        public void UpdateSitDetectingThreshold()
        {
            poseDetector?.UpdateSitDetectingThreshold();
        }

        public void SetMute(bool isMute)
        {
            // Mute is forwarded only to an active lip sync controller.
            lipSyncController?.SetIsMute(isMute);
        }

        //emoji animation flag
        int playingEmojiIdx = 0;

        //emoji animation
        public bool PlayEmojiAnimation(int emojiIdx)
        {
            // Returns false without changing anything when the pose or animation controller is
            // missing, when this emoji is already playing, or when the current pose does not allow
            // emojis.
            if (!CheckEmojiAnimationPlaying(emojiIdx))
            {
                return false;
            }

            // playingEmojiIdx 0 means no emoji; any other value is the emoji currently set on the
            // animation controller.
            playingEmojiIdx = emojiIdx;
            poseModifier.AnimationController.IsEnableUpperBodyAnimation = true;
            poseModifier.AnimationController.SetEmojiAnim(playingEmojiIdx);
            
            return true;
        }

        //emoji blending animation
        public bool PlayEmojiBlendingAnimation(int emojiIdx, float blendingValue)
        {
            // Same start as PlayEmojiAnimation, plus a blend value passed to the animation
            // controller.
            if (!CheckEmojiAnimationPlaying(emojiIdx))
            {
                return false;
            }

            playingEmojiIdx = emojiIdx;
            poseModifier.AnimationController.IsEnableUpperBodyAnimation = true;
            poseModifier.AnimationController.SetEmojiAnim(playingEmojiIdx);
            poseModifier.AnimationController.SetEmojiBlending(blendingValue);
            return true;
        }

        //emoji animation with haptic
        public bool PlayEmojiIKAnimation(int emojiIdx, IAvatarIKStateCallback stateCallback)
        {
            // Also turns on emoji IK and installs the state callback on the pose modifier, which
            // StopEmojiAnimation turns back off.
            if (!CheckEmojiAnimationPlaying(emojiIdx))
            {
                return false;
            }

            playingEmojiIdx = emojiIdx;
            poseModifier.AnimationController.IsEnableUpperBodyAnimation = true;
            poseModifier.AnimationController.SetEmojiAnim(playingEmojiIdx);
            poseModifier.AnimationController.SetEmojiIKEnable(true);
            poseModifier.SetIKStateCallback(stateCallback);
            return true;
        }

        /// <summary>
        /// Gate with a side effect: default stand and sit poses are switched to their idle variants
        /// before true is returned. For example, emoji 3 requested in SitDefault changes the pose
        /// to SitIdle and returns true.
        /// </summary>
        private bool CheckEmojiAnimationPlaying(int emojiIdx)
        {
            if(poseModifier == null || poseModifier.AnimationController == null || playingEmojiIdx == emojiIdx)
            {
                return false;
            }

            switch (poseModifier.AnimationController.Pose)
            {
                case PoseType.StandDefault:
                    poseModifier.AnimationController.Pose = PoseType.StandIdle;
                    break;
                case PoseType.SitDefault:
                    poseModifier.AnimationController.Pose = PoseType.SitIdle;
                    break;
                case PoseType.StandIdle:
                case PoseType.SitIdle:
                    break;
                // Any pose other than the four default and idle ones refuses the emoji.
                default:
                    return false;
            }

            return true;
        }

        public void StopEmojiAnimation()
        {
            // Nothing happens when no emoji is playing (index 0). Otherwise the index is cleared
            // and the emoji animation, emoji IK and upper-body animation are all switched off.
            if (poseModifier == null || poseModifier.AnimationController == null || playingEmojiIdx == 0)
            {
                return;
            }
            playingEmojiIdx = 0;
            poseModifier.AnimationController.SetEmojiAnim(playingEmojiIdx);
            poseModifier.AnimationController.SetEmojiIKEnable(false);
            poseModifier.AnimationController.IsEnableUpperBodyAnimation = false;
        }

        public bool IsEmojiIKEnable
        {
            get
            {
                if (poseModifier == null || poseModifier.AnimationController == null)
                {
                    return false;
                }
                return poseModifier.AnimationController.IsEmojiIKEnable;
            }
        }

        #region speaking callbacks
        /// <summary>
        /// Device callbacks copied into the SRanipal and MediaPipe controllers when those
        /// controllers are created. Assign them before Initialize or before changing the tracking
        /// type; later changes do not reach an existing controller.
        /// </summary>
        public CheckEyeTrackingAvailableCallback isEyeTrackingAvailableCallback = null;                                          //check eye tracking is available
        public CheckLipTrackingAvailableCallback isLipTrackingAvailableCallback = null;                                          //check lip tracking is available
        public GetEyeTrackingDataCallback<Dictionary<EyeShape_v2, float>, Vector3> getEyeDataFromDeviceCallback = null;          //get eye tracking data from device
        public GetLipTrackingDataCallback<Dictionary<LipShape_v2, float>> getLipDataFromDeviceCallback = null;                   //get lip tracking data from device
        public GetARkitFacialTrackingDataCallback<Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float>> getARkitFacialTrackingDataCallback = null;   //get facial tracking data from device
        public GetFaceMeshVerticesDataCallback getFaceMeshVerticesDataCallback = null;                                              //get facial mesh vertices data from device, dummy for eye tracking
        /// <summary>
        /// When set on the local avatar, InitControllerTypes chooses MediaPipe facial tracking for
        /// both lips and eyes ahead of SRanipal.
        /// </summary>
        public bool isDeepFacialTrackingActive = false;                                                                                //is deep facial tracking active


        #endregion
        /// <summary>
        /// Lifecycle of the Initialize coroutine. It only moves forward; nothing in this class
        /// resets it.
        /// </summary>
        protected enum InitializationState
        {
            NotInitialized,
            Initializing,
            Initialized
        }

        /// <summary>
        /// Serializable per-avatar measurement data. It holds the head, eye centre and controller
        /// anchor setup, derives height, sit height and limb lengths, and computes head-to-HMD and
        /// hand-to-anchor offsets. Init must run before the members that use root or
        /// avatarController.
        /// </summary>
        [System.Serializable]
        public class VRAvatarData
        {

            public VRAvatarData()
            {

            }

            /// <summary>
            /// Chooses the calibration offsets, the lip and eye component variants, and the
            /// animator controller that is loaded.
            /// </summary>
            [SerializeField]
            private SkeletonType avatarSkeletonType;

            [SerializeField]
            private Transform head;

            /// <summary>
            /// Offset from the head bone to the eye centre, in head-local space. Height and
            /// head-to-HMD position use it when there is no headAnchor.
            /// </summary>
            [SerializeField]
            private Vector3 eyeCenterOffset;

            /// <summary>
            /// Optional HMD reference. When set, it replaces the eye-centre offset in height and
            /// head-to-HMD calculations.
            /// </summary>
            [SerializeField]
            private Transform headAnchor;

            /// <summary>
            /// Radius of the eye-centre gizmo sphere drawn by DrawEyeCenter.
            /// </summary>
            private readonly float indicatorSize = 0.02f;

            /// <summary>
            /// Sit height for the local avatar, as returned by SitHeight; remote avatars use
            /// DefaultSitHeight instead.
            /// </summary>
            [SerializeField]
            private float sitHeight = 1.2f;

            [Tooltip("Adjust default sit height. 1 means sit straight and thighs are placed horizontally.")]
            [Range(0.0f, 1.0f)]
            [SerializeField]
            private float sitHeightScaleFactor = 1.0f;

            [Tooltip("Specify the gap between pelvis bone and chair.")]
            [SerializeField]
            private float chairPelvisMargin = 0.12f;

            [SerializeField]
            private Transform leftControllerAnchor;

            [SerializeField]
            private Transform rightControllerAnchor;

            /// <summary>
            /// Avatar root, assigned by Init. Before Init, CalculateLeftControllerAnchor works in
            /// world space, and the height and anchor methods that read root cannot run.
            /// </summary>
            private Transform root;

            /// <summary>
            /// Head pose relative to the HMD frame, from ComputeHeadOrientation. Its y component
            /// links the sit-height properties.
            /// </summary>
            private Vector3 headToHmdPosition = Vector3.zero;

            private Quaternion headToHmdRotation = Quaternion.identity;

            /// <summary>
            /// Hand pose relative to each controller anchor, measured from the bones or taken from
            /// presets in ComputeHandsOrientation.
            /// </summary>
            private Vector3 leftHandToAnchorPosition = Vector3.zero;

            private Quaternion leftHandToAnchorRotation = Quaternion.identity;

            private Vector3 rightHandToAnchorPosition = Vector3.zero;

            private Quaternion rightHandToAnchorRotation = Quaternion.identity;

            /// <summary>
            /// The root's local scale, captured in Init after the first height measurement.
            /// </summary>
            private Vector3 originScale;

            /// <summary>
            /// Eye height above the root. It is measured in UpdateAvatarHeightFromCurrentPose and
            /// can also be written directly.
            /// </summary>
            private float height;

            private float headBoneHeight;

            private float headBoneSitHeight;

            private float spineLength;

            private float thighLength;

            private float calfLength;

            /// <summary>
            /// Head bone height above the root when seated. It is first estimated from limb
            /// lengths, then replaced by a measurement taken in the sit pose.
            /// </summary>
            private float defaultHeadBoneSitHeight;

            /// <summary>
            /// Root forward expressed in the head's local frame at Init time; HeadForward turns it
            /// by the current head rotation.
            /// </summary>
            private Vector3 headForwardAxis;

            private VRAvatarController avatarController;

            /// <summary>
            /// Last anchor values passed to Init; it keeps its default when Init received none.
            /// </summary>
            AnchorValues anchorValue;

            HandToAnchorValues handToAnchorValue;

            public Transform Head
            {
                get
                {
                    return head;
                }
            }

            public SkeletonType AvatarSkeletonType
            {
                get
                {
                    return avatarSkeletonType;
                }
                set
                {
                    avatarSkeletonType = value;
                }
            }

            public Vector3 EyeCenterOffset
            {
                get
                {
                    return eyeCenterOffset;
                }
                set
                {
                    eyeCenterOffset = value;
                }
            }

            public Transform HeadAnchor
            {
                get
                {
                    return headAnchor;
                }
            }

            public Vector3 HeadToHmdPosition
            {
                get
                {
                    return headToHmdPosition;
                }
            }

            public Quaternion HeadToHmdRotation
            {
                get
                {
                    return headToHmdRotation;
                }
            }

            public Vector3 LeftHandToAnchorPosition
            {
                get
                {
                    return leftHandToAnchorPosition;
                }
            }

            public Quaternion LeftHandToAnchorRotation
            {
                get
                {
                    return leftHandToAnchorRotation;
                }
            }

            public Vector3 RightHandToAnchorPosition
            {
                get
                {
                    return rightHandToAnchorPosition;
                }
            }

            public Quaternion RightHandToAnchorRotation
            {
                get
                {
                    return rightHandToAnchorRotation;
                }
            }

            /// <summary>
            /// True when a controller anchor transform is assigned or was found by
            /// DetectControllerAnchorPoints.
            /// </summary>
            public bool HasLeftControllerAncher
            {
                get
                {
                    return leftControllerAnchor != null;
                }
            }

            public bool HasRightControllerAncher
            {
                get
                {
                    return rightControllerAnchor != null;
                }
            }

            public Vector3 OriginScale
            {
                get
                {
                    return originScale;
                }
            }

            public float Height
            {
                set
                {
                    height = value;
                }
                get
                {
                    return height;
                }
            }

            /// <summary>
            /// This is the spine distance from head to pelvis when the avatar sits.
            /// You can also adjust the height with SitHeightScaleFactor
            /// </summary>
            public float SitHeight
            {
                get
                {
                    //for none local avatar, always use default sit height to witch pose between sit default and sit idle,'
                    //since each client's sit Height will be difference
                    if (!avatarController.IsLocal)
                    {
                        return DefaultSitHeight;
                    }
                    return sitHeight;
                }
                set
                {
                    sitHeight = value;
                }
            }

            /// <summary>
            /// Inverse of HeadBoneSitHeight. For example, with defaultHeadBoneSitHeight 0.85 and
            /// headToHmdPosition.y -0.10, this returns 0.95, and for a remote avatar
            /// HeadBoneSitHeight gives 0.95 + (-0.10) = 0.85 again.
            /// </summary>
            public float DefaultSitHeight
            {
                get
                {
                    return defaultHeadBoneSitHeight - headToHmdPosition.y;
                }
            }

            public float HeadBoneHeight
            {
                get
                {
                    return headBoneHeight;
                }
            }

            /// <summary>
            /// Head bone height when seated: SitHeight plus the head-to-HMD vertical offset.
            /// </summary>
            public float HeadBoneSitHeight
            {
                get
                {
                    return SitHeight + headToHmdPosition.y;
                }
            }

            public float DefaultHeadBoneSitHeight
            {
                get
                {
                    return defaultHeadBoneSitHeight;
                }
            }

            public float SitHeightScaleFactor
            {
                get
                {
                    return sitHeightScaleFactor;
                }
                set
                {
                    // Clamped to 0..1 when set in code, matching the inspector Range. It scales
                    // the limb-based estimate in UpdateAvatarHeightFromCurrentPose.
                    sitHeightScaleFactor = Mathf.Clamp01(value);
                }
            }

            public float ChairPelvisMargin
            {
                get
                {
                    return chairPelvisMargin;
                }
                set {
                    chairPelvisMargin = value;
                }
            }

            public float SpineLength
            {
                get
                {
                    return spineLength;
                }
            }

            public float ThighLength
            {
                get
                {
                    return thighLength;
                }
            }

            public float CalfLength
            {
                get
                {
                    return calfLength;
                }
            }

            /// <summary>
            /// Equals root.forward at Init time and then follows the head's rotation. It requires
            /// Init to have set headForwardAxis.
            /// </summary>
            public Vector3 HeadForward
            {
                get
                {
                    return head.rotation * headForwardAxis;
                }
            }

            /// <summary>
            /// Needs a humanoid Animator under root; otherwise head keeps its previous value.
            /// </summary>
            public void DetectHead(Transform root)
            {
                var animator = root.GetComponentInChildren<Animator>();

                if (animator == null || !animator.isHuman)
                {
                    return;
                }

                head = animator.GetBoneTransform(HumanBodyBones.Head);
            }

            /// <summary>
            /// Writes a fixed local pose to the right anchor, then mirrors it onto the left anchor.
            /// </summary>
            public void SetAnchorValueToDefault()
            {
                if (HasRightControllerAncher)
                {
                    rightControllerAnchor.transform.localPosition = new Vector3(-0.1759f, 0.0559f, -0.0472f);
                    rightControllerAnchor.transform.localRotation = Quaternion.Euler(-16.494f, -91.128f, -18.648f);
                }

                if (HasLeftControllerAncher)
                {
                    CalculateLeftControllerAnchor();
                }
            }

            /// <summary>
            /// Builds the left anchor as the mirror image of the right one. It works in root space
            /// when root is known and in world space otherwise, and does nothing unless both
            /// anchors exist.
            /// </summary>
            public void CalculateLeftControllerAnchor()
            {
                if (leftControllerAnchor != null && rightControllerAnchor != null)
                {
                    Vector3 position = rightControllerAnchor.transform.position;
                    Quaternion rotation = rightControllerAnchor.transform.rotation;
                    if (root != null)
                    {
                        position = root.InverseTransformPoint(position);
                        rotation = Quaternion.Inverse(root.rotation) * rotation;
                    }

                    // Mirroring negates x. The matching rotation mirror keeps x and w and negates
                    // y and z.
                    position = ReflectPosition(position);
                    rotation = ReflectRotation(rotation);

                    if (root != null)
                    {
                        position = root.TransformPoint(position);
                        rotation = root.rotation * rotation;
                    }

                    leftControllerAnchor.transform.position = position;
                    leftControllerAnchor.transform.rotation = rotation;
                }
            }

            /// <summary>
            /// Scans every transform under root. Names "Locator_L" and "Locator_R" become the
            /// anchors, and a later match overwrites an earlier one.
            /// </summary>
            public void DetectControllerAnchorPoints(Transform root)
            {
                var anchorPoints = root.GetComponentsInChildren<Transform>();
                foreach (var point in anchorPoints)
                {
                    if (point.name == "Locator_L")
                    {
                        leftControllerAnchor = point;
                    }
                    else if (point.name == "Locator_R")
                    {
                        rightControllerAnchor = point;
                    }
                }
            }

            /// <summary>
            /// Binds the data to the avatar root and controller, measures height, applies optional
            /// anchor values, and computes head and hand offsets. Head must already be assigned.
            /// </summary>
            public void Init(Transform root, VRAvatarController avatarController, AnchorValues? anchorValue = null)
            {
                this.root = root;
                this.avatarController = avatarController;
                if (anchorValue != null)
                {
                    this.anchorValue = anchorValue.Value;
                }

                // Measures height before originScale is read and before the anchors move.
                UpdateAvatarHeightFromCurrentPose();
                originScale = root.localScale;

                if (HasRightControllerAncher)
                {
                    if (anchorValue != null)
                    {
                        // Sets the base local pose, then applies the offsets in world space; the
                        // rotation offset goes in as Euler angles.
                        rightControllerAnchor.transform.localPosition = anchorValue.Value.rightControllerPositionBase;
                        rightControllerAnchor.transform.localRotation = anchorValue.Value.rightControllerRotationBase;
                        rightControllerAnchor.transform.Translate(anchorValue.Value.rightControllerPositionOffset, Space.World);
                        rightControllerAnchor.transform.Rotate(anchorValue.Value.rightControllerRotationOffset.eulerAngles, Space.World);
                    }
                }

                if (HasLeftControllerAncher)
                {
                    if (anchorValue != null)
                    {
                        // Mirrors the freshly placed right anchor across the root's local x axis
                        // onto the left anchor, as CalculateLeftControllerAnchor does.
                        Vector3 localPosition = root.transform.InverseTransformPoint(rightControllerAnchor.transform.position);
                        Quaternion localRotation = Quaternion.Inverse(root.transform.rotation) * rightControllerAnchor.transform.rotation;

                        localPosition = ReflectPosition(localPosition);
                        localRotation = ReflectRotation(localRotation);

                        localRotation = root.transform.rotation * localRotation;
                        localPosition = root.transform.TransformPoint(localPosition);

                        leftControllerAnchor.transform.position = localPosition;
                        leftControllerAnchor.transform.rotation = localRotation;
                    }
                }

                ComputeHeadOrientation(root);
                var animator = root.GetComponent<Animator>();
                ComputeHandsOrientation(animator);
                // Stores the root's forward in head-local space, so HeadForward later follows the
                // head from this starting direction.
                headForwardAxis = Quaternion.Inverse(head.rotation) * root.forward;
            }

            /// <summary>
            /// All lengths are vertical (y) differences taken from the current pose, so they
            /// reflect that pose rather than true bone lengths.
            /// </summary>
            public void UpdateAvatarHeightFromCurrentPose()
            {
                var animator = root.GetComponent<Animator>();
                // Eye height uses headAnchor when present, otherwise the head bone plus the
                // eye-centre offset; both are measured from the root.
                height = (headAnchor != null ? headAnchor.position.y : head.TransformPoint(eyeCenterOffset).y) - root.position.y;
                headBoneHeight = head.position.y - root.position.y;
                var waist = animator.GetBoneTransform(HumanBodyBones.Hips).position;
                var leftThigh = animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg).position;
                var leftShin = animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg).position;

                spineLength = head.position.y - waist.y;
                thighLength = leftThigh.y - leftShin.y;
                calfLength = leftShin.y - root.position.y;
                // Equals (headBoneHeight - thighLength) × sitHeightScaleFactor, because
                // spineLength + waist.y is the head's y. For example, a head at 1.60, root 0,
                // thigh 0.45 and factor 1.0 give 1.15.
                defaultHeadBoneSitHeight = (spineLength + waist.y - thighLength - root.position.y) * sitHeightScaleFactor;
            }

            /// <summary>
            /// Replaces the limb-based estimate with the head bone's measured height. Initialize
            /// calls it one frame after snapping to SitDefault.
            /// </summary>
            public void UpdateAvatarSitHeightFromCurrentPose()
            {
                var animator = root.GetComponent<Animator>();
                defaultHeadBoneSitHeight = head.position.y - root.position.y;
            }

            public void ComputeHeadOrientation(Transform root)
            {
                // Rotation is computed before position; both use headAnchor when it exists and the
                // root's facing frame otherwise.
                headToHmdRotation = ComputeHeadToHmdRotation(root);
                headToHmdPosition = ComputeHeadToHmdPosition(root);
            }

            public Quaternion ComputeHeadToHmdRotation(Transform root)
            {
                // Head rotation relative to the HMD frame; without a headAnchor, the root's
                // forward/up frame takes its place.
                if (headAnchor != null)
                {
                    return Quaternion.Inverse(headAnchor.rotation) * head.rotation;
                }
                return Quaternion.Inverse(Quaternion.LookRotation(root.forward, root.up)) * head.rotation;
            }

            public Vector3 ComputeHeadToHmdPosition(Transform root)
            {
                // A VRM skeleton on a VRM-type avatar uses no head-to-HMD position offset.
                if (avatarSkeletonType == SkeletonType.Vrm && avatarController.GetComponent<AvatarBase>().Type == AvatarType.Vrm)
                {
                    return Vector3.zero;
                }
                if (headAnchor != null)
                {
                    return headAnchor.InverseTransformPoint(head.position);
                }
                // Rotates the negated eye-centre offset into the root's facing frame and scales it
                // by the root's world y scale. The result is the head bone's position relative to
                // the eyes.
                return Quaternion.Inverse(Quaternion.LookRotation(root.forward, root.up)) * head.rotation * -eyeCenterOffset * root.lossyScale.y;
            }

            /// <summary>
            /// Measures hand-to-anchor offsets from the bones when an anchor exists. Otherwise it
            /// uses preset values looked up by avatar type and gender; those presets are also
            /// exposed through HandToAnchorValue.
            /// </summary>
            public void ComputeHandsOrientation(Animator animator)
            {
                var avatarBase = avatarController.GetComponent<AvatarBase>();
                handToAnchorValue = ControllerAnchorUtility.GetHandToAnchorValues(avatarBase.Type, avatarBase.Gender);
                if (leftControllerAnchor != null)
                {
                    Debug.Log("[ComputeHandsOrientation] has left controller anchor");
                    leftHandToAnchorRotation = Quaternion.Inverse(leftControllerAnchor.rotation) * animator.GetBoneTransform(HumanBodyBones.LeftHand).rotation;
                    leftHandToAnchorPosition = leftControllerAnchor.InverseTransformPoint(animator.GetBoneTransform(HumanBodyBones.LeftHand).position);
                }
                else
                {
                    Debug.Log("[ComputeHandsOrientation] has no left controller anchor");
                    SetLeftHandToAnchorValue(animator, handToAnchorValue.leftHandToAnchorPosition, handToAnchorValue.leftHandToAnchorRotation);
                }

                if (rightControllerAnchor != null)
                {
                    Debug.Log("[VRAvatarData::ComputeHandsOrientation] has right controller anchor");
                    rightHandToAnchorRotation = Quaternion.Inverse(rightControllerAnchor.rotation) * animator.GetBoneTransform(HumanBodyBones.RightHand).rotation;
                    rightHandToAnchorPosition = rightControllerAnchor.InverseTransformPoint(animator.GetBoneTransform(HumanBodyBones.RightHand).position);
                }
                else
                {
                    Debug.Log("[VRAvatarData::ComputeHandsOrientation] has no right controller anchor");
                    SetRightHandToAnchorValue(animator, handToAnchorValue.rightHandToAnchorPosition, handToAnchorValue.rightHandToAnchorRotation);
                }
            }

            /// <summary>
            /// Builds the preset left hand-to-anchor rotation. A hand frame is taken from the
            /// finger bones and aligned to a fixed anchor frame, then combined with the preset
            /// rotation; the position is used unchanged.
            /// </summary>
            private void SetLeftHandToAnchorValue(Animator animator, Vector3 handToAnchorPosition, Quaternion handToAnchorRotation)
            {
                Vector3 leftHand = animator.GetBoneTransform(HumanBodyBones.LeftHand).position;
                // The middle finger is taken at its furthest existing segment, distal →
                // intermediate → proximal. If none exists, the hand position itself is used.
                Transform leftIndexFront = animator.GetBoneTransform(HumanBodyBones.LeftMiddleDistal);
                if (leftIndexFront == null)
                {
                    leftIndexFront = animator.GetBoneTransform(HumanBodyBones.LeftMiddleIntermediate);
                }
                if (leftIndexFront == null)
                {
                    leftIndexFront = animator.GetBoneTransform(HumanBodyBones.LeftMiddleProximal);
                }
                Vector3 leftIndexFrontPos = leftIndexFront == null ? leftHand : leftIndexFront.position;
                // The thumb follows the same distal-to-proximal fallback and gives the frame's up
                // hint.
                Transform leftIndexBack = animator.GetBoneTransform(HumanBodyBones.LeftThumbDistal);
                if (leftIndexBack == null)
                {
                    leftIndexBack = animator.GetBoneTransform(HumanBodyBones.LeftThumbIntermediate);
                }
                if (leftIndexBack == null)
                {
                    leftIndexBack = animator.GetBoneTransform(HumanBodyBones.LeftThumbProximal);
                }
                Vector3 leftIndexBackPos = leftIndexBack == null ? leftHand : leftIndexBack.position;
                // Both directions are expressed in the hand bone's local space, so the resulting
                // rotation is hand-relative.
                Vector3 indexRootToFrontDirection = animator.GetBoneTransform(HumanBodyBones.LeftHand).InverseTransformDirection(leftIndexFrontPos - leftHand).normalized;
                Vector3 indexRootToBackDirection = animator.GetBoneTransform(HumanBodyBones.LeftHand).InverseTransformDirection(leftIndexBackPos - leftHand).normalized;
                Vector3 anchorForward = new Vector3(-0.991f, -0.0153f, 0.1332f);
                Vector3 anchorUp = new Vector3(-0.6723f, 0.6383f, 0.3749f);
                // This rotation maps the measured finger/thumb frame onto the fixed anchor
                // forward/up frame.
                Quaternion handDirection = Quaternion.LookRotation(anchorForward, anchorUp) * Quaternion.Inverse(Quaternion.LookRotation(indexRootToFrontDirection, indexRootToBackDirection));

                leftHandToAnchorRotation = handToAnchorRotation * handDirection;
                leftHandToAnchorPosition = handToAnchorPosition;
            }

            /// <summary>
            /// Right-hand counterpart of SetLeftHandToAnchorValue, with its own fixed anchor frame
            /// vectors.
            /// </summary>
            private void SetRightHandToAnchorValue(Animator animator, Vector3 handToAnchorPosition, Quaternion handToAnchorRotation)
            {
                Vector3 rightHand = animator.GetBoneTransform(HumanBodyBones.RightHand).position;
                Transform rightIndexFront = animator.GetBoneTransform(HumanBodyBones.RightMiddleDistal);
                if (rightIndexFront == null)
                {
                    rightIndexFront = animator.GetBoneTransform(HumanBodyBones.RightMiddleIntermediate);
                }
                if (rightIndexFront == null)
                {
                    rightIndexFront = animator.GetBoneTransform(HumanBodyBones.RightMiddleProximal);
                }
                Vector3 rightIndexFrontPos = rightIndexFront == null ? rightHand : rightIndexFront.position;
                Transform rightIndexBack = animator.GetBoneTransform(HumanBodyBones.RightThumbDistal);
                if (rightIndexBack == null)
                {
                    rightIndexBack = animator.GetBoneTransform(HumanBodyBones.RightThumbIntermediate);
                }
                if (rightIndexBack == null)
                {
                    rightIndexBack = animator.GetBoneTransform(HumanBodyBones.RightThumbProximal);
                }
                Vector3 rightIndexBackPos = rightIndexBack == null ? rightHand : rightIndexBack.position;
                Vector3 indexRootToFrontDirection = animator.GetBoneTransform(HumanBodyBones.RightHand).InverseTransformDirection(rightIndexFrontPos - rightHand).normalized;
                Vector3 indexRootToBackDirection = animator.GetBoneTransform(HumanBodyBones.RightHand).InverseTransformDirection(rightIndexBackPos - rightHand).normalized;

                Vector3 anchorForward = new Vector3(-0.9966f, -0.0235f, -0.0788f);
                Vector3 anchorUp = new Vector3(-0.6957f, 0.6254f, -0.3533f);
                Quaternion handDirection = Quaternion.LookRotation(anchorForward, anchorUp) * Quaternion.Inverse(Quaternion.LookRotation(indexRootToFrontDirection, indexRootToBackDirection));

                rightHandToAnchorRotation = handToAnchorRotation * handDirection;
                rightHandToAnchorPosition = handToAnchorPosition;
            }

            public void DrawEyeCenter()
            {
                // Editor gizmo at the eye centre; nothing is drawn until head is set.
                if (head != null)
                    Gizmos.DrawSphere(head.TransformPoint(eyeCenterOffset), indicatorSize);
            }

            private Vector3 ReflectPosition(Vector3 position)
            {
                return new Vector3(-position.x, position.y, position.z);
            }

            private Quaternion ReflectRotation(Quaternion rotation)
            {
                return new Quaternion(rotation.x, -rotation.y, -rotation.z, rotation.w);
            }

            /// <summary>
            /// Places the right anchor from explicit values and derives the left by mirroring, as
            /// in Init. Both hand-to-anchor offsets are then re-measured from the current bones,
            /// replacing any presets.
            /// </summary>
            public void SetAnchorValue(Vector3 pos, Vector3 angles, Vector3 posOffset, Vector3 anglesOffset) {
                Animator animator = root.GetComponent<Animator>();
                if (HasRightControllerAncher)
                {
                    rightControllerAnchor.transform.localPosition = pos;
                    rightControllerAnchor.transform.localRotation = Quaternion.Euler(angles);
                    rightControllerAnchor.transform.Translate(posOffset, Space.World);
                    rightControllerAnchor.transform.Rotate(anglesOffset, Space.World);

                    rightHandToAnchorRotation = Quaternion.Inverse(rightControllerAnchor.rotation) * animator.GetBoneTransform(HumanBodyBones.RightHand).rotation;
                    rightHandToAnchorPosition = rightControllerAnchor.InverseTransformPoint(animator.GetBoneTransform(HumanBodyBones.RightHand).position);
                }

                if (HasLeftControllerAncher)
                {
                    CalculateLeftControllerAnchor();

                    leftHandToAnchorRotation = Quaternion.Inverse(leftControllerAnchor.rotation) * animator.GetBoneTransform(HumanBodyBones.LeftHand).rotation;
                    leftHandToAnchorPosition = leftControllerAnchor.InverseTransformPoint(animator.GetBoneTransform(HumanBodyBones.LeftHand).position);

                }
            }

            public AnchorValues ControllerAnchorValue
            {
                get
                {
                    return anchorValue;
                }
            }

            public void SetHandToAnchorValue(Vector3 leftAnchorPos, Vector3 leftAnchorAngles, Vector3 rightAnchorPos, Vector3 rightAnchorAngles) {
                Animator animator = root.GetComponent<Animator>();
                // Overrides both hands' preset-based offsets with the given positions and Euler
                // angles, using the same finger-frame alignment as the presets.
                SetLeftHandToAnchorValue(animator,leftAnchorPos, Quaternion.Euler(leftAnchorAngles));
                SetRightHandToAnchorValue(animator, rightAnchorPos, Quaternion.Euler(rightAnchorAngles));
            }

            public HandToAnchorValues HandToAnchorValue
            {
                get
                {
                    return handToAnchorValue;
                }
            }
        }
    }
}
