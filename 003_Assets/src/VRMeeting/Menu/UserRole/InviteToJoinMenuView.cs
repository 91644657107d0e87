using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Users;

namespace VRMeeting.Menu.UserRole
{
    /// <summary>
    /// Invitation to join another room: who invites, the accept button (off when the room is full),
    /// and the "cancel my own pending invitations" style of the accept button.
    /// </summary>
    public class InviteToJoinMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private string titleTextKey = "STRING_Viverse_ContentWindow_Invitation_Content";
        [SerializeField] private TextMeshProUGUI userNameText = null;
        [SerializeField] private TextMeshProUGUI multipleInvitationText = null;
        [SerializeField] private string multipleInvitationTextKey = "STRING_Viverse_ContentWindow_Invitation_Multiple";
        [SerializeField] private TextMeshProUGUI acceptButtonText = null;
        [SerializeField] private string acceptButtonTextKey = "STRING_MessageMenu_Btn_Accept";
        [SerializeField] private string cancelInvitationsButtonTextKey = "STRING_Viverse_ContentWindow_Invitation_Btn_CancelMyInvitations";
        [SerializeField] private Button acceptButton = null;
        [SerializeField] private GameObject roomFullHint = null;

        /// <summary>
        /// Reset to false on every enable, so a reused view always starts in the accept style.
        /// </summary>
        private bool isChangeStyleToCancelInvitations = false;
        private int multipleInvitation = 0;

        public string UserId { get; private set; }
        /// <summary>
        /// Stays -1 until the five-argument SetUserInfo sets it. The User overload leaves
        /// AvatarIndex and AvatarId as they were.
        /// </summary>
        public int AvatarIndex { get; private set; } = -1;
        public long AvatarId { get; private set; }

        public bool IsChangeStyleToCancelInvitations
        {
            get { return isChangeStyleToCancelInvitations; }
        }

        private void OnEnable()
        {
            // Showing the view undoes any earlier style change, so changeStyleToCancelInvitations
            // must be called after the view is enabled.
            isChangeStyleToCancelInvitations = false;
            RefreshAcceptButtonText();
        }

        public void ChangeLanguage()
        {
            SetLocalizedText(titleText, titleTextKey);
            RefreshMultipleInvitationText();
            RefreshAcceptButtonText();
        }

        public void SetUserName(string userName)
        {
            if (userNameText != null)
            {
                userNameText.text = userName;
            }
        }

        public void SetUserInfo(User user)
        {
            if (user == null || user.Profile == null)
            {
                // Without a profile nothing changes, not even the shown name or the invitation
                // count.
                return;
            }

            UserId = user.Profile.Id;
            SetUserName(user.Profile.Name);
            // A User gives no invitation count, so the extra-invitations line is hidden.
            multipleInvitation = 0;
            RefreshMultipleInvitationText();
        }

        public void SetUserInfo(string userId, string userName, int avatarIndex, long avatarId, int multipleInvitation)
        {
            UserId = userId;
            AvatarIndex = avatarIndex;
            AvatarId = avatarId;
            this.multipleInvitation = multipleInvitation;
            SetUserName(userName);
            RefreshMultipleInvitationText();
        }

        public void EnableAcceptButton(bool isEnable)
        {
            if (acceptButton != null)
            {
                acceptButton.interactable = isEnable;
            }

            if (roomFullHint != null)
            {
                // The hint is the inverse of the button: it shows exactly when accepting is off.
                roomFullHint.SetActive(!isEnable);
            }
        }

        public void changeStyleToCancelInvitations()
        {
            isChangeStyleToCancelInvitations = true;
            RefreshAcceptButtonText();
        }

        private void RefreshMultipleInvitationText()
        {
            if (multipleInvitationText == null)
            {
                return;
            }

            // A zero or negative count hides the line and leaves its old text in place.
            multipleInvitationText.gameObject.SetActive(multipleInvitation > 0);
            if (multipleInvitation > 0)
            {
                string text = GetLocalizedText(multipleInvitationTextKey);
                // The count is formatted in only when the translation has a {0} slot. For example,
                // count 3 with "{0} more" gives "3 more". A translation without the slot is shown
                // as is.
                multipleInvitationText.text = text.Contains("{0}") ? string.Format(text, multipleInvitation) : text;
            }
        }

        private void RefreshAcceptButtonText()
        {
            SetLocalizedText(acceptButtonText, isChangeStyleToCancelInvitations ? cancelInvitationsButtonTextKey : acceptButtonTextKey);
        }

        private static void SetLocalizedText(TextMeshProUGUI textUI, string key)
        {
            // A null or empty key leaves the current text untouched instead of blanking it.
            if (textUI != null && !string.IsNullOrEmpty(key))
            {
                textUI.text = GetLocalizedText(key);
            }
        }

        private static string GetLocalizedText(string key)
        {
            // Returns empty when no language manager exists yet or the key has no value, so
            // callers never get null.
            if (string.IsNullOrEmpty(key) || LanguageManager.Instance == null)
            {
                return string.Empty;
            }
            return LanguageManager.Instance.GetTextValue(key) ?? string.Empty;
        }
    }
}
