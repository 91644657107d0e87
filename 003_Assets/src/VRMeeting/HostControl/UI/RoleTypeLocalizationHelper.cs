/*
 * Keeps a user entry's name and role labels localized. SetUserRoles stores the role and whether
 * the entry is the local user, then fills both labels from SmartLocalization keys. While enabled,
 * it listens on the event bus for settings changes. When the language setting changes, it rebuilds
 * both labels from the stored state, so SetUserRoles must have run first for that refresh to show
 * the right values.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.HostControl.UI
{
    public class RoleTypeLocalizationHelper : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textName;
        [SerializeField] private TextMeshProUGUI textRole;

        private const string StringMeKey = "STRING_RolesPermission_Role_Me";
        private const string StringOwnerKey = "STRING_RolesPermission_Role_Owner";
        private const string StringCoOwnerKey = "STRING_RolesPermission_Role_CoOwner";
        private const string StringMemberKey = "STRING_RolesPermission_Role_Member";
        private const string StringGuestKey = "STRING_LobbyUI_Hint_Guest";
        private const string StringExternalGuestKey = "STRING_RolesPermission_Role_External";

        private bool isMe;
        private string userName;
        private UserRoles userRoles;

        /// <summary>
        /// Maps the stored role to a localization key. Roles not listed here, including the default
        /// value, map to an empty key, which UpdateRolesText turns into a blank role label.
        /// </summary>
        private string RolesString => userRoles switch
        {
            UserRoles.Owner => StringOwnerKey,
            UserRoles.CoOwner => StringCoOwnerKey,
            UserRoles.Guest => StringGuestKey,
            UserRoles.ExternalGuest => StringExternalGuestKey,
            _ => string.Empty,
        };
        /// <summary>
        /// Only the local user gets a suffix key; for anyone else the empty key leaves the name as
        /// plain text.
        /// </summary>
        private string SubTitleString => isMe ? StringMeKey : string.Empty;

        /// <summary>
        /// Pairs with the unsubscribe in OnDisable, so a disabled or destroyed label gets no
        /// language events.
        /// </summary>
        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChanged);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChanged);
        }

        private void OnPDSSettingsChanged(Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateNameText();
                UpdateRolesText();
            }
        }

        public void SetUserRoles(Users.User user, UserRoles userRoles, bool isMe)
        {
            this.isMe = isMe;
            this.userRoles = userRoles;

            UpdateUserName(user.Profile.Name);
            UpdateRolesText();
        }

        /// <summary>
        /// For the local user the name is built in UpdateNameText; if that lookup fails, the
        /// earlier name text stays shown.
        /// </summary>
        public void UpdateUserName(string userName)
        {
            this.userName = userName;

            if(string.IsNullOrEmpty(SubTitleString))
                textName.text = userName;
            else
                UpdateNameText();
        }
        private void UpdateNameText()
        {
            var key = SubTitleString;
            // Plain names are not localized, so a language change leaves a non-local user's name
            // untouched.
            if (string.IsNullOrEmpty(key)) return;
            var text = LanguageManager.Instance.GetTextValue(key);
            if (text == null)
            {
                Debug.LogError("RoleTypeLocalizationHelper text not found! key:" + key);
                return;
            }
            foreach(var submeshui in textRole.GetComponentsInChildren<TMP_SubMeshUI>(true))
            {
                DestroyImmediate(submeshui.gameObject);
            }
            // For example, name N with suffix text T becomes "N (T)". The mesh is then rebuilt at
            // once rather than waiting for TextMeshPro's own update.
            textName.text = $"{userName} ({text})";
            textName.ForceMeshUpdate(true);
        }

        private void UpdateRolesText()
        {
            var key = RolesString;
            // An empty key skips the lookup and yields an empty string, which clears the label.
            // Only a null lookup result aborts and keeps the old text.
            var textValue = string.IsNullOrEmpty(key) ? string.Empty : LanguageManager.Instance.GetTextValue(key);
            if (textValue == null)
            {
                Debug.LogError("RoleTypeLocalizationHelper text not found! key:" + key);
                return;
            }
            // Sub-mesh children, which TextMeshPro uses for extra font materials, are destroyed
            // before the new text is assigned and the mesh rebuilt.
            foreach (var submeshui in textRole.GetComponentsInChildren<TMP_SubMeshUI>(true))
            {
                DestroyImmediate(submeshui.gameObject);
            }
            textRole.text = textValue;
            textRole.ForceMeshUpdate(true);
        }
    }
}
