using System;
using TMPro;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Confirm dialog of the roles and permissions panel about one user (or everybody when no user is set):
    /// the confirm button calls back with the user id, then the dialog closes.
    /// </summary>
    public class CommonDialogCtrl : MonoBehaviour
    {
        /// <summary>
        /// Optional. When left empty, the dialog shows and hides its own GameObject.
        /// </summary>
        [SerializeField] protected GameObject dialogRoot = null;
        [SerializeField] protected TextMeshProUGUI userNameText = null;

        /// <summary>
        /// Set by Initialize. If it is null, confirm only closes the dialog.
        /// </summary>
        private Action<string> onConfirmAction;
        private string currentUserId;
        private string currentDialogName;

        public bool IsOpened
        {
            // Uses activeSelf, so a dialog under a hidden parent still reports open.
            get { return DialogRoot.activeSelf; }
        }

        public string CurrentUserId
        {
            get { return currentUserId; }
        }

        // Which dialog is shown (one prefab serves several texts); empty for the default one.
        public string CurrentDialogName
        {
            get { return currentDialogName; }
        }

        protected GameObject DialogRoot
        {
            get { return dialogRoot != null ? dialogRoot : gameObject; }
        }

        /// <summary>
        /// Hides the dialog, so every dialog starts closed whatever its state in the scene.
        /// </summary>
        public void Initialize(Action<string> onConfirm)
        {
            onConfirmAction = onConfirm;
            SetDialogActive(false);
        }

        /// <summary>
        /// The name is stored before showing, so subclasses and the confirm path can read it. An
        /// empty name marks the default text.
        /// </summary>
        public virtual void Open(string dialogName = "")
        {
            currentDialogName = dialogName;
            SetDialogActive(true);
        }

        public virtual void Close()
        {
            SetDialogActive(false);
        }

        /// <summary>
        /// A null user, or a user without a profile, leaves the id null and the name text empty.
        /// The confirm callback then gets null.
        /// </summary>
        public virtual void SetUser(User user)
        {
            currentUserId = (user != null && user.Profile != null) ? user.Profile.Id : null;
            if (userNameText != null)
            {
                userNameText.text = (user != null && user.Profile != null) ? user.Profile.Name : string.Empty;
            }
        }

        /// <summary>
        /// Closing first lets the callback open this dialog again without the close undoing it.
        /// </summary>
        public virtual void OnConfirmBtnClick()
        {
            Close();
            onConfirmAction?.Invoke(currentUserId);
        }

        public virtual void OnCancelBtnClick()
        {
            Close();
        }

        /// <summary>
        /// SetActive is called only when the state really changes.
        /// </summary>
        protected void SetDialogActive(bool isActive)
        {
            if (DialogRoot.activeSelf != isActive)
            {
                DialogRoot.SetActive(isActive);
            }
        }
    }
}
