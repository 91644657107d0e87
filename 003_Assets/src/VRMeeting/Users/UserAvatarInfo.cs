using UnityEngine;
using VRAvatar;
using VRAvatar.AvatarData;

namespace VRMeeting.Users
{
    /// <summary>
    /// Avatar appearance and tracking settings for one user. It also holds runtime Unity assets and
    /// loaded model data.
    /// </summary>
    public class UserAvatarInfo
    {
        public enum AvatarDataStatus
        {
            Unknown = 0,
            NoData,
            Requesting,
            HasData,
            Ready
        }

        public int AvatarIndex;
        public Color ClothColor;
        public string AvatarId;
        public string AvatarKey;
        public EyeTrackingType EyeTrackingType;
        public LipSyncType LipSyncType;
        public IKType IkType;

        public Texture2D AvatarSnapshot;
        public AvatarDataStatus AvatarSnapshotStatus = AvatarDataStatus.Unknown;

        public VRAvatarModelData CustomizedAvatarData;
        public AvatarDataStatus CustomizedAvatarDataStatus = AvatarDataStatus.Unknown;

        public VRAvatarModelData CurrentUsedAvatarData;

        /// <summary>
        /// Strings start empty rather than null, and the cloth color starts white.
        /// </summary>
        public UserAvatarInfo()
        {
            AvatarIndex = 0;
            ClothColor = Color.white;
            AvatarId = string.Empty;
            AvatarKey = string.Empty;
            EyeTrackingType = EyeTrackingType.Unknown;
            LipSyncType = LipSyncType.Unknown;
            IkType = IKType.Unknown;
        }

        /// <summary>
        /// Values are stored exactly as given; null strings are not replaced.
        /// </summary>
        public UserAvatarInfo(int avatarIndex, Color clothColor, string avatarId, string avatarKey, EyeTrackingType eyeTrackingType, LipSyncType lipSyncType, IKType ikType)
        {
            AvatarIndex = avatarIndex;
            ClothColor = clothColor;
            AvatarId = avatarId;
            AvatarKey = avatarKey;
            EyeTrackingType = eyeTrackingType;
            LipSyncType = lipSyncType;
            IkType = ikType;
        }

        public void SetCurrentUsedUpperBodyStyle(string upperBodyStyle)
        {
            // Comparing through object is a plain reference check, so any overloaded == on
            // VRAvatarModelData is bypassed. When no current data exists, the call does nothing.
            object data = CurrentUsedAvatarData;
            if (data == null)
            {
                return;
            }
            CurrentUsedAvatarData.upperBodyStyle = upperBodyStyle;
        }

        public void SetCurrentUsedLowerBodyStyle(string lowerBodyStyle)
        {
            object data = CurrentUsedAvatarData;
            if (data == null)
            {
                return;
            }
            CurrentUsedAvatarData.lowerBodyStyle = lowerBodyStyle;
        }

        /// <summary>
        /// Only the snapshot texture is released. CustomizedAvatarData, CurrentUsedAvatarData and
        /// CustomizedAvatarDataStatus are left untouched. The status is reset even when there was
        /// no texture.
        /// </summary>
        public void DestroyUnityAssets()
        {
            if (AvatarSnapshot != null)
            {
                Object.Destroy(AvatarSnapshot);
                // Unity destroys the object later in the frame, so the field is cleared right away
                // to keep later code from using it.
                AvatarSnapshot = null;
            }
            AvatarSnapshotStatus = AvatarDataStatus.Unknown;
        }
    }
}
