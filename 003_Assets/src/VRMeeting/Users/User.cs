using CommonComponent;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Events.SafeZone;

namespace VRMeeting.Users
{
    /// <summary>
    /// Plain data for one meeting participant. All fields are public and are changed in place by
    /// UsersDataHandler.
    /// </summary>
    public class User
    {
        public UserProfile Profile;
        public UserStatus Status;
        public UserRelationship Relationship;
        public VRHeadSetDevice HeadSetDevice;
        public UserDeviceTrackingMethod ControllerTrackingMethod;
        public VRAvatar.AvatarPoseState UserAvatarPoseState;
        public UserAvatarInfo AvatarInfo;
        public float StandPoseHmdHeight;
        public float SitPoseHmdHeight;
        public float ArmLength;
        public bool IsRecording;
        public bool IsHost;
        public bool IsBRBMode;
        public ESyncPaidType UserPaidType;
        public bool AllowPermissionRequest;
        public bool IsPlaying360Video;
        public bool IsPlaying360Image;
        public bool IsRoomOwner;
        public bool IsGuest;
        public bool IsExternalGuest;
        public string CommunityUserData;
        public int CaptionLanguage;
        public bool IsCaptionOrMeetingAvailable;
        public bool IsCaptionStarted;
        // Whether the user has answered the usage tracking (collect user data) question.
        public bool HasSetApplicationUsageTracking;
        // 1: agreed, otherwise not agreed.
        public int ApplicationUsageTrackingSetting;
        public VfbUserInfo MyVfbUserInfo;
        public UserSafeZoneInfo SafeZoneInfo;

        /// <summary>
        /// Defaults to Online, Unknown relationship, and an undefined headset, tracking method and
        /// pose. The remaining options take the defaults of the full constructor.
        /// </summary>
        public User(UserProfile profile, UserAvatarInfo avatarInfo)
            : this(profile, UserStatus.Online, UserRelationship.Unknown, VRHeadSetDevice.NotDefined, UserDeviceTrackingMethod.Unknown, VRAvatar.AvatarPoseState.Unknown, avatarInfo)
        {
        }

        /// <summary>
        /// IsPlaying360Image has no parameter, so it always starts false. MyVfbUserInfo and
        /// SafeZoneInfo are not set here and start null.
        /// </summary>
        public User(
            UserProfile profile
            , UserStatus status
            , UserRelationship relationship
            , VRHeadSetDevice headSetDevice
            , UserDeviceTrackingMethod controllerTrackingMethod
            , VRAvatar.AvatarPoseState avatarPoseState
            , UserAvatarInfo avatarInfo
            , float standPoseHmdHeight = 0.0f
            , float sitPoseHmdHeight = 0.0f
            , float armLength = 0.0f
            , bool isRecording = false
            , bool isHost = false
            , bool isBRBMode = false
            , ESyncPaidType userPaidType = ESyncPaidType.Unkown
            , bool allowPermissionRequest = true
            , bool isPlaying360Video = false
            , bool isRoomOwner = false
            , bool isGuest = false
            , bool isExternalGuest = false
            , string communityUserData = ""
            , int captionLanguage = 0
            , bool isCaptionOrMeetingAvailable = false
            , bool isCaptionStarted = false
            , bool hasSetAgreeCollectUserData = false
            , int isAgreeCollectUserData = 0)
        {
            // A null profile or avatar info is replaced by an empty one, so both are non-null
            // right after construction. Callers such as SetMyIkType depend on this.
            Profile = profile ?? new UserProfile();
            Status = status;
            Relationship = relationship;
            HeadSetDevice = headSetDevice;
            ControllerTrackingMethod = controllerTrackingMethod;
            UserAvatarPoseState = avatarPoseState;
            AvatarInfo = avatarInfo ?? new UserAvatarInfo();
            StandPoseHmdHeight = standPoseHmdHeight;
            SitPoseHmdHeight = sitPoseHmdHeight;
            ArmLength = armLength;
            IsRecording = isRecording;
            IsHost = isHost;
            IsBRBMode = isBRBMode;
            UserPaidType = userPaidType;
            AllowPermissionRequest = allowPermissionRequest;
            IsPlaying360Video = isPlaying360Video;
            IsRoomOwner = isRoomOwner;
            IsGuest = isGuest;
            IsExternalGuest = isExternalGuest;
            CommunityUserData = communityUserData;
            CaptionLanguage = captionLanguage;
            IsCaptionOrMeetingAvailable = isCaptionOrMeetingAvailable;
            IsCaptionStarted = isCaptionStarted;
            // The parameter names differ from the fields. hasSetAgreeCollectUserData sets
            // HasSetApplicationUsageTracking, and isAgreeCollectUserData sets
            // ApplicationUsageTrackingSetting.
            HasSetApplicationUsageTracking = hasSetAgreeCollectUserData;
            ApplicationUsageTrackingSetting = isAgreeCollectUserData;
        }
    }
}
