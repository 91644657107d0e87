/*
 * Shows a lock's state by switching two object groups in opposite directions, and separately shows
 * or hides the button root.
 */
using UnityEngine;

namespace  VRMeeting.HostControl.UI
{
    public class RolesAndPermissionsLockBtnView : MonoBehaviour
    {
        [SerializeField] private GameObject btnRoot;
        [SerializeField] private GameObject[] enableStateObjs;
        [SerializeField] private GameObject[] disableStateObjs;

        /// <summary>
        /// Locked activates enableStateObjs and deactivates disableStateObjs; unlocked does the
        /// reverse. SetActive runs only where the state differs.
        /// </summary>
        public void SetLocked(bool isLock)
        {
            foreach (var obj in enableStateObjs)
            {
                if (obj.activeSelf != isLock)
                    obj.SetActive(isLock);
            }
            foreach (var obj in disableStateObjs)
            {
                if (obj.activeSelf == isLock)
                    obj.SetActive(!isLock);
            }
        }

        public void SetBtnRootActive(bool isActive)
        {
            // A missing root is ignored, and an unchanged state needs no call.
            if (btnRoot == null || btnRoot.activeSelf == isActive) return;
            
            btnRoot.SetActive(isActive);
        }
    }
}
