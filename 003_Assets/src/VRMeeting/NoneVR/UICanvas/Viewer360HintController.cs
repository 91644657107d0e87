using System;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    // Hint shown while the viewer watches a 360 video, with the button that leaves it.
    public class Viewer360HintController : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot = null;
        [SerializeField] private Button leaveButton = null;

        public Action callback = null;

        private bool isUiVisible = false;

        /// <summary>
        /// Falls back to this object when no uiRoot is assigned.
        /// </summary>
        private GameObject Root => uiRoot != null ? uiRoot : gameObject;

        private void Awake()
        {
            if (leaveButton != null)
            {
                leaveButton.onClick.AddListener(OnLeaveButtonClick);
            }
        }

        public bool IsUiVisible()
        {
            return isUiVisible;
        }

        public void SetUiVisible(bool visible)
        {
            // The flag is stored even when the root is already in that state, so IsUiVisible
            // reports the last request.
            isUiVisible = visible;
            if (Root.activeSelf != visible)
            {
                Root.SetActive(visible);
            }
        }

        public void OnLeaveButtonClick()
        {
            // Does nothing when no callback is set.
            callback?.Invoke();
        }
    }
}
