using UnityEngine;
using VRAvatar;

namespace VRMeeting
{
    /// <summary>
    /// Put on a camera that must see the whole avatar of the local user (as in a mirror): the parts that are
    /// culled for the user's own eyes are rendered for this camera. Without an avatar set, it uses the self avatar.
    /// </summary>
    public class VRMeetingMirror : VRAvatarRenderingFullBodyObject
    {
        /// <summary>
        /// Falls back to the self avatar only while no controller is set. The fallback is looked up
        /// on every read and never stored, so setting null brings it back.
        /// </summary>
        public override VRAvatarController AvatarController
        {
            get
            {
                if (avatarController == null && VRMeetingAvatarManager.instance != null &&
                    VRMeetingAvatarManager.instance.SelfAvatar != null)
                {
                    return VRMeetingAvatarManager.instance.SelfAvatar.avatarController;
                }
                return avatarController;
            }
            set { avatarController = value; }
        }
    }
}
