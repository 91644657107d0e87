using System;
using UnityEngine;
using VRAvatar.AvatarData;
using VRAvatar.AvatarCreator;
using VRAvatar.MachineLearning;
using Newtonsoft.Json;

namespace VRAvatar
{
    public delegate UnityEngine.Vector3[] GetFaceMeshVerticesDataCallback();
    /// <summary>
    /// The ref parameter lets the provider write into the caller's variable, so a struct passed in
    /// is filled in place and nothing is returned.
    /// </summary>
    public delegate void GetLipTrackingDataCallback<T>(ref T arg);
    public delegate bool CheckLipTrackingAvailableCallback();
    /// <summary>
    /// Same pattern with two outputs; both are written through ref in one call.
    /// </summary>
    public delegate void GetEyeTrackingDataCallback<T, U>(ref T arg1, ref U arg2);
    public delegate bool CheckEyeTrackingAvailableCallback();
    public delegate void GetARkitFacialTrackingDataCallback<T>(ref T arg);

    /// <summary>
    /// Define Pose mode
    /// </summary>
    public enum AvatarPoseMode
    {
        AutoDetect,
        Stand,
        Sit,
        // the pose follows the tracked body (IK), no idle animation
        IK
    }

    /// <summary>
    /// Pose State define which animation will be played.
    /// </summary>
    public enum AvatarPoseState
    {
        // Not known yet (a user whose avatar data hasn't arrived).
        Unknown = -1,
        /// <summary>
        /// Numbering is implicit from 0 (FreeState 0 to SitHandIKState 6). Inserting a member
        /// shifts every later value and the aliases that follow them.
        /// </summary>
        FreeState,
        StandIdleState,
        LeftHandFreezeState,
        SitState,
        SitIdleState,
        StandHandIKState,
        SitHandIKState,
        /// <summary>
        /// Size is 7, the count of the real states. Unknown (-1) and the seat poses from 100 up
        /// fall outside 0..Size-1, so they can't index an array sized by Size.
        /// </summary>
        Size,

        // A test client whose avatar hasn't started any pose yet
        NotStart = Unknown,
        // Pose names that the room code uses for the states above
        TrackingPose = FreeState,
        /// <summary>
        /// An alias shares its state's value, so Enum.ToString and the debugger may show either
        /// name. Compare values, not names.
        /// </summary>
        Standing = StandIdleState,
        Sit = SitState,
        Sitting = SitState,
        SittingAction = SitHandIKState,
        // Poses of the room's seats and movement
        Walking = 100,
        Laying = 101,
        Sofa = 102,
        HighSit = 103,
        LowSit = 104,
    }

    /// <summary>
    /// Pose Type define which animation will be played.
    /// </summary>
    public enum PoseType
    {
        StandDefault = 0,
        StandIdle = 1,
        SitDefault = 2,
        SitIdle = 3,
    }

    /// <summary>
    /// Define talking pose
    /// </summary>
    public enum TalkingPose
    {
        None = 0,
        // no talking gesture
        Idle = None,
        TalkingS = 1,
        TalkingM = 2,
        TalkingLeftHand = 3,
        TalkingRightHand = 4,
        TalkingL = 5,
    }

    /// <summary>
    /// Hand Mode define the method for computing the channel weights of the hand.
    /// </summary>
    public enum HandMode
    {
        Both,
        Right,
        Left,
        None,

        // no hand mode chosen (the default animator controller)
        Invalid = -1,
        // Names the room code uses: no hand to compute (6DoF controllers or none), or the one hand of a single 3DoF controller
        NO_HAND = None,
        /// <summary>
        /// ONE_HAND is Right (1) and ONLY_ONE_HAND is Left (2). A test against either name matches
        /// both.
        /// </summary>
        ONE_HAND = Right,
        ONLY_ONE_HAND = Left,
    }

    /// <summary>
    /// GestureType define which animation will be played.
    /// </summary>
    public enum GestureType
    {
        Default,
        Open,
        Point,
        Okay, // ok
        ThumbsUp, // thumbs up
        Handshake, // handshake
        HoldPhone, // Hold Phone

        // Names used by the meeting app's avatar code.
        POINT = Point,
        HANDSHAKE = Handshake,
        HOLD_PHONE = HoldPhone,
    }

    /// <summary>
    /// Define Lip Sync type
    /// </summary>
    public enum LipSyncType
    {
        // Not known yet (a user whose avatar data hasn't arrived).
        Unknown = -1,
        /// <summary>
        /// Values after Unknown count from 0: SalsaLipSync 0 … None 6, OSC 7, SRanipalAndIKJaw 8,
        /// Tensorflow 9, TensorflowAndIKJaw 10, VisemeLipSync 11.
        /// </summary>
        SalsaLipSync,
        SalsaLipSyncV2,
        SRanipal,
        SalsaLipSyncForVRM,
        SRanipalForVRM,
        FacialTrackingMediaPipe,
        None,
        // driven by OSC messages of an outside tracker
        OSC,
        // with the jaw bone moved by IK
        SRanipalAndIKJaw,
        // from the machine learning face model
        Tensorflow,
        TensorflowAndIKJaw,
        // mouth shapes (visemes) picked from the voice
        VisemeLipSync,

        // Names by the lip data sent to others (the blend shape weights)
        BlendShapesWithVisemeBlending = Tensorflow,
        /// <summary>
        /// Each of these equals the member it names, so inserting a member above moves these values
        /// too.
        /// </summary>
        BlendShapesWithoutVisemeBlending = SRanipalAndIKJaw,
        AmplitudeAndBlendShapes = TensorflowAndIKJaw,
    }

    /// <summary>
    /// Define Eye tracking type
    /// </summary>
    public enum EyeTrackingType
    {
        // Not known yet (a user whose avatar data hasn't arrived).
        Unknown = -1,
        /// <summary>
        /// LookAtIK is 0, None 5, OSC 6, Tensorflow 7, EyetrackingTensorflow 8, Hybrid 14.
        /// </summary>
        LookAtIK,
        SRanipal,
        LookAtIKForVRM,
        SRanipalForVRM,
        FacialTrackingMediaPipe,
        None,
        // driven by OSC messages of an outside tracker
        OSC,
        // eye gaze estimated by the machine learning model
        Tensorflow,
        EyetrackingTensorflow,
        // set by the app's own code
        Custom,
        // eye trackers of other makers
        TobiiProEyeXSDK,
        TobiiPro2XSDK,
        GazeEyeFB,
        // eyes moved by code only (NPC look-at), or by code on top of recorded data
        Procedural,
        Hybrid,

        // Names by the eye data sent to others (gaze and eye blend shape weights)
        EyeGazeAndBlendShapes = SRanipal,
        /// <summary>
        /// EyeGaze is Tensorflow (7) and BlendShapes is EyetrackingTensorflow (8).
        /// EyeGazeAndBlendShapes is SRanipal (1).
        /// </summary>
        EyeGaze = Tensorflow,
        BlendShapes = EyetrackingTensorflow,
    }

    /// <summary>
    /// Define facial expression type
    /// </summary>
    public enum FacialExpressionType
    {
        /// <summary>
        /// Values are explicit. Animation (4) is listed before Personalized (3), but Enum.GetValues
        /// returns them sorted by value.
        /// </summary>
        BlendShape = 0,
        VRM = 1,
        None = 2,
        // expressions played by the animator
        Animation = 4,
        Personalized = 3,
        // blend shapes from the machine learning face model (ARKit 51 shapes), low poly teeth, with or without the jaw bone
        Tensorflow_ARKit51_LowPolyTeeth = 5,
        Tensorflow_ARKit51_LowPolyTeethJaw = 6,
        // blend shape expressions on the face, the teeth and jaw meshes following the face
        Expression = 7,
    }

    /// <summary>
    /// Define locomotion type
    /// </summary>
    public enum LocomotionType
    {
        /// <summary>
        /// HardwareTrackerIK is 2, and Tracker shares that value.
        /// </summary>
        VRAvatarIK,
        AnimationBlend,
        HardwareTrackerIK,
        None,
        // driven by the hardware trackers
        Tracker = HardwareTrackerIK,
    }

    /// <summary>
    /// Define IK type
    /// </summary>
    public enum IKType
    {
        // Not known yet (a user whose avatar data hasn't arrived).
        Unknown = -1,
        /// <summary>
        /// VRIK 0, VRMachineLearningIK 1, VRAvatarIK 2, HardwareTrackerIK 3, None 4. The aliases
        /// below reuse 3, 2 and 0.
        /// </summary>
        VRIK,
        VRMachineLearningIK,
        VRAvatarIK,
        HardwareTrackerIK,
        None,
        // full body driven by the hardware trackers
        FULLBODYIK = HardwareTrackerIK,
        FullBody = HardwareTrackerIK,
        // head and hands: computed by the local avatar, and by FinalIK for the others
        ThreePointLocal = VRAvatarIK,
        ThreePoint = VRIK,
    }

    /// <summary>
    /// Define the tracked body part
    /// </summary>
    public enum TrackedBodyPart
    {
        /// <summary>
        /// The explicit values 0 to 8 let the nine parts index an array of length 9. The tracker
        /// names reuse the same values.
        /// </summary>
        LeftArm = 0,
        RightArm = 1,
        LeftElbow = 2,
        RightElbow = 3,
        LeftFoot = 4,
        RightFoot = 5,
        LeftKnee = 6,
        RightKnee = 7,
        Pelvis = 8,

        // Names of the parts by their trackers
        LeftArmTracker = LeftArm,
        RightArmTracker = RightArm,
        LeftElbowTracker = LeftElbow,
        RightElbowTracker = RightElbow,
        LeftFootTracker = LeftFoot,
        RightFootTracker = RightFoot,
        LeftKneeTracker = LeftKnee,
        RightKneeTracker = RightKnee,
        PelvisTracker = Pelvis,
    }

    /// <summary>
    /// Define calibration type for skeleton
    /// </summary>
    public enum CalibrationType
    {
        /// <summary>
        /// Only the first value is explicit: UniformScale is 1, None 2, Personalized 3.
        /// </summary>
        AvatarSkeletonAdjustment = 0,
        UniformScale,
        None,
        Personalized
    }

    /// <summary>
    /// Define skeleton type for skeleton calibration
    /// </summary>
    public enum SkeletonType
    {
        Male,
        Female,
        Vrm,

        /// <summary>
        /// SkeletonA and SkeletonB are the values of Male (0) and Female (1).
        /// </summary>
        SkeletonA = Male,
        SkeletonB = Female,
    }

    /// <summary>
    /// Structure used for anchor values
    /// </summary>
    public struct AnchorValues
    {
        /// <summary>
        /// default(AnchorValues) holds all-zero quaternions, not Quaternion.identity. Set the
        /// rotations before using them.
        /// </summary>
        public Vector3 rightControllerPositionOffset;
        public Quaternion rightControllerRotationOffset;
        public Vector3 rightControllerPositionBase;
        public Quaternion rightControllerRotationBase;
    }

    /// <summary>
    /// Structure used for controller pose
    /// </summary>
    public struct ControllerPose
    {
        public bool isTouchPadTouched;
        public float triggerValue;
        public bool isGripPressed;
    }

    /// <summary>
    /// Structure used for hand to anchor values
    /// </summary>
    public struct HandToAnchorValues
    {
        /// <summary>
        /// As with AnchorValues, the default rotations are zero quaternions, not identity.
        /// </summary>
        public Vector3 leftHandToAnchorPosition;
        public Quaternion leftHandToAnchorRotation;
        public Vector3 rightHandToAnchorPosition;
        public Quaternion rightHandToAnchorRotation;
    }
}
