using UnityEngine;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Small panel of a user item showing which functions the host has locked for the user.
    /// </summary>
    public class IndividualLockStateCtrl : MonoBehaviour
    {
        /// <summary>
        /// Optional root. When empty, this object itself is shown or hidden.
        /// </summary>
        [SerializeField] private GameObject dialogRoot = null;
        [SerializeField] private GameObject shareLockIcon = null;
        [SerializeField] private GameObject teleportLockIcon = null;
        [SerializeField] private GameObject lockToSeatIcon = null;
        [SerializeField] private GameObject muteIcon = null;
        [SerializeField] private GameObject annotationLockIcon = null;
        [SerializeField] private GameObject drawingPenLockIcon = null;
        [SerializeField] private GameObject emojiLockIcon = null;
        [SerializeField] private GameObject laserPenLockIcon = null;
        [SerializeField] private GameObject snapshotLockIcon = null;

        public void SetDialogActive(bool isActive)
        {
            GameObject root = dialogRoot != null ? dialogRoot : gameObject;
            if (root.activeSelf != isActive)
            {
                root.SetActive(isActive);
            }
        }

        public void SetLockState(HostControlIndividualUserData userData)
        {
            // Null data returns early and leaves the icons as they were, without clearing them.
            if (userData == null)
            {
                return;
            }

            // Each icon is shown exactly when its lock is on. Icons left unassigned are skipped.
            SetActive(shareLockIcon, userData.IsLockShare);
            SetActive(teleportLockIcon, userData.IsLockTeleport);
            SetActive(lockToSeatIcon, userData.IsLockToSeat);
            SetActive(muteIcon, userData.IsMute);
            SetActive(annotationLockIcon, userData.IsLockAnnotation);
            SetActive(drawingPenLockIcon, userData.IsLockDrawingPen);
            SetActive(emojiLockIcon, userData.IsLockEmoji);
            SetActive(laserPenLockIcon, userData.IsLockLaserPen);
            SetActive(snapshotLockIcon, userData.IsLockSnapshot);
        }

        /// <summary>
        /// SetActive is called only on a change, and a null icon is ignored.
        /// </summary>
        private static void SetActive(GameObject go, bool isActive)
        {
            if (go != null && go.activeSelf != isActive)
            {
                go.SetActive(isActive);
            }
        }
    }
}
