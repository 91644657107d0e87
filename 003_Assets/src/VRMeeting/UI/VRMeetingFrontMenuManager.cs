using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.UI
{
    /// <summary>
    /// Places menus and dialogs in front of the user. "WithDelay" waits for the end of the frame,
    /// so that the head pose of this frame is used (menus opened in the same frame as a teleport).
    /// </summary>
    public class VRMeetingFrontMenuManager : MonoBehaviour
    {
        private const float DefaultDistance = 1.5f;

        private static VRMeetingFrontMenuManager frontMenuManager = null;
        public static VRMeetingFrontMenuManager instance
        {
            get
            {
                // Uses an existing manager in the scene if there is one; otherwise creates one
                // that survives scene loads.
                if (frontMenuManager == null)
                {
                    frontMenuManager = FindObjectOfType(typeof(VRMeetingFrontMenuManager)) as VRMeetingFrontMenuManager;
                }
                if (frontMenuManager == null)
                {
                    GameObject managerObj = new GameObject("VRMeetingFrontMenuManager");
                    DontDestroyOnLoad(managerObj);
                    frontMenuManager = managerObj.AddComponent<VRMeetingFrontMenuManager>();
                }
                return frontMenuManager;
            }
        }

        private static Transform HeadTransform
        {
            get
            {
                if (null == VRSystem.instance || null == VRSystem.instance.HmdManager || null == VRSystem.instance.HmdManager.CameraHeadObj)
                {
                    // Null while the HMD head object is not available.
                    return null;
                }
                return VRSystem.instance.HmdManager.CameraHeadObj.transform;
            }
        }

        // The point at the given distance in front of the user (horizontal), at head height plus the height offset.
        public Vector3 GetCurrentInFrontOfPlayerPosition(float distance = DefaultDistance, float heightOffset = 0f)
        {
            Transform head = HeadTransform;
            // With no head, positions are relative to the world origin.
            Vector3 headPosition = null != head ? head.position : Vector3.zero;
            Vector3 position = headPosition + MenuUtil.GetPlayerFrontRelativePosition(distance);
            position.y += heightOffset;
            return position;
        }

        // The point a menu at the given transform looks at (Transform.LookAt) so that its front faces the user.
        public Vector3 GetCurrentInFrontOfPlayerLookAtPosition(Transform target)
        {
            Transform head = HeadTransform;
            if (null == target)
            {
                return Vector3.zero;
            }
            if (null == head)
            {
                return target.position + Vector3.forward;
            }
            // The point lies on the far side of the menu from the head, so LookAt turns the menu's
            // forward axis away from the user. Head (0,1.6,0) and menu (0,1.6,1.5) give (0,1.6,3).
            Vector3 awayFromHead = target.position - head.position;
            // Zeroing y keeps the menu upright when the head is higher or lower than it.
            awayFromHead.y = 0f;
            return target.position + awayFromHead;
        }

        public void MoveInFrontOfPlayerImmediately(Transform target, float distance = DefaultDistance, float heightOffset = 0f)
        {
            if (null == target)
            {
                return;
            }
            // Must come before LookAt, because the look-at point depends on the new position.
            target.position = GetCurrentInFrontOfPlayerPosition(distance, heightOffset);
            target.LookAt(GetCurrentInFrontOfPlayerLookAtPosition(target));
        }

        public void MoveInFrontOfPlayerWithDelay(Transform target, float distance = DefaultDistance, float heightOffset = 0f)
        {
            if (null == target)
            {
                return;
            }
            StartCoroutine(MoveInFrontOfPlayerAtEndOfFrame(target, distance, heightOffset));
        }

        private IEnumerator MoveInFrontOfPlayerAtEndOfFrame(Transform target, float distance, float heightOffset)
        {
            yield return new WaitForEndOfFrame();
            // The target may be destroyed during the wait.
            if (null != target)
            {
                MoveInFrontOfPlayerImmediately(target, distance, heightOffset);
            }
        }
    }
}
