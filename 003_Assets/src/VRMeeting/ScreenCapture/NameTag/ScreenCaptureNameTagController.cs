using UnityEngine;
using TMPro;
using VRMeeting.Users;

namespace VRMeeting.ScreenCapture.NameTag
{
    /// <summary>
    /// Name tag over an avatar's head that appears in the photos of the screen capture tool
    /// </summary>
    public class ScreenCaptureNameTagController : MonoBehaviour
    {
        [SerializeField] private TMP_Text nameText;
        // height of the tag over the head (m)
        [SerializeField] private float headOffset = 0.3f;

        private VRMeetingAvatar avatar;

        public string UserId { get; private set; } = string.Empty;
        public string UserName { get; private set; } = string.Empty;

        /// <summary>
        /// A null avatar leaves the user id empty. The object is renamed with the id so each tag
        /// can be told apart.
        /// </summary>
        public void InitWithUserAndAvatar(User user, VRMeetingAvatar avatar)
        {
            this.avatar = avatar;
            UserId = avatar != null ? avatar.userId : string.Empty;
            UserName = user != null && user.Profile != null ? user.Profile.Name : string.Empty;
            if (nameText != null)
            {
                nameText.text = UserName;
            }
            name = "ScreenCaptureNameTag_" + UserId;
            UpdateTransform();
        }

        /// <summary>
        /// Once the avatar is destroyed the tag removes itself. LateUpdate runs after this frame's
        /// avatar movement, so the tag does not lag a frame.
        /// </summary>
        private void LateUpdate()
        {
            if (avatar == null)
            {
                Destroy(gameObject);
                return;
            }
            UpdateTransform();
        }

        private void UpdateTransform()
        {
            // Without a head transform the tag keeps its last position.
            if (avatar == null || avatar.hmd == null)
            {
                return;
            }
            transform.position = avatar.hmd.position + Vector3.up * headOffset;
        }
    }
}
