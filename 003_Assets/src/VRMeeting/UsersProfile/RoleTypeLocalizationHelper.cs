using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Events.PDS;

namespace VRMeeting.UsersProfile
{
    /// <summary>
    /// Shows the user's role in an org (owner, member, or external guest when the user is not in the org),
    /// in the current language.
    /// </summary>
    public class RoleTypeLocalizationHelper : MonoBehaviour
    {
        private const string StringOwnerKey = "STRING_RolesPermission_Role_Owner";
        private const string StringMemberKey = "STRING_RolesPermission_Role_Member";
        private const string StringExternalGuestKey = "STRING_RolesPermission_Role_External";

        [SerializeField]
        private TextMeshProUGUI textRole = null;

        private string roleKey = string.Empty;

        public string RoleKey
        {
            get { return roleKey; }
        }

        private void OnEnable()
        {
            // Listens only while enabled; a language change while disabled is caught by the
            // refresh below.
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            UpdateRoleText();
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
        }

        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateRoleText();
            }
        }

        /// <summary> Shows the role of user in the org orgId. </summary>
        public void SetOrgRole(VfbUserInfo user, string orgId)
        {
            // External guest stays when the user is null, has no org list, or is not in orgId.
            roleKey = StringExternalGuestKey;
            if (user != null && user.org != null)
            {
                foreach (VfbOrgInfoBasic org in user.org)
                {
                    // Only the first entry whose org_id equals orgId decides the role.
                    if (org == null || org.org_id != orgId)
                    {
                        continue;
                    }
                    // Being in the org makes the user at least a member.
                    roleKey = StringMemberKey;
                    if (org.roles != null)
                    {
                        foreach (string role in org.roles)
                        {
                            // Any role ending in "owner" counts as owner.
                            if (!string.IsNullOrEmpty(role) && role.EndsWith("owner"))
                            {
                                roleKey = StringOwnerKey;
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            UpdateRoleText();
        }

        private void UpdateRoleText()
        {
            // Before SetOrgRole sets a key, or without text or language manager, the text is left
            // unchanged.
            if (textRole == null || string.IsNullOrEmpty(roleKey) || LanguageManager.Instance == null)
            {
                return;
            }
            textRole.text = LanguageManager.Instance.GetTextValue(roleKey);
        }
    }
}
