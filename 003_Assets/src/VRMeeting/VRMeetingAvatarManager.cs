/*
 * Manages the local user's avatar and the avatars of other players in a shared VR room. The local
 * avatar is built on a set of tracking transforms and fed every frame from the headset,
 * controllers and body trackers. Recorded stand and sit HMD heights are turned into a camera-rig
 * scale so the user's eye height matches the avatar's height. Other players' avatars sit in two
 * dictionaries keyed by user id: one for avatars still generating, one for loaded avatars, and an
 * entry moves from the first to the second when its load callback fires. The event subscriptions
 * made by StartSyncOtherPlayersAvatars drive their creation, update, rebuild and removal. Start
 * must run before most members because it creates those dictionaries and the nested helpers that
 * schedule generation, adjust HMD height, recover motion after a pause, show debug text and play
 * emoji gestures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using CommonComponent;
using CommonComponent.HandTracking;
using VRAvatar;
using VRAvatar.AvatarData;
using VRAvatar.State;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.Pointing;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Events.LocalMic;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.Users;
using VRMeeting.VerseHome.LoadingProgress;
using VRMeeting.AvatarCollider;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Dialog;
using VRCustomization.Domain;
using VRMeeting.Caress;
using VRMeeting.Events.RoomMessageEvents;
using VRMeeting.NewLobby.Events;
using VRMeeting.Events.OthersOnStageEvents;
using VRMeeting.Meeting.Event;
using VRMeeting.Events;
using VRMeeting.Events.Emoji;
using VRMeeting.NewLobby;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.UI;
using VRMeeting.Events.VRMenu;
using VRMeeting.Data;
using VRMeeting.Emoji;
using VRMeeting.ScreenCapture.NameTag;
using AvatarCreator = VRAvatar.AvatarCreator;

namespace VRMeeting
{
    public partial class VRMeetingAvatarManager : MonoBehaviour
    {
        /// <summary>
        /// Inspector-assigned prefab exposed read-only through NonTeleportableAreaPrefab; no code
        /// in this class instantiates it.
        /// </summary>
        [SerializeField] private GameObject nonTeleportableAreaPrefab;
        public GameObject NonTeleportableAreaPrefab => nonTeleportableAreaPrefab;

        /// <summary>
        /// Backing field for the lazy singleton; the instance getter fills it on first use.
        /// </summary>
        private static VRMeetingAvatarManager avatarMgr = null;
        /// <summary>
        /// Returns the cached manager, or searches the scene for one. If none exists it logs an
        /// error, then creates a new GameObject with this component and marks it DontDestroyOnLoad
        /// so later scene loads do not remove it. A manager created this way gets its Start call
        /// later, so its dictionaries and helpers are still null right after this getter returns.
        /// </summary>
        public static VRMeetingAvatarManager instance
        {
            get
            {
                // Unity's overloaded bool operator treats a destroyed component as false, so a
                // manager destroyed with its scene leads to a fresh search instead of being handed
                // out.
                if (!avatarMgr)
                {
                    avatarMgr = FindObjectOfType(typeof(VRMeetingAvatarManager)) as VRMeetingAvatarManager;

                    if (!avatarMgr)
                    {
                        Debug.LogError("There need to be one active VRMeetingAvatarManager script on a GameObject in your scene.");

                        var obj = new GameObject("VRMeetingAvatarManager");
                        avatarMgr = obj.AddComponent<VRMeetingAvatarManager>();
                        DontDestroyOnLoad(obj);
                    }
                }

                return avatarMgr;
            }
        }

        /// <summary>
        /// Unlike instance, this check neither searches nor creates. It uses Unity's overloaded !=
        /// as well, so it reports false once the cached manager has been destroyed.
        /// </summary>
        public static bool HasInstance { get { return avatarMgr != null; } }


        /// <summary>
        /// Static switch passed to the self-avatar builder as isNeedCombinePointer in
        /// CreateSelfAvatar.
        /// </summary>
        public static bool ForcedBodyCollisionDetection = true;

        /// <summary>
        /// Multiplies both measured HMD heights in FitUserIntoAvatar; at 1.0 it leaves them
        /// unchanged.
        /// </summary>
        private static readonly float PlayerHeightScaleFactor = 1.0f;
        /// <summary>
        /// RecordSitPoseHeight accepts a sit height between these two ratios of the stand height.
        /// For a 1.7 m stand height that is 0.85 m to 1.36 m.
        /// </summary>
        private static readonly float SitToStandHeightRatioMax = 0.8f;
        private static readonly float SitToStandHeightRatioMin = 0.5f;
        /// <summary>
        /// Sit height used when none has been recorded, and the fallback when a recorded sit height
        /// is too high: 1.7 m × 0.8 = 1.36 m.
        /// </summary>
        private static readonly float SitToStandHeightDefaultFactor = 0.8f;
        /// <summary>
        /// Static flag set by OnPlayerJoinedRoom and cleared by OnPlayerLeftRoom.
        /// StartOtherAvatarDynamicUpdate does not start its coroutine while this is false.
        /// </summary>
        public static bool PlayerAlreadyJoinedRoom = false;
        /// <summary>
        /// Fallback standing HMD height in metres, used as the initial value and restored by
        /// ClearCalibrationData.
        /// </summary>
        public static readonly float DefaultUserHeight = 1.7f;

        /// <summary>
        /// Gates the per-frame update of other players' avatars in Update; set and cleared by
        /// StartSyncOtherPlayersAvatars and StopSyncAndDestroyOtherPlayersAvatars.
        /// </summary>
        private bool isSyncOthersAvatars;
        /// <summary>
        /// Holds the local avatar while its model is still generating; the load callback in
        /// CreateSelfAvatar clears it and moves the avatar to selfAvatar.
        /// </summary>
        private VRMeetingAvatar unloadedSelfAvatar;
        /// <summary>
        /// Loaded local avatar; null until the load callback runs and after DestroySelfAvatar.
        /// </summary>
        private VRMeetingAvatar selfAvatar;
        /// <summary>
        /// Other players' avatars that are still generating, keyed by user id. The load callback in
        /// AddOtherPlayersAvatarInternal removes the entry here and adds it to otherPlayersAvatars.
        /// </summary>
        private Dictionary<string, VRMeetingAvatar> unloadedOtherPlayersAvatars;
        /// <summary>
        /// Loaded avatars of other players, keyed by user id. Start passes this dictionary and the
        /// unloaded one by reference to VRMeetingAvatarDynamicManager, so the two instances must
        /// not be replaced afterwards.
        /// </summary>
        private Dictionary<string, VRMeetingAvatar> otherPlayersAvatars;
        /// <summary>
        /// Maps a body part to a tracker serial number; BuildTrackerData creates it with five keys
        /// and an empty string for "no tracker assigned".
        /// </summary>
        private Dictionary<VRAvatar.TrackedBodyPart, string> bodyPartToTrackerMapping;
        /// <summary>
        /// Reusable pose buffers that UpdateSelfAvatarTransformData creates on first use and
        /// refills every frame. selfHmdData is also what the other-avatar dynamic coroutine
        /// receives, and it is null until the first self update.
        /// </summary>
        private TransformData selfRigData;
        private TransformData selfHmdData;
        private TransformData selfLeftControllerData;
        private TransformData selfRightControllerData;
        private Dictionary<VRAvatar.TrackedBodyPart, TransformData> selfTrackerData;
        /// <summary>
        /// Last elbow positions estimated by the self avatar's IK, cached in Update while
        /// EstimateElbows is on.
        /// </summary>
        private Vector3? playerLeftElbowPosition;
        private Vector3? playerRightElbowPosition;
        /// <summary>
        /// Unscaled sit height. Null means none has been recorded, and SitPoseHmdHeight then
        /// derives a value from the stand height.
        /// </summary>
        private float? sitPoseHmdHeight;
        private VRMeetingRecalibrateHandler recalibrateHandler;
        /// <summary>
        /// Together with isSitPoseDetected, selects which height ratio AdjustCameraRigScale
        /// applies.
        /// </summary>
        private bool isEnableAlwaysStandMode;
        private bool isSitPoseDetected;
        /// <summary>
        /// When true, the self avatar is not forced idle by user inactivity, BRB mode or
        /// isForceSelfAvatarToIdle; a missing user presence still forces idle.
        /// </summary>
        private bool isDisableSelfAvatarIdle;
        /// <summary>
        /// External request to idle the self avatar, set by the recalibration handler and by the
        /// emoji controller while a gesture plays.
        /// </summary>
        private bool isForceSelfAvatarToIdle;
        private VRMeetingHMDHeightAdjuster hmdHeightAdjuster;
        private UserHeightDetector userHeightDetector;
        private VRMeetingAvatarDebugInfoHandler debugInfoHandler;
        /// <summary>
        /// Limits how many other-player avatars generate at the same time; created in Start and
        /// stepped once per frame in Update.
        /// </summary>
        private AvatarGenerationScheduler avatarGenerationScheduler;
        private VRMeetingEmojiAnimationController emojiAnimationController;
        /// <summary>
        /// Non-null while a delayed asset release is pending, so DelayReleaseUnusedAssets does not
        /// queue a second one.
        /// </summary>
        private IEnumerator releaseUnusedAssetCoroutine;
        /// <summary>
        /// Kick notice recorded by OnBeRequestedKickAllGuestsEvent and shown by
        /// ShowKickedByHostDialog once the self avatar next finishes loading.
        /// </summary>
        private BeKickedType beKickedType;
        /// <summary>
        /// Set in Start; OnEnable checks it because Unity calls OnEnable before Start, when the
        /// dictionaries do not exist yet.
        /// </summary>
        private bool isStartd;
        private VRMeetingAvatarDynamicManager vrMeetingAvatarDynamicManager;
        /// <summary>
        /// Raised while UnloadUnusedAssetAsync is waiting for or running
        /// Resources.UnloadUnusedAssets.
        /// </summary>
        private bool unloadingUnusedAsset;
        /// <summary>
        /// Handle of the running UpdateOtherAvatarDynamicCoroutine; null means it is not running,
        /// which Start/StopOtherAvatarDynamicUpdate use as their guard.
        /// </summary>
        private IEnumerator updateOtherAvatarSettingCoroutine;
        private IEnumerator lowUpdateOtherAvatarPoseCoroutine;
        /// <summary>
        /// Pose state read by CheckHandsShouldInIdle, which only runs the hand-idle test while it
        /// is Sit or LowSit.
        /// </summary>
        private AvatarPoseState currentSelfAvatarPoseState;
        /// <summary>
        /// Per-hand result of the hand-idle-region test in CheckHandsShouldInIdle; each one feeds
        /// that hand's forced-idle decision in Update.
        /// </summary>
        private bool leftHandInIdlePosition;
        private bool rightHandInIdlePosition;
        private GameObject leftCube;
        private GameObject rightCube;
        /// <summary>
        /// Hysteresis timers for the idle region: a hand must stay inside for more than 1 s before
        /// its flag turns on, and outside for more than 1 s before it turns off.
        /// </summary>
        private float leftHandInIdlePosTime;
        private float leftHandOutOfIdlePosTime;
        private float rightHandInIdlePosTime;
        private float rightHandOutOfIdlePosTime;
        /// <summary>
        /// When true, CheckHandsShouldInIdle draws cubes showing the idle regions.
        /// </summary>
        private bool debugHandIdleRegion;
        /// <summary>
        /// Controller state refreshed each frame by CheckControllerLossTracking and
        /// CheckControllerFarAway; any of these being true can force that hand idle.
        /// </summary>
        private bool isLeftControllerLossTracking;
        private bool isRightControllerLossTracking;
        private bool isLeftControllerTooFar;
        private bool isRightControllerTooFar;
        /// <summary>
        /// Updated by OnInputFocusChanged; while false, Update forces both self hands idle
        /// regardless of the other conditions.
        /// </summary>
        private bool inFocus = true;
        /// <summary>
        /// Idle-region box in the avatar's local space, measured from the upper-arm bone. The
        /// controller must be more than 0.2 below it, within 0.15 sideways and within 0.55 forward
        /// or back.
        /// </summary>
        private float shoulderYOffset = 0.2f;
        private float shoulderXRange = 0.15f;
        private float shoulderZRange = 0.55f;

        /// <summary>
        /// Stored unscaled, in metres of the camera rig's local space; the public getter multiplies
        /// it by the rig's current scale.
        /// </summary>
        private float standPoseHmdHeight = DefaultUserHeight;
        /// <summary>
        /// World-scaled stand height. For example, a stored 1.7 with a rig lossy y scale of 1.1
        /// reads as 1.87. The setter stores the value as given and, unlike SetStandHeight, does not
        /// copy it to the user data.
        /// </summary>
        public float StandPoseHmdHeight
        {
            get { return standPoseHmdHeight * VRSystem.instance.CameraRigRoot.transform.lossyScale.y; }
            set { standPoseHmdHeight = value; }
        }

        /// <summary>
        /// Avatar-height to player-height ratios computed by FitUserIntoAvatar;
        /// AdjustCameraRigScale uses one of them as the uniform rig scale.
        /// </summary>
        private float heightRatioAvatarToPlayerStandPose = 1.0f;
        private float heightRatioAvatarToPlayerSitPose = 1.0f;
        /// <summary>
        /// World-scaled sit height. With nothing recorded it returns StandPoseHmdHeight × 0.8,
        /// which is already scaled, so it is not multiplied a second time.
        /// </summary>
        public float SitPoseHmdHeight
        {
            get
            {
                if (sitPoseHmdHeight == null)
                {
                    return StandPoseHmdHeight * SitToStandHeightDefaultFactor;
                }
                return sitPoseHmdHeight.Value * VRSystem.instance.CameraRigRoot.transform.lossyScale.y;
            }
        }

        /// <summary>
        /// Divides the scaled value back by the rig scale, giving the stored metres: 1.87 / 1.1 =
        /// 1.7.
        /// </summary>
        public float UnscaledStandPoseHmdHeight
        {
            get { return StandPoseHmdHeight / VRSystem.instance.CameraRigRoot.transform.lossyScale.y; }
        }

        /// <summary>
        /// With no recorded sit height this comes out as the unscaled stand height × 0.8, since the
        /// scale cancels.
        /// </summary>
        public float UnscaledSitPoseHmdHeight
        {
            get { return SitPoseHmdHeight / VRSystem.instance.CameraRigRoot.transform.lossyScale.y; }
        }

        /// <summary>
        /// Rescales the rig only when the value actually changes, because the mode decides between
        /// the stand and sit ratios.
        /// </summary>
        public bool IsEnableAlwaysStandMode
        {
            get
            {
                return isEnableAlwaysStandMode;
            }
            set
            {
                if (isEnableAlwaysStandMode != value)
                {
                    isEnableAlwaysStandMode = value;
                    AdjustCameraRigScale();
                }
            }
        }

        /// <summary>
        /// Written every frame by VRMeetingHMDHeightAdjuster. A change only rescales the rig while
        /// always-stand mode is on, because otherwise AdjustCameraRigScale uses the stand ratio no
        /// matter what.
        /// </summary>
        public bool IsSitPoseDetected
        {
            get { return isSitPoseDetected; }
            set
            {
                if (isSitPoseDetected != value)
                {
                    isSitPoseDetected = value;
                    if (isEnableAlwaysStandMode)
                    {
                        AdjustCameraRigScale();
                    }
                }
            }
        }

        /// <summary>
        /// Reads as null while there is no loaded self avatar, even if an older position is still
        /// cached.
        /// </summary>
        public Vector3? PlayerLeftElbowPosition
        {
            get
            {
                if (selfAvatar == null) return null;
                return playerLeftElbowPosition;
            }
            // The setter unwraps value, so callers must assign a non-null position.
            set { playerLeftElbowPosition = value.Value; }
        }
        public Vector3? PlayerRightElbowPosition
        {
            get
            {
                if (selfAvatar == null) return null;
                return playerRightElbowPosition;
            }
            set { playerRightElbowPosition = value.Value; }
        }

        /// <summary>
        /// Null until the local avatar's model has loaded; UnloadedSelfAvatar covers the period
        /// before that.
        /// </summary>
        public VRMeetingAvatar SelfAvatar
        {
            get { return selfAvatar; }
        }

        public VRMeetingAvatar UnloadedSelfAvatar
        {
            get { return unloadedSelfAvatar; }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; changes made through it change the manager's
        /// own state.
        /// </summary>
        public Dictionary<string, VRMeetingAvatar> OtherPlayersAvatars
        {
            get { return otherPlayersAvatars; }
        }

        public Dictionary<string, VRMeetingAvatar> UnloadedOtherPlayersAvatars
        {
            get { return unloadedOtherPlayersAvatars; }
        }

        /// <summary>
        /// Created in Start; these return null before Start has run.
        /// </summary>
        public VRMeetingHMDHeightAdjuster HMDHeightAdjuster { get { return hmdHeightAdjuster; } }
        public UserHeightDetector UserHeightDetector { get { return userHeightDetector; } }
        public VRMeetingAvatarDebugInfoHandler DebugInfoHandler { get { return debugInfoHandler; } }

        public bool IsDisableSelfAvatarIdle
        {
            get { return isDisableSelfAvatarIdle; }
            set { isDisableSelfAvatarIdle = value; }
        }

        public bool IsForceSelfAvatarToIdle
        {
            get { return isForceSelfAvatarToIdle; }
            set { isForceSelfAvatarToIdle = value; }
        }

        /// <summary>
        /// Builds the local avatar unless the current one, loaded or still generating, already uses
        /// the same avatar data, compared with ==. Otherwise it destroys any existing self avatar,
        /// creates fresh tracking transforms under this manager, and builds the avatar from the
        /// current avatar data, or from avatar index 0 when there is none. The build may finish
        /// later; the load callback then publishes the avatar as selfAvatar.
        /// </summary>
        public void CreateSelfAvatar(int avatarIndex, Vector3 spawnPosition, Quaternion spawnRotation, bool isCombineMesh = false, bool isCombineShadowMesh = false, bool isPushElbowOffsetTowardOut = false)
        {
            VRMeetingAvatar unloadedAvatar = null;
            if (unloadedSelfAvatar != null)
            {
                unloadedAvatar = unloadedSelfAvatar;
            }
            else if (selfAvatar != null)
            {
                unloadedAvatar = selfAvatar;
            }
            // The loaded avatar is only considered when no unloaded one exists, so a pending
            // avatar takes precedence in this check.
            if (unloadedAvatar != null && unloadedAvatar.NewGenAvatarData == VRMeetingAvatarCreatorManager.instance.CurrentAvatarData)
            {
                Debug.Log("[VRMeetingAvatarManager::CreateSelfAvatar] Self avatar already exists. Don't create it again.");
                return;
            }

            // Also notifies the dynamic manager through DestroySelfAvatar, even when there was
            // nothing to destroy.
            DestroySelfAvatar();

            // The local profile id names the root GameObject and lets
            // CreateAvatarTrackingTransforms recognise the local user.
            string avatarId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            VRAvatarData avatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;

            Transform root;
            Transform rig;
            Transform hmd;
            Transform leftController;
            Transform rightController;
            Dictionary<VRAvatar.TrackedBodyPart, Transform> trackers;
            // The transforms start at the current headset and controller poses because the id
            // matches the local profile.
            CreateAvatarTrackingTransforms(avatarId, out root, out rig, out hmd, out leftController, out rightController, out trackers);

            bool isNeedToDisplayAvatar = true;

            // Shared Avatar callback
            System.Action<VRMeetingAvatar> onAvatarLoadedCallback = (VRMeetingAvatar avatar) =>
            {
                // Clearing the pending slot before setting selfAvatar keeps Update from feeding
                // the same avatar twice in one frame.
                unloadedSelfAvatar = null;
                selfAvatar = avatar;

                // Must follow the assignment above, because FitUserIntoAvatar reads selfAvatar's
                // avatar data.
                FitUserIntoAvatar();

                AddScreenCaptureNameTag(avatar);

                if (!isNeedToDisplayAvatar)
                {
                    avatar.HideAvatarModel();
                }
                else
                {
                    // The shadow is attached after a 1 s delay; see DelayCreatingFakeShadow.
                    StartCoroutine(DelayCreatingFakeShadow(avatar));

                    // Full-body IK avatars do not get the adaptive IK frequency component; all
                    // other IK types do.
                    if (avatar.avatarController.IKType != IKType.FULLBODYIK)
                    {
                        avatar.avatarObj.AddComponent<AdaptiveIKFrequencyAdjuster>().SetAvatar(avatar.avatarController);
                    }
                }

                EventBus.TriggerEvent(new AvatarLoadedEvent()); // for loading process status.
                // Shows any kick notice recorded while the previous avatar was in use; it does
                // nothing when no kick is pending.
                ShowKickedByHostDialog();

                // Only warns; the large avatar stays in use.
                if (VRMeetingAvatarCreatorManager.instance.CheckIsLargeVrmFile(avatarData))
                {
                    Debug.LogError("[VRMeetingAvatarManager::CreateSelfAvatar] onAvatarLoadedCallback: Large avatar file!!!");
                    EventBus.TriggerEvent(new LargeAvatarFileWarningEvent());
                }

                // Told last, after fitting and name tags, with the loaded avatar object and user
                // id.
                vrMeetingAvatarDynamicManager.OnSelfAvatarCreated(selfAvatar.avatarObj, selfAvatar.userId);
            };

            // Follows the static ForcedBodyCollisionDetection switch at the moment the avatar is
            // created.
            var isNeedCombinePointer = ForcedBodyCollisionDetection;

            VRMeetingAvatar newAvatar;
            if (avatarData != null)
            {
                Debug.Log("AvatarDataManager.CurrentAvatarData id: " + avatarData.Id + " dataType: " + avatarData.DataType);
                // The first argument marks the avatar as local; the callback above is shared by
                // both builder paths.
                var builder = new VRMeetingAvatar.Builder(true, avatarId, root, rig, hmd, leftController, rightController, trackers,
                                                          isNeedToDisplayAvatar, true,
                                                          spawnPosition, spawnRotation,
                                                          isCombineMesh, isCombineShadowMesh, isPushElbowOffsetTowardOut,
                                                          isNeedCombinePointer,
                                                          onAvatarLoadedCallback)
                                                          .SetNewAvatarData(avatarData);
                newAvatar = builder.Create(true);
            }
            else
            {
                // Without current avatar data the local avatar falls back to built-in avatar index
                // 0.
                Debug.LogError("[VRMeetingAvatarManager::CreateSelfAvatar] There is no avatar data and avatar index < 0.");
                var builder = new VRMeetingAvatar.Builder(true, avatarId, root, rig, hmd, leftController, rightController, trackers,
                                                          isNeedToDisplayAvatar, true,
                                                          spawnPosition, spawnRotation,
                                                          isCombineMesh, isCombineShadowMesh, isPushElbowOffsetTowardOut,
                                                          isNeedCombinePointer,
                                                          onAvatarLoadedCallback)
                                                          .SetAvatarIndex(0);
                newAvatar = builder.Create(true);
            }

            // A not-yet-loaded avatar is parked here so Update keeps posing it and a later
            // CreateSelfAvatar or DestroySelfAvatar can find it; the load callback clears this
            // slot.
            if (!newAvatar.IsAvatarLoaded)
            {
                unloadedSelfAvatar = newAvatar;
            }
        }

        /// <summary>
        /// Does nothing until the self avatar has loaded.
        /// </summary>
        public void SetSelfClothColor(Color clothColor)
        {
            if (selfAvatar != null)
            {
                selfAvatar.avatarController.ClothColor = clothColor;
            }
        }

        /// <summary>
        /// Matches the user to the avatar. Ratios are computed from the unscaled heights because
        /// the rig scale is about to be replaced. For example, an avatar 1.6 m tall with a 1.7 m
        /// stand height and the default 1.36 m sit height gives a stand ratio of 0.941 and a sit
        /// ratio of 1.176. The rig is rescaled, then the avatar's sit height and the adjuster's sit
        /// threshold are refreshed. selfAvatar must not be null.
        /// </summary>
        public void FitUserIntoAvatar()
        {
            var playerStandHeight = UnscaledStandPoseHmdHeight * PlayerHeightScaleFactor;
            var playerSitHeight = UnscaledSitPoseHmdHeight * PlayerHeightScaleFactor;
            var avatarHeight = selfAvatar.avatarController.AvatarData.Height;
            Debug.Log($"[VRMeetingAvatarManager::FitUserIntoAvatar] playerStandHeight:{playerStandHeight} avatarHeight:{avatarHeight}");
            heightRatioAvatarToPlayerStandPose = avatarHeight / playerStandHeight;
            heightRatioAvatarToPlayerSitPose = avatarHeight / playerSitHeight;

            AdjustCameraRigScale();

            // Written after the rescale, so it uses the rig's new scale. With the example above,
            // 1.36 × 0.941 ≈ 1.28.
            selfAvatar.avatarController.AvatarData.SitHeight = SitPoseHmdHeight;
            hmdHeightAdjuster.UpdateSitDetectingThreshold();
        }

        /// <summary>
        /// Destroys the pending and the loaded self avatar, if present, and clears both slots.
        /// </summary>
        public void DestroySelfAvatar()
        {
            if (unloadedSelfAvatar != null)
            {
                unloadedSelfAvatar.DestroyAvatar();
                unloadedSelfAvatar = null;
            }
            if (selfAvatar != null)
            {
                selfAvatar.DestroyAvatar();
                selfAvatar = null;
            }

            // Called even when no avatar existed, so the dynamic manager sees every destroy
            // request.
            vrMeetingAvatarDynamicManager.OnSelfAvatarDestroyed();
        }

        /// <summary>
        /// Re-measures the stand height from the current head position, then refits the rig and the
        /// sit detection threshold; does nothing without a loaded self avatar.
        /// </summary>
        public void CalibrateSelfAvatar()
        {
            if (selfAvatar == null) return;

            RecordStandPoseHeight();
            FitUserIntoAvatar();
            selfAvatar.avatarController.UpdateSitDetectingThreshold();
        }

        /// <summary>
        /// Stores the raw height here and in the local user's data. It does not refit or rescale;
        /// FitUserIntoAvatar must be called for that.
        /// </summary>
        public void SetStandHeight(float height)
        {
            standPoseHmdHeight = height;
            VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight = height;
        }

        /// <summary>
        /// Like SetStandHeight, this records the values without refitting or rescaling the rig.
        /// </summary>
        public void SetHeights(float standPoseHmdHeight, float sitPoseHmdHeight)
        {
            this.standPoseHmdHeight = standPoseHmdHeight;
            this.sitPoseHmdHeight = sitPoseHmdHeight;
            VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight = standPoseHmdHeight;
            VRMeetingDataManager.instance.UsersData.Me.SitPoseHmdHeight = sitPoseHmdHeight;
        }

        /// <summary>
        /// Measures the head's height above the rig root, divided by the rig scale to get unscaled
        /// metres, and clamps it to 1.3 to 2.0 m. For example, a head at world y 2.0 over a rig at
        /// 0.2 with scale 1.2 gives 1.5 m; a raw 2.4 m would be stored as 2.0 m.
        /// </summary>
        public float RecordStandPoseHeight()
        {
            float MinHeight = 1.3f;
            float MaxHeight = 2.0f;

            standPoseHmdHeight = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y - VRSystem.instance.CameraRigRoot.transform.position.y) / VRSystem.instance.CameraRigRoot.transform.lossyScale.y;
            Debug.Log("[VRMeetingAvatarManager::RecordStandPoseHeight] HMD tracked height (y) = " + standPoseHmdHeight + "m");
            // The clamped value is the one kept and shared through the user data.
            standPoseHmdHeight = Mathf.Clamp(standPoseHmdHeight, MinHeight, MaxHeight);

            VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight = standPoseHmdHeight;
            Debug.Log("[VRMeetingAvatarManager::RecordStandPoseHeight] Stand pose height = " + standPoseHmdHeight + "m" + "  (Note: " + MinHeight + "m <= SPH <= " + MaxHeight + "m)");

            return standPoseHmdHeight;
        }

        /// <summary>
        /// Takes the head's world y divided by the rig scale and limits it against the stand
        /// height. With a 1.7 m stand height, 1.5 m is above 0.8 × 1.7 and becomes the default 1.36
        /// m; 0.7 m is below 0.5 × 1.7 and becomes 0.85 m; 1.1 m is kept as measured.
        /// </summary>
        public float RecordSitPoseHeight()
        {
            var hmdHeight = VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y / VRSystem.instance.CameraRigRoot.transform.lossyScale.y;
            if (hmdHeight > standPoseHmdHeight * SitToStandHeightRatioMax)
            {
                Debug.LogError("[VRMeetingAvatarManager::RecordSitPoseHeight] Sit pose height is too high relative to stand pose height. Stand pose height = " + standPoseHmdHeight + ", sit pose height = " + hmdHeight + ", ratio = " + hmdHeight / standPoseHmdHeight);
                sitPoseHmdHeight = standPoseHmdHeight * SitToStandHeightDefaultFactor;
            }
            else if (hmdHeight < standPoseHmdHeight * SitToStandHeightRatioMin)
            {
                // A sit height that is too low is raised to the minimum ratio, not to the default
                // factor.
                Debug.LogError("[VRMeetingAvatarManager::RecordSitPoseHeight] Sit pose height is too low relative to stand pose height. Stand pose height = " + standPoseHmdHeight + ", sit pose height = " + hmdHeight + ", ratio = " + hmdHeight / standPoseHmdHeight);
                sitPoseHmdHeight = standPoseHmdHeight * SitToStandHeightRatioMin;
            }
            else
            {
                // The value is kept unchanged when it lies within [0.5, 0.8] × the stand height.
                sitPoseHmdHeight = hmdHeight;
            }

            Debug.Log("[VRMeetingAvatarManager::RecordSitPoseHeight] Sit pose height = " + sitPoseHmdHeight + "m");

            VRMeetingDataManager.instance.UsersData.Me.SitPoseHmdHeight = sitPoseHmdHeight.Value;
            return sitPoseHmdHeight.Value;
        }

        /// <summary>
        /// Sets sit height to 0.8 × the stored stand height and shares it through the user data;
        /// the rig is not refitted here.
        /// </summary>
        public float SetDefaultSitPoseHeight()
        {
            sitPoseHmdHeight = standPoseHmdHeight * SitToStandHeightDefaultFactor;
            VRMeetingDataManager.instance.UsersData.Me.SitPoseHmdHeight = sitPoseHmdHeight.Value;
            Debug.Log("[VRMeetingAvatarManager::SetDefaultSitPoseHeight] Sit pose height = " + sitPoseHmdHeight + "m");

            return sitPoseHmdHeight.Value;
        }

        /// <summary>
        /// Recalibrates while seated and keeps the existing gap between stand and sit heights. With
        /// stand 1.7 and sit 1.36 (gap 0.34), a calibrated reading of 1.2 gives sit 1.2 and stand
        /// 1.54. The user data is not updated.
        /// </summary>
        public void CalibrateAtSitPose()
        {
            // The gap has to be read before the fields change, since both Unscaled getters read
            // them.
            var sitPoseMinusStandPoseOffset = UnscaledStandPoseHmdHeight - UnscaledSitPoseHmdHeight;
            sitPoseHmdHeight = hmdHeightAdjuster.UnscaledCalibratedHmdHeight;
            standPoseHmdHeight = sitPoseHmdHeight.Value + sitPoseMinusStandPoseOffset;

            if (selfAvatar != null)
            {
                FitUserIntoAvatar();
                selfAvatar.avatarController.UpdateSitDetectingThreshold();
            }
        }

        /// <summary>
        /// Recalibrates while standing and keeps the gap. With gap 0.34 and a reading of 1.8, stand
        /// becomes 1.8 and sit 1.46.
        /// </summary>
        public void CalibrateAtStandPose()
        {
            var sitPoseMinusStandPoseOffset = UnscaledStandPoseHmdHeight - UnscaledSitPoseHmdHeight;
            standPoseHmdHeight = hmdHeightAdjuster.UnscaledCalibratedHmdHeight;
            sitPoseHmdHeight = standPoseHmdHeight - sitPoseMinusStandPoseOffset;

            if (selfAvatar != null)
            {
                FitUserIntoAvatar();
                selfAvatar.avatarController.UpdateSitDetectingThreshold();
            }
        }

        /// <summary>
        /// Restores the default stand height and forgets the sit height. Nothing is refitted and
        /// the user data is left as it was.
        /// </summary>
        public void ClearCalibrationData()
        {
            standPoseHmdHeight = DefaultUserHeight;
            sitPoseHmdHeight = null;
        }

        /// <summary>
        /// Subscribes the room, voice chat, avatar-state, kick and mute handlers and starts emoji
        /// syncing. StopSyncAndDestroyOtherPlayersAvatars removes exactly the same set.
        /// </summary>
        public void StartSyncOtherPlayersAvatars()
        {
            isSyncOthersAvatars = true;

            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerJoinedSessionEvent>(OnOtherPlayerJoinedVoiceChatSession);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerLeftSessionEvent>(OnOtherPlayerLeftVoiceChatSession);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAvatarPoseStateChangeEvent>(OnOtherAvatarPoseStateChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAvatarIkTypeChangeEvent>(OnOtherAvatarIkTypeChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAvatarEyeTrackingTypeChangeEvent>(OnOtherAvatarEyeTrackingTypeChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAvatarLipSyncTypeChangeEvent>(OnOtherAvatarLipSyncTypeChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerActivateAvatarChangedEvent>(OnOtherPlayerActivateAvatarChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerStandingHeightChangedEvent>(OnOtherPlayerStandingHeightChanged);

            // Kick requests are recorded only while syncing is on, because this subscription is
            // part of the sync set.
            EventBus.StartListeningEvent<HostControlBeRequestedKickAllGuestsEvent>(OnBeRequestedKickAllGuestsEvent);

            EventBus.StartListeningEvent<VoiceChatLocalPlayerMuteStateChangedEvent>(OnLocalMuteEvent);

            emojiAnimationController.StartSyncOtherPlayersAvatars();
        }

        /// <summary>
        /// Removes every subscription made by StartSyncOtherPlayersAvatars, then destroys all
        /// other-player avatars.
        /// </summary>
        public void StopSyncAndDestroyOtherPlayersAvatars()
        {
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerJoinedSessionEvent>(OnOtherPlayerJoinedVoiceChatSession);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerLeftSessionEvent>(OnOtherPlayerLeftVoiceChatSession);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAvatarPoseStateChangeEvent>(OnOtherAvatarPoseStateChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAvatarIkTypeChangeEvent>(OnOtherAvatarIkTypeChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAvatarEyeTrackingTypeChangeEvent>(OnOtherAvatarEyeTrackingTypeChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAvatarLipSyncTypeChangeEvent>(OnOtherAvatarLipSyncTypeChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerActivateAvatarChangedEvent>(OnOtherPlayerActivateAvatarChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerStandingHeightChangedEvent>(OnOtherPlayerStandingHeightChanged);

            EventBus.StopListeningEvent<HostControlBeRequestedKickAllGuestsEvent>(OnBeRequestedKickAllGuestsEvent);

            EventBus.StopListeningEvent<VoiceChatLocalPlayerMuteStateChangedEvent>(OnLocalMuteEvent);

            emojiAnimationController.StopSyncAndDestroyOtherPlayersAvatars();

            // Cleared before the avatars are destroyed, so Update no longer walks the dictionaries
            // being emptied.
            isSyncOthersAvatars = false;
            DestroyOtherPlayersAvatars();
        }


        /// <summary>
        /// Logs a snapshot of the self avatar and each loaded remote avatar; avatars still
        /// generating are not listed.
        /// </summary>
        public void PrintAllAvatarStates()
        {
            Debug.Log("-----------[Avatar States] " + System.DateTime.Now.ToString("HH:mm dd MMMM, yyyy") + "-----------");

            if (selfAvatar != null)
                PrintAvatarState(selfAvatar);

            // Iterates a copy of the keys.
            List<string> userIds = new List<string>(otherPlayersAvatars.Keys);
            foreach (var userId in userIds)
                PrintAvatarState(otherPlayersAvatars[userId]);
        }

        /// <summary>
        /// Applies to the self avatar and every loaded remote avatar; avatars still generating are
        /// skipped.
        /// </summary>
        public void ToggleAllAvatarElbowVisualization(bool isActive)
        {
            if (selfAvatar != null)
                selfAvatar.avatarController.ToggleElbowVisualization(isActive);

            foreach (var pair in otherPlayersAvatars)
                pair.Value.avatarController.ToggleElbowVisualization(isActive);
        }
        /// <summary>
        /// Logs nothing when the remote user is no longer in the online user list. The name is
        /// masked with GetHideString before logging.
        /// </summary>
        private void PrintAvatarState(VRMeetingAvatar avatar)
        {
            bool isLocal = avatar.isLocal;
            User user = isLocal ? VRMeetingDataManager.instance.UsersData.Me : VRMeetingDataManager
                    .instance.UsersData.GetOnlineUser(avatar.userId);

            if (user != null)
            {
                Debug.LogFormat("Name: " + SyncStringUtils.GetHideString(user.Profile.Name, 1) + (isLocal ? " (is local)" : ""));
                Debug.Log("Headset Device: " + user.HeadSetDevice);
                Debug.Log("Hand Mode: " + avatar.avatarController.HandMode);
                Debug.Log("User.PoseState: " + user.UserAvatarPoseState);
                Debug.Log("AvatarController.PoseState: " + avatar.avatarController.AvatarPoseState);
                Debug.Log("Stand Pose Height: " + avatar.avatarController.AvatarData.Height);
                Debug.Log("Sit Pose Height: " + avatar.avatarController.AvatarData.SitHeight);
                // The current HMD height is measured relative to the avatar object, not the world
                // origin.
                Debug.Log("Current HMD Height: " + (avatar.hmd.position.y - avatar.avatarObj.transform.position.y));
                Debug.Log("------------------------------------------------------------");
            }
        }

        /// <summary>
        /// Reports whether the user is wearing the headset. Devices other than VRHeadSetDevice.Eyra
        /// count as always present. On Eyra the proximity sensor is read and is enabled first if it
        /// shows no actuation; a reading under 1 counts as present. With no sensor the result is
        /// false, which forces the self avatar idle in Update.
        /// </summary>
        public bool IsUserPresence()
        {
            if (VRSystem.instance.CurrentHeadSetDevice != VRHeadSetDevice.Eyra)
                return true;

            if (ProximitySensor.current != null)
            {
                if (!ProximitySensor.current.IsActuated(0f))
                    InputSystem.EnableDevice(ProximitySensor.current);

                return ProximitySensor.current.distance.ReadValue() < 1f;
            }
            else
                return false;
        }

        // Initial all the avatars when local player has joined the room.
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent eventArg)
        {
            // Runs when the local player enters a room.
            Debug.Log("[VRMeetingAvatarManager::OnPlayerJoinedRoom]");

            // Drops avatars of users who are not in the room list before anything else.
            ClearAvatarsNotInRoom(eventArg.usersId);
            // Must be set before the next call, because StartOtherAvatarDynamicUpdate refuses to
            // start while this flag is false.
            PlayerAlreadyJoinedRoom = true;
            StartOtherAvatarDynamicUpdate();
        }

        /// <summary>
        /// Keeps only avatars whose user is in the given list, and within those removes avatars
        /// whose avatar id has changed. Example: list [a, b] with avatars for a and c destroys c
        /// and checks a. Keys are copied first because destroying changes the dictionaries; an id
        /// present in both dictionaries is visited twice, which is harmless since destroying a
        /// missing id does nothing.
        /// </summary>
        private void ClearAvatarsNotInRoom(string[] inRoomUserIds)
        {
            Debug.Log("[VRMeetingAvatarManager::ClearAvatarsNotInRoom] Clear users' avatars which are not in the room.");
            var idSet = new HashSet<string>();
            foreach (var id in inRoomUserIds)
            {
                idSet.Add(id);
            }

            var avatarsInRoom = new List<string>(unloadedOtherPlayersAvatars.Keys);
            avatarsInRoom.AddRange(otherPlayersAvatars.Keys);
            foreach (var avatarUserId in avatarsInRoom)
            {
                if (!idSet.Contains(avatarUserId))
                {
                    Debug.Log("[VRMeetingAvatarManager::ClearAvatarsNotInRoom] Destroy the avatar who's not in the in room list. User ID: " + avatarUserId);
                    DestroyOtherPlayersAvatar(avatarUserId);
                }
                else
                {
                    DestroyOutdatedAvatar(avatarUserId);
                }
            }
        }

        // Destroy avatars when local player has left the room.
        private void OnPlayerLeftRoom(PlayerLeftRoomEvent eventArg)
        {
            // Stops the dynamic coroutine before destroying, so it does not run over avatars being
            // removed.
            StopOtherAvatarDynamicUpdate();
            DestroyOtherPlayersAvatars();
            PlayerAlreadyJoinedRoom = false;
        }

        /// <summary>
        /// Handles a remote player leaving. The order matters: spatial tracking is stopped while
        /// the avatar can still be found in the dictionary, then the snapshot is unloaded, then the
        /// avatar is destroyed.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent eventArg)
        {
            Debug.Log("[VRMeetingAvatarManager::OnOtherPlayerLeftRoom] On other player left room. Name: " + SyncStringUtils.GetHideString(eventArg.user.Profile.Name, 1) + ", user ID: " + eventArg.user.Profile.Id);

            StopSpatialTrackOtherPlayerAvatar(eventArg.user.Profile.Id);

            VRMeetingAvatarSnapshotManager.instance.UnloadAvatarSnapshot(eventArg.user);

            DestroyOtherPlayersAvatar(eventArg.user.Profile.Id);
        }

        /// <summary>
        /// Waits 5 s, then starts Resources.UnloadUnusedAssets and yields each frame until it
        /// finishes, keeping unloadingUnusedAsset true for the whole time.
        /// </summary>
        private IEnumerator UnloadUnusedAssetAsync()
        {
            unloadingUnusedAsset = true;
            yield return new WaitForSeconds(5f);

            AsyncOperation unloadAsyncOperation = Resources.UnloadUnusedAssets();
            while (!unloadAsyncOperation.isDone)
            {
                yield return null;
            }
            unloadingUnusedAsset = false;
        }

        private void OnDisconnectedToServer(DisconnectedToServerEvent eventArg)
        {
        }

        // Start to sync players' avatar's state and control which objects in scene should be spatial tracked. (Avatar)
        private void OnOtherPlayerJoinedVoiceChatSession(VoiceChatOtherPlayerJoinedSessionEvent eventArg)
        {
            StartSpatialTrackOtherPlayerAvatar(eventArg.playerId);
        }

        // Stop to sync players' avatar's state and control which objects in scene should be spatial tracked. (Avatar)
        private void OnOtherPlayerLeftVoiceChatSession(VoiceChatOtherPlayerLeftSessionEvent eventArg)
        {
            StopSpatialTrackOtherPlayerAvatar(eventArg.playerId);
        }

        /// <summary>
        /// Applies a remote pose change. For a loaded avatar it refreshes the sit height from the
        /// user data, sets the pose, toggles the hand colliders and updates the dynamic handler.
        /// For an avatar still generating it only updates the dynamic handler. An unknown id is
        /// logged.
        /// </summary>
        private void OnOtherAvatarPoseStateChanged(VRMeetingMultiplayerAvatarPoseStateChangeEvent eventArg)
        {
            if ( otherPlayersAvatars.ContainsKey(eventArg.senderPlayerId))
            {
                var targetUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(eventArg.senderPlayerId);
                if(targetUser!= null)
                {
                    otherPlayersAvatars[eventArg.senderPlayerId].avatarController.AvatarData.SitHeight = targetUser.SitPoseHmdHeight;
                }
                otherPlayersAvatars[eventArg.senderPlayerId].avatarController.AvatarPoseState = eventArg.avatarPoseState;

                // Hand colliders are off for Sit and HighSit, while the dynamic handler's sit pose
                // just below is on for Sit and LowSit; the two use different sets of states.
                bool isSittingState = eventArg.avatarPoseState == AvatarPoseState.Sit ||
                                      eventArg.avatarPoseState == AvatarPoseState.HighSit;

                otherPlayersAvatars[eventArg.senderPlayerId].colliderManager.SetColliderEnabled(AvatarColliderType.LeftHandCollider, !isSittingState);
                otherPlayersAvatars[eventArg.senderPlayerId].colliderManager.SetColliderEnabled(AvatarColliderType.RightHandCollider, !isSittingState);

                otherPlayersAvatars[eventArg.senderPlayerId].avatarDynamicHandler?.EnableSitPose(
                    eventArg.avatarPoseState == AvatarPoseState.Sit || eventArg.avatarPoseState == AvatarPoseState.LowSit);
            }
            else if(unloadedOtherPlayersAvatars.ContainsKey(eventArg.senderPlayerId))
            {
                // An unloaded avatar has no controller yet, so only its placeholder handler gets
                // the sit state.
                unloadedOtherPlayersAvatars[eventArg.senderPlayerId].avatarDynamicHandler?.EnableSitPose(
                    eventArg.avatarPoseState == AvatarPoseState.Sit || eventArg.avatarPoseState == AvatarPoseState.LowSit);
            }
            else
            {
                Debug.LogError("[VRMeetingAvatarManager::OnOtherAvatarPoseStateChanged] The player isn't in avatar list. UserId: " + eventArg.senderPlayerId);
            }
        }

        /// <summary>
        /// Only loaded avatars take the new IK type; for avatars still generating the event is
        /// logged and dropped. CheckIfRespawnAvatar can later copy the value from the user data.
        /// </summary>
        private void OnOtherAvatarIkTypeChanged(VRMeetingMultiplayerAvatarIkTypeChangeEvent eventArg)
        {
            if (otherPlayersAvatars.ContainsKey(eventArg.senderPlayerId))
            {
                otherPlayersAvatars[eventArg.senderPlayerId].avatarController.IKType = eventArg.ikType;
            }
            else
            {
                Debug.LogError("[VRMeetingAvatarManager::OnOtherAvatarIkTypeChanged] The player isn't in avatar list. UserId: " + eventArg.senderPlayerId);
            }
        }

        private void OnOtherAvatarEyeTrackingTypeChanged(VRMeetingMultiplayerAvatarEyeTrackingTypeChangeEvent eventArg)
        {
            if (otherPlayersAvatars.ContainsKey(eventArg.senderPlayerId))
            {
                otherPlayersAvatars[eventArg.senderPlayerId].avatarController.EyeTrackingType = eventArg.eyeTrackingType;
            }
            else
            {
                Debug.LogError("[VRMeetingAvatarManager::OnOtherAvatarEyeTrackingTypeChanged] The player isn't in avatar list. UserId: " + eventArg.senderPlayerId);
            }
        }

        private void OnOtherAvatarLipSyncTypeChanged(VRMeetingMultiplayerAvatarLipSyncTypeChangeEvent eventArg)
        {
            if (otherPlayersAvatars.ContainsKey(eventArg.senderPlayerId))
            {
                otherPlayersAvatars[eventArg.senderPlayerId].avatarController.LipSyncType = eventArg.lipSyncType;
            }
            else
            {
                Debug.LogError("[VRMeetingAvatarManager::OnOtherAvatarLipSyncTypeChanged] The player isn't in avatar list. UserId: " + eventArg.senderPlayerId);
            }
        }

        /// <summary>
        /// Starts spatial voice tracking on the avatar's HMD object, for loaded avatars only.
        /// Avatars still generating are tracked from AddOtherPlayersAvatarInternal and their load
        /// callback.
        /// </summary>
        private void StartSpatialTrackOtherPlayerAvatar(string userId)
        {
            VRMeetingAvatar otherAvatarObject = null;
            if (otherPlayersAvatars.TryGetValue(userId, out otherAvatarObject))
            {
                VRMeetingVoiceChatManager.instance.StartSpatialTrackObject(userId, otherAvatarObject.hmd.gameObject);
            }
        }

        private void StopSpatialTrackOtherPlayerAvatar(string userId)
        {
            VRMeetingAvatar otherAvatarObject = null;
            if (otherPlayersAvatars.TryGetValue(userId, out otherAvatarObject))
            {
                VRMeetingVoiceChatManager.instance.StopSpatialTrackObject(userId, otherAvatarObject.hmd.gameObject);
            }
        }

        /// <summary>
        /// Adds or refreshes a remote avatar. When no avatar exists for the user it spawns one.
        /// When DestroyOutdatedAvatar removed a stale one it respawns. Otherwise it downloads the
        /// avatar data and lets CheckIfRespawnAvatar decide between a rebuild and a status refresh.
        /// </summary>
        public void AddOtherPlayersAvatar(string userId, bool isShowAppearVFX, bool isPlaySpawnSound, Vector3 spawnPosiition, Quaternion spawnRotation)
        {
            if ( ! unloadedOtherPlayersAvatars.ContainsKey(userId) &&  ! otherPlayersAvatars.ContainsKey(userId) )
            {
                Debug.Log("[VRMeetingAvatarManager::AddOtherPlayersAvatar] The avatar hasn't been spawned. Spawn it directly. User ID: " + userId);
                AddOtherPlayersAvatarInternal(userId, isShowAppearVFX, isPlaySpawnSound, spawnPosiition, spawnRotation);
                return;
            }

            // When this returns true the old avatar has already been destroyed, so a plain respawn
            // follows.
            bool isDestroyOutdatedAvatar = DestroyOutdatedAvatar(userId);
            if (isDestroyOutdatedAvatar)
            {
                Debug.Log("[VRMeetingAvatarManager::AddOtherPlayersAvatar] The avatar is outdated. Re-spawn it directly. User ID: " + userId);
                AddOtherPlayersAvatarInternal(userId, isShowAppearVFX, isPlaySpawnSound, spawnPosiition, spawnRotation);
                return;
            }

            // Update avatar when avatar is loaded.
            var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            // Stays null only when the user cannot be found online.
            long? avatarId = null;
            if (user != null)
            {
                // long.Parse requires AvatarId to be a numeric string here.
                avatarId = long.Parse(user.AvatarInfo.AvatarId);
            }
            if (avatarId == null)
            {
                Debug.Log("[VRMeetingAvatarManager::AddOtherPlayersAvatar] Can't add avatar since the avatar ID is null. User ID: " + userId);
                return;
            }

            // The reply arrives later, so the avatar may be gone by then; CheckIfRespawnAvatar
            // looks it up again before acting.
            VRMeetingAvatarCreatorManager.instance.DownloadAvatarData((long)avatarId, (requestStatus, avatarData, msg) =>
            {
                if (requestStatus == AvatarDataManager.RequestStatus.Success)
                {
                    CheckIfRespawnAvatar(userId, avatarData, isShowAppearVFX, isPlaySpawnSound, spawnPosiition, spawnRotation);
                }
                else
                {
                    // On failure null avatar data is passed on, so the existing avatar is kept and
                    // only its status is refreshed.
                    Debug.LogError("[VRMeetingAvatarManager::AddOtherPlayersAvatar] Can't download avatar data. Avatar ID: " + avatarId + " status: " + requestStatus + " msg: " + msg);

                    // Apply default avatar if it can't be downloaded.
                    CheckIfRespawnAvatar(userId, null, isShowAppearVFX, isPlaySpawnSound, spawnPosiition, spawnRotation);
                }
            }, true);
        }

        /// <summary>
        /// Called after the avatar data download. If no avatar exists for the user any more,
        /// nothing happens. A differing UpdateTime triggers a full rebuild; matching or missing
        /// data only copies IK, eye-tracking, lip-sync and pose state from the user data and
        /// rebroadcasts BRB mode.
        /// </summary>
        private void CheckIfRespawnAvatar(string userId, VRAvatarData avatarData, bool isShowAppearVFX, bool isPlaySpawnSound, Vector3 spawnPosiition, Quaternion spawnRotation)
        {
            VRMeetingAvatar otherPlayerAvatar = null;
            if ( unloadedOtherPlayersAvatars.ContainsKey(userId) )
            {
                otherPlayerAvatar = unloadedOtherPlayersAvatars[userId];
            }
            else if ( otherPlayersAvatars.ContainsKey(userId) )
            {
                otherPlayerAvatar = otherPlayersAvatars[userId];
            }
            // The original avatar has been destroyed.
            if (otherPlayerAvatar == null)
            {
                Debug.Log("[VRMeetingAvatarManager::CheckIfRespawnAvatar] Avatar has been destroyed. Don't update it. User ID: " + userId);
                return;
            }

            Debug.Log("[VRMeetingAvatarManager::CheckIfRespawnAvatar] avatar.UpdateTime: " + otherPlayerAvatar.UpdateTime);
            Debug.Log("[VRMeetingAvatarManager::CheckIfRespawnAvatar] avatarData.UpdateTime: " + avatarData?.UpdateTime);


            // For example, an avatar built from data with one UpdateTime that now downloads with a
            // newer UpdateTime is destroyed and rebuilt.
            if (avatarData != null && otherPlayerAvatar.UpdateTime != avatarData.UpdateTime)
            {
                Debug.Log("[VRMeetingAvatarManager::CheckIfRespawnAvatar] Update avatar since it is outdated. User ID: " + userId);
                // The voice chat manager is notified before the avatar is destroyed and rebuilt.
                VRMeetingVoiceChatManager.instance.KeepOtherPlayerVoiceObject(userId);

                DestroyOtherPlayersAvatar(userId);
                AddOtherPlayersAvatarInternal(userId, isShowAppearVFX, isPlaySpawnSound, spawnPosiition, spawnRotation);
            }
            else
            {
                Debug.Log("[VRMeetingAvatarManager::CheckIfRespawnAvatar] Update avatar status. User ID: " + userId + ", VRAvatarController: " + otherPlayerAvatar.avatarController);
                var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
                if (otherPlayerAvatar.avatarController != null && user != null)
                {
                    // Re-applies state that the change events drop while an avatar is still
                    // generating.
                    otherPlayerAvatar.avatarController.IKType = user.AvatarInfo.IkType;
                    otherPlayerAvatar.avatarController.EyeTrackingType = user.AvatarInfo.EyeTrackingType;
                    otherPlayerAvatar.avatarController.LipSyncType = user.AvatarInfo.LipSyncType;
                    otherPlayerAvatar.avatarController.AvatarPoseState = user.UserAvatarPoseState;
                }
                if (user != null)
                {
                    EventBus.TriggerEvent(new OnOtherPlayerBRBModeChangedEvent(userId, user.IsBRBMode));
                }
            }
        }

        /// <summary>
        /// Returns true after destroying the user's avatar when none is held, when the user is no
        /// longer online, or when the user's avatar id differs from the avatar's. For example, an
        /// avatar built with id 42 whose user now reports "57" is destroyed. An empty id parses to
        /// null, and two nulls compare equal, so an id-less avatar for an id-less user is kept.
        /// </summary>
        private bool DestroyOutdatedAvatar(string userId)
        {
            var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            long? tempAvatarID = null;

            if (user != null)
            {
                Debug.Log("[VRMeetingAvatarManager::DestroyOutdatedAvatar] Avatar id to parse: " + user.AvatarInfo.AvatarId);

                if (!string.IsNullOrEmpty(user.AvatarInfo.AvatarId))
                    tempAvatarID = long.Parse(user.AvatarInfo.AvatarId);
            }

            // The pending avatar takes precedence over a loaded one for the same id.
            VRMeetingAvatar otherPlayerAvatar = null;
            if ( unloadedOtherPlayersAvatars.ContainsKey(userId) )
            {
                otherPlayerAvatar = unloadedOtherPlayersAvatars[userId];
            }
            else if ( otherPlayersAvatars.ContainsKey(userId) )
            {
                otherPlayerAvatar = otherPlayersAvatars[userId];
            }
            // The original avatar has been destroyed.
            if (otherPlayerAvatar == null)
            {
                Debug.Log("[VRMeetingAvatarManager::DestroyOutdatedAvatar] The avatar is null. User ID: " + userId);
                // Destroying an id that is not held still runs the emptiness check, which can stop
                // the dynamic update.
                DestroyOtherPlayersAvatar(userId);
                return true;
            }

            // Make sure avatar is the newset version.
            if (user == null)
            {
                Debug.Log("[VRMeetingAvatarManager::ClearAvatarsNotInRoom] Destroy the avatar who's profile can't be got from UsersData. User ID: " + userId);
                DestroyOtherPlayersAvatar(userId);
                return true;
            }
            else if (otherPlayerAvatar.AvatarId != tempAvatarID)
            {
                Debug.Log("[VRMeetingAvatarManager::ClearAvatarsNotInRoom] Destroy the avatar who's avatar ID has changed. User ID: " + userId + ", original avatar ID: " + otherPlayerAvatar.AvatarId + ", new ID: " + tempAvatarID);
                DestroyOtherPlayersAvatar(userId);
                return true;
            }
            // False means the avatar is still current and nothing was destroyed.
            return false;
        }

        /// <summary>
        /// Spawns a remote avatar for an online user, placed at the user's latest network pose. It
        /// builds by avatar id when the user has one and by avatar index otherwise, each with a
        /// dynamic handler. A not-yet-loaded avatar is registered as unloaded, given a name card
        /// when it has a handler, and queued for generation; the load callback then promotes it.
        /// </summary>
        private void AddOtherPlayersAvatarInternal(string userId, bool isShowAppearVFX, bool isPlaySpawnSound, Vector3 spawnPosiition, Quaternion spawnRotation)
        {
            // Users not in the online list get no avatar, which also stops respawns for players
            // who have just left.
            var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (user == null)
            {
                Debug.Log("[VRMeetingAvatarManager::AddOtherPlayersAvatarInternal] The user of the avatar being created isn't in the room. UserID: " + userId);
                return;
            }

            Transform root;
            Transform rig;
            Transform hmd;
            Transform leftController;
            Transform rightController;
            Dictionary<VRAvatar.TrackedBodyPart, Transform> trackers;
            // Seeded from the latest network pose so the avatar appears where the player is.
            CreateAvatarTrackingTransforms(userId, out root, out rig, out hmd,
                                           out leftController, out rightController, out trackers);

            bool isNeedToDisplayAvatar = true;
            if (!isNeedToDisplayAvatar)
            {
                isShowAppearVFX = false;
            }

            // Shared Avatar callback
            System.Action<VRMeetingAvatar> onAvatarLoadedCallback = (VRMeetingAvatar avatar) =>
            {
                Debug.Log("[VRMeetingAvatarManager::AddOtherPlayersAvatarInternal] Remove unloadedOtherPlayersAvatars for userId: " + userId);
                // Removed from the pending dictionary and the generation queue before the loaded
                // dictionary receives it. Dictionary.Add requires that no loaded entry for this
                // user exists yet.
                unloadedOtherPlayersAvatars.Remove(userId);
                avatarGenerationScheduler.RemoveAvatar(avatar);

                Debug.Log("[VRMeetingAvatarManager::AddOtherPlayersAvatarInternal] Add otherPlayersAvatars for userId: " + userId);
                otherPlayersAvatars.Add(userId, avatar);
                // Hands the loaded avatar to the dynamic manager's sorting list.
                vrMeetingAvatarDynamicManager.AddSortingAvatar(avatar);

                if (isNeedToDisplayAvatar)
                {
                    // Name card and shadow are both added after a 1 s delay.
                    StartCoroutine(DelayCreatingNameCard(avatar));
                    StartCoroutine(DelayCreatingFakeShadow(avatar));
                    if (avatar.avatarController.IKType != IKType.FULLBODYIK)
                    {
                        avatar.avatarObj.AddComponent<AdaptiveIKFrequencyAdjuster>().SetAvatar(avatar.avatarController);
                    }
                }
                else
                {
                    avatar.HideAvatarModel();
                }

                // Tracking is restarted on the loaded avatar's own HMD transform.
                VRMeetingVoiceChatManager.instance.StartSpatialTrackObject(userId, avatar.hmd.gameObject);
            };

            VRMeetingAvatar otherPlayerAvatar;
            if (!string.IsNullOrEmpty(user.AvatarInfo.AvatarId))
            {
                Debug.LogError("AddOtherPlayersAvatarInternal userId: " + userId + " avatarId: " + user.AvatarInfo.AvatarId);
                // Remote avatars are built with mesh and shadow combining on, and the elbow push
                // and pointer combining off.
                var builder = new VRMeetingAvatar.Builder(false, userId, root, rig, hmd, leftController, rightController, trackers, isShowAppearVFX, isPlaySpawnSound, spawnPosiition, spawnRotation, true, true, false, false, onAvatarLoadedCallback)
                    .SetAvatarId(long.Parse(user.AvatarInfo.AvatarId))
                    .SetAvatarDynamicHandler(AvatarDynamicHandler.CreateAvatarDynamicHandler(userId, vrMeetingAvatarDynamicManager));
                otherPlayerAvatar = builder.Create(false);
            }
            else
            {
                // Reached when the user has no avatar id; the built-in avatar at this index is
                // used.
                int avatarIndex = user.AvatarInfo.AvatarIndex;
                var builder = new VRMeetingAvatar.Builder(false, userId, root, rig, hmd, leftController, rightController, trackers, isShowAppearVFX, isPlaySpawnSound, spawnPosiition, spawnRotation, true, true, false, false, onAvatarLoadedCallback)
                    .SetAvatarIndex(avatarIndex)
                    .SetAvatarDynamicHandler(AvatarDynamicHandler.CreateAvatarDynamicHandler(userId, vrMeetingAvatarDynamicManager));
                otherPlayerAvatar = builder.Create(false);
            }

            // Avatars that load synchronously skip this block; their load callback has already
            // registered them.
            if (!otherPlayerAvatar.IsAvatarLoaded)
            {
                if(otherPlayerAvatar.avatarDynamicHandler != null)
                {
                    // AddNameCard returns an existing card, so adding one here to the placeholder
                    // does not lead to a second card from DelayCreatingNameCard later.
                    AddNameCard(otherPlayerAvatar);
                    // In non-VR mode the card and handler face the 2D view camera rather than a
                    // headset.
                    if (otherPlayerAvatar.nameCardController != null && VRSystem.instance.IsNonVRMode)
                    {
                        var OnlineRoomStateCanvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
                        if (OnlineRoomStateCanvasController != null && OnlineRoomStateCanvasController.ViewCamera != null)
                        {
                            otherPlayerAvatar.nameCardController.SetFaceTarget(OnlineRoomStateCanvasController.ViewCamera.transform);
                            otherPlayerAvatar.avatarDynamicHandler.SetFaceTarget(OnlineRoomStateCanvasController.ViewCamera.transform);
                        }
                    }
                    VRMeetingVoiceChatManager.instance.StartSpatialTrackObject(userId, otherPlayerAvatar.hmd.gameObject);
                }
                Debug.Log("[VRMeetingAvatarManager::AddOtherPlayersAvatarInternal] Add unloadedOtherPlayersAvatars for userId: " + userId);
                unloadedOtherPlayersAvatars.Add(userId, otherPlayerAvatar);
                // The dynamic manager learns of the avatar before generation is scheduled.
                vrMeetingAvatarDynamicManager.OnOtherAvatarAdded(otherPlayerAvatar);

                // Does nothing if the coroutine already runs or the local player has not joined
                // the room.
                StartOtherAvatarDynamicUpdate();
                AddAvatarToGenerationScheduler(otherPlayerAvatar);
            }
        }

        /// <summary>
        /// Waits 1 s, then adds the blob shadow.
        /// </summary>
        private IEnumerator DelayCreatingFakeShadow(VRMeetingAvatar avatar)
        {
            Debug.Log("[VRMeetingAvatarManager::DelayCreatingFakeShadow]");
            yield return new WaitForSeconds(1f);
            CreateFakeShadow(avatar);
        }

        /// <summary>
        /// Parents an avatar shadow effect 0.1 above the avatar root and registers it with the
        /// dynamic handler, if there is one. It skips avatars whose object was destroyed during the
        /// delay.
        /// </summary>
        private void CreateFakeShadow(VRMeetingAvatar avatar)
        {
            Debug.Log("[VRMeetingAvatarManager::CreateFakeShadow]");
            if (avatar.avatarObj != null)
            {
                var fakeShadowObj = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.VFXPrefabsCategory.avatarShadowVFXPrefab);
                fakeShadowObj.transform.SetParent(avatar.avatarObj.transform);
                fakeShadowObj.transform.localPosition = new Vector3(0, 0.1f, 0);
                fakeShadowObj.transform.localRotation = Quaternion.identity;

                avatar.avatarDynamicHandler?.SetFakeShadow(fakeShadowObj);
            }
        }

        /// <summary>
        /// Waits 1 s, then adds the name card and a screen capture name tag; in non-VR mode the
        /// card faces the 2D view camera.
        /// </summary>
        private IEnumerator DelayCreatingNameCard(VRMeetingAvatar avatar)
        {
            yield return new WaitForSeconds(1f);
            var nameCardController = AddNameCard(avatar);
            AddScreenCaptureNameTag(avatar);

            if (nameCardController != null && VRSystem.instance.IsNonVRMode == true)
            {
                var OnlineRoomStateCanvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
                if (OnlineRoomStateCanvasController != null && OnlineRoomStateCanvasController.ViewCamera != null)
                {
                    nameCardController.SetFaceTarget(OnlineRoomStateCanvasController.ViewCamera.transform);
                }
            }
        }

        /// <summary>
        /// Creates, fills and opens a name card under the avatar's root and returns it. It returns
        /// the existing card if one is set, and null for a null avatar or for a user that cannot be
        /// found.
        /// </summary>
        public NameCardController AddNameCard(VRMeetingAvatar avatar)
        {
            if (avatar == null)
                return null;

            var userId = avatar.userId;
            if (avatar.nameCardController != null)
                return avatar.nameCardController;

            var nameCardObj = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.nameCardPrefab);
            nameCardObj.transform.parent = avatar.root;

            // The local avatar reads the local user; remote avatars read the online user list.
            User user = avatar.isLocal ? VRMeetingDataManager.instance.UsersData.Me : VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (user == null)
                return null;

            // Setup name card.
            UserProfile userProfile = user.Profile;
            VRHeadSetDevice userDevice = user.HeadSetDevice;
            NameCardController nameCardController = nameCardObj.GetComponent<NameCardController>();
            nameCardController.SetName(userProfile.Name);
            nameCardController.SetId(userProfile.Id);
            nameCardController.SetDevice(userDevice);
            if (avatar.avatarObj != null)
                nameCardController.SetAvatarTransform(avatar.avatarObj);
            // The card's mute, BRB and 360 media indicators are initialised from the current user
            // state.
            nameCardController.InitializeMuteStatue();
            nameCardController.SetIsBRBMode(user.IsBRBMode);
            nameCardController.SetIsPlaying360Video(user.IsPlaying360Video);
            nameCardController.SetIsPlaying360Image(user.IsPlaying360Image);

            nameCardController.Open();
            avatar.avatarDynamicHandler?.SetNameCard(nameCardController);

            // Storing the card makes later calls return it instead of creating another.
            avatar.nameCardController = nameCardController;
            return nameCardController;
        }

        /// <summary>
        /// Add screen name tag for the avatar
        /// </summary>
        /// <param name="avatar"></param>
        public void AddScreenCaptureNameTag(VRMeetingAvatar avatar)
        {
            // Nothing is created for a null avatar or for a user that cannot be found.
            if (avatar == null)
                return;

            var userDataManager = VRMeetingDataManager.instance.UsersData;
            var user = avatar.isLocal ? userDataManager.Me : userDataManager.GetOnlineUser(avatar.userId);
            if (user == null)
                return;

            // No check for an existing tag is made, so each call creates a new one.
            var obj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ToolPrefabsCategory.screenCaptureNameTagPrefab);
            var controller = obj.GetComponent<ScreenCaptureNameTagController>();
            controller.InitWithUserAndAvatar(user, avatar);
        }

        /// <summary>
        /// Copies the in-region chair prefab settings into VRAvatarManager's own type. When the
        /// source array is null the previous settings stay.
        /// </summary>
        public void InitChairInRegionPrefabSettings()
        {
            if (VRMeetingPrefabManager.instance.PropPrefabsCategory.chairInRegionPrefabSettings != null)
            {
                var chairSettings = new VRAvatarManager.ChairPrefabSetting[VRMeetingPrefabManager.instance.PropPrefabsCategory.chairInRegionPrefabSettings.Length];
                for (int i = 0; i < VRMeetingPrefabManager.instance.PropPrefabsCategory.chairInRegionPrefabSettings.Length; i++)
                {
                    var setting = new VRAvatarManager.ChairPrefabSetting();
                    setting.chairPrefab = VRMeetingPrefabManager.instance.PropPrefabsCategory.chairInRegionPrefabSettings[i].chairPrefab;
                    setting.chairAppearVFXPrefab = VRMeetingPrefabManager.instance.PropPrefabsCategory.chairInRegionPrefabSettings[i].chairAppearVFXPrefab;
                    setting.chairDisappearVFXPrefab = VRMeetingPrefabManager.instance.PropPrefabsCategory.chairInRegionPrefabSettings[i].chairDisappearVFXPrefab;

                    chairSettings[i] = setting;
                }
                VRAvatarManager.instance.ChairPrefabSettings = chairSettings;
            }
        }

        /// <summary>
        /// Destroys every remote avatar, pending ones first. Keys are copied because each destroy
        /// removes entries.
        /// </summary>
        private void DestroyOtherPlayersAvatars()
        {
            var tempUnloadedUserIdList = new List<string>(unloadedOtherPlayersAvatars.Keys);
            foreach (var userId in tempUnloadedUserIdList)
            {
                DestroyOtherPlayersAvatar(userId);
            }
            var userIds = new List<string>(otherPlayersAvatars.Keys);
            foreach (var userId in userIds)
            {
                DestroyOtherPlayersAvatar(userId);
            }
        }

        /// <summary>
        /// Removes the user's avatar from whichever dictionaries hold it. A pending avatar is also
        /// taken out of the generation queue. The dynamic manager is notified before each
        /// DestroyAvatar. An unknown id only runs the final emptiness check.
        /// </summary>
        public void DestroyOtherPlayersAvatar(string userId)
        {
            VRMeetingAvatar avatar = null;
            if (unloadedOtherPlayersAvatars.ContainsKey(userId))
            {
                avatarGenerationScheduler.RemoveAvatar(unloadedOtherPlayersAvatars[userId]);
                avatar = unloadedOtherPlayersAvatars[userId];
                vrMeetingAvatarDynamicManager.OnOtherAvatarRemoved(avatar);

                Debug.Log("[VRMeetingAvatarManager::DestroyOtherPlayersAvatar] Destroy avatar (in unloadedOtherPlayersAvatars) for userId: " + userId);
                avatar.DestroyAvatar();

                Debug.Log("[VRMeetingAvatarManager::DestroyOtherPlayersAvatar] Remove unloadedOtherPlayersAvatars for userId: " + userId);
                unloadedOtherPlayersAvatars.Remove(userId);
            }
            if (otherPlayersAvatars.ContainsKey(userId))
            {
                avatar = otherPlayersAvatars[userId];
                vrMeetingAvatarDynamicManager.OnOtherAvatarRemoved(avatar);

                Debug.Log("[VRMeetingAvatarManager::DestroyOtherPlayersAvatar] Destroy avatar (in otherPlayersAvatars) for userId: " + userId);
                avatar.DestroyAvatar();

                Debug.Log("[VRMeetingAvatarManager::DestroyOtherPlayersAvatar] Remove otherPlayersAvatars for userId: " + userId);
                otherPlayersAvatars.Remove(userId);
            }

            // Stop updating if there are no other avatars in the room.
            if (otherPlayersAvatars.Count == 0 && unloadedOtherPlayersAvatars.Count == 0)
            {
                // With both dictionaries empty the update coroutine stops and the dummy full-body
                // image textures are deleted.
                StopOtherAvatarDynamicUpdate();
                DummyFullBodyImage.DeleteTextureDataDirectory();
            }
        }

        /// <summary>
        /// Queues one release of unused assets after 1 s; further calls while one is pending are
        /// ignored.
        /// </summary>
        private void DelayReleaseUnusedAssets()
        {
            if (releaseUnusedAssetCoroutine != null)
                return;

            releaseUnusedAssetCoroutine = ReleaseUnusedAssetCoroutine();
            StartCoroutine(releaseUnusedAssetCoroutine);
        }

        private IEnumerator ReleaseUnusedAssetCoroutine()
        {
            yield return new WaitForSeconds(1f);
            ResourceUtils.UnloadUnusedAssets(nameof(VRMeetingAvatarManager) + " " + nameof(ReleaseUnusedAssetCoroutine));
            // Clearing the handle lets the next request queue a new release.
            releaseUnusedAssetCoroutine = null;
        }

        /// <summary>
        /// Builds a tracking hierarchy under this manager: a root named after the user id holding
        /// CameraRig, HMD, two controllers and nine tracker transforms. For the local user the HMD
        /// and controllers copy the current device poses. For a remote user they copy the latest
        /// network pose when one is available, including each sample's timestamp. Trackers start at
        /// the root's origin.
        /// </summary>
        public void CreateAvatarTrackingTransforms(string userId,out Transform root, out Transform rig, out Transform hmd,
                                                   out Transform leftController, out Transform rightController,
                                                   out Dictionary<VRAvatar.TrackedBodyPart, Transform> trackers)
        {
            root = new GameObject(userId).transform; root.parent = transform;
            rig = new GameObject("CameraRig").transform; rig.parent = root;

            hmd = new GameObject("HMD").transform; hmd.parent = root;
            // InputTransformData carries the sample timestamp for remote poses.
            var hmdTransformData = hmd.gameObject.AddComponent<VRAvatar.InputTransformData>();

            leftController = new GameObject("Left Controller").transform; leftController.parent = root;
            var leftControllerTransformData = leftController.gameObject.AddComponent<VRAvatar.InputTransformData>();

            rightController = new GameObject("Right Controller").transform; rightController.parent = root;
            var rightControllerTransformData = rightController.gameObject.AddComponent<VRAvatar.InputTransformData>();

            var leftArm = new GameObject("Left Arm Tracker").transform; leftArm.parent = root;
            var rightArm = new GameObject("Right Arm Tracker").transform; rightArm.parent = root;
            var leftElbow = new GameObject("Left Elbow Tracker").transform; leftElbow.parent = root;
            var rightElbow = new GameObject("Right Elbow Tracker").transform; rightElbow.parent = root;
            var leftFoot = new GameObject("Left Foot Tracker").transform; leftFoot.parent = root;
            var rightFoot = new GameObject("Right Foot Tracker").transform; rightFoot.parent = root;
            var leftKnee = new GameObject("Left Knee Tracker").transform; leftKnee.parent = root;
            var rightKnee = new GameObject("Right Knee Tracker").transform; rightKnee.parent = root;
            var pelvis = new GameObject("Pelvis Tracker").transform; pelvis.parent = root;

            // The nine keys match the tracker buffers in UpdateSelfAvatarTransformData.
            trackers = new Dictionary<VRAvatar.TrackedBodyPart, Transform>();
            trackers.Add(VRAvatar.TrackedBodyPart.LeftArmTracker, leftArm);
            trackers.Add(VRAvatar.TrackedBodyPart.RightArmTracker, rightArm);
            trackers.Add(VRAvatar.TrackedBodyPart.LeftElbowTracker, leftElbow);
            trackers.Add(VRAvatar.TrackedBodyPart.RightElbowTracker, rightElbow);
            trackers.Add(VRAvatar.TrackedBodyPart.LeftFootTracker, leftFoot);
            trackers.Add(VRAvatar.TrackedBodyPart.RightFootTracker, rightFoot);
            trackers.Add(VRAvatar.TrackedBodyPart.LeftKneeTracker, leftKnee);
            trackers.Add(VRAvatar.TrackedBodyPart.RightKneeTracker, rightKnee);
            trackers.Add(VRAvatar.TrackedBodyPart.PelvisTracker, pelvis);

            // Comparing with the local profile id decides whether this is the local user.
            if (userId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                hmd.position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                hmd.rotation = VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation;

                leftController.position = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                leftController.rotation = VRSystem.instance.LeftControllerManager.ControllerObj.transform.rotation;

                rightController.position = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                rightController.rotation = VRSystem.instance.RightControllerManager.ControllerObj.transform.rotation;
            }
            else
            {
                // Update other player's tracking data.
                TransformData rigData;
                TransformData hmdData;
                TransformData leftControllerData;
                TransformData rightControllerData;
                if (VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(userId, out rigData, out hmdData,
                                                                                  out leftControllerData, out rightControllerData))
                {
                    // Each pose part is applied only if present, so missing parts stay at the
                    // root's origin.
                    if (rigData != null)
                    {
                        rig.position = rigData.position;
                        rig.rotation = rigData.rotation;
                    }

                    if (hmdData != null)
                    {
                        hmd.position = hmdData.position;
                        hmd.rotation = hmdData.rotation;
                        hmdTransformData.Timestamp = hmdData.timestamp;
                    }

                    if (leftControllerData != null)
                    {
                        leftController.position = leftControllerData.position;
                        leftController.rotation = leftControllerData.rotation;
                        leftControllerTransformData.Timestamp = leftControllerData.timestamp;
                    }

                    if (rightControllerData != null)
                    {
                        rightController.position = rightControllerData.position;
                        rightController.rotation = rightControllerData.rotation;
                        rightControllerTransformData.Timestamp = rightControllerData.timestamp;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the self pose buffers from VRSystem each frame, creating them on first use.
        /// Tracker poses are read only after BuildTrackerData has filled the mapping, and only for
        /// arms, feet and pelvis. Elbow and knee entries keep their defaults. A tracker that cannot
        /// be found leaves its buffer at the last copied pose.
        /// </summary>
        private void UpdateSelfAvatarTransformData()
        {
            if (selfRigData == null)
                selfRigData = new TransformData();
            if (selfHmdData == null)
                selfHmdData = new TransformData();
            if (selfLeftControllerData == null)
                selfLeftControllerData = new TransformData();
            if (selfRightControllerData == null)
                selfRightControllerData = new TransformData();
            if (selfTrackerData == null)
            {
                selfTrackerData = new Dictionary<TrackedBodyPart, TransformData>();
                selfTrackerData.Add(TrackedBodyPart.LeftArmTracker, new TransformData());
                selfTrackerData.Add(TrackedBodyPart.RightArmTracker, new TransformData());
                selfTrackerData.Add(TrackedBodyPart.LeftElbowTracker, new TransformData());
                selfTrackerData.Add(TrackedBodyPart.RightElbowTracker, new TransformData());
                selfTrackerData.Add(TrackedBodyPart.LeftFootTracker, new TransformData());
                selfTrackerData.Add(TrackedBodyPart.RightFootTracker, new TransformData());
                selfTrackerData.Add(TrackedBodyPart.LeftKneeTracker, new TransformData());
                selfTrackerData.Add(TrackedBodyPart.RightKneeTracker, new TransformData());
                selfTrackerData.Add(TrackedBodyPart.PelvisTracker, new TransformData());
            }

            // Local player
            selfRigData.position = VRSystem.instance.CameraRigRoot.transform.position;
            // Rig, HMD and controllers record world position, rotation and lossy scale.
            selfRigData.rotation = VRSystem.instance.CameraRigRoot.transform.rotation;
            selfRigData.scale = VRSystem.instance.CameraRigRoot.transform.lossyScale;

            selfHmdData.position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            selfHmdData.rotation = VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation;
            selfHmdData.scale = VRSystem.instance.HmdManager.CameraHeadObj.transform.lossyScale;

            selfLeftControllerData.position = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
            selfLeftControllerData.rotation = VRSystem.instance.LeftControllerManager.ControllerObj.transform.rotation;
            selfLeftControllerData.scale = VRSystem.instance.LeftControllerManager.ControllerObj.transform.lossyScale;

            selfRightControllerData.position = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
            selfRightControllerData.rotation = VRSystem.instance.RightControllerManager.ControllerObj.transform.rotation;
            selfRightControllerData.scale = VRSystem.instance.RightControllerManager.ControllerObj.transform.lossyScale;

            if (bodyPartToTrackerMapping != null)
            {
                // The indexer needs the five keys that BuildTrackerData adds; an empty serial
                // means no tracker for that part.
                var leftArmSerialNum = bodyPartToTrackerMapping[TrackedBodyPart.LeftArmTracker];
                if (!string.IsNullOrEmpty(leftArmSerialNum))
                {
                    var leftArmTracker = VRSystem.instance.TrackerManager.GetTrackerObject(leftArmSerialNum);
                    if (leftArmTracker != null)
                    {
                        selfTrackerData[TrackedBodyPart.LeftArmTracker].position = leftArmTracker.transform.position;
                        selfTrackerData[TrackedBodyPart.LeftArmTracker].rotation = leftArmTracker.transform.rotation;
                        selfTrackerData[TrackedBodyPart.LeftArmTracker].scale = leftArmTracker.transform.lossyScale;
                    }
                }

                var rightArmSerialNum = bodyPartToTrackerMapping[TrackedBodyPart.RightArmTracker];
                if (!string.IsNullOrEmpty(rightArmSerialNum))
                {
                    var rightArmTracker = VRSystem.instance.TrackerManager.GetTrackerObject(rightArmSerialNum);
                    if (rightArmTracker != null)
                    {
                        selfTrackerData[TrackedBodyPart.RightArmTracker].position = rightArmTracker.transform.position;
                        selfTrackerData[TrackedBodyPart.RightArmTracker].rotation = rightArmTracker.transform.rotation;
                        selfTrackerData[TrackedBodyPart.RightArmTracker].scale = rightArmTracker.transform.lossyScale;
                    }
                }

                var leftFootSerialNum = bodyPartToTrackerMapping[TrackedBodyPart.LeftFootTracker];
                if (!string.IsNullOrEmpty(leftFootSerialNum))
                {
                    var leftFootTracker = VRSystem.instance.TrackerManager.GetTrackerObject(leftFootSerialNum);
                    if (leftFootTracker != null)
                    {
                        selfTrackerData[TrackedBodyPart.LeftFootTracker].position = leftFootTracker.transform.position;
                        selfTrackerData[TrackedBodyPart.LeftFootTracker].rotation = leftFootTracker.transform.rotation;
                        selfTrackerData[TrackedBodyPart.LeftFootTracker].scale = leftFootTracker.transform.lossyScale;
                    }
                }

                var rightFootSerialNum = bodyPartToTrackerMapping[TrackedBodyPart.RightFootTracker];
                if (!string.IsNullOrEmpty(rightFootSerialNum))
                {
                    var rightFootTracker = VRSystem.instance.TrackerManager.GetTrackerObject(rightFootSerialNum);
                    if (rightFootTracker != null)
                    {
                        selfTrackerData[TrackedBodyPart.RightFootTracker].position = rightFootTracker.transform.position;
                        selfTrackerData[TrackedBodyPart.RightFootTracker].rotation = rightFootTracker.transform.rotation;
                        selfTrackerData[TrackedBodyPart.RightFootTracker].scale = rightFootTracker.transform.lossyScale;
                    }
                }

                var pelvisSerialNum = bodyPartToTrackerMapping[TrackedBodyPart.PelvisTracker];
                if (!string.IsNullOrEmpty(pelvisSerialNum))
                {
                    var pelvisTracker = VRSystem.instance.TrackerManager.GetTrackerObject(pelvisSerialNum);
                    if (pelvisTracker != null)
                    {
                        selfTrackerData[TrackedBodyPart.PelvisTracker].position = pelvisTracker.transform.position;
                        selfTrackerData[TrackedBodyPart.PelvisTracker].rotation = pelvisTracker.transform.rotation;
                        selfTrackerData[TrackedBodyPart.PelvisTracker].scale = pelvisTracker.transform.lossyScale;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the camera rig to a uniform scale equal to the chosen avatar-to-player ratio. The
        /// sit ratio is used only with always-stand mode on and sitting detected; otherwise the
        /// stand ratio is used. For example, a ratio of 0.941 gives a localScale of (0.941, 0.941,
        /// 0.941).
        /// </summary>
        private void AdjustCameraRigScale()
        {
            float heightRatioAvatarToPlayer;
            if (isEnableAlwaysStandMode && isSitPoseDetected)
                heightRatioAvatarToPlayer = heightRatioAvatarToPlayerSitPose;
            else
                heightRatioAvatarToPlayer = heightRatioAvatarToPlayerStandPose;
            Debug.Log($"[VRMeetingAvatarManager::AdjustCameraRigScale] heightRatioAvatarToPlayer:{heightRatioAvatarToPlayer}");

            // Skips when VRSystem has no camera rig root.
            if ( VRSystem.instance.CameraRigRoot != null )
            {
                VRSystem.instance.CameraRigRoot.transform.localScale = Vector3.one * heightRatioAvatarToPlayer;
            }
        }

        /// <summary>
        /// Initialises the manager. The dictionaries must exist before
        /// VRMeetingAvatarDynamicManager is built, because it keeps references to them. The avatar
        /// system is then given chair and effect prefabs. The recalibrate handler is added and
        /// hooked to pause and state events, and the nested helpers are created.
        /// </summary>
        private void Start()
        {
            // Arm stretching is switched on in the shared avatar system at start-up.
            VRAvatarManager.instance.IsEnableArmStretching = true;

            isStartd=true;
            unloadedOtherPlayersAvatars = new Dictionary<string, VRMeetingAvatar>();
            otherPlayersAvatars = new Dictionary<string, VRMeetingAvatar>();

            isSyncOthersAvatars = false;

            vrMeetingAvatarDynamicManager = new VRMeetingAvatarDynamicManager(this, unloadedOtherPlayersAvatars, otherPlayersAvatars);
            vrMeetingAvatarDynamicManager.Init();

            VRAvatarManager.instance.ChairPrefab = VRMeetingPrefabManager.instance.PropPrefabsCategory.chairPrefab;
            VRAvatarManager.instance.AvatarAppearVFXPrefab = VRMeetingPrefabManager.instance.InitPrefab.VFXPrefabsCategory.avatarAppearVFXPrefab;
            VRAvatarManager.instance.ChairAppearVFXPrefab = VRMeetingPrefabManager.instance.InitPrefab.VFXPrefabsCategory.chairAppearVFXPrefab;
            VRAvatarManager.instance.ChairDisappearVFXPrefab = VRMeetingPrefabManager.instance.InitPrefab.VFXPrefabsCategory.chairDisappearVFXPrefab;
            InitChairInRegionPrefabSettings();

            // AddComponent runs the handler's OnEnable right away, which starts its height check;
            // that coroutine reads the height detector only while a self avatar exists.
            recalibrateHandler = gameObject.AddComponent<VRMeetingRecalibrateHandler>();
            recalibrateHandler.SetAvatarManager(this);
            // Registered with the avatar-recalibration priority so that resume handling runs
            // through recalibrateHandler.OnPause.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.AvatarRecalibration, recalibrateHandler.OnPause);
            EventBus.StartListeningEvent<StateToChangeEvent>(recalibrateHandler.OnStateChanged);

            EventBus.StartListeningEvent<InputFocusChangedEvent>(OnInputFocusChanged);

            // Update calls these helpers without null checks, so they must exist before the first
            // Update.
            hmdHeightAdjuster = new VRMeetingHMDHeightAdjuster(this);
            userHeightDetector = new UserHeightDetector();
            debugInfoHandler = new VRMeetingAvatarDebugInfoHandler(this);
            avatarGenerationScheduler = new AvatarGenerationScheduler();

            emojiAnimationController = new VRMeetingEmojiAnimationController(this);
        }

        /// <summary>
        /// Starts the dynamic manager and its 0.1 s coroutine once the local player has joined a
        /// room. It does nothing while it is already running or before joining.
        /// </summary>
        private void StartOtherAvatarDynamicUpdate()
        {
            Debug.Log("[VRMeetingAvatarManager::StartOtherAvatarUpdate]");
            if (updateOtherAvatarSettingCoroutine == null && PlayerAlreadyJoinedRoom == true)
            {
                vrMeetingAvatarDynamicManager.StartOtherAvatarDynamicUpdate();

                updateOtherAvatarSettingCoroutine = UpdateOtherAvatarDynamicCoroutine();
                StartCoroutine(updateOtherAvatarSettingCoroutine);
            }
        }
        /// <summary>
        /// Stops the coroutine and the dynamic manager; it does nothing when the coroutine is not
        /// running.
        /// </summary>
        private void StopOtherAvatarDynamicUpdate()
        {
            Debug.Log("[VRMeetingAvatarManager::StopOtherAvatarUpdate]");
            if (updateOtherAvatarSettingCoroutine != null)
            {
                StopCoroutine(updateOtherAvatarSettingCoroutine);
                // A null handle is what allows StartOtherAvatarDynamicUpdate to start again.
                updateOtherAvatarSettingCoroutine = null;

                vrMeetingAvatarDynamicManager.StopOtherAvatarDynamicUpdate();
            }
        }

        /// <summary>
        /// Every 0.1 s the dynamic manager reorders and updates remote avatars against the local
        /// HMD pose, which is null until the self avatar has been updated once.
        /// </summary>
        private IEnumerator UpdateOtherAvatarDynamicCoroutine()
        {
            while (true)
            {
                vrMeetingAvatarDynamicManager.UpdateDynamicStateByOrderList(selfHmdData);

                yield return new WaitForSeconds(0.1f);
            }
        }
        /// <summary>
        /// Per-frame work in a fixed order: remote avatars (loaded, then pending) while syncing,
        /// then the loaded self avatar with its idle rules, then a pending self avatar, and finally
        /// the helpers. The remote loops do not change the dictionaries while they enumerate them.
        /// </summary>
        private void Update()
        {
            if (isSyncOthersAvatars)
            {
                var itr1 = otherPlayersAvatars.Keys.GetEnumerator();
                while (itr1.MoveNext())
                {
                    UpdateOtherPlayersAvatar(otherPlayersAvatars[itr1.Current]);
                }

                var itr2 = unloadedOtherPlayersAvatars.Keys.GetEnumerator();
                while (itr2.MoveNext())
                {
                    UpdateOtherPlayersAvatar(unloadedOtherPlayersAvatars[itr2.Current]);
                }
            }

            if (selfAvatar != null)
            {
                UpdateSelfAvatar(selfAvatar);

                // Elbow positions are cached only while the avatar controller estimates elbows.
                if (selfAvatar.avatarController.EstimateElbows)
                {
                    if (selfAvatar.avatarController.LeftElbow != null)
                    {
                        PlayerLeftElbowPosition = selfAvatar.avatarController.LeftElbow.position;
                    }
                    if (selfAvatar.avatarController.RightElbow != null)
                    {
                        PlayerRightElbowPosition = selfAvatar.avatarController.RightElbow.position;
                    }
                }

                // Non-VR users have no tracked hands, so both hands stay idle and the body follows
                // NoneVRPlayerUtils' flag.
                if (NoneVRPlayerUtils.IsNoneVRDevice(VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice))
                {
                    selfAvatar.avatarController.IsForceToIdle = NoneVRPlayerUtils.isSelfAvatarForceIdle;
                    selfAvatar.avatarController.IsForceLeftHandToIdle = true;
                    selfAvatar.avatarController.IsForceRightHandToIdle = true;
                }
                else
                {
                    // Check presence
                    bool isPresence = IsUserPresence();

                    // Controller
                    CheckDisableControllerConstraints();
                    // These checks refresh the fields that the hand-idle formulas below read.
                    CheckHandsShouldInIdle();
                    CheckControllerFarAway();
                    CheckControllerLossTracking();

                    // Check should avatar to idle
                    bool oriIsForceToIdle = selfAvatar.avatarController.IsForceToIdle;
                    bool oriIsForceLeftHandToIdle = selfAvatar.avatarController.IsForceLeftHandToIdle;
                    bool oriIsForceRightHandToIdle = selfAvatar.avatarController.IsForceRightHandToIdle;

                    // A missing presence forces idle. Otherwise, unless idle is disabled, the
                    // forced flag, detected user inactivity or BRB mode forces it. For example,
                    // with presence true, BRB on and IsDisableSelfAvatarIdle true, the avatar is
                    // not idle.
                    selfAvatar.avatarController.IsForceToIdle = !isPresence ||
                            (!isDisableSelfAvatarIdle && (isForceSelfAvatarToIdle || VRMeetingUserActivityDetector.instance.IsUserIdle || BRBMenuController.IsBRBMode));
                    // Lost focus forces the left hand idle. Otherwise the hand goes idle when the
                    // controller is not ready, not moving, too far, resting in the idle region or
                    // untracked, unless hand tracking sees the left hand. For example, a still
                    // controller with a detected hand leaves the hand active.
                    selfAvatar.avatarController.IsForceLeftHandToIdle = !inFocus ||
                            ((!VRSystem.instance.LeftControllerManager.IsReady() || !VRMeetingUserActivityDetector.instance.IsLeftControllerMoving || isLeftControllerTooFar || leftHandInIdlePosition || isLeftControllerLossTracking) && !HandTrackingSystem.instance.LeftHandManager.IsHandDetected);
                    // Same rule for the right hand.
                    selfAvatar.avatarController.IsForceRightHandToIdle = !inFocus ||
                            ((!VRSystem.instance.RightControllerManager.IsReady() || !VRMeetingUserActivityDetector.instance.IsRightControllerMoving || isRightControllerTooFar || rightHandInIdlePosition || isRightControllerLossTracking) && !HandTrackingSystem.instance.RightHandManager.IsHandDetected);

                    // The three logs fire only when a flag flips, with the inputs that decided it.
                    if (oriIsForceToIdle != selfAvatar.avatarController.IsForceToIdle)
                    {
                        Debug.Log("[VRMeetingAvatarManager::Update] Forced avatar to idle: " + selfAvatar.avatarController.IsForceToIdle + ", IsDisableSelfAvatarIdle: " + isDisableSelfAvatarIdle + ", IsForceSelfAvatarToIdle: " + isForceSelfAvatarToIdle + ", UserActivityDetector-IsUserIdle: " + VRMeetingUserActivityDetector.instance.IsUserIdle + ", IsBRBMode: " + VRMeeting.Menu.BRBMenuController.IsBRBMode + ", isUserPresence: " + isPresence);
                    }
                    if (oriIsForceLeftHandToIdle != selfAvatar.avatarController.IsForceLeftHandToIdle)
                    {
                        Debug.Log("[VRMeetingAvatarManager::Update] Forced left hand to idle: " + selfAvatar.avatarController.IsForceLeftHandToIdle + ", inFocus: " + inFocus + ", IsLeftControllerMoving: " + VRMeetingUserActivityDetector.instance.IsLeftControllerMoving + ", IsLeftControllerTooFar: " + isLeftControllerTooFar + ", IsLeftHandInIdlePosition: " + leftHandInIdlePosition + ", IsLeftControllerLossTracking: " + isLeftControllerLossTracking + ", IsLeftHandDetected: " + CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandDetected);
                    }
                    if (oriIsForceRightHandToIdle != selfAvatar.avatarController.IsForceRightHandToIdle)
                    {
                        Debug.Log("[VRMeetingAvatarManager::Update] Forced right hand to idle: " + selfAvatar.avatarController.IsForceRightHandToIdle + ", inFocus: " + inFocus + ", IsRightControllerMoving: " + VRMeetingUserActivityDetector.instance.IsRightControllerMoving + ", IsRightControllerTooFar: " + isRightControllerTooFar + ", IsRightHandInIdlePosition: " + rightHandInIdlePosition + ", IsRightControllerLossTracking: " + isRightControllerLossTracking + ", IsRightHandDetected: " + CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandDetected);
                    }
                }
            }

            // A pending self avatar is posed too, so it appears in place once loaded.
            if (unloadedSelfAvatar != null)
            {
                UpdateSelfAvatar(unloadedSelfAvatar);
            }

            // The HMD height adjuster also updates IsSitPoseDetected here, which can rescale the
            // rig.
            hmdHeightAdjuster.Update();
            userHeightDetector.Update();
            debugInfoHandler.Update();
            avatarGenerationScheduler.Update();
        }

        /// <summary>
        /// Assigns connected trackers to body parts from their position relative to the head and
        /// tints each one. A tracker near head height (HMD-local |y| &lt; 0.4) and more than 0.2 in
        /// front or behind counts as an arm. Otherwise one whose local y is under 0.5 counts as a
        /// foot. Otherwise one within 0.4 of the head in x and z counts as the pelvis. The sign of
        /// x picks left or right; a later tracker replaces an earlier one in the same slot.
        /// </summary>
        private void BuildTrackerData()
        {
            Debug.Log("[VRMeetingAvatarManager::BuildTrackerData]");
            var hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

            // Create dictionary of mapping from SN to trackedBodyIndex
            if (bodyPartToTrackerMapping == null)
            {
                // Created with empty serials so that UpdateSelfAvatarTransformData can index all
                // five keys.
                bodyPartToTrackerMapping = new Dictionary<VRAvatar.TrackedBodyPart, string>();
                bodyPartToTrackerMapping.Add(VRAvatar.TrackedBodyPart.LeftArmTracker, "");
                bodyPartToTrackerMapping.Add(VRAvatar.TrackedBodyPart.RightArmTracker, "");
                bodyPartToTrackerMapping.Add(VRAvatar.TrackedBodyPart.LeftFootTracker, "");
                bodyPartToTrackerMapping.Add(VRAvatar.TrackedBodyPart.RightFootTracker, "");
                bodyPartToTrackerMapping.Add(VRAvatar.TrackedBodyPart.PelvisTracker, "");
            }

            // With no trackers, the mapping keeps its current serials.
            if (VRSystem.instance.TrackerManager.TrackerCount == 0)
            {
                Debug.Log("[VRMeetingAvatarManager::BuildTrackerData] No tracker exists, ignore.");
                return;
            }

            var keysList = VRSystem.instance.TrackerManager.TrackerKeys;
            for (int i = 0; i < keysList.Count; i++)
            {
                var trackerSN = keysList[i];
                var trackerTransform = VRSystem.instance.TrackerManager.GetTrackerObject(trackerSN).transform;
                // Head-local position classifies arms and pelvis, and gives left or right from the
                // sign of x.
                var localPosition = hmdTransform.InverseTransformPoint(trackerTransform.position);
                // The foot test uses the tracker's own local y under its parent, not the
                // head-relative value.
                var trackerLocalPos = trackerTransform.localPosition;
                var renderer = trackerTransform.gameObject.GetComponent<MeshRenderer>();

                // Example: head-local (-0.3, -0.1, 0.35) passes this test and has x < 0, so it
                // becomes the left arm.
                if (Mathf.Abs(localPosition.y) < 0.4f && Mathf.Abs(localPosition.z) > 0.2f)
                {
                    if (localPosition.x < 0f)
                    {
                        bodyPartToTrackerMapping[VRAvatar.TrackedBodyPart.LeftArmTracker] = trackerSN;
                        Debug.Log("Tracker - LeftArm: " + trackerSN);
                        renderer.material.SetColor("_Color", Color.red);
                    }
                    else
                    {
                        bodyPartToTrackerMapping[VRAvatar.TrackedBodyPart.RightArmTracker] = trackerSN;
                        Debug.Log("Tracker - RightArm: " + trackerSN);
                        renderer.material.SetColor("_Color", Color.yellow);
                    }
                }
                else if (Mathf.Abs(trackerLocalPos.y) < 0.5f)
                {
                    // Example: local y 0.2 with head-local x = 0.1 becomes the right foot.
                    if (localPosition.x < 0f)
                    {
                        bodyPartToTrackerMapping[VRAvatar.TrackedBodyPart.LeftFootTracker] = trackerSN;
                        Debug.Log("Tracker - LeftFoot: " + trackerSN);
                        renderer.material.SetColor("_Color", Color.blue);
                    }
                    else
                    {
                        bodyPartToTrackerMapping[VRAvatar.TrackedBodyPart.RightFootTracker] = trackerSN;
                        Debug.Log("Tracker - RightFoot: " + trackerSN);
                        renderer.material.SetColor("_Color", Color.cyan);
                    }
                }
                else if (Mathf.Abs(localPosition.x) < 0.4f && Mathf.Abs(localPosition.z) < 0.4f)
                {
                    // Example: local y 1.0 with head-local (0.05, -0.8, 0.1) fails the first two
                    // tests and becomes the pelvis.
                    bodyPartToTrackerMapping[VRAvatar.TrackedBodyPart.PelvisTracker] = trackerSN;
                    Debug.Log("Tracker - Pelvis: " + trackerSN);
                    renderer.material.SetColor("_Color", Color.green);
                }
            }
        }

        #region Disable controller constraints

        /// <summary>
        /// Controller constraints are off while hand tracking sees either hand, and on otherwise.
        /// </summary>
        private void CheckDisableControllerConstraints()
        {
            if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected || HandTrackingSystem.instance.RightHandManager.IsHandDetected)
            {
                VRAvatarManager.instance.IsEnableLocalControllerConstraints = false;
            }
            else
            {
                VRAvatarManager.instance.IsEnableLocalControllerConstraints = true;
            }
        }

        #endregion Disable controller constraints

        #region Check hands should be idle

        /// <summary>
        /// Detects a seated user resting a controller low beside the body, with hysteresis. It runs
        /// only on the listed headset values. In poses other than Sit or LowSit both flags are
        /// cleared at once, without the 1 s delay, and the timers keep their values. The bone read
        /// into neckTransform is the upper-arm bone.
        /// </summary>
        private void CheckHandsShouldInIdle()
        {
            var currentHeadSetDevice = VRSystem.instance.CurrentHeadSetDevice;
            if (currentHeadSetDevice != VRHeadSetDevice.Eyra &&
                currentHeadSetDevice != VRHeadSetDevice.Focus &&
                currentHeadSetDevice != VRHeadSetDevice.Hubble &&
                currentHeadSetDevice != VRHeadSetDevice.Sunrise &&
                currentHeadSetDevice != VRHeadSetDevice.Sunrise15 &&
                currentHeadSetDevice != VRHeadSetDevice.OculusQuest)
            {
                return;
            }

            if (currentSelfAvatarPoseState != AvatarPoseState.Sit && currentSelfAvatarPoseState != AvatarPoseState.LowSit)
            {
                leftHandInIdlePosition = false;
                rightHandInIdlePosition = false;
            }
            else
            {
                // The left and right blocks are the same apart from the side; each needs the
                // origin controller and the bone to exist.
                if (selfAvatar.avatarController.OriginLeftController != null)
                {
                    var neckTransform = selfAvatar.avatarController.Animator.GetBoneTransform(HumanBodyBones.LeftUpperArm);
                    if (neckTransform != null)
                    {
                        // Both points are in the avatar's local space, so the box turns with the
                        // avatar.
                        var localOriginLeftControllerPos = selfAvatar.avatarController.transform.InverseTransformPoint(selfAvatar.avatarController.OriginLeftController.position);
                        var localNeckPos = selfAvatar.avatarController.transform.InverseTransformPoint(neckTransform.position);

                        if (debugHandIdleRegion)
                        {
                            if (leftCube == null)
                            {
                                leftCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                leftCube.name = "LeftIdleRegion";
                            }
                            // Debug cube placed 0.5 + shoulderYOffset below the bone and sized to
                            // the x and z ranges.
                            leftCube.transform.position = neckTransform.position - new Vector3(0f, 0.5f + shoulderYOffset, 0f);
                            leftCube.transform.localRotation = Quaternion.Euler(0f, selfAvatar.avatarController.transform.rotation.eulerAngles.y, 0f);
                            leftCube.transform.localScale = new Vector3(shoulderXRange * 2f, 1f, shoulderZRange * 2f);
                        }

                        // Example: a controller 0.35 below the bone, 0.1 to the side, 0.2 forward,
                        // with an average speed of 0.05, passes all five tests.
                        if (localOriginLeftControllerPos.y < localNeckPos.y &&
                            Mathf.Abs(localOriginLeftControllerPos.y - localNeckPos.y) > shoulderYOffset &&
                            Mathf.Abs(localOriginLeftControllerPos.x - localNeckPos.x) < shoulderXRange &&
                            Mathf.Abs(localOriginLeftControllerPos.z - localNeckPos.z) < shoulderZRange &&
                            VRMeetingUserActivityDetector.instance.AvgLeftControllerSpeed < 0.1f)
                        {
                            // Any frame inside resets the exit timer, so leaving must last a
                            // continuous second.
                            leftHandOutOfIdlePosTime = 0f;

                            if (leftHandInIdlePosition == false)
                            {
                                leftHandInIdlePosTime += Time.deltaTime;

                                // More than 1 s of continuous frames inside sets the flag.
                                if (leftHandInIdlePosTime > 1f)
                                {
                                    leftHandInIdlePosTime = 0f;
                                    leftHandInIdlePosition = true;
                                }
                            }
                        }
                        else
                        {
                            // Any frame outside resets the entry timer, so entering must also last
                            // a continuous second.
                            leftHandInIdlePosTime = 0f;

                            if (leftHandInIdlePosition == true)
                            {
                                leftHandOutOfIdlePosTime += Time.deltaTime;

                                if (leftHandOutOfIdlePosTime > 1f)
                                {
                                    leftHandOutOfIdlePosTime = 0f;
                                    leftHandInIdlePosition = false;
                                }
                            }
                        }
                    }
                }

                if (selfAvatar.avatarController.OriginRightController != null)
                {
                    var neckTransform = selfAvatar.avatarController.Animator.GetBoneTransform(HumanBodyBones.RightUpperArm);
                    if (neckTransform != null)
                    {
                        var localOriginRightControllerPos = selfAvatar.avatarController.transform.InverseTransformPoint(selfAvatar.avatarController.OriginRightController.position);
                        var localNeckPos = selfAvatar.avatarController.transform.InverseTransformPoint(neckTransform.position);

                        if (debugHandIdleRegion)
                        {
                            if (rightCube == null)
                            {
                                rightCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                rightCube.name = "RightIdleRegion";
                            }
                            // The right cube is placed through localPosition, while the left one
                            // uses position.
                            rightCube.transform.localPosition = neckTransform.position - new Vector3(0f, 0.5f + shoulderYOffset, 0f);
                            rightCube.transform.localRotation = Quaternion.Euler(0f, selfAvatar.avatarController.transform.rotation.eulerAngles.y, 0f);
                            rightCube.transform.localScale = new Vector3(shoulderXRange * 2f, 1f, shoulderZRange * 2f);
                        }

                        if (localOriginRightControllerPos.y < localNeckPos.y &&
                            Mathf.Abs(localOriginRightControllerPos.y - localNeckPos.y) > shoulderYOffset &&
                            Mathf.Abs(localOriginRightControllerPos.x - localNeckPos.x) < shoulderXRange &&
                            Mathf.Abs(localOriginRightControllerPos.z - localNeckPos.z) < shoulderZRange &&
                            VRMeetingUserActivityDetector.instance.AvgRightControllerSpeed < 0.1f)
                        {
                            rightHandOutOfIdlePosTime = 0f;

                            if (rightHandInIdlePosition == false)
                            {
                                rightHandInIdlePosTime += Time.deltaTime;

                                if (rightHandInIdlePosTime > 1f)
                                {
                                    rightHandInIdlePosTime = 0f;
                                    rightHandInIdlePosition = true;
                                }
                            }
                        }
                        else
                        {
                            rightHandInIdlePosTime = 0f;

                            if (rightHandInIdlePosition == true)
                            {
                                rightHandOutOfIdlePosTime += Time.deltaTime;

                                if (rightHandOutOfIdlePosTime > 1f)
                                {
                                    rightHandOutOfIdlePosTime = 0f;
                                    rightHandInIdlePosition = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion Check hands should be idle

        #region Check controllers loss tracking

        /// <summary>
        /// A controller that has lost tracking is treated as untracked on this frame; Update then
        /// idles that hand.
        /// </summary>
        private void CheckControllerLossTracking()
        {
            isLeftControllerLossTracking = !VRSystem.instance.LeftControllerManager.IsTracked();
            isRightControllerLossTracking = !VRSystem.instance.RightControllerManager.IsTracked();
        }

        #endregion Check controllers loss tracking

        #region Check controllers far away

        /// <summary>
        /// Flags a controller whose horizontal distance from the head is over 1.0 in world units;
        /// height is ignored. Example: head (0, 1.6, 0) and controller (0.8, 1.0, 0.7) are 1.06
        /// apart, so it is too far.
        /// </summary>
        private void CheckControllerFarAway()
        {
            var hmdPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            var leftControllerPos = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
            var rightControllerPos = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
            Vector2 flatHmdPos = new Vector2(hmdPos.x, hmdPos.z);
            Vector2 flatLeftControllerPos = new Vector2(leftControllerPos.x, leftControllerPos.z);
            Vector2 flatRightControllerPos = new Vector2(rightControllerPos.x, rightControllerPos.z);

            var oriIsLeftControllerTooFar = isLeftControllerTooFar;
            var oriIsRightControllerTooFar = isRightControllerTooFar;

            isLeftControllerTooFar = Vector2.Distance(flatHmdPos, flatLeftControllerPos) > 1.0f;
            isRightControllerTooFar = Vector2.Distance(flatHmdPos, flatRightControllerPos) > 1.0f;

            if (oriIsLeftControllerTooFar != isLeftControllerTooFar)
            {
                Debug.Log("[VRMeetingAvatarManager::CheckControllerFarAway] Left controller too far: " + isLeftControllerTooFar);
            }
            if (oriIsRightControllerTooFar != isRightControllerTooFar)
            {
                Debug.Log("[VRMeetingAvatarManager::CheckControllerFarAway] Right controller too far: " + isRightControllerTooFar);
            }
        }

        #endregion Check controllers far away

        /// <summary>
        /// Removes the pause callback and the event listeners added in Start, and shuts down the
        /// dynamic manager.
        /// </summary>
        private void OnDestroy()
        {
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.AvatarRecalibration, recalibrateHandler.OnPause);
            EventBus.StopListeningEvent<StateToChangeEvent>(recalibrateHandler.OnStateChanged);
            EventBus.StopListeningEvent<InputFocusChangedEvent>(OnInputFocusChanged);

            vrMeetingAvatarDynamicManager.Deinit();
        }

        /// <summary>
        /// Subscribes the scene-load and always-on listeners. After the first Start, re-enabling
        /// restarts the dynamic coroutine when any remote avatars exist.
        /// </summary>
        private void OnEnable()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;

            EventBus.StartListeningEvent<InformToRetrieveMicClipEvent>(OnInformToRetrieveMicClipEvent);
            EventBus.StartListeningEvent<AvatarPoseStateChangeEvent>(OnAvatarPoseStateChangeEvent);

            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateUserNameEvent>(OnOtherUserUpdateUserName);

            // Unity calls OnEnable before Start on the first activation, when the dictionaries do
            // not exist yet.
            if (isStartd)
            {
                if (otherPlayersAvatars.Count > 0 || unloadedOtherPlayersAvatars.Count > 0)
                {
                    StartOtherAvatarDynamicUpdate();
                }
            }
        }

        /// <summary>
        /// Undoes OnEnable's subscriptions and stops the dynamic coroutine.
        /// </summary>
        private void OnDisable()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;

            EventBus.StopListeningEvent<InformToRetrieveMicClipEvent>(OnInformToRetrieveMicClipEvent);
            EventBus.StopListeningEvent<AvatarPoseStateChangeEvent>(OnAvatarPoseStateChangeEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateUserNameEvent>(OnOtherUserUpdateUserName);

            // Clears the coroutine handle, so OnEnable can start the coroutine again.
            StopOtherAvatarDynamicUpdate();
        }

        /// <summary>
        /// Passes the request to the self avatar and logs an error when there is none.
        /// </summary>
        private void OnInformToRetrieveMicClipEvent(InformToRetrieveMicClipEvent inEvent)
        {
            Debug.Log("[VRMeetingAvatarManager::OnInformToRetrieveMicClipEvent][Enter]");

            if (selfAvatar != null)
                selfAvatar.RetrieveMicClip();
            else
                Debug.LogError("[VRMeetingAvatarManager::OnInformToRetrieveMicClipEvent] Self avatar is null.");

            Debug.Log("[VRMeetingAvatarManager::OnInformToRetrieveMicClipEvent][Leave]");
        }

        /// <summary>
        /// Applies the newest network pose, face, head and hand data to a remote avatar, then the
        /// sender's control and idle flags, then full-body bone data when it uses full-body IK. A
        /// loaded avatar whose object was destroyed is skipped. Remote avatars get no tracker data.
        /// </summary>
        private void UpdateOtherPlayersAvatar(VRMeetingAvatar avatar)
        {
            // A pending avatar has no object yet, so only a loaded one with a missing object is
            // skipped.
            if (avatar.avatarObj == null && avatar.IsAvatarLoaded)
            {
                Debug.LogError("[VRMeetingAvatarManager::UpdateOtherPlayersAvatar] AvatarObj has been destroyed but wasn't removed from the avatar list. UserId: " + avatar.userId);
                return;
            }

            TransformData rigData;
            TransformData hmdData;
            TransformData leftControllerData;
            TransformData rightControllerData;
            Vector3? footL;
            Vector3? footR;
            AvatarFacialData facialData;
            Quaternion headLocalRotation;
            AvatarHandPoseData leftHandPoseData;
            AvatarHandPoseData rightHandPoseData;
            // When no pose is available the avatar keeps its last pose, though full-body data
            // below can still apply.
            if (VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(avatar.userId, out rigData, out hmdData,
                                                                              out leftControllerData, out rightControllerData,
                                                                              out footL, out footR,
                                                                              out facialData, out headLocalRotation,
                                                                              out leftHandPoseData, out rightHandPoseData))
            {
                avatar.Update(rigData, hmdData, leftControllerData, rightControllerData, null,
                              footL, footR,
                              facialData, headLocalRotation,
                              leftHandPoseData, rightHandPoseData);
                if (avatar.avatarController != null)
                {
                    avatar.avatarController.IsControlWayWASD = VRMeetingMultiplayerAvatarManager.instance.IsOtherPlayerControlWayWasd(avatar.userId);
                    avatar.avatarController.IsForceToIdle = VRMeetingMultiplayerAvatarManager.instance.IsOtherPlayerForcedToIdle(avatar.userId);
                    avatar.avatarController.IsForceLeftHandToIdle = VRMeetingMultiplayerAvatarManager.instance.IsOtherPlayerForcedLeftHandToIdle(avatar.userId);
                    avatar.avatarController.IsForceRightHandToIdle = VRMeetingMultiplayerAvatarManager.instance.IsOtherPlayerForcedRightHandToIdle(avatar.userId);
                    avatar.avatarController.HeadLocalRotation = headLocalRotation;
                }
            }

            // Apply full body tracking full body bone transform.
            AvatarFullBodyBoneData fullBodyBoneData;
            // Bone data is applied only for full-body IK and only when the sender has provided
            // some.
            if (avatar.avatarController != null && avatar.avatarController.IKType == IKType.FULLBODYIK
                && VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerFullBodyBoneData(avatar.userId, out fullBodyBoneData))
            {
                avatar.UpdateFullBodyBoneData(fullBodyBoneData);
            }
        }

        /// <summary>
        /// Refreshes the self pose buffers and applies them. A controller that is not ready is
        /// passed as null. Foot, face and hand-pose data are not supplied for the local user.
        /// </summary>
        private void UpdateSelfAvatar(VRMeetingAvatar avatar)
        {
            UpdateSelfAvatarTransformData();

            avatar.Update(selfRigData, selfHmdData,
                          VRSystem.instance.LeftControllerManager.IsReady() ? selfLeftControllerData : null,
                          VRSystem.instance.RightControllerManager.IsReady() ? selfRightControllerData : null,
                          selfTrackerData,
                          null, null,
                          null, Quaternion.identity,
                          null, null);
        }

        /// <summary>
        /// Queues an avatar for generation. With a dynamic handler it returns early if already
        /// loading. Otherwise it marks the avatar as loading, hides its loading menu unless the
        /// handler is in the Origin state, and waits for the dynamic manager to finish destroying
        /// that user's old resources before queueing. Without a handler it queues at once.
        /// </summary>
        public void AddAvatarToGenerationScheduler(VRMeetingAvatar va)
        {
            if(va.avatarDynamicHandler != null)
            {
                if(va.avatarDynamicHandler.isAvatarLoading)
                {
                    return;
                }

                va.avatarDynamicHandler.isAvatarLoading = true;
                if (va.avatarDynamicHandler.CurrentState != AvatarDynamicHandler.AvatarDynamicState.Origin)
                    va.EnableLoadingMenuController(false);
                va.avatarDynamicHandler.WaitLoadedAvatarObject();
                // The callback defers scheduling until the old resources for this user are gone.
                vrMeetingAvatarDynamicManager.LoadAvatarAfterDestroyAvatarResourceCompleted(va.userId, ()=> { avatarGenerationScheduler.AddAvatar(va); });
            }
            else
            {
                avatarGenerationScheduler.AddAvatar(va);
            }
        }

        //
        // Events
        //
        private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            // The rig scale is re-applied after every scene load, and the handler reopens a
            // pending posture menu.
            AdjustCameraRigScale();
            recalibrateHandler.OnSceneLoaded();
        }

        /// <summary>
        /// Virtual so a subclass can react to focus changes; the flag feeds the hand-idle rule in
        /// Update.
        /// </summary>
        protected virtual void OnInputFocusChanged(InputFocusChangedEvent evt)
        {
            Debug.Log("[VRMeetingAvatarManager][OnInputFocusChanged]: " + evt.inFocus);
            inFocus = evt.inFocus;
        }

        /// <summary>
        /// Avatar swaps are handled only for loaded avatars; for a pending one the event is logged
        /// and dropped.
        /// </summary>
        private void OnOtherPlayerActivateAvatarChanged(VRMeetingMultiplayerActivateAvatarChangedEvent inEvent)
        {
            if (otherPlayersAvatars.ContainsKey(inEvent.senderPlayerId))
            {
                Debug.Log("[VRMeetingAvatarManager][OnOtherPlayerActivateAvatarChanged]: " + inEvent.senderPlayerId);
                StartCoroutine(CoroutineUpdateAvatar(inEvent));
            }
            else
            {
                Debug.LogError("[VRMeetingAvatarManager::OnOtherPlayerActivateAvatarChanged] The player isn't in avatar list. UserId: " + inEvent.senderPlayerId);
            }
        }

        /// <summary>
        /// Rebuilds a remote avatar with the user's newly chosen avatar. It keeps the old avatar's
        /// HMD x/z, rig y and HMD rotation as the spawn pose, stops tracking, destroys the avatar
        /// and waits a frame. It then writes the new id or index into the user's data, discards the
        /// old snapshot, broadcasts the change and spawns the new avatar with effects and sound.
        /// </summary>
        IEnumerator CoroutineUpdateAvatar(VRMeetingMultiplayerActivateAvatarChangedEvent inEvent)
        {
            string targetUserId = inEvent.senderPlayerId;
            var otherUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(targetUserId);
            if (otherUser == null)
            {
                Debug.LogWarning("[VRMeetingAvatarManager::CoroutineUpdateAvatar] Other user not found! UserId: " + targetUserId);
                yield break;
            }

            VRMeetingAvatar unloadedSpawnedAvatar = otherPlayersAvatars[targetUserId];
            if (unloadedSpawnedAvatar == null || unloadedSpawnedAvatar.hmd == null)
            {
                Debug.LogError("[VRMeetingAvatarManager::CoroutineUpdateAvatar] VRMeetingAvatar or HMD not found! UserId: " + targetUserId);
                yield break;
            }

            // Spawns at head x/z but at rig height, so the avatar stands on the same floor.
            Vector3 spawnPosition = new Vector3(unloadedSpawnedAvatar.hmd.position.x, unloadedSpawnedAvatar.rig.position.y, unloadedSpawnedAvatar.hmd.position.z);
            Quaternion spawnRotation = unloadedSpawnedAvatar.hmd.rotation;

            StopSpatialTrackOtherPlayerAvatar(targetUserId);
            DestroyOtherPlayersAvatar(targetUserId);

            // Unity destroys objects at the end of the frame, so the new avatar is built after the
            // old one is gone.
            yield return null;

            if (inEvent.isDefaultAvatar)
            {
                Debug.LogError($"[VRMeetingAvatarManager::CoroutineUpdateAvatar] User use default avatar, it should not happened! UserId: {targetUserId} AvatarIdx: {inEvent.avatarId}");
                // Clearing the id makes AddOtherPlayersAvatarInternal take the avatar-index
                // branch.
                otherUser.AvatarInfo.AvatarId = string.Empty;
                otherUser.AvatarInfo.AvatarIndex = inEvent.avatarId;
            }
            else
            {
                // Example: avatar id 1234 is stored as "1234" and the index set to -1.
                otherUser.AvatarInfo.AvatarId = inEvent.avatarId.ToString();
                otherUser.AvatarInfo.AvatarIndex = -1;
            }

            if (otherUser.AvatarInfo.AvatarSnapshot != null)
            {
                Debug.Log("[VRMeetingAvatarManager::CoroutineUpdateAvatar] Destroy old snapshot! UserId: " + targetUserId);
                Destroy(otherUser.AvatarInfo.AvatarSnapshot);
                otherUser.AvatarInfo.AvatarSnapshot = null;
            }

            EventBus.TriggerEvent(new OtherUserActivateAvatarChangedEvent(targetUserId, inEvent.avatarId, inEvent.isDefaultAvatar));

            // Create a new Avatar body
            AddOtherPlayersAvatarInternal(targetUserId, true, true,
                                          spawnPosition, spawnRotation);
        }

        /// <summary>
        /// Stores a remote user's new stand and sit heights, then destroys and rebuilds the avatar
        /// instead of adjusting it in place. An empty sender id, a user who is no longer online, or
        /// a user with no loaded avatar is rejected.
        /// </summary>
        private void OnOtherPlayerStandingHeightChanged(VRMeetingMultiplayerStandingHeightChangedEvent inEvent)
        {
            var targetUserId = inEvent.senderPlayerId;
            if (string.IsNullOrEmpty(targetUserId))
            {
                Debug.LogError("[VRMeetingAvatarManager::OnOtherPlayerStandingHeightChanged] The senderPlayerId is null or empty!");
                return;
            }

            var otherUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(targetUserId);
            if (otherUser == null)
            {
                Debug.LogWarning("[VRMeetingAvatarManager][OnOtherPlayerStandingHeightChanged] Try to get player who has been removed. PlayerId: " + targetUserId);
                return;
            }

            if (!otherPlayersAvatars.ContainsKey(targetUserId))
            {
                Debug.LogError("[VRMeetingAvatarManager::OnOtherPlayerStandingHeightChanged] The player isn't in avatar list. UserId: " + inEvent.senderPlayerId);
                return;
            }

            Debug.Log($"[VRMeetingAvatarManager::OnOtherPlayerStandingHeightChanged] CalibrateAvatar with standingHeight: " + inEvent.standingHeight + " settingHeight: " + inEvent.settingHeight + " playerId: " + targetUserId);
            otherUser.StandPoseHmdHeight = inEvent.standingHeight;
            otherUser.SitPoseHmdHeight = inEvent.settingHeight;

            StartCoroutine(CoroutineCalibrateAvatar(targetUserId));
        }

        /// <summary>
        /// Rebuilds the avatar at the same spot after a height change, waiting one frame between
        /// destroy and create like CoroutineUpdateAvatar.
        /// </summary>
        IEnumerator CoroutineCalibrateAvatar(string targetUserId)
        {
            VRMeetingAvatar calibratedAvatar = otherPlayersAvatars[targetUserId];
            if (calibratedAvatar == null || calibratedAvatar.avatarController == null)
            {
                Debug.LogError("[VRMeetingAvatarManager::CoroutineCalibrateAvatar] VRMeetingAvatar or AvatarController not found! UserId: " + targetUserId);
                yield break;
            }

            Debug.Log("[VRMeetingAvatarManager::CoroutineCalibrateAvatar] Destroy others avatar. targetUserId: " + targetUserId);
            Vector3 spawnPosition = new Vector3(calibratedAvatar.hmd.position.x, calibratedAvatar.rig.position.y, calibratedAvatar.hmd.position.z);
            Quaternion spawnRotation = calibratedAvatar.hmd.rotation;

            StopSpatialTrackOtherPlayerAvatar(targetUserId);
            DestroyOtherPlayersAvatar(targetUserId);

            yield return null;

            Debug.Log("[VRMeetingAvatarManager::CoroutineCalibrateAvatar] Create others avatar. targetUserId: " + targetUserId);
            AddOtherPlayersAvatarInternal(targetUserId, true, true,
                                          spawnPosition, spawnRotation);
        }

        /// <summary>
        /// Records the first kick request. isInHome selects KickedByOwner; otherwise it is
        /// KickedByHost. Later requests are ignored until ShowKickedByHostDialog consumes the
        /// value.
        /// </summary>
        private void OnBeRequestedKickAllGuestsEvent(HostControlBeRequestedKickAllGuestsEvent inEvent)
        {
            Debug.Log($"[VRMeetingAvatarManager::OnBeRequestedKickAllGuestsEvent] isInHome: {inEvent.isInHome}");

            if (beKickedType == BeKickedType.None)
                beKickedType = inEvent.isInHome ? BeKickedType.KickedByOwner : BeKickedType.KickedByHost;
        }

        /// <summary>
        /// Shows the dialog for a pending kick, using the owner or host text keys, and resets the
        /// pending value first so it appears once. With no kick pending it returns without changing
        /// anything.
        /// </summary>
        private void ShowKickedByHostDialog()
        {
            Debug.Log($"[VRMeetingAvatarManager::ShowKickedByHostDialog] beKickedType: {beKickedType}");
            string title;
            string message;
            switch (beKickedType)
            {
                case BeKickedType.KickedByOwner:
                    title = "STRING_Altatro_MessageMenu_Title_BeenRemoved"; 
                    message = "STRING_Altatro_MessageMenu_Message_BeenRemoved";
                    break;
                case BeKickedType.KickedByHost:
                    title = "STRING_MessageMenu_Title_BeenRemoved"; 
                    message = "STRING_MessageMenu_Message_BeenRemoved";
                    break;
                default:
                    return;
            }

            beKickedType = BeKickedType.None;

            VRMeetingDialogManager.instance.OpenDialog(
                "DialogOptionOk",
                VRMeetingDialogManager.DialogPriority.Info,
                VRMeetingDialogManager.DialogType.AltatroConfirm,
                title,
                message,
                "STRING_MessageMenu_Btn_OK",
                string.Empty,
                OnDialogConfirmed
            );
        }

        /// <summary>
        /// Empty confirm handler passed to OpenDialog; confirming only closes the dialog.
        /// </summary>
        private void OnDialogConfirmed()
        {
            // do nothing
        }

        /// <summary>
        /// Renames a loaded remote avatar; pending avatars and unknown ids are logged and skipped.
        /// </summary>
        private void OnOtherUserUpdateUserName(VRMeetingMultiplayerUpdateUserNameEvent inEvent)
        {
            Debug.Log($"[VRMeetingAvatarManager::OnOtherUserUpdateUserName] playerId: {inEvent.senderPlayerId} userName: {inEvent.userName}");
            VRMeetingAvatar avatar;
            otherPlayersAvatars.TryGetValue(inEvent.senderPlayerId, out avatar);
            if (avatar == null)
            {
                Debug.LogError("[VRMeetingAvatarManager::OnOtherUserUpdateUserName] VRMeetingAvatar not found! UserId: " + inEvent.senderPlayerId);
                return;
            }

            avatar.SetName(inEvent.userName);
        }

        /// <summary>
        /// Mirrors the local mute state onto the self avatar; nothing happens before it exists.
        /// </summary>
        private void OnLocalMuteEvent(VoiceChatLocalPlayerMuteStateChangedEvent inEvent)
        {
            Debug.Log($"[VRMeetingAvatarManager::OnLocalMuteEvent] isMute: {inEvent.isMute}");
            if (selfAvatar == null || selfAvatar.avatarController == null)
            {
                return;
            }

            selfAvatar.avatarController.SetMute(inEvent.isMute);
        }

        /// <summary>
        /// Pending kick notice; None means there is nothing to show.
        /// </summary>
        private enum BeKickedType
        {
            None = 0,
            KickedByHost = 1,
            KickedByOwner = 2,
        }

        /// <summary>
        /// Limits how many remote avatars generate at once, up to AvatarGenerationNumMax. An avatar
        /// that started generating more than 60 s ago no longer takes a slot, so a stalled load
        /// does not block the queue.
        /// </summary>
        public class AvatarGenerationScheduler
        {
            /// <summary>
            /// Avatars waiting to generate or generating, kept in CompareOther order; loaded ones
            /// stay until RemoveAvatar.
            /// </summary>
            List<VRMeetingAvatar> unloadedAvatars;

            private static readonly float AvatarGenerationWaitTimeMax = 60f;
            /// <summary>
            /// Static, so every scheduler shares this limit; the property can change it at runtime.
            /// </summary>
            private static int avatarGenerationNumMax = 2;
            public static int AvatarGenerationNumMax
            {
                get => avatarGenerationNumMax;
                set => avatarGenerationNumMax = value;
            }

            public AvatarGenerationScheduler()
            {
                unloadedAvatars = new List<VRMeetingAvatar>();
            }

            /// <summary>
            /// Walks the list in order, counting avatars that started within 60 s and starting
            /// those not yet started, and stops when the count reaches the maximum. Example with a
            /// maximum of 2: A started 10 s ago counts 1, B started 70 s ago is skipped, C is
            /// started and counts 2, so D waits.
            /// </summary>
            public void Update()
            {
                int avatarGenerationNum = 0;
                for (int i = 0; i < unloadedAvatars.Count; i++)
                {
                    // Loaded avatars take no slot.
                    if (unloadedAvatars[i].IsAvatarLoaded)
                    {
                        continue;
                    }

                    if (unloadedAvatars[i].IsStartGeneratingAvatar && Time.realtimeSinceStartup - unloadedAvatars[i].AvatarGenerationStartTime < AvatarGenerationWaitTimeMax)
                    {
                        avatarGenerationNum++;
                        if (avatarGenerationNum >= avatarGenerationNumMax)
                            return;
                    }
                    else if (!unloadedAvatars[i].IsStartGeneratingAvatar)
                    {
                        // Starting generation uses up a slot on this same frame.
                        unloadedAvatars[i].GenerateAvatar();
                        avatarGenerationNum++;
                        Debug.Log("[AvatarGenerationScheduler] Generate avatar, userId: " + unloadedAvatars[i].userId + ", avatarGenerationNum: " + avatarGenerationNum);
                        if (avatarGenerationNum >= avatarGenerationNumMax)
                            return;
                    }
                }
            }

            /// <summary>
            /// Appends the avatar and re-sorts: x goes before y when x.CompareOther(y) is true. No
            /// duplicate check is made.
            /// </summary>
            public void AddAvatar(VRMeetingAvatar avatar)
            {
                Debug.Log("[AvatarGenerationScheduler] Add avatar, userId: " + avatar.userId);
                unloadedAvatars.Add(avatar);
                unloadedAvatars.Sort((x, y) => x.CompareOther(y) ? -1 : 1);
            }


            /// <summary>
            /// Safe to call for an avatar that is not in the list.
            /// </summary>
            public void RemoveAvatar(VRMeetingAvatar avatar)
            {
                Debug.Log("[AvatarGenerationScheduler] Remove avatar, userId: " + avatar.userId);
                if (unloadedAvatars.Contains(avatar))
                {
                    unloadedAvatars.Remove(avatar);
                }
            }
        }

        /// <summary>
        /// Debug overlay that follows the head and shows the self avatar's idle flags, hand
        /// detection, BRB state and the activity detector's debug string. ToggleDebugInfo creates
        /// or removes the text object.
        /// </summary>
        public class VRMeetingAvatarDebugInfoHandler
        {
            VRMeetingAvatarManager avatarManager;

            private bool isDebug;
            private GameObject infoObject;
            private TextMesh infoTextMesh;

            public VRMeetingAvatarDebugInfoHandler(VRMeetingAvatarManager avatarManager)
            {
                this.avatarManager = avatarManager;
            }

            public void ToggleDebugInfo(bool isActive)
            {
                isDebug = isActive;

                if(isActive)
                {
                    CreateInformationText();
                }
                else
                {
                    DestroyInformationText();
                }
            }

            /// <summary>
            /// Updates only while debug is on; it relies on CreateInformationText having made the
            /// object.
            /// </summary>
            public void Update()
            {
                if(isDebug)
                {
                    var hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                    // Placed 7 ahead of the head and 1 below it, along the head's own axes.
                    infoObject.transform.position = hmdTransform.position + hmdTransform.forward * 7f - hmdTransform.up * 1f;
                    // Faces away from the head, so the text reads correctly from the viewer's
                    // side.
                    infoObject.transform.forward = infoObject.transform.position - hmdTransform.position;
                    infoTextMesh.text =
                        "Is idle: " + avatarManager.selfAvatar?.avatarController.IsForceToIdle + "\n" +
                        "Is forced left hand idle: " + avatarManager.selfAvatar?.avatarController.IsForceLeftHandToIdle + "\n" +
                        "Is forced right hand idle: " + avatarManager.selfAvatar?.avatarController.IsForceRightHandToIdle + "\n" +
                        "Left hand detected: " + HandTrackingSystem.instance.LeftHandManager.IsHandDetected + "\n" +
                        "Right hand detected: " + HandTrackingSystem.instance.RightHandManager.IsHandDetected + "\n" +
                        "Is disable self avatar idle: " + avatarManager.IsDisableSelfAvatarIdle + "\n" +
                        "Is in BRB mode: " + BRBMenuController.IsBRBMode + "\n" +
                        "Is force to idle: " + avatarManager.IsForceSelfAvatarToIdle + "\n" +
                        VRMeetingUserActivityDetector.instance.DebugInfoString;
                }
            }

            /// <summary>
            /// Creates the text object once under the manager; does nothing if it already exists.
            /// </summary>
            private void CreateInformationText()
            {
                if (infoObject != null)
                    return;

                infoObject = new GameObject("PoseDetectorInfoObject");
                infoObject.transform.parent = avatarManager.transform;

                infoObject.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);

                infoTextMesh = infoObject.AddComponent<TextMesh>();
                infoTextMesh.fontSize = 100;
                infoTextMesh.color = Color.yellow;
                infoTextMesh.anchor = TextAnchor.MiddleCenter;
                infoTextMesh.alignment = TextAlignment.Center;

                var meshRenderer = infoTextMesh.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    if (meshRenderer.material != null)
                    {
                        // A very high render queue draws the text after most other geometry.
                        meshRenderer.material.renderQueue = 9999;
                    }
                }
            }

            /// <summary>
            /// Unity removes the object at the end of the frame and the field keeps the reference,
            /// which Unity's null check later treats as null.
            /// </summary>
            private void DestroyInformationText()
            {
                if (infoObject != null)
                {
                    GameObject.Destroy(infoObject);
                }
            }
        }

        public void ToggleAllAvatarDebugInfo(bool isActive)
        {
            debugInfoHandler.ToggleDebugInfo(isActive);
        }


        /// <summary>
        /// Added to the manager's object in Start. It polls user height validity every 2 s and
        /// forces the self avatar idle while the height is invalid. After a resume or a posture
        /// selection it asks the user to put a controller or hand on a target before motion
        /// returns.
        /// </summary>
        public class VRMeetingRecalibrateHandler : MonoBehaviour
        {
            /// <summary>
            /// Static, so the value is shared across instances and read by the recovery coroutine.
            /// </summary>
            public static bool IsHeightValid = true;

            private VRMeetingAvatarManager avatarManager;
            /// <summary>
            /// Open posture menu, or null; used so that only one menu is created.
            /// </summary>
            private GameObject postureMenuObj = null;
            /// <summary>
            /// Set while a posture menu is requested, so that a scene load reopens it.
            /// </summary>
            private bool isNeedCalibration;

            private GameObject leftControllerTargetObj;
            private GameObject rightControllerTargetObj;
            private IEnumerator waitForControllerPositionCoroutine;
            private const float CheckHeightInterval = 2f;
            private Coroutine checkHeightCoroutine;

            /// <summary>
            /// Readiness starts true so the avatar is not blocked before the first calibration;
            /// CalibrateControllerToRecoverMotion clears it.
            /// </summary>
            bool controllerIsReady = true;
            bool leftControllerReady = true;
            bool rightControllerReady = true;

            bool handIsReady = true;
            bool leftHandReady = true;
            bool rightHandReady = true;

            private void OnEnable()
            {
                StartCheckUserHeight();
            }

            private void OnDisable()
            {
                StopCheckUserHeight();
            }

            /// <summary>
            /// Records the new validity. Motion returns only when the height is valid and a
            /// controller or hand is ready; otherwise the avatar is forced idle. The event carries
            /// the inverted flag.
            /// </summary>
            private void DetectedHeightValidOrInValid(bool isValid)
            {
                Debug.Log("[VRMeetingRecalibrateHandler::DetectedHeightValidOrInValid] Is Height Valid: " + isValid);
                IsHeightValid = isValid;
                if (IsHeightValid == true && (controllerIsReady || handIsReady))
                {
                    Debug.Log("[VRMeetingRecalibrateHandler::DetectedHeightValidOrInValid] Recover avatar motion. isHeightValid: " + IsHeightValid + ", controllerIsReady: " + controllerIsReady + ", handIsReady: " + handIsReady);
                    VRMeetingAvatarManager.instance.IsForceSelfAvatarToIdle = false;
                }
                else
                {
                    Debug.Log("[VRMeetingRecalibrateHandler::DetectedHeightValidOrInValid] Force avatar idle. isHeightValid: " + IsHeightValid + ", controllerIsReady: " + controllerIsReady + ", handIsReady: " + handIsReady);
                    VRMeetingAvatarManager.instance.IsForceSelfAvatarToIdle = true;
                }

                EventBus.TriggerEvent(new DetectInvaildHeightEvent(!IsHeightValid));
            }

            public void SetAvatarManager(VRMeetingAvatarManager avatarManager)
            {
                this.avatarManager = avatarManager;
            }

            #region AppLifeCycle
            /// <summary>
            /// Acts only on resume (pauseStatus false). On the Focus and Hubble values, state 24
            /// forces idle, restarts controller recovery and requests calibration; otherwise a
            /// recorded sit height opens the posture menu. Other headsets in VR mode force idle and
            /// restart recovery.
            /// </summary>
            public void OnPause(bool pauseStatus)
            {
                if (pauseStatus == true)
                    return;

                if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Focus ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble)
                {
                    if (VRMeetingStateManager.instance.GetCurStateId() == 24)
                    {
                        Debug.Log("[VRMeetingRecalibrateHandler::OnPause] resume - set as idle 2.");

                        avatarManager.IsForceSelfAvatarToIdle = true;
                        CalibrateControllerToRecoverMotion();

                        // Calibrate
                        EventBus.TriggerEvent(new ForceToCalibrationStateEvent());
                    }
                    else if (avatarManager.sitPoseHmdHeight != null)
                    {
                        Debug.Log("[VRMeetingRecalibrateHandler::OnPause] resume - open posture menu.");
                        OpenPostureMenu();
                    }
                }
                else
                {
                    if (!VRSystem.instance.IsNonVRMode)
                    {

                        Debug.Log("[VRMeetingRecalibrateHandler::OnPause] resume - set as idle 1.");
                        avatarManager.IsForceSelfAvatarToIdle = true;
                        CalibrateControllerToRecoverMotion();
                    }
                }
            }
            #endregion AppLifeCycle

            /// <summary>
            /// Reopens the posture menu after a scene load if one was still required.
            /// </summary>
            public void OnSceneLoaded()
            {
                if (isNeedCalibration)
                {
                    OpenPostureMenu();
                }
            }

            /// <summary>
            /// Transition to state 35 removes an open posture menu; isNeedCalibration is not
            /// changed here.
            /// </summary>
            public void OnStateChanged(StateToChangeEvent eventArg)
            {
                if (eventArg.stateToTransit == 35 && postureMenuObj != null)
                {
                    Destroy(postureMenuObj);
                }
            }

            /// <summary>
            /// Marks calibration as needed and opens the posture menu if none is open. Closing it
            /// clears the mark, announces completion and starts controller recovery.
            /// </summary>
            private void OpenPostureMenu()
            {
                Debug.Log("[VRMeetingRecalibrateHandler::OpenPostureMenu]");
                isNeedCalibration = true;

                if (postureMenuObj == null)
                {
                    postureMenuObj = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.postureMenuPrefab);
                    PostureMenuController postureMenuController = postureMenuObj.GetComponent<PostureMenuController>();
                    postureMenuController.OnMenuClosedCallback = () =>
                    {
                        postureMenuObj = null;
                        isNeedCalibration = false;

                        EventBus.TriggerEvent(new PostureSelectionCompleteEvent());

                        CalibrateControllerToRecoverMotion();
                    };
                    postureMenuController.Open();
                }
            }

            /// <summary>
            /// Resets all readiness flags and restarts the recovery coroutine, stopping any earlier
            /// run so that only one waits at a time.
            /// </summary>
            private void CalibrateControllerToRecoverMotion()
            {
                Debug.Log("[VRMeetingRecalibrateHandler::CalibrateControllerToRecoverMotion]");
                controllerIsReady = false;
                leftControllerReady = false;
                rightControllerReady = false;

                handIsReady = false;
                leftHandReady = false;
                rightHandReady = false;

                if (waitForControllerPositionCoroutine != null)
                    StopCoroutine(waitForControllerPositionCoroutine);
                waitForControllerPositionCoroutine = WaitForControllerPositionToRecoverMotion();
                StartCoroutine(waitForControllerPositionCoroutine);
            }

            /// <summary>
            /// Waits for the user to place a controller or hand on a target before ending forced
            /// idle. Without a self avatar it recovers at once. With hand tracking active it marks
            /// hands ready and recovers if the height is valid. Otherwise it waits 1 s and decides
            /// whether to show one target or two.
            /// </summary>
            private IEnumerator WaitForControllerPositionToRecoverMotion()
            {
                Debug.Log("[VRMeetingRecalibrateHandler::WaitForControllerPosition]");
                if (leftControllerTargetObj != null)
                    Destroy(leftControllerTargetObj);
                if (rightControllerTargetObj != null)
                    Destroy(rightControllerTargetObj);

                if (VRMeetingAvatarManager.instance.SelfAvatar == null)
                {
                    Debug.Log("[VRMeetingRecalibrateHandler::WaitForControllerPosition] No self avatar, directly recover avatar motion.");
                    controllerIsReady = true;
                    leftControllerReady = true;
                    rightControllerReady = true;
                    handIsReady = true;
                    leftHandReady = true;
                    rightHandReady = true;
                    VRMeetingAvatarManager.instance.IsForceSelfAvatarToIdle = false;
                    yield break;
                }

                if (HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    Debug.Log("[VRMeetingRecalibrateHandler::WaitForControllerPosition] Hand Tracking Detected, directly recover avatar motion only if height is valid.");
                    handIsReady = true;
                    leftHandReady = true;
                    rightHandReady = true;
                    // A ready hand lets DetectedHeightValidOrInValid restore motion later, even
                    // though the controllers are still not ready.
                    if (IsHeightValid)
                        VRMeetingAvatarManager.instance.IsForceSelfAvatarToIdle = false;
                    yield break;
                }

                yield return new WaitForSeconds(1f);

                var is3DofHeadset =
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Focus ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble;

                // Checks the tracking type of the dominant-hand controller.
                var is6DofController =
                    VRSystem.instance.RightControllerManager.isDominantHand ?
                    VRSystem.instance.RightControllerManager.TrackingType() == ControllerTrackingType.Tracking6Dof :
                    VRSystem.instance.LeftControllerManager.TrackingType() == ControllerTrackingType.Tracking6Dof;

                Debug.Log("[VRMeetingRecalibrateHandler::WaitForControllerPosition] is3DofHeadset after 1 sec: " + is3DofHeadset);
                Debug.Log("[VRMeetingRecalibrateHandler::WaitForControllerPosition] is6DofController after 1 sec: " + is6DofController);

                // Headsets other than Focus and Hubble are treated as 6DoF whatever the controller
                // reports.
                is6DofController = is6DofController || !is3DofHeadset;

                Debug.Log("[VRMeetingRecalibrateHandler::WaitForControllerPosition] Final value of is6DofController: " + is6DofController);

                // Target spheres are scaled 0.6 and parented to this handler; the left one exists
                // only for 6DoF.
                rightControllerTargetObj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                rightControllerTargetObj.transform.localScale = Vector3.one * 0.6f;
                rightControllerTargetObj.transform.SetParent(this.transform);
                var rightControllerTargetRenderer = rightControllerTargetObj.GetComponent<MeshRenderer>();
                rightControllerTargetRenderer.material.SetFloat("_Mode", 3);
                rightControllerTargetRenderer.enabled = false;
                MeshRenderer leftControllerTargetRenderer = null;
                if (is6DofController)
                {
                    leftControllerTargetObj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    leftControllerTargetObj.transform.localScale = Vector3.one * 0.6f;
                    leftControllerTargetObj.transform.SetParent(this.transform);
                    leftControllerTargetRenderer = leftControllerTargetObj.GetComponent<MeshRenderer>();
                    leftControllerTargetRenderer.material.SetFloat("_Mode", 3);
                    leftControllerTargetRenderer.enabled = false;
                }

                // Loops each frame until either controllers or hands are ready.
                while (controllerIsReady == false && handIsReady == false)
                {
                    var hmdPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                    var flatRight = VRSystem.instance.HmdManager.CameraHeadObj.transform.right;
                    flatRight.y = 0;
                    flatRight.Normalize();
                    var flatForward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                    flatForward.y = 0;
                    flatForward.Normalize();

                    // Targets sit 0.5 ahead of the head on the horizontal plane, 0.1 below it, and
                    // 0.2 to each side. Example: a head at (0, 1.6, 0) facing +z gives left (-0.2,
                    // 1.5, 0.5) and right (0.2, 1.5, 0.5).
                    var centerPos = hmdPos + flatForward * 0.5f + Vector3.down * 0.1f;
                    var targetPos = centerPos + (-flatRight) * 0.2f;
                    var targetPos2 = centerPos + (flatRight) * 0.2f;

                    if (leftControllerTargetObj != null)
                        leftControllerTargetObj.transform.position = targetPos;
                    if (rightControllerTargetObj != null)
                        rightControllerTargetObj.transform.position = targetPos2;

                    var leftControllerPos = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                    var rightControllerPos = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;

                    if (is6DofController)
                    {
                        if (Vector3.Distance(leftControllerPos, targetPos) < 0.3f)
                        {
                            leftControllerReady = true;
                        }
                        else
                        {
                            leftControllerReady = false;
                        }
                    }

                    // A controller within 0.3 of its target counts as ready. Example: (0.25, 1.45,
                    // 0.6) is about 0.12 from the right target.
                    if (Vector3.Distance(rightControllerPos, targetPos2) < 0.3f)
                    {
                        rightControllerReady = true;
                    }
                    else
                    {
                        rightControllerReady = false;
                    }

                    // Hands are tested only while detected, so a hand lost from view keeps its
                    // last readiness.
                    if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected && HandTrackingSystem.instance.LeftHandManager.HandObj != null)
                    {
                        var leftHandPos = HandTrackingSystem.instance.LeftHandManager.HandObj.transform.position;
                        if (Vector3.Distance(leftHandPos, targetPos) < 0.3f)
                        {
                            leftHandReady = true;
                        }
                        else
                        {
                            leftHandReady = false;
                        }
                    }

                    if (HandTrackingSystem.instance.RightHandManager.IsHandDetected && HandTrackingSystem.instance.RightHandManager.HandObj != null)
                    {
                        var rightHandPos = HandTrackingSystem.instance.RightHandManager.HandObj.transform.position;
                        if (Vector3.Distance(rightHandPos, targetPos2) < 0.3f)
                        {
                            rightHandReady = true;
                        }
                        else
                        {
                            rightHandReady = false;
                        }
                    }

                    // Green tint when ready, red otherwise.
                    if (rightControllerReady || rightHandReady)
                    {
                        rightControllerTargetRenderer.material.SetColor("_Color", new Color(0.5f, 1f, 0.5f, 0.5f));
                    }
                    else
                    {
                        rightControllerTargetRenderer.material.SetColor("_Color", new Color(1f, 0.5f, 0.5f, 0.5f));
                    }

                    if (leftControllerTargetRenderer != null)
                    {
                        if (leftControllerReady || leftHandReady)
                        {
                            leftControllerTargetRenderer.material.SetColor("_Color", new Color(0.5f, 1f, 0.5f, 0.5f));
                        }
                        else
                        {
                            leftControllerTargetRenderer.material.SetColor("_Color", new Color(1f, 0.5f, 0.5f, 0.5f));
                        }
                    }

                    handIsReady = leftHandReady || rightHandReady;
                    // With 3DoF only the right controller counts; with 6DoF either controller
                    // does.
                    if (is6DofController)
                        controllerIsReady = leftControllerReady || rightControllerReady;
                    else
                        controllerIsReady = rightControllerReady;

                    yield return null;
                }

                if (leftControllerTargetObj != null)
                    Destroy(leftControllerTargetObj);
                if (rightControllerTargetObj != null)
                    Destroy(rightControllerTargetObj);

                // Motion resumes only with a valid height; otherwise the height check restores it
                // later.
                if (IsHeightValid)
                {
                    Debug.Log("[VRMeetingRecalibrateHandler::WaitForControllerPosition] Recover motion.");
                    VRMeetingAvatarManager.instance.IsForceSelfAvatarToIdle = false;
                }
                else
                {
                    Debug.Log("[VRMeetingRecalibrateHandler::WaitForControllerPosition] Conrtoller or hand is ready, but height is invalid, stay in idle.");
                }
            }

            /// <summary>
            /// Restarts the 2 s height poll, stopping any earlier coroutine first.
            /// </summary>
            private void StartCheckUserHeight()
            {
                Debug.Log($"[VRMeetingRecalibrateHandler::StartCheckUserHeight] initialHeightValid:{IsHeightValid}");
                if (checkHeightCoroutine != null)
                {
                    StopCoroutine(checkHeightCoroutine);
                    checkHeightCoroutine = null;
                }

                checkHeightCoroutine = StartCoroutine(CoroutineCheckHeight());
            }

            /// <summary>
            /// Polls every 2 s while a self avatar exists and acts only when the detector's result
            /// differs from the stored flag.
            /// </summary>
            private IEnumerator CoroutineCheckHeight()
            {
                while (true)
                {
                    if (VRMeetingAvatarManager.instance.selfAvatar != null)
                    {
                        var isHeightValid = VRMeetingAvatarManager.instance.UserHeightDetector.IsCurrentHeightValid;
                        if (isHeightValid != IsHeightValid)
                        {
                            DetectedHeightValidOrInValid(isHeightValid);
                        }
                    }

                    yield return new WaitForSeconds(CheckHeightInterval);
                }
            }

            private void StopCheckUserHeight()
            {
                if (checkHeightCoroutine != null)
                {
                    StopCoroutine(checkHeightCoroutine);
                    checkHeightCoroutine = null;
                }
            }
        }

        /// <summary>
        /// Runs per frame from the manager. It pushes the calibrated HMD height into a 60-sample
        /// queue shared by the sit detector and the auto calibrator, publishes the sit detection
        /// result, and in always-sit mode shifts the HMD by the stand-minus-sit gap while the user
        /// stands.
        /// </summary>
        public class VRMeetingHMDHeightAdjuster
        {
            private VRMeetingAvatarManager avatarManager;

            private bool isEnableAlwaysSitMode;
            /// <summary>
            /// Offset set through SetHMDHeight; it is combined with sitModeOffset in
            /// UpdateHmdOffset.
            /// </summary>
            private float heightOffset;
            /// <summary>
            /// Zero while seated; the negative stand-minus-sit gap while standing in always-sit
            /// mode.
            /// </summary>
            private float sitModeOffset;

            /// <summary>
            /// Shared by the sit detector and the auto calibrator, which both read the same recent
            /// heights.
            /// </summary>
            private ValueQueue hmdHeightQueue;
            private static readonly int HmdHeightQueueSize = 60;
            private SitPoseDetector sitPoseDetector;

            //auto recentering
            private FocusAutoCalibrator focusAutoCalibrator;
            /// <summary>
            /// When true, Update drives the auto calibrator on the Focus and Hubble headset values.
            /// </summary>
            private bool isEnableFocusAutoCalibration;

            /// <summary>
            /// Head height above the rig root in unscaled metres, minus sitModeOffset. Example:
            /// head 1.5 over a rig at 0 with scale 1 and an offset of -0.34 gives 1.84.
            /// </summary>
            public float UnscaledCalibratedHmdHeight
            {
                get
                {
                    return ((VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y - VRSystem.instance.CameraRigRoot.transform.position.y) / VRSystem.instance.CameraRigRoot.transform.lossyScale.y) - sitModeOffset;
                }
            }

            public VRMeetingHMDHeightAdjuster(VRMeetingAvatarManager avatarManager)
            {
                this.avatarManager = avatarManager;
                isEnableAlwaysSitMode = false;

                heightOffset = 0;
                sitModeOffset = 0;

                hmdHeightQueue = new ValueQueue(HmdHeightQueueSize);
                sitPoseDetector = new SitPoseDetector(hmdHeightQueue);
                focusAutoCalibrator = new FocusAutoCalibrator(hmdHeightQueue);
                isEnableFocusAutoCalibration = true;
            }

            /// <summary>
            /// The offset takes effect on the next Update.
            /// </summary>
            public void EnableAlwaysSitMode()
            {
                isEnableAlwaysSitMode = true;
            }

            /// <summary>
            /// Clears the sit offset and applies the change right away.
            /// </summary>
            public void DisableAlwaysSitMode()
            {
                isEnableAlwaysSitMode = false;
                sitModeOffset = 0;
                UpdateHmdOffset();
            }

            public void SetFocusAutoCalibrationActive(bool isActive)
            {
                isEnableFocusAutoCalibration = isActive;
            }

            /// <summary>
            /// Computes the offset that moves the head's local height to the target. Example:
            /// target 1.7 with a head at local 1.5 gives 0.2; the sit offset is then added.
            /// </summary>
            public void SetHMDHeight(float height)
            {
                heightOffset = height - VRSystem.instance.HmdManager.CameraHeadObj.transform.localPosition.y;
                UpdateHmdOffset();
            }

            /// <summary>
            /// Passes the updated stand and sit heights to the sit detector's threshold.
            /// </summary>
            public void UpdateSitDetectingThreshold()
            {
                sitPoseDetector.UpdateDetectingThreshold();
            }

            public void Update()
            {
                // Pushing first means the detectors below see this frame's height.
                hmdHeightQueue.PushValue(UnscaledCalibratedHmdHeight);
                if(isEnableFocusAutoCalibration)
                {
                    if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Focus ||
                        VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble)
                    {
                        focusAutoCalibrator?.Update();
                    }
                }
                sitPoseDetector.Update();
                // Assigning the property can rescale the rig when the value changes.
                avatarManager.IsSitPoseDetected = sitPoseDetector.IsSitPoseDetected;

                if (isEnableAlwaysSitMode)
                {
                    var sitPoseMinusStandPoseOffset = avatarManager.UnscaledStandPoseHmdHeight - avatarManager.UnscaledSitPoseHmdHeight;
                    // Example: stand 1.7 and sit 1.36 give -0.34 while standing, and 0 once
                    // sitting is detected.
                    sitModeOffset = sitPoseDetector.IsSitPoseDetected ? 0 : (-sitPoseMinusStandPoseOffset);
                    UpdateHmdOffset();
                }
            }

            private void UpdateHmdOffset()
            {
                VRSystem.instance.HeightAdjuster.SetHMDOffset(heightOffset + sitModeOffset);
            }
        }

        /// <summary>
        /// Plays ThumbsUp (1.5 s) and Clap (3 s) gestures on avatars in response to emoji events.
        /// The self avatar plays them only in non-VR mode and is held idle meanwhile. One stop
        /// timer per user ends each gesture, and a new gesture replaces the pending timer.
        /// </summary>
        public class VRMeetingEmojiAnimationController
        {
            private static readonly string TAG = nameof(VRMeetingEmojiAnimationController);

            /// <summary>
            /// IK state that makes the hands clap. On entry it swaps its own hand targets and bend
            /// goals into the arm solvers, remembering the originals, and turns IK on. Each update
            /// it swings the hand position weight between 0.5 and 1. On exit it restores the
            /// originals and the previous IK enabled state.
            /// </summary>
            private class VRAvatarClapHandIKStateCallback : IAvatarIKStateCallback
            {
                /// <summary>
                /// Length of each half-stroke in frames at animFps; at 30 fps, 3 frames is 0.1 s
                /// and 7 frames about 0.233 s. The sequence repeats.
                /// </summary>
                private int[] clapFrames = { 3, 7, 6, 9, 5, 7, 5, 9, 5, 8, 5, 8, 5, 8 };
                private float minWeight = 0.5f;
                private float maxWeight = 1f;
                private float animFps = 30f;

                private bool cachedIkEnabled;
                private Transform leftHandTarget;
                private Transform rightHandTarget;
                private Transform cachedLeftHandTarget;
                private Transform cachedRightHandTarget;

                private Transform leftHandBendGoal;
                private Transform rightHandBendGoal;
                private Transform cachedLeftHandBendGoal;
                private Transform cachedRightHandBendGoal;

                private int nextFrameIndex = 0;
                private float accumTime = 0f;
                private float targetTime = 0f;
                private bool isClaping = true;

                public void OnEnterState(IAvatarIKState ikState)
                {
                    // Targets are created once per callback. The null checks also recreate them
                    // when the spine they hung on was destroyed with an earlier avatar.
                    if (leftHandTarget == null)
                    {
                        leftHandTarget = new GameObject("LeftHandTarget").transform;
                        // Targets sit in front of the chest in spine space, with the right one
                        // slightly higher; the bend goals 1 to each side push the elbows outward.
                        leftHandTarget.SetParent(ikState.AvatarIK.references.spine);
                        leftHandTarget.localPosition = new Vector3(-0.1f, 0.175f, 0.3f);
                        leftHandTarget.localRotation = Quaternion.identity;
                    }
                    if (rightHandTarget == null)
                    {
                        rightHandTarget = new GameObject("RightHandTarget").transform;
                        rightHandTarget.SetParent(ikState.AvatarIK.references.spine);
                        rightHandTarget.localPosition = new Vector3(0.1f, 0.225f, 0.3f);
                        rightHandTarget.localRotation = Quaternion.identity;
                    }

                    if (leftHandBendGoal == null)
                    {
                        leftHandBendGoal = new GameObject("LeftHandBendGoal").transform;
                        leftHandBendGoal.SetParent(ikState.AvatarIK.references.spine);
                        leftHandBendGoal.localPosition = new Vector3(-1f, 0f, 0f);
                        leftHandBendGoal.localRotation = Quaternion.identity;
                    }
                    if (rightHandBendGoal == null)
                    {
                        rightHandBendGoal = new GameObject("RightHandBendGoal").transform;
                        rightHandBendGoal.SetParent(ikState.AvatarIK.references.spine);
                        rightHandBendGoal.localPosition = new Vector3(1f, 0f, 0f);
                        rightHandBendGoal.localRotation = Quaternion.identity;
                    }

                    cachedLeftHandTarget = ikState.AvatarIK.solver.leftArm.target;
                    ikState.AvatarIK.solver.leftArm.target = leftHandTarget;

                    cachedRightHandTarget = ikState.AvatarIK.solver.rightArm.target;
                    ikState.AvatarIK.solver.rightArm.target = rightHandTarget;

                    cachedLeftHandBendGoal = ikState.AvatarIK.solver.leftArm.bendGoal;
                    ikState.AvatarIK.solver.leftArm.bendGoal = leftHandBendGoal;

                    cachedRightHandBendGoal = ikState.AvatarIK.solver.rightArm.bendGoal;
                    ikState.AvatarIK.solver.rightArm.bendGoal = rightHandBendGoal;

                    // Each entry starts a rising stroke from the first frame count.
                    nextFrameIndex = 0;
                    targetTime = clapFrames[nextFrameIndex] / animFps;
                    accumTime = 0;
                    isClaping = true;

                    // The IK component is enabled while clapping; OnExitState puts the cached
                    // value back.
                    cachedIkEnabled = ikState.AvatarIK.enabled;
                    if (cachedIkEnabled == false)
                        ikState.AvatarIK.enabled = true;

                    ikState.LeftHandPosWeight = minWeight;
                    ikState.RightHandPosWeight = minWeight;
                }

                /// <summary>
                /// accumTime may pass targetTime within a frame; Mathf.Lerp clamps the ratio, and
                /// the weight snaps to its end value before the direction flips.
                /// </summary>
                public void OnUpdateState(IAvatarIKState ikState)
                {
                    float posWeight = 0f;

                    accumTime += Time.deltaTime;
                    var ratio = accumTime / targetTime;

                    if (isClaping)
                    {
                        posWeight = Mathf.Lerp(minWeight, maxWeight, ratio);
                        if(ratio >= 1f)
                        {
                            posWeight = maxWeight;

                            // Wraps around after the last of the 14 entries.
                            nextFrameIndex = (nextFrameIndex + 1) % clapFrames.Length;
                            targetTime = clapFrames[nextFrameIndex] / animFps;
                            accumTime = 0;
                            isClaping = false;
                        }
                    }
                    else
                    {
                        posWeight = Mathf.Lerp(maxWeight, minWeight, ratio);
                        if (ratio >= 1f)
                        {
                            posWeight = minWeight;

                            nextFrameIndex = (nextFrameIndex + 1) % clapFrames.Length;
                            targetTime = clapFrames[nextFrameIndex] / animFps;
                            accumTime = 0;
                            isClaping = true;
                        }
                    }

                    ikState.LeftHandPosWeight = posWeight;
                    ikState.RightHandPosWeight = posWeight;
                }

                /// <summary>
                /// Restores the cached targets and bend goals, so other IK driving resumes.
                /// </summary>
                public void OnExitState(IAvatarIKState ikState)
                {
                    ikState.AvatarIK.solver.leftArm.target = cachedLeftHandTarget;
                    ikState.AvatarIK.solver.rightArm.target = cachedRightHandTarget;

                    ikState.AvatarIK.solver.leftArm.bendGoal = cachedLeftHandBendGoal;
                    ikState.AvatarIK.solver.rightArm.bendGoal = cachedRightHandBendGoal;

                    if (cachedIkEnabled != ikState.AvatarIK.enabled)
                    {
                        ikState.AvatarIK.enabled = cachedIkEnabled;
                    }
                }
            }

            private VRMeetingAvatarManager avatarManager;

            /// <summary>
            /// Parallel lists: the index of an emoji type gives its duration in the other list.
            /// </summary>
            private List<EmojiType> emojiAnimTypeList = new List<EmojiType>() { EmojiType.ThumbsUp, EmojiType.Clap };
            private List<float> emojiAnimDurationList = new List<float>() { 1.5f, 3.0f };
            /// <summary>
            /// Stop timer per user id; RemoveCoroutine stops it before a new gesture is added.
            /// </summary>
            private Dictionary<string, Coroutine> coroutineMap = new Dictionary<string, Coroutine>();

            /// <summary>
            /// One clap IK callback per user id, reused for every later clap.
            /// </summary>
            private Dictionary<string, IAvatarIKStateCallback> stateCallbackMap = new Dictionary<string, IAvatarIKStateCallback>();

            public VRMeetingEmojiAnimationController(VRMeetingAvatarManager avatarManager)
            {
                this.avatarManager = avatarManager;
            }

            public void StartSyncOtherPlayersAvatars()
            {
                EventBus.StartListeningEvent<SpawnSelfEmojiEvent>(OnSpawnSelfEmojiEvent);
                EventBus.StartListeningEvent<SpawnSelfEmojiAtLocationOneShotEvent>(OnSpawnSelfEmojiOneShotEvent);
                EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateEmojiStatusEvent>(OnSpawnOthersEmojiEvent);
                EventBus.StartListeningEvent<VRMeetingMultiplayerSpawnEmojiOneShotEvent>(OnSpawnOthersEmojiOneShotEvent);
            }

            public void StopSyncAndDestroyOtherPlayersAvatars()
            {
                EventBus.StopListeningEvent<SpawnSelfEmojiEvent>(OnSpawnSelfEmojiEvent);
                EventBus.StopListeningEvent<SpawnSelfEmojiAtLocationOneShotEvent>(OnSpawnSelfEmojiOneShotEvent);
                EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateEmojiStatusEvent>(OnSpawnOthersEmojiEvent);
                EventBus.StopListeningEvent<VRMeetingMultiplayerSpawnEmojiOneShotEvent>(OnSpawnOthersEmojiOneShotEvent);
            }

            private void OnSpawnSelfEmojiEvent(SpawnSelfEmojiEvent inEvent)
            {
                Debug.Log($"[{TAG}::OnSpawnSelfEmojiEvent] emojiType: {inEvent.emojiType}");
                TriggerSelfAnimation(inEvent.emojiType);
            }

            private void OnSpawnSelfEmojiOneShotEvent(SpawnSelfEmojiAtLocationOneShotEvent inEvent)
            {
                Debug.Log($"[{TAG}::OnSpawnSelfEmojiOneShotEvent] emojiType: {inEvent.emojiType}");
                TriggerSelfAnimation(inEvent.emojiType);
            }

            /// <summary>
            /// The right-hand type is used when the right hand is spawning, the left-hand type
            /// otherwise.
            /// </summary>
            private void OnSpawnOthersEmojiEvent(VRMeetingMultiplayerUpdateEmojiStatusEvent inEvent)
            {
                Debug.Log($"[{TAG}::OnSpawnOthersEmojiEvent] senderPlayerId: {inEvent.senderPlayerId}" +
                    $" isRightHandSpawning: {inEvent.isRightHandSpawning} rightHandEmojiType: {inEvent.rightHandEmojiType}" +
                    $" isLeftHandSpawning: {inEvent.isLeftHandSpawning} leftHandEmojiType: {inEvent.leftHandEmojiType}");
                EmojiType emojiType = inEvent.isRightHandSpawning ? inEvent.rightHandEmojiType : inEvent.leftHandEmojiType;
                TriggerOthersAnimation(inEvent.senderPlayerId, emojiType);
            }

            private void OnSpawnOthersEmojiOneShotEvent(VRMeetingMultiplayerSpawnEmojiOneShotEvent inEvent)
            {
                Debug.Log($"[{TAG}::OnSpawnOthersEmojiOneShotEvent] senderPlayerId: {inEvent.senderPlayerId} emojiType: {inEvent.emojiType}");
                TriggerOthersAnimation(inEvent.senderPlayerId, inEvent.emojiType);
            }

            /// <summary>
            /// Plays a gesture on the self avatar in non-VR mode, if one exists and the type is
            /// supported. On success it cancels the previous timer, forces the avatar idle and
            /// starts a timer for the type's duration.
            /// </summary>
            private void TriggerSelfAnimation(EmojiType emojiType)
            {
                if (!VRSystem.instance.IsNonVRMode)
                    return;

                if (avatarManager.selfAvatar == null)
                    return;

                if (!emojiAnimTypeList.Contains(emojiType))
                    return;

                Debug.Log($"[{TAG}::TriggerSelfAnimation] emojiType: {emojiType}");

                bool isSuccess = PlayEmojiAnimation(avatarManager.selfAvatar, emojiType);
                if (!isSuccess)
                    return;

                RemoveCoroutine(avatarManager.selfAvatar);

                if (!avatarManager.isForceSelfAvatarToIdle)
                {
                    avatarManager.isForceSelfAvatarToIdle = true;
                }

                int index = emojiAnimTypeList.IndexOf(emojiType);
                float duration = emojiAnimDurationList[index];
                var coroutine = avatarManager.StartCoroutine(DelayStopSelfAnimation(duration));

                var userId = avatarManager.selfAvatar.userId;
                // Safe after RemoveCoroutine, which removes any earlier entry for this user whose
                // coroutine handle is set.
                coroutineMap.Add(userId, coroutine);
            }

            /// <summary>
            /// When the time is up it clears forced idle and stops the gesture.
            /// </summary>
            private IEnumerator DelayStopSelfAnimation(float animTime)
            {
                yield return new WaitForSeconds(animTime);

                if (avatarManager.isForceSelfAvatarToIdle)
                {
                    avatarManager.isForceSelfAvatarToIdle = false;
                }

                Debug.Log($"[{TAG}::DelayStopSelfAnimation] animTime: {animTime}");
                avatarManager.selfAvatar.StopEmojiAnimation();
            }

            /// <summary>
            /// Same flow for loaded remote avatars, without idle forcing.
            /// </summary>
            private void TriggerOthersAnimation(string userId, EmojiType emojiType)
            {
                if (!avatarManager.otherPlayersAvatars.ContainsKey(userId))
                    return;

                if (!emojiAnimTypeList.Contains(emojiType))
                    return;

                var otherAvatar = avatarManager.otherPlayersAvatars[userId];

                Debug.Log($"[{TAG}::TriggerOthersAnimation] emojiType: {emojiType}");

                bool isSuccess = PlayEmojiAnimation(otherAvatar, emojiType);
                if (!isSuccess)
                    return;

                RemoveCoroutine(otherAvatar);

                int index = emojiAnimTypeList.IndexOf(emojiType);
                float duration = emojiAnimDurationList[index];
                var coroutine = avatarManager.StartCoroutine(DelayStopOthersAnimation(otherAvatar, duration));
                coroutineMap.Add(userId, coroutine);
            }

            private IEnumerator DelayStopOthersAnimation(VRMeetingAvatar otherAvatar, float animTime)
            {
                yield return new WaitForSeconds(animTime);
                Debug.Log($"[{TAG}::DelayStopOthersAnimation] animTime: {animTime}");
                otherAvatar.StopEmojiAnimation();
            }

            /// <summary>
            /// Stops and forgets this user's pending stop timer so that a new gesture gets its own.
            /// </summary>
            private void RemoveCoroutine(VRMeetingAvatar avatar)
            {
                var userId = avatar.userId;
                if (coroutineMap.ContainsKey(userId))
                {
                    var coroutine = coroutineMap[userId];
                    if (coroutine != null)
                    {
                        avatarManager.StopCoroutine(coroutine);
                        coroutineMap.Remove(userId);
                    }
                }
            }

            /// <summary>
            /// ThumbsUp plays directly. Clap uses a blended animation for the four CC3 base avatar
            /// types and the IK callback for every other type. An avatar with no controller or base
            /// counts as Custom and Male. Other emoji types return false.
            /// </summary>
            private bool PlayEmojiAnimation(VRMeetingAvatar avatar, EmojiType emojiType)
            {
                Debug.Log($"[{TAG}::PlayEmojiAnimation] emojiType: {emojiType}");
                switch (emojiType)
                {
                    case EmojiType.ThumbsUp:
                        return avatar.PlayEmojiAnimation((int)emojiType);
                    case EmojiType.Clap:
                        AvatarCreator.AvatarType avatarType = AvatarCreator.AvatarType.Custom;
                        AvatarCreator.AvatarGender gender = AvatarCreator.AvatarGender.Male;
                        if (avatar.avatarController != null && avatar.avatarController.AvatarBase != null)
                        {
                            avatarType = avatar.avatarController.AvatarBase.Type;
                            gender = avatar.avatarController.AvatarBase.Gender;
                        }

                        switch (avatarType)
                        {
                            // Use blending if avatar is base avatar
                            case AvatarCreator.AvatarType.CC3BaseMale:
                            case AvatarCreator.AvatarType.CC3BaseMasculine:
                            case AvatarCreator.AvatarType.CC3BaseFemale:
                            case AvatarCreator.AvatarType.CC3BaseFeminine:
                                float blendingValue = GetBlendingValueByAvatarType(avatarType, gender);
                                return avatar.PlayEmojiBlendingAnimation((int)emojiType, blendingValue);

                            // Use handIK if avatar is not base avatar
                            default:
                                var stateCallback = GetStateCallback(avatar);
                                return avatar.PlayEmojiIKAnimation((int)emojiType, stateCallback);
                        }
                    default:
                        return false;
                }
            }

            /// <summary>
            /// CC3BaseMale gives -0.6 for non-female and 0 for female. CC3BaseMasculine gives 0.4.
            /// All other types, including the female and feminine bases, give 0.
            /// </summary>
            private float GetBlendingValueByAvatarType(AvatarCreator.AvatarType type, AvatarCreator.AvatarGender gender)
            {
                switch (type)
                {
                    case AvatarCreator.AvatarType.CC3BaseMale:
                        {
                            if (gender != AvatarCreator.AvatarGender.Female)
                            {
                                return -0.6f;
                            }
                            else
                            {
                                return 0f;
                            }
                        }
                    case AvatarCreator.AvatarType.CC3BaseMasculine:
                        {
                            if (gender != AvatarCreator.AvatarGender.Female)
                            {
                                return 0.4f;
                            }
                            else
                            {
                                return 0.4f;
                            }
                        }
                    default:
                        return 0f;
                }
            }

            /// <summary>
            /// Looks up the user's callback, creating and storing one on first use.
            /// </summary>
            private IAvatarIKStateCallback GetStateCallback(VRMeetingAvatar avatar)
            {
                IAvatarIKStateCallback callback;
                if (stateCallbackMap.ContainsKey(avatar.userId))
                {
                    callback = stateCallbackMap[avatar.userId];
                }
                else
                {
                    callback = new VRAvatarClapHandIKStateCallback();
                    stateCallbackMap.Add(avatar.userId, callback);
                }
                return callback;
            }
        }
    }
}
