using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI.FloatingUi;

namespace VRMeeting.PDS.UI.FloatingUi
{
    /// <summary>
    /// Base of the floating windows (mirror, presentation note) that float beside a content window.
    /// </summary>
    public class PDSFloatingUiBaseController : MonoBehaviour
    {
        [SerializeField]
        private PDSFloatingUiControlBarBaseController controlBar = null;

        /// <summary> Distance in front of the hmd when the window is shown. </summary>
        [SerializeField]
        private float distanceToHmd = 0.8f;

        public PDSFloatingUiControlBarBaseController ControlBar => controlBar;

        /// <summary>
        /// Overrides must call base, or listeners miss the enable and disable events.
        /// </summary>
        public virtual void OnEnable()
        {
            EventBus.TriggerEvent(new PDSFloatingUiEnableEvent(this));
        }

        public virtual void OnDisable()
        {
            EventBus.TriggerEvent(new PDSFloatingUiDisableEvent(this));
        }

        /// <summary> Subclasses inform the floating ui device, which destroys the window. </summary>
        public virtual void Close()
        {
            Debug.Log("[PDSFloatingUiBaseController][Close] " + gameObject.name);
        }

        /// <summary> Shows the window in front of the hmd, at the hmd's height, facing the user. </summary>
        public virtual void ShowSameHeightWithHmd()
        {
            // Without a head camera the window keeps its current place.
            if (null == VRSystem.instance || null == VRSystem.instance.HmdManager || null == VRSystem.instance.HmdManager.CameraHeadObj)
            {
                Debug.LogError("[PDSFloatingUiBaseController][ShowSameHeightWithHmd] no hmd camera");
                return;
            }

            Transform hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 forward = hmdTransform.forward;
            // Dropping the vertical part keeps the window upright and at head height when the user
            // looks up or down.
            forward.y = 0.0f;
            // Looking almost straight up or down leaves a near-zero vector that cannot be
            // normalized, so world forward is used instead.
            if (forward.sqrMagnitude < 0.0001f)
            {
                forward = Vector3.forward;
            }
            forward.Normalize();

            transform.position = hmdTransform.position + forward * distanceToHmd;
            transform.rotation = Quaternion.LookRotation(forward);
        }
    }
}
