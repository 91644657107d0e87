using System;
using CommonComponent;
using UnityEngine;
using VRAvatar.AvatarData;
using VRMeeting.Events.UsersProfile;

namespace VRMeeting.UsersProfile
{
    /// <summary>
    /// Panel of the avatar creator web page. Reports the avatar data chosen in it (null: unchanged) when closed.
    /// </summary>
    public class AvatarWebPanelController : MonoBehaviour
    {
        private static readonly string TAG = "AvatarWebPanelController";

        /// <summary> Called when the panel closes, with the new avatar data or null. </summary>
        public Action<VRAvatarData> ClosePanelCallback;

        // A child panel is destroyed by its parent panel; a top panel destroys itself when closed.
        private bool isChildPanel = false;
        private bool isClosed = false;
        private VRAvatarData savedAvatarData = null;

        private void Start()
        {
            EventBus.TriggerEvent(new AvatarWebPanelOpenEvent(this));
        }

        public void SetAsChildPanel()
        {
            isChildPanel = true;
        }

        /// <summary>
        /// The avatar creator saved an avatar; it is reported when the panel closes.
        /// </summary>
        public void OnAvatarSaved(VRAvatarData avatarData)
        {
            Debug.Log($"[{TAG}::OnAvatarSaved]");
            savedAvatarData = avatarData;
        }

        public void OnCloseBtnClick()
        {
            Debug.Log($"[{TAG}::OnCloseBtnClick] isChildPanel: {isChildPanel}");
            // Closing is handled once only, so a repeated click cannot fire the close event or the
            // callback a second time.
            if (isClosed)
            {
                return;
            }
            isClosed = true;

            EventBus.TriggerEvent(new AvatarWebPanelCloseEvent(this));
            // Gets null if OnAvatarSaved was never called; otherwise gets the last avatar data
            // saved.
            ClosePanelCallback?.Invoke(savedAvatarData);

            // Unity's null check is true when the callback has already destroyed this panel, so
            // Destroy is then skipped.
            if (!isChildPanel && this != null)
            {
                Destroy(gameObject);
            }
        }
    }
}
