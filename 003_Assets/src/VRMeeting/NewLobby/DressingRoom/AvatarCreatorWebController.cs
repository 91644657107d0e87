using System;
using UnityEngine;

namespace VRMeeting.NewLobby.DressingRoom
{
    /// <summary>
    /// The avatar creator web page shown in the dressing room. Reports, when it closes, whether an avatar was created.
    /// </summary>
    public class AvatarCreatorWebController : MonoBehaviour
    {
        [SerializeField] private GameObject webViewRoot = null;

        public Action<bool> CloseCompleteCallback;

        private bool isAvatarCreated = false;
        /// <summary>
        /// Set on the first close, so the callback fires once even if the page reports a creation
        /// and the close button is also pressed.
        /// </summary>
        private bool isClosed = false;

        // Called by the web page when the new avatar is saved.
        public void OnAvatarCreated()
        {
            isAvatarCreated = true;
            Close();
        }

        public void OnCloseButtonClicked()
        {
            Close();
        }

        private void Close()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;

            if (webViewRoot != null && webViewRoot.activeSelf)
            {
                webViewRoot.SetActive(false);
            }

            // Reports false unless OnAvatarCreated came first.
            CloseCompleteCallback?.Invoke(isAvatarCreated);
        }
    }
}
