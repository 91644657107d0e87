using UnityEngine;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// View part of a window in the stack (panels and content windows): focus frame, blocker,
    /// laser pen collider, mirror camera and the viewer mode camera pivot.
    /// </summary>
    public class PDSUiStackObjView : MonoBehaviour
    {
        [SerializeField]
        protected GameObject focusFrame = null;
        [SerializeField]
        protected GameObject blocker = null;
        [SerializeField]
        protected GameObject blockerLoadingCircle = null;
        [SerializeField]
        protected Collider laserPenCollider = null;
        [SerializeField]
        protected Transform viewerModeCamPivot = null;
        [SerializeField]
        protected Camera mirrorCamera = null;
        [SerializeField]
        protected GameObject curvedBg = null;
        [SerializeField]
        protected Collider bgInteractBtnCollider = null;

        /// <summary>
        /// Each setter here does nothing when its reference is not assigned in the inspector, so a
        /// template may leave out any of these parts.
        /// </summary>
        public virtual void SetFocusFrameActive(bool inActive)
        {
            if (null != focusFrame)
            {
                focusFrame.SetActive(inActive);
            }
        }

        public virtual void ShowFocusFrame(bool inShow)
        {
            SetFocusFrameActive(inShow);
        }

        /// <summary>
        /// Hiding the blocker always hides the loading circle too. Showing the blocker shows the
        /// circle only when inWithLoadingCircle is true.
        /// </summary>
        public virtual void SetBlockerActive(bool inActive, bool inWithLoadingCircle = true)
        {
            if (null != blocker)
            {
                blocker.SetActive(inActive);
            }

            if (null != blockerLoadingCircle)
            {
                blockerLoadingCircle.SetActive(inActive && inWithLoadingCircle);
            }
        }

        public virtual bool IsBlockerShowing()
        {
            // This uses activeSelf, so it reports true even while a parent object is inactive.
            return null != blocker && blocker.activeSelf;
        }

        public virtual void SetLaserPenColliderActive(bool inActive)
        {
            if (null != laserPenCollider)
            {
                laserPenCollider.enabled = inActive;
            }
        }

        public virtual Transform GetViewerModeCamPivot()
        {
            return viewerModeCamPivot;
        }

        public virtual Camera GetMirrorCamera()
        {
            return mirrorCamera;
        }

        public virtual void SetMirrorCameraActive(bool inActive)
        {
            if (null != mirrorCamera)
            {
                // This toggles the camera's whole GameObject, not just the Camera component.
                mirrorCamera.gameObject.SetActive(inActive);
            }
        }

        public virtual GameObject GetCurvedBgGameObject()
        {
            return curvedBg;
        }

        public virtual void EnableBgInteractBtn(bool inEnable)
        {
            if (null != bgInteractBtnCollider)
            {
                bgInteractBtnCollider.enabled = inEnable;
            }
        }
    }
}
