using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.PrivateTalk;
using VRMeeting.Users;

namespace VRMeeting.NoneVR
{
    // Viewer's private talk window: the other user's name and snapshot, the talking animation and one panel for each talk status.
    public class ViewerPrivateTalkMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI userNameText = null;
        [SerializeField] private TextMeshProUGUI minimumUserNameText = null;
        [SerializeField] private Image snapshotImage = null;
        [SerializeField] private Texture2D defaultAvatarIcon = null;
        [SerializeField] private GameObject talkingAnimationRoot = null;
        // One root for each PrivateTalkStatus, in the enum's order; only the current one is shown.
        [SerializeField] private GameObject[] statusRoots = new GameObject[0];

        /// <summary>
        /// Holds a copy of the Image's material, so changing the snapshot texture does not alter
        /// other Images that share the original.
        /// </summary>
        private Material snapshotMaterial = null;
        private PrivateTalkStatus currentStatus = PrivateTalkStatus.Disabled;

        public PrivateTalkStatus CurrentStatus => currentStatus;

        public void SetUserInfo(User target)
        {
            if (target == null || target.Profile == null)
            {
                return;
            }
            SetText(userNameText, target.Profile.Name);
            SetText(minimumUserNameText, target.Profile.Name);
            LoadUserSnapshot(target);
        }

        public void LoadUserSnapshot(User target)
        {
            if (snapshotImage == null)
            {
                return;
            }
            if (snapshotMaterial == null)
            {
                // If the Image has no material, nothing is copied and the snapshot is skipped. The
                // copy is tried again on the next call.
                snapshotMaterial = snapshotImage.material != null ? new Material(snapshotImage.material) : null;
                snapshotImage.material = snapshotMaterial;
            }
            if (snapshotMaterial == null)
            {
                return;
            }

            // A local copy for the callbacks below.
            Material material = snapshotMaterial;
            if (target == null || VRMeetingAvatarSnapshotManager.instance == null)
            {
                // With no user or no snapshot manager, the default icon is shown, with gender
                // index 1 and marked as default.
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, material, 1, true);
                return;
            }
            VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(target,
                (Texture2D texture, int genderIdx, bool isDefaultAvatar) =>
                {
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, material, genderIdx, isDefaultAvatar);
                },
                (string errorMsg) =>
                {
                    Debug.LogError("[ViewerPrivateTalkMenuView::LoadUserSnapshot] msg:" + errorMsg);
                    // On a load error the default icon is used as well, so an earlier user's
                    // picture does not stay.
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, material, 1, true);
                });
        }

        public void SetTalkingAnimationActive(bool active)
        {
            SetGameObjectActive(talkingAnimationRoot, active);
        }

        public void SetStatus(PrivateTalkStatus status)
        {
            currentStatus = status;
            // A status whose number is not below statusRoots.Length hides every root.
            for (int i = 0; i < statusRoots.Length; i++)
            {
                SetGameObjectActive(statusRoots[i], i == (int)status);
            }
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (null != obj && value != obj.activeSelf) obj.SetActive(value);
        }

        private void SetText(TextMeshProUGUI textUi, string value)
        {
            if (null != textUi) textUi.SetText(value);
        }
    }
}
