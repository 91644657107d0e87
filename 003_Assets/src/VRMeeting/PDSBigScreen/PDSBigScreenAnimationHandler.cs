using UnityEngine;

namespace VRMeeting.PDSBigScreen
{
    /// <summary>
    /// Plays the animations of a big screen: the index preview that shows each screen's number while a user
    /// chooses the screen to cast to.
    /// </summary>
    public class PDSBigScreenAnimationHandler : MonoBehaviour
    {
        [SerializeField]
        private Animator animator = null;

        [SerializeField]
        private GameObject indexPreviewObj = null;

        private const string indexPreviewParameterName = "IndexPreviewOn";
        private const string screenIndexParameterName = "ScreenIndex";

        /// <summary>
        /// Set by the calls below even when the animator or preview object is not assigned.
        /// </summary>
        public bool IsIndexPreviewOpened { get; private set; }

        /// <summary>
        /// Both the animator and the preview object are optional; each step is skipped when its
        /// reference is missing.
        /// </summary>
        public void OpenIndexPreview(int inScreenIndex)
        {
            Debug.Log("[PDSBigScreenAnimationHandler][OpenIndexPreview] Screen index: " + inScreenIndex);
            IsIndexPreviewOpened = true;

            if (null != indexPreviewObj)
            {
                indexPreviewObj.SetActive(true);
            }

            if (null != animator)
            {
                // The screen index parameter is written only on open; close leaves the last value.
                animator.SetInteger(screenIndexParameterName, inScreenIndex);
                animator.SetBool(indexPreviewParameterName, true);
            }
        }

        public void CloseIndexPreview(int inScreenIndex)
        {
            Debug.Log("[PDSBigScreenAnimationHandler][CloseIndexPreview] Screen index: " + inScreenIndex);
            IsIndexPreviewOpened = false;

            if (null != animator)
            {
                animator.SetBool(indexPreviewParameterName, false);
            }

            if (null != indexPreviewObj)
            {
                indexPreviewObj.SetActive(false);
            }
        }
    }
}
