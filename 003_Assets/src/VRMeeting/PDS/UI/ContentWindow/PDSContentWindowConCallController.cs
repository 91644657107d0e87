using CommonComponent;
using UnityEngine;
using VRMeeting.ConferenceCall;
using VRMeeting.Events.ConferenceCall;

namespace VRMeeting.PDS.UI.ContentWindow
{
    // Conference call part of a virtual desktop window: joins / leaves the call and attaches the virtual webcam to the window.
    public class PDSContentWindowConCallController : MonoBehaviour
    {
        [SerializeField]
        private PDSContentWindowConCallView conCallView = null;

        /// <summary>
        /// One-way switch: ForceDisable sets it and nothing here clears it, so JoinConferenceCall
        /// and AttachVirtualWebcam stay no-ops from then on.
        /// </summary>
        private bool isInConferenceCall = false;
        private bool isWebcamAttached = false;
        private bool isForceDisabled = false;

        public bool IsInConferenceCall => isInConferenceCall;
        public bool IsWebcamAttached => isWebcamAttached;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<VirtualWebcamEnableEvent>(OnVirtualWebcamEnable);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VirtualWebcamEnableEvent>(OnVirtualWebcamEnable);
        }

        public void JoinConferenceCall()
        {
            if (isForceDisabled)
            {
                Debug.Log("[PDSContentWindowConCallController::JoinConferenceCall] Disabled, ignore.");
                return;
            }
            // The view is activated before attaching because UpdateWebcamIcon skips its work while
            // the view is inactive in the hierarchy; in the other order the icon would not refresh
            // on join.
            isInConferenceCall = true;
            SetViewActive(true);
            AttachVirtualWebcam();
            VRMeetingConferenceCallManager.instance.SetVirtualWebcamEnable(true);
        }

        public void LeaveConferenceCall()
        {
            // Only a window that joined turns the manager's virtual webcam off, so leaving from a
            // window that never joined leaves it alone.
            if (!isInConferenceCall)
            {
                return;
            }
            isInConferenceCall = false;
            VRMeetingConferenceCallManager.instance.SetVirtualWebcamEnable(false);
            DetachVirtualWebcam();
        }

        // The virtual webcam shows this window while it is attached.
        public void AttachVirtualWebcam()
        {
            if (isForceDisabled)
            {
                return;
            }
            isWebcamAttached = true;
            UpdateWebcamIcon();
        }

        public void DetachVirtualWebcam()
        {
            isWebcamAttached = false;
            UpdateWebcamIcon();
        }

        // Used when the window becomes a remote desktop: no conference call from it any more.
        public void ForceDisable()
        {
            // Leaves while the flag is still clear, then detaches so the icon also clears when the
            // window was never in the call, and only then blocks further joins and hides the view.
            LeaveConferenceCall();
            DetachVirtualWebcam();
            isForceDisabled = true;
            SetViewActive(false);
        }

        private void OnVirtualWebcamEnable(VirtualWebcamEnableEvent theEvent)
        {
            UpdateWebcamIcon();
        }

        private void UpdateWebcamIcon()
        {
            // Nothing is refreshed while the view is hidden; the icon shows the old state until
            // the next attach, detach or webcam event.
            if (conCallView == null || !conCallView.gameObject.activeInHierarchy)
            {
                return;
            }
            bool isWebcamOn = VRMeetingConferenceCallManager.instance.IsVirtualWebcamEnable;
            // The icon needs both: this window attached and the manager's webcam enabled.
            conCallView.ShowVirtualWebcamIcon(isWebcamAttached && isWebcamOn);
        }

        private void SetViewActive(bool active)
        {
            // Only calls SetActive when the state actually differs.
            if (conCallView != null && conCallView.gameObject.activeSelf != active)
            {
                conCallView.gameObject.SetActive(active);
            }
        }
    }
}
